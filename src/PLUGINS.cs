/*
 * Starts platform services (Play Games sign-in, Unity Ads, Google in-app billing), shows banner
 * and interstitial ads, and forwards billing events to MainLoop_Script.m. Awake sets the static
 * instance and copies the Android AdMob switch into AdMobEnabled, which every ad method reads
 * later. Start then runs the cloud setup and, when no first-post key is saved, the billing init,
 * unless AUTO_TEST is set. Ad display draws on one credit count kept in PlayerPrefs: giveAdCredit
 * adds to it, and each banner or interstitial request spends one, skipping the ad while credits
 * remain.
 */
using UnityEngine;

// ***** iOS integration *****
using UnityEngine.Advertisements;


public class PLUGINS : MonoBehaviour
{
   
	/// <summary>
	/// Set in Awake so the single instance can be reached without a scene reference.
	/// </summary>
	public static PLUGINS m;
	/// <summary>
	/// When set, Start and startCloudStuff return at once and doFirstPost does nothing, so no
	/// service is contacted.
	/// </summary>
	public bool AUTO_TEST;
	
	public string droidPublicKey;
	public string droidAppID;
	
	// iOS advertising
	public bool  UnityAdsEnabled;
	public string UnityAdsID = "YOUR_UNITY_ADS_GAME_ID";
	
	public bool AdMobEnabledDroid;
	public bool AdMobEnablediOS = true;
	public string AdMobPublisherId = "YOUR_ADMOB_PUBLISHER_ID";
	public string AdMobUnitId = "YOUR_ADMOB_BANNER_UNIT_ID";
	public string AdMobUnitIdInterstitial = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
		
	/// <summary>
	/// Copied from AdMobEnabledDroid in Awake; the banner, interstitial and setup methods test this
	/// copy rather than the public flags.
	/// </summary>
	private bool AdMobEnabled;
	
	
	// Google Playgame services (Android only)
	public bool 	playGameEnabled;
	public bool 	showPlayGameDebug;
	public bool 	pgsSilentAuth;
	
	
	public bool facebook_enabled = true;
	[HideInInspector]
	public AudioClip importedMusic;

	public bool interstitialEnabled = true;

	public string ratingRequest = "Thanks for playing! If you like this game, please give us a great rating!";

	public string appStoreID = "YOUR_APP_STORE_ID";
	public string appStoreLink = "https://itunes.apple.com/app/devils-peak-rally/idYOUR_APP_STORE_ID?mt=8";
	public string appStoreLinkName = "Download Free Now";
	public string appImageLink = "http://www.studio.example/images/devilicon512.png";
	public string appImageCaption = "Devil's Peak Rally, iOS";
	public string fbMessage = "I'm playing Devil's Peak Rally for iOS, check it out!";

	
	bool reAuthInProgress;

	[HideInInspector]
	public bool FBloggedIn;
	bool loggingIn;
	
	[HideInInspector]
	public bool donefirstPost;

	bool adOn; // is the ad currently on the screen?
	bool triediAd; // we've added ad already and it failed

	bool iAdsEnabled; // are native iAds mean to be enabled now?
	bool tryShow;
	
	/// <summary>
	/// PlayerPrefs key for the number of ad requests still to skip, shared by giveAdCredit,
	/// ad_Start and ad_Start_interstitial.
	/// </summary>
	string adCreditName = "adCredit";
	bool adTypeiAd = true;
	
	void Awake()
	{
		m = this;
		if( AUTO_TEST ){
			facebook_enabled = false;
		}
		
		facebook_enabled = false;
		
		AdMobEnabled = AdMobEnabledDroid;
		
	}

	void Start(){
		Debug.Log ("PLUGINS Start()");
		
		if (AUTO_TEST)
			return;
		startCloudStuff ();
		loadImportedMusic();
		// Billing is initialised only while no first-post key has been saved; when the key exists,
		// only donefirstPost is set.
		if (PlayerPrefs.HasKey ("firstwallpost"))
			donefirstPost = true;
		else {
			if( !AUTO_TEST){
			Debug.Log ("GoogleIAB.init()");
			
			GoogleIAB.init (droidPublicKey);}

		}
		
	}

	public void startCloudStuff(){
		if (AUTO_TEST)
			return;
		// ============ now do init of our cloud services
		// ============ PlayGameServices android
		Debug.Log ("PLUGINS startCloudStuff()");
		// Without a network connection the whole setup is skipped, Unity Ads initialisation
		// included.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			Debug.Log ("No INTERNET! quitting startCloudStuff()");
			return;
		}
		Debug.Log ("startCloudStuff, setup playgame services");
		
