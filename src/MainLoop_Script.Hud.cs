/*
 * Draws the in-race heads-up display on each GUI pass and acts on its buttons, along with helpers
 * for menu sounds, pausing and time formatting. renderPlayingHUD branches on gameState: 1 counts
 * down to the start, 2 is the race, 3 is the finish and 4 is game over. It reads and updates
 * shared fields such as raceTimer, finishTimer, lastTimeDiff, sentScore and cachedRace, and the
 * one-shot flags gate score posting and achievements so each runs once per finished race. Pausing
 * goes through the PauseGame coroutine, which freezes time, disables animations and pauses playing
 * audio, then on resume replays only the sources it paused.
 */
using UnityEngine;
using System.Collections;

public partial class MainLoop_Script : MonoBehaviour
{
	private void renderPlayingHUD()
	{
		showWirelessIcon();
        // The black label is drawn 2 px right and down, then the white one on top, giving a drop
        // shadow. The deltaTime check avoids a division by zero when time is frozen, because a
        // timeScale of 0 makes deltaTime 0.
        if ((PLUGINS.m != null && PLUGINS.m.AUTO_TEST) || show_fps) { float fps = 0f; if (Time.deltaTime > 0)fps = (1f / Time.deltaTime); int fpsInt = (int)fps; string fpsString = "fps= " + fpsInt; GUI.color = Color.black; GUI.Label(new Rect(5, 55, 130, 40), fpsString, customToolTipBox); GUI.color = Color.white; GUI.Label(new Rect(3, 53, 130, 40), fpsString, customToolTipBox); }
		
		if (wrongWayTimer > 0)
		{
			wrongWayTimer-=Time.deltaTime;
			// val is the fractional part of the remaining time, and the icon is drawn only while
			// it is below 0.5, so the warning blinks once per second. For example, a timer of 2.3
			// gives 0.3 and draws the icon, while 2.7 gives 0.7 and hides it.
			float val = wrongWayTimer-(int)wrongWayTimer;
			if (val <0.5f)
			{
				Rect iconRect = new Rect(sw / 2 - 48,32 ,96,96);
				GUI.color = new Color(1,1,1,0.6f);
				GUI.DrawTexture(iconRect, icon_turn_around); GUI.color = Color.white;
			}
		}
		
		bool showMenuBut =false, showMenuButSmall = false;
		Rect butRect = new Rect(sw - 140 ,0,140 ,55);
		Rect butRect2 = new Rect(sw - 140 ,0,140 ,55);
		
		
		string exitString = "Exit";
		
		// The iCade G and H buttons count as holding pause, just like the "Pause" input axis.
		bool pauseHeld = Input.GetButton("Pause");
		
		if (myJoypad.iCade)
		{
			if (iCadeBinding.state.ButtonG || iCadeBinding.state.ButtonH  )
			{
				pauseHeld = true;
			}
		}
		
		// goPause becomes true only on the frame the pause input changes from up to down, with
		// oldPauseVar holding the previous frame's state.
		bool goPause = false;
		if (pauseHeld && !oldPauseVar)
		{
			goPause = true;
		}
		oldPauseVar = pauseHeld;

		goPause = false;
		pauseHeld = false;
		oldPauseVar = false;

		int stopButton = 0;

		// Each state picks its own on-screen buttons. State 1 shows only the camera choice, state
		// 2 shows pause or play and stop, and states 3 and 4 show the stop button that leaves the
		// race.
		switch (gameState)
		{
		case 1:
			
			butRect2 = new Rect(sw - 70 ,0,70 ,35);
			
			drawCamChoiceBut();
			
			break;
		case 2:
			
			showMenuButSmall = false;
			
			if (paused)
			{
				butRect2 = new Rect(sw / 2 - 110 + 0 ,sh * 3 / 4 ,220 - 0,55  );
				butRect = new Rect(sw / 2 - 110,sh * 3 / 4 - 75,220,55);
				
				float but_scale = 0.75f; 
				// but_width is the scaled width of the stop icon. Play sits at x = sw and stop
				// sits two widths plus 30 px left of it. For example, a 128 px icon at butScale 1
				// gives 96, which puts stop at sw - 222.
				float but_width = icon_stop.width * but_scale * butScale;
				
				int playButton = quickBut2(icon_play, icon_play_on, sw - but_width * 0 , 0, but_scale, but_scale, false, true);
				stopButton = quickBut2(icon_stop, icon_stop_on, sw - (but_width * 2  + 30), 0, but_scale, but_scale, false, true);
				
				// Bit 4 of the quickBut2 result is treated as the press. The touch state is
				// cleared and the tap delay raised so the same tap is not also taken as game
				// input.
				if ((playButton & 4) == 4 || goPause)
				{
					tch.touchTap = false;
					tch.touchDown = false;
					tch.touchUp = false;
					tch.touchTapDelay = 0.3f;
					
					PlayMenuSound(sound_menuAccept, 1, opt_sound_vol * menuClickVolMult);					
					StartCoroutine(PauseGame(false));
					goPause = false;
					tch.touchTapDelay = 0.2f;
				}
				
				// Stop while paused only resumes here. Leaving the race happens in the shared stop
				// handling below, which also tests bit 4 of the same stopButton value.
				if ((stopButton & 4) == 4)
				{
					tch.touchTap = false;
					tch.touchDown = false;
					tch.touchUp = false;
					tch.touchTapDelay = 0.2f;
					PlayMenuSound(sound_menuBack, 1, opt_sound_vol * menuClickVolMult);
					StartCoroutine(PauseGame(false));
					goPause = false;
				}
			}
			else
			{
				butRect2 = new Rect(sw - 70 ,0,70 ,35);
				bool pauseKeyPressed = false;
				if (Input.GetKeyDown(KeyCode.O) || Input.GetKeyDown(KeyCode.L))
				{
					pauseKeyPressed = true;
				}

				// While raceTimer is still below 1 after the start, the countdown keeps showing,
				// fed the negated elapsed time.
				if (raceTimer<1)
				{
					showCountDown(-raceTimer);
				}
				
				float newButScale = 0.7f;
				
				int pauseButton = quickBut(icon_pause, sw, 0 , newButScale, newButScale, true, true);
				// Bit 1 of the quickBut result is treated as the press. Touch state and tap
				// position are reset so the tap does not also steer or trigger other input.
				if ( (pauseButton & 1) == 1)
				{
					tch.touchTap = false;
					tch.touchDown = false;
					tch.touchUp = false;
					tch.touchTapDelay = 0.4f;
					goPause = true;
					tch.tapPos = Vector3.zero;
				}
				
				if (pauseKeyPressed || goPause)
				{
					PlayMenuSound(sound_menuAccept, 1, opt_sound_vol * menuClickVolMult);
					StartCoroutine(PauseGame(true));
				}
				
				drawCamChoiceBut();
				
			}		
			break;
		case 3:
			// After a finish, the exit button appears only once finishTimer has run out.
			if (finishTimer < 0)// at finish
			{
				showMenuBut = true;
				butRect2 = new Rect(sw / 2  - 70,sh * 3 / 4,140,55);
			}
			break;
		case 4:
			showMenuBut = true;
			butRect2 = new Rect(sw / 2 - 70,sh * 3 / 4,140,55);
			break;
		}
		
		if (showMenuBut)
		{
			float but_scale = 0.75f; 
			stopButton = quickBut2(icon_stop, icon_stop_on, sw, 0, but_scale, but_scale, true, true);
		}
		
		
		// This handles a stop press from any state. It resumes time if paused, resets the car,
		// refreshes the camera, may record the best time, returns to state 0, and reloads the
		// track scene asynchronously unless NOLOAD is set.
		if ((stopButton & 4)== 4)
		{
			PlayMenuSound(sound_menuAccept, 1, opt_sound_vol * menuClickVolMult);
			if (paused)
			{
				StartCoroutine(PauseGame(false));
			}
			
			stopButton = 0;
			
			playerCar.ResetCar(false);
			GameObject gm = GameObject.FindGameObjectWithTag("MainCamera");
			gm.SendMessageUpwards("DoCamUpdate", 	false);
			
			gm.SendMessageUpwards("DoCamUpdate", 	false);
			
			gm.SendMessageUpwards("DoCamUpdate", 	false);
			
			PlayMenuSound(sound_menuBack, 1, opt_sound_vol *menuClickVolMult);
			
			if (!replay)
			{
				// The best time is kept only when the race actually finished (state 3) and is not
				// a replay or a practice or down-hill run, so abandoning mid-race never records a best.
				if (raceTimer < bestRaceTime)
				{
					if (gameState == 3 && !practiceMode)
						bestRaceTime = raceTimer;
				}
			}
			
			ChangeGameState(0); 
			
			if (!NOLOAD)
			{
				gameLoading = true;
				Application.LoadLevelAsync("aGenTrack");
			}
		}
		
		
		
		float shadowOffset = 2;
		string timeString = "00:00:00";
		// In state 1, raceTimer counts down to the start. When it reaches zero it is clamped to 0
		// and the game moves to state 2, so it then counts race time from there.
		if (gameState == 1)
		{
			timeString = "00:00:00";
			int timeInt = (int) raceTimer;
			showCountDown(raceTimer);
			
			if (opt_autogas == 0 && opt_joypad == 0)
			{
				showGasInstructions();
			}
			
			// With a ghost, the player name and best time fill the left half of the screen and the
			// ghost name and time fill the right half, with "Vs" centred. The label font is
			// swapped for the duration and then restored.
			if (ghostValid)
			{
				Font origFont = customCenteredLabel.font;
				customCenteredLabel.font = textStyle.font;
				
				string leftName = "Player";
				// The player falls back to "Player" when no alias is set.
				if (GCplayerAlias != string.Empty)
				{
					leftName = GCplayerAlias;				
				}
				string bestTimestr = "00:00:00";
				string ghostTimestr = ghostFormat;
				
				
				// Only a best time between 10 and 999999 seconds is shown, so an unset or
				// implausible value stays as zeros.
				if (bestRaceTime < 999999 && bestRaceTime>10)
				{
					bestTimestr = getTimeText(bestRaceTime, false);
				}
				
				
				if (!ghostValid)
				{
					ghostTimestr = bestTimestr;
					ghostName = leftName;
				}
				
				GUI.color = Color.black;
				GUI.Label(new Rect(shadowOffset, 2 + sh / 2 - 60 , sw / 2, 60), leftName, customCenteredLabel);;
				GUI.Label(new Rect(shadowOffset, 2 + sh / 2 - 30 , sw, 60), "Vs", customCenteredLabel);;
				GUI.Label(new Rect(2 + sw / 2, 2 + sh / 2 - 60 , sw / 2, 60), ghostName, customCenteredLabel);
				
				GUI.color = Color.white;
				GUI.Label(new Rect(0, sh / 2 - 60 , sw / 2, 60), leftName, customCenteredLabel);;
				GUI.Label(new Rect(0, sh / 2 - 30 , sw, 60), "Vs", customCenteredLabel);;
				GUI.Label(new Rect(sw / 2, sh / 2 - 60 , sw / 2, 60), ghostName, customCenteredLabel);

				GUI.color = Color.black;
				GUI.Label(new Rect(shadowOffset, sh / 2 , shadowOffset + sw / 2, 50), bestTimestr, customCenteredLabel);
				GUI.Label(new Rect(shadowOffset + sw / 2, 2 + sh / 2 , sw / 2, 50), ghostTimestr, customCenteredLabel);
				
				GUI.color = Color.white;
				GUI.Label(new Rect(0, sh / 2 , sw / 2, 50), bestTimestr, customCenteredLabel);
				GUI.Label(new Rect(sw / 2, sh / 2 , sw / 2, 50), ghostTimestr, customCenteredLabel);
				
				customCenteredLabel.font = origFont;
			}
			
			if (raceTimer <= 0)
			{
				raceTimer = 0;
				ChangeGameState(2);
			}
			
		}
		else if (gameState == 2)
		{
			// During the race the timer shows minutes and seconds only. Other states show
			// centiseconds as well.
			timeString = getTimeTextShort(raceTimer, false);
		}
		else if (freeDrive)
		{
			timeString = getTimeText(raceTimerFinish, false);
		}
		else
		{
			timeString = getTimeText(raceTimer, false);
		}
		
		if (gameState != 4 || freeDrive)
		{
			int timerPos = 50;
			GUI.color = Color.black; 
			GUI.Label(new Rect(timerPos + 2, 5, 150, 26), timeString, customGearBox);;
			GUI.color = Color.white; 
			GUI.Label(new Rect(timerPos, 3, 150, 26), timeString, customGearBox);
			
			GUI.color = Color.white; 
			// Against a ghost, the split difference shows for showSplitTime seconds. It is red
			// when positive (behind), green when negative (ahead) and yellow when level.
			if (ghostValid)
			{
				if (showSplitTime>0)
				{
					showSplitTime -= Time.deltaTime;
					timeString = getTimeText(splitTime, true);
					
					Color fontCol;
					if (splitTime>0) fontCol = Color.red;
					else if (splitTime<0) fontCol = Color.green;
					else fontCol = Color.yellow;
					
					GUI.color = Color.black; 
					GUI.Label(new Rect(2 + sw / 4, 2 + sh / 7, sw / 2, 26), timeString, customCenteredLabel);
					GUI.color = fontCol; 
					GUI.Label(new Rect(sw / 4, sh / 7, sw / 2, 26), timeString, customCenteredLabel);
					
					GUI.color = Color.white; 
				}
			}
		}
		
		
		if (gameState == 3)
		{
			
			float blackBoxLength = 280;
			int xCenter = sw / 2;
			int yCenter = sh / 6;
			
			blackBoxLength = menuFinishLogo.width * butScale;
			float bbh = menuFinishLogo.height * butScale;
			quickBut(menuFinishLogo, xCenter - blackBoxLength * 0.5f, yCenter - bbh * 0.5f, 1.0f,1.0f, false, false);
			
			
			// The difference from the best is hidden when no usable best exists, meaning one at or
			// below zero or above 9000 seconds.
			if (bestRaceTime <=0 || bestRaceTime > 9000)
			{
				dontShowDiff = true;
			}
			
			// The difference is worked out on the first finished frame and then kept. For example,
			// a race of 95.5 s against a best of 100 s gives -4.5, which later counts as a new
			// best.
			if (lastTimeDiff==0)
			{
				lastTimeDiff = (raceTimer - bestRaceTime);
				if (!freeDrive)
				{
				showNetworkTimer = 30;
				}
			}
			
			
			// This converts the race time to whole centiseconds for posting. For example, 95.567 s
			// becomes 9556 (truncated, not rounded).
			float raceTimerHundredths = raceTimer;
			raceTimerHundredths *= 100;
			int raceCentisecs =(int) raceTimerHundredths;
			
			
			// In free drive, and in online races whose best-race marker is "null", "none" or
			// "fake", the difference from the best is suppressed and lastTimeDiff is zeroed.
			if (!freeDrive)//online race mode
			{
				if(mod_bestrace == "null" || mod_bestrace == "none" ||  mod_bestrace == "fake")
				{
				timeString = "00:00:00";
				dontShowDiff = true;
				}
			}
			else
			{
				timeString = "00:00:00";
				lastTimeDiff = 0;
				dontShowDiff = true;
			}
			
			if (lastTimeDiff != 0.0f && !dontShowDiff )
			{
				timeString = getTimeText(lastTimeDiff, true);

				GUI.color = Color.black; 
				GUI.Label(new Rect(2 + xCenter - blackBoxLength / 2, 2 + yCenter + 50, blackBoxLength, 50), 
			          timeString, customGearBox);
				if (lastTimeDiff<0)
					GUI.color = new Color(0.5f, 0.8f, 0.5f, 1.0f);
				else
					GUI.color = new Color(0.8f, 0.25f, 0.25f, 1.0f);
				GUI.Label(new Rect(xCenter - blackBoxLength / 2, yCenter + 50, blackBoxLength, 50), 
			          	timeString, customGearBox);
				}
			
			GUI.color = new Color(1, 1, 1, 1);
			timeString = getTimeText(raceTimer, false);
			
			
			
			// finishTimer is decremented only while positive, so the block inside runs on the
			// single frame it drops below zero.
			if (finishTimer  >0)
			{
				finishTimer -= Time.deltaTime;
				
				
				if (finishTimer < 0)// at finish
				{
					StartSpinCamGameOver(0);
					
					Debug.Log("finishTimer<0-----------------------------------------");
					Debug.Log("lastTimeDiff=" + lastTimeDiff);
					Debug.Log("cachedRace=" + cachedRace);
					Debug.Log("practiceMode=" + practiceMode);
					
					
					// Downhill and practice runs post their score once, guarded by sentScore.
					// raceTimer is then zeroed after the achievement checks.
					if (downhill || practiceMode)
					{
						if (!sentScore)
						{
							sentScore = true;
							Debug.Log("Send Practice Score to Leaderboard");
							Debug.Log("    time seconds = " + raceTimer);
							
							GCpostScore(raceCentisecs);
							
							if (downhill)
							{
								if (awardAchievement("4308", false))
								{
									awardedText = getAchievementName("4308");
								}
								if (!playerCar.rolledOver && !playerCar.crashedOut)
								{
								if (awardAchievement("4309", false))
								{
									awardedText = getAchievementName("4309");
								}
								}
								// This threshold is 6 * 60 = 360 seconds.
								if (raceTimer <= 6 * 60)
								{
									if (awardAchievement("4310", false))
									{
										awardedText = getAchievementName("4310");
									}
								}
								
								// awardedText holds only the last achievement granted, because
								// each award overwrites it. Only that one name is posted.
								if (awardedText != string.Empty && opt_social == 1)
								{
									string fbMessage = "I was awarded '" + awardedText + "' achievement in Devil's Peak Rally";
									if (PLUGINS.m != null)
									PLUGINS.m.fbPost(fbMessage);
								}
							}
							
							raceTimer = 0;
						}
					}
					
					
					
					// cachedRace makes the normal race result post and save only once. It is
					// skipped for free drive and practice.
					if (!cachedRace && !freeDrive && !practiceMode)
					{
						cachedRace = true;
						if (lastTimeDiff <0)
						{
							newBestRace = true;
						}
						
						Debug.Log("Send Score to Leaderboard");
                        Debug.Log("    time seconds = " + raceTimer);
                        Debug.Log("    to database = " + raceCentisecs);
						
						GCpostScore(raceCentisecs);
						
						//achievements
						if (raceTimer > 25 && !sentScore)
						{
							sentScore = true;
							string awardedListStr = string.Empty;
							
							if (awardAchievement("4301", false))
							{
								awardedText = getAchievementName("4301");
							}
							
							if (!usedBrakes)
							{
							if (awardAchievement("4302", false))
							{
								awardedText = getAchievementName("4302");
							}
							}
							if (lastTimeDiff < 0)
							{
								if (playerCar.playbackEnabled)
								{
								if (awardAchievement("4303", false))
								{
									awardedText = getAchievementName("4303");
								}
								}
							}
							// The limit is 45 * 45 = 2025 in jumpDist's units.
							if (playerCar.jumpDist > 45 * 45 /*2025*/)
							{
								if (awardAchievement("4304", false))
								{
									awardedText = getAchievementName("4304");
								}
							}
							if (playerCar.rolledOver)
							{
								if (awardAchievement("4305", false))
								{
									awardedText = getAchievementName("4305");
								}
							}
							// These limits are 420 s here and 6.75 * 60 = 405 s for the next
							// check.
							if (raceTimer <= 7 * 60)
							{
								if (awardAchievement("4306", false))
								{
									awardedText = getAchievementName("4306");
								}
							}
							if (raceTimer <= 6.75f * 60)
							{
								if (awardAchievement("4307", false))
								{
									awardedText = getAchievementName("4307");
								}
							}
							
						}
						
						
						
						// For a new personal best, the code stops the recorder, caches the
						// recorded run under the centisecond score, saves it to prefs, and uploads
						// the ghost only below leadboardCutOffTime. It then refreshes either the
						// player's rank or the whole leaderboard.
						if (lastTimeDiff <0 && !freeDrive && !downhill && !practiceMode )
						{
							
							if (opt_social == 1)
							{
							string fbMessage = "My new personal best time on Devil's Peak Rally is " + timeString
								+ ". Can you beat it?";
							
							if (PLUGINS.m != null)
								PLUGINS.m.fbPost(fbMessage);
							}
							
							Debug.Log("NEW BEST!!!!!!!!!! score:" + 
							          raceCentisecs + "  timeDiff:" + 
							          lastTimeDiff + "    NEW BEST!!!!!!!!!!!");
							
							playerCar.SetRecorder(false);
							playerCar.cacheRecordedRace(raceCentisecs);
							
							SaveBestNewRaceToPrefs(raceCentisecs, PlayerCar_Script.recordString);
							
							if (raceTimer < leadboardCutOffTime)
							{
								SaveMyGhostRaceToServer();
							}
							else
							{
								Debug.Log("racetime not worthy of storing to Database");
							}
							
							if (gotPlayer)
							{
								getPlayerRank();
							}
							else
							{
								refreshLeaderboards();
							}
						}
						else if (awardedText != string.Empty && opt_social == 1)//show only awards if not got PB
						{
							string fbMessage = "I was awarded '" + awardedText + "' achievement in Devil's Peak Rally";
							
							if (PLUGINS.m != null)
							PLUGINS.m.fbPost(fbMessage);
						}
						
						
						
						
					}
				}
			}
			
			//show new best
			if (lastTimeDiff<0)
			{
				// The new-best banner sits 105 px below yCenter, with a semi-transparent shadow
				// offset by shadowOffset.
				blackBoxLength = 470;
				GUI.color = new Color(0f, 0f, 0f, 0.7f);
				GUI.Label(new Rect(xCenter - blackBoxLength / 2 + shadowOffset, yCenter + 30 + 75 + shadowOffset, blackBoxLength, 50), "New Personal Best !", customCenteredLabel);
				GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				GUI.Label(new Rect(xCenter - blackBoxLength / 2, yCenter + 30 + 75, blackBoxLength, 50), "New Personal Best !", customCenteredLabel);
				
			}
			
			
			//display award
			if (awardedText != string.Empty)
			{
				// The award label moves a further 145 px down, so it sits below the new-best
				// banner.
				yCenter += 145;
				blackBoxLength = 560;
				
				string labeltext = 
					"Earned '" +  
					awardedText +
					"'";
				
				GUI.color = new Color(0f, 0f, 0f, 0.7f);
				GUI.Label(new Rect(xCenter - blackBoxLength / 2 + shadowOffset, yCenter + shadowOffset, blackBoxLength, 50), labeltext, customCenteredLabel);
				
				GUI.color = new Color(0.25f, 0.75f, 0.25f, 1.0f);
				GUI.Label(new Rect(xCenter - blackBoxLength / 2, yCenter, blackBoxLength, 50), labeltext, customCenteredLabel);
			}
			
		}
			
			
		else if (gameState == 4)//gameover
		{
			int xCenter = sw/2;
			int yCenter = sh/5;
			float fc = 4;
			
			
	
			float bbl = menuGameOver.width * butScale;
			float bbh = menuGameOver.height * butScale;
			quickBut(menuGameOver, xCenter - bbl * 0.5f, sh/3 - bbh * 0.5f, 1.0f,1.0f, false, false);
			
		}
		else//playing
		{
			// The speed is truncated to an integer and drawn with a shadow. The shared textStyle
			// colour is restored afterwards because other labels also use it.
			Color orignalCol = textStyle.normal.textColor;
			int xPos = sw * 4 / 16;
			int yPos = 0;
			int speed = (int) playerCar.carSpeed;
			string speedText = speed.ToString();
			
			textStyle.normal.textColor = Color.black;
			GUI.Box(new Rect(xPos + 2, yPos + 2, 100 , 60), speedText, textStyle);
			textStyle.normal.textColor = Color.white;
			GUI.Box(new Rect(xPos, yPos, 100 , 60), speedText, textStyle);
					
			textStyle.normal.textColor = orignalCol;
		}
	}
	
	
	
	
	
	
	private void renderInstructions()
	{
		int scrHeight = Screen.height;
		int xoff = 25;
		// The 440 px tall window is centred vertically, since yoff is half the screen height minus
		// half the window height.
		int yoff = scrHeight/2 - 220;
		windowRect = new Rect(xoff, yoff, 550, 440);
		
		string scrollWheelHelp = string.Empty;
		
		// Window id 0 hands its contents to instruxWindowFunc, which draws the Exit button. The
		// returned rect is stored back in windowRect.
		windowRect = GUI.Window(0, windowRect, instruxWindowFunc, 
								"\n" +
								"Instructions " + "\n" +
								"Race to the finish as fast as possible to achieve a better time than your friends. Challenge friends button on their profile info. " + "\n" +
								"\n" +
								"Keyboard Controls" + "\n" +
								"Use the arrow keys (or W,A,S,D). The Space bar (or left mouse button) is for the Hand-Brake ( E-Brake ) " + "\n" +
								"'C' ( or mouse-wheel ) changes the camera view." + "\n" +
								"\n" +
								"Joy-Pad Controls" + "\n" +
								"Connect an XBox-360 Joy-pad before starting the game/browser, steer with the left stick, use the triggers for gas and brake and 'A' for E-Brake." + "\n" +
								"\n" +
								" Tips" + "\n" +
								"Sliding into a turn helps to slow you down for the turn without braking. Lifting off the gas or using the hand-brake during a turn will make the car turn quicker. The grassy areas are most slippery. Keep a look-out for places where you can cut corners to save time. Upgrade your car for better handling and faster times !" + 
								"");
			
	}
	
