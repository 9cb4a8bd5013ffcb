// The start: builds the game's scenes, loads splash and runs the engine's frames from typed commands.
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Holds the host's single-touch position between commands, so "release" and the second half of
/// "tap" lift the finger where it last went down.
/// </summary>
static class Program {
	static Vector2 finger;

	static void Main() {
		// Setting the invariant culture here makes float.Parse of command arguments and every
		// ToString("0.00") in State use '.' as the decimal point, whatever the machine's locale.
		CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		Engine.SetScreen(1024, 768);
		// Each Engine.Step advances one 1/30 s frame, and the "seconds" command converts to frames
		// with this value.
		Engine.frameTime = 1f / 30f;
		// All scenes must be registered before the first LoadScene, since "splash" is looked up by
		// name.
		Scenes.Add();
		Engine.LoadScene("splash");
		string line;
		// Reads one command per line until input ends or "quit" arrives. Words are split on spaces
		// and blank lines are skipped. "ok" is printed after every command that returns, "quit"
		// included. A thrown exception prints "error:" with its message flattened to one line, and
		// reading continues.
		while ((line = Console.ReadLine()) != null) {
			string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0) continue;
			try {
				bool more = Run(a);
				Console.WriteLine("ok");
				if (!more) return;
			} catch (Exception e) {
				Console.WriteLine("error: " + e.Message.Replace('\n', ' '));
			}
		}
	}

	/// <summary>
	/// Runs n engine frames in a row; n of zero or less runs none.
	/// </summary>
	static void Frames(int n) {
		for (int i = 0; i < n; i++) Engine.Step();
	}

	// GUI coordinates (top-left origin) to touch coordinates (bottom-left origin)
	static void Touch(string x, string y, bool down) {
		// A null x keeps the previous finger and only changes the down flag. Otherwise y is
		// flipped against the screen height: with a 768-high screen, y=100 becomes 668.
		if (x != null) finger = new Vector2(float.Parse(x), Screen.height - float.Parse(y));
		Input.HostTouch(0, finger, down);
	}

	/// <summary>
	/// Returns false only for "quit", which makes Main stop. A missing argument or unparsable
	/// number throws and is reported by Main.
	/// </summary>
	static bool Run(string[] a) {
		switch (a[0]) {
		case "frames": Frames(int.Parse(a[1])); break;
		// The seconds are rounded to whole frames: 2.5 / (1/30) = 75 frames.
		case "seconds": Frames((int)Math.Round(float.Parse(a[1]) / Engine.frameTime)); break;
		// A tap is the finger down for one frame, then up for one frame, so it always takes two
		// frames.
		case "tap": Touch(a[1], a[2], true); Frames(1); Touch(null, null, false); Frames(1); break;
		case "hold": Touch(a[1], a[2], true); break;
		case "release": Touch(null, null, false); break;
		// The key name is matched case-insensitively against KeyCode. Any second word other than
		// "down" means up.
		case "key": Input.HostKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true), a[2] == "down"); break;
		case "button": Input.HostButton(a[1], a[2] == "down"); break;
		// "on" reports one joystick named "Joypad 1"; any other word reports none.
		case "joystick": Input.hostJoysticks = a[1] == "on" ? new string[] { "Joypad 1" } : new string[0]; break;
		case "pause": Engine.ApplicationPause(true); break;
		case "resume": Engine.ApplicationPause(false); break;
		case "load": Engine.LoadScene(a[1]); break;
		case "gui":
			// Prints one line per GUI item drawn: kind, integer rect, then r,g,b,a of the text
			// colour when "colors" is given, then the text with newlines written as \n.
			foreach (GUIItem g in GUI.drawn)
				Console.WriteLine(g.kind + " " + (int)g.rect.x + " " + (int)g.rect.y + " " + (int)g.rect.width + " " + (int)g.rect.height
					+ (a.Length > 1 && a[1] == "colors" ? " " + g.textColor.r.ToString("0.00") + "," + g.textColor.g.ToString("0.00") + "," + g.textColor.b.ToString("0.00") + "," + g.textColor.a.ToString("0.00") : "")
					+ " " + (g.text ?? "").Replace("\n", "\\n"));
			break;
		case "state": Console.WriteLine(State()); break;
		case "quit": return false;
		default: throw new Exception("unknown command " + a[0]);
		}
		return true;
	}

	/// <summary>
	/// The scene name is always present. The race fields are added only while a manager with a
	/// player car exists, and the camera position only when a main camera exists.
	/// </summary>
	static string State() {
		string s = "scene=" + Application.loadedLevelName;
		MainLoop_Script m = MainLoop_Script.m;
		if (m != null && m.playerCar != null) {
			Vector3 p = m.playerCar.transform.position;
			// nearest segment start, and the turn (degrees, + to the right) from the car's heading toward two segments on
			trackGenerator tg = GameObject.Find("a-TrackGenerator").GetComponent<trackGenerator>();
			// Linear search for the segment whose start point is nearest the car, by squared
			// distance.
			int seg = 0;
			for (int i = 1; i < tg.startPos.Length; i++)
				if ((tg.startPos[i] - p).sqrMagnitude < (tg.startPos[seg] - p).sqrMagnitude) seg = i;
			// The target is the start of the segment two ahead, clamped to the last segment near
			// the track's end.
			Vector3 f = m.playerCar.transform.forward, t = tg.startPos[Math.Min(seg + 2, tg.startPos.Length - 1)] - p;
			// The cross term's sign gives the side and the dot product the ahead part. Facing +z
			// with the target at +x gives atan2(1, 0) = 90, a right turn; a target straight ahead
			// gives 0.
			double turn = Math.Atan2(f.z * t.x - f.x * t.z, f.x * t.x + f.z * t.z) * 180 / Math.PI;
			s = "state=" + MainLoop_Script.gameState + " time=" + m.raceTimer.ToString("0.00") + " pos=" + p.x.ToString("0.00") + "," + p.y.ToString("0.00") + "," + p.z.ToString("0.00")
				+ " speed=" + m.playerCar.carSpeed.ToString("0.0") + " " + s + " practiceStage=" + MainLoop_Script.practiceStage + " practiceMode=" + MainLoop_Script.practiceMode
				+ " paused=" + m.paused + " ghost=" + m.ghostValid + " camera=" + SmoothFollowCam.cameraSel + " wrongWay=" + m.wrongWayTimer.ToString("0.0") + " seg=" + seg + " turn=" + turn.ToString("0")
				+ " upY=" + m.playerCar.transform.up.y.ToString("0.00") + " rolled=" + m.playerCar.rolledOver + " crashed=" + m.playerCar.crashedOut
				+ " sound=" + MainLoop_Script.opt_sound_vol.ToString("0.00") + " music=" + MainLoop_Script.opt_music_vol.ToString("0.00") + " steer=" + MainLoop_Script.opt_digital
				+ " autogas=" + m.opt_autogas + " joypad=" + MainLoop_Script.opt_joypad + " kit=" + m.mod_kit + " hue=" + m.mod_hue.ToString("0.00") + " bright=" + m.mod_bright.ToString("0.00");
			// the ghost car's place, and the split time (text, colour r,g,b) while it shows in a race
			Vector3 gp = GameObject.Find("GhostCar").transform.position;
			s += " ghostPos=" + gp.x.ToString("0.00") + "," + gp.y.ToString("0.00") + "," + gp.z.ToString("0.00");
			// the segments whose trees, rocks and rails are streamed in, and the helicopter's distance to the car
			int first = -1, last = -1;
			foreach (trackSegment ts in UnityEngine.Object.FindObjectsOfType<trackSegment>())
				if (ts.gotObjects) { first = first < 0 ? ts.segId : Math.Min(first, ts.segId); last = Math.Max(last, ts.segId); }
			s += " streamed=" + first + "-" + last + " chopper=" + (GameObject.Find("chopper").transform.position - p).magnitude.ToString("0");
			// A split is reported only in game state 2, for a Label of at least two characters
			// starting with '+' or '-' whose colour isn't black. Its colour channels are rounded
			// to 0 or 1.
			foreach (GUIItem g in GUI.drawn)
				if (MainLoop_Script.gameState == 2 && g.kind == "Label" && (g.text ?? "").Length > 1 && "+-".Contains(g.text[0]) && g.color != Color.black)
					s += " split=" + g.text + "," + g.color.r.ToString("0") + "," + g.color.g.ToString("0") + "," + g.color.b.ToString("0");
		}
		Camera c = Camera.main;
		if (c != null) {
			Vector3 q = c.transform.position;
			s += " cam=" + q.x.ToString("0.00") + "," + q.y.ToString("0.00") + "," + q.z.ToString("0.00");
		}
		return s;
	}
}
