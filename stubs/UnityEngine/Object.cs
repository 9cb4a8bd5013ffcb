// Stand-in for the engine's Object: identity, destroyed-as-null, Destroy, Instantiate, Find*OfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

public class Object {
	static int nextId = 1;
	int instanceId = nextId++;
	string objName = "";
	internal bool destroyed;
	internal bool doomed;	// destroyed at the end of this frame: gets no Start

	public string name { get { return GetName(); } set { SetName(value); } }
	internal virtual string GetName() { return objName; }
	internal virtual void SetName(string value) { objName = value ?? ""; }
	public HideFlags hideFlags { get; set; }
	public int GetInstanceID() { return instanceId; }

	public override string ToString() { return name + " (" + GetType().FullName + ")"; }
	public override bool Equals(object o) { return o is Object other ? this == other : (o == null && !this); }
	public override int GetHashCode() { return instanceId; }

	static bool IsNull(Object o) { return o is null || o.destroyed; }
	public static bool operator ==(Object a, Object b) {
		bool an = IsNull(a), bn = IsNull(b);
		if (an || bn) return an && bn;
		return ReferenceEquals(a, b);
	}
	public static bool operator !=(Object a, Object b) { return !(a == b); }
	public static implicit operator bool(Object o) { return !IsNull(o); }

	// Destroy: at the end of the frame (or after t seconds of game time).
	public static void Destroy(Object obj) { Destroy(obj, 0f); }
	public static void Destroy(Object obj, float t) {
		if (IsNull(obj)) return;
		GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
		if (go != null && go.isAsset) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
		Engine.QueueDestroy(obj, t);
	}
	public static void DontDestroyOnLoad(Object target) {
		GameObject go = target as GameObject ?? (target as Component)?.gameObject;
		// The flag is set on any GameObject, child or root, with no check. Unity only keeps root
		// objects (or components on them) across loads and logs a warning for a child.
		if (go != null) go.dontDestroy = true;
	}

	public static Object Instantiate(Object original) {
		if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
		return Cloner.Clone(original, false, Vector3.zero, Quaternion.identity);
	}
	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
		if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
		return Cloner.Clone(original, true, position, rotation);
	}
	public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

	internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
	internal void NewIdentity() { instanceId = nextId++; destroyed = false; }

	public static Object[] FindObjectsOfType(Type type) { return Engine.FindLive(type); }
	public static T[] FindObjectsOfType<T>() where T : Object { return (T[])Engine.FindLive(typeof(T)); }
	public static Object[] FindSceneObjectsOfType(Type type) { return Engine.FindLive(type); }
	public static Object FindObjectOfType(Type type) {
		Object[] all = Engine.FindLive(type);
		return all.Length > 0 ? all[0] : null;
	}
	public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
}

// Instantiate's deep copy: hierarchy, components memberwise, references inside the copy re-pointed.
static class Cloner {
	static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

	internal static Object Clone(Object original, bool place, Vector3 pos, Quaternion rot) {
		GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
		if (srcGo == null) {
			// A memberwise copy shares every reference field (arrays, lists, nested classes) with
			// the original, unlike Unity. Unity instantiates a plain object such as a
			// ScriptableObject by copying its serialized data, so the clone gets its own lists and
			// arrays.
			Object copy = original.ShallowCopy();
			copy.NewIdentity();
			copy.name = original.name + "(Clone)";
			return copy;
		}
		var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
		var comps = new List<Component>();
		GameObject root = CopyTree(srcGo, null, map, comps);
		root.name = srcGo.name + "(Clone)";
		foreach (Component c in comps) Repoint(c, map, 0);
		if (place) { root.transform.localPosition = pos; root.transform.localRotation = rot; }
		else if (srcGo.transform.parent != null) {
			// a copy of a child keeps its world pose, as a root object
			root.transform.localPosition = srcGo.transform.position;
			root.transform.localRotation = srcGo.transform.rotation;
			root.transform.localScale = srcGo.transform.lossyScale;
		}
		Engine.worldVersion++;
		Engine.Awaken(root);
		return map[original];
	}

	static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> comps) {
		GameObject go = new GameObject(src, parent);
		map[src] = go;
		foreach (Component c in src.components) {
			Component cc;
			if (c is Transform) cc = go.transform;
			else {
				// MemberwiseClone copies every field, private and non-serialized ones included. In
				// Unity, Instantiate copies only serialized fields, and the others in the clone
				// start from their initial values.
				cc = (Component)c.ShallowCopy();
				cc.NewIdentity();
				cc.ResetForCopy(go);
				go.components.Add(cc);
				if (cc is MonoBehaviour mb) Engine.Register(mb);
				comps.Add(cc);
			}
			map[c] = cc;
		}
		Transform t = go.transform, st = src.transform;
		t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
		foreach (Transform child in st.children.ToArray()) CopyTree(child.gameObject, t, map, comps);
		return go;
	}

	static FieldInfo[] Fields(Type t) {
		if (fieldCache.TryGetValue(t, out FieldInfo[] fs)) return fs;
		var list = new List<FieldInfo>();
		for (Type x = t; x != null && x != typeof(object); x = x.BaseType) {
			if (x == typeof(Object) || x == typeof(Component) || x == typeof(Behaviour) || x == typeof(MonoBehaviour)) continue;
			foreach (FieldInfo f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.FieldType.IsPrimitive && f.FieldType != typeof(string) && !f.FieldType.IsEnum) list.Add(f);
		}
		fs = list.ToArray();
		fieldCache[t] = fs;
		return fs;
	}

	static object Map(object v, Dictionary<Object, Object> map, int depth) {
		if (v == null) return null;
		if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
		if (depth > 4) return v;
		if (v is Array a) {
			if (a.Rank != 1 || a.GetType().GetElementType().IsValueType) return a.Clone();
			Array na = (Array)a.Clone();
			for (int i = 0; i < na.Length; i++) na.SetValue(Map(na.GetValue(i), map, depth + 1), i);
			return na;
		}
		Type t = v.GetType();
		if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
			IList nl = (IList)Activator.CreateInstance(t, list.Count);
			foreach (object e in list) nl.Add(Map(e, map, depth + 1));
			return nl;
		}
		// the engine copies plain serializable classes of the game by value
		string asm = t.Assembly.GetName().Name;
		if (!t.IsValueType && t.IsSerializable && !asm.StartsWith("System") && !asm.StartsWith("Microsoft") && asm != "mscorlib" && !(v is Delegate)) {
			object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
			Repoint(copy, map, depth + 1);
			return copy;
		}
		return v;
	}

	static void Repoint(object target, Dictionary<Object, Object> map, int depth) {
		foreach (FieldInfo f in Fields(target.GetType())) {
			if (f.FieldType.IsValueType) continue;
			object v = f.GetValue(target);
			if (v == null) continue;
			object nv = Map(v, map, depth);
			if (!ReferenceEquals(nv, v)) f.SetValue(target, nv);
		}
	}
}

}
