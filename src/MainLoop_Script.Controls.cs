/*
 * Reads the in-race controls, starts ghost-race playback, routes each GUI pass to the screen for
 * the current game state, and draws a panel for testing score and race posts to the SQL service.
 * OnGUI is the entry point: in states 1 and 2 it calls renderTouchGui, which fills input_steer,
 * input_gas and input_eBrake and their smoothed lag copies, and hands a pressed eBrake to
 * DoEbrakeReverse. GhostRaceStartRace loads a comma-separated recording into the player car and
 * moves the game into state 1. The SQL test buttons share sqlStatus, which the two callbacks set
 * back to 0.
 */
using UnityEngine;
using System;

public partial class MainLoop_Script : MonoBehaviour {

    /// <summary>
    /// Acts only in state 0 or 11. Any other state only logs, although setupRaceSplits has already
    /// run. A non-empty storedRace replaces the car's playback data. An empty one leaves whatever
    /// playBackNum and playbackString already held.
    /// </summary>
    public void GhostRaceStartRace( string storedRace) {
        setupRaceSplits();
	
		Debug.Log("GhostRaceStartRace()");
		if (gameState == 0 || gameState == 11)
		{
			Debug.Log("preparing ghostrace ");
			if( storedRace.Length > 0) {
				logMessage("using passed in race string");
				// ","[0] is the char ',', so this splits on commas.
				string[] storedArray = storedRace.Split(","[0]);
				
				double fieldCount = storedArray.Length;
				// Each recorded frame takes 8 fields, and a partial frame is dropped: 80 fields
				// give 10 frames, and 83 also give 10.
				int recordedArraySize = ( int ) System.Math.Floor( fieldCount / 8);
				Debug.Log(ghostName+"'s stored RACE has "+recordedArraySize+" STORED frames");
				Debug.Log("race := "+storedRace);

                playerCar.playBackNum = recordedArraySize;
                // playbackString is set through the type name, so it is shared by every
                // PlayerCar_Script and not only by playerCar.
                PlayerCar_Script.playbackString = storedRace;
               
                      	
			}
			
			playerCar.PreparePlayback();

			// Playback mode is switched on and the recorder rewound before ResetCar, so the car is
			// reset with the recording ready.
			playerCar.SetRecorderPlay(true,true);
			playerCar.ResetRecorder();

			logMessage("calling playerCar.ResetCar(true)"  );
			playerCar.ResetCar(true);
			
			PlayMenuSound(sound_menuAccept, 1, opt_sound_vol*menuClickVolMult);
			handleMenuMusic(false);
            handleRaceMusic(true);
			lastTimeDiff = 0f;
			// The timer starts just under 3, and state 1 is the countdown in OnGUI's switch.
			raceTimer = 2.999f;
			PlayMenuSound(sound_countDown, 1, opt_sound_vol*menuCountDownVolMult);
			ChangeGameState(1);
		} else {
            logMessage("failed to start ghost race" ) ;
        }
	}

