// Stand-in for the Google Play Games plugin (PlayGameServices, GPGManager and types): a local player, leaderboards ranked in memory, achievements recorded; answers arrive on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GPGLeaderboardTimeScope { Today, Week, AllTime }

public class GPGPlayerInfo
{
	public string name;
	public string playerId;
	public string title;
}

public class GPGScore
{
	public string playerId;
	public string displayName;
	public long rank;
	public long value;
	public string formattedScore;
}

// The Play Games results, delivered on a later frame as from the device.
public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;			// player name
	public static event Action<string> authenticationFailedEvent;
	public static event Action<string, long> submitScoreSucceededEvent;			// leaderboard, score
	public static event Action<string, string> submitScoreFailedEvent;			// leaderboard, error
	public static event Action<GPGScore> loadCurrentPlayerLeaderboardScoreSucceededEvent;	// rank -1: no score yet
	public static event Action<string> loadCurrentPlayerLeaderboardScoreFailedEvent;
	public static event Action<List<GPGScore>> loadScoresSucceededEvent;
	public static event Action<string> loadScoresFailedEvent;

	internal static void authenticated(string name) { if (authenticationSucceededEvent != null) authenticationSucceededEvent(name); }
	internal static void authenticationFailed(string error) { if (authenticationFailedEvent != null) authenticationFailedEvent(error); }
	internal static void submitted(string lb, long score) { if (submitScoreSucceededEvent != null) submitScoreSucceededEvent(lb, score); }
	internal static void submitFailed(string lb, string error) { if (submitScoreFailedEvent != null) submitScoreFailedEvent(lb, error); }
	internal static void playerScore(GPGScore score) { if (loadCurrentPlayerLeaderboardScoreSucceededEvent != null) loadCurrentPlayerLeaderboardScoreSucceededEvent(score); }
	internal static void playerScoreFailed(string error) { if (loadCurrentPlayerLeaderboardScoreFailedEvent != null) loadCurrentPlayerLeaderboardScoreFailedEvent(error); }
	internal static void scores(List<GPGScore> list) { if (loadScoresSucceededEvent != null) loadScoresSucceededEvent(list); }
	internal static void scoresFailed(string error) { if (loadScoresFailedEvent != null) loadScoresFailedEvent(error); }
}

public static class PlayGameServices
{
	// The local player: name from environment variable PLAYER_NAME, default "Player"; its ID is another string, as on the service.
	static readonly string playerName = Environment.GetEnvironmentVariable("PLAYER_NAME") ?? "Player";
	static string idOf(string name) { return "id-" + name; }
	static bool signedIn;
	static bool debugLog;

	// Best (lowest) score per player, per leaderboard: lower times rank higher.
	static readonly Dictionary<string, Dictionary<string, GPGScore>> boards = new Dictionary<string, Dictionary<string, GPGScore>>();

	// Achievements unlocked, and steps given to incremental ones.
	public static readonly HashSet<string> unlockedAchievements = new HashSet<string>();
	public static readonly Dictionary<string, int> achievementSteps = new Dictionary<string, int>();

	static bool offline() { return Application.internetReachability == NetworkReachability.NotReachable; }

	static void log(string s) { if (debugLog) Debug.Log("PlayGameServices stand-in: " + s); }

	public static void enableDebugLog(bool on) { debugLog = on; }

	public static void authenticate()
	{
		log("authenticate");
		PluginDevice.Later(() => {
			if (offline()) { GPGManager.authenticationFailed("no network"); return; }
			signedIn = true;
			GPGManager.authenticated(playerName);
		});
	}

	public static void attemptSilentAuthentication() { authenticate(); }

	public static bool isSignedIn() { return signedIn; }

	public static GPGPlayerInfo getLocalPlayerInfo()
	{
		if (!signedIn) return null;
		return new GPGPlayerInfo { name = playerName, playerId = idOf(playerName), title = "" };
	}

