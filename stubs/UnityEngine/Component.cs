// Stand-in for the engine's Component and Behaviour: the parts attached to a GameObject.
using System;

namespace UnityEngine {

public class Component : Object {
	internal GameObject go;

	public GameObject gameObject { get { return go; } }
	public Transform transform { get { return go?.transform; } }
	internal override string GetName() { return go != null ? go.name : base.GetName(); }
	internal override void SetName(string value) { if (go != null) go.name = value; else base.SetName(value); }
	public string tag { get { return go.tag; } set { go.tag = value; } }

	// a fresh copy made by Instantiate (memberwise) belongs to its new object
	internal virtual void ResetForCopy(GameObject owner) { go = owner; }

	public Component GetComponent(Type type) { return go.GetComponent(type); }
	public T GetComponent<T>() { return go.GetComponent<T>(); }
	public Component GetComponent(string type) { return go.GetComponent(type); }
	public T[] GetComponents<T>() { return go.GetComponents<T>(); }
	public Component GetComponentInChildren(Type type) { return go.GetComponentInChildren(type); }
	public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
	public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
	public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
	public Component GetComponentInParent(Type type) { return go.GetComponentInParent(type); }
	public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

	public Rigidbody rigidbody { get { return go.rigidbody; } }
	public Renderer renderer { get { return go.renderer; } }
	public Collider collider { get { return go.collider; } }
	public Camera camera { get { return go.camera; } }
	public ParticleEmitter particleEmitter { get { return go.particleEmitter; } }

	public void SendMessage(string methodName) { go.SendMessage(methodName); }
	public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
	public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
	public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
	public void SendMessageUpwards(string methodName) { go.SendMessageUpwards(methodName); }
	public void SendMessageUpwards(string methodName, object value) { go.SendMessageUpwards(methodName, value); }
	public void SendMessageUpwards(string methodName, SendMessageOptions options) { go.SendMessageUpwards(methodName, options); }
	public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { go.SendMessageUpwards(methodName, value, options); }
}

public class Behaviour : Component {
	internal bool enabledFlag = true;
	public bool enabled {
		get { return enabledFlag; }
		set {
			if (enabledFlag == value) return;
			enabledFlag = value;
			if (this is MonoBehaviour mb) Engine.UpdateEnabled(mb);
		}
	}
}

}
