// The SQL test panel, the upload of a new best race, the leaderboard's ghost download and their error paths.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using RaceBoard;
using UnityEngine;
using Xunit;

public class RaceBoardTests {
	[Fact]
	public void SqlPanelSendsRaceShortLongAndGetsRace() {
		using var board = RaceBoardServer.Start(0);
		using var g = new Game(null, "WWW_PROXY", Proxy(board.Port), "INSPECTOR", "MainLoop_Script.sqlTest=true");
		g.WaitMenu();
		Assert.Equal("SQL: idle", Status(g));
		PanelTap(g, "Send Race to SQL");
		Assert.StartsWith("SQL: Sent len=", Reply(g));
		PanelTap(g, "Send Short");
		Assert.Equal("SQL: Data len=7424", Reply(g));
		PanelTap(g, "Send Long");
		Assert.Equal("SQL: Data len=118784", Reply(g));
		PanelTap(g, "GetRace");
		Assert.True(Until(g, () => g.GameState == 1));
		Assert.Equal("True", g.State()["ghost"]);
		string race = g.log.Single(l => l.Contains("race := ")).Split("race := ")[1];
		Assert.Equal(118784, race.Length);
		Assert.StartsWith("test string race data 00 04 05 92 60 test string race data", race);
	}

	[Fact]
	public void SqlPanelGetRaceIgnoresFailAndShortRace() {
		using var board = RaceBoardServer.Start(0);
		using var g = new Game(null, "WWW_PROXY", Proxy(board.Port), "INSPECTOR", "MainLoop_Script.sqlTest=true");
		g.WaitMenu();
		PanelTap(g, "GetRace");
		Assert.Equal("SQL: ", Reply(g));
		Assert.True(Logged(g, "OnDB_GotRace(string == null or fail)"));
		// another device uploads a race too short to play back
		Send(board.Port, "addscoredroid.php?userid=Player&score=5000&formatscore=0%3a50&bestrace=1%2c2%2c3&hash=" + EZUtil.Md5Sum("Player5000YOUR_SECRET_KEY"));
		PanelTap(g, "GetRace");
		Assert.Equal("SQL: got SQL Reply race data, parsing...", Reply(g));
		Assert.True(Logged(g, "GHOST DATA EMPTY!"));
		g.Do("seconds 1");
		Assert.Equal(0, g.GameState);
		Assert.Equal("False", g.State()["ghost"]);
	}

	[Fact]
	public void FinishedRaceUploadsBestRace_LeaderboardGhostIconDownloadsItAndStartsGhostRace() {
		using var board = RaceBoardServer.Start(0);
		using var g = new Game(null, "WWW_PROXY", Proxy(board.Port));
		DriveToFinish(g);
		Assert.True(Until(g, () => Logged(g, "DB=> www POST RACE TO SQL DB!"), 600));
		string[] got = Send(board.Port, "displaydroid.php?userid=Player").Split('|');
		var prefs = g.Prefs();
		Assert.Equal(prefs["mod_besttime"], got[1]);
		Assert.True(prefs["mod_bestrace"].Length > 2048);
		Assert.Equal(prefs["mod_bestrace"], WWW.UnEscapeURL(got[3]));
		OpenLeaderboard(g);
		g.TapAt(g.Find("achievIcon1"));
		Assert.True(Until(g, () => g.GameState == 1));
		Assert.Equal("True", g.State()["ghost"]);
		Assert.True(Logged(g, "DB=> DBGotSQLReply OK !"));
		int frames = g.Prefs()["mod_bestrace"].Split(',').Length / 8;
		Assert.True(Logged(g, "Player's stored RACE has " + frames + " STORED frames"));
	}