	/// <summary>
	/// A temporary object holds an AudioSource that is parented to and placed at the game camera,
	/// so the sound follows the view. It is destroyed 0.1 s after the clip's length.
	/// </summary>
	public void PlayMenuSound(AudioClip sound, float pit, float vol)
	{
		
		GameObject tempAudio = new GameObject("Temporary GameObject (MenuSound)");
		
		AudioSource source  = tempAudio.AddComponent<AudioSource>();
		source.clip = sound;
		source.volume = vol; 
		source.pitch = pit;
		
		tempAudio.transform.parent = gameCam.transform;
		
		tempAudio.transform.position = gameCam.transform.position;
		source.Play();
		Destroy(tempAudio, sound.length + 0.1f);
	
	}
	
	/// <summary>
	/// Unlike PlayMenuSound, the looping source is never scheduled for destruction, so the caller
	/// owns the returned source and must stop or remove it.
	/// </summary>
	public AudioSource PlayMenuSoundLoop(AudioClip sound, float pit, float vol)
	{
		
		GameObject tempAudio = new GameObject("Temporary GameObject (MenuSound)");
		
		AudioSource source  = tempAudio.AddComponent<AudioSource>();
		source.clip = sound;
		source.volume = vol; 
		source.pitch = pit; 
		source.loop = true;
		
		tempAudio.transform.parent = gameCam.transform;
		
		tempAudio.transform.position = gameCam.transform.position;
		source.Play();
		
		return source;
	
	}
	
