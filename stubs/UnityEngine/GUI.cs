// Stand-in for the engine's immediate-mode GUI (GUI, GUIUtility): records what each OnGUI pass draws and reacts to the mouse.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine {

// One thing drawn by an OnGUI pass; rect in screen pixels, top-left origin.
public struct GUIItem {
	public string kind;      // the GUI method: Label, Button, Box, DrawTexture, HorizontalSlider, SelectionGrid, Window
	public Rect rect;
	public string text;      // label/button text, image or texture name, slider value
	public Color color;      // GUI.color when drawn
	public Color textColor;  // the style's normal.textColor (text items), else white
	public bool on;          // SelectionGrid: the selected cell
}

public class GUI {
	public delegate void WindowFunction(int id);

	// What the last complete OnGUI pass drew (host side).
	public static List<GUIItem> drawn = new List<GUIItem>();

	public static Color color = Color.white;
	public static Matrix4x4 matrix = Matrix4x4.identity;

	static string tip = "";
	public static string tooltip { get { return tip; } set { tip = value ?? ""; } }

	static GUISkin skinSet, skinDefault;
	public static GUISkin skin {
		get { if (skinSet != null) return skinSet; if (skinDefault == null) skinDefault = GUISkin.MakeDefault(); return skinDefault; }
		set { skinSet = value; }
	}

	// pass state: items being recorded, group/window offset (before the matrix) and clip (screen)
	static List<GUIItem> building = new List<GUIItem>();
	static Vector2 offset;
	static Rect clip;
	static readonly Stack<KeyValuePair<Vector2, Rect>> groups = new Stack<KeyValuePair<Vector2, Rect>>();
	static bool mouseUsed;
	static readonly Rect noClip = new Rect(-1e6f, -1e6f, 2e6f, 2e6f);

	internal static void BeginPass() {
		building = new List<GUIItem>();
		color = Color.white;
		matrix = Matrix4x4.identity;
		tip = ""; skinSet = null; mouseUsed = false;
		groups.Clear(); offset = Vector2.zero; clip = noClip;
	}

	internal static void EndPass() {
		drawn = building;
	}

	// ---- helpers ----
	internal static Vector2 Unclip(Vector2 p) { return new Vector2(p.x + offset.x, p.y + offset.y); }

	// local rect -> screen rect (group/window offset, then GUI.matrix: translation and scale; rotation ignored)
	static Rect ToScreen(Rect r) {
		Vector3 c = matrix.MultiplyPoint3x4(new Vector3(r.x + offset.x + r.width * 0.5f, r.y + offset.y + r.height * 0.5f, 0));
		float w = r.width * matrix.MultiplyVector(new Vector3(1, 0, 0)).magnitude;
		float h = r.height * matrix.MultiplyVector(new Vector3(0, 1, 0)).magnitude;
		return new Rect(c.x - w * 0.5f, c.y - h * 0.5f, w, h);
	}

	static Rect Intersect(Rect a, Rect b) {
		float x0 = Mathf.Max(a.x, b.x), y0 = Mathf.Max(a.y, b.y);
		float x1 = Mathf.Min(a.x + a.width, b.x + b.width), y1 = Mathf.Min(a.y + a.height, b.y + b.height);
		return new Rect(x0, y0, Mathf.Max(0, x1 - x0), Mathf.Max(0, y1 - y0));
	}

	static Vector2 Mouse() {
		Vector3 m = Input.mousePosition;
		return new Vector2(m.x, Screen.height - m.y);
	}

	static bool Inside(Rect s, Vector2 p) {
		return p.x >= s.x && p.x < s.x + s.width && p.y >= s.y && p.y < s.y + s.height;
	}

	static bool Hit(Rect s) {
		Vector2 p = Mouse();
		return Inside(s, p) && Inside(clip, p);
	}

	// the mouse button was released inside s this frame, and no control took that release yet
	static bool Released(Rect s) {
		if (mouseUsed || !Input.GetMouseButtonUp(0) || !Hit(s)) return false;
		mouseUsed = true;
		return true;
	}

	static void Add(string kind, Rect s, string text, GUIStyle style, bool on) {
		Rect v = Intersect(s, clip);
		if (v.width <= 0 && s.width > 0 || v.height <= 0 && s.height > 0) return; // clipped away by a group
		GUIItem it = new GUIItem();
		it.kind = kind; it.rect = s; it.text = text ?? ""; it.color = color; it.on = on;
		it.textColor = style != null ? style.normal.textColor : Color.white;
		building.Add(it);
	}

	static string Text(GUIContent c) {
		if (c == null) return "";
		if (!string.IsNullOrEmpty(c.text)) return c.text;
		return c.image != null ? c.image.name : "";
	}

	static void Tip(GUIContent c, Rect s) {
		if (c != null && !string.IsNullOrEmpty(c.tooltip) && Hit(s)) tip = c.tooltip;
	}

