/*
 * These tests start the host through Game, one process per test, each with a fresh prefs file
 * unless a test passes one in. Settings go in as environment pairs; INSPECTOR carries
 * semicolon-separated field assignments for the game's scripts. Each test drives the menus by
 * tapping drawn texts and sliders, then checks the host's state line, its GUI texts and the prefs
 * file on disk. Some tests reuse the prefs file in a second Game to show what lasts across a
 * restart. The game states asserted here are 0 on the menu, 1 at the countdown, 6 in Options and
 * 12 in Help.
 */
using System;
using System.Linq;
using Xunit;
using static Game;

// The demo checks, options, help and reset, More Games, settings kept, the scene scripts and the viewer.
public class MenuTests {
	static readonly string[] expiredScreen = { "menuTitleLogo", "Demo Expired." };

	// taps a slider at fraction t of its width
	static void Slide(Game g, Game.Item s, float t) {
		// The tap falls at fraction t along the slider's width, at its vertical middle: a slider
		// at x=100, w=200 and t=0.25 is tapped at x=150. The two frames let the GUI take the tap.
		g.Do("tap " + (int)(s.x + s.w * t) + " " + (int)(s.y + s.h / 2));
		g.Do("frames 2");
	}

	/// <summary>
	/// n counts HorizontalSlider items in the order the gui command lists them; ElementAt throws if
	/// fewer are drawn.
	/// </summary>
	static Game.Item Slider(Game g, int n) => g.Gui().Where(i => i.kind == "HorizontalSlider").ElementAt(n);

	/// <summary>
	/// The cam value is a comma-separated list of numbers, parsed with the invariant culture
	/// through F.
	/// </summary>
	static float[] Cam(Game g) => g.State()["cam"].Split(',').Select(F).ToArray();

	[Theory]
	[InlineData(-400, true)]	// a past year
	[InlineData(-1, true)]		// the day after the expiry day
	[InlineData(0, false)]		// still valid on the expiry day itself
	public void DemoExpiresByDate(int days, bool expired) {
		// The expiry date is today shifted by days, so -1 sets it to yesterday and 0 sets it to
		// today.
		DateTime d = DateTime.Today.AddDays(days);
		using var g = new Game(null, "INSPECTOR", "MainLoop_Script.demoExpireON=true;MainLoop_Script.demoExpireYear=" + d.Year
			+ ";MainLoop_Script.demoExpireMonth=" + d.Month + ";MainLoop_Script.demoExpireDay=" + d.Day);
		g.WaitMenu();
		if (!expired) { Assert.True(g.Shows("Race")); return; }
		Assert.Equal(expiredScreen, g.Texts());
		g.Do("tap 60 73");	// where Race would be
		g.Do("frames 3");
		Assert.Equal(0, g.GameState);
	}

	[Fact]
	public void DemoExpiresAfterDemoRunsStartsAndResumes() {
		const string inspector = "MainLoop_Script.DEMO_RUNS=2";
		string prefs;
		using (var g = new Game(null, "INSPECTOR", inspector)) {
			g.WaitMenu();
			Assert.Equal("1", g.Prefs()["demoRuns"]);
			g.Do("pause");
			g.Do("resume");	// a resume counts as a run
			g.Do("frames 2");
			Assert.Equal("2", g.Prefs()["demoRuns"]);
			Assert.True(g.Shows("Race"));	// as many runs as DEMO_RUNS still play
			prefs = g.prefs;
		}
		// The same prefs file carries demoRuns over. With DEMO_RUNS=2, this third run passes the
		// limit and the expired screen shows.
		using (var g = new Game(prefs, "INSPECTOR", inspector)) {
			g.WaitMenu();
			Assert.Equal("3", g.Prefs()["demoRuns"]);
			Assert.Equal(expiredScreen, g.Texts());
		}
	}

	[Fact]
	public void OptionsSlidersAndModesAreSavedOnExit() {
		using var g = new Game();
		g.WaitMenu();
		g.Tap("Options");
		Assert.Equal(6, g.GameState);
		Slide(g, Slider(g, 0), 0.25f);
		Slide(g, Slider(g, 1), 0.75f);
		g.Tap("Gyro");
		g.Tap("Touch-Gas");
		Assert.Equal("1", g.State()["steer"]);
		Assert.Equal("0", g.State()["autogas"]);
		Assert.Equal("0", g.Prefs()["opt_digital"]);	// saved only by the exit
		g.Tap("iconStoreExit");
		Assert.Equal(0, g.GameState);
		var p = g.Prefs();
		// The ranges allow for the tap landing on a whole pixel.
		Assert.InRange(F(p["opt_sound_vol"]), 0.24f, 0.26f);
		Assert.InRange(F(p["opt_music_vol"]), 0.74f, 0.76f);
		Assert.Equal("1", p["opt_digital"]);
		Assert.Equal("0", p["opt_autogas"]);
	}

	[Fact]
	public void HelpShowsTipsAndCreditsAndExits() {
		using var g = new Game();
		g.WaitMenu();
		g.Tap("Options");
		g.Tap("HELP");
		Assert.Equal(12, g.GameState);
		var texts = g.Texts();
		Assert.Contains("HELP", texts);
		Assert.Contains(texts, t => t.Contains("TIPS:-") && t.Contains("CREDITS:-"));
		g.Tap("iconStoreExit");
		Assert.Equal(0, g.GameState);
		Assert.True(g.Shows("Options"));
	}