	ArrayList pausedSounds = new ArrayList();	// the sources the pause held, for the resume
	
	/// <summary>
	/// Pausing sets timeScale to 0, disables every Animation, and pauses every enabled, playing
	/// AudioSource while recording it. Resuming sets timeScale to 1 and then reverses this.
	/// </summary>
	public IEnumerator PauseGame(bool pause)
	{
		Debug.Log("Pause State = " + pause);
		if (pause)
		{
			Time.timeScale = 0;
		}
		else
		{
			Time.timeScale = 1;
		}
		
		paused = pause;
		
		
		// The pause branch never yields, so all of it runs during the StartCoroutine call itself.
		if (pause)
		{
			Object[] anims = FindObjectsOfType(typeof(Animation));
			foreach (Animation anim in anims)
			{
				anim.enabled = false;
			}
			
			Object[] sounds = FindObjectsOfType(typeof(AudioSource));
			foreach (AudioSource snd in sounds)
			{
				if (snd.enabled && snd.isPlaying)
				{
					snd.Pause();
					pausedSounds.Add(snd);
				}
			}
		}
		else
		{
			// Resume waits one frame before re-enabling animations and sounds.
			yield return 0;
			
			Object[] anims = FindObjectsOfType(typeof(Animation));
			foreach (Animation anim in anims)
			{
				anim.enabled = true;
			}
			
		
			Object[] sounds = FindObjectsOfType(typeof(AudioSource));
			foreach (AudioSource snd in sounds)
			{
				if (snd.enabled && pausedSounds.Contains(snd))
				{
					// Play() resumes a paused clip from where Pause() left it; only the sources
					// the pause held are played again.
					snd.Play();
				}
			}
			// The list is emptied after each resume so that sources from one pause are not
			// replayed by a later one.
			pausedSounds.Clear();
		}
	}
	
	
	/// <summary>
	/// plusMinus adds a sign only for non-zero values, and the absolute value is then split into
	/// minutes, seconds and centiseconds, each passed through PadZero. For example, -65.437 gives
	/// "-" followed by 1, 5 and 43. Minutes do not wrap, so 3700 s gives 61 minutes.
	/// </summary>
	public string getTimeText(float timer, bool plusMinus)
	{
		string ret = string.Empty;
		if (plusMinus)
		{
			if (timer >0)
			{
				ret = "+";
			}
			else if (timer <0)
			{
				ret = "-";
			}
			
		}
		
		timer = Mathf.Abs(timer);
		
		int secs = (int) timer;
		int mins = secs/60;
		secs = secs % 60;
		float centiFLT = timer*100;
		int centis = ((int) centiFLT) %100;
			
		ret+= (PadZero(mins) + ":" + PadZero(secs) + ":" +PadZero(centis));
		return ret;	
		
	}
	
