using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Xunit;
using static Game;

// The race (finish, best time and race, water, crash-out reset, reverse), the ghost race and its splits, practice and the Down-Hill lock, pause, camera views.
public class RaceTests {
	static float[] V(string s) => s.Split(',').Select(F).ToArray();

	static Vector3 P(string s) { float[] v = V(s); return new Vector3(v[0], v[1], v[2]); }

	// the finish screen's time text: mm:ss:cc from hundredths
	static string TimeText(int centis) => $"{centis / 6000:00}:{centis / 100 % 60:00}:{centis % 100:00}";

	static Game Race() {
		var g = new Game();
		g.Race();
		return g;
	}

	static Vector3 Frame(float[] rec, int i) => new Vector3(rec[i * 8], rec[i * 8 + 1], rec[i * 8 + 2]);

	// distance from p to the recorded path (8 values a frame, x,y,z first) between frames a and b
	static float PathDist(float[] rec, Vector3 p, int a, int b) {
		float best = float.MaxValue;
		for (int i = Math.Max(a, 0); i < Math.Min(b, rec.Length / 8 - 1); i++) {
			Vector3 s = Frame(rec, i), d = Frame(rec, i + 1) - s;
			float t = d == Vector3.Zero ? 0 : Math.Clamp(Vector3.Dot(p - s, d) / d.LengthSquared(), 0, 1);
			best = Math.Min(best, Vector3.Distance(p, s + t * d));
		}
		return best;
	}

	[Fact]
	public void RaceSavesNewBest_GhostRaceReplaysItWithSplits_SlowerRunKeepsBest() {
		using var g = new Game();
		g.WaitMenu();
		g.Tap("icon_ghost");	// no recording yet: the ghost icon starts nothing
		Assert.Equal(0, g.GameState);
		g.Race();
		string[] hud = g.Texts();
		Assert.Contains("icon_pause", hud);
		Assert.Contains("icon_camera_off", hud);
		Assert.Contains("00:00", hud);
		var end = g.Drive(1200);
		Assert.Equal("3", end["state"]);
		for (int i = 0; i < 14; i++) Assert.Contains(g.log, l => l.EndsWith("checkpoint - player " + i));
		string[] fin = g.EndScreen();
		var p = g.Prefs();
		int best = int.Parse(p["mod_besttime"]);
		float t1 = F(end["time"]);
		Assert.InRange(best, t1 * 100 - 1, t1 * 100 + 1);
		Assert.Contains(TimeText(best), fin);
		Assert.Contains("New Personal Best !", fin);
		string race = p["mod_bestrace"];
		float[] rec = V(race);
		Assert.Equal(0, rec.Length % 8);
		Assert.InRange(rec.Length / 8, t1 / 0.2f - 2, t1 / 0.2f + 2);	// a frame every 0.2 s
		g.StopToMenu();

		// the ghost icon now starts a ghost race; the ghost replays the saved race
		g.Tap("icon_ghost");
		Assert.Equal(1, g.GameState);
		Assert.Equal("True", g.State()["ghost"]);
		Assert.True(PathDist(rec, P(g.State()["ghostPos"]), 0, 1) < 0.05f);
		Assert.True(g.WaitState(2, 5));
		var splits = new List<string>();
		int checks = 0;
		end = g.Drive(1500, st => {
			int f = Math.Min((int)(F(st["time"]) / 0.2f), rec.Length / 8 - 2);	// the ghost stops at the end
			if (checks++ % 20 == 0) Assert.True(PathDist(rec, P(st["ghostPos"]), f - 3, f + 3) < 0.05f, "ghost off the recorded path at " + st["time"]);
			if (st.TryGetValue("split", out string s) && !splits.Contains(s)) splits.Add(s);
			return false;
		}, t1 + 5);	// dawdles before the finish if it would beat the first run
		Assert.Equal("3", end["state"]);
		Assert.NotEmpty(splits);
		foreach (string s in splits)	// + behind the ghost in red, - ahead in green
			Assert.EndsWith(s[0] == '+' ? ",1,0,0" : ",0,1,0", s);
		Assert.Equal(new[] { '+', '-' }, splits.Select(s => s[0]).Distinct().OrderBy(c => c != '+'));	// this drive is behind and ahead

		// a second, slower run keeps the best time and race
		fin = g.EndScreen();
		Assert.DoesNotContain("New Personal Best !", fin);
		Assert.Contains(fin, s => s.StartsWith("+"));
		Assert.Equal(best.ToString(), g.Prefs()["mod_besttime"]);
		Assert.Equal(race, g.Prefs()["mod_bestrace"]);
	}