	[Fact]
	public void ResetRestoresAndSavesTheDefaults() {
		using var g = new Game();
		g.WaitMenu();
		g.Tap("Options");
		Slide(g, Slider(g, 0), 0.1f);
		Slide(g, Slider(g, 1), 0.9f);
		g.Tap("Gyro");
		g.Tap("Touch-Gas");
		g.Tap("Reset");
		var s = g.State();
		// The state line shows volumes with two decimals, while the prefs hold "0.5". Reset saves
		// at once, with no exit tapped.
		Assert.Equal(("1.00", "0.50", "0", "1"), (s["sound"], s["music"], s["steer"], s["autogas"]));
		var p = g.Prefs();
		Assert.Equal(("1", "0.5", "0", "1"), (p["opt_sound_vol"], p["opt_music_vol"], p["opt_digital"], p["opt_autogas"]));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void MoreGamesOpensTheUrlOnlyOnline(bool offline) {
		// OFFLINE=1 is set only for the offline case.
		using var g = offline ? new Game(null, "OFFLINE", "1") : new Game();
		g.WaitMenu();
		g.Tap("More Games");
		// The URL is logged once online and never offline. Either way, the menu stays in state 0.
		Assert.Equal(offline ? 0 : 1, g.log.Count(l => l == "OpenURL: http://games.example"));
		Assert.Equal(0, g.GameState);
		Assert.True(g.Shows("More Games"));
	}

	[Fact]
	public void SettingsAndGarageSurviveSceneReloadAndRestart() {
		string prefs;
		using (var g = new Game()) {
			g.WaitMenu();
			g.Tap("Options");
			Slide(g, Slider(g, 0), 0.25f);
			g.Tap("Touch-Gas");
			g.Tap("iconStoreExit");
			g.Tap("Garage");
			g.Do("seconds 1");
			Slide(g, Slider(g, 0), 0.5f);	// the paint colour, free from the start
			g.Do("seconds 1");
			g.Tap("iconStoreExit");
			Assert.Equal(0, g.GameState);
			// A scene reload in the same process; the second Game below checks the same values
			// after a full restart.
			g.Do("load aGenTrack");
			g.WaitMenu();
			var s = g.State();
			Assert.Equal(("0.25", "0", "0.50"), (s["sound"], s["autogas"], s["hue"]));
			prefs = g.prefs;
		}
		using (var g = new Game(prefs)) {
			g.WaitMenu();
			var s = g.State();
			Assert.Equal(("0.25", "0", "0.50"), (s["sound"], s["autogas"], s["hue"]));
		}
	}

	[Fact]
	public void TrackScriptsRunThroughARaceWithoutFaults() {
		using var g = new Game();
		g.WaitMenu();
		Assert.Contains(g.log, l => l.EndsWith("GenerateTrack() finished OK!"));
		// At the menu, segments 0 to 5 hold streamed objects.
		Assert.Equal("0-5", g.State()["streamed"]);
		g.Race();
		// Driving stops once the car reaches segment 12, or after 120 race seconds.
		g.Drive(120, s => int.Parse(s["seg"]) >= 12);
		g.Do("seconds 1");
		var st = g.State();
		string[] streamed = st["streamed"].Split('-');
		Assert.True(int.Parse(streamed[0]) > 0 && int.Parse(streamed[1]) > int.Parse(st["seg"]));	// trees and rocks follow the car
		Assert.True(float.Parse(st["chopper"]) < 500);	// the helicopter follows the car, a kilometre on from the start
		Assert.DoesNotContain(g.log, l => l.StartsWith("ERROR: "));	// no script threw
	}

	[Fact]
	public void TrackGeneratedAtRunTimeReplacesTheScenesTrack() {
		using var g = new Game(null, "INSPECTOR", "trackGenerator.genAtRunTime=true");
		g.WaitMenu();
		Assert.Equal("0-5", g.State()["streamed"]);	// the menu's trees stand on the new track
		g.Race();
		g.Do("seconds 3");
		Assert.Equal("False", g.State()["crashed"]);	// the car drives on it
	}

	[Fact]
	public void ViewerOrbitsWithAFingerAndTogglesTheCockpit() {
		using var g = new Game();
		g.WaitMenu();
		g.Do("load viewer");
		g.Do("frames 5");
		float[] a = Cam(g);
		g.Do("frames 5");
		// Assert.Equal compares the arrays element by element, so the camera must not move at all.
		Assert.Equal(a, Cam(g));	// still without input
		g.Do("hold 500 400");
		g.Do("frames 1");
		g.Do("hold 600 380");
		g.Do("frames 3");
		g.Do("release");
		float[] orbit = Cam(g);
		Assert.NotEqual(a, orbit);
		g.Tap("Toggle Cockpit View");
		float[] cockpit = Cam(g);
		// Only the x and z components count, so this is the horizontal distance from the origin.
		Assert.InRange(Math.Sqrt(cockpit[0] * cockpit[0] + cockpit[2] * cockpit[2]), 0, 1.5);	// inside the car
		g.Tap("Toggle Cockpit View");
		// Toggling back must restore exactly the orbit position from before.
		Assert.Equal(orbit, Cam(g));
		Assert.DoesNotContain(g.log, l => l.StartsWith("ERROR: ") && (l.Contains("couln't find") || l.Contains("Exception")));	// the car rig found its helpers, nothing threw
	}
}
