/*
 * Central game controller. Awake publishes the instance in the static m, finds helper objects and
 * components, and sets text style and button scale from the screen width. Start then runs startup
 * in a fixed order: online setup once per run, demo counting and expiry, store setup, saved
 * settings and options, menu music, the saved race, and finally the main menu state. Many fields
 * are static, so they keep their values across scene loads, while instance fields hold inspector
 * assets, car mod values and input. The other methods switch music between menu and race, react to
 * app pause and resume, spawn sprites, and wipe saved progress in PlayerPrefs for debugging.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class MainLoop_Script : MonoBehaviour {

	/// <summary>
	/// Set in Awake to the running instance so other scripts reach this controller through
	/// MainLoop_Script.m; a later instance's Awake overwrites it.
	/// </summary>
	public static MainLoop_Script m;

	/// <summary>
	/// When above zero, updateDemo counts launches and resumes in the PlayerPrefs key "demoRuns";
	/// at zero no counting happens.
	/// </summary>
	public int DEMO_RUNS = 0;
	/// <summary>
	/// Only when true does checkDemoExpire compare today's date with the year, month and day fields
	/// below.
	/// </summary>
	public bool demoExpireON = false;
	public int demoExpireYear = 2014;
	public int demoExpireMonth = 12;
	public int demoExpireDay =10;


	public bool debug_shop = false;
	public bool debug_buttons  = false;
	

	public Material ghostMaterial;			// when playing record, use this material.
	public Material ghostMaterialWheel;		// when playing record, use this material.
	
	bool          upHill         = true;
	public bool   unlockDownHill = false;
	[HideInInspector] public bool downhill;
	
	public bool test_facebook_post = false;
	
// set true will use has only gamecenter button
	public bool   useGamecenterButton = false;
	
	public bool   sqlTest = false;
	
	public bool   debugLeaderboard = false;
	public bool   test_lowSpec     = false;
	public bool   test_version     = false;
	public bool   WIPE_enabled       = false;
	public bool   short_race         = false;

	public bool   new_version_reset = false;
	
	public float  springMinF = 7100f;
	public float springMinR = 8200f;
	
	public float springAddF = 900f;
	public float springAddR = 1100f;
	
	
	int raceGhostIDrank = -1;
	string raceGhostLoad=string.Empty;
	[HideInInspector] public bool raceGhostWaitDB=false;
	float raceGhostWaitTimer;
	
	[HideInInspector] public bool lowSpec=false;
	[HideInInspector] public float  showNetworkTimer;
	[HideInInspector] public float  wrongWayTimer;
	
	public bool   show_fps          = false;
	public bool   useUnityDirtFX    = false;


//.notes....gamestate..variables...................................

	public static int gameState;
	public static bool practiceMode=false;
	
	public  string[] droid_practice_LB_ID;
	public  bool replay=false;
	
	public static int lastGameState;

	[HideInInspector] public Vector3            carMove;
	         /// <summary>
	         /// Computed in Awake from the screen width; the default of 1 only remains when Awake
	         /// returns early before that step.
	         /// </summary>
	         float           butScale       = 1.0f;


//....mod porfile with saved member variables..very short names for saving.....

	public   float           mod_bright     = 0.4f;
	public   float           mod_hue        =   0f;
	public   float           mod_susp       = 0.5f;
	public   float           mod_diff       = 0.35f;
	public   float           mod_ratio      = 0.5f;
	public   float           mod_spoiler    = 0.5f;
	public   float           mod_rack       = 0.5f;
	public   int             mod_tire       =   1;
	public   float           mod_brake      = 0.5f;
	public   int             mod_kit        =   0;
	public   int             bought_susp    =   0;
	public   int             bought_diff    =   0;
	public   int             bought_ratio   =   0;
	public   int             bought_spoiler =   0;
	public   int             bought_tire    =   0;
	public   int             bought_brake   =   0;
	public   int             bought_car     =   0;
	
	         bool            gotRecord      = false;
	
	[HideInInspector]   public bool             ghostValid     = false;
	
	public string  uuid = "uniqueID";				
	string ghostID      = "ghostName";
	string ghostName    = "Player";
	int    ghostScore   = 10000;
	string ghostFormat  = "00:00:00";
	string ghostBestRace= "none";
	
//.....store normal default options, dont change these..used to reset back...

	public int opt_steer            = 0;
	public int opt_autogas		 	= 1;
	public int opt_social			= 1;
	/// <summary>
	/// Static, so these keep their values across scene loads; checkForJoypad rewrites opt_joypad
	/// once a second.
	/// </summary>
	public static int opt_digital			= 0;
	public static int opt_joypad			= 0;
	
//..these are the ets settings........................................

	public static float opt_sound_vol  = 1.0f;
	public static float opt_music_vol  =	0.5f;
	public static QualityLevel opt_gfx_qual  = QualityLevel.Good;
	public static float opt_bright     =	0.5f;

//.....variables for input sources, like touch screen or wheel, etc....

	public static    float           input_steer    =   0f;
	public static    bool            input_pause    =   false;
	         static  bool            oldPauseVar    =   false;
	 
	public float   input_gas       =   0f;
	public float   input_gas_lag   =   0f;
	public float   input_brake     =   0f;
	public static float   input_steer_lag =   0f;
    public static float   input_steer_lag_fast =   0f;
	public   float steerSquare     =   0f;
	public bool    input_eBrake    = false;
	
	         /// <summary>
	         /// Static, so it would carry over from a previous scene; Awake sets it back to zero.
	         /// </summary>
	         static float   lastTimeDiff    =   0f;
	public   float           raceTimer      =   0f;
	public   float           raceTimerNoStop   =   0f;
	public   float           raceTimerFinish   =   0f;
	[HideInInspector] public float           showSplitTime     =   0f;
	[HideInInspector] public float           splitTime         =   0f;
	public   bool            freeDrive      =   false;
	         bool            usedBrakes     =   false;
	         bool            bigJump        =   false;
	public   int             frameCount     =   0;

    public AudioClip sound_checkPoint;
    public AudioClip sound_finish;
    public AudioClip sound_finish_crowd;
    public  AudioClip sound_menuAccept;
    public  AudioClip sound_menuClank;
	public  AudioClip sound_menuBack, sound_menuMusic, sound_countDown, sound_menuPurchase, sound_inGarage;
	float    menuIdleTime;
	
	float menuClickVolMult     = 0.25f;		// for scroll, etc, missing taps give big noise.	
	float menuCountDownVolMult = 0.8f;
	float menuFinishVolMult    = 0.7f;
	
	string awardedText     =    string.Empty;
	[HideInInspector] public bool androidPhone       =       false;
	/// <summary>
	/// Awake overwrites both flags: it sets androidPhone true and then sets device_slow true and
	/// device_fast false.
	/// </summary>
	[HideInInspector] public bool device_slow        =       true ;				// DROID PHONES SELF DETECT SLOW CPU
	[HideInInspector] public bool device_fast        =       true ;
	

//  ADMOB CREDENTIALS GO BELOW
    public string AdMobPublisherId = "YOUR_ADMOB_PUBLISHER_ID";
	
	public  GUISkin mySkin;
	public  GUIStyle customNewSlider;
	public  GUIStyle customTimerBox;
	public  GUIStyle customGearBox;
	public  GUIStyle customRPMBox;
	public  GUIStyle customCenteredLabel;
	public  GUIStyle customFatSansLabel;
	public  GUIStyle customToolTipBox;
	public  GUIStyle customHalfSizeButton;
	public  GUIStyle customFullSizeButton;
	public  GUIStyle customHalfSizeSelect;
	public  GUIStyle customFullSizeSelect;
	public  GUIStyle customPurchaseButton;
	public  GUIStyle customOptionsMenu;
	public  GUIStyle customRedBox;
	public  GUIStyle customBlackBox;
	public  GUIStyle windowStyle;
	public  GUIStyle sliderStyle;
	public  GUIStyle thumbStyle;
	public GUIStyle textGiantStyle;
	public GUIStyle textLargeStyle;
	public GUIStyle textSmallStyle;
	public GUIStyle leaderTextStyle;
	public GUIStyle textStyle;


//---------------------------- STORE MENU ------------------------------------------

	         float            storeScrollY     =  93f;
	         int              sqlStatus        =  0;
    int demoRuns = 0;
    bool demoExpired = false;
    bool lastCheckPlayer = false;

	float descripTime    =   40f;
	float firstSplit     =  0.0f;
	float shopDescripTimer=  0.0f;
	float yScrollOff;
	int  shopDescripItem = -1;				// dummy val, no show at first
	
	float shutOutTimer   =   0.0f;
	
	float leadboardWorstTime = 600f;										// in leaderboard screen show worst in top 50
	float leadboardCutOffTime= 600f;										// in show records screen, show worst in top 50
	
	               bool          friendsOnly    = false;
	               Rect          windowRect;
	public PlayerCar_Script playerCar;
	public SmoothFollowCam  camra;
	public CarWing_Script   carSpoiler;
	public HSController     hsManager;
	public Transform        gameCam;
	public Vector3          inputAcc;

	
	public  AudioClip	        sfx_blip;
	
	/// <summary>
	/// The static fields from here on keep their values across scene loads; Awake resets only
	/// cachedRace among them.
	/// </summary>
	private static bool sentScore=false;
	private static bool cachedRace=false;
	private static float finishTimer;
	public static int practiceStage;
	
	
	/// <summary>
	/// Searched for by name and tagged "cloud" only while the static reference is null, so later
	/// Awake calls reuse the object already found.
	/// </summary>
	private static GameObject cloud;			// this object is to store game info between scene changes
	
	private static bool canMakePayments;
	private static bool canUseGameCenter;
	/// <summary>
	/// Starts true; Awake clears it together with canUseGameCenter when PLUGINS.m.AUTO_TEST is on.
	/// </summary>
	private static bool canUsePlayServices=true;
	
	
	private static List<GameCenterAchievement> GCachievements;
	private static int numLeaderEntries = 0;
	
	public static int playerRank = -1;
	public static int gcScore    = -1;
	
	private static bool gotLeaderboard;
	private static bool gotPlayerRank;
	
	public static bool waitPostRace = false;
	public static bool newBestRace  = false;
	private static bool gotPlayer = false;
	
	private static List<GameCenterScore> scoreList;
	private static List<GPGScore>        scoreListGP;
	private static string GCplayerAlias=string.Empty;
	private static string playerIDstring = "myName";
	
	public string facebookAppID = "YOUR_FACEBOOK_APP_ID";
	public string backendObjectName = "Game_Social_Scripts";
	
	//--------------------------- IN-APP-STORE --------------------------------------------------------
	public string leaderBoardID = "7604";
	
	public string droid_LB_ID          = "????????";
	public string droid_downHill_LB_ID = "????????";
	
	public       bool            NOLOAD = true;
	public       bool            NEWCARS = true;
	
	private bool gameLoading = false;
	
	public bool   showLeaderboardNativeCutoff = true;

	
	[HideInInspector] public bool carIsTruck = false;						// turn off tire fire at random for trucks...
	
	public bool resetFall    = true;
	public bool show_version = true;
	public int  game_version = 111;
	
	public bool  allowUseGyro = true;
	             /// <summary>
	             /// Captured when the component's fields are initialised; nothing in this code
	             /// refreshes them if the resolution changes.
	             /// </summary>
	             int            sw = Screen.width;
                 int            sh = Screen.height;
	
	             /// <summary>
	             /// Records reachability at the moment the app is paused; OnApplicationPause reads
	             /// it on resume to decide whether to restart online services.
	             /// </summary>
	             bool           gotNet                  = true;
	             string         statusText              = "idle";
	             int            lastCheckID             = -1;
	             int            showSplitID             = -1;
	
	             float          oldSvol = 1.0f;

// character texture store icons.........................
	public  Texture2D      menuTitleScreen;
	public Texture2D menuTitleLogo;
	public Texture2D menuFinishLogo;
	public Texture2D menuGameOver;
	public Texture2D[] menuCount321GO;
	public Texture2D menuVs;

	public   Texture2D      icon_ghost;
	public   Texture2D      icon_up;
	public   Texture2D      icon_up_on;
	public   Texture2D      icon_dn;
	public   Texture2D      icon_dn_on;
	public   Texture2D      icon_gas;
	
	public   Texture2D      icon_brake;
	public   Texture2D      icon_eBrake;
	public   Texture2D      icon_eBrake_off;
	
    public  Texture2D      icon_reverse;
    public  Texture2D      icon_reverse_off;
     
    public  Texture2D      icon_left;
    public  Texture2D      icon_right;
    public  Texture2D      icon_left_off;
    public  Texture2D      icon_right_off;
     
  	public	Texture2D      icon_exit;
	public  Texture2D      icon_pause;

    public   Texture2D      icon_camera_off;
    public   Texture2D      icon_camera_on;

	public   Texture2D      icon_play;
	public   Texture2D      icon_play_on;
	
	public   Texture2D      icon_stop;
	public   Texture2D      icon_stop_on;
	
	public   Texture2D      icon_eject;
	public   Texture2D      icon_eject_on;
	
	public   Texture2D      icon_wheel;

    public	Texture2D      icon_purchase;
	public   Texture2D      icon_locked;
	public  Texture2D      icon_world;
	public  Texture2D      icon_friend;
	public   Texture2D      icon_gameCenter;
	public   Texture2D      icon_googlePlay;
	public   Texture2D      icon_iTunes;
	public   Texture2D      icon_faceBook;
	public   Texture2D      icon_wireless;
	public   Texture2D      icon_turn_around;

	public   Texture2D      iconStoreHeader;
	public   Texture2D      iconStoreBack;
	public   Texture2D      iconStoreTitle;
	public   Texture2D      iconStoreExit;
	public   Texture2D      iconStoreExitDown;

 	public   Texture2D      icon_checker_left;
 	public   Texture2D      icon_checker_tile;
 	public   Texture2D      icon_checker_right;

	public   Texture2D[]  achievIcons;
	public   Texture2D    achievUnknown;
	public   string[]     achievNames;        // MUST MATCH DECLARED SCORE KEYS E.G.   achev_first_win
	public   string[]     achievDescrip;
	public   string[]     achievIDs;
	public   string[]     achievIDdroid;
	public   int[]        achievCompleted;
	         int          numAchievements;

// these arrays MUST align. extras (incomplete info) wont be seen in the store 


   	public Texture2D[]     storeIcons;
	public string[]        storeItemNames;        	// MUST MATCH ARRAYS BELOW FOR TEXTURES,ID,PRICE...
	public string[]        storeKitIDs;
	public string[]        storeKitIDsDroid ;
	public string[]        storeKitDescrip;
	public string[]        carFileNames;
	int[]	      storePurchased;
	float[]        storePurchaseFailedTimer;
	float[]        lockedTimer;
	
// percent to move downwards for each car texture
	public int[]          storeKitYpercent    ;
	public Texture2D[]    storeKitImages; 
	public string productIDallCars 		= "6818";
	
	bool[]         storePurchaseInProgress; 
	int numStoreItems;

// conform these settings to proper parts....
	public string storeIDspolier        = "6802";
	public string storeIDtires          = "6803";
	public string storeIDsusp           = "6804";
	public string storeIDgears          = "6805";
	public string storeIDbrakes         = "6806";
	public string storeIDbodykit1       = "6809";
	public string storeIDbodykit2       = "6809";
	public string storeIDdiff           = "6807";
	
	
//---------------------------------------------------------------
	
	           public           GameObject    spriteManagerObj;
	           public           SpriteManager sm;
	           public           GameObject    spritePrefab;
               GameObject    spriteContainer;
	
    public GameObject VFX_dirtCrash1;
    public GameObject VFX_dirtCrash2;
    public GameObject VFX_sparks;
    public GameObject VFX_dustCrash;
	
	private myTouch tch;
	  GameObject trackGenObj;
	  trackGenerator trkGen;
	
	public static 		string mod_bestrace = "none"; 				// save local race as string in DB on ICLoud or Playerprefs on desktop
	
	/// <summary>
	/// 10000000 marks "no best time yet"; DebugDeleteGhostRace divides it by 100 for bestRaceTime.
	/// </summary>
	public static 		int    mod_besttime = 10000000;
	static float bestRaceTime = 1000000.0f;
	static string bestRaceString="00:00:00";

	public int[]  SkyBoxTrackSegSwap;
	public int[]  SkyBoxSwapMatID;
	public Material[] SkyBoxMaterials ;
	public bool SkyBoxSwapEnabled = true;
	
	public Light sunLightCar;
	float sunIntensity;
	public GameObject sunLightCarObj;
	
	bool carInShadow=false;
	
	GameObject terrainObj;
	
	public bool paused=false;
	
    public static bool iOS = false;

    AudioSource sfx_menuMusic;
    AudioSource sfx_raceMusic;
	AudioSource sfx_garage;
	
	DimeRockerDummy DRscript = null;
	
	/// <summary>
	/// Static guard, so Start calls setupGameCenterGoogPlay only on the first scene load of the
	/// run.
	/// </summary>
	private static bool startGC;
	
    public bool pressBack=false;
	
	// THIS IS USED TO HIDE TIME DIFFERENCE (SHOW ON SCREEN) , SHOW ONCE PER SEG
	bool dontShowDiff=false;
	
	bool storeRev=false;
	float revTime=0.0f;
	
 private static Dictionary<string, int> k;
  
 /// <summary>
 /// Wires up references and device-dependent settings. Three early returns (no sprite manager
 /// object, no SpriteManager component, no myTouch) skip everything after them, including the track
 /// generator lookup, button scale, sun intensity and the rate prompt.
 /// </summary>
 void Awake () {
	
	  m = this;
	 
	 // Automated test runs switch off both online leaderboard services before anything else tries
	 // to use them.
	 if(PLUGINS.m && PLUGINS.m.AUTO_TEST) {
         canUseGameCenter = canUsePlayServices =false;

	 }
	 
	 if (cloud == null)
	 {
			  // BUILD CLOUD OBJECT.....

		     cloud = GameObject.Find("CLOUD-SCRIPTS");
			 if(cloud !=null) {
				cloud.tag="cloud";
			 }else Debug.LogWarning ("ERROR !!! couldnt find cloud object  ERROR !!! ");
	 }


	// Every Awake replaces whatever leaderBoardID the inspector held with the Android leaderboard
	// ID.
	leaderBoardID = droid_LB_ID;
		
	// Set with no condition, so the device_slow branch further down is always taken.
	androidPhone    = true;
    GameObject bkObj  = GameObject.Find (backendObjectName);          // SLOW TO FIND, DO ON START...
    DRscript = null;
	
	// Text size by width: under 512 px gives small, 1920 px or more gives giant, and anything
	// between gives large; for example, 1280 px picks textLargeStyle.
	if(Screen.width <512) {
			textStyle =textSmallStyle;
	} else if(Screen.width>=1920) {
			textStyle =textGiantStyle;	
	} else {
			textStyle =textLargeStyle;
	}
		
    cachedRace = false;
	
	Debug.Log("System OS = " + SystemInfo.operatingSystem );
	// Any OS string without "Mac" or "Win" leaves iOS true.
	if(SystemInfo.operatingSystem.Contains("Mac") || SystemInfo.operatingSystem.Contains("Win")) iOS = false;
	else iOS = true;
	  
	  float farClip = Camera.main.farClipPlane;
	  
	  device_slow = false;
	  device_fast = true;
	  if(androidPhone) {
		   device_slow = true;
		   device_fast = false;   
	  }
	  
	    if(PLUGINS.m != null) {
	    	PLUGINS.m.setupInterstitial();
	    }
      
	Debug.Log ("Getting SQL manager");
    // Searched for only when no HSController was assigned in the inspector.
    if(hsManager==null) {
   		  GameObject hsMan  = GameObject.Find ("SQLmanager");
   		  if(hsMan != null) hsManager = (HSController)hsMan.GetComponent(typeof(HSController));
   		  if(hsManager==null) Debug.LogWarning("ERROR cant find SQLmanager !!!!!!!!!!!!!!!!!!!!!!!!");
  	}

	if(spriteManagerObj == null) {
			Debug.LogWarning("ERROR MUST HAVE SPRITE MANAGER OBJECT (spriteManagerObj) !");
			return;
	}

	  sm = spriteManagerObj.GetComponent(typeof(SpriteManager)) as SpriteManager;
	  if(sm == null) 
	  {
		  Debug.LogWarning ("couldnt find sprite manager component!");
		  return;
	  }
	  // Parent for every sprite made by spawnSprite, so spawnSprite depends on Awake having
	  // reached this point.
	  spriteContainer = new GameObject("spriteContainer");
	    
	tch   = gameObject.GetComponent(typeof(myTouch)) as myTouch;
    if(tch==null) {
		    Debug.LogError("ERROR couln't find touch helper script myTouch.cs!");
			return;
	}
	
	   trackGenObj  = GameObject.Find ("a-TrackGenerator");
	   if(trackGenObj == null)    Debug.LogError("ERROR manager couln't find a-TrackGenerator!");
	   trkGen = trackGenObj.GetComponent(typeof(trackGenerator)) as trackGenerator;
	   if(trkGen == null)    Debug.LogError("ERROR manager couln't find trackGenerator!");
	   
	

		// Width steps: 2560 px gives 2.0, 1280 gives 1.2, 1024 gives 1.0, and 640 falls to 640/800
		// = 0.8; exactly 800 also gives 1.0 through the last branch.
		if(Screen.width > 2000) butScale = 2.0f;
		else if(Screen.width > 1100) butScale = 1.2f;
		else if(Screen.width > 800 ) butScale = 1.0f;
		else butScale = Screen.width/800.0f;
		
		 lastTimeDiff  = 0f;
    	 menuIdleTime  = 0f;
		
	Debug.Log ("end Awake()");
	
	// Keeps the car light's starting intensity in sunIntensity.
	sunIntensity = sunLightCar.intensity;

	// Start only raises this timer when it is below 10, so the 30 set here stands on a normal
	// launch.
	showNetworkTimer = 30f;
	
	// With device_slow already true, the rate prompt is requested only when bought_car is 1.
	if(PLUGINS.m!=null) {
		if(bought_car == 1 || device_slow ==false)
	   		PLUGINS.m.rateThisGame();
	}
	
	
  }
  

// NEW STORE KIT CODE.......
// send initial ID to the plug in once initialized....

public string GetStoreKitID(int ix) {
	// Indexes the Android product ID list; ix outside storeKitIDsDroid throws
	// IndexOutOfRangeException.
	return storeKitIDsDroid[ix];
}


// SEND ALL OUTPUT HERE FOR CLOUD TO DEBUG.....

public void logMessage(string message) 
{
	        Debug.Log(message);
}


   /// <summary>
   /// Reruns store and leaderboard setup, used when the network comes back on resume; automated
   /// test runs return at once.
   /// </summary>
   public void reStartCloud() {
	   
	   if(PLUGINS.m.AUTO_TEST) return;
	   
		Debug.Log ("setupStoreKit()");
		setupStoreKit();
		
		Debug.Log ("setupGameCenterGoogPlay()");
		
		setupGameCenterGoogPlay();
		
		// Sets the network timer to 20 after the services restart.
		showNetworkTimer=20;			// to give network a full check
	}
	
	
	
	/// <summary>
	/// With DEMO_RUNS above zero, each call from Start or a resume raises the stored count by one.
	/// When the key is missing it is created as 1, and the demoRuns field is not updated in that
	/// case.
	/// </summary>
	public void updateDemo() {
		  if(DEMO_RUNS>0) {
		
		            if(PlayerPrefs.HasKey("demoRuns")) {
				demoRuns = PlayerPrefs.GetInt("demoRuns");
			
		   	    demoRuns++;
			
				PlayerPrefs.SetInt("demoRuns",demoRuns);
			}
			else PlayerPrefs.SetInt("demoRuns",1);
        }
		
		

	}

	/// <summary>
	/// On pause it only records whether the network is reachable. On resume it counts a demo run,
	/// starts PauseGame when in state 2, and, outside state 7, restarts online services if the
	/// network returned while away.
	/// </summary>
	void OnApplicationPause(bool pause) {
		Debug.Log ("OnApplicationPause="+pause);
		
		if(pause) 
		{
		  if(Application.internetReachability==NetworkReachability.NotReachable) gotNet = false;
		   else gotNet=true;
		}
		else {
			
			updateDemo();
			
			// Resuming while gameState is 2 starts the PauseGame coroutine with true.
			if(gameState == 2) 
			 {
				StartCoroutine(PauseGame(true));
			 }
			if(gameState != 7) {
			Debug.Log ("UN-PAUSE APP, RESTART CLOUD !");
			// The restart needs all of: no network at pause, network now, and no auto test. For
			// example, paused offline and resumed online leads to a restart; paused online leads
			// to none.
			if(!gotNet && Application.internetReachability!=NetworkReachability.NotReachable && !PLUGINS.m.AUTO_TEST) {
					
					canUseGameCenter = GameCenterBinding.isGameCenterAvailable();
					
					reStartCloud();
					if(PLUGINS.m!=null) PLUGINS.m.startCloudStuff();
					
					
			}
			}
		  }
		
		
	}


  /// <summary>
  /// Clears gameLoading once the level-loaded callback arrives.
  /// </summary>
  public void OnLevelLoaded() {
	
	Debug.Log ("ON LEVEL LOADED CALLBACK !");
	
	gameLoading = false;
  }
  
  


  /// <summary>
  /// Switching to race music destroys the menu AudioSource component, so the next
  /// handleMenuMusic(true) must build a fresh one. Race music plays at half the music option; for
  /// example, 0.5 gives 0.25.
  /// </summary>
  public void handleRaceMusic(bool turnOn) {
    
	Debug.Log("handleRaceMusic");
	
	// These early returns happen before the menu music is touched, so it keeps playing when no
	// imported track exists.
	if(PLUGINS.m==null) return;
	
	if(PLUGINS.m.importedMusic == null) {
		Debug.LogWarning("importedMusic==null, can't play");
		return;
	}

	if(sfx_menuMusic !=null) {
		Destroy(sfx_menuMusic);				// turn off menu music
	}
	sfx_menuMusic=null;

	
    if (turnOn) {
       	
       	sfx_raceMusic = PlayMenuSoundLoop(PLUGINS.m.importedMusic, 1.0f,(opt_music_vol*0.50f));
		sfx_raceMusic.enabled = true;
			
		Debug.LogWarning("Play Race Music Vol="+opt_music_vol*0.50f+" "+PLUGINS.m.importedMusic.name+"  ready:"+PLUGINS.m.importedMusic.isReadyToPlay);
		Debug.LogWarning("  length:"+PLUGINS.m.importedMusic.length);
     }
  }

 /// <summary>
 /// Turning on removes any race music source, then reuses or creates the menu loop at half the
 /// music option. Turning off stops and disables the source but keeps the component.
 /// </summary>
 public void handleMenuMusic(bool turnOn) {
    if (turnOn) {
     	
		bool playMusic=true;					// allow debugging in the future..
		
		if(playMusic) {
			
			if(sfx_raceMusic !=null) {
				Destroy(sfx_raceMusic);}
			sfx_raceMusic=null;
			
			// Reuses the existing source and calls Play only when it was disabled, so an already
			// enabled source keeps playing uninterrupted.
			if (sfx_menuMusic) {
				Debug.LogWarning("Enabling Menu Music Vol=" + opt_music_vol*0.5f+" "+sound_menuMusic.name);
				if (!sfx_menuMusic.enabled) {
					sfx_menuMusic.Play();
					sfx_menuMusic.enabled = true;
				}
			} else {
				
				sfx_menuMusic = PlayMenuSoundLoop(sound_menuMusic, 1.0f, opt_music_vol * 0.50f);
				sfx_menuMusic.enabled = true;
				Debug.LogWarning("Play Menu Music Vol=" + opt_music_vol*0.5f+" "+sound_menuMusic.name);
			}
			
		}
      	
    } else {
			// The component is kept, so a later call with true goes through the disabled branch
			// and calls Play on it again.
			if (sfx_menuMusic != null) {
				sfx_menuMusic.Stop();
				sfx_menuMusic.enabled = false;
			}
		}
	
	}
	
	/// <summary>
	/// Run every second by InvokeRepeating from Start; it resets to 0 and then sets 1 when any
	/// joystick name is reported, so the flag drops once the list comes back empty.
	/// </summary>
	void checkForJoypad() {
		{
			  opt_joypad=0;
			  string[] names = Input.GetJoystickNames();
  		
			  if(names.Length>0)
			  	opt_joypad=1;
		 }
	}
	
	
	/// <summary>
	/// Compares year, then month, then day, and only a strictly later date sets demoExpired, so the
	/// expiry day itself still counts as valid. Nothing here ever clears demoExpired.
	/// </summary>
	void checkDemoExpire() {
		
		if(demoExpireON) {	// BETA TESTERS NEED TO KNOW, PUT ON SPLASH ON LAUNCH
		Debug.LogWarning("checkDemoExpire()");
		
		if(System.DateTime.Today.Year < demoExpireYear) {
			Debug.LogWarning("checkDemoExpire() FALSE");
			return;
		}
		else if(System.DateTime.Today.Year > demoExpireYear) {
			Debug.LogWarning("checkDemoExpire() TRUE");
			demoExpired = true;
			return;
		}
		else if(System.DateTime.Today.Year == demoExpireYear ) {
			if(System.DateTime.Today.Month > demoExpireMonth) {
				Debug.LogWarning("checkDemoExpire() TRUE");
				demoExpired = true;
				return;
			}
			else if(System.DateTime.Today.Month == demoExpireMonth) {
				if(System.DateTime.Today.Day > demoExpireDay) {
					Debug.LogWarning("checkDemoExpire() TRUE");
					demoExpired = true;
					return;
				}
			}
			Debug.LogWarning("checkDemoExpire() FALSE");
		}
	}
	}
	
	
  /// <summary>
  /// Startup sequence; the order matters because the store arrays must exist before settings load,
  /// and the saved race must load before the main menu state is entered.
  /// </summary>
  void Start () {

	Debug.Log("Start()");
	
	if(!startGC) {
			startGC=true;
			Debug.Log ("setupGameCenterGoogPlay()");
			setupGameCenterGoogPlay();
	}
		
	updateDemo();
	checkDemoExpire();
	
	InvokeRepeating ("checkForJoypad", 3f, 1f);		// check port for joypads on the fly...
	
	// Guarantees at least 10 on the timer, for example after reStartCloud or an earlier scene left
	// it lower.
	if(showNetworkTimer<10) showNetworkTimer=10f;
	
	// Objects tagged "fast_HW_only" are destroyed on slow devices, which is every run once Awake
	// has set device_slow.
	if(device_slow == true) {
			GameObject [] slowList = GameObject.FindGameObjectsWithTag("fast_HW_only");
			foreach (GameObject slow in slowList) 
				Destroy(slow);
	}


	// The achievement count comes from the names array, so the other achievement arrays are
	// expected to match its length.
	numAchievements = achievNames.Length;
		
	// A shorter inspector array is replaced by a zeroed one sized to the names, which drops its
	// earlier values; a longer array is kept as is.
	if((achievCompleted.Length) < numAchievements) {
			Debug.Log ("init new achievements array");
			achievCompleted = new int[numAchievements];
	}
	
	Debug.Log ("setupStoreKit()");
	// Run before LoadSettings and before the storePurchased writes below, which need that array to
	// exist with at least two entries.
	setupStoreKit();
	
	Debug.Log ("Loading Saved Settings ..and Car Mod Settings");
   	LoadSettings();
		
	// Set after LoadSettings so loaded data cannot mark these first two items as unowned.
	storePurchased[0] = 1;	// people cant live with out a pink spoiler !
	storePurchased[1] = 1;	// people cant live with out a stock body kit, silly
		
	Debug.Log ("Loading Saved Options");
	LoadOptions();				// NORMAL DEFAULT OPTIONS,,DONT CHANGE THESE (EVEN THROUGH STORE OPTIONS OR CAR PHYSICS)
    Debug.Log ("Finished Loading Saved Options");			

	// Menu music starts here, before the menu state is entered.
	handleMenuMusic(true);
	
	terrainObj = GameObject.Find ("TERRAIN_DevilsPeak");			// main parent object for terrain....
	
	
	
	// Loads the stored best race before the menu appears.
	LoadSavedRace();
    // gameState is static and survives scene loads, so it is forced to -1 before
    // ChangeGameState(0) rather than keeping a stale value.
    gameState=-1;			// not in menus
	downhill=false;
	ChangeGameState(0);		// main screen..
			
	Debug.Log ("end Start()");
			
	// Car setup runs after the state change: spoiler angle and suspension first, then colours on
	// the car and the spoiler if one exists.
	SetSpoilerAngle();
	SetupSuspension();
	playerCar.SetVehicleColor();		// MUST SET BEFORE CALLING SETUP...
	if(carSpoiler!=null) carSpoiler.SetVehicleColor();
	
  }



  /// <summary>
  /// Instantiates spritePrefab at the origin and lets mySprite.Setup place it with pos, atlasID,
  /// rot and billBoard. It returns null when the prefab lacks mySprite; otherwise the new object is
  /// parented under spriteContainer.
  /// </summary>
  public mySprite spawnSprite(mySprite.spriteType type, int atlasID,  Vector3 pos, float rot,  bool billBoard)
  {
	
	 		GameObject nSprite = (GameObject) Instantiate(spritePrefab, Vector3.zero, Quaternion.identity);
	
			mySprite nSpriteScript = nSprite.GetComponent(typeof(mySprite)) as mySprite;
			if(nSpriteScript != null)
			{
				nSpriteScript.Setup(type, pos,atlasID,rot,billBoard);
			} else return null;

			nSprite.transform.parent = spriteContainer.transform;
			return nSpriteScript;
  }
 
  

 
 
 /// <summary>
 /// Clears the PlayerPrefs resend and first-post keys, then wipes records and rebuilds the car and
 /// wing models. It also resets the plugin's first-post flag.
 /// </summary>
 public void DebugResetAll() {
		Debug.Log("DDebugResetAll()--------enter  DDebugReset  DDebugReset()  DDebugReset()  DDebugReset()  DDebugReset()  DDebugReset()");
        
			PlayerPrefs.DeleteKey("sendScoreAgain");
			PlayerPrefs.DeleteKey("saveGhostRaceAgain");
			PlayerPrefs.DeleteKey("firstwallpost");
			// DeleteBest always clears the best race, while the two calls after it do nothing
			// unless WIPE_enabled is true.
			DeleteBest();
			DebugDeleteAchievements();
			DebugDeleteGhostRace();
			playerCar.setupCarModel(false);
			if(carSpoiler != null)carSpoiler.setupWingModel();
			if(PLUGINS.m !=null) PLUGINS.m.donefirstPost=false;
	 
		Debug.Log("DDebugResetAll()--------exit done reset ok");

		
	}
	
  
  /// <summary>
  /// With WIPE_enabled, clears each achievement's PlayerPrefs key (named by achievNames) and its
  /// completion slot, then saves; it relies on numAchievements set in Start.
  /// </summary>
  public void DebugDeleteAchievements() {
	
   if(WIPE_enabled) {
   	// The online reset only runs when game center is available.
   	if(canUseGameCenter) GCresetAchievements();
   	
	Debug.Log("DeleteAchievements()");
	
	for(int i=0;i<numAchievements;i++){ 
			achievCompleted[i]=0;
			PlayerPrefs.DeleteKey(achievNames[i]);
		}
		SaveSettings();
    }
	// Delete all player prefs keys related to achievments..
  }
  
  
  /// <summary>
  /// With WIPE_enabled, removes the stored best time and race, resets the in-memory best values and
  /// ghost playback state, and saves.
  /// </summary>
  public void DebugDeleteGhostRace() {
	  // DELETE IN PLAYER PREFS
  if(WIPE_enabled) {
  	Debug.Log("reset best local recorded race");
  
  PlayerPrefs.DeleteKey("mod_besttime");
  PlayerPrefs.DeleteKey("mod_bestrace");
  
  // The reset value 10000000 divided by 100 leaves bestRaceTime at 100000.
  mod_besttime   =   10000000;
  bestRaceTime   =   mod_besttime;
  bestRaceTime   /=  100.0f;
  mod_bestrace   =   "none";
  
  // Clears the car's playback counter and the shared static playback string, so no old recording
  // stays loaded.
  playerCar.playBackNum = 0;
  PlayerCar_Script.playbackString = string.Empty;
  newBestRace           = false;
  
  cachedRace            = false;
  SaveSettings();
  
 } // wipe enabled
}



/// <summary>
/// Resets only the PlayerPrefs keys and the two static fields; unlike DebugDeleteGhostRace it
/// leaves bestRaceTime, playback data and saved settings untouched.
/// </summary>
public void DeleteBest() {
	Debug.Log("DeleteBest()  deleting best local race and ghost data");
	PlayerPrefs.DeleteKey("mod_besttime");
	PlayerPrefs.DeleteKey("mod_bestrace");
	
	mod_besttime   =   10000000;
	mod_bestrace   =   "none";
	
	Debug.Log("reset best local recorded race");
}
  


  /// <summary>
  /// Removes the car mod keys, puts the mod fields back to fixed values, and then refreshes car
  /// colour, models and spoiler angle before saving. The best race is cleared only when deleteBest
  /// is true and either WIPE_enabled or new_version_reset is set.
  /// </summary>
  public void ResetModSettings(bool deleteBest) {
  
  
  Debug.Log("resetmodsettings");
  
// CLEAR ORDER HERE MUST MATCH PLAYERPREFS NAMING IN LOADSETTINGS()
PlayerPrefs.DeleteKey("mod_hue");
PlayerPrefs.DeleteKey("mod_bright");
PlayerPrefs.DeleteKey("mod_rack");
PlayerPrefs.DeleteKey("mod_susp");
PlayerPrefs.DeleteKey("mod_diff");
PlayerPrefs.DeleteKey("mod_ratio");
PlayerPrefs.DeleteKey("mod_spoiler");
PlayerPrefs.DeleteKey("mod_tire");
PlayerPrefs.DeleteKey("mod_brake");
PlayerPrefs.DeleteKey("mod_kit");

	// These are the values that remain after the reset and that SaveSettings writes out.
	mod_hue      =   0.0f;
	mod_bright   =   0.4f;
	mod_rack     =   0.33f;
	mod_susp     =   0.5f;
	mod_diff     =   0.35f;
	mod_ratio    =   0.5f;
	mod_spoiler  =   0.5f;
	mod_tire     =    1;
	mod_brake    =   0.5f;
	mod_kit      =    0;
	
	if(WIPE_enabled || new_version_reset) {

		if(deleteBest) {
			PlayerPrefs.DeleteKey("mod_besttime");
			PlayerPrefs.DeleteKey("mod_bestrace");
    		
			mod_besttime   =   10000000;
			mod_bestrace   =   "none";
			Debug.Log("reset best local recorded race");
		}
  }
  
  
  		// The colour refresh looks up the car and spoiler objects by name, so both must exist in
  		// the scene.
  		GameObject pC = GameObject.Find ("PlayerCarEmpty");						// update main mesh properties only
		pC.SendMessageUpwards("SetVehicleColor");
		pC = GameObject.Find ("PlayerCarSpoiler");
		pC.SendMessageUpwards("SetVehicleColor");

		// Models are rebuilt after the colour messages, matching the order Start keeps of setting
		// colour before setup.
		playerCar.setupCarModel(false);
	    carSpoiler.setupWingModel();
		
	    SetSpoilerAngle();
        SaveSettings();
  	}	
	
	
/// <summary>
/// Always returns an empty string whatever deviceID is passed.
/// </summary>
public string iCLoudLoadRaceByDeviceID(string deviceID) {
	return string.Empty;
}
	
	
/// <summary>
/// Always returns an empty string whatever rating is passed.
/// </summary>
public string iCLoudLoadRaceByRating(int rating) {
	return string.Empty;
}
	
	
/// <summary>
/// Returns the same fixed text on every device.
/// </summary>
public string getDeviceIDstring() {
    return "thisDeviceID";
}

}
