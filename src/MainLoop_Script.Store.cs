/*
 * Draws the store, achievements and leaderboard screens with Unity's immediate-mode GUI each frame
 * and acts on touches and button presses. Each render method first draws its screen's content,
 * then the shared header; the header's exit button, or a pending back press, makes it return true,
 * and the caller then returns the game to state 0. The store list draws a scrollable column of
 * item rows down the right edge of the screen. In that list, buy buttons start platform purchases
 * and tuning sliders write the mod_ fields. The scroll offset, the description-panel timer and the
 * per-item status timers are fields, so they carry over between frames. The quickBut helpers clamp
 * a texture inside a 3-pixel screen border, draw it, and return the touch checker's bit flags,
 * with 0 meaning not pressed.
 */
using UnityEngine;
using System.Xml.Serialization;

public partial class MainLoop_Script : MonoBehaviour {

    //helper function for quick reusable buttons to display on screen
    int quickBut2(Texture tex, Texture texTouch, float x, float y, float sx, float sy, bool center, bool touchable)
    {
        if( tex == null ){ return 0; }
        int scrX = Screen.width;
        int scrY = Screen.height;
        // Size is the texture's pixel size times the per-axis scale and the global butScale, e.g.
        // a 200-pixel-wide texture with sx 1 and butScale 1.5 gives w 300.
        float w = tex.width * sx * butScale;
        float h = tex.height * sy * butScale;
                
        // With center set, x and y give the middle of the button rather than its top-left corner.
        if( center ){ x -= (w/2); y -= (h/2); }
        float border = 3;
        // Keeps the button 3 pixels inside the screen, e.g. on an 800-wide screen a 200-wide
        // button at x 700 moves to 597; the right-edge check runs second, so it wins when the
        // button is wider than the screen.
        if( x < border ){ x = border; }
        if( (x+w) > (scrX - border) ){ x = scrX - (border + w); }
        if( y < border ){ y = border; }
        if( (y+h) > (scrY - border) ){ y = scrY - (border + h); }
        GUI.DrawTexture(new Rect(x, y, w, h), tex);
        // Touch is tested against the clamped rect, so the hit area matches what was drawn; a
        // nonzero result draws the pressed texture over the plain one.
        if( touchable && tch != null ){
            int res = tch.checkTouch(x, y, w, h, 10);
            if( res == 0 ){ GUI.DrawTexture(new Rect(x, y, w, h), tex); }
            else { GUI.DrawTexture(new Rect(x, y, w, h), texTouch); }
            return res;
        }else{
            // Without touch the plain texture is drawn and 0 is returned, which callers read as
            // not pressed.
            GUI.DrawTexture(new Rect(x, y, w, h), tex); return 0;
        }
    }
    //quickButton with touch area and dynamic sizing
    int quickBut2(Texture tex, Texture texTouch, float x, float y, bool center, float wx, float wy)
    {
        // Unlike the overload above, there is no per-axis scale, touch is checked whenever a
        // checker exists, and 12 rather than 10 is passed as checkTouch's last argument.
        if( tex == null ){ return 0; }
        int scrX = Screen.width;
        int scrY = Screen.height;
        float w = tex.width * butScale;
        float h = tex.height * butScale;

        if( center ){ x -= (w/2); y -= (h/2); }
        float border = 3;
        if( x < border ){ x = border; }
        if( (x+w) > (scrX - border) ){ x = scrX - (border + w); }
        if( y < border ){ y = border; }
        if( (y+h) > (scrY - border) ){ y = scrY - (border + h); }
        GUI.DrawTexture(new Rect(x, y, w, h), tex);
        if( tch != null ){
            int res = tch.checkTouch(x, y, w, h, 12);
            if( res == 0 ){ GUI.DrawTexture(new Rect(x, y, w, h), tex); }
            else { GUI.DrawTexture(new Rect(x, y, w, h), texTouch); }
            return res;
        }else{
            GUI.DrawTexture(new Rect(x, y, w, h), tex); return 0;
        }
    }
    //quickbutton with touch optional
    int quickBut(Texture tex, float x, float y, float sx, float sy, bool center, bool touchable)
    {
        if( tex == null ){ return 0; }
        int scrX = Screen.width;
        int scrY = Screen.height;
        float w = tex.width * sx * butScale;
        float h = tex.height * sy * butScale;
        
        if( center ){ x -= (w/2); y -= (h/2); }
        float border = 3;
        if( x < border ){ x = border; }
        if( (x+w) > (scrX - border) ){ x = scrX - (border + w); }
        if( y < border ){ y = border; }
        if( (y+h) > (scrY - border) ){ y = scrY - (border + h); }
        // Only the plain texture is drawn here, with no pressed variant; the raw checkTouch flags
        // are returned only when touchable is set and a checker exists.
        GUI.DrawTexture(new Rect(x, y, w, h), tex);
        if( touchable ){
            if( tch != null ){
                return tch.checkTouch(x, y, w, h, 10);
            }else{
                return 0;
            }
        }else{
            return 0;
        }
    }
    //draw header for srore Screens
    bool drawStoreHeader(string titleText)
    {
        float scq = 1;
        int res = 0;
        float gx, gy;
        int x, y;
        int scrX = Screen.width;
        int scrY = Screen.height;
        string oldMenu = "Garage";

        // The header sits flush against the right screen edge, 6 scaled pixels down, tinted grey.
        gx = iconStoreHeader.width * scq * butScale;
        gy = iconStoreHeader.height * scq * butScale;
        x = scrX - (int)gx;
        y = (int)(6 * butScale);
        GUI.color = Color.grey;
        GUI.DrawTexture(new Rect(x, y, (int)gx, (int)gy), iconStoreHeader);

        //show title
        float xx = scrX - (gx*0.5f);
        int headerW = (int)(gx) ; int headerX = x; float headerH = gy;
        GUI.color = Color.white;
        gx = iconStoreTitle.width * scq * butScale;
        gy = iconStoreTitle.height * scq * butScale;
        // The title is placed a fifth of the way into the header and 6/20 down its height, e.g. a
        // 400-wide, 100-high header puts it 80 pixels in and 30 down.
        x = headerX + (headerW*4/20); y = (int)headerH*6/20;
        textStyle.normal.textColor = Color.black;
        //nice black outline trick
        GUI.Label(new Rect(x+2, y-2, 250, 35), titleText, textStyle);
        GUI.Label(new Rect(x+2, y+2, 250, 35), titleText, textStyle);
        GUI.Label(new Rect(x-2, y+2, 250, 35), titleText, textStyle);
        //very important note; always set back to OnGUI default of white text
        textStyle.normal.textColor = Color.white;
        //finally draw the white on red text
        GUI.Label(new Rect(x, y, 350, 35), titleText, textStyle);

        //allow exit back to main menu
        x = (int)(scrX - iconStoreTitle.width * scq * butScale + 429*butScale );
        y = 0;
        scq = 1;
        res = quickBut(iconStoreExit, x, y, scq, scq, false, true);
        // Bit 1 of the touch flags marks a press; pressBack is cleared so one back request exits
        // once, and clearPurchasing runs before the caller leaves.
        if( pressBack || (res & 1) == 1 ) {
            pressBack = false;
            clearPurchasing();
            return true;
        }
        return false;
    }

