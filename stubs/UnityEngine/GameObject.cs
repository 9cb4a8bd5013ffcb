// Stand-in for the engine's GameObject: components, activity, tags, layers, messages, finds.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public sealed class GameObject : Object {
	internal readonly List<Component> components = new List<Component>();
	Transform tr;
	internal bool activeFlag = true;
	internal bool dontDestroy;
	internal bool isAsset;
	int layerValue;

	/// <summary>
	/// Any string can be set as a tag in this stub, unlike Unity, which throws when the tag is not
	/// defined in the tag manager.
	/// </summary>
	public string tag { get; set; } = "Untagged";

	public GameObject() : this("New Game Object") { }
	public GameObject(string name) { this.name = name; Init(null); }
	public GameObject(string name, params Type[] components) : this(name) {
		foreach (Type t in components) AddComponent(t);
	}
	internal GameObject(GameObject src, Transform parent) {
		name = src.name; tag = src.tag; layerValue = src.layerValue; activeFlag = src.activeFlag;
		Init(parent);
	}
	void Init(Transform parent) {
		tr = new Transform();
		tr.go = this;
		components.Add(tr);
		Engine.AddObject(this);
		if (parent != null) tr.Link(parent);
	}

	public GameObject gameObject { get { return this; } }
	public Transform transform { get { return tr; } }
	/// <summary>
	/// Any int is stored as the layer in this stub, unlike Unity, which logs an error for values
	/// outside 0 to 31.
	/// </summary>
	public int layer { get { return layerValue; } set { layerValue = value; } }

	public bool activeSelf { get { return activeFlag; } }
	public bool activeInHierarchy {
		get {
			for (Transform t = tr; t != null; t = t.par) if (!t.go.activeFlag) return false;
			return true;
		}
	}
	public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
	public void SetActive(bool value) {
		if (activeFlag == value) return;
		bool was = activeInHierarchy;
		activeFlag = value;
		Engine.worldVersion++;
		if (activeInHierarchy != was) Engine.ActivityChanged(this);
	}

	// components
	public Component AddComponent(Type type) { return Engine.AddComponent(this, type); }
	public T AddComponent<T>() where T : Component { return (T)Engine.AddComponent(this, typeof(T)); }

	public Component GetComponent(Type type) {
		foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
		return null;
	}
	public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
	public Component GetComponent(string type) {
		foreach (Component c in components) if (!c.destroyed && c.GetType().Name == type) return c;
		return null;
	}
	public T[] GetComponents<T>() { var l = new List<T>(); Collect(typeof(T), l, false, false); return l.ToArray(); }

	public Component GetComponentInChildren(Type type) {
		var l = new List<Component>(); Collect(type, l, true, false);
		return l.Count > 0 ? l[0] : null;
	}
	public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
	public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
	public T[] GetComponentsInChildren<T>(bool includeInactive) {
		var l = new List<T>(); Collect(typeof(T), l, true, includeInactive); return l.ToArray();
	}
	public Component GetComponentInParent(Type type) {
		for (Transform t = tr; t != null; t = t.par) {
			if (!t.go.activeInHierarchy) continue;
			Component c = t.go.GetComponent(type);
			if (c != null) return c;
		}
		return null;
	}
	public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

	// depth first, this object first; inactive objects skipped unless asked for
	void Collect<T>(Type type, List<T> into, bool children, bool includeInactive) {
		if (children && !includeInactive && !activeInHierarchy) return;
		CollectRec(type, into, children, includeInactive);
	}
	void CollectRec<T>(Type type, List<T> into, bool children, bool includeInactive) {
		foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) into.Add((T)(object)c);
		if (!children) return;
		foreach (Transform ch in tr.children)
			if (includeInactive || ch.go.activeFlag) ch.go.CollectRec(type, into, true, includeInactive);
	}

	// legacy shortcuts
	public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
	public Renderer renderer { get { return GetComponent<Renderer>(); } }
	public Collider collider { get { return GetComponent<Collider>(); } }
	public Camera camera { get { return GetComponent<Camera>(); } }
	public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

	// messages
	public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
	public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
	public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
	public void SendMessage(string methodName, object value, SendMessageOptions options) {
		bool got = Engine.Send(this, methodName, value);
		if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
	}
	public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
	public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
	public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
	public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) {
		bool got = false;
		for (Transform t = tr; t != null; t = t.par) got |= Engine.Send(t.go, methodName, value);
		if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
	}

	// finds (active objects only, like the engine)
	public static GameObject Find(string name) {
		if (name == null) return null;
		if (name.IndexOf('/') >= 0) {
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject g in Engine.LiveObjects())
				if (g.tr.par == null && g.name == first && g.activeFlag) {
					if (slash < 0) return g;
					Transform t = g.tr.Find(path.Substring(slash + 1));
					if (t != null && t.go.activeInHierarchy) return t.go;
				}
			return null;
		}
		foreach (GameObject g in Engine.LiveObjects()) if (g.name == name && g.activeInHierarchy) return g;
		return null;
	}
	/// <summary>
	/// A tag that is not defined just finds nothing here (null, or an empty array below), unlike
	/// Unity, which throws for an undefined tag.
	/// </summary>
	public static GameObject FindGameObjectWithTag(string tag) {
		foreach (GameObject g in Engine.LiveObjects()) if (g.tag == tag && g.activeInHierarchy) return g;
		return null;
	}
	public static GameObject[] FindGameObjectsWithTag(string tag) {
		var l = new List<GameObject>();
		foreach (GameObject g in Engine.LiveObjects()) if (g.tag == tag && g.activeInHierarchy) l.Add(g);
		return l.ToArray();
	}
}

}
