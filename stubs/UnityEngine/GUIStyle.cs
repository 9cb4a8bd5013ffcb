// Stand-in for the engine's GUI styling types (GUIStyle, GUIStyleState, GUISkin, GUIContent, Font, TextAnchor, ScaleMode): state only.
namespace UnityEngine {

public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

public class Font : Object {
	public Font() { }
	public Font(string name) { this.name = name; }
}

public class GUIStyleState {
	public Color textColor = Color.black;
	public Texture2D background;
}

public class GUIStyle {
	public string name = "";
	public GUIStyleState normal = new GUIStyleState();
	public GUIStyleState active = new GUIStyleState();
	public Font font;
	public TextAnchor alignment;

	public GUIStyle() { }
	public GUIStyle(GUIStyle other) {
		name = other.name; font = other.font;
		alignment = other.alignment;
		normal = Copy(other.normal); active = Copy(other.active);
	}
	static GUIStyleState Copy(GUIStyleState s) {
		GUIStyleState c = new GUIStyleState(); c.textColor = s.textColor; c.background = s.background; return c;
	}
}

public class GUISkin : Object {
	public Font font;
	public GUIStyle box = new GUIStyle();
	public GUIStyle label = new GUIStyle();
	public GUIStyle button = new GUIStyle();
	public GUIStyle window = new GUIStyle();
	public GUIStyle horizontalSlider = new GUIStyle();
	public GUIStyle horizontalSliderThumb = new GUIStyle();

	// the engine's built-in skin: light text
	internal static GUISkin MakeDefault() {
		GUISkin k = new GUISkin();
		k.name = "GameSkin";
		foreach (GUIStyle s in new GUIStyle[] { k.box, k.label, k.button, k.window, k.horizontalSlider, k.horizontalSliderThumb })
			s.normal.textColor = Color.white;
		k.box.name = "box"; k.label.name = "label"; k.button.name = "button"; k.window.name = "window";
		k.horizontalSlider.name = "horizontalslider"; k.horizontalSliderThumb.name = "horizontalsliderthumb";
		return k;
	}
}

public class GUIContent {
	public string text = "";
	public Texture image;
	public string tooltip = "";

	public GUIContent() { }
	public GUIContent(string text) : this(text, null, "") { }
	public GUIContent(Texture image) : this("", image, "") { }
	public GUIContent(string text, Texture image) : this(text, image, "") { }
	public GUIContent(string text, string tooltip) : this(text, null, tooltip) { }
	public GUIContent(Texture image, string tooltip) : this("", image, tooltip) { }
	public GUIContent(string text, Texture image, string tooltip) { this.text = text ?? ""; this.image = image; this.tooltip = tooltip ?? ""; }
	public GUIContent(GUIContent src) : this(src.text, src.image, src.tooltip) { }
}

}
