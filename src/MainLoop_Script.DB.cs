/*
 * Parses a pipe-delimited ghost-race reply from the database into the ghost fields. When a ghost
 * request is pending, it hands the recorded race string to car playback and starts the ghost race.
 * Each early return and the normal end call DB_clearWait, so the pending-request state is reset
 * whether the reply is used, rejected or unexpected.
 */
using UnityEngine;


public partial class MainLoop_Script : MonoBehaviour
{
	public void OnDB_GotRace(string text)
	{

		if (text == null || text == "fail") {
			Debug.Log ("OnDB_GotRace(string == null or fail)");
			DB_clearWait ();
			return;
		}		
		
		SQLReadRace (true, "got SQL Reply race data, parsing...");
		// StringSplitOptions.None keeps empty fields, so positions stay fixed: 0 id, 1 score, 2
		// format, 3 race data. For example "abc|120|x|" gives four fields with an empty fourth,
		// which then fails the length test below.
		string [] split = text.Split (new string[] {"|"}, System.StringSplitOptions.None);
		if (split.Length >= 4) {
			Debug.Log ("split params =" + split.Length);
			Debug.Log ("  GHOST id =" + split [0]);
			Debug.Log ("  GHOST sc =" + split [1]);
			Debug.Log ("  GHOST fm =" + split [2]);
			if (split[3].Length < 20)
				Debug.Log ("  GHOST rc =" + split [3]);
			else
				Debug.Log ("  GHOST rc =" + split [3].Substring(0,20));
			// The lengths are tested on the still-escaped text, before UnEscapeURL runs: a race
			// string under 20 characters or an id under 3 marks the ghost invalid.
			if (split [3].Length < 20 || split [0].Length < 3){
			 	Debug.Log ("  GHOST DATA EMPTY! or no such user data");
				ghostValid = false;
				DB_clearWait ();
				return;
			}else{
				ghostValid = true;
			}
			
			
			ghostID = WWW.UnEscapeURL (split [0]);
			ghostScore = int.Parse (split [1]);
			ghostFormat =  WWW.UnEscapeURL (split [2]);
			ghostBestRace =  WWW.UnEscapeURL (split [3]) + "";

		} else {
			ghostValid = false;
			Debug.Log ("received incorrect num params from sql DB=" + split.Length);
			DB_clearWait ();
			return;
		}
		
		// The fields are already stored by this point, so a reply that arrives with no request
		// pending still updates the ghost data, but no race is started.
		if (!raceGhostWaitDB ) {
			Debug.Log ("received DB ghost data, when I'm not waiting for any.  hmmm");
			DB_clearWait ();
			return;
		}
	
		DB_clearWait ();
		
		PlayerCar_Script.playbackString = ghostBestRace;
		GhostRaceStartRace (ghostBestRace);

	}

	/// <summary>
	/// Resets the pending ghost request: clears the wait flag, sets the rank to -1 and zeroes the
	/// timeout timer.
	/// </summary>
	void DB_clearWait(){
		raceGhostWaitDB = false;
		raceGhostIDrank = -1;
		raceGhostWaitTimer = 0;		
	}
}
