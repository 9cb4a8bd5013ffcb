// The garage purchase path, achievements, the leaderboard list, ads, joypad and iCade, and how purchases, scores and ads behave.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game;

public class PluginTests {
	// drags the garage list up until the row with that name is on screen
	static void ScrollTo(Game g, string row) {
		// Drags up to four times while no drawn item with that text has its top at y 600 or above.
		// Each drag holds at 700, then moves in 50-pixel steps to 250 with one frame per step, so
		// the list follows a gradual 450-pixel drag. If the row never appears, the loop just ends,
		// and RowButton then throws.
		for (int i = 0; i < 4 && g.Gui().All(t => t.text != row || t.y > 600); i++) {
			g.Do("hold 300 700"); g.Do("frames 2");
			for (int y = 650; y >= 250; y -= 50) { g.Do("hold 300 " + y); g.Do("frames 1"); }
			g.Do("release"); g.Do("frames 2");
		}
	}

	// the button drawn in the row whose label is that name
	static Game.Item RowButton(Game g, string row) {
		var items = g.Gui();
		// Last takes the lowest-drawn label with that name. The button must start within the
		// label's vertical span: a label at y 300 with h 40 matches a button whose y is 300 to
		// 339. First throws if there is none.
		var label = items.Last(t => t.kind == "Label" && t.text == row);
		return items.First(t => t.kind == "Button" && t.y >= label.y && t.y < label.y + label.h);
	}

	// speed and sideways position after the given seconds
	static (float speed, float x) After(Game g, string secs) {
		g.Do("seconds " + secs);
		var s = g.State();
		// pos is comma-separated, and its first value is the sideways x that the steering checks
		// compare.
		return (F(s["speed"]), F(s["pos"].Split(',')[0]));
	}

	// starts a race, pauses it (O key) and stops it from the pause menu
	static void StopARace(Game g) {
		g.Tap("Race");
		g.Do("seconds 5");
		// O is held for two frames to pause. StopToMenu then waits for the pause menu's icon_stop
		// and taps it.
		g.Do("key O down"); g.Do("frames 2"); g.Do("key O up");
		g.StopToMenu();
	}

	// Practice Stage 3 (from segment 139 to the finish) driven to its finish screen, crawling until race time notBefore, then back to the menu
	static void Practice3(Game g, float notBefore = 0) {
		// practiceStage counts from zero, so "2" is Stage 3. Each icon_up tap moves the menu's
		// choice, at most four times.
		for (int i = 0; i < 4 && g.State()["practiceStage"] != "2"; i++) g.Tap("icon_up");
		g.Tap("Practice Stage 3");
		Assert.True(g.WaitState(2, 8));
		// Allows 150 race seconds. State "3" is the finish that Drive must end in.
		Assert.Equal("3", g.Drive(150, null, notBefore)["state"]);
		g.StopToMenu();
	}

	[Fact]
	public void GarageBuyAsksBillingAndShowsPurchaseFailed_LockedItemAsksForACar() {
		using var g = new Game();
		g.WaitMenu();
		g.Tap("Garage");
		Assert.Equal(7, g.GameState);
		g.TapAt(RowButton(g, "Spoiler"));
		Assert.True(g.Shows("Buy a car to unlock"));
		ScrollTo(g, "Car Kit 1");
		g.TapAt(RowButton(g, "Car Kit 1"));
		Assert.Contains("GoogleIAB stand-in: purchaseProduct 6809", g.log);
		Assert.True(g.Shows("Purchase Failed."));
		Assert.Equal("0", g.State()["kit"]);
	}

	[Fact]
	public void PurchaseFailureShowsForThreeSeconds_NothingOwnedAndDownHillStaysLocked() {
		using var g = new Game();
		g.WaitMenu();
		g.Tap("Garage");
		ScrollTo(g, "Car Kit 1");
		g.TapAt(RowButton(g, "Car Kit 1"));
		// Checking at 2.5 s and again at 3.5 s brackets the three seconds the failure message
		// should show.
		g.Do("seconds 2.5");
		Assert.True(g.Shows("Purchase Failed."));
		g.Do("seconds 1");
		Assert.False(g.Shows("Purchase Failed."));
		Assert.Equal("icon_purchase", RowButton(g, "Car Kit 1").text);
		g.Tap("iconStoreExit");
		Assert.Equal(0, g.GameState);
		Assert.False(g.Prefs().ContainsKey("Car Kit 1"));
		// With nothing bought, Stage 1 is the only practice entry. Three icon_up taps reach
		// Down-Hill Mayhem, which, still locked, leaves the game in state 0.
		Assert.Equal("Practice Stage 1", g.Gui().Single(t => t.text.StartsWith("Practice")).text);
		g.Tap("icon_up"); g.Tap("icon_up"); g.Tap("icon_up");
		g.Tap("Down-Hill Mayhem");
		Assert.Equal(0, g.GameState);
	}

	[Fact]
	public void AchievementsListNamesWithUnknownIconsUntilEarned() {
		using var g = new Game();
		g.WaitMenu();
		g.Tap("Achievements");
		Assert.Equal(9, g.GameState);
		var texts = g.Texts();
		foreach (string name in new[] { "First Finish", "No Brakes", "Ghost Buster", "Big Air" })
			Assert.Contains(name, texts);
		Assert.DoesNotContain(texts, t => t.StartsWith("achievIcon"));
		Assert.Contains("achievUnknown", texts);
		g.Tap("icon_googlePlay");
		Assert.Contains("PlayGameServices stand-in: would show achievements ", g.log);
	}