    void drawStoreBackdrop()
    {
        float scq = 1;
        int res = 0;
        float gx, gy;
        int x, y;
        bool pan = false;
        int scrX = Screen.width;
        int scrY = Screen.height;

        gx = iconStoreBack.width * scq * butScale;
        gy = iconStoreBack.height * scq * butScale;
        // Tiles the row background down the right column from 93 scaled pixels, tinted red;
        // maxVert is enough tiles to cover the screen, e.g. 768 high with 200-high tiles gives 4,
        // and the loop also stops once a tile starts below the screen.
        int maxVert = 1 + (scrY / (int)gy);
        x = scrX - (int)gx;
        y = (int)(93 * butScale);
        for(int k=0; k<maxVert; k++){
            GUI.color = Color.red;
            GUI.DrawTexture(new Rect(x, y, (int)gx, (int)gy), iconStoreBack);
            y += (int)gy;
            if( y > scrY ){ break; }
        }
        GUI.color = Color.white;
    }

    string getDescripText()
    {
        // Both lookups are bounded by storeKitImages.Length, so storeItemNames and storeKitDescrip
        // must be at least that long; -1 or an out-of-range item gives an empty string, otherwise
        // the name, a blank line, then the description.
        if( shopDescripItem < 0 ){ return string.Empty; }
        if( shopDescripItem >= storeKitImages.Length ){ return string.Empty; }
        string res = storeItemNames[shopDescripItem] + "\n\n";
        res += storeKitDescrip[shopDescripItem];
        return res;
    }