	// ---- Label / Box ----
	public static void Label(Rect position, string text) { Label(position, new GUIContent(text), skin.label); }
	public static void Label(Rect position, string text, GUIStyle style) { Label(position, new GUIContent(text), style); }
	public static void Label(Rect position, Texture image) { Label(position, new GUIContent(image), skin.label); }
	public static void Label(Rect position, GUIContent content) { Label(position, content, skin.label); }
	public static void Label(Rect position, GUIContent content, GUIStyle style) {
		Rect s = ToScreen(position);
		Add("Label", s, Text(content), style, false);
		Tip(content, s);
	}

	public static void Box(Rect position, string text) { Box(position, new GUIContent(text), skin.box); }
	public static void Box(Rect position, string text, GUIStyle style) { Box(position, new GUIContent(text), style); }
	public static void Box(Rect position, GUIContent content) { Box(position, content, skin.box); }
	public static void Box(Rect position, GUIContent content, GUIStyle style) {
		Rect s = ToScreen(position);
		Add("Box", s, Text(content), style, false);
		Tip(content, s);
	}

	// ---- DrawTexture ----
	public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill); }
	public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) {
		if (image == null) return;
		Add("DrawTexture", ToScreen(position), image.name, null, false);
	}

	// ---- Button ----
	public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text), skin.button); }
	public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
	public static bool Button(Rect position, Texture image) { return Button(position, new GUIContent(image), skin.button); }
	public static bool Button(Rect position, Texture image, GUIStyle style) { return Button(position, new GUIContent(image), style); }
	public static bool Button(Rect position, GUIContent content) { return Button(position, content, skin.button); }
	public static bool Button(Rect position, GUIContent content, GUIStyle style) {
		Rect s = ToScreen(position);
		Add("Button", s, Text(content), style, false);
		Tip(content, s);
		return Released(s);
	}

	// ---- HorizontalSlider: while the mouse is held inside, the value follows its x ----
	public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) {
		return HorizontalSlider(position, value, leftValue, rightValue, skin.horizontalSlider, skin.horizontalSliderThumb);
	}
	public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb) {
		Rect s = ToScreen(position);
		if ((Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) && Hit(s) && s.width > 0) {
			float t = Mathf.Clamp01((Mouse().x - s.x) / s.width);
			value = leftValue + (rightValue - leftValue) * t;
		}
		Add("HorizontalSlider", s, value.ToString("0.###", CultureInfo.InvariantCulture), slider, false);
		return value;
	}

	// ---- SelectionGrid: released inside a cell selects it; each cell is recorded ----
	public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) {
		return SelectionGrid(position, selected, texts, xCount, skin.button);
	}
	public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style) {
		int n = texts == null ? 0 : texts.Length;
		if (n == 0) return selected;
		if (xCount < 1) xCount = 1;
		int rows = (n + xCount - 1) / xCount;
		float cw = position.width / xCount, ch = position.height / rows;
		Rect[] cells = new Rect[n];
		for (int i = 0; i < n; i++) {
			cells[i] = ToScreen(new Rect(position.x + (i % xCount) * cw, position.y + (i / xCount) * ch, cw, ch));
			if (Released(cells[i])) selected = i;
		}
		for (int i = 0; i < n; i++) Add("SelectionGrid", cells[i], texts[i], style, i == selected);
		return selected;
	}

	// ---- Window: recorded, then its function runs with contents offset by the window rect ----
	public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) {
		return Window(id, clientRect, func, text, skin.window);
	}
	public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) {
		Vector2 o = offset; Rect c = clip;
		offset = Vector2.zero; clip = noClip; // windows sit at the top level, not inside groups
		Rect s = ToScreen(clientRect);
		Add("Window", s, text, style, false);
		offset = new Vector2(clientRect.x, clientRect.y);
		clip = s;
		try {
			if (func != null) func(id);
		} finally {
			offset = o; clip = c;
		}
		return clientRect;
	}

	// ---- groups: contents offset by and clipped to the group rect ----
	public static void BeginGroup(Rect position) {
		groups.Push(new KeyValuePair<Vector2, Rect>(offset, clip));
		Rect s = ToScreen(position);
		offset = new Vector2(offset.x + position.x, offset.y + position.y);
		clip = Intersect(clip, s);
	}

	public static void EndGroup() {
		if (groups.Count == 0) return;
		KeyValuePair<Vector2, Rect> g = groups.Pop();
		offset = g.Key; clip = g.Value;
	}
}

public class GUIUtility {
	public static void RotateAroundPivot(float angle, Vector2 pivotPoint) {
		Vector2 p = GUI.Unclip(pivotPoint);
		Vector3 v = new Vector3(p.x, p.y, 0);
		GUI.matrix = Matrix4x4.TRS(v, Quaternion.Euler(0, 0, angle), Vector3.one) * Matrix4x4.TRS(-v, Quaternion.identity, Vector3.one) * GUI.matrix;
	}
}

}