	static void keep(string lb, string name, long score)
	{
		if (!boards.ContainsKey(lb)) boards[lb] = new Dictionary<string, GPGScore>();
		GPGScore old;
		// Keeps only the lowest score per player; a Play Games leaderboard can instead be set so
		// that higher scores are better.
		if (boards[lb].TryGetValue(name, out old) && old.value <= score) return;
		boards[lb][name] = new GPGScore { playerId = idOf(name), displayName = name, value = score };
	}

	// The leaderboard ranked: lowest first, rank from 1; copies, so answers do not change later.
	static List<GPGScore> ranked(string lb)
	{
		List<GPGScore> list = new List<GPGScore>();
		if (boards.ContainsKey(lb)) list.AddRange(boards[lb].Values);
		list.Sort((a, b) => a.value.CompareTo(b.value));
		for (int i = 0; i < list.Count; i++) {
			GPGScore s = list[i];
			list[i] = new GPGScore { playerId = s.playerId, displayName = s.displayName, value = s.value, rank = i + 1, formattedScore = format(s.value) };
		}
		return list;
	}

	// Scores are times in milliseconds, shown as m:ss.hh.
	static string format(long ms) { return string.Format("{0}:{1:00}.{2:00}", ms / 60000, ms / 1000 % 60, ms / 10 % 100); }

	public static void submitScore(string leaderboardId, long score)
	{
		log("submitScore " + leaderboardId + " " + score);
		PluginDevice.Later(() => {
			if (!signedIn || offline()) { GPGManager.submitFailed(leaderboardId, "not signed in"); return; }
			keep(leaderboardId, playerName, score);
			GPGManager.submitted(leaderboardId, score);
		});
	}

	/// <summary>
	/// Time scope is ignored: every scope reads the same stored best, where the service keeps
	/// daily, weekly and all-time boards apart.
	/// </summary>
	public static void loadCurrentPlayerLeaderboardScore(string leaderboardId, GPGLeaderboardTimeScope timeScope)
	{
		log("loadCurrentPlayerLeaderboardScore " + leaderboardId);
		PluginDevice.Later(() => {
			if (!signedIn || offline()) { GPGManager.playerScoreFailed("not signed in"); return; }
			GPGScore mine = ranked(leaderboardId).Find(s => s.playerId == idOf(playerName));
			if (mine == null) mine = new GPGScore { playerId = idOf(playerName), displayName = playerName, rank = -1, value = -1, formattedScore = "" };
			GPGManager.playerScore(mine);
		});
	}

	/// <summary>
	/// Time scope, isSocial and personalWindow are all ignored; the whole board comes back, not a
	/// friends-only or player-centred page as the service gives.
	/// </summary>
	public static void loadScoresForLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope, bool isSocial, bool personalWindow)
	{
		log("loadScoresForLeaderboard " + leaderboardId);
		PluginDevice.Later(() => {
			if (!signedIn || offline()) { GPGManager.scoresFailed("not signed in"); return; }
			GPGManager.scores(ranked(leaderboardId));
		});
	}

	public static void showLeaderboard(string leaderboardId) { Debug.Log("PlayGameServices stand-in: would show leaderboard " + leaderboardId); }

	public static void showAchievements() { Debug.Log("PlayGameServices stand-in: would show achievements " + string.Join(",", unlockedAchievements)); }

	/// <summary>
	/// showsCompletionNotification is ignored, so no unlock notification ever appears, unlike on
	/// the service.
	/// </summary>
	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		log("unlockAchievement " + achievementId);
		if (signedIn) unlockedAchievements.Add(achievementId);
	}

	/// <summary>
	/// Steps only add up here, with no cap and no unlock; on the service, an incremental
	/// achievement unlocks once its step total is reached.
	/// </summary>
	public static void incrementAchievement(string achievementId, int numSteps)
	{
		log("incrementAchievement " + achievementId + " " + numSteps);
		if (!signedIn) return;
		int steps;
		achievementSteps.TryGetValue(achievementId, out steps);
		achievementSteps[achievementId] = steps + numSteps;
	}
}
