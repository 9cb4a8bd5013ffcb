using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

// Drives the host in example/ as a player would: typed commands in, its answers out.
public sealed class Game : IDisposable {
	public readonly string prefs;
	public readonly List<string> log = new List<string>();
	Process host;

	public Game(string prefsFile = null, params string[] env) {
		prefs = prefsFile ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
		var si = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll")) {
			RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
		};
		si.Environment["PLAYERPREFS_FILE"] = prefs;
		si.Environment["WWW_PROXY"] = "http://127.0.0.1:1";
		for (int i = 0; i + 1 < env.Length; i += 2)
			si.Environment[env[i]] = env[i + 1];
		host = Process.Start(si);
	}

	// runs one command; returns every line it printed before "ok"
	public List<string> Do(string cmd) {
		host.StandardInput.WriteLine(cmd);
		var lines = new List<string>();
		string line;
		while ((line = host.StandardOutput.ReadLine()) != null) {
			if (line == "ok") return lines;
			if (line.StartsWith("error: ")) throw new Exception(cmd + " -> " + line);
			lines.Add(line);
			log.Add(line);
		}
		throw new Exception(cmd + " -> the host ended: " + string.Join("\n", lines.TakeLast(20)));
	}

	public record Item(string kind, float x, float y, float w, float h, string text);

	public List<Item> Gui() {
		var items = new List<Item>();
		foreach (string l in Do("gui")) {
			string[] a = l.Split(' ', 6);
			if (a.Length >= 5 && int.TryParse(a[1], out _) && int.TryParse(a[4], out _))
				items.Add(new Item(a[0], int.Parse(a[1]), int.Parse(a[2]), int.Parse(a[3]), int.Parse(a[4]), a.Length > 5 ? a[5] : ""));
		}
		return items;
	}

	public bool Shows(string text) => Gui().Any(i => i.text == text);

	public Item Find(string text) {
		var items = Gui();
		return items.FirstOrDefault(i => i.text == text) ?? throw new Exception("not drawn: " + text + " in\n" + string.Join("\n", items));
	}

	public void Tap(string text) => TapAt(Find(text));

	public void TapAt(Item i) {
		Do("tap " + (int)(i.x + i.w / 2) + " " + (int)(i.y + i.h / 2));
		Do("frames 2");
	}

	public Dictionary<string, string> State() {
		var d = new Dictionary<string, string>();
		foreach (string kv in Do("state").Last().Split(' '))
			if (kv.Contains('=')) d[kv.Split('=')[0]] = kv.Substring(kv.IndexOf('=') + 1);
		return d;
	}

	public int GameState => int.Parse(State()["state"]);

	public static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	public float Num(string key) => F(State()[key].Split(',')[0]);

	public string[] Texts() => Gui().Select(i => i.text).Distinct().ToArray();

	// runs frames until the game state is the one wanted, at most the given seconds
	public bool WaitState(int state, float seconds) {
		for (float t = 0; t < seconds; t += 1) {
			if (GameState == state) return true;
			Do("seconds 1");
		}
		return GameState == state;
	}

	// the splash scene loads the track scene with the main menu
	public void WaitMenu() {
		for (int i = 0; i < 20 && !(State().TryGetValue("scene", out string s) && s == "aGenTrack"); i++)
			Do("seconds 1");
		Do("frames 5");
	}

	// from the menu: Race, the countdown, then the race itself
	public void Race() {
		WaitMenu();
		Tap("Race");
		Assert.Equal(1, GameState);
		Assert.True(WaitState(2, 5));
	}

	void Key(string key, bool down) { if (key != null) Do("key " + key + (down ? " down" : " up")); }

	// drives with auto-gas: D or A toward the road two segments on, straight on the last segment; a wedged
	// car is left to the game's crash-out reset. Crawls (e-brake on and off) from segment 141 until race
	// time notBefore. Stops when the race state ends, after raceSeconds or when stop says; returns the last state.
	public Dictionary<string, string> Drive(float raceSeconds, Func<Dictionary<string, string>, bool> stop = null, float notBefore = 0) {
		string key = null;
		bool brake = false;
		for (int n = 0; ; n += 5) {
			var st = State();
			if (st["state"] != "2" || n / 30f > raceSeconds || (stop != null && stop(st))) {
				Key(key, false);
				Key(brake ? "Space" : null, false);
				return st;
			}
			float turn = F(st["turn"]);
			int seg = int.Parse(st["seg"]);
			string want = seg >= 149 ? null : turn > 4 ? "D" : turn < -4 ? "A" : null;
			if (want != key) { Key(key, false); Key(want, true); key = want; }
			bool crawl = seg >= 141 && F(st["time"]) < notBefore && F(st["speed"]) > 2;
			if (crawl != brake) { Do("key Space " + (crawl ? "down" : "up")); brake = crawl; }
			Do("frames 5");
		}
	}

	// the finish or game-over screen, once its stop button shows
	public string[] EndScreen() {
		for (int i = 0; i < 8 && !Shows("icon_stop"); i++) Do("seconds 1");
		return Texts();
	}

	// stop (on the end screen or the pause menu), back to the main menu
	public void StopToMenu() {
		EndScreen();
		Tap("icon_stop");
		for (int i = 0; i < 10 && !(GameState == 0 && Shows("Race")); i++) Do("seconds 1");
		Assert.Equal(0, GameState);
		Do("frames 15");	// the menu takes taps after a short delay
	}

	public Dictionary<string, string> Prefs() {
		var d = new Dictionary<string, string>();
		if (File.Exists(prefs))
			foreach (string l in File.ReadAllLines(prefs)) {
				string[] a = l.Split('\t');
				if (a.Length == 3) d[a[1]] = a[2];
			}
		return d;
	}

	public void Dispose() {
		try { host.StandardInput.WriteLine("quit"); host.WaitForExit(5000); } catch (Exception) { }
		if (!host.HasExited) host.Kill();
	}
}