    /// <summary>
    /// Runs inside OnGUI, which Unity may call more than once per frame, so every deltaTime
    /// smoothing step below can advance several times in one frame.
    /// </summary>
    void renderTouchGui() {
        // lag input
        if (Mathf.Sign(input_steer_lag_fast)!=Mathf.Sign(input_steer)) {
            input_steer_lag_fast += (input_steer - input_steer_lag_fast)* Mathf.Clamp01(Time.deltaTime * 2.5f);
        }else{
             input_steer_lag_fast += (input_steer - input_steer_lag_fast)* Mathf.Clamp01(Time.deltaTime * 1.25f);
        }


        
        // The joypad path does its own smoothing and returns early. It skips the touch buttons,
        // the final clamp and the manual-gas touch check.
        if (opt_joypad>0) {
            myJoypad.m.updateJoypadInput();
            // The release rate is always 2 higher than the turn-in rate, so for any mod_rack the
            // steering recentres faster than it turns in.
            float mod_right_hand_easeup = 0.5f+mod_rack;
            float mod_right_hand_easedn = 2.5f+mod_rack;

            // The target is 70% of the input when mod_rack is 0, and 100% when it is 1.
            float s = input_steer * (0.7f+0.3f* mod_rack);
            if (input_steer!=0f) {
                //-- EASE IN
                input_steer_lag += (s-input_steer_lag)*Mathf.Clamp01(Time.deltaTime*mod_right_hand_easeup);
            }else{
                input_steer_lag += (input_steer-input_steer_lag)* Mathf.Clamp01(Time.deltaTime*mod_right_hand_easedn );
            }
            if (input_eBrake)
                DoEbrakeReverse();

            // Without gas input the throttle sits at 0.2 instead of 0.
            if (input_gas==0f)
                input_gas = 0.2f;
            input_gas_lag += (input_gas-input_gas_lag)*Time.deltaTime*4f;

            if (input_eBrake)
                usedBrakes = true;
            
                        // -- update steering wheel GUI
            if (SmoothFollowCam.cameraSel == 0) {     
                	
                // Full lock (input 1) turns the steering wheel model 70 × 1.5 = 105 degrees about
                // its local y axis.
                float rotDeg = playerCar.getSteerInput()*70f;
                Vector3 rotEuler = Vector3.zero;
                rotEuler.y = rotDeg*1.5f;
                playerCar.steeringWheelObject.localRotation = Quaternion.Euler(rotEuler);
            }        

            return;   
        }
        
        // Set only by the iCade A/D buttons, so that they give gas even when the screen is not
        // touched.
        bool joyPressed = false;
        // An iCade forces button steering and manual gas on every call, which overrides the saved
        // options.
        if (myJoypad.iCade) {
            opt_digital=0;
            opt_autogas = 0;
        }
        
        bool autoGas = true;
        if (opt_autogas == 0) {
            autoGas = false;
        } else {
            autoGas = true;
        }
        int backGas = 0;

        sw = Screen.width;
        sh = Screen.height;

        
        float butSize = 1.0f;
        // Screens wider than 1900 px get 1.5× buttons. With butScale 1 and sw 2000, bW is 192 and
        // bDist is 240.
        if (sw>1900) {
            butSize *= 1.5f;
        }
        float bW = 128f*butScale*butSize;
        float bDist = bW*1.25f;
        
		float xLoc = sw-bW/2f;
		float yLocTop = sh - bW/2f;
        
		// Steering buttons sit at the left edge for opt_steer 0 and on the right otherwise. Gas
		// and brake are later placed on the opposite side.
		if ( opt_steer == 0) {
            xLoc = 0f;   
        }else{
            xLoc = sw-(bW+bDist);
        }

        if (SmoothFollowCam.cameraSel == 0) {     
            float rotDeg = playerCar.getSteerInput()*70f;
            Vector3 rotEuler = Vector3.zero;
            rotEuler.y = rotDeg*1.5f;
            playerCar.steeringWheelObject.localRotation = Quaternion.Euler(rotEuler);
        }        

        float oVal = 0.9f;
        // opt_digital 0 is button steering, and every source sets full ±1. Later checks win, so
        // holding A and Right arrow gives +1, and the on-screen buttons override all keys.
        if (opt_digital == 0) {
            input_steer = 0f;
            if (Input.GetKey(KeyCode.A)) {
                input_steer = -1f;
            }
            if (Input.GetKey(KeyCode.D)) {
                input_steer = 1f;
            }

            if (iCadeBinding.state.JoystickLeft ) {
                input_steer= -1f ;
            }
             if(iCadeBinding.state.JoystickRight ) {
                input_steer= 1f ;
            }
            
            if (iCadeBinding.state.ButtonE ) {
                input_steer= -1f ;
            }
             if(iCadeBinding.state.ButtonF ) {
                input_steer= 1f ;
            }

            if( Input.GetKey(KeyCode.LeftArrow) ) {
                input_steer = -1f;
            }
            if( Input.GetKey(KeyCode.RightArrow) ) {
                input_steer = 1f;
            }
         
            GUI.color = new Color(1f,1f,1f,oVal);
            if(! myJoypad.iCade ) {
                // A nonzero quickBut2 result counts as pressed. The right button sits bDist + 5 px
                // to the right of the left one.
                int left = quickBut2(icon_left_off, icon_left,xLoc ,yLocTop ,butSize, butSize, false, true );
                if (left!=0) {
                    input_steer = -1f;
                }
			
                int right = quickBut2( icon_right_off, icon_right, xLoc+bDist+5, yLocTop, butSize, butSize, false, true);
                if (right!=0) {
                    input_steer = 1f;
                }
            }
            
            GUI.color = Color.white;
        } else {// wheel input    
                  
			// Wheel mode uses a fixed 1.25 size and sets butSize to 1 at the end. This replaces
			// the width-based scaling for the brake button drawn later.
			butSize = 1.25f;
            float texW = icon_wheel.width*butScale*butSize;
            if (opt_steer == 0) {
                // The wheel centre is placed half its texture width plus 10 scaled px in from the
                // chosen edge.
                xLoc = texW*0.5f + 10*butScale;
            } else {
                xLoc = sw - (texW*0.5f + 10*butScale);
            }
            yLocTop = sh-15f*butScale;
            float tbW=icon_wheel.width*butSize*butScale;
            float tbH=icon_wheel.height*butSize*butScale;
            
            // The texture wheel is drawn only for camera modes above 0. In mode 0 the car's own
            // wheel model was rotated above, and xLoc and yLocTop stay unshifted for the touch
            // box.
            if (SmoothFollowCam.cameraSel>0) {
            	yLocTop -= tbH/2f;
                GUI.DrawTexture(new Rect(xLoc-7,yLocTop-15,14,14), icon_dn_on);

                xLoc -= texW/2f;
                // GUI.matrix is saved and restored so that the rotation applies to the wheel
                // texture alone.
                Matrix4x4 matrixBackup = GUI.matrix;
                 
                float rotDeg = playerCar.getSteerInput()*70f;

				GUIUtility.RotateAroundPivot(rotDeg,new Vector2(xLoc+tbW/2f,yLocTop+tbH/2f)); 

                GUI.DrawTexture(new Rect(xLoc,yLocTop,tbW,tbH), icon_wheel);
                GUI.matrix = matrixBackup;
            }
            // Tilt steering: acceleration x of 0.3 gives -0.495, limited to ±0.8, and the sign
            // flips in LandscapeLeft.
            if (allowUseGyro) {
                input_steer = Input.acceleration.x*-1.65f;
       
                
                input_steer = Mathf.Clamp(input_steer,-0.8f,0.8f);
                if (Screen.orientation == ScreenOrientation.LandscapeLeft) {
                    input_steer = - input_steer;
                }
            } else { // not using gyro
                input_steer = 0f;
                
                // A negative x means no touch in the box. Otherwise x runs 0..1 across the box and
                // is mapped to -1..1.
                Vector2 mvT = tch.getTouchBox(xLoc, yLocTop,tbW,tbH,20f);
                if (mvT.x>=0f) {
                    input_steer = (mvT.x - 0.5f)*2f;
                }
                
                // input_steer = [-1 .. 1 ]
                input_steer = Mathf.Sign(input_steer) * input_steer * input_steer;
                // Squaring keeps the sign but softens the centre. 0.75 across the box gives 0.5,
                // then 0.25, then 0.625, and inputs with magnitude above about 0.632 saturate at
                // the clamp below.
                input_steer *= 2.5f;
            }



            
            // In wheel mode keys and iCade give ±0.7 and override tilt or touch. Left arrow is
            // checked last, so it wins when both arrows are held.
            if (Input.GetKey(KeyCode.A)) {
                input_steer = -0.7f;
            }
            if (Input.GetKey(KeyCode.D)) {
                input_steer = 0.7f;
            }
            
            
            if (iCadeBinding.state.JoystickLeft ) {
                input_steer= -0.7f ;
            }
             if(iCadeBinding.state.JoystickRight ) {
                input_steer= 0.7f ;
            }
            
            if (iCadeBinding.state.ButtonE ) {
                input_steer= -0.7f ;
            }
             if(iCadeBinding.state.ButtonF ) {
                input_steer= 0.7f ;
            }
            if( Input.GetKey(KeyCode.RightArrow) ) {
                input_steer = 0.7f;
            }
            if( Input.GetKey(KeyCode.LeftArrow) ) {
                input_steer = -0.7f;
            }
            butSize = 1f;
                
        }
        
        input_steer = Mathf.Clamp(input_steer,-1f,1f);
     
		// The wheel branch moved yLocTop, so it is reset for the brake button.
		yLocTop = sh - bW/2f;
		float lagV = 1.5f;
		float lagRat = 3.5f;
		
        // Wheel mode chases a mod_rack-scaled target at a fast rate of 7. Button mode eases in at
        // 0.5 + mod_rack and eases back at 2.5 + mod_rack, as the joypad path does.
        if (opt_digital!=0) {
            float s = input_steer * (0.5f+mod_rack) ;
            s = Mathf.Clamp(s,-1f,1f);
            input_steer_lag += (s-input_steer_lag)*Mathf.Clamp01(Time.deltaTime*7f);
        } else if (input_steer!=0f) {
			lagV = 0.5f+mod_rack;
			lagRat = 2.5f+mod_rack;
            float s = input_steer * (0.7f+0.3f* mod_rack);
            //-- EASE IN
            input_steer_lag += (s-input_steer_lag)*Mathf.Clamp01(Time.deltaTime*lagV);
        }else{
            input_steer_lag += (input_steer-input_steer_lag)* Mathf.Clamp01(Time.deltaTime*lagRat);
        }
  
        input_gas_lag += (input_gas-input_gas_lag)*Time.deltaTime*4f;

        // eBrake is rebuilt on every call from Space, iCade B/C and the on-screen button, so it
        // never carries over from the previous call.
        input_eBrake = false;
        if (Input.GetKey(KeyCode.Space)) {
            input_eBrake = true;
        }
        
        
        if (iCadeBinding.state.ButtonB ) {
            input_eBrake = true  ;
        }
        if (iCadeBinding.state.ButtonC ) {
            input_eBrake = true  ;
        }
        
        
        if (opt_steer == 0) {
            xLoc = sw - bW/2;
        } else {
            xLoc = 0;
        }
        
        GUI.color = new Color(1f,1f,1f,oVal);
        // Auto gas means full throttle on every call. Manual gas starts at 0 and comes from the
        // iCade or a touch below.
        if (autoGas) {
			input_gas = 1f;
			backGas = 1;
        }else{
            input_gas = 0f;
			backGas = 0;
		}
        if (myJoypad.iCade ) {
            opt_digital=0;
            autoGas = false;
            input_gas = 0f;
            backGas = 0;
        }
		if (iCadeBinding.state.ButtonA  ||  iCadeBinding.state.ButtonD ) {
            input_gas = 1f;
            backGas = 1;
            joyPressed = true;
        }

        // The reverse zone needs the race under way (state above 1) and either a stopped engine or
        // a speed under 2.
        bool storeRevZone = false;
        int q  = 0;
        if (playerCar.EngineRPM<=0f || Mathf.Abs(playerCar.carSpeed)<2f) {
            if (gameState>1) {
                storeRevZone = true;
            } else {
                storeRevZone = false;
            }    
        }
        // storeRev changes only after the zone has differed from it for more than 0.25 s in a row.
        // Any call where they agree resets the timer, which stops the brake/reverse icon from
        // flickering.
        if (storeRevZone!=storeRev) {
            
            revTime+=Time.deltaTime;
            if(revTime>0.25f){            
                storeRev = storeRevZone;
                revTime = 0f;
            }
        }else{
            revTime = 0f;
        }
        float bOff = 0f;

        // With manual gas the brake button is moved over by one button spacing.
        if (!autoGas) {
			bOff = bDist;
		}        

        if (! myJoypad.iCade) {	
            if (storeRev) {
                q = quickBut2(icon_reverse_off,icon_reverse,xLoc-bOff,yLocTop ,butSize,butSize, true, true);
            }else{
                q = quickBut2(icon_eBrake_off,icon_eBrake,xLoc-bOff,yLocTop ,butSize,butSize, true, true);
            }
            if (q!=0) {
                input_eBrake = true;
            }
        }    
        
        if (input_eBrake) {
            DoEbrakeReverse();
        } else {
            if (autoGas) {
				// no touch gas			
            }else{
				// Any touch on the right half of the screen (from sw/2, full height) gives full
				// gas. Without one, the car creeps at 0.2 gas below speed 10.
				int go = tch.checkTouch(sw/2,0,sw/2,sh,0f);
				if (go!=0 || joyPressed) {
					input_gas = 1f;
					backGas = 1;
				} else {
					if(playerCar.carSpeed<10f) {
						input_gas = 0.2f;
					}
				}
            }
        }
        
        GUI.color = Color.white;
        if (input_eBrake)
            usedBrakes = true;
    }
    