	/// <summary>
	/// This uses the same sign and split as getTimeText but outputs only minutes and seconds,
	/// dropping the centiseconds.
	/// </summary>
	public string getTimeTextShort(float timer, bool plusMinus)
	{
		string ret = string.Empty;
		if (plusMinus)
		{
			if (timer >0)
			{
				ret = "+";
			}
			else if (timer <0)
			{
				ret = "-";
			}
			
		}
		
		timer = Mathf.Abs(timer);
		
		int secs = (int) timer;
		int mins = secs/60;
		secs = secs % 60;
		float centiFLT = timer*100;
		int centis = ((int) centiFLT) %100;
			
		ret+= (PadZero(mins) + ":" + PadZero(secs) );
		return ret;	
		
	}
	
	
	public void instruxWindowFunc(int windowID)
	{
		// The Exit button is one eighth of the window width wide and half that tall, in the
		// bottom-right corner. For the 550 by 440 window this gives 68 by 34 at x 482, y 406.
		int sizeOff = (int) (windowRect.width / 8);
		
		Rect commonRect = new Rect(windowRect.width  - sizeOff, 
		                           windowRect.height - sizeOff / 2, 
		                           sizeOff, sizeOff / 2);
		
		// Exit plays the back sound and returns to game state 0.
		if (GUI.Button(commonRect, "Exit"))
				{
					PlayMenuSound(sound_menuBack, 1, opt_sound_vol * menuClickVolMult);
					ChangeGameState(0);
					return;
				}
	
	}
	
	
}