    Texture2D getDescripImage()
    {
        // Same bounds as getDescripText; null makes the caller skip image drawing and give the
        // whole panel to text.
        if( shopDescripItem < 0 ){ return null; }
        if( shopDescripItem >= storeKitImages.Length ){ return null; }
        return storeKitImages[shopDescripItem];
    }

    int drawStoreItems()
    {
        #region shop item setup
        int res = -1;
        float scq = 1;
        int touchType = 0;
        float gx, gy;
        int x, y;
        bool pan = false;
        int scrX = Screen.width;
        int scrY = Screen.height;
        // Inner padding is 16 scaled pixels, halved on screens under 500 wide.
        int bord = (int)(16*butScale);
        if( Screen.width < 500 ){ bord /= 2; }
        gy = iconStoreHeader.height * scq * butScale;
        // Rows start at 16/20 of the header height, e.g. 80 for a 100-high header.
        int yHead = (int)gy*16/20;
        gx = iconStoreBack.width * scq * butScale;
        gy = iconStoreBack.height * scq * butScale;
        int stepSize = (int)gy;
        int maxIcons = 8; //considered, but more flexible to just use array length
        // One row per storeIcons entry; the same index reads storePurchased, storeItemNames and
        // the per-item timers, so those arrays must be at least this long.
        maxIcons = storeIcons.Length; //total items in store, not just shop icons
        // Slider thickness is a quarter of the row height.
        int barSize = (int)gy/4 ;
        //
        x = scrX - (int)gx;
        y = yHead - (int)yScrollOff;
        int panY = 0;
        // While shopDescripTimer runs, a description panel for shopDescripItem is drawn at the top
        // left; that item must be a valid index, since storeKitYpercent is read with it.
        if( shopDescripTimer > 0 ){
            int dx = scrX - ((int)gx + 10);
            int dy;
            GUIStyle style = textSmallStyle;
            if( Screen.width > 1200 ){ 
                style = textStyle;
                dx = 850;
                gx *= 0.85f;
            }else{
                dx = 450;
            }
            // Panel width is capped just under half the screen, e.g. on an 800-wide screen 450
            // becomes 395.
            if( dx > (scrX / 2) - 5 ){ dx = (scrX / 2) - 5; }
            // Height is 1.55 times the width scaled by the item's percentage, e.g. 395 wide at 80
            // percent gives 489.
            dy = (int)(dx * 1.55f * storeKitYpercent[shopDescripItem] / 100f);
            if( Screen.width > 1300 ){ dy = (dy * 95)/100; }
            // yy lifts the panel off screen: in the first second after opening it falls from dy to
            // 0, and in the last second it grows back to dy, so the panel slides in and out.
            float yy = 0; if( shopDescripTimer < 1 ){ yy = (1 - shopDescripTimer) * dy; }
            if( shopDescripTimer > (descripTime-1) ){ yy = (shopDescripTimer - (descripTime-1)) * dy; }
            shopDescripTimer -= Time.deltaTime;
            gx = iconStoreBack.width * scq * butScale;
            GUI.color = Color.red;
            Rect rectLabel = new Rect(5, -68-yy, dx, dy);
            GUI.Label(rectLabel, string.Empty, customOptionsMenu);
            // Tapping the panel (bit 1) cuts the timer to 1 second so it begins sliding out at
            // once.
            touchType = tch.checkTouch(rectLabel.x, rectLabel.y, rectLabel.width, rectLabel.height, 0);
            if( (touchType & 1) == 1 ){ shopDescripTimer = 1f; }
            GUI.color = Color.white;
            string textOut = getDescripText();
            Texture2D imageOut = getDescripImage();
            if( imageOut != null ){
                float imx = imageOut.width * 1.25f * scq * butScale;
                float imy = imageOut.height * 1.25f * scq * butScale;
                // The image sits 80 pixels below the panel top at 1.25x scale, and the text rect
                // is moved below it and shortened by the same amount.
                Rect rimg = new Rect(rectLabel.x+10, rectLabel.y+80, imx, imy);
                GUI.DrawTexture(rimg, imageOut);
                rectLabel.y += imy+10;
                rectLabel.height -= imy + 10;
            }
            rectLabel = new Rect(rectLabel.x+5, rectLabel.y+80, rectLabel.width-10, rectLabel.height-10);
            // The style's text colour is saved and restored because the same style object is used
            // for other labels.
            Color txtClr = style.normal.textColor;
            style.normal.textColor = Color.white;
            GUI.Label(rectLabel, new GUIContent(textOut), style);
            style.normal.textColor = txtClr;
            // When the timer runs out the item is reset to -1, so the text and image getters
            // return empty.
            if( shopDescripTimer <= 0 ){ shopDescripItem = -1; }
        }
        GUI.color = Color.white;
        // Rows are drawn inside a GUI group covering the right column below the header; inside it
        // x starts at 0 and y is shifted up by the scroll offset.
        Rect rLabelGrp = new Rect(x, yHead, (int)gx, scrY-yHead+1);
        GUI.BeginGroup(rLabelGrp);
        x = 0;
        y = -(int)yScrollOff;
        // Half the raw vertical drag becomes this frame's scroll step; while shutOutTimer runs
        // after a slider change, the step is zeroed so dragging a slider does not scroll the list.
        float ySlide = tch.dragRaw.y / 2f;
        if( shutOutTimer > 0f ){
            ySlide = 0f;
            shutOutTimer -= Time.deltaTime;
        }

        #endregion
        int k = 0;
        // The loop ends at the first row starting below the screen or after the last item; rows
        // wholly above the top are skipped but still advance y and k, so k stays equal to i.
        for(int i=0; y<scrY && i<maxIcons; i++){
            if( y+gy > 0 ){  //else dont bother
                bool drawLock = false;
                bool dispLocked = false;
                bool purchasable = false;
                bool purchased = false;
                if( storePurchased[i] > 0 ){ purchased = true; }
                // Only items 2 to 6 are purchasable here and show a lock until bought; debug_shop
                // removes the lock and marks every item purchased.
                if( i > 1 && i < 7 ){ purchasable = true;
                    if( !purchased && !debug_shop ){ drawLock = true; }
                }
                if( debug_shop ){ purchased = true; }
                // Items whose kit ID is "future" show the lock even when purchased.
                if( GetStoreKitID(i) == "future" ){ dispLocked = true; }
                Color clrCust = new Color(1f,0.35f,0f);
                // Rows are banded by colour: red for items 0 and 1, orange for the purchasable
                // ones, amber for the rest.
                if( i < 2 ){ clrCust = Color.red; }
                if( i>6 ){ clrCust = new Color(1f, 0.75f, 0f); }
                GUI.color = clrCust;
                GUI.DrawTexture(new Rect(x, y, (int)gx, (int)gy), iconStoreBack);
                //
                touchType = tch.checkTouch(x+rLabelGrp.x, y+rLabelGrp.y, gx, gy, 2f);
                // Bit 4 opens this item's description; tapping the item already shown, once it has
                // been open over 5 seconds, resets it to fully shown with descripTime-1 left,
                // skipping the slide-in; earlier taps change nothing.
                if( (touchType & 4) == 4 ){
                    if( shopDescripItem == i && shopDescripTimer > 0 ){
                        if( shopDescripTimer < (descripTime - 5) ){ shopDescripTimer = descripTime - 1; }                        
                    }else{
                        shopDescripTimer = descripTime;
                        shopDescripItem = i;
                    }
                    tch.touchTapDelay = 0.3f;
                    tch.touchUp = false;
                }
                GUI.color = Color.white;
                bool purchaseWait = false;
                if( storePurchaseInProgress[i] ){ purchaseWait = true; }
                Color tclr = textStyle.normal.textColor;
                // Status text has a priority order: purchase in progress, then a failed purchase
                // while its timer runs, then the lock hint, else the item name in black until
                // purchased.
                if( purchaseWait ){
                    textStyle.normal.textColor = Color.green;
                    GUI.Label(new Rect(x+bord, y+bord, (int)gx, (int)gy), new GUIContent("Purchasing..."), textStyle);
                }else if( storePurchaseFailedTimer[i] > 0 ){
                    storePurchaseFailedTimer[i] -= Time.deltaTime;
                    textStyle.normal.textColor = Color.red;
                    GUI.Label(new Rect(x+bord, y+bord, (int)gx, (int)gy), new GUIContent("Purchase Failed."), textStyle);
                }else if( lockedTimer[i] > 0 ){
                    lockedTimer[i] -= Time.deltaTime;
                    textStyle.normal.textColor = Color.white;
                    GUI.Label(new Rect(x+bord, y+bord, (int)gx, (int)gy), new GUIContent("Buy a car to unlock"), textStyle);                  
                }else{
                    if( purchased ){ textStyle.normal.textColor = Color.white; }
                    else { textStyle.normal.textColor = Color.black; }
                    GUI.Label(new Rect(x+bord, y+bord, (int)gx, (int)gy), new GUIContent(storeItemNames[k]), textStyle);
                }
                textStyle.normal.textColor = tclr;
                // The icon is half the row height, e.g. 80 for a 160-high row, placed bottom-left
                // inside the padding; unpurchased icons are greyed.
                int icl = (int)gy*4/8;
                if( purchased ){ GUI.color = Color.white; } else { GUI.color = Color.grey; }
                GUI.DrawTexture(new Rect(x+bord, y+(int)gy-(bord+icl), icl, icl), storeIcons[k]);
                GUI.color = Color.white;
                // Locked and "future" items get a lock button that only plays a clank; for locked
                // purchasable items it also shows the unlock hint for 4 seconds.
                if( drawLock || dispLocked ){
                    Rect rectBut = new Rect(x+(int)gx-(bord+icl), y+(int)gy/2-icl/2, icl, icl);
                    if( GUI.Button(rectBut, icon_locked, customPurchaseButton) ){
                        PlayMenuSound(sound_menuClank, 1f, 1f);
                        if( drawLock ){ lockedTimer[i] = 4f; }
                    }
                }else if( !(purchased || purchaseWait || storePurchaseFailedTimer[i] > 0) ){
                    // The buy button pulses, with brightness and alpha swinging between 0.5 and
                    // 1.0 on a sine of real time times 3.
                    float flash = 0.75f + (Mathf.Sin(Time.realtimeSinceStartup*3)*0.25f);
                    GUI.color = new Color(flash,flash,flash,flash);
                    Rect rectBut = new Rect(x+(int)gx-(bord+icl), y+(int)gy/2-icl/2, icl, icl);
                    // Pressing buy marks the item in progress, which hides the button and shows
                    // "Purchasing..." until that flag is cleared; it also turns off iCade input
                    // and starts the purchase by kit ID; without payments the icon is drawn with
                    // no button.
                    if( canMakePayments || debug_shop ){
                        if( GUI.Button(rectBut, icon_purchase, customPurchaseButton) ){
                            PlayMenuSound(sound_menuAccept, 1f, 1f);
                            storePurchaseInProgress[i] = true;
                            iCadeBinding.setActive(false);
                            Debug.Log("Purchase Button pressed, store ID="+GetStoreKitID(i));
                            PLUGINS.m.makePurchase(GetStoreKitID(i));
                        }
                        GUI.color = Color.white;
                    }else{
                        Debug.Log("Purchase Button pressed, BUT canMakePayments="+canMakePayments);
                        GUI.DrawTexture(rectBut, icon_purchase);
                        GUI.color = Color.white;
                    }
                }
                GUIStyle fullSelect = customFullSizeSelect;
                // The half-size selection style is used below 800 pixels wide.
                if( Screen.width < 800 ){ fullSelect = customHalfSizeSelect; }
                #region mods and kits
                // Purchased items get tuning controls chosen by kit ID; the colour, spoiler, tire
                // and differential controls only appear when the current car's carScript allows
                // that tuning.
                if( purchased ){
                    textStyle.normal.textColor = Color.black;
                    switch( GetStoreKitID(i) ){
                        case "color":
                            if( playerCar.carScript.tunePaint ){
                                textStyle.normal.textColor = Color.black;
                                GUI.Label(new Rect(x+(gx/4), y+(gy*2/5), (int)gx, (int)gy), new GUIContent("Color"), textStyle);
                                GUI.Label(new Rect((x+gx*5/8), y+(gy*2/5), (int)gx, (int)gy), new GUIContent("Light"), textStyle);
                                float newHue = GUI.HorizontalSlider( new Rect(x + gx/4, y+(int)gy-(barSize+bord), gx/3, barSize), mod_hue, 0f, 1f, sliderStyle, thumbStyle);
                                float newBright = GUI.HorizontalSlider( new Rect(x + gx*5/8, y+(int)gy-(barSize+bord), gx/3, barSize), mod_bright, 0f, 1f, sliderStyle, thumbStyle);
                                // A moved slider zeroes this frame's scroll and blocks drag
                                // scrolling for 0.25 s; then the car body, and the spoiler if
                                // found, are sent SetVehicleColor so the new colour shows.
                                if( newHue != mod_hue ){
                                    //prevent from slider slipping, and disables store sliding for extra precison
                                    ySlide = 0;
                                    shutOutTimer = 0.25f;
                                    mod_hue = newHue;
                                    GameObject t = GameObject.Find("PlayerCarEmpty");
                                    t.SendMessageUpwards("SetVehicleColor");
                                    GameObject o = GameObject.Find("PlayerCarSpoiler");
                                    if( o != null ){
                                        o.SendMessageUpwards("SetVehicleColor");
                                    }
                                }
                                if( newBright != mod_bright ){
                                    ySlide = 0;
                                    shutOutTimer = 0.25f;
                                    mod_bright = newBright;
                                    GameObject t = GameObject.Find("PlayerCarEmpty");
                                    t.SendMessageUpwards("SetVehicleColor");
                                    GameObject o = GameObject.Find("PlayerCarSpoiler");
                                    if( o != null ){
                                        o.SendMessageUpwards("SetVehicleColor");
                                    }
                                }
                            }
                        break;
                        case "steering":
                            GUI.Label(new Rect(x+(gx/4), y+(gy*2/5), (int)gx, (int)gy), new GUIContent("Slow"), textStyle);
                            GUI.Label(new Rect((x+gx*15/20), y+(gy*2/5), (int)gx, (int)gy), new GUIContent("Quick"), textStyle);
                            float newRack = GUI.HorizontalSlider( new Rect(x + gx/4, y+(int)gy-(barSize+bord), gx*5/8, barSize), mod_rack, 0f, 1f, sliderStyle, thumbStyle);
                            if( newRack != mod_rack ){
                                ySlide = 0;
                                shutOutTimer = 0.25f;
                                mod_rack = newRack;
                            }
                            break;
                        case "6802":
                            if( playerCar.carScript.tuneSpoiler ){
                                GUI.Label(new Rect(x+(gx/4), y+(gy*2/5), (int)gx, (int)gy), new GUIContent("Speed"), textStyle);
                                GUI.Label(new Rect((x+gx*15/20), y+(gy*2/5), (int)gx, (int)gy), new GUIContent("Grip"), textStyle);
                                float newSpoiler = GUI.HorizontalSlider( new Rect(x + gx/4, y+(int)gy-(barSize+bord), gx*5/8, barSize), mod_spoiler, 0f, 1f, sliderStyle, thumbStyle);
                                if( newSpoiler != mod_spoiler ){
                                    ySlide = 0;
                                    shutOutTimer = 0.25f;
                                    mod_spoiler = newSpoiler;
                                    SetSpoilerAngle();
                                }
                            }
                            break;
                        case "6803":
                            if( playerCar.carScript.tuneTires ){
                                string[] texts = new string[]{ "Slick", "Road", "Dirt"};
                                // The tire choice is an index 0 to 2 into Slick, Road and Dirt.
                                int newTire = GUI.SelectionGrid( new Rect(x+(gx/5), y+(int)gy-((barSize*2)+bord), gx*6/8, barSize*2 ), mod_tire, texts, texts.Length, fullSelect);
                                if( newTire != mod_tire ){
                                    mod_tire = newTire;
                                }
                            }
                            break;
                        case "6809":
                        case "6810":
                        case "6811":
                        case "6812":
                        case "6813":
                        case "6814":
                        case "6815":
                        case "6816":
                        case "6817":
                        case "6819":
                        case "6820":
                        case "6821":
                            // Each car kit toggles mod_kit: selecting sets it to this product's
                            // car ID, selecting the active one resets it to 0, and either way the
                            // car model and any spoiler wing are rebuilt.
                            string txt = "Select";
                            string currID = GetStoreKitID(i);
                            int carID = getCarIDfromProduct(currID);
                            if( carID == mod_kit ){
                                txt = "De-Select";
                            }
                            if( GUI.Button(new Rect(x+(gx/5), y+(int)gy-((barSize*2)+bord), gx*6/8, barSize*2 ), txt, fullSelect) ){
                                if( carID == mod_kit ){
                                    mod_kit = 0;
                                }else{
                                    Debug.Log("drawStoreItems() mod_kit="+mod_kit+"  set MOD_KIT="+carID);
                                    mod_kit = carID;
                                }
                                playerCar.setupCarModel(true);
                                if( carSpoiler != null ){ carSpoiler.setupWingModel(); }
                            }
                        break;
                        case "6818":
                            // The bundle product has no controls; this case only logs a warning
                            // when productIDallCars does not match.
                            if( productIDallCars != "6818" ){
                                Debug.LogWarning("WARNING INVALID PRODUCT ID FOR CAR_BUNDLE_PACK");
                            }
                            break;
                        case "6804":
                            GUI.Label(new Rect(x+(gx/4), y+(gy*2/5), (int)gx, (int)gy), new GUIContent("Track"), textStyle);
                            GUI.Label(new Rect((x+gx*12/20), y+(gy*2/5), (int)gx, (int)gy), new GUIContent("Off-Road"), textStyle);
                            float newSusp = GUI.HorizontalSlider( new Rect(x + gx/4, y+(int)gy-(barSize+bord), gx*5/8, barSize), mod_susp, 0f, 1f, sliderStyle, thumbStyle);
                            if( newSusp != mod_susp ){
                                ySlide = 0;
                                shutOutTimer = 0.25f;
                                mod_susp = newSusp;
                                SetupSuspension();
                            }
                            break;
                        case "6805":
                            GUI.Label(new Rect(x+(gx/4), y+(gy*2/5), (int)gx, (int)gy), new GUIContent("Low"), textStyle);
                            GUI.Label(new Rect((x+gx*15/20), y+(gy*2/5), (int)gx, (int)gy), new GUIContent("High"), textStyle);
                            float newRatio = GUI.HorizontalSlider( new Rect(x + gx/4, y+(int)gy-(barSize+bord), gx*5/8, barSize), mod_ratio, 0f, 1f, sliderStyle, thumbStyle);
                            if( newRatio != mod_ratio ){
                                ySlide = 0;
                                shutOutTimer = 0.25f;
                                mod_ratio = newRatio;
                            }
                            break;
                        case "6806":
                            // The brake slider writes mod_brake directly and, unlike the other
                            // sliders, does not pause drag scrolling.
                            mod_brake = GUI.HorizontalSlider( new Rect(x + gx/4, y+(int)gy-(barSize+bord), gx*5/8, barSize), mod_brake, 0f, 1f, sliderStyle, thumbStyle);
                            break;
                        case "6807":
                            if( playerCar.carScript.tuneDiff ){
                                GUI.Label(new Rect(x+(gx/4), y+(gy*2/5), (int)gx, (int)gy), new GUIContent("Front"), textStyle);
                                GUI.Label(new Rect((x+gx*15/20), y+(gy*2/5), (int)gx, (int)gy), new GUIContent("Rear"), textStyle);
                                // The differential range stops at 0.7 rather than 1.
                                float newDiff = GUI.HorizontalSlider( new Rect(x + gx/4, y+(int)gy-(barSize+bord), gx*5/8, barSize), mod_diff, 0f, 0.7f, sliderStyle, thumbStyle);
                                if( newDiff != mod_diff ){
                                    ySlide = 0;
                                    shutOutTimer = 0.25f;
                                    mod_diff = newDiff;
                                }
                            }
                            break;
                        default:

                            break;
                    }//----- end switch 
                }
                // Colours are reset so the next row starts from white.
                textStyle.normal.textColor = Color.white;
                GUI.color = Color.white;
                #endregion
            }  //end draw check
            k++;
            y += stepSize;
        }
        GUI.EndGroup();
        // The list can scroll until its last row plus half a row reaches the screen bottom, e.g.
        // header 80, rows 160, 10 items, 768 high gives 80+80+1600-768 = 992; a short list gives
        // 0.
        int maxScroll = yHead + (stepSize/2) + maxIcons*stepSize - scrY;
        maxScroll = Mathf.Max(maxScroll, 0);
        // Scrolling applies only while a drag is active, clamped between the top of the list and
        // maxScroll.
        if( tch.touchDrag ){
            yScrollOff += ySlide;
            yScrollOff = Mathf.Clamp(yScrollOff, 0, maxScroll);
        }
        return res;
    }

