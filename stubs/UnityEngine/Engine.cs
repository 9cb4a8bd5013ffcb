// Stand-in for the engine's player loop: scenes, object registry, lifecycle messages, coroutines, Invoke, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

public static class Engine {
	/// <summary>
	/// Every frame advances game and real time by this fixed step, unlike Unity, where deltaTime
	/// follows how long each frame really took.
	/// </summary>
	public static float frameTime = 1f / 30f;
	internal static int worldVersion;

	static readonly List<GameObject> objects = new List<GameObject>();
	static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
	static bool objectsDirty, behavioursDirty;
	static readonly List<string> sceneNames = new List<string>();
	static readonly List<Action> sceneBuilds = new List<Action>();
	static bool building, sceneLoaded;
	internal static string loadedLevelName = "";
	static int pendingLevel = -1;
	static AsyncOperation pendingOp;

	internal static double time, fixedTime, realTime;
	internal static bool inFixed;

	// ---- host side ----
	public static void AddScene(string name, Action build) { sceneNames.Add(name); sceneBuilds.Add(build); }
	public static void LoadScene(string name) {
		int i = SceneIndex(name);
		if (i < 0) { Debug.LogError("Level '" + name + "' couldn't be loaded"); return; }
		LoadSceneNow(i);
	}
	public static void SetScreen(int w, int h) { Screen.w = w; Screen.h = h; }

	// takes go and its children out of the scene: a prefab for Instantiate and Resources
	public static GameObject Asset(GameObject go) {
		if (go.transform.parent != null) go.transform.Unlink();
		MakeAsset(go);
		return go;
	}
	internal static void MakeAsset(GameObject go) {
		MarkAsset(go);
		objectsDirty = behavioursDirty = true;
		worldVersion++;
	}
	static void MarkAsset(GameObject go) {
		go.isAsset = true;
		foreach (Transform c in go.transform.children) MarkAsset(c.gameObject);
	}

	public static void ApplicationPause(bool paused) {
		foreach (MonoBehaviour b in LiveBehaviours()) if (b.go.activeInHierarchy) Call(b, "OnApplicationPause", paused);
	}

	// one frame of the player loop
	public static void Step() {
		Time.frameCount++;
		double dt = frameTime * Time.timeScale;
		realTime += frameTime;
		time += dt;
		Time.deltaTime = (float)dt;
		Input.BeginFrame();
		foreach (MonoBehaviour b in LiveBehaviours()) if (Runnable(b) && !b.started) CallStart(b);

		float fdt = Time.fixedDeltaTime;
		if (Time.timeScale > 0f && fdt > 0f) {
			while (fixedTime + fdt <= time + 1e-6) {
				fixedTime += fdt;
				inFixed = true;
				Time.deltaTime = fdt;
				RunPass("FixedUpdate");
				Physics.Simulate(fdt);
				RunCoroutines(2);
				inFixed = false;
			}
		}
		Time.deltaTime = (float)dt;
		RunPass("Update");
		RunCoroutines(0);
		RunInvokes();
		RunPass("LateUpdate");
		GUI.BeginPass();
		// OnGUI runs once per frame here, drawing and reading the mouse in the same call, unlike
		// Unity, which calls it several times a frame, once for each GUI event such as layout,
		// repaint and each input event.
		RunPass("OnGUI");
		GUI.EndPass();
		RunCoroutines(1);
		RunDestroys();
		if (pendingLevel >= 0) {
			int l = pendingLevel;
			AsyncOperation op = pendingOp;
			pendingLevel = -1; pendingOp = null;
			// A requested load, plain or async, runs here at the end of the frame that asked for
			// it, and its AsyncOperation is done at once, unlike Unity, where an async load goes
			// on over later frames.
			LoadSceneNow(l);
			if (op != null) op.done = true;
		}
		Input.EndFrame();
	}

	// ---- scenes ----
	static int SceneIndex(string name) { return sceneNames.IndexOf(name); }
	internal static AsyncOperation RequestLoad(int index, string name, bool async) {
		if (index < 0 || index >= sceneNames.Count) { Debug.LogError("Level '" + (name ?? index.ToString()) + "' couldn't be loaded"); return null; }
		pendingLevel = index;
		pendingOp = async ? new AsyncOperation() : null;
		return pendingOp ?? new AsyncOperation();
	}
	internal static int LevelIndex(string name) { return SceneIndex(name); }