		if (showPlayGameDebug)
						PlayGameServices.enableDebugLog (true);
		// pgsSilentAuth selects the silent sign-in attempt instead of the interactive authenticate
		// call.
		if (pgsSilentAuth)
						PlayGameServices.attemptSilentAuthentication ();		
		else
						PlayGameServices.authenticate ();

		if (UnityAdsEnabled) {
			if (Advertisement.isSupported) {
				Advertisement.allowPrecache = true; // *** API 4.5.+ ***
				Advertisement.Initialize (UnityAdsID, false); // GameId, testmode =false
			} else {
				Debug.Log ("Platform not supported");
			}
		}

		
	}

	public void makePurchase( string purchaseID ){

						string purch = purchaseID;

						GoogleIAB.purchaseProduct (purch);
	}

	public bool mediaIsPlaying(){
		return false;
	}

	public void rateThisGame( ){
	}
	
	// ============= FIRST POST
	public void doFirstPost()
	{
		if( AUTO_TEST )
			return;
		if( !facebook_enabled )
			return;

	}
	
	void doFirstTimePlayerPost()
	{
		if( Application.internetReachability == NetworkReachability.NotReachable )
			return;
		
		if( facebook_enabled ){
		}
	}

	public void fbPost( string message )
	{
	}
	
	public void fbPost( string message, string imgLink )
	{
	}
	
	void fbCompletionHandler( string error, object result )
	{
	}

	void OnEnable()
	{
		// billing results go to the game's handlers (MainLoop_Script.m)
		GoogleIABManager.queryInventorySucceededEvent += iabGotProducts;
		GoogleIABManager.queryInventoryFailedEvent += iabNoProducts;
		GoogleIABManager.purchaseSucceededEvent += iabPurchaseOK;
		GoogleIABManager.purchaseFailedEvent += iabPurchaseFail;
		GoogleIABManager.purchaseCancelledEvent += iabPurchaseCancel;
	}
	void OnDisable()
	{
		// Removing the same handlers means a disabled or destroyed component no longer receives
		// the static billing events.
		GoogleIABManager.queryInventorySucceededEvent -= iabGotProducts;
		GoogleIABManager.queryInventoryFailedEvent -= iabNoProducts;
		GoogleIABManager.purchaseSucceededEvent -= iabPurchaseOK;
		GoogleIABManager.purchaseFailedEvent -= iabPurchaseFail;
		GoogleIABManager.purchaseCancelledEvent -= iabPurchaseCancel;
	}

	void iabGotProducts( System.Collections.Generic.List<GoogleSkuInfo> skus ){
		Debug.Log ("billing: got products " + skus.Count);
		// Each handler logs and then forwards only when the game instance exists; with
		// MainLoop_Script.m null, the event is dropped after logging.
		if( MainLoop_Script.m != null ) MainLoop_Script.m.OnGotProducts(skus);
	}
	void iabNoProducts( string error ){
		Debug.Log ("billing: no products, " + error);
		if( MainLoop_Script.m != null ) MainLoop_Script.m.NoProducts();
	}
	void iabPurchaseOK( string productID ){
		Debug.Log ("billing: purchase OK " + productID);
		if( MainLoop_Script.m != null ) MainLoop_Script.m.OnPurchaseOK(productID);
	}
	void iabPurchaseFail( string error ){
		Debug.Log ("billing: purchase failed, " + error);
		if( MainLoop_Script.m != null ) MainLoop_Script.m.OnPurchaseFail();
	}
	void iabPurchaseCancel( string productID ){
		Debug.Log ("billing: purchase cancelled " + productID);
		if( MainLoop_Script.m != null ) MainLoop_Script.m.OnPurchaseCancel();
	}

	void loadImportedMusic(){
	}
	
	//=================- ADS STUFF - iOS
	
	
	public void giveAdCredit( int num ){
		// Adds num to any stored credit, so 2 stored plus 3 gives 5; with no stored key the count
		// starts at num.
		if( PlayerPrefs.HasKey(adCreditName) )
			num += PlayerPrefs.GetInt(adCreditName);
		PlayerPrefs.SetInt(adCreditName, num);
	}
	
	
	public void ad_Start()			// iAd banner is shown
	{
		Debug.Log ("======= ad_Start()");
		if( Application.internetReachability == NetworkReachability.NotReachable )
			return;
		
		if( UnityAdsEnabled ){	// unity use interstial.. no banner.
			return;
		}
		
		
		if( adOn ) // is the adBanner currently on?
			return;
		
		if( PlayerPrefs.HasKey( adCreditName ) )
		{
			// Spending one credit: with 3 stored, 2 remain and the banner is skipped; with 1
			// stored the result is 0, the key is deleted and the banner shows. A stored count of n
			// therefore skips n-1 requests.
			int adCredits = PlayerPrefs.GetInt(adCreditName) - 1;	// subtract 1 for this ad
			if( adCredits > 0 ){
				PlayerPrefs.SetInt( adCreditName, adCredits );
				Debug.Log ("======= skipping ad-Start, adCredit="+adCredits );				
				return;
			}
			else
				PlayerPrefs.DeleteKey( adCreditName );
				
		}	// we're making an add reappear
			
		Debug.Log ("======= ad_Start() show iAd or AdMob");
		
		// adOn is set before the banner is created, so repeat calls return early until ad_Stop
		// clears it; when AdMob is off, nothing is shown.
		if( AdMobEnabled ){
			adOn = true;
			Debug.Log("======= Showing AdMob Ad");
			
			AdMobAndroid.createBanner( AdMobUnitId,  AdMobAndroidAd.SmartBanner, AdMobAdPlacement.BOTTOM_CENTER );
			
			adTypeiAd = false;
		}
		else{
			Debug.Log("======= NOT Showing AdMob Ad... disabled");

		}
	}
	
	public void ad_Stop()		// iAd banner is hidden
	{
		Debug.Log ("======= ad_Stop()");
		
		if( UnityAdsEnabled )	// don't do anything for Unity... only interstitial type ads.
			return;
		// adOn is cleared even when AdMob is off, so the next ad_Start can run again.
		adOn = false;
		if (AdMobEnabled) {
			AdMobAndroid.destroyBanner();
		}
			
	}
	
	
	//--------------- INTERSTITIAL CODE
	
	public void setupInterstitial(){
		Debug.Log("======= setupInterstitial()");
		
		if( Application.internetReachability == NetworkReachability.NotReachable )
			return;
		

		
		if( UnityAdsEnabled ){
		   	return;	// don't need to setup unity ad
		}
		
		
		
		// Requests an interstitial ahead of time so ad_Start_interstitial can display it as soon
		// as it is loaded.
		if( interstitialEnabled && AdMobEnabled ){
			AdMobAndroid.requestInterstital(AdMobUnitIdInterstitial);
		}
	}
	
	public void ad_Start_interstitial()
	{
		Debug.Log("======= ad_Start_interstitial()");
		
		if( Application.internetReachability == NetworkReachability.NotReachable )
			return;
		
		// pause in ad insertion when credit says so
		if( PlayerPrefs.HasKey(adCreditName) ){
			int adCredits = PlayerPrefs.GetInt(adCreditName) - 1;	// subtract 1 for this ad
			// This is the same rule as in ad_Start and uses the same key, so one credit pool
			// covers both banner and interstitial requests.
			if( adCredits > 0 ){
				PlayerPrefs.SetInt( adCreditName, adCredits );
				Debug.Log ("======= skipping ad-Start, adCredit="+adCredits );				
				return;
			}
			else
				PlayerPrefs.DeleteKey( adCreditName );
		}
		

	
		
		if( UnityAdsEnabled ){
			// With Unity Ads on and no ad ready, nothing is shown and the method still returns, so
			// AdMob is not tried.
			if (Advertisement.isReady()) {
				ShowOptions options = new ShowOptions ();
				options.pause = true;
				// options.pause asks the ads SDK to pause the game while the ad plays; the
				// callback only logs the result.
				options.resultCallback = result => {
							Debug.Log ( result.ToString() );
							
				}; // Result callback
				
				// A null zone shows the default placement.
				Advertisement.Show ( null, options );
			}
			return;
		}
		
		
		
		
		if( AdMobEnabled ){
			
			// When no interstitial is loaded, a new one is requested for the next call and a
			// banner is shown through ad_Start instead. The credit key has already been removed at
			// this point, so ad_Start does not skip it.
			if( AdMobAndroid.isInterstitalReady() ){
				Debug.Log("======= Showing interstitial AdMob Ad");
				AdMobAndroid.displayInterstital();
			}
			else{
				AdMobAndroid.requestInterstital(AdMobUnitIdInterstitial);	// setup for next view
				ad_Start();
			}

		}
	}
}
