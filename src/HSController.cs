using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections;

/// <summary>
/// Sends scores and fetches race data as coroutines, so callers must run them with StartCoroutine.
/// Both report back through gameManager, which only OnLevelWasLoaded assigns.
/// </summary>
public class HSController : MonoBehaviour
{
    public MainLoop_Script gameManager;
	
	private string secretKey = "YOUR_SECRET_KEY"; // Edit this key and make sure it's the same as on your server
	
	private string addScoreURL = "http://www.race-board.example/rally/addscoredroid.php?"; //be sure to add a ? to your url
	private string postScoreURL = "http://www.race-board.example/rally/addscorepostdroid.php?";
	private string highscoreURL = "http://www.race-board.example/rally/displaydroid.php?";

	void OnLevelWasLoaded(int lev)
	{
		// Level 0 is skipped, so gameManager keeps whatever value it already had there.
		if(lev==0){ return; }
		
		// find object with script MainLoop_Script attached
		GameObject gm=GameObject.Find("GAME_MANAGER");
		if(gm==null){
	        Debug.LogError("DB=> SQL manager couldnt find game manager !!!");
			return;
		}

		//store component in local var
		gameManager = gm.GetComponent<MainLoop_Script>();
		if(gameManager == null){
	        Debug.LogError("DB=> SQL manager couldnt find gamemanager script !!!");
		}
	}

	
    // remember to use StartCoroutine( string$, <class> ) when calling a coroutine

    // Post the new highscore 
    // The score should be formatted to look nice also
    public IEnumerator PostScores(string userid, int score, string formatscore, string bestrace)
    {
		// The userid is rewritten before hashing and sending, so the server only ever sees the
		// substituted form, URL-escaped on top.
		userid=jhiEscape(userid);
		
		// Race data over 2048 characters goes in a POST form body. Shorter data rides in the GET
		// query string, which keeps long payloads out of the URL.
		if(bestrace.Length > 2048)
		{
			// The hash covers only the escaped userid, the score digits and the key, in that
			// order. formatscore and bestrace are not part of it.
			string hash = EZUtil.Md5Sum(WWW.EscapeURL(userid) + score + secretKey);
			Debug.Log("PostScores LONG/POST():- userid='"+userid+"' score ="+score+"    escaped userid='"+ WWW.EscapeURL(userid) +"'");
			
			// Built only for the log line; the request itself sends the form.
			string addScoreURL2 = postScoreURL + "userid=" + WWW.EscapeURL(userid) + "&score=" + score + "&formatscore=" + formatscore;
			Debug.Log("DB=> sending:- "+addScoreURL2+"&hash ="+hash);
			
			string post_url = postScoreURL;
			WWWForm form = new WWWForm();
			form.AddField("userid", WWW.EscapeURL(userid));
			form.AddField("score", score);
			form.AddField("formatscore", WWW.EscapeURL(formatscore));
			form.AddField("bestrace", WWW.EscapeURL(bestrace)); 
			
			form.AddField("hash", hash);
			WWW hs_post = new WWW(post_url, form);
			
			yield return hs_post; // Wait until the download is done			
			
        	// Fails on a transport error or if the reply contains "fail" or "error" anywhere. On a
        	// reply-text failure, error is null and is passed on as null.
        	if (hs_post.error != null || hs_post.text.Contains("fail") || hs_post.text.Contains("error"))
        	{
				Debug.Log("DB=> DB There was an error posting the high score. error="+hs_post.error);
				
				// tell game stats info was not saved
				gameManager.SQLscorePosted(false,hs_post.error);
				
				// flag player pref 'race still to save it'
				PlayerPrefs.SetInt("saveGhostRaceAgain",1);
				yield return true;
        	}
			else
			{				
				Debug.Log("DB=> www POST RACE TO SQL DB!");
				gameManager.SQLscorePosted(true,"Data len="+bestrace.Length);
			}
		}
		else
		{
			string hash = EZUtil.Md5Sum(WWW.EscapeURL(userid) + score + secretKey);
			Debug.Log("PostScores SHORT/GET():- userid='"+userid+"' score ="+score+"    escaped userid='"+ WWW.EscapeURL(userid) +"'");
			
			string addScoreURL2 = addScoreURL + "userid=" + WWW.EscapeURL(userid) + "&score=" + score + "&formatscore=" + formatscore;
			Debug.Log("DB=> sending:- "+addScoreURL2+"&hash ="+hash);
			
	        string post_url = addScoreURL + "userid=" + WWW.EscapeURL(userid) + "&score=" + score + "&formatscore=" + WWW.EscapeURL(formatscore) + "&bestrace=" + WWW.EscapeURL(bestrace)+"&hash="+hash;
			Debug.Log("DB=> post string length:- "+post_url.Length);
			WWW hs_post = new WWW(post_url);
        
			yield return hs_post; // Wait until the download is done
			
        	if (hs_post.error != null || hs_post.text.Contains("fail") || hs_post.text.Contains("error"))
        	{
				Debug.Log("DB=> DB There was an error posting the high score:"+hs_post.error);
				
				// tell game stats info was not saved
				gameManager.SQLscorePosted(false,hs_post.error);
				 
				PlayerPrefs.SetInt("saveGhostRaceAgain",1);
				yield return true;
        	}
			else
			{				
				Debug.Log("DB=> www SENT(GET) RACE TO SQL DB!");
				gameManager.SQLscorePosted(true,"Sent len="+post_url.Length);
			}
		}
    }


    /// <summary>
    /// Swaps reserved URL characters for letter codes, e.g. "a b&amp;c" becomes "aspcbandc". Every
    /// replacement is plain letters, so no later rule can match an earlier one's output. The result
    /// cannot be reversed, because a literal "and" looks the same as "&amp;".
    /// </summary>
    public string jhiEscape(string text)
    {
        text=text.Replace(" ","spc");
        text=text.Replace("+","pls");
        text=text.Replace("/","fsl");
        text=text.Replace("?","qst");
        text=text.Replace("#","hsh");
        text=text.Replace("&","and");
        text=text.Replace(":","cln");
        text=text.Replace(";","smcl");
        text=text.Replace(",","cma");
        text=text.Replace("=","eql");
        text=text.Replace("@","att");
        return text;
    }
	



	// download highest race data for this name, pass to gamemanager, if ok
	
    // remember to use StartCoroutine( string$, <class> ) when calling a coroutine
    public IEnumerator DB_getRace(string userid)
	{
		Debug.Log("DB=> DB_getRace()....");
		
		// Set before the request so the main loop waits. This method never clears raceGhostWaitDB.
		gameManager.raceGhostWaitDB=true; // flag to main loop, stop processing waiting for racing ghost
		gameManager.ghostValid=false;
		
		userid=jhiEscape(userid);
		
		string getURL=highscoreURL+"userid="+WWW.EscapeURL(userid);
		Debug.Log("DB=> getting:-"+getURL);
        WWW hs_get = new WWW(getURL);

        yield return hs_get;

        // Unlike PostScores, this treats only an exact "fail" or "error" reply as failure.
        if (hs_get.error != null || hs_get.text=="fail" || hs_get.text=="error") 
        {
            Debug.Log("DB=> DB There was an error getting the high score:"+hs_get.error);
			// A failure is reported twice: as the "fail" race text and through SQLReadRace.
			gameManager.OnDB_GotRace("fail");
			gameManager.SQLReadRace(false,hs_get.error);
		}
        else
        {   
			Debug.Log("DB=> DBGotSQLReply OK !");			
			gameManager.OnDB_GotRace(hs_get.text);
		}
    }
}