	static void LoadSceneNow(int index) {
		foreach (GameObject go in objects.ToArray())
			if (!go.destroyed && !go.isAsset && go.transform.parent == null && !go.dontDestroy) DestroyGo(go);
		destroyQueue.RemoveAll(d => !d.obj);
		loadedLevelName = sceneNames[index];
		building = true;
		try { sceneBuilds[index](); }
		finally { building = false; sceneLoaded = true; }
		foreach (GameObject go in LiveObjects().ToArray())
			if (!go.destroyed && go.activeInHierarchy) AwakeOwn(go);
		foreach (MonoBehaviour b in LiveBehaviours()) if (b.go.activeInHierarchy) Call(b, "OnLevelWasLoaded", index);
	}

	// ---- registry ----
	internal static void AddObject(GameObject go) { objects.Add(go); worldVersion++; }
	internal static void Register(MonoBehaviour b) { behaviours.Add(b); }
	internal static List<GameObject> LiveObjects() {
		if (objectsDirty) { objects.RemoveAll(g => g.destroyed || g.isAsset); objectsDirty = false; }
		return objects;
	}
	static MonoBehaviour[] LiveBehaviours() {
		if (behavioursDirty) { behaviours.RemoveAll(b => b.destroyed || b.go.isAsset); behavioursDirty = false; }
		return behaviours.ToArray();
	}
	static bool Runnable(MonoBehaviour b) {
		return !b.destroyed && b.enabledFlag && b.awakened && !b.go.isAsset && b.go.activeInHierarchy;
	}

	static readonly Dictionary<Type, Array> findCache = new Dictionary<Type, Array>();
	static int findVersion = -1;
	internal static Object[] FindLive(Type type) {
		if (findVersion != worldVersion) { findCache.Clear(); findVersion = worldVersion; }
		if (!findCache.TryGetValue(type, out Array arr)) {
			var l = new List<Object>();
			bool gos = type.IsAssignableFrom(typeof(GameObject));
			foreach (GameObject g in LiveObjects()) {
				if (!g.activeInHierarchy) continue;
				if (gos) l.Add(g);
				foreach (Component c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) l.Add(c);
			}
			arr = Array.CreateInstance(type, l.Count);
			for (int i = 0; i < l.Count; i++) arr.SetValue(l[i], i);
			findCache[type] = arr;
		}
		return (Object[])arr.Clone();
	}

	internal static Component AddComponent(GameObject go, Type type) {
		if (go.destroyed) return null;
		foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
			foreach (Type need in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
				if (need != null && go.GetComponent(need) == null) AddComponent(go, need);
		Component c = (Component)Activator.CreateInstance(type, true);
		c.go = go;
		go.components.Add(c);
		worldVersion++;
		if (c is MonoBehaviour b) {
			Register(b);
			if (!Deferring && !go.isAsset && go.activeInHierarchy) AwakeOne(b);
		}
		return c;
	}

	// ---- lifecycle ----
	static bool Deferring { get { return building || !sceneLoaded; } }

	// Awake + OnEnable for every not yet awakened behaviour under root (active objects only)
	internal static void Awaken(GameObject root) {
		if (Deferring || root.isAsset || !root.activeInHierarchy) return;
		AwakeTree(root);
	}
	static void AwakeTree(GameObject go) {
		if (go.destroyed || !go.activeInHierarchy) return;
		AwakeOwn(go);
		foreach (Transform c in go.transform.children.ToArray()) AwakeTree(c.gameObject);
	}
	static void AwakeOwn(GameObject go) {
		foreach (Component c in go.components.ToArray())
			if (c is MonoBehaviour b) AwakeOne(b);
	}
	static void AwakeOne(MonoBehaviour b) {
		if (b.destroyed || !b.go.activeInHierarchy) return;
		if (!b.awakened) { b.awakened = true; Call(b, "Awake", null); }
		UpdateEnabled(b);
	}

	internal static void UpdateEnabled(MonoBehaviour b) {
		bool on = b.awakened && !b.destroyed && b.enabledFlag && !b.go.isAsset && b.go.activeInHierarchy;
		if (on == b.onEnabled) return;
		b.onEnabled = on;
		Call(b, on ? "OnEnable" : "OnDisable", null);
	}

	internal static void ActivityChanged(GameObject go) {
		if (go.activeInHierarchy) { Awaken(go); return; }
		foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(true)) {
			UpdateEnabled(b);
			StopCoroutines(b, c => true);
		}
	}