    //main display loop for Store
    public void renderNewStore()
    {
        // Items are drawn before the header, so the header paints over rows scrolled beneath it.
        drawStoreItems();
        //draw top bar
        bool res = drawStoreHeader("Garage");
        // On exit, settings are saved and the game returns to state 0.
        if( res ){
            PlayMenuSound(sound_menuBack, 1f, opt_sound_vol * menuClickVolMult);
            StopSpinCam();
            SaveSettings();
            ChangeGameState( 0 );
            return;
        }
    }

    public void RenderAchievements()
    {
        // Same pattern as the store: content first, header on top, then save and leave on exit.
        drawAchievements();
        //draw top bar
        bool res = drawStoreHeader("Achievements");
        if( res ){
            PlayMenuSound(sound_menuBack, 1f, opt_sound_vol * menuClickVolMult);
            StopSpinCam();
            SaveSettings();
            ChangeGameState( 0 );
            return;
        }
    }

    void drawFriendsOnlyFilter()
    {
        int x = 5; int y = 5;
        float cq = 1f;
        int res = 0;
        Texture tex = icon_world;
        // The icon shows the current filter, world scores or friends only.
        if( friendsOnly ){ tex = icon_friend; }
        res = quickBut(tex, x, y, cq, cq, false, true);
        // A tap only counts once touchTapDelay has run out, and then sets a 0.25 s delay before
        // the next toggle; each toggle refetches all-time scores ranked 1 to 50 for leaderboard
        // "7604" with the new filter.
        if( tch.touchTapDelay <= 0f && (res & 1) == 1) {
            friendsOnly = !friendsOnly;
            tch.touchTapDelay = 0.25f;
            PlayMenuSound(sound_menuAccept, 1f, opt_sound_vol * menuClickVolMult);
            Debug.Log("GC    drawFriendsOnlyFilter()  retrieveScores()  ID = 7604    playerID="+playerIDstring);
            GameCenterBinding.retrieveScores(friendsOnly, GameCenterLeaderboardTimeScope.AllTime, 1, 50, "7604");
        }
    }

