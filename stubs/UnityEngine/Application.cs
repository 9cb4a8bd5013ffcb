// Stand-in for the engine's Application: level loading through Engine, reachability set by the host.
using System;

namespace UnityEngine {

public sealed class Application {
	/// <summary>
	/// Taken from OFFLINE or set by the host; Unity reads the device's real network instead.
	/// </summary>
	public static NetworkReachability hostReachability =
		Environment.GetEnvironmentVariable("OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
	public static NetworkReachability internetReachability { get { return hostReachability; } }

	public static string loadedLevelName { get { return Engine.loadedLevelName; } }
	public static void LoadLevel(int index) { Engine.RequestLoad(index, null, false); }
	public static void LoadLevel(string name) { Engine.RequestLoad(Engine.LevelIndex(name), name, false); }
	public static AsyncOperation LoadLevelAsync(int index) { return Engine.RequestLoad(index, null, true); }
	public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoad(Engine.LevelIndex(name), name, true); }

	public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
}

}