	static void CallStart(MonoBehaviour b) {
		b.started = true;
		if (!b.doomed) Call(b, "Start", null);
	}

	static void RunPass(string message) {
		foreach (MonoBehaviour b in LiveBehaviours()) {
			if (b.started && Methods(b.GetType(), message).Length == 0) continue;
			if (!Runnable(b)) continue;
			if (!b.started) CallStart(b);
			if (Runnable(b)) Call(b, message, null);
		}
	}

	// ---- messages by reflection ----
	static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
	static MethodInfo[] Methods(Type t, string name) {
		if (methodCache.TryGetValue((t, name), out MethodInfo[] ms)) return ms;
		var l = new List<MethodInfo>();
		for (Type x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(object); x = x.BaseType)
			foreach (MethodInfo m in x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !l.Any(o => o.GetParameters().Length == m.GetParameters().Length)) l.Add(m);
		ms = l.ToArray();
		methodCache[(t, name)] = ms;
		return ms;
	}
	internal static MethodInfo FindMethod(Type t, string name, bool withValue) {
		MethodInfo[] ms = Methods(t, name);
		if (ms.Length == 0) return null;
		foreach (MethodInfo m in ms) if ((m.GetParameters().Length == 1) == withValue) return m;
		return ms[0];
	}

	// calls name on target (arg null = no argument); returns false if it has no such method
	static bool Call(Component target, string name, object arg) {
		MethodInfo m = FindMethod(target.GetType(), name, arg != null);
		if (m == null) return false;
		ParameterInfo[] ps = m.GetParameters();
		object[] args = null;
		if (ps.Length == 1) {
			Type pt = ps[0].ParameterType;
			object v = arg;
			if (v == null) v = pt.IsValueType ? Activator.CreateInstance(pt) : null;
			else if (!pt.IsInstanceOfType(v)) {
				try { v = Convert.ChangeType(v, pt); }
				catch { Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": wrong parameter type " + arg.GetType().Name); return true; }
			}
			args = new object[] { v };
		}
		object r = Invoke(target, m, args);
		if (r is IEnumerator ie && target is MonoBehaviour mb) mb.StartCoroutine(ie);
		return true;
	}
	static object Invoke(object target, MethodInfo m, object[] args) {
		try { return m.Invoke(target, args); }
		catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
		return null;
	}
	internal static void LogException(Exception e) {
		string where = string.Join(" | ", (e.StackTrace ?? "").Split('\n').Select(s => s.Trim()).Where(s => s.Length > 0).Take(3));
		Debug.LogError(e.GetType().Name + ": " + e.Message + " [" + where + "]");
	}

	internal static bool Send(GameObject go, string name, object value) {
		if (go == null || !go.activeInHierarchy) return false;
		bool got = false;
		foreach (Component c in go.components.ToArray())
			if (!c.destroyed && c is MonoBehaviour && Call(c, name, value)) got = true;
		return got;
	}

	// ---- coroutines ----
	static readonly List<Coroutine> coroutines = new List<Coroutine>();

	internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
		if (routine == null) return null;
		var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
		if (!owner || !owner.go.activeInHierarchy) {
			Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
			co.done = true;
			return co;
		}
		coroutines.Add(co);
		Advance(co);
		return co;
	}
	internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which) {
		foreach (Coroutine c in coroutines) if (c.owner == (object)owner && which(c)) c.done = true;
	}

	static void Advance(Coroutine co) {
		bool more;
		try { more = co.routine.MoveNext(); }
		catch (Exception e) { LogException(e); more = false; }
		if (!more) { co.done = true; return; }
		object y = co.routine.Current;
		co.yieldFrame = Time.frameCount;
		if (y is WaitForSeconds w) co.resumeAt = time + w.seconds;
		else if (y is IEnumerator ie) y = StartCoroutine(co.owner, ie, null);
		co.wait = y;
	}

	// phase 0 after Update, 1 at the end of the frame, 2 after each fixed step
	static void RunCoroutines(int phase) {
		int n = coroutines.Count;
		for (int i = 0; i < n; i++) {
			Coroutine co = coroutines[i];
			if (co.done) continue;
			if (!co.owner || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
			if (Ready(co, phase)) Advance(co);
		}
		coroutines.RemoveAll(c => c.done);
	}
	static readonly Dictionary<Type, PropertyInfo> isDoneCache = new Dictionary<Type, PropertyInfo>();
	static bool Ready(Coroutine co, int phase) {
		object w = co.wait;
		if (w is WaitForFixedUpdate) return phase == 2;
		if (w is WaitForEndOfFrame) return phase == 1;
		if (phase != 0) return false;
		if (w is WaitForSeconds) return time >= co.resumeAt - 1e-6;
		if (w is Coroutine c) return c.done;
		if (w is AsyncOperation op) return op.isDone;
		// Another yielded object is waited on through a public bool isDone property when it has
		// one, unlike Unity, which resumes after one frame for a yielded object it does not know.
		if (w != null && !(w is YieldInstruction)) {
			Type t = w.GetType();
			if (!isDoneCache.TryGetValue(t, out PropertyInfo p)) {
				p = t.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
				if (p != null && p.PropertyType != typeof(bool)) p = null;
				isDoneCache[t] = p;
			}
			if (p != null) return (bool)p.GetValue(w);
		}
		return Time.frameCount > co.yieldFrame;
	}

	// ---- Invoke ----
	class InvokeEntry { public MonoBehaviour b; public string name; public double at; public float rate; }
	static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
	internal static void AddInvoke(MonoBehaviour b, string name, float delay, float rate) {
		invokes.Add(new InvokeEntry { b = b, name = name, at = time + delay, rate = rate });
	}
	internal static void CancelInvoke(MonoBehaviour b, string name) {
		invokes.RemoveAll(e => e.b == (object)b && (name == null || e.name == name));
	}
	static void RunInvokes() {
		foreach (InvokeEntry e in invokes.ToArray()) {
			if (!invokes.Contains(e)) continue;
			if (!e.b) { invokes.Remove(e); continue; }
			if (time < e.at - 1e-6) continue;
			if (e.rate > 0f) e.at += e.rate; else invokes.Remove(e);
			if (e.b.go.activeInHierarchy && !Call(e.b, e.name, null))
				Debug.LogError("Trying to Invoke method: " + e.b.GetType().Name + "." + e.name + " couldn't be called.");
		}
	}

	// ---- Destroy ----
	struct PendingDestroy { public Object obj; public double at; }
	static readonly List<PendingDestroy> destroyQueue = new List<PendingDestroy>();
	internal static void QueueDestroy(Object obj, float delay) {
		destroyQueue.Add(new PendingDestroy { obj = obj, at = time + delay });
		if (delay <= 0f) obj.doomed = true;
	}
	static void RunDestroys() {
		foreach (PendingDestroy d in destroyQueue.ToArray())
			if (time >= d.at - 1e-6) { destroyQueue.Remove(d); DestroyNow(d.obj); }
	}
	internal static void DestroyNow(Object obj) {
		if (!obj) return;
		if (obj is GameObject go) DestroyGo(go);
		else if (obj is Transform) Debug.LogError("Destroying the Transform component is not permitted: destroy the GameObject instead.");
		else if (obj is Component c) { DestroyComp(c); c.go.components.Remove(c); }
		else obj.destroyed = true;
	}
	static void DestroyGo(GameObject go) {
		if (go.destroyed) return;
		foreach (Transform ch in go.transform.children.ToArray()) DestroyGo(ch.gameObject);
		foreach (Component c in go.components.ToArray()) DestroyComp(c);
		go.destroyed = true;
		go.transform.Unlink();
		objectsDirty = true;
		worldVersion++;
	}
	static void DestroyComp(Component c) {
		if (c.destroyed) return;
		if (c is MonoBehaviour b) {
			if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable", null); }
			if (b.awakened) Call(b, "OnDestroy", null);
			StopCoroutines(b, x => true);
			CancelInvoke(b, null);
			behavioursDirty = true;
		}
		c.destroyed = true;
		worldVersion++;
	}
}

}