    public void RenderLeaderboards()
    {
        bool dw = false;
        bool tapScore = false;
        //view the leaderboards title
        //view current race type - top view
        int resBut = drawLeaderboard(friendsOnly);
        //get back to this screen after tap
        if( resBut >= 0 ){ //0, 1, 2
            PlayMenuSound(sound_menuAccept, 1f, opt_sound_vol * menuClickVolMult);
            tapScore = true;
        }
        // With showLeaderboardNativeCutoff set, the worst and cutoff times are shown in two boxes
        // at the top left.
        if( showLeaderboardNativeCutoff ){
            string textOut = "worst=" + getTimeText(leadboardWorstTime, false);
            GUI.Label(new Rect(10, 10, 320, 30), textOut, customBlackBox);
            textOut = "cutoff=" + getTimeText(leadboardCutOffTime, false);
            GUI.Label(new Rect(10, 40, 320, 30), textOut, customBlackBox);
        }
        dw = drawStoreHeader("Leaderboard");
        // Both the header exit and a tapped score leave to state 0 after DB_clearWait; only the
        // exit plays the back sound, and this screen does not call SaveSettings.
        if( dw || tapScore ){
            DB_clearWait();
            if( dw ){ PlayMenuSound(sound_menuBack, 1f, opt_sound_vol * menuClickVolMult); }
            StopSpinCam();
            ChangeGameState( 0 );
            return;
        }
    }
}
