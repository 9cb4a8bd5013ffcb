/*
 * Draws the main menu each GUI pass and acts on taps in the same pass. Buttons are stacked in a
 * column whose spacing and scale come from the screen width. Taps reset the player car and
 * recorder, swap menu and race music, or change the game state. The same partial class also
 * compares player and ghost times at checkpoints, using the split fields that setupRaceSplits
 * clears and the raceTimer value that the race buttons seed. It also draws the gas hint, the
 * 3-2-1-GO countdown and the camera toggle button.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////
public partial class MainLoop_Script : MonoBehaviour { // MAIN Loop Controller

	//----------------------------------
	
	//---------------------------------------------------------
	private void renderMainMenu() {
		
		GUI.skin = mySkin;

		int theScreenWidth = Screen.width;
		int theScreenHeight = Screen.height;
		
		float scScale = 1.0f; // scale on screen size

		// GUIStyle is a reference type, so setting bStyle.font on wide screens changes
		// customFullSizeButton itself, and the giant font stays on that style in later frames.
		GUIStyle bStyle = customFullSizeButton;

		if(theScreenWidth >= 1920) {
			bStyle.font = textGiantStyle.font; 
		}

		if(theScreenWidth < 800) 
			scScale = 0.4f;
		float yBut ;
		// Worked sizes: a 1024-wide screen gives scScale 1 and a row step yBut of 69. A 1920-wide
		// screen gives 1.45 and 100.05. Under 800 wide gives 0.62, a half-size style and a step of
		// 34.5.
		if(theScreenWidth < 800) {
			 yBut = 69.0f/2.0f ;
			scScale = 0.62f;
			bStyle = customHalfSizeButton;
		} else if(theScreenWidth >= 1920) {
			scScale = 1.45f;
			yBut = 69.0f * scScale;
		} else {	
			yBut = 69.0f * scScale;
		}

		// Android phones tighten the rows by a tenth, so the 1024-wide step of 69 becomes 62.1.
		if(androidPhone)
			yBut *= 0.9f;

		// The logo grows only a quarter as fast as the buttons: scScale 1.45 gives 1.1125, and
		// 0.62 gives 0.905.
		float imgScale = (3.0f+scScale)*0.25f;
		quickBut(menuTitleLogo,theScreenWidth+10,-20.0f,1.0f*imgScale,1.0f*imgScale,false,false);
		
		float yOff = 55.0f * scScale;
		float xStart = 6.0f * scScale;
		float yStart = yBut * 0.75f;

		// Once the demo has run out, only this label is drawn and no other button is handled.
		if( (DEMO_RUNS > 0 && demoRuns > DEMO_RUNS) || demoExpired) { 
			GUI.Label(new Rect(xStart,yStart,300*scScale,yOff),"Demo Expired.",bStyle);
			return;
		}
		
		GameObject PlayerCarE = GameObject.Find("PlayerCarEmpty");
		int buttonTouched = 0;
		// The touch area is slightly narrower than the 126-wide label drawn under it.
		buttonTouched = tch.checkTouch(xStart,yStart,120.0f*scScale,yOff,3.0f);


		GUI.Label(new Rect(xStart,yStart,126.0f*scScale,yOff),"Race",bStyle);
		
		// In auto-test mode, a menu left idle for more than 5 seconds starts a race as if Race had
		// been tapped.
		if( (PLUGINS.m && PLUGINS.m.AUTO_TEST) && menuIdleTime > 5) {			
			buttonTouched = 1;
		}
		
		if((buttonTouched&1)==1) {
			Debug.Log("pressed start race button");
			menuIdleTime = 0;
			StopSpinCam();
			upHill = true; // down hill mode is for practice Stage 3
			downhill = false;
			// set player driving here - may be more code here in the parent to affect player start...
			playerCar.ResetRecorder();
			playerCar.SetRecorderPlay(true,false);
			
			PlayerCarE.SendMessageUpwards("ResetRecorder");
			
			PlayMenuSound(sound_menuAccept,1.0f, opt_sound_vol*menuClickVolMult);
			handleMenuMusic(false);
			handleRaceMusic(true);
			playerCar.ResetCar(false);
			lastTimeDiff = 0.0f;
			// 2.999 is the top of the range showCountDown clamps to, so the countdown starts on
			// its highest image.
			raceTimer = 2.999f;
			PlayMenuSound(sound_countDown,1.0f, opt_sound_vol*menuCountDownVolMult);
			ChangeGameState(1); // go straight to countdown / racing
		}
		
		yStart += yBut;
		string strMessage = string.Empty;
		

		// The grey tint stays on GUI.color until the leaderboard row sets a colour again, so it
		// dims only the ghost icon.
		if(!playerCar.PlaybackAvailable(false)) {
			GUI.color = new Color(0.25f,0.25f,0.25f,0.4f);
		}
		
		buttonTouched = 0;


		float xOff = xStart+160.0f*scScale+15;
		buttonTouched = quickBut2(icon_ghost,icon_ghost,xOff,yStart+yOff/2.0f-yBut,0.5f,0.5f,true,true);
		
		GUI.tooltip = string.Empty;
		
		if((buttonTouched&1)==1) {
			if(playerCar.PlaybackAvailable(true)) {
				menuIdleTime = 0;
				StopSpinCam();
				upHill = true;
				getMyBestRace();
				ghostValid = true;
				ghostScore = mod_besttime;
				
				float tempBestTime = mod_besttime;
				
				// A best time of 10,000,000 or more, or below zero, is shown as zero. Otherwise it
				// is divided by 100, so 12345 is passed to getTimeText as 123.45.
				if(tempBestTime >= 10000000.0f || tempBestTime < 0) {
					tempBestTime = 0;
				}
				tempBestTime /= 100.0f;
				ghostFormat = getTimeText(tempBestTime,false);
				if(GCplayerAlias != string.Empty) {
					ghostName = GCplayerAlias;
				} else {
					ghostName = "Player";
				}
				
				GhostRaceStartRace(string.Empty);
				// ghostName is assigned again after GhostRaceStartRace, so whatever that call
				// leaves in it is replaced by the alias or "Player".
				if(GCplayerAlias != string.Empty) {
					ghostName = GCplayerAlias;
				} else {
					ghostName = "Player";
				}
				PlayMenuSound(sound_menuAccept,1.0f, opt_sound_vol*menuClickVolMult);
				// Returning here skips drawing the rest of the menu for this frame once the ghost
				// race has begun.
				return;
			} else {
				PlayMenuSound(sound_menuClank,1.0f, opt_sound_vol*menuClickVolMult);
				Debug.Log("PlaybackAvailable() = FALSE");
			}
		}

		strMessage = GUI.tooltip;
		
		if(playerCar.PlaybackAvailable(false) && strMessage.Length > 0) {
			float tempBestTime = mod_besttime;
			tempBestTime /= 100.0f;
			string ghostRaceTime = getTimeText(tempBestTime,false);
			GUI.Label(new Rect(xStart+380.0f*scScale,yStart,235*scScale,yOff),ghostRaceTime,bStyle);
		}
		
		bool leaderBoardsAccessible = false;
		
		// Leaderboards count as reachable only when one of the two services can be used and a
		// leaderboard has already been fetched.
		if(canUseGameCenter || canUsePlayServices) {
			if(gotLeaderboard == true) {
				leaderBoardsAccessible = true;
			}
		}
		
		if(leaderBoardsAccessible) {
			GUI.color = new Color(1,1,1,1);
		} else {
			GUI.color = new Color(0.5f,0.5f,0.5f,1);
		}

		buttonTouched = tch.checkTouch(xStart,yStart,280.0f*scScale,yOff,3.0f);

		string strLeaderboard = "LeaderBoard";
		// In debug mode, the label lists markers for missing Play Services, player and
		// leaderboard, then the rank and sign-in state, on a wider label.
		if(debugLeaderboard) {
			strLeaderboard = "LB:";

			if(!canUsePlayServices) {
				strLeaderboard+="/~PS";
			}
			if(!gotPlayer) {
				strLeaderboard+="/~PL";
			}
			if(!gotLeaderboard) {
				strLeaderboard+="/~LB";
			}
			strLeaderboard += "/ PR=" + playerRank;
			strLeaderboard += " in="+PlayGameServices.isSignedIn();

			GUI.Label(new Rect(xStart,yStart,600.0f*scScale,yOff),strLeaderboard,bStyle); 
		} else {
			GUI.Label(new Rect(xStart,yStart,280.0f*scScale,yOff),strLeaderboard,bStyle); 
		}

		if((buttonTouched&1)==1) {
			yScrollOff = 0;
			
			if(leaderBoardsAccessible) {
				PlayMenuSound(sound_menuAccept,1.0f, opt_sound_vol*menuClickVolMult);
				ChangeGameState(11); // leader board area..
			} else {
				// show the native looking "Open Game Center?" message
				setupGameCenterGoogPlay();
				// Starts a 20-second timer and plays the reject sound instead of opening the
				// leaderboard state.
				showNetworkTimer = 20.0f;
				PlayMenuSound(sound_menuClank,1.0f, opt_sound_vol*menuClickVolMult);
			}
		}
		
		yStart += yBut;
		// Rows after this point are indented by a quarter of a row step.
		xStart += yBut/4; // indent

		GUI.color = new Color(1,1,1,1);
		
		//*******************************
		bool enablePracticeButton = true;
		GUI.color = Color.white;
		
		string strPractice = "Practice Stage "+(practiceStage+1);
		if(practiceStage == 3) {
			strPractice = "Down-Hill Mayhem";
			
			// Down-hill stays locked until it is unlocked or a car is bought.
			if(unlockDownHill || bought_car > 0) {
				GUI.color = new Color(1,1,1,1);
			} else {
				GUI.color = new Color(0.5f,0.5f,0.5f,1);
				enablePracticeButton = false;
			}
		}
		// The touch is read even when down-hill is locked, and enablePracticeButton alone blocks
		// the start.
		buttonTouched = tch.checkTouch(xStart,yStart,345.0f*scScale,yOff,3.0f);


		GUI.Label(new Rect(xStart,yStart,365.0f*scScale,yOff),new GUIContent(strPractice,"Practice a section of track"),bStyle);
		
		if(enablePracticeButton && (buttonTouched&1)==1) {
			Debug.Log("pressed start race button");
			menuIdleTime = 0;
			StopSpinCam();
			playerCar.ResetRecorder();
			playerCar.SetRecorderPlay(false,false);
			PlayerCarE.SendMessageUpwards("ResetRecorder");
			PlayMenuSound(sound_menuAccept,1.0f, opt_sound_vol*menuClickVolMult);
			handleMenuMusic(false);
			handleRaceMusic(true);
			practiceMode = true; // so there is one more segment available
			if(practiceStage == 3) {
				downhill = true;
			}
			playerCar.ResetCar(false);
			camra.ResetCamPos();
			lastTimeDiff = 0.0f;
			raceTimer = 2.999f;
			PlayMenuSound(sound_countDown,1.0f, opt_sound_vol*menuCountDownVolMult); // CountDown
			// Stages 0 and 1 use skybox 0 and stage 2 or higher uses skybox 1, when swapping is
			// enabled. Only stages 1 and up call updateTrackSegments, with 69 or 139.
			if(practiceStage == 0) {
				if(SkyBoxSwapEnabled) {
					RenderSettings.skybox = SkyBoxMaterials[0];
				}
			} else if(practiceStage == 1) {
				if(SkyBoxSwapEnabled) {
					RenderSettings.skybox = SkyBoxMaterials[0]; 
				}
				trkGen.updateTrackSegments(69,true);
			} else if(practiceStage >= 2) {
				if(SkyBoxSwapEnabled) {
					RenderSettings.skybox = SkyBoxMaterials[1];
				}
				trkGen.updateTrackSegments(139,true);
			}
			ChangeGameState(8); // show the actual track..
			practiceMode = true; // so there is one more segment available
		}
		
		GUI.color = new Color(1,1,1,1);
		
		xOff = xStart+290.0f*scScale+25;
		
		float yArrow = yStart - (35.0f*scScale);
		
		// The arrows are only greyed at the ends of the range and stay tappable, so Mathf.Clamp is
		// what keeps practiceStage within 0 to 3.
		if(practiceStage == 3 /*down hill mayhem*/) {
			GUI.color = new Color(0.5f,0.5f,0.5f,1);
		}
		
		buttonTouched = quickBut2(icon_up,icon_up_on,xOff,yArrow,0.45f,0.45f,true,true);

		if((buttonTouched&4)==4) {
			practiceStage = Mathf.Clamp(practiceStage+1, 0, 3);
			// delayFrame follows each step change, so one tap moves the stage by one.
			tch.delayFrame();
		}
		
		GUI.color = new Color(1,1,1,1);
		
		yArrow = yStart + yOff + (35.0f*scScale);
		
		if(practiceStage == 0) {
			GUI.color = new Color(0.5f,0.5f,0.5f,1);
		}
		
		buttonTouched = quickBut2(icon_dn,icon_dn_on,xOff,yArrow,0.45f,0.45f,true,true);


		if((buttonTouched&4)==4) {
			practiceStage = Mathf.Clamp(practiceStage-1, 0, 3);
			tch.delayFrame();
		}

		xOff = xStart+385*scScale+30;

		float yTop = yStart+yOff/2.0f;
		GUI.color = new Color(0.5f,0.5f,0.5f,0.5f);
		if(canUseGameCenter || canUsePlayServices) {
			GUI.color = new Color(1,1,1,1);
		}
		// The icon follows the platform flag, but a tap opens the practice leaderboard only if
		// either service is usable.
		if(androidPhone) {
			buttonTouched = quickBut2(icon_googlePlay,icon_googlePlay,xOff,yTop,0.45f,0.45f,true,true);
		} else {
			buttonTouched = quickBut2(icon_gameCenter,icon_gameCenter,xOff,yTop,0.45f,0.45f,true,true);
		}
		if((buttonTouched&4)==4) {
			if(canUseGameCenter || canUsePlayServices) {
				
				showPracticeLeaderboardNative();

			}
		}
		
		yStart += yBut;

		GUI.color = Color.white;
		buttonTouched = tch.checkTouch(xStart,yStart,165.0f*scScale,yOff,3.0f);
		
		GUI.Label(new Rect(xStart,yStart,165*scScale,yOff),"Garage",bStyle);
		if((buttonTouched&1)==1) {
			yScrollOff = 0;
			menuIdleTime = 0;
			PlayMenuSound(sound_menuAccept,1.0f, opt_sound_vol*menuClickVolMult);
			
			ChangeGameState(7); // garage state
		}
		
		yStart += yBut;
		GUI.color = Color.white;
		buttonTouched = tch.checkTouch(xStart,yStart,280.0f*scScale,yOff,3.0f);
		GUI.Label(new Rect(xStart,yStart,280*scScale,yOff),"Achievements",bStyle);
		if((buttonTouched&1)==1) {
			menuIdleTime = 0;
			PlayMenuSound(sound_menuAccept,1.0f, opt_sound_vol*menuClickVolMult);
			if(canUseGameCenter) {
				yScrollOff = 0;
				ChangeGameState(9); // ACHIEVEMENTS				
			} else {
				yScrollOff = 0;
				ChangeGameState(9); // ACHIEVEMENTS
			}
		}

		yStart += yBut;
		GUI.color = Color.white;
		buttonTouched = tch.checkTouch(xStart,yStart,175.0f*scScale,yOff,3.0f);
		GUI.Label(new Rect(xStart,yStart,175*scScale,yOff),"Options",bStyle);
		if((buttonTouched&1)==1) {
			StopSpinCam();
			menuIdleTime = 0;
			PlayMenuSound(sound_menuAccept,1.0f, opt_sound_vol*menuClickVolMult);
			ChangeGameState(6);
		}

		yStart += yBut;
		GUI.color = Color.white;
		buttonTouched = tch.checkTouch(xStart,yStart,250.0f*scScale,yOff,3.0f);
		GUI.Label(new Rect(xStart,yStart,250*scScale,yOff),"More Games",bStyle);
		if((buttonTouched&1)==1) {
			menuIdleTime = 0;
			// With no network, the reject sound plays and the method returns, so the rows below,
			// the debug buttons and the wireless icon are not drawn this frame.
			if(Application.internetReachability == NetworkReachability.NotReachable) {
				PlayMenuSound(sound_menuClank,1.0f, opt_sound_vol*menuClickVolMult);
				return;
			} else {
				PlayMenuSound(sound_menuAccept,1.0f, opt_sound_vol*menuClickVolMult);
				
				if(androidPhone) {
					Application.OpenURL("http://games.example");
				} else {
					Application.OpenURL("https://store.example/artist/developer");
				}
			}
		}
		
		yStart += yBut;
		
		if(debug_buttons) {
			
			// Debug buttons sit 50 pixels further right, and the second one is offset a fixed 250
			// pixels that does not scale.
			xStart += 50;
			
			buttonTouched = tch.checkTouch(xStart,yStart,250.0f*scScale,yOff,3.0f);
			GUI.Label(new Rect(xStart,yStart,250*scScale,yOff),"RESET ALL",bStyle);
			if((buttonTouched&1)==1) {
				menuIdleTime = 0;
				PlayMenuSound(sound_menuAccept,1.0f, opt_sound_vol*menuClickVolMult);
				DebugResetAll();
			}

			buttonTouched = tch.checkTouch(xStart+250.0f,yStart,250.0f*scScale,yOff,3.0f);
			GUI.Label(new Rect(xStart+250.0f,yStart,250*scScale,yOff),"TEST ACHIEV",bStyle);
			
			if((buttonTouched&1)==1) {
				PlayMenuSound(sound_menuAccept,1.0f, opt_sound_vol*menuClickVolMult);
				awardAchievement(achievIDs[0],true);
				awardAchievement(achievIDs[3],true);
				awardAchievement(achievIDs[4],true);
				
			}
			yStart += yBut;

		}

		if(Application.internetReachability != NetworkReachability.NotReachable) {
			if((PLUGINS.m && PLUGINS.m.facebook_enabled == true && opt_social == 1)) {
				// if FB not logged in then show the logo

			
				float fx = Mathf.Sin(Time.realtimeSinceStartup*2)*0.25f + 0.4f;
				GUI.color = new Color(fx,fx,fx);
		
				// The Facebook button appears only while the plugin reports no login and no
				// "firstwallpost" preference key has been saved.
				if(PLUGINS.m && !PLUGINS.m.FBloggedIn && !PlayerPrefs.HasKey("firstwallpost")) {
					xOff = xStart;

					buttonTouched = quickBut(icon_faceBook,xOff,yStart,1.0f,1.0f,false,true);
				
					GUI.tooltip = string.Empty;
				
					if((buttonTouched&4)==4) {
						// All touch flags are cleared and a 0.4 second tap delay is set, so this
						// tap does not also trigger something under it.
						tch.touchTapDelay = 0.4f;
						tch.touchTap = false;
						tch.touchDown = false;
						tch.touchUp = false;
						tch.tapPos = Vector3.zero;
						PlayMenuSound(sound_menuClank,1.0f, opt_sound_vol*menuClickVolMult);
						PLUGINS.m.doFirstPost();
					}
				}
			}
			GUI.color = Color.white;
		}
		
		if(Application.internetReachability != NetworkReachability.NotReachable) {
			showWirelessIcon();
		}
		
	}

	//---------------------------------------------------------------------
	public void setupRaceSplits() {
		// These are set to -1 and zero, so split values from a previous race do not carry into the
		// next.
		lastCheckID = -1;
		showSplitID = -1;
		lastCheckPlayer = false;
		firstSplit = 0.0f;
		showSplitTime = 0.0f;
		splitTime = 0.0f;
	}

	/// <summary>
	/// Each checkpoint is compared at most once. The first racer through stores raceTimer and which
	/// racer it was. The other racer's crossing then sets splitTime to the player's time minus the
	/// ghost's time, whichever racer came second. For example, ghost at 10.0 and player at 10.8
	/// gives 0.8, and the reverse gives -0.8. A repeat crossing by the same racer, or any crossing
	/// after the second, is ignored. The check object must carry checkPointScript.
	/// </summary>
	public void checkPoint(bool player,int checkID, GameObject check) {
		if(!ghostValid) {
			Debug.Log("checkpoint() but !ghostValid");
			return;
		}
		checkPointScript c = check.GetComponent<checkPointScript>();
		if(c.used == 0) {
			c.time = raceTimer;
			c.player = player;
			c.used++;
			PlayMenuSound(sound_checkPoint,1.0f, opt_sound_vol*menuClickVolMult); // Check Point.
		} else {
			
			if(c.player == player || c.used > 1) {
				return;
			}
			
			c.used++;
			
			if(player) {
				splitTime = raceTimer - c.time;
			} else {
				splitTime = c.time - raceTimer;
			}
			
			// showSplitTime is set to 7 each time a split is made, and it is cleared by
			// setupRaceSplits.
			showSplitTime = 7.0f;
			PlayMenuSound(sound_checkPoint,1.0f, opt_sound_vol*menuClickVolMult); // Check Point.
			Debug.Log("checkpoint OK, SHOW IT ! "+splitTime);
		}
	}
	
	//-------------------------------------------------
	private void showGasInstructions() {
		
		// Once a ghost race is valid the hint is not drawn, and iCade controllers never get it.
		if(ghostValid) return; // nothing todo, we are off the first panel

		if(myJoypad.iCade) return; //  no instructions for iCade as this screen better shows controller panel
		
		int rx = Screen.width;
		int ry = Screen.height;

		// On a 1024-wide screen the panel is 351 by 117 pixels at x 663. Its top edge sits three
		// panel heights above the bottom of the screen.
		int gw = rx/3+10; // get 1/3 of the screem and put it in the middle
		int gh = gw/3;
		
		Rect gRect = new Rect(rx-(gw+10),ry-gh*3,gw,gh);
		
		// The red box is drawn first, and the centred text is drawn over it in the same rectangle.
		GUI.Label(gRect,string.Empty,customRedBox);
		
		GUI.Label(gRect,new GUIContent("Touch right side of screen for GAS"),customCenteredLabel);
		
	}
	
	
	//-------------------------------------------------
	private void showCountDown(float timeIn) {
		
		int rx = Screen.width;
		int ry = Screen.height;
		
		// The image index comes from raceTimer, while fade and size come from timeIn. With both at
		// 2.5, index 3 is drawn at scale 1.1 and alpha 0.5.
		timeIn = Mathf.Clamp(timeIn,-1.0f,2.999f);
		
		int cc = (int)raceTimer;
		
		int ccc = cc+1;
		float tt = (cc+1.0f) - timeIn;
		
		// After zero the index is 0, and the image grows and fades as time passes. At the clamp of
		// -1, alpha reaches 0.
		if(timeIn < 0.0f) { // background 4
			cc = 0;
			ccc = 0;
			timeIn = -timeIn;
			tt = timeIn;
		}
		
		float tScale = (0.75f+tt*0.7f) ;
		
		float ww = menuCount321GO[ccc].width * butScale;
		float hh = menuCount321GO[ccc].height * butScale;
		
		GUI.color = new Color(1,1,1,1.0f-tt);
		quickBut(menuCount321GO[ccc],rx/2,ry/3,tScale,tScale,true,false);		
		
		
		GUI.color = Color.white;		
	}
	
	//-------------------------------------------------
	void drawCamChoiceBut() {
		// place on Screen for native as that is where the stuffs live..
		float butScale = 0.7f; // take 59,88,59, 53,59 and * 1.2363f for x1.5
		
		int bw = (int)(220*this.butScale*butScale); // mini tex // 201*1.2363
		
		int but = quickBut(icon_camera_off,sw-bw,0,butScale,butScale,true,true);
		
		// Touch state is cleared with a 0.3 second delay before the camera is toggled, so the same
		// tap is not handled again.
		if((but&4) == 4) {
			tch.touchTap=false;
			tch.touchDown=false;
			tch.touchUp=false;
			tch.touchTapDelay=0.3f;
			tch.tapPos = Vector3.zero;
			camra.toggleCam();
			PlayMenuSound(sound_menuAccept,1.0f, opt_sound_vol*menuClickVolMult);
		}
	}
}
