// Stand-in for the engine's Resources: Load returns what the host registered under the path.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public sealed class Resources {
	static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

	public static void Register(string path, Object obj) { registered[path] = obj; }
	public static Object Load(string path) { return registered.TryGetValue(path, out Object o) && o ? o : null; }
	public static Object Load(string path, Type systemTypeInstance) {
		Object o = Load(path);
		return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
	}
	public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
	/// <summary>
	/// Frees nothing in this stub and returns an operation that is already done; Unity unloads
	/// unused assets asynchronously.
	/// </summary>
	public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
}

}