	[Fact]
	public void ArrowsPickStage_StagesRunTheirSection_FinishStoresLocalBest_DownHillLockedWithoutCar() {
		using var g = new Game();
		g.WaitMenu();
		g.Tap("icon_up");
		g.Tap("Practice Stage 2");
		Assert.True(g.WaitState(1, 3));
		Assert.Equal("69", g.State()["seg"]);
		Assert.True(g.WaitState(2, 5));
		var end = g.Drive(600);
		Assert.Equal("3", end["state"]);	// stage 2 ends on reaching segment 139
		Assert.InRange(int.Parse(end["seg"]), 138, 140);
		g.EndScreen();
		Assert.InRange(int.Parse(g.Prefs()["prac1"]), F(end["time"]) * 100 - 1, F(end["time"]) * 100 + 1);
		g.StopToMenu();
		for (int i = 0; i < 3; i++) g.Tap("icon_up");
		Assert.Equal("3", g.State()["practiceStage"]);
		g.Tap("Down-Hill Mayhem");	// locked: no car bought
		g.Do("frames 10");
		Assert.Equal(0, g.GameState);
		g.Tap("icon_dn");
		g.Tap("Practice Stage 3");
		Assert.True(g.WaitState(1, 3));
		Assert.Equal("139", g.State()["seg"]);
		Assert.True(g.WaitState(2, 5));
		end = g.Drive(120);
		Assert.Equal("3", end["state"]);
		g.EndScreen();
		var p = g.Prefs();
		Assert.InRange(int.Parse(p["prac2"]), F(end["time"]) * 100 - 1, F(end["time"]) * 100 + 1);
		Assert.True(p["mod_bestrace"].Length < 10);	// a practice run is no best race

		// Race with Down-Hill picked starts the full race from the start, not Down-Hill
		g.StopToMenu();
		for (int i = 0; i < 3; i++) g.Tap("icon_up");
		Assert.True(g.Shows("Down-Hill Mayhem"));
		g.Tap("Race");
		var st = g.State();
		Assert.Equal(("1", "False", "0"), (st["state"], st["practiceMode"], st["seg"]));
		// the practice runs leave the best race time alone: the first full race is a new best
		Assert.True(g.WaitState(2, 5));
		Assert.Equal("3", g.Drive(1200)["state"]);
		Assert.Contains("New Personal Best !", g.EndScreen());
	}

	[Fact]
	public void WaterIsGameOver() {
		using var g = new Game();
		g.WaitMenu();
		g.Tap("icon_up");
		g.Tap("icon_up");
		g.Tap("Practice Stage 3");
		Assert.True(g.WaitState(2, 8));
		g.Drive(120, st => int.Parse(st["seg"]) >= 146);
		g.Do("key D down");	// off the road to the right, down to the water
		Assert.True(g.WaitState(4, 5));
		Assert.Contains(g.log, l => l.EndsWith("HIT WATER ! game over"));
		Assert.Contains("menuGameOver", g.EndScreen());
	}

	[Fact]
	public void PauseButtonAndKeyStopTime_PlayResumes_AppResumePauses_StopQuitsToMenu() {
		using var g = Race();
		g.Do("seconds 2");
		g.Tap("icon_pause");
		var a = g.State();
		Assert.Equal("True", a["paused"]);
		g.Do("seconds 2");
		var b = g.State();
		Assert.Equal((a["time"], a["pos"]), (b["time"], b["pos"]));
		g.Tap("icon_play");
		Assert.Equal("False", g.State()["paused"]);
		g.Do("seconds 1");
		Assert.InRange(F(g.State()["time"]) - F(b["time"]), 0.9f, 1.1f);
		g.Do("key O down");
		g.Do("frames 2");
		g.Do("key O up");
		Assert.Equal("True", g.State()["paused"]);
		g.Tap("icon_play");
		Assert.Equal("False", g.State()["paused"]);
		g.Do("pause");
		g.Do("resume");
		g.Do("frames 2");
		Assert.Equal("True", g.State()["paused"]);
		g.Do("frames 30");	// the pause menu takes taps again after a short delay
		g.StopToMenu();
		Assert.Equal("False", g.State()["paused"]);
	}

	[Fact]
	public void CameraButtonCyclesInCarAndTwoChaseViews() {
		using var g = Race();
		var views = new List<(string, float)>();	// camera, its distance from the car
		for (int i = 0; i < 4; i++) {
			if (i > 0) g.Tap("icon_camera_off");
			g.Do("frames 30");
			var st = g.State();
			views.Add((st["camera"], Vector3.Distance(P(st["cam"]), P(st["pos"]))));
		}
		Assert.Equal(new[] { "1", "2", "0", "1" }, views.Select(v => v.Item1));
		Assert.True(views[2].Item2 < 1.5f, "in-car view " + views[2].Item2);
		Assert.True(views[0].Item2 > 3 && views[1].Item2 > 3 && Math.Abs(views[0].Item2 - views[1].Item2) > 0.5f, "chase views " + views[0].Item2 + " " + views[1].Item2);
	}

	[Fact]
	public void EbrakeSlowsAtSpeedAndReversesAtAStop() {
		using var g = Race();
		g.Do("seconds 1.5");
		float v0 = g.Num("speed");
		g.Do("key Space down");
		g.Do("frames 30");
		Assert.InRange(g.Num("speed"), 10, v0 - 3);	// braking, still forward
		g.Do("seconds 5");
		Assert.True(g.Num("speed") < -5, "reversing " + g.Num("speed"));
	}

	[Fact]
	public void CrashOutResetsAWedgedCarOntoTheRoad() {
		using var g = Race();
		Vector3 start = P(g.State()["pos"]);
		g.Do("key D down");	// into the right-hand wall, auto-gas pushing
		g.Do("seconds 4");
		Assert.InRange(g.Num("speed"), -1, 1);
		Assert.Equal("False", g.State()["crashed"]);
		for (int i = 0; i < 40 && !g.log.Any(l => l.EndsWith("reset after crash at seg 0")); i++) g.Do("frames 10");
		var st = g.State();
		Assert.Equal("True", st["crashed"]);
		Assert.True(Vector3.Distance(start, P(st["pos"])) < 1, "reset to " + st["pos"]);	// the start of segment 0
		// a practice run started next begins with the crash cleared, as a race does
		g.Do("key D up");
		g.Do("key O down"); g.Do("frames 2"); g.Do("key O up");
		g.StopToMenu();
		g.Tap("Practice Stage 1");
		Assert.Equal(("1", "False"), (g.State()["state"], g.State()["crashed"]));
	}
}