	[Fact]
	public void PostingErrorSetsRetryFlagAndRaceIsPostedAgainOnReturnToMenu() {
		int port = FreePort();
		// the retry runs when the track scene loads again after sign-in: the NOLOAD branch
		using var g = new Game(null, "WWW_PROXY", Proxy(port), "INSPECTOR", "MainLoop_Script.NOLOAD=false");
		DriveToFinish(g);
		Assert.True(Until(g, () => g.Prefs().GetValueOrDefault("saveGhostRaceAgain") == "1", 600));
		using var board = RaceBoardServer.Start(port);
		g.StopToMenu();
		Assert.True(Until(g, () => Logged(g, "DB=> www POST RACE TO SQL DB!"), 600));
		Assert.False(g.Prefs().ContainsKey("saveGhostRaceAgain"));
		Assert.Equal(g.Prefs()["mod_bestrace"], WWW.UnEscapeURL(Send(port, "displaydroid.php?userid=Player").Split('|')[3]));
	}

	[Fact]
	public void LeaderboardGhostWaitClearsOnMissingRaceAndTimesOut() {
		int port = FreePort();
		using var g = new Game(null, "WWW_PROXY", Proxy(port));
		DriveToFinish(g);
		// the finish posts the race; it must have failed before the board starts, or the board gets it
		Assert.True(Until(g, () => g.Prefs().GetValueOrDefault("saveGhostRaceAgain") == "1", 600), Last(g));
		OpenLeaderboard(g);
		using (RaceBoardServer.Start(port)) {
			g.TapAt(g.Find("achievIcon1"));
			Assert.True(Until(g, () => Logged(g, "OnDB_GotRace(string == null or fail)"), 600), Last(g));
			g.Do("frames 2");
			Assert.True(g.Shows("Rank : 1"));
			Assert.Equal(11, g.GameState);
		}
		// a server that takes the request and never answers
		var hang = new TcpListener(IPAddress.Loopback, port);
		hang.Start();
		try {
			g.TapAt(g.Find("achievIcon1"));
			Assert.True(g.Shows("Loading Race..."));
			g.Do("seconds 40.5");
			Assert.True(g.Shows("Server Time-Out."));
			g.Do("seconds 5");
			Assert.True(g.Shows("Rank : 1"));
			Assert.Equal(11, g.GameState);
		} finally { hang.Stop(); }
	}

	static bool Logged(Game g, string text) => g.log.Any(l => l.Contains(text));

	// the host's last log lines, for a failure's message
	static string Last(Game g) => "host log:\n" + string.Join("\n", g.log.TakeLast(40));

	static string Proxy(int port) => "http://127.0.0.1:" + port;

	static int FreePort() {
		using var s = RaceBoardServer.Start(0);
		return s.Port;
	}

	// asks the race board directly, as another device would
	static string Send(int port, string query) {
		using var c = new HttpClient();
		return c.GetStringAsync("http://127.0.0.1:" + port + "/rally/" + query).Result;
	}

	// runs frames while the network answers (it answers in real time), until the condition holds
	static bool Until(Game g, Func<bool> cond, int tries = 200) {
		for (int i = 0; i < tries; i++) {
			if (cond()) return true;
			g.Do("frames 1");
			Thread.Sleep(25);
		}
		return cond();
	}

	static string Status(Game g) => g.Gui().Last(i => i.text.StartsWith("SQL: ")).text;

	// the status line once the request has its answer
	static string Reply(Game g) {
		Until(g, () => !Status(g).StartsWith("SQL: SendLen=") && Status(g) != "SQL: Getting");
		return Status(g);
	}

	// the panel's buttons lie over the menu's: tap their right end
	static void PanelTap(Game g, string text) {
		var i = g.Find(text);
		g.Do("tap " + (int)(i.x + i.w - 60) + " " + (int)(i.y + i.h / 2));
		g.Do("frames 2");
	}

	static void OpenLeaderboard(Game g) {
		g.StopToMenu();
		g.Tap("LeaderBoard");
		Assert.Equal(11, g.GameState);
	}

	static void DriveToFinish(Game g) {
		g.Race();
		Assert.Equal("3", g.Drive(1200)["state"]);
	}
}
