/*
 * Draws the right-hand scrolling leaderboard and achievement lists with Unity's immediate-mode
 * GUI. It also handles store purchase callbacks, achievement awarding and Google Play Games
 * leaderboard traffic for the same partial class. Both list drawers share yScrollOff, shutOutTimer
 * and the touch helper tch, and they draw and read taps in the same pass, so they must run inside
 * each GUI frame. Purchases flow from OnPurchaseOK through OnPurchaseConfirm into purchaseItem,
 * which sets storePurchased flags and saves settings. Leaderboards flow from OnPlayerAuthenticated
 * to refreshLeaderboards and getPlayerRank, then through the rank callback to getMainLeaderboard,
 * and OnGotScoresDroid stores the scoreListGP that drawLeaderboard renders.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public partial class MainLoop_Script : MonoBehaviour {

	/// <summary>
	/// Renders one frame of the leaderboard rows and the native-leaderboard button, and handles
	/// taps on each row's ghost-race icon; tapIndex is never changed here, so the result is -1.
	/// </summary>
	int drawLeaderboard(bool friendsOnly){
		int tapIndex=-1;
		float scale=1;
		int touches=0;
		
		float	tempfloat;
		
		int screenWidth=Screen.width;
		int screenHeight=Screen.height;
		
		// The border is 16 px scaled by butScale and halved on screens narrower than 500 px; for
		// example butScale 1.5 gives 24, or 12 on a narrow screen.
		int yBorder = 	(int) ( 16 	* butScale);
		if (Screen.width<500)yBorder/=2;
		tempfloat = iconStoreHeader.height * scale * butScale;
		// The cast applies before the arithmetic, so this is integer math; a scaled header height
		// of 100 gives 1600/20 = 80.
		int listTopY = (int) tempfloat*16/20;
		int listBottomY = screenHeight;
		
		tempfloat = iconStoreBack.width * scale * butScale;
		int backWidth = (int) tempfloat;
		tempfloat = iconStoreBack.height * scale * butScale;
		int backHeight = (int) tempfloat;
		// halfBackHeight is used to centre the icons vertically and to pad the maximum scroll.
		int halfBackHeight = (int) tempfloat/2;
		float yOffset;
		
		int xoff;
		
		xoff = screenWidth - backWidth;
		// The group is anchored to the right screen edge, one row texture wide, and runs from
		// listTopY to the bottom, so coordinates inside it are relative; that is why xoff is reset
		// to 0 below.
		Rect groupRect = new Rect(xoff, listTopY, backWidth, listBottomY-listTopY+1);
		GUI.BeginGroup( groupRect );
		
		xoff=0;
		// Rows start at minus the scroll offset, so increasing yScrollOff moves the list up.
		yOffset=-(int) yScrollOff;
		
		// Drag is halved; while shutOutTimer is positive it is zeroed and the timer counts down by
		// frame time.
		float dragY = tch.dragRaw.y/2f; 
		if (shutOutTimer>0){
			dragY = 0;
			shutOutTimer -= Time.deltaTime;	
		}
		
		bool ghostAvailable=true;
		bool noScores=true;
		// With no list loaded, six rows are drawn using the default name and time; rows 0–2 are
		// marked as friends and row 4 as the player.
		int terminate = 6;
		if (scoreListGP!=null){
			terminate = scoreListGP.Count;
			noScores=false;
		}
		
		// The clank plays once, on the frame the 40 s wait crosses from positive to zero or below;
		// e.g. 0.01 s left with a 0.016 s frame leaves -0.006 and triggers the sound.
		if (raceGhostWaitDB){
			bool doTimeOutError=false;
			if (raceGhostWaitTimer>0)doTimeOutError=true;
			raceGhostWaitTimer-=Time.deltaTime;
			if (doTimeOutError){
				if (raceGhostWaitTimer<=0)PlayMenuSound(sound_menuClank,1,opt_sound_vol*menuClickVolMult);
			}
		}
		
		int ii=0;
		int row=0;
		// Drawing stops once a row would start below the screen or the rows run out; tempfloat
		// holds the row height here, so rows wholly above the group top are skipped but still
		// advance yOffset.
		while( yOffset < screenHeight && row<terminate ){
			
			if (yOffset + tempfloat > 0){
		
				bool boxHighlight=false;
				if (boxHighlight) GUI.color = new Color(25,25,25);

				string playerName="PlayerName", formattedScore="00:00:00";
				bool thisPlayerIsMe=false;
				int localRank = row;
				
				String rankS="Rank : "+localRank.ToString();
				bool thisPlayerIsFriend=false;

				
				if (noScores){
					if (row < 3) thisPlayerIsFriend=true;
					if (row==4) thisPlayerIsMe=true;
				} else {
					GPGScore gps = scoreListGP.ElementAt(row);
					playerName =  gps.displayName;
					formattedScore = gps.formattedScore;
					// playerIDstring is set in OnPlayerAuthenticated; until then no row can match.
					if (playerIDstring == gps.playerId) {
						thisPlayerIsMe=true;
					}
					
					localRank = (int) gps.rank;
					
					rankS="Rank : "+localRank.ToString();
					thisPlayerIsFriend=false;
				}
				
				// In friends-only mode a filtered row continues before yOffset grows, so it leaves
				// no gap; with a loaded list thisPlayerIsFriend stays false, so only the player's
				// own row passes.
				if (friendsOnly) if (!thisPlayerIsFriend) if (!thisPlayerIsMe){
					ii++;
					row++;
					continue;
				} 
				
				GUI.color = new Color(1,0,0);
				GUI.DrawTexture( new Rect(xoff,yOffset,backWidth,(int) (iconStoreBack.height*scale*butScale)),iconStoreBack);
				
				GUI.color = Color.white;
				int qX = yBorder*4;
	
				int qY=10;
				
				// The ghost button is a square 5/8 of the row height, inset from the right edge
				// and centred; e.g. backHeight 96 gives 60.
				qY = backHeight*5/8;
				
				Rect rankButRect = new Rect	(xoff+backWidth-(yBorder+qY),yOffset+halfBackHeight-qY/2,qY,qY);
				// While a ghost request is pending, the chosen row's icon flashes green and white
				// as bit 5 of the frame count flips every 32 frames, turns red after the time-out,
				// and every other row is dimmed.
				if (raceGhostWaitDB){
					if (raceGhostIDrank == row){
					
						if (raceGhostWaitTimer < 0 ) {
							GUI.color = Color.red;
						}else{
							if ((Time.frameCount&32)==32)GUI.color = Color.green;else GUI.color = Color.white;
						}
					} else GUI.color = new Color(0.25f,0.25f,0.25f,0.75f);
					GUI.DrawTexture(rankButRect, achievIcons[1]);
				} else {
					if (!ghostAvailable)GUI.color = new Color(0.25f,0.25f,0.25f,0.75f);
					GUI.DrawTexture(rankButRect, achievIcons[1]);
				}
				
				
				GUI.color = Color.white;
				// checkTouch takes screen coordinates, so the group origin is added back; bit 1 of
				// its result is treated as a tap.
				touches = tch.checkTouch(groupRect.x+rankButRect.x, groupRect.y+rankButRect.y, rankButRect.width, rankButRect.height, 5f);
				if ((touches&(1))==(1)){
					
						// A new request starts only when none is pending: it remembers the row and
						// name, allows 40 s, and starts the hsManager.DB_getRace coroutine if a
						// manager exists.
						if (ghostAvailable && !raceGhostWaitDB){ 
							PlayMenuSound(sound_menuAccept,1,opt_sound_vol*menuClickVolMult);
							
							raceGhostWaitDB=true;
							raceGhostIDrank=row;
							
							raceGhostWaitTimer=40;
							ghostName=playerName;
							
							if (hsManager!=null)	StartCoroutine(hsManager.DB_getRace(ghostName));
							Debug.Log("tapped player : "+row+" "+playerName);
							
						} else {
							PlayMenuSound(sound_menuClank,1,opt_sound_vol*menuClickVolMult);
						}
						
				}

			

				// textStyle is shared with other drawing, so its colour is saved here and restored
				// after the row's labels.
				Color ogt = textStyle.normal.textColor;
				
				// The player's own row is green, friends are yellow and others white; while a
				// request waits, every other row is overridden to translucent black.
				if (thisPlayerIsMe)	{
					textStyle.normal.textColor = Color.green;
				}  else {
					if (thisPlayerIsFriend) {
						textStyle.normal.textColor = Color.yellow;
						
					}  else {
						textStyle.normal.textColor = Color.white;
					}
				}
				if (raceGhostWaitDB){
					if (raceGhostIDrank != row){
						textStyle.normal.textColor = new Color(0,0,0,0.75f);
					} 
				}
				if (raceGhostWaitDB){
					if (raceGhostIDrank == row){
						if (raceGhostWaitTimer < 0 ) {
							GUI.Label (new Rect( xoff+qX, yOffset+yBorder,backWidth,(int) (iconStoreBack.height*scale*butScale)), new GUIContent ("Server Time-Out."), textStyle );
						} else {
							GUI.Label (new Rect( xoff+qX, yOffset+yBorder,backWidth,(int) (iconStoreBack.height*scale*butScale)), new GUIContent ("Loading Race..."), textStyle );
						}
						// Five seconds after the time-out message appears (timer below -5),
						// DB_clearWait ends the wait.
						if (raceGhostWaitTimer< -5)DB_clearWait();
					} else {
						GUI.Label (new Rect( xoff+qX, yOffset+yBorder,backWidth,(int) (iconStoreBack.height*scale*butScale)), new GUIContent (rankS), textStyle );
					}
				} else {
					GUI.Label (new Rect( xoff+qX, yOffset+yBorder,backWidth,(int) (iconStoreBack.height*scale*butScale)), new GUIContent (rankS), textStyle );
				}
		
			
				String username = playerName;
				// Names are cut to 20 characters to fit the row.
				if (username.Length>20){username=username.Substring(0,20);}
				leaderTextStyle.normal.textColor = textStyle.normal.textColor;
				// The name sits a quarter row below the rank line and the score half a row below
				// it, all offset by yBorder.
				GUI.Label (new Rect( xoff+qX, yOffset+yBorder + tempfloat/4, backWidth,(int) (iconStoreBack.height*scale*butScale)), new GUIContent ( username ), leaderTextStyle);

				GUI.Label (new Rect( xoff+qX, yOffset+yBorder + tempfloat*2/4, backWidth,(int) (iconStoreBack.height*scale*butScale)), new GUIContent ( formattedScore ), textStyle );
				
				textStyle.normal.textColor = ogt;
				
				if (thisPlayerIsFriend){
					// The friend star is a third of the row height, centred at the row's left.
					qY = backHeight/3;
					Rect starButRect = new Rect	(xoff+yBorder,yOffset+halfBackHeight-qY/2,qY,qY);
					GUI.DrawTexture(starButRect, icon_friend);
				}
				
				GUI.color = Color.white;
			}
			
			ii++;
			yOffset += backHeight;
			row++;
		}
		GUI.EndGroup();
		
		// The limit is list top plus half a row plus all rows minus the screen height; e.g. 80 +
		// 48 + 20×96 − 1080 = 968. It counts every row, including ones hidden by the friends
		// filter.
		int maxScroll = listTopY + halfBackHeight +terminate*backHeight - screenHeight;
		if (maxScroll<0)maxScroll=0;

		// Scrolling changes only during a drag and is clamped to 0..maxScroll.
		if (tch.touchDrag){
			yScrollOff += dragY;
			yScrollOff =Mathf.Clamp( yScrollOff, 0,maxScroll);
		}
		int butX=10;
		int butY=10;
		
		// The platform button is drawn dimmed unless Play services are usable; bit 4 of
		// quickBut2's result opens the native view, and only when a service is usable.
		GUI.color = new Color(0.5f,0.5f,0.5f,0.5f);
		if (canUsePlayServices)GUI.color = Color.white;
		
		int clicks=0;
		if (androidPhone){
			clicks = quickBut2(icon_googlePlay, icon_googlePlay, butX,butY,0.45f,0.45f,false,true);   // play google pad
		}	else {
			clicks = quickBut2(icon_gameCenter, icon_gameCenter, butX,butY,0.45f,0.45f,false,true);
		}
		if ((clicks&(4))==(4)){
			if (canUseGameCenter || canUsePlayServices) {
				showLeaderboardNative();
			}
		}
		
		return tapIndex;
	}
	
	/// <summary>
	/// Renders one frame of the achievement rows with the same layout and scroll state as the
	/// leaderboard, then draws the button that opens the native achievements view; it returns -1.
	/// </summary>
	int drawAchievements(){
		int tapIndex=-1;
		float scale=1;
		
		float	tempfloat;
		
		int screenWidth=Screen.width;
		int screenHeight=Screen.height;
		
		int yBorder = 	(int) ( 16 	* butScale);
		if (Screen.width<500)yBorder/=2;
		tempfloat = iconStoreHeader.height * scale * butScale;
		int listTopY = (int) tempfloat*16/20;
		int listBottomY = screenHeight;
		
		tempfloat = iconStoreBack.width * scale * butScale;
		int backWidth = (int) tempfloat;
		tempfloat = iconStoreBack.height * scale * butScale;
		int backHeight = (int) tempfloat;
		int halfBackHeight = (int) tempfloat/2;
		float yOffset;
		
		int xoff;
		
		xoff = screenWidth - backWidth;
		Rect groupRect = new Rect(xoff, listTopY, backWidth, listBottomY-listTopY+1);
		GUI.BeginGroup( groupRect );
		
		xoff=0;
		yOffset=-(int) yScrollOff;
		// One row is drawn per achievement; the arrays achievCompleted, achievIcons, achievNames
		// and achievDescrip are indexed by row and must hold at least numAchievements entries.
		int terminate = numAchievements;

		
		float dragY = tch.dragRaw.y/2f; 
		if (shutOutTimer>0){
			dragY = 0;
			shutOutTimer -= Time.deltaTime;	
		}

		int ii=0;
		int row=0;
		while( yOffset < screenHeight && row<terminate ){

			if (yOffset + tempfloat > 0){

				bool condition = false;
				GUI.color = new Color(1,0,0);
				if (condition) GUI.color = Color.gray;
				
				
				GUI.DrawTexture( new Rect(xoff,yOffset,backWidth,(int) (iconStoreBack.height*scale*butScale)),iconStoreBack);
				
				bool achievUnlocked =false;
				// A row counts as unlocked when its completed flag is positive, or always when
				// debug_shop is set.
				if (achievCompleted[row]>0) achievUnlocked=true;
				if (debug_shop) achievUnlocked=true;
				
				GUI.color = Color.white;
				Color ogt = textStyle.normal.textColor;
				
				// ii advances together with row, so both index the same achievement.
				Texture tex = achievIcons[ii];
				
				// Locked rows swap in the achievUnknown icon, use a black title and get a dark
				// translucent tint for the icon and description.
				if (achievUnlocked){
					textStyle.normal.textColor = Color.white;
				} else {
					tex= achievUnknown;
					textStyle.normal.textColor = Color.black;
				}				
				GUI.Label (new Rect( xoff+yBorder, yOffset+yBorder, backWidth,(int) (iconStoreBack.height*scale*butScale)), new GUIContent (achievNames[ii]), textStyle );
				textStyle.normal.textColor = ogt;
				
				textStyle.normal.textColor = Color.white;
				if (!achievUnlocked){
					GUI.color = new Color(0.3f,0.3f,0.3f,0.8f);
				}
				
				
				// The icon is half the row height at the bottom-left; the description fills the
				// space to its right, e.g. backHeight 96 gives a 48 px icon and a 336 − 2×yBorder
				// wide label.
				int qSize2 = backHeight*4/8; // achiev icon
				GUI.DrawTexture(new Rect(xoff+yBorder, yOffset+backHeight-(yBorder+qSize2), qSize2, qSize2 ),tex);
				textStyle.normal.textColor = new Color(0,0,0,0.6f);
				GUI.Label (new Rect( xoff+qSize2+yBorder*2, yOffset+backHeight-(yBorder+qSize2), qSize2*7-(yBorder*2), qSize2 ), new GUIContent (achievDescrip[ii]), textStyle );
				textStyle.normal.textColor = Color.white;
				GUI.color = Color.white;
				
			}
			ii++;
			row++;
			yOffset += backHeight;
		}
		GUI.EndGroup();
		
		// Same scroll limit as the leaderboard, counted over all achievements.
		int maxScroll = listTopY + halfBackHeight +terminate*backHeight - screenHeight;
		if (maxScroll<0)maxScroll=0;

		if (tch.touchDrag){
			yScrollOff += dragY;
			yScrollOff =Mathf.Clamp( yScrollOff, 0,maxScroll);
		}
					
					
		float butW=Screen.height/20f;
		float butX=5f;
		float butY=5f;
		
		
		GUI.color = new Color(0.5f,0.5f,0.5f,0.5f);
		if (canUsePlayServices)GUI.color = Color.white;
		
		
		int clicks=0;
		if (androidPhone){
			clicks = quickBut2(icon_googlePlay, icon_googlePlay, butX,butY,0.45f,0.45f,false,true);   // play google pad
		}	else {
			clicks = quickBut2(icon_gameCenter, icon_gameCenter, butX,butY,0.45f,0.45f,false,true);
		}
		// Bit 4 of the button result opens the native achievements view when either service is
		// usable.
		if ((clicks&(4))==(4)){
			if (canUseGameCenter || canUsePlayServices) {
				showAchievements();
			}
		}
		return tapIndex;
	}


	// ============ in app purchase ============  in-app purchase ============ in app purchase =============
	// ============ in app purchase ============  in-app purchase ============ in app purchase =============
	// ============ in app purchase ============  in-app purchase ============ in app purchase =============
	public bool checkBought(string productID){
		
		// Scans the store items for the product id and returns true only if a matching item's
		// purchased flag is 1; an unknown id returns false.
		for(int i=0;i<numStoreItems;i++){
			if ( GetStoreKitID(i)==productID ){
				if (storePurchased[i]==1){
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// After a successful store purchase, the items are unlocked and any positive credit (75 for a
	/// single car, 500 for the all-cars pack) goes to the ad plugin when it exists.
	/// </summary>
	public void OnPurchaseOK(string productID){
		
		PlayMenuSound(sound_menuPurchase,1,opt_sound_vol*menuClickVolMult);
		int money=OnPurchaseConfirm(productID);
		if (PLUGINS.m!=null && money>0) PLUGINS.m.giveAdCredit(money);

	}

	/// <summary>
	/// Marks the product bought; a single car also grants ids 6802–6805 and 6807, and the all-cars
	/// pack grants those plus every store item from index 7 except itself. The two branches cannot
	/// both run, because checkCarProductID rejects the pack id.
	/// </summary>
	public int OnPurchaseConfirm(string productID){
		
		int money=0;
		purchaseItem(productID);		
		
		if (checkCarProductID(productID)==true) 
		{ 
			purchaseItem("6802");
			purchaseItem("6803");
			purchaseItem("6804");
			purchaseItem("6805");
			purchaseItem("6807");
			money=75;
		}
		if (productID==productIDallCars){
			purchaseItem("6802");
			purchaseItem("6803");
			purchaseItem("6804");
			purchaseItem("6805");
			purchaseItem("6807");
			money=500;

			for(int i=7;i<storeKitIDs.Length;i++){
				if (GetStoreKitID(i) != productIDallCars)purchaseItem(GetStoreKitID(i));
			}
		}
		
		

		return money;
	}
	
	
	/// <summary>
	/// For example, "6810" maps to car 2 and "6808" to 0; int.Parse throws on a non-numeric id.
	/// </summary>
	public int getCarIDfromProduct(string productID){ // car IDs start at 6808
		
		return int.Parse( productID) - 6808;
	}
	
	/// <summary>
	/// A product is a single car when its number is at least 6808 and it is not the all-cars pack;
	/// e.g. "6802" returns false. Non-numeric ids throw.
	/// </summary>
	public bool checkCarProductID(string productID){
		
		int id = int.Parse( productID);
		
		if (id>=6808){
			if (id==int.Parse(productIDallCars)) return false; // special full car pack
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Marks the first store item with this id purchased, clears its in-progress flag and saves
	/// settings; an id not in the store changes nothing.
	/// </summary>
	private void purchaseItem(string productID){  
		
		for(int i=0;i<numStoreItems;i++){
			if ( GetStoreKitID(i)==productID ){
				storePurchased[i]=1;
			
				storePurchaseInProgress[i]=false;
				
				// Only ids above 6808 give a positive car number, which unlocks downhill; a single
				// car also becomes mod_kit and the car and spoiler models are rebuilt, while the
				// pack changes no model.
				int wcar = getCarIDfromProduct(productID);
				if (wcar>0) {
					bought_car=1;
					unlockDownHill=true;
					if (productID != productIDallCars){
						mod_kit = wcar;
						Debug.Log("purchaseItem() mod_kit="+mod_kit+"  set MOD_KIT="+wcar);
						playerCar.setupCarModel(true);
						if (carSpoiler!=null)carSpoiler.setupWingModel();
					} else Debug.Log("purchaseItem()ALL-CARS PACK");
				}
				SaveSettings();
				return;
			}
		}
		

	}
	
	/// <summary>
	/// Clears every pending-purchase flag without sound or failure timers.
	/// </summary>
	public void clearPurchasing(){ // storeKit call
		for(int i=0;i<numStoreItems;i++){
			storePurchaseInProgress[i] = false;
		}
	}
	/// <summary>
	/// Only items still pending get the 3-second failed timer; others are left alone.
	/// </summary>
	public void OnPurchaseFail(){  
		PlayMenuSound(sound_menuClank,1,opt_sound_vol*menuClickVolMult);
		for(int i=0;i<numStoreItems;i++){
			if (storePurchaseInProgress[i]==true)  {
				storePurchaseInProgress[i]=false;
				storePurchaseFailedTimer[i]=3;
				
			}  
		}
		
		
	}
	
	/// <summary>
	/// A cancel clears every pending flag but sets no failed timer.
	/// </summary>
	public void OnPurchaseCancel(){  
		PlayMenuSound(sound_menuClank,1,opt_sound_vol*menuClickVolMult);
		for(int i=0;i<numStoreItems;i++){
			storePurchaseInProgress[i]=false;
		}
	}
	
	public void NoProducts(){
		canMakePayments=false;
	
	}
	
	public void OnGotProducts(List<StoreKitProduct> productList){
		Debug.Log("got ios products ok");
		canMakePayments=true;
	}
	
	
	public void OnGotProducts(List<GoogleSkuInfo> skus){
		Debug.Log("got droid products ok");
		canMakePayments=true;
	}
	
	
	/// <summary>
	/// The per-item arrays are sized from storeItemNames; storePurchased is reallocated only when
	/// null, so earlier flags survive a reset, and item 0 is always marked bought.
	/// </summary>
	void setupStoreKit(){
		Debug.Log("setupStoreKit() / reset");
		
		canMakePayments=false;
		
		
		numStoreItems = storeItemNames.Length;          
		storePurchaseInProgress = new bool[numStoreItems];
		storePurchaseFailedTimer = new float[numStoreItems];
		lockedTimer = new float[numStoreItems];
		if (storePurchased==null){
			storePurchased = new int[numStoreItems];          
			for(int i=0;i<numStoreItems;i++){storePurchased[i]=0;}
		}
		for(int i=0;i<numStoreItems;i++){
			storePurchaseInProgress[i] = false;
			storePurchaseFailedTimer[i] = 0;
		}
		
		storePurchased[0]=1;
			
		// With no network it returns before the inventory query, so canMakePayments stays false
		// until a product callback sets it.
		if (Application.internetReachability ==  NetworkReachability.NotReachable){
			return;
		}
		
		Debug.Log("GoogleIAB.queryInventory(storeKitIDsDroid) ");
		GoogleIAB.queryInventory( storeKitIDsDroid );
		
		Debug.Log("setupStoreKit() / reset Finished");
		
	}
	
	
	
	// ============ in app purchase ============  in-app purchase ============ in app purchase =============
	// in-app purchase functions
	// ============ in app purchase ============  in-app purchase ============ in app purchase =============
	

	public string getAchievementName(string idstring){
		// Returns the first matching name, or the literal text "null" when the id is unknown.
		for(int i=0;i<numAchievements;i++){
			if (achievIDs[i] == idstring) return achievNames[i];				
		}			
		return "null";
	}
	

	
	/// <summary>
	/// Marks every entry whose id matches, without saving or posting anything.
	/// </summary>
	void RegisterAchiev(string idstring){
		
		for(int i=0;i<numAchievements;i++){
			if (achievIDs[i] == idstring){
				achievCompleted[i]=1;
			}
		}
	
	}
	
	/// <summary>
	/// Offline calls return false without marking anything. An already completed achievement is
	/// skipped unless reSend is set. Otherwise it is marked, posted through achievIDdroid at the
	/// same index when Play services are usable, saved, and the call returns true.
	/// </summary>
	public bool awardAchievement(string idstring, bool reSend=false){
		if (Application.internetReachability ==  NetworkReachability.NotReachable){
			return false;
		}
		
		for(int i=0;i<numAchievements;i++){
			if (achievIDs[i] == idstring){
				if (achievCompleted[i]>0 && !reSend){
					Debug.Log("Already Awarded achievement "+idstring+" "+achievNames[i]);
					return false;
				}
				if (achievCompleted[i]==0){
					Debug.Log("New Awarding achievement "+idstring+" "+achievNames[i]);
				} else {
					Debug.Log("RE- Awarding achievement "+idstring+" "+achievNames[i]);
				}
				achievCompleted[i]=1;
	
				if (canUsePlayServices)gamePostAchievement( achievIDdroid[i]); // for google play game services
				SaveSettings();
				return true;
			}
		}
		Debug.Log("ERROR, couldn't award achievement ID, bad ID or not found in ID list");
		return false;
	}

	/// <summary>
	/// Starts Play Games sign-in; OnPlayerAuthenticated is its success path.
	/// </summary>
	public void setupGameCenterGoogPlay(){
		Debug.Log("--------- PlayGameServices.authenticate() ");
		PlayGameServices.authenticate();
	}
	
	
	/// <summary>
	/// A null player info leaves gotPlayer and the alias untouched; otherwise the name and id are
	/// stored and a leaderboard refresh starts.
	/// </summary>
	public void OnPlayerAuthenticated(){
		Debug.Log("======   OnPlayerAuthenticated()  OK");	
		GPGPlayerInfo playerInfo = PlayGameServices.getLocalPlayerInfo();
		if (playerInfo!=null){

			GCplayerAlias =  playerInfo.name;
			playerIDstring = playerInfo.playerId;

			
			Debug.Log("--------- google play playerInfo.name: "+playerInfo.name);
			Debug.Log("--------- google play playerInfo.playerId: "+playerInfo.playerId);
			Debug.Log("--------- google play playerInfo.title: "+playerInfo.title);
			gotPlayer=true;
			refreshLeaderboards();
		}
		Debug.Log("    gotPlayer=" + gotPlayer + "Alias = "+ GCplayerAlias);
	}
	
	//  gamecenter
	public void OnGotMeta(){
		// Requests the achievements, whose result arrives in OnGotAchievements.
		GameCenterBinding.getAchievements();
	}
	public void OnGotMetaInfo(List<GameCenterAchievementMetadata> achMetadata){
		Debug.Log("gameGotMetaInfo()");
		foreach (GameCenterAchievementMetadata ach in achMetadata) {
			Debug.Log(ach.title);
		}
		Debug.Log("getting achievements");
		GameCenterBinding.getAchievements();
		
	}
	
	public void OnGotAchievements(List<GameCenterAchievement> achievements) {
		
		// The list is kept as is, and each reported id is marked complete locally through
		// RegisterAchiev.
		GCachievements = achievements;
		foreach (GameCenterAchievement achiev in achievements){
			Debug.Log("game received from GameCenter achievIDs"+achiev.identifier);
			RegisterAchiev(achiev.identifier);
		}
		
	}
	
	
	
	// best time only for now
	public void GCpostScore(int newScore) {
		// Scores are in hundredths of a second and are submitted ×10; e.g. 6543 (65.43 s) is sent
		// as 65430.
		Debug.Log("GCpostScore()  leaderboard " + newScore + "  practice=" + practiceMode);	
		//  preview score zero detected.....
		if (newScore<=0){
			Debug.Log("SCORE ERROR ! <=0  NOT POSTING");
			return;
		}
		
		
		// CANT POST, NO NETWORK		
		if (!canUseGameCenter && !canUsePlayServices ) {   
			Debug.Log("canUseGameCenter=FALSE  and canUsePlayServices==FALSE, NOT POSTING SCORE ");
			// A real race that cannot be posted leaves the sendScoreAgain preference set to 1;
			// practice and downhill scores are dropped.
			if (!practiceMode && !downhill){
				Debug.Log("sendScoreAgain = true ");
				PlayerPrefs.SetInt("sendScoreAgain", 1);
			}
			return;
		}
		
		if (practiceMode || downhill) {
			string id = "prac"+practiceStage.ToString();
			if (downhill)id = "downhill";
			
			Debug.Log( "about to report a PRACTICE score for leaderboard stage: "+practiceStage + "  id := "+id);

			

			Debug.Log( "score :- " + newScore );
			if (showNetworkTimer<5)showNetworkTimer=5;
			
			// save local best time, this persists between restarts :-)
			if (PlayerPrefs.HasKey(id)){
				int pscore = PlayerPrefs.GetInt(id);
				if (newScore < pscore) { // we have faster time
					PlayerPrefs.SetInt(id, newScore);
				}
			} else { 
				PlayerPrefs.SetInt(id , newScore);
			}

			if (downhill){
				Debug.Log( "PlayGameServices.submitScore, downhill:- " + newScore );
				PlayGameServices.submitScore(droid_downHill_LB_ID, newScore*10);
			}
			else if (practiceMode){
				// Only practice stages 0–2 have a board id; higher stages keep just the local
				// best.
				if (practiceStage<3){
					id = droid_practice_LB_ID[practiceStage];
					PlayGameServices.submitScore(id, newScore*10);
				}
			}
		} else { // REALRACE	
			if (showNetworkTimer<5)showNetworkTimer=5;
			Debug.Log( "about to report a score for leaderboard category:  pp= " + leaderBoardID);
	
		
			Debug.Log( "score :- " + newScore );
	
			// save local best time, this persists between restarts :-)
			if (PlayerPrefs.HasKey(leaderBoardID)){
				int pscore = PlayerPrefs.GetInt(leaderBoardID);
				if (newScore < pscore) { // we have faster time
					PlayerPrefs.SetInt(leaderBoardID, newScore);
				}
			} else {
				PlayerPrefs.SetInt(leaderBoardID, newScore); 
			}

			Debug.Log( "PlayGameServices.submitScore, :- " + newScore );
			// Real races are kept locally under leaderBoardID but always submitted to droid_LB_ID.
			PlayGameServices.submitScore(droid_LB_ID, newScore*10);
		}
		
		
	}

	// 0.01 seconds, for iOS and droid
	public void getPlayerRank(){
		// Does nothing until a player is known; otherwise it requests the player's all-time score
		// and keeps the network indicator up for at least 10.
		if (gotPlayer){
			PlayGameServices.loadCurrentPlayerLeaderboardScore( droid_LB_ID, GPGLeaderboardTimeScope.AllTime);
			Debug.Log("GP loadCurrentPlayerLeaderboardScore()  LB_ID = "+droid_LB_ID + "   playerID="+playerIDstring);
			if (showNetworkTimer<10)showNetworkTimer=10;
		}
		
	}
	
	
	public void refreshLeaderboards(){//iOS and droid
		
		Debug.Log("                       ---------refreshLeaderboards()---------");
		// Both flags are cleared before the request and again at the end, so they are false when
		// this returns.
		gotLeaderboard=false;
		gotPlayerRank=false;
		
		if (PlayGameServices.isSignedIn()){
			Debug.Log("PlayGameServices = true");
			
			if (gotPlayer){
				
				// request rank etc, then we can do the leaderboard query
				Debug.Log("gotPlayer = true,  getPlayerRank()");
				gotPlayerRank=false;
				getPlayerRank();   
				
			} else {
				Debug.Log("gotPlayer = false");
			}
		} else {
			Debug.Log("canUse Game Services (leaderboards)= false");
		}
		
		
		gotLeaderboard=false;
		gotPlayerRank=false;
		
	}
	
	
	
	public void showLeaderboardNative(){
		Debug.Log("showLeaderboardNative() (native) button");
		if (showNetworkTimer<10)showNetworkTimer=10;
		PlayGameServices.showLeaderboard(droid_LB_ID); // new native plugin call to get posts
	}
	public void showPracticeLeaderboardNative(){
		Debug.Log("showPracticeLeaderboardNative() (native) button");
		if (showNetworkTimer<5)showNetworkTimer=5;
		string lbid = "prac"+practiceStage.ToString();
		// Stage 3 maps to the downhill board; the other stages index droid_practice_LB_ID, so the
		// "prac" text is always replaced.
		if (practiceStage==3){
			lbid = droid_downHill_LB_ID;
			
		} else {
			lbid = droid_practice_LB_ID[practiceStage];
		}
		Debug.Log("lbid = " + lbid);
		
		Debug.Log("showing leaderboard now. calling PlayGameServices.showLeaderboard(lbid)");
		
		PlayGameServices.showLeaderboard(lbid); // new native plugin call to get posts
	}
		
	
	public void OnGotPlayerScoreFailed() {
		Debug.Log("OnGotPlayerScoreFailed() no leaderboard data for this player, or LB unreadable, or not ranked");
		gotPlayerRank=false;
	}
	public void OnPostScoreOK() {
		Debug.Log("OnPostScoreOK() to GC/GP leaderboard");
		
		// A confirmed post marks the ghost upload as pending and asks for the rank again, which
		// leads back through OnGotPlayerRank.
		waitPostRace=true;
		gotPlayerRank=false;
		getPlayerRank();
	}
	
	
	public void SaveMyGhostRaceToServer() {
		
		Debug.Log("================  SaveMyGhostRaceToServer() ================ playerAlias= " + GCplayerAlias);

		
		// Nothing is sent without an alias; only the status text changes.
		if (GCplayerAlias != string.Empty) {
	
			if (Application.internetReachability ==  NetworkReachability.NotReachable){
				Debug.Log("SaveMyGhostRaceToServer INTERNET NOT REACHABLE, exiting !");
				newBestRace =false;
				waitPostRace=false;
				
				// When offline, the saveGhostRaceAgain preference is set and both flags are
				// cleared before returning.
				PlayerPrefs.SetInt("saveGhostRaceAgain",1);
				return;
			}
			
			// Only best times strictly between 10 and 1,000,000 hundredths are uploaded; the text
			// form is built from seconds.
			if (mod_besttime>10 && mod_besttime<1000000 ){
	 			Debug.Log("SaveMyGhostRaceToServer SENDING RACE TO SQL DB ! time="+mod_besttime);
				
				string tim = getTimeText( 0.01f*mod_besttime , false);
				
				if (hsManager!=null) {
					if (showNetworkTimer<10)showNetworkTimer=10;
					StartCoroutine( hsManager.PostScores(GCplayerAlias, mod_besttime, tim, mod_bestrace) );
				} else {
					Debug.LogError("hsManager = null, cant send race to server");
					
					
				}
				
	
				
			}
			
		} else {
			Debug.Log("============== no GC/GPGS playerAlias !!!!!!!!!!!!!!!!! OHHH NOOO !!! ============");
			statusText = "no GC/GPGS playerAlias!";
		}
		// Both flags end cleared on every path that reaches here.
		newBestRace =false;
		waitPostRace=false;
		
	}
	
	
	
	public void OnGotScoresFailed(){ 
	
		Debug.Log("OnGotScoresFailed()         no leaderboard read                   gotLeaderboard = false");
		gotLeaderboard=false;
		gotPlayerRank=false;
		
	}
	
	
	
	
	
	// useless for iOS, because game center returns the player's zero score , so sometimes we are rank 0, seemingly derp
	// convenient for google play returns rank -1 if a score hasn't been posted yet.
	// ignore zero ranks here, then. If we have a real rank , we know we have posted a score already, and its definitly on the leaderboard.
	public void OnGotPlayerRank(int rank) {
		
		// A rank of -1 with no leaderboard yet still fetches the board; once a rank is accepted,
		// repeat calls leave early until gotPlayerRank is cleared again.
		Debug.Log("Enter OnGotPlayerRank() rank="+rank);
		

		if (rank==-1 && !gotLeaderboard){
			Debug.Log("OnGotPlayerRank FALIED (maybe no score posted yet) try get leaderboards anyway");
			getMainLeaderboard();
			return;
		}
		
		if (gotPlayerRank){
			Debug.Log("EXIT early OnGotPlayerRank()");
			return;
		}
		
		gotPlayerRank=true;
		
		// Requires an object named CLOUD-SCRIPTS with a GPGSEventListener child, whose gcScore is
		// read here.
		GPGSEventListener comp = GameObject.Find("CLOUD-SCRIPTS").GetComponentInChildren<GPGSEventListener>() ;
		gcScore = comp.gcScore;
		Debug.Log("OnGotPlayerRank() rank =" + rank);
		playerRank = rank;
		
		
		
		
		newBestRace =false;
		waitPostRace=false;
		
		
		// gcScore is in thousandths, so /10 gives hundredths; e.g. 654300 becomes 65430, and a
		// local best of 65000 would be posted again.
		if (gcScore>100 && mod_besttime<(gcScore/10) && mod_besttime>100) {
			Debug.Log("detected local score ("+mod_besttime+") better than GC leaderboard score("+(gcScore/10)+").. sending score again, to try and sync");
			if (showNetworkTimer<10)showNetworkTimer=10;
			GCpostScore(mod_besttime);
		}
		
		int p1=1;
		int p2=50;
		
		getMainLeaderboard();
		
		Debug.Log("EXIT OK OnGotPlayerRank()");
	}
	
	void getMainLeaderboard(){
		
		int p1=1;
		int p2=50;
		
		Debug.Log("GP getMainLeaderboard()  calling PlayServices.retrieveScores("+p1+" "+p2);
		// Loads the all-time main board; p1 and p2 appear only in the log.
		PlayGameServices.loadScoresForLeaderboard (droid_LB_ID, GPGLeaderboardTimeScope.AllTime, false, false);
		if (showNetworkTimer<10)showNetworkTimer=10;
		
	}
	
	public void OnGotScoresDroid(List<GPGScore> scores) {
		Debug.Log("======= OnGotScoresDroid()  leaderboard read OK     gotLeaderboard = true");
		gotLeaderboard = true;
		scoreListGP = scores;
		
		float worstTime=0;
		foreach (GPGScore sc in scores){
			// Each score is in the service's ×10 units, so 0.001 × value gives seconds, and the
			// largest is kept as the worst time.
			float t = 0.001f*sc.value;
			if (t > worstTime) worstTime = t;
		}

		// A slowest time under 300 s, or an empty list, becomes 600 s, and Min caps larger values
		// at 600; e.g. 250 → 600, 420 → 420, 900 → 600.
		if (worstTime<300) worstTime=600;
		
		leadboardWorstTime = Mathf.Min(worstTime, 600);
		leadboardCutOffTime = leadboardWorstTime;
		
		// The cut-off stays at 600 while the list received holds fewer than 100 entries.
		if   (scores.Count<100) {
			leadboardCutOffTime = 600;			
		}	
		
	}
	
	
	
	/// <summary>
	/// Game Center values are in hundredths, hence 0.01; when the friendsOnly field is set the scan
	/// is skipped, so the worst time falls back to 600.
	/// </summary>
	public void OnGotScores(List<GameCenterScore> scores) { // iOS DELEGATE
		Debug.Log( "OnGotScores()  leaderboard read OK     gotLeaderboard = true" );
		gotLeaderboard = true;
		scoreList = scores;
		
		float worstTime=0;
		if (!friendsOnly){
			foreach (GameCenterScore sc in scoreList){
				float t = 0.01f*sc.value;
				if (t > worstTime) worstTime = t;
			}
		} 
		
		if (worstTime<300) worstTime=600;
		
		leadboardWorstTime = Mathf.Min(worstTime, 600);
		leadboardCutOffTime = leadboardWorstTime; 
		if  ( scoreList.Count<100) {
			leadboardCutOffTime = 600;			
		}
		
	}




	
	public void showAchievements(){
		Debug.Log("PlayGameServices.showAchievements()");
		PlayGameServices.showAchievements();
	}
	
	public void GCresetAchievements(){
		GameCenterBinding.resetAchievements();
	}
	
	/// <summary>
	/// A percent of 0 unlocks the achievement; any other value increments it by 100 steps, whatever
	/// the percent given.
	/// </summary>
	public void gamePostAchievement(string achievID, int percentComplete=0){
		Debug.Log( " ----------  sending Achievement :" + achievID + " percentComplete: " +  percentComplete );
		
		if (showNetworkTimer<10)showNetworkTimer=10;
		Debug.Log("----------   sent !");
		
		if (percentComplete==0){
			PlayGameServices.unlockAchievement(achievID,true);
		}else{
			PlayGameServices.incrementAchievement( achievID, 100 );
		}
		
	}

}