    /// <summary>
    /// A negative RPM means the car is already reversing, so the handbrake becomes reverse gas.
    /// Otherwise it stays a handbrake only above speed 10: at speed 5 the car reverses, at speed 30
    /// it brakes.
    /// </summary>
    private void DoEbrakeReverse()
    {
        if (playerCar.EngineRPM<0f) {					
			input_eBrake = false;
			input_brake = 1f;
			input_gas = -1f;
		} else {
			if (Mathf.Abs(playerCar.carSpeed)>10f) {

			} else {
				input_eBrake = false;
				input_brake = 1f;
				input_gas = -1f;
			}
		}
    }

    /// <summary>
    /// Draws the title image full screen with "Loading..." 5% in from the left and 95% down.
    /// </summary>
    void renderLoadingScreen() {
        GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), menuTitleScreen );
        int x = Screen.width/20;
        int y = Screen.height*19/20;
        GUI.Label(new Rect(x,y,Screen.width,60), new GUIContent("Loading..."), textLargeStyle);
    }
    
    /// <summary>
    /// While loading, nothing else is drawn or processed.
    /// </summary>
    void OnGUI() {
        if (gameLoading) {
            renderLoadingScreen();
            return;
        }    
        // While paused, the touch tap delay counts down in seconds, and tch.delay drops by one per
        // OnGUI call.
        if (paused) {
            if (tch.touchTapDelay>0f) {
                tch.touchTapDelay-=Time.deltaTime;
            }
            if (tch.delay>0) {
                tch.delay--;
            }   
        }
        switch (gameState) {
        case 0: // main menu
            renderMainMenu();
            if (sqlTest) {
                renderSQLtest();
            }
            break;
        // Controls are read only in states 1 and 2. States 3 and 4 draw the HUD without reading
        // input.
        case 1: // countdown
        case 2: // play
            // render all aspects of the game
            renderTouchGui();
            renderPlayingHUD();
            break;
        case 3:
        case 4:
            renderPlayingHUD();   
            break;
        case 5: // instructions
            renderInstructions();
            break;
        case 6: // options menu
            RenderOptions();
            break;
        case 7: // store
            renderNewStore();
            break;
        case 9: // show achievements 
            RenderAchievements();
            break;
        case 11: // show leaderboards
            RenderLeaderboards();
            break;
        case 12: // credits
            RenderAbout();
            break;
        // States 8, 10 and any others draw nothing.
        default:
            break;
        }
    }


    /// <summary>
    /// The exit button is placed at windowRect's right edge. A press saves the options and returns
    /// to the main menu.
    /// </summary>
    void RenderWindowExit(float size) {
        float bBackW = 100f;
        int x = (int)(windowRect.width - bBackW*butScale);
        bool backPressed = drawExit(x, 0, size );
        if (backPressed) {
            PlayMenuSound(sound_menuBack, 1, opt_sound_vol*menuClickVolMult);
            
            SaveOptions();
            ChangeGameState(0);
            
            return;
        }
    }


    /// <summary>
    /// success is ignored. The message is shown, and sqlStatus 0 enables the test buttons again.
    /// </summary>
    public void SQLscorePosted(bool success, String msg) {
        statusText = msg;
        sqlStatus = 0;
    }

    public void SQLReadRace(bool success, String msg) {
        statusText = msg;
        sqlStatus = 0;
    }

    /// <summary>
    /// Each button acts only while sqlStatus is 0. It then sets 1 (send) or 2 (get), which blocks
    /// further presses until a callback resets it.
    /// </summary>
    void renderSQLtest() {
    GUI.skin = mySkin;


    int sw = Screen.width;
    int sh = Screen.height;
    float scale = 1f;
    GUIStyle skinBut = customFullSizeButton;
    // Below 800 px wide everything is halved. The column starts at sw − 1.5w, so at sw 1280 it
    // runs from 380 to 980.
    if (sw < 800) {
        scale = .5f;
        skinBut = customHalfSizeButton;
    }
    float h = 65f*scale;
    float w = 600f*scale;
    float x = sw - w*3/2;
    float gap = 80f*scale;
    float y = h;
    int g = 0;

    // The name falls back from the platform alias to playerIDstring, and then to "noName", which
    // is also written back into playerIDstring.
    string username = GCplayerAlias;
    if (username == string.Empty)
        username = playerIDstring;

    if (username == string.Empty)
        username = playerIDstring = "noName";


    // The best time is scaled by 0.01 before formatting: 6543 becomes 65.43.
    float realtime = 0.01f * mod_besttime;

    String currVar = getTimeText(realtime, false);
    String raceVar = mod_bestrace;
    // Race strings shorter than 20 chars are replaced with the fixed test text. This also keeps
    // the Substring(0, 20) below in range.
    if (raceVar.Length < 20) {
        raceVar = "test string race data 00 04 05 92 60 test string race data";
    }

    GUI.color = Color.white;

    g = tch.checkTouch(x, y, w, h, 3);

    GUI.Label( new Rect(x,y,w,h),"Send Race to SQL",skinBut);
    // Only bit 0 of the checkTouch result triggers the action.
    if ((g&1)==1) {
        if (sqlStatus == 0) {
            PlayMenuSound(sound_menuAccept, 1, opt_sound_vol*menuClickVolMult);
            sqlStatus = 1;

            int maxTest = Mathf.Min(raceVar.Length, 20);
            statusText = "SendLen="+raceVar.Length;
            Debug.Log("SEND RACE TO SQL DB ! user="+username+" time="+mod_besttime+" formatted="+currVar+" best(20)="+raceVar.Substring(0,maxTest));
            
            Debug.Log("SEND regular Test String len="+raceVar.Length);
            if (hsManager != null) {
                StartCoroutine(hsManager.PostScores(username,mod_besttime,currVar,raceVar));
            }
            else
            statusText = "null hsManager";
        }
    }
    y+= gap;

    g = tch.checkTouch(x, y, w, h,3);
    
    GUI.Label( new Rect(x,y,w,h),"Send Short",skinBut);
    if ((g&1)==1) {
        
        if (sqlStatus == 0) {
            PlayMenuSound(sound_menuAccept, 1, opt_sound_vol*menuClickVolMult);
            sqlStatus = 1;
            raceVar = "test string race data 00 04 05 92 60 test string race data";
            // The 58-char text doubles until it reaches at least 4000, which gives 7424 chars.
            for (;raceVar.Length<4000;) {
                raceVar += raceVar;
            }

            int maxTest = Mathf.Min(raceVar.Length, 20);
            Debug.Log("SEND Short RACE TO SQL DB ! user="+username+" time="+mod_besttime+" formatted="+currVar+" best(20)="+raceVar.Substring(0,maxTest));
            statusText = "SendLen="+raceVar.Length;
            
            Debug.Log("SEND Short Test Sting len="+raceVar.Length);
            if (hsManager != null)
                StartCoroutine(hsManager.PostScores(username,mod_besttime,currVar,raceVar));
            else
            statusText = "null hsManager";
        }
    }
    y+= gap;

    g = tch.checkTouch(x, y, w, h, 3);
    
    GUI.Label( new Rect(x,y,w,h),"Send Long",skinBut);
    if ((g&1)==1) {
        
        if (sqlStatus == 0) {
            PlayMenuSound(sound_menuAccept, 1, opt_sound_vol*menuClickVolMult);
            sqlStatus = 1;
            raceVar = "test string race data 00 04 05 92 60 test string race data";
            // Doubling from 58 chars until at least 90000 gives 118784 chars.
            for (;raceVar.Length<90000;) {
                raceVar += raceVar;
            }

            int maxTest = Mathf.Min(raceVar.Length, 20);
            Debug.Log("SEND LONG RACE TO SQL DB ! user="+username+" time="+mod_besttime+" formatted="+currVar+" best(20)="+raceVar.Substring(0,maxTest));
            statusText = "SendLen="+raceVar.Length;

            Debug.Log("SEND Long Test Sting len="+raceVar.Length);  
            if (hsManager != null)      
                StartCoroutine(hsManager.PostScores(username,mod_besttime,currVar,raceVar));
            else
            statusText = "null hsManager";
        }
    }
    y+= gap;

    g = tch.checkTouch(x, y, w, h, 3);
    
    GUI.Label( new Rect(x,y,w,h),"GetRace",skinBut);
    if ((g&1)==1) {
        if (sqlStatus == 0) {
            PlayMenuSound(sound_menuAccept, 1, opt_sound_vol*menuClickVolMult);
            // The fetch uses status 2 and sets ghostName to a placeholder before the request
            // starts.
            sqlStatus = 2;
            statusText = "Getting";
        
            Debug.Log( "GET RACE FROM SQL DB !" );
            ghostName = "ghostName";
            if (hsManager != null)
            StartCoroutine(hsManager.DB_getRace(username));
            else
            statusText = "null hsManager";
        }
    }
    y+= gap;

    // The grey status row is not touch-checked and only shows the latest statusText.
    GUI.color = Color.grey;
    GUI.Label( new Rect(x,y,w,h),"SQL: "+statusText,skinBut);
    GUI.color = Color.white;
}
}
