// Stand-in for the engine's Transform: local pose, parent/children hierarchy and the world maths.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

public class Transform : Component, IEnumerable {
	internal Vector3 lp;
	internal Quaternion lr = Quaternion.identity;
	internal Vector3 ls = Vector3.one;
	internal Transform par;
	internal readonly List<Transform> children = new List<Transform>();

	public Vector3 localPosition { get { return lp; } set { lp = value; } }
	public Quaternion localRotation { get { return lr; } set { lr = value; } }
	public Vector3 localScale { get { return ls; } set { ls = value; } }

	public Vector3 position {
		get { return par == null ? lp : par.TransformPoint(lp); }
		set { lp = par == null ? value : par.InverseTransformPoint(value); }
	}
	public Quaternion rotation {
		get { return par == null ? lr : par.rotation * lr; }
		set { lr = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
	}
	/// <summary>
	/// In this stub the scales are multiplied axis by axis, ignoring rotation between levels; Unity
	/// takes the lossy scale from the world matrix, so a rotated child under a non-uniformly scaled
	/// parent gets different values.
	/// </summary>
	public Vector3 lossyScale { get { return par == null ? ls : Vector3.Scale(par.lossyScale, ls); } }
	public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

	public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
	public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
	public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }

	// points go through scale, rotation and position of every level; directions through rotation only
	public Vector3 TransformPoint(Vector3 p) {
		Vector3 q = lp + lr * Vector3.Scale(ls, p);
		return par == null ? q : par.TransformPoint(q);
	}
	public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
	public Vector3 InverseTransformPoint(Vector3 p) {
		Vector3 q = par == null ? p : par.InverseTransformPoint(p);
		q = Quaternion.Inverse(lr) * (q - lp);
		return new Vector3(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z));
	}
	public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
	public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
	public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }
	public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
	public Vector3 InverseTransformDirection(float x, float y, float z) { return InverseTransformDirection(new Vector3(x, y, z)); }
	static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

	public void Translate(Vector3 t) { Translate(t, Space.Self); }
	public void Translate(Vector3 t, Space relativeTo) {
		if (relativeTo == Space.World) position += t;
		else position += TransformDirection(t);
	}
	public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
	public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
	public void Translate(Vector3 t, Transform relativeTo) {
		if (relativeTo != null) position += relativeTo.TransformDirection(t);
		else position += t;
	}
	public void Translate(float x, float y, float z, Transform relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }

	public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }
	public void Rotate(Vector3 eulerAngles, Space relativeTo) {
		Quaternion q = Quaternion.Euler(eulerAngles);
		if (relativeTo == Space.Self) lr = lr * q;
		else rotation = q * rotation;
	}
	public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
	public void Rotate(float x, float y, float z, Space relativeTo) { Rotate(new Vector3(x, y, z), relativeTo); }
	public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
	public void Rotate(Vector3 axis, float angle, Space relativeTo) {
		Quaternion q = Quaternion.AngleAxis(angle, axis);
		if (relativeTo == Space.Self) lr = lr * q;
		else rotation = q * rotation;
	}
	// old form: axis in the parent's space, angle in radians
	public void RotateAroundLocal(Vector3 axis, float angle) { lr = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * lr; }

	public void LookAt(Transform target) { if (target != null) LookAt(target.position, Vector3.up); }
	public void LookAt(Transform target, Vector3 worldUp) { if (target != null) LookAt(target.position, worldUp); }
	public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
	public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
		Vector3 d = worldPosition - position;
		if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
	}

	// hierarchy
	public Transform parent { get { return par; } set { SetParent(value, true); } }
	public void SetParent(Transform p) { SetParent(p, true); }
	public void SetParent(Transform p, bool worldPositionStays) {
		if (p == par) return;
		for (Transform t = p; t != null; t = t.par) if (t == this) { Debug.LogError("SetParent: a transform can't be its own ancestor"); return; }
		Vector3 wp = position, ws = lossyScale;
		Quaternion wr = rotation;
		bool was = go.activeInHierarchy;
		Unlink();
		if (p != null) Link(p);
		if (p != null && p.go.isAsset && !go.isAsset) Engine.MakeAsset(go);  // a child of a prefab is part of it
		if (worldPositionStays) {
			position = wp; rotation = wr;
			Vector3 ps = par == null ? Vector3.one : par.lossyScale;
			ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
		}
		Engine.worldVersion++;
		if (go.activeInHierarchy != was) Engine.ActivityChanged(go);
	}
	internal void Link(Transform p) { par = p; p.children.Add(this); }
	internal void Unlink() { if (par != null) par.children.Remove(this); par = null; }

	public Transform Find(string name) {
		Transform t = this;
		foreach (string part in name.Split('/')) {
			if (part.Length == 0) continue;
			Transform next = null;
			foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
			if (next == null) return null;
			t = next;
		}
		return t;
	}
	public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
}

}