	[Fact]
	public void RaceFinishPostsScoreAndAchievement_LeaderboardListsThePlayerInGreen() {
		// The env pair sets the player name to Tester, which the colour check below looks for.
		using var g = new Game(null, "PLAYER_NAME", "Tester");
		g.Race();
		Assert.Equal("3", g.Drive(1200)["state"]);
		g.StopToMenu();
		g.Tap("Achievements");
		Assert.Contains("achievIcon0", g.Texts());
		g.Tap("icon_googlePlay");
		Assert.Contains(g.log, l => l.StartsWith("PlayGameServices stand-in: would show achievements") && l.Contains("ach_4301"));
		g.Tap("iconStoreExit");
		g.Tap("LeaderBoard");
		Assert.Equal(11, g.GameState);
		var rows = g.Gui();
		Assert.Contains(rows, t => t.text == "Rank : 1");
		Assert.Contains(rows, t => Regex.IsMatch(t.text, @"^\d+:\d\d\.\d\d$"));
		// the player's name in green
		string me = g.Do("gui colors").Single(l => l.EndsWith(" Tester"));
		Assert.Contains(" 0.00,1.00,0.00,", me);
	}

	[Fact]
	public void LeaderboardOpensOnlyAfterSignIn() {
		using (var g = new Game()) {
			g.WaitMenu();
			g.Tap("LeaderBoard");
			Assert.Equal(11, g.GameState);
		}
		// With OFFLINE set there is no sign-in, and the LeaderBoard tap stays in state 0.
		using (var g = new Game(null, "OFFLINE", "1")) {
			g.WaitMenu();
			g.Tap("LeaderBoard");
			Assert.Equal(0, g.GameState);
		}
	}

	[Fact]
	public void PracticeScoreIsKeptOnlyWhenFaster() {
		using var g = new Game();
		g.WaitMenu();
		Practice3(g);
		int first = int.Parse(g.Prefs()["prac2"]);
		// prac2 is in hundredths of a second. A first time of 4523 makes the car crawl until 50.23
		// s, so the second run is slower and the stored value must stay 4523.
		Practice3(g, first / 100f + 5);	// slower
		Assert.Equal(first, int.Parse(g.Prefs()["prac2"]));
	}

	[Fact]
	public void AdsBannerInTheMenuInterstitialOnReturnFromARace() {
		using var g = new Game();
		g.WaitMenu();
		StopARace(g);
		Assert.Contains("AdMob stand-in: banner removed", g.log);
		// IndexOf finds the first interstitial. The SmartBanner line must come after it, showing
		// the banner is restored after the interstitial.
		int shown = g.log.IndexOf("AdMob stand-in: interstitial shown");
		Assert.True(shown >= 0);
		Assert.Contains(g.log.Skip(shown), l => l.StartsWith("AdMob stand-in: banner SmartBanner"));
	}

	[Fact]
	public void UnityAdsBranchShowsNoBannerAndItsOwnInterstitial() {
		using var g = new Game(null, "INSPECTOR", "PLUGINS.UnityAdsEnabled=true");
		g.WaitMenu();
		StopARace(g);
		Assert.Contains("Unity Ads stand-in: ad shown", g.log);
		Assert.DoesNotContain(g.log, l => l.StartsWith("AdMob stand-in: banner"));
	}

	[Fact]
	public void JoypadConnectedDrivesTheCar() {
		using var g = new Game();
		g.WaitMenu();
		// The 2 seconds let the game detect the pad. Pause acts as gas and R1 steers right: the
		// car must stay under 20 idle, exceed 50 after 3 s of gas and move more than 3 right in
		// one second.
		g.Do("joystick on");
		g.Do("seconds 2");
		Assert.Equal("1", g.State()["joypad"]);
		g.Tap("Race");
		var idle = After(g, "5");
		g.Do("button Pause down");
		var gas = After(g, "3");
		g.Do("button R1 down");
		var right = After(g, "1");
		Assert.True(idle.speed < 20 && gas.speed > 50 && right.x > gas.x + 3, idle + " " + gas + " " + right);
	}

	[Fact]
	public void ICadeSeenInOptionsTakesOverGasAndSteering() {
		using var g = new Game();
		g.WaitMenu();
		g.Tap("Options");
		// A Y press in Options makes the game detect an iCade. In the race, Y then gives gas and K
		// steers right, checked with the same limits as the joypad test.
		g.Do("key Y down"); g.Do("frames 2"); g.Do("key Y up"); g.Do("frames 2");
		Assert.True(g.Shows("iCade Joypad"));
		g.Tap("iconStoreExit");
		g.Tap("Race");
		var idle = After(g, "5");
		g.Do("key Y down");
		var gas = After(g, "3");
		g.Do("key K down");
		var right = After(g, "1");
		Assert.True(idle.speed < 20 && gas.speed > 50 && right.x > gas.x + 3, idle + " " + gas + " " + right);
	}
}
