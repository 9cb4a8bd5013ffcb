// Stand-in for the engine's Input: touches, mouse (finger 0), keys, buttons, axes, acceleration, all fed by the host.
using System.Collections.Generic;

namespace UnityEngine {

public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

public struct Touch {
	public int fingerId { get; internal set; }
	public Vector2 position { get; internal set; }
	public Vector2 deltaPosition { get; internal set; }
	public TouchPhase phase { get; internal set; }
}

public sealed class Input {
	// a digital input: the host's state between frames, seen by the game once per frame
	class Btn {
		internal bool host, held, down, up, pressed, released;
		internal void Set(bool d) { if (d && !host) pressed = true; if (!d && host) released = true; host = d; }
		internal void Frame() {
			down = up = false;
			if (!held && (host || pressed)) { held = true; down = true; }
			else if (held && (!host || released)) { held = false; up = true; }
			pressed = released = false;
		}
	}
	class Finger { internal Btn b = new Btn(); internal Vector2 pos, prev; }

	static readonly SortedDictionary<int, Finger> fingers = new SortedDictionary<int, Finger>();
	static readonly Dictionary<KeyCode, Btn> keys = new Dictionary<KeyCode, Btn>();
	static readonly Dictionary<string, Btn> buttons = new Dictionary<string, Btn>();
	static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
	static Touch[] current = new Touch[0];
	static Vector2 mouseDelta;

	// ---- host side ----
	public static string[] hostJoysticks = new string[0];
	public static Vector3 hostAcceleration = new Vector3(0f, 0f, -1f);
	public static void HostTouch(int fingerId, Vector2 screenPos, bool down) {
		if (!fingers.TryGetValue(fingerId, out Finger f)) fingers[fingerId] = f = new Finger();
		f.pos = screenPos;
		f.b.Set(down);
	}
	public static void HostKey(KeyCode key, bool down) { Get(keys, key).Set(down); }
	public static void HostButton(string name, bool down) { Get(buttons, name).Set(down); }
	static Btn Get<K>(Dictionary<K, Btn> d, K k) {
		if (!d.TryGetValue(k, out Btn b)) d[k] = b = new Btn();
		return b;
	}

	internal static void BeginFrame() {
		var list = new List<Touch>();
		foreach (var kv in fingers) {
			Finger f = kv.Value;
			f.b.Frame();
			TouchPhase ph;
			if (f.b.down) { ph = TouchPhase.Began; f.prev = f.pos; }
			else if (f.b.up) ph = TouchPhase.Ended;
			else if (f.b.held) ph = f.pos == f.prev ? TouchPhase.Stationary : TouchPhase.Moved;
			else continue;
			list.Add(new Touch { fingerId = kv.Key, position = f.pos, deltaPosition = f.pos - f.prev, phase = ph });
		}
		current = list.ToArray();
		mouseDelta = fingers.TryGetValue(0, out Finger f0) ? f0.pos - f0.prev : Vector2.zero;
		foreach (Btn b in keys.Values) b.Frame();
		foreach (Btn b in buttons.Values) b.Frame();
	}
	internal static void EndFrame() {
		foreach (Finger f in fingers.Values) f.prev = f.pos;
	}

	// ---- game side ----
	public static Touch[] touches { get { return (Touch[])current.Clone(); } }

	/// <summary>
	/// Only button 0 is backed, by finger 0, so the mouse button calls are always false for buttons
	/// 1 and 2 in this stub, unlike Unity, which reports the right and middle buttons.
	/// </summary>
	static Btn Mouse(int button) { return button == 0 && fingers.TryGetValue(0, out Finger f) ? f.b : null; }
	public static Vector3 mousePosition { get { return fingers.TryGetValue(0, out Finger f) ? new Vector3(f.pos.x, f.pos.y, 0f) : Vector3.zero; } }
	public static bool GetMouseButton(int button) { Btn b = Mouse(button); return b != null && b.held; }
	public static bool GetMouseButtonDown(int button) { Btn b = Mouse(button); return b != null && b.down; }
	public static bool GetMouseButtonUp(int button) { Btn b = Mouse(button); return b != null && b.up; }

	public static bool GetKey(KeyCode key) { return keys.TryGetValue(key, out Btn b) && b.held; }
	public static bool GetKeyDown(KeyCode key) { return keys.TryGetValue(key, out Btn b) && b.down; }

	/// <summary>
	/// A button name the host never sent gives false in this stub, unlike Unity, which throws for a
	/// name not set up in the input manager.
	/// </summary>
	public static bool GetButton(string name) { return buttons.TryGetValue(name, out Btn b) && b.held; }

	// "Mouse X"/"Mouse Y" also follow finger 0 (pixels * 0.1, the engine's default sensitivity)
	public static float GetAxis(string name) {
		// An unknown axis name counts as 0 here, unlike Unity, which throws for an axis not set up
		// in the input manager.
		axes.TryGetValue(name, out float v);
		if (name == "Mouse X") v += mouseDelta.x * 0.1f;
		else if (name == "Mouse Y") v += mouseDelta.y * 0.1f;
		return v;
	}
	/// <summary>
	/// Same value as GetAxis in this stub; in Unity, GetAxis smooths keyboard and joystick input
	/// and GetAxisRaw does not.
	/// </summary>
	public static float GetAxisRaw(string name) { return GetAxis(name); }
	public static string[] GetJoystickNames() { return (string[])hostJoysticks.Clone(); }
	public static Vector3 acceleration { get { return hostAcceleration; } }
}

public enum KeyCode {
	None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
	Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
	A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
	Delete = 127,
	UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
	Home = 278, End = 279, PageUp = 280, PageDown = 281,
	F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
	RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
	Menu = 319, Mouse0 = 323, Mouse1, Mouse2,
	JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
	JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11
}

}
