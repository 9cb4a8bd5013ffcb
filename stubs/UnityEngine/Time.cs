// Stand-in for the engine's Time: game clock advanced by Engine.Step (fixed frame length from the host).
namespace UnityEngine {

public sealed class Time {
	static float scale = 1f;
	public static float time { get { return (float)(Engine.inFixed ? Engine.fixedTime : Engine.time); } }
	public static float deltaTime { get; internal set; }
	public static float fixedDeltaTime { get; set; } = 0.02f;
	public static float timeScale { get { return scale; } set { scale = value < 0f ? 0f : value; } }
	public static int frameCount { get; internal set; }
	public static float realtimeSinceStartup { get { return (float)Engine.realTime; } }
}

}
