// Stand-in for the engine's Screen: size set by the host through Engine.SetScreen.
namespace UnityEngine {

public sealed class Screen {
	internal static int w = 1024, h = 768;
	public static int width { get { return w; } }
	public static int height { get { return h; } }
	public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
}

}
