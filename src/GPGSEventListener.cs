/*
 * Connects the Play Games manager's events to the game while this component is enabled and hands
 * each result to the live MainLoop_Script.m. Subscriptions are added in OnEnable and removed in
 * OnDisable with the same eight handlers. Success and failure are both logged. Each handler except
 * the two submit and sign-in failures forwards to a MainLoop callback only when a manager exists.
 * The player's own score also lands in gcScore before the manager is told the rank.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hands the Play Games results to the game (MainLoop_Script.m). Sits on CLOUD-SCRIPTS, so it
/// listens in every scene; results that come while no MainLoop is alive are only logged.
/// </summary>
public class GPGSEventListener : MonoBehaviour
{
	// the player's own leaderboard score in the service's units (time x10), -1 when none; read by MainLoop
	public int gcScore = -1;

	/// <summary>
	/// Each subscription here has a matching removal in OnDisable, so a disabled listener gets no
	/// callbacks.
	/// </summary>
	void OnEnable() {
		GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent += authenticationFailedEvent;
		GPGManager.submitScoreSucceededEvent += submitScoreSucceededEvent;
		GPGManager.submitScoreFailedEvent += submitScoreFailedEvent;
		GPGManager.loadCurrentPlayerLeaderboardScoreSucceededEvent += loadCurrentPlayerLeaderboardScoreSucceededEvent;
		GPGManager.loadCurrentPlayerLeaderboardScoreFailedEvent += loadCurrentPlayerLeaderboardScoreFailedEvent;
		GPGManager.loadScoresSucceededEvent += loadScoresSucceededEvent;
		GPGManager.loadScoresFailedEvent += loadScoresFailedEvent;
	}

	void OnDisable() {
		GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent -= authenticationFailedEvent;
		GPGManager.submitScoreSucceededEvent -= submitScoreSucceededEvent;
		GPGManager.submitScoreFailedEvent -= submitScoreFailedEvent;
		GPGManager.loadCurrentPlayerLeaderboardScoreSucceededEvent -= loadCurrentPlayerLeaderboardScoreSucceededEvent;
		GPGManager.loadCurrentPlayerLeaderboardScoreFailedEvent -= loadCurrentPlayerLeaderboardScoreFailedEvent;
		GPGManager.loadScoresSucceededEvent -= loadScoresSucceededEvent;
		GPGManager.loadScoresFailedEvent -= loadScoresFailedEvent;
	}

	void authenticationSucceededEvent( string playerName ) {
		Debug.Log("GPGS authenticationSucceededEvent: " + playerName);
		// Without a live manager the event is only logged and is not replayed later.
		if (MainLoop_Script.m != null) MainLoop_Script.m.OnPlayerAuthenticated();
	}

	void authenticationFailedEvent( string error ) {
		Debug.Log("GPGS authenticationFailedEvent: " + error);
	}

	void submitScoreSucceededEvent( string leaderboardId, long score ) {
		Debug.Log("GPGS submitScoreSucceededEvent: " + leaderboardId + " " + score);
		if (MainLoop_Script.m != null) MainLoop_Script.m.OnPostScoreOK();
	}

	void submitScoreFailedEvent( string leaderboardId, string error ) {
		Debug.Log("GPGS submitScoreFailedEvent: " + leaderboardId + " " + error);
	}

	// rank -1: no score posted yet
	void loadCurrentPlayerLeaderboardScoreSucceededEvent( GPGScore score ) {
		Debug.Log("GPGS player score: rank=" + score.rank + " value=" + score.value);
		// The long score is narrowed to int, and gcScore is set even when no manager is present to
		// receive the rank.
		gcScore = (int)score.value;
		if (MainLoop_Script.m != null) MainLoop_Script.m.OnGotPlayerRank((int)score.rank);
	}

	void loadCurrentPlayerLeaderboardScoreFailedEvent( string error ) {
		Debug.Log("GPGS player score failed: " + error);
		if (MainLoop_Script.m != null) MainLoop_Script.m.OnGotPlayerScoreFailed();
	}

	void loadScoresSucceededEvent( List<GPGScore> scores ) {
		Debug.Log("GPGS loadScoresSucceededEvent: " + scores.Count + " scores");
		// The whole list is passed on unchanged; an empty list still counts as success.
		if (MainLoop_Script.m != null) MainLoop_Script.m.OnGotScoresDroid(scores);
	}

	void loadScoresFailedEvent( string error ) {
		Debug.Log("GPGS loadScoresFailedEvent: " + error);
		if (MainLoop_Script.m != null) MainLoop_Script.m.OnGotScoresFailed();
	}
}
