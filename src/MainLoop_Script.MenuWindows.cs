/*
 * Draws the game's menu windows with Unity's immediate-mode GUI: a car tuning window, an options
 * window and a help/credits window, plus shared helpers for a checkered title strip and an exit
 * button. RenderOptions and RenderAbout size and centre windowRect from the screen, then pass it
 * to GUI.Window, whose callback lays out its controls from that same windowRect. On each GUI pass
 * the callbacks read the shared mod_ and opt_ fields into sliders and selection grids and write
 * any change back. The bought_ flags decide whether a tuning slider edits its field or only shows
 * a fixed midpoint.
 */
using UnityEngine;
using System;



public partial class MainLoop_Script : MonoBehaviour
{
	/// <summary>
	/// Prefixes "0" to any value below 10, negatives included: 7 gives "07", 12 gives "12".
	/// </summary>
	public string PadZero(int number)
	{
		string ss = "";
		if (number < 10) return "0" + number.ToString();
		
		return "" + number.ToString();
	}

	
	/// <summary>
	/// Window callback for the tuning screen, laid out on a fixed 460x300 grid. LEFT_COL is 460 -
	/// (12 + 45) = 403, the first row starts at (int)(23 * 1.7) = 39, and each later row moves down
	/// (int)(23 * 1.5) = 34.
	/// </summary>
	public void modsWindowFunc (int windowID)
	{
		const int bord = 6;
		const int lineh = 23;
		const int winw = 460;
		const int winh = 300;
		int LEFT_COL = winw - ((bord * 2) + 45);

		
		int ox = bord * 1;
		int oy = (int)(lineh * 1.7f);
		

		bool reset = true;
		int medBarSize = 300;
		int barWidthA = 105;
		int toolOx = 0;
		int toolOy = 0;
		string toolMsg = "";
		bool boxShown = false;

		


		boxShown = false;
		
		// Exit saves settings and changes game state, then returns at once so no further controls
		// are drawn on this pass.
		if (GUI.Button (new Rect (winw - 50, winh - 30, 45, 25), "Exit")) 
		{
			PlayMenuSound (sound_menuBack, 1.0f, opt_sound_vol * menuClickVolMult);
			StopSpinCam ();
			SaveSettings ();
			ChangeGameState (0);
			return;
		}
		
		// Reset needs both car objects in the scene, because the result of GameObject.Find is used
		// directly to re-apply colours after the mod values are reset.
		if (GUI.Button (new Rect (bord + 0, winh - 30, 50, 25), "Reset"))
		{
			ResetModSettings (false);
			GameObject gb = GameObject.Find("PlayerCarEmpty");
			
			gb.SendMessageUpwards("SetVehicleColor");	
			
			gb = GameObject.Find ("PlayerCarSpoiler");
			
			gb.SendMessageUpwards("SetVehicleColor");
			PlayMenuSound (sound_menuAccept, 1.0f, opt_sound_vol * menuClickVolMult);
			playerCar.playBackNum = 0;
		}
		GUI.Label (new Rect(ox, oy, LEFT_COL, 20), "Color :-                                            Brightness :- ", customFatSansLabel);		
		// The hue slider sits at x = 6 + 90 = 96 and is 403 / 5 = 80 wide. The brightness slider
		// sits at 6 + 220 + 403 / 4 = 326.
		float tmpV = GUI.HorizontalSlider(new Rect(ox + 90,oy+5, LEFT_COL / 5, 34),mod_hue, 0.00f, 1.00f);
		float tmpV2 = GUI.HorizontalSlider(new Rect(ox + 220 + (LEFT_COL / 4),oy+5, LEFT_COL / 5, 34),mod_bright, 0.00f, 1.00f);
		
		
		// Colour is re-sent only when a slider has moved, so idle passes do not recolour the car.
		if(tmpV != mod_hue )
		{

			mod_hue = tmpV;
			
			GameObject gb = GameObject.Find("PlayerCarEmpty");
			
			gb.SendMessageUpwards("SetVehicleColor");
			
			gb = GameObject.Find ("PlayerCarSpoiler");
			
			gb.SendMessageUpwards("SetVehicleColor");
			
		}	
			
			if(tmpV2 != mod_bright )
			{
				mod_bright = tmpV2;
				GameObject gb = GameObject.Find("PlayerCarEmpty");
				gb.SendMessageUpwards("SetVehicleColor");
				
				gb = GameObject.Find ("PlayerCarSpoiler");
				gb.SendMessageUpwards("SetVehicleColor");
			}
			
		
		
		// GUI.tooltip holds the hovered control's tooltip. It is captured with this row's position
		// and then cleared, so later rows do not pick it up again.
		if (GUI.tooltip.ToLower ().Length > 0)
		{
			toolOx = ox;
			toolOy = oy;
			toolMsg = GUI.tooltip;
			GUI.tooltip = "";
		}

		oy = oy + (int)(lineh * 1.5f);

		// While not bought, a 32px purchase button is drawn at x = 6 + 403 + 10 = 419, and
		// GUI.color then drops to 0.3 grey so this row's label and slider draw dimmed. Clicking
		// the button sets the flag at once.
		if (bought_susp == 0)
		{
			GUI.color = new Color (1,1, 1);
			float tint2 = 0.5f;
			if (GUI.Button (new Rect (ox+LEFT_COL+10, oy-6, 32, 32), " ", customPurchaseButton))
			{
				bought_susp = 1;
				PlayMenuSound (sound_menuPurchase, 1.0f, opt_sound_vol * menuClickVolMult);
			}
				
			GUI.color = new Color (0.3f, 0.3f, 0.3f);
			
		}
		else
		{
			GUI.color = new Color (1, 1,1);
		}

		GUI.Label (new Rect(ox, oy, LEFT_COL, 20), new GUIContent( "Suspension :-    Hard                                                    Soft", "Off-Road suspension, handles uneven surfaces better, but at a cost of roll stability and smooth road grip, and vice-versa for race-suspension." ), customFatSansLabel);



		// SetupSuspension runs only when the value actually changes.
		if (bought_susp == 1)
		{
			float		slideVal = GUI.HorizontalSlider (new Rect (ox + 200, oy + 5, LEFT_COL / 3, 20), mod_susp, 0.00f, 1.00f);
			
			if (slideVal != mod_susp)
			{
				mod_susp = slideVal;	//  has adjusted slider
				SetupSuspension ();
			}
		}
		else
		{
			
			// Feeding a constant 0.5 and discarding the result makes the locked slider snap back
			// to the midpoint on every pass.
			float		slideVal = GUI.HorizontalSlider (new Rect (ox + 200, oy + 5, LEFT_COL / 3, 20), 0.5f , 0.00f, 1.00f);
		}
		
		if (GUI.tooltip.ToLower ().Length > 0)
		{
			toolOx = ox;
			toolOy = oy;
			toolMsg = GUI.tooltip;
			GUI.tooltip = "";
		}

		oy = oy + (int)(lineh * 1.5f);

		if (bought_diff == 0)
		{
			GUI.color = new Color (1,1, 1);
			float tint2 = 0.5f;
			if (GUI.Button (new Rect (ox+LEFT_COL+10, oy-6, 32, 32), " ", customPurchaseButton))
			{
				bought_diff = 1;
				PlayMenuSound (sound_menuPurchase, 1.0f, opt_sound_vol * menuClickVolMult);
			}
				
			GUI.color = new Color (0.3f, 0.3f, 0.3f);
			
		}
		else
		{
			GUI.color = new Color (1, 1,1);
		}

		GUI.Label (new Rect(ox, oy, LEFT_COL, 20), new GUIContent( "Differential :- Front                                                  Rear", "More rear power, will help the car rotate faster in power-slides, but may increase spin-outs. An even F-R setting provides most grip and predictable handling." ), customFatSansLabel);



		if (bought_diff == 1)
		{
			// Unlike suspension, the differential value is written back on every pass, with no
			// change check and no follow-up call.
			mod_diff = GUI.HorizontalSlider (new Rect (ox + 200, oy + 5, LEFT_COL / 3, 20), mod_diff, 0.00f, 1.00f);
		}
		else
		{
			float		slideVal = GUI.HorizontalSlider (new Rect (ox + 200, oy + 5, LEFT_COL / 3, 20), 0.5f, 0.00f, 1.00f);
		}

		if (GUI.tooltip.ToLower().Length>0)
		{
			toolOx = ox;
			toolOy = oy;
			toolMsg = GUI.tooltip;
			GUI.tooltip = "";
		}
		
		oy = oy + (int)(lineh * 1.5f);

		if (bought_ratio == 0)
		{
			GUI.color = new Color (1,1, 1);
			float tint2 = 0.5f;
			if (GUI.Button (new Rect (ox+LEFT_COL+10, oy-6, 32, 32), "", customPurchaseButton))
			{
				bought_ratio = 1;
				PlayMenuSound (sound_menuPurchase, 1.0f, opt_sound_vol * menuClickVolMult);
			}
				
			GUI.color = new Color (0.3f, 0.3f, 0.3f);
			
		}
		else
		{
			GUI.color = new Color (1, 1,1);
		}

		GUI.Label (new Rect(ox, oy, LEFT_COL, 20), new GUIContent( "Gear Ratio :-    Low                                                         High", "A Low setting, increases acceleration but at a cost of top speed. High setting, increases top speed but with an acceleration penalty." ), customFatSansLabel);




		if (bought_ratio == 1)
		{


			mod_ratio = GUI.HorizontalSlider (new Rect (ox + 200, oy + 5, LEFT_COL / 3, 20), mod_ratio, 0.00f, 1.00f);
		}
		else
		{
			float		slideVal = GUI.HorizontalSlider (new Rect (ox + 200, oy + 5, LEFT_COL / 3, 20), 0.5f, 0.00f, 1.00f);
		}


		if (GUI.tooltip.ToLower().Length>0)
		{
			toolOx = ox;
			toolOy = oy;
			toolMsg = GUI.tooltip;
			GUI.tooltip = "";
		}
		
		oy = oy + (int)(lineh * 1.5f);

		if (bought_spoiler == 0)
		{
			GUI.color = new Color (1, 1,1);
			float tint2 = 0.5f;

			if (GUI.Button (new Rect (ox+LEFT_COL+10, oy-6, 32, 32), " ", customPurchaseButton))
			{
				bought_spoiler = 1;
				PlayMenuSound (sound_menuPurchase, 1.0f, opt_sound_vol * menuClickVolMult);
			}


			GUI.color = new Color (0.3f, 0.3f, 0.3f);


		}
		else
		{
			GUI.color = new Color (1, 1,1);
		}

		GUI.Label (new Rect(ox, oy, LEFT_COL, 20), new GUIContent( "Spoiler Angle :-    Low                                                     High", "A Low setting, decreases drag for a higher top speed. A high setting, decreases top speed but adds down-force & grip, allowing for faster cornering." ), customFatSansLabel);




		if (bought_spoiler == 1)
		{


			mod_spoiler = GUI.HorizontalSlider (new Rect (ox + 200, oy + 5, LEFT_COL / 3, 20), mod_spoiler, 0.00f, 1.00f);
		}
		else
		{
			float		slideVal = GUI.HorizontalSlider (new Rect (ox + 200, oy + 5, LEFT_COL / 3, 20), 0.5f, 0.00f, 1.00f);
		}

		// The spoiler angle is reapplied on every pass, whether or not it was bought or changed.
		SetSpoilerAngle();

		if (GUI.tooltip.ToLower().Length>0)
		{
			toolOx = ox;
			toolOy = oy;
			toolMsg = GUI.tooltip;
			GUI.tooltip = "";
		}

		
		oy = oy + (int)(lineh * 1.5f);
		
		if (bought_tire == 0)
		{
			GUI.color = new Color (1,1, 1);
			float tint2 = 0.5f;
			// The tire purchase button sits beside the shorter label, at x = 6 + 134 + 10 = 150,
			// and the locked row dims to 0.4 rather than 0.3.
			if (GUI.Button (new Rect (ox+(LEFT_COL/3)+10, oy-6, 32, 32), " ", customPurchaseButton))
			{
				bought_tire = 1;
				PlayMenuSound (sound_menuPurchase, 1.0f, opt_sound_vol * menuClickVolMult);
			}
				
			GUI.color = new Color (0.4f, 0.4f, 0.4f);
			
		}
		else
		{
			GUI.color = new Color (1, 1,1);
		}

		GUI.Label (new Rect(ox, oy, LEFT_COL / 3, 20), new GUIContent ("Tire Choice", "Race tires, have max-grip on smooth tarmac, but offroad tires have best grip on loose dirt and gravel surfaces"), customFatSansLabel);
		oy = oy +30;
		string[] radioOptions = new string[3]{"Slick", "Dirt", "Gravel"};
		// The three-column grid is 403 + 5 - 12 = 396 wide and always shows mod_tire.
		int selectedRadioC = GUI.SelectionGrid(new Rect(ox, oy, LEFT_COL + 5 - (bord*2) , 24), mod_tire, radioOptions, radioOptions.Length, customHalfSizeButton);

		// A click on the grid is accepted only after purchase. Otherwise mod_tire is unchanged and
		// the old choice stays highlighted.
		if( (bought_tire == 1) && (selectedRadioC != mod_tire) )
		{
			mod_tire = selectedRadioC;
		}


		if (GUI.tooltip.ToLower().Length > 0)
		{
			toolOx = ox;
			toolOy = oy;
			toolMsg = GUI.tooltip;
			GUI.tooltip = "";
		}
		
		oy = oy + (int)(lineh * 1.5f);






		// Colour is reset so the tire row's dimming does not carry over to the Buy button.
		// boxShown is false at this point, so this branch always runs.
		GUI.color = new Color (1, 1,1);
		if (boxShown == false)
		{
			if (GUI.Button (new Rect (12, 375, 145, 55), new GUIContent ("Buy !" , "Checkout the store below the game window to purchase and enable these upgrades!")))
			{
			}
			if (GUI.tooltip.ToLower().Length > 0)
			{
				toolOx = ox;
				// This tooltip is anchored 100 pixels above the current row.
				toolOy = oy -100;
				toolMsg = GUI.tooltip;
				GUI.tooltip = "";
			}
		}


		if (toolMsg.ToLower().Length > 0)
		{
		}
	}
	
	
	/// <summary>
	/// Help window callback, sized from windowRect as set by RenderAbout. For a 900x600 window:
	/// wwidth = 900 - 24 - 15 = 861, hheight = 600 - (24 + 66) = 510, headerSize = 100, itemsize =
	/// 66.
	/// </summary>
	private void aboutWindowFunc (int windowID)
	{
		int bw = 12;
		int winw = (int)windowRect.width;
		int winh = (int)windowRect.height;
		int wwidth  = winw - (bw * 2);
		wwidth = wwidth -15;
		int hheight = winh - ((bw * 2) +((int)(windowRect.height / 9.0f)));
		int		headerSize;
		headerSize = (int)(windowRect.height / 6.0f);
		
		
		int		drawx;
		int		drawy;
		int		itemsize;
		
		int		boxSizeX = 200;
		int barWidthT = 105;
		int		toolOx = 0;
		int		toolOy = 0;
		string		toolMsg = "";
		int posx = bw * 2;
		string msg = "";
		
		
		drawx = posx;
		// The text top is offset by the window's y plus the header icon's height.
		drawy = (int)(windowRect.y + iconStoreHeader.height);
		
		itemsize = (int)(headerSize * 2.0f / 3.0f);
		
		
		const int checkSize = 32;
		string title = "HELP";
		drawWindowChecker(title);
		
		
		GUIStyle customButS = customFullSizeButton;
		if (Screen.width < 512)	
		{
			
			customButS = customHalfSizeButton;
			
		}
		
		int xb = (int)(windowRect.width / 6.0f);
		int yb = xb / 3;
		
		Rect		drawRect = new Rect(windowRect.width - (xb+10), 8, xb, yb);
		
		

		
		 msg = "";
		// Only screens wider than 512 get tips, and wider screens get more lines. At 1024 wide the
		// 961–1100 pair is added, but neither the 1920+ crash lines nor the 1100+ lines.
		if (Screen.width > 512)
		{
		msg = "TIPS:-\n";
		msg= msg + "Touch anywhere on the right of the screen for Gas pedal, or choose the 'Auto-Gas' option for always on!\n";
		msg= msg + "The E-brake button, also works as a reverse button when your car is stopped.\n";
		msg= msg + "After a roll over... Use steering inputs to get your car off it's roof.\n";
		if (Screen.width >= 1920)
		{
			msg = msg + "If you crash out, your car will reset in a few seconds, and you cand continue racing. \n";
			msg = msg + "If you crash into water. Its game-over, and you must start again. \n";
		}	
		if (Screen.width > 1100)
		{
			msg= msg + "When using the digital steering option... Use short, taps, and adjust steering sensitivity, in the Garage. \n";
			msg = msg + "Leaderboard Ghost-Races are not available unless connected to internet.\n";
		}
		else if (Screen.width > 960)
				{
					msg = msg +"When attacking leaderboard times, the digital steering option provides most precise control. "+"\n";
					msg = msg + "Leaderboard Ghost-Races are not available unless connected to internet.\n";
				}
		msg = msg + "To race against another player's recorded race (if available) just tap on the leaderboard ghost icon. \n";
		// Non-Android builds add two extra lines about syncing and importing music.
		if (!androidPhone)
			msg = msg + "To restore purchases or upload high scores achieved while off-line, go online and select 'Sync iTunes' from Options.\n";
		if (!androidPhone)
			msg = msg + "To import a racing music track from your iTunes library. Hit the iTunes Music icon from the Options Menu.\n";		
		if (Screen.width >= 1920)
		{
		}		
		msg= msg + "\n";

		msg += "CREDITS:-\n";
	}
		else
		{
			
			// At 512 or narrower the tips and the CREDITS heading are replaced by two blank lines,
			// and the credit lines follow directly.
			msg = "\n\n";
		}
		msg = msg + "Code : Sam Porter\n";
		msg = msg + "Art : Lee Carter, Max Dunn, Ray Holt & Tom Vance\n";
		msg = msg + "Marketing : Ken Arai.\n";
		msg += "Music : Dale Moss\n";
		
		
		GUIStyle customText = textSmallStyle;
		// sw is a screen-width field; at 1920 or more the larger text style is used.
		if (sw >= 1920)
			customText = textStyle;
		// GUIStyle is a reference type shared with other draws, so the colour is forced to white
		// only for this label and restored afterwards.
		Color oldC = customText.normal.textColor;
		customText.normal.textColor = Color.white;
		drawRect = new Rect (drawx, drawy, wwidth, hheight);
		
		GUI.Label (drawRect, new GUIContent(msg), customText);
		
		customText.normal.textColor = oldC;

		customButS = customFullSizeButton;
		if (Screen.width < 512)
			customButS = customHalfSizeButton;
		

		// The button text colour is saved, greyed when there is no network, and restored before
		// any button is drawn with it.
		Color safeC = customButS.normal.textColor;
		bool onlineOK = true;
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			onlineOK = false;
			customButS.normal.textColor = Color.gray;
			
		}
		customButS.normal.textColor = safeC;
		
		
	
		
		RenderWindowExit(1);
		
				
	}



	/// <summary>
	/// Draws a checkered strip from 32px tiles starting at (50, 15): a left cap, numAcross - 5
	/// middle tiles, then a right cap. For winw 861, numAcross = (861 - 80) / 32 = 24, so 19 middle
	/// tiles are drawn and the right cap lands at x = 690. Below 5, no middle tiles are drawn.
	/// </summary>
	private void drawWindowChecker (string title)
	{
		int winw = (int)windowRect.width;
		int size = 50;
		int wwidth =  winw - 30;
		int centerW = wwidth - (size);
		int numAcross = centerW / 32;  
		int posx = size;
		int posy = 15;
		GUI.color = new Color(0.6f,0.6f, 0.6f);
		GUI.DrawTexture(new Rect(posx, posy, 32, 32), icon_checker_left);
		posx = posx + 32;
		for (int i = 0; i < numAcross - 5; i++)
		{
		GUI.DrawTexture(new Rect(posx, posy , 32, 32), icon_checker_tile);
			
			posx = posx + 32;
		}
		
		GUI.DrawTexture(new Rect(posx, posy, 32, 32), icon_checker_right);
		GUI.color = Color.white;
		
		// draw a title, if present
		if (title != "")
		{
			GUIStyle titleStyle = textLargeStyle;
			if (sw >= 1900)
				titleStyle = textGiantStyle;
			
			Color safeC = titleStyle.normal.textColor;
			titleStyle.normal.textColor = Color.black;
			GUI.Label(new Rect(size+10+3,posy+4+3,winw /2,40), title, titleStyle);
			titleStyle.normal.textColor = Color.white;
			GUI.Label(new Rect(size+10,posy+4,winw /2,40), title, titleStyle);
				titleStyle.normal.textColor = safeC;


		}

		
	}
	
	/// <summary>
	/// Draws the exit icon scaled by size and reports whether it was activated. It returns true
	/// when pressBack was set, which is consumed by resetting it, or when the touch check reports
	/// bit 4. butScale is scaled only for the quickBut2 call and then restored.
	/// </summary>
	private bool drawExit (int xx, int yy, float size)
	{
		float		oldButScale = butScale;
		
		butScale = butScale * size;
		
		quickBut2 (iconStoreExit, iconStoreExitDown, xx, yy, false, size * iconStoreExit.width, size * iconStoreExit.height); //  static buttons
		
		butScale = oldButScale;
		
		if (pressBack)
		{
			pressBack = false;
			return (true);
		}
		
		float		sxs = size * iconStoreExit.width * butScale;
		
		// Window-local coordinates are shifted by windowRect's position for the touch test. The
		// icon width is used for both sides, so the hit area is square.
		int touchRes = tch.checkTouch (xx + windowRect.x, yy + windowRect.y, sxs, sxs, 0.0f);
		
		if ((touchRes & 4) == 4)
		{
			return (true);
		}
		
		return (false);
	}



	
	/// <summary>
	/// Options window callback. With a 700-high window, headerSize = 116 and itemsize = (int)77.33
	/// - 8 = 69. Rows are separated by headerSize, and red boxes frame them with 11px padding.
	/// </summary>
	private void optionsWindowFunc (int windowID)
	{
		int bw = 10;
		int winw = (int)windowRect.width;
		int winh = (int)windowRect.height;
		int wwidth  = winw - (bw * 2);
		wwidth = wwidth -15;
		int		headerSize;
		headerSize = (int)(windowRect.height / 6.0f);
		
		
		int		drawx;
		int		drawy;
		int		itemsize;
		
		int		boxSizeX = 200;
		int barWidthT = 105;
		int		toolOx = 0;
		int		toolOy = 0;
		string		toolMsg = "";
		int posx = bw * 2;
		
		
		drawx = posx;
		// At 1200 wide or less, the content starts below the header icon. Wider screens use a
		// fixed 37px offset.
		if (Screen.width <= 1200)
		drawy = (int)(windowRect.y + iconStoreHeader.height);
		else
			drawy = (int)(windowRect.y + 32 + 5);
		
		itemsize = ((int)(headerSize * 2.0f / 3.0f)) -8;
		
		
		const int checkSize = 32;
		string title = "Options";
		drawWindowChecker(title);
		
		
		GUIStyle customButS = customFullSizeButton;
		GUIStyle customStyle = customBlackBox;
		GUIStyle customS2 = customFullSizeSelect;
		if (Screen.width < 512)	
		{
			
			customButS = customHalfSizeButton;
			customStyle = customFatSansLabel;
			customS2 = customHalfSizeSelect;
		}
		
		// These font changes alter the shared style objects and are not restored, so they also
		// affect other draws that use those styles.
		if (sw >= 1900)	
		{
			
			customButS.font = textGiantStyle.font;
			customStyle.font = textGiantStyle.font;
			customS2.font = textGiantStyle.font;
		}
		// yb keeps a quarter of width / 5, e.g. 50 for a 1000-wide window, and later sets the
		// button heights. xb is reassigned several times afterwards.
		int xb = (int)(windowRect.width / 5.0f);
		int yb = xb / 4;
		
		xb = (int)(windowRect.width / 7.0f);
		
		Rect		drawRect = new Rect(windowRect.width - (xb+10), 0, xb, yb);
		

		
		xb = (int)(windowRect.width * 4.0f / 11.0f);
		
		int ebord = 11;
		drawRect = new Rect (drawx - ebord, drawy - ebord, wwidth, itemsize + (ebord * 2));
	
		GUI.Label (drawRect,"" , customRedBox);
		
		yb = itemsize;
		drawRect = new Rect(drawRect.x + ebord, drawRect.y + ebord, xb, itemsize);
		GUI.Label (drawRect, new GUIContent("Sound FX", "The Volume control for the in-game sounds, such as engine, tire and crash sounds"), customStyle);
		
		float iOld = opt_sound_vol;
		
		opt_sound_vol = GUI.HorizontalSlider(new Rect(drawx + 15 + ((wwidth*2)/5), drawy + 4, wwidth/2 , itemsize-8),opt_sound_vol, 0.0f, 1.0f,sliderStyle,thumbStyle);
		// The sample blip plays only when the volume has moved more than 0.05 from the last blip
		// volume. From 0.50, dragging to 0.53 is silent; reaching 0.56 plays the blip and stores
		// 0.56.
		if ((opt_sound_vol != iOld) && (Mathf.Abs(opt_sound_vol - oldSvol) > 0.05f))
		{
			PlayMenuSound(sfx_blip,  1.0f, opt_sound_vol);
			oldSvol = opt_sound_vol;

			
		}


		if (GUI.tooltip.ToLower().Length>0)
		{
			toolOx = drawx;
			toolOy = drawy;
			toolMsg = GUI.tooltip;
			GUI.tooltip = "";
		}
		
		drawy = drawy + headerSize;
		
		
		int h = itemsize + (ebord * 2);
		
		drawRect = new Rect (drawx - ebord, drawy - ebord, wwidth, h);
		
		GUI.Label (drawRect,"" , customRedBox);
		
		drawRect = new Rect(drawRect.x + ebord, drawRect.y + ebord, xb, itemsize);
		GUI.Label (drawRect, new GUIContent("Music Volume", "The Volume control for the menu music"), customStyle);
		
		opt_music_vol = GUI.HorizontalSlider(new Rect(drawx + 15 + ((wwidth*2)/5), drawy + 4, (wwidth/2) - 35 , itemsize-8),opt_music_vol, 0.0f, 1.0f,sliderStyle,thumbStyle);
		// Adjust volume mult!!!!	
		if (sfx_menuMusic != null)
				sfx_menuMusic.volume = opt_music_vol * .5f;

		if (GUI.tooltip.ToLower().Length>0)
		{
			toolOx = drawx;
			toolOy = drawy;
			toolMsg = GUI.tooltip;
			GUI.tooltip = "";
		}
		
		drawy = drawy + headerSize;
		
		xb = (int)(windowRect.width / 3.0f);
		
		// One red box frames both the steering and gas rows: 3 item heights plus 4 paddings.
		drawRect = new Rect (drawx - ebord, drawy - ebord, wwidth, (itemsize * 3) + (ebord * 4));
		GUI.Label (drawRect,"" , customRedBox);
		GUI.Label (new Rect (drawx, drawy, 5+ ((wwidth / 4)), itemsize), new GUIContent("Steering", "Digital or Analog options"), customStyle);
		string[] selectableOptions;
		bool icade = false;
		// The joypad flags force opt_digital to 2. A detected flag is adopted once and then
		// cleared.
		if (myJoypad.iCade == true)
			opt_digital = 2;
		else if (myJoypad.iCadeDetected == true)
		{
			myJoypad.iCade = true;
			opt_digital = 2;
			myJoypad.iCadeDetected = false;
		}
		
		// icade is set false above and never changed, so its branches are never taken. Both
		// allowUseGyro branches build the same three-option list.
		if (opt_joypad > 0)
			selectableOptions = new string[1]{"Joypad Detected"};
		else if ((icade == true))
			selectableOptions = new string[1]{"Joypad test"};
		else if ((androidPhone == true))
			selectableOptions = new string[2]{"Digital", "Gyro"};
		else
			if (allowUseGyro == true)
				selectableOptions = new string[3]{"Digi", "Gyro", "iCade"};
		else
			selectableOptions = new string[3]{"Digi", "Gyro", "iCade"};
		
		if ((opt_joypad > 0) || (icade == true))
		{
			// With a joypad, the grid is display-only and its result is discarded.
			GUI.SelectionGrid(new Rect(drawx+(wwidth/3), drawy, wwidth-((wwidth/3) + ebord*2), itemsize), opt_digital, selectableOptions, selectableOptions.Length, customStyle);
		}
		else
		
		{
			if (Screen.width < 512)
			opt_digital = GUI.SelectionGrid(new Rect(drawx+(wwidth/3), drawy, wwidth-((wwidth/3) + ebord*2), itemsize), opt_digital, selectableOptions, selectableOptions.Length, customHalfSizeSelect);
			else
				opt_digital = GUI.SelectionGrid(new Rect(drawx+(wwidth/3), drawy, wwidth-((wwidth/3) + ebord*2), itemsize), opt_digital, selectableOptions, selectableOptions.Length, customFullSizeSelect);
		}
		// Choosing the third option is stored as the joypad flag, and opt_digital goes back to 0.
		// On the next pass the flag sets opt_digital to 2 again, so the grid keeps highlighting
		// the third option.
		if (opt_digital == 2)
		{
			myJoypad.iCade = true;
			opt_digital = 0;
		}
		else
		{
			myJoypad.iCade = false;
		}
		
		drawy = drawy + itemsize + ebord;
		
		if (opt_digital == 0)
		{
			
		}
		
		GUI.Label (new Rect (drawx, drawy, 5+ ((wwidth / 4)), itemsize), new GUIContent("Gas", "Auto or Manual"), customStyle);
		// With a joypad the gas row shows a single read-only label; otherwise it edits
		// opt_autogas.
		if ((opt_joypad > 0) || (icade == true)|| (myJoypad.iCade == true))
		{
			if (myJoypad.iCade == true)
			selectableOptions = new string[1]{"iCade Joypad"};
			else
			selectableOptions = new string[1]{"Joypad Detected"};
			
			GUI.SelectionGrid(new Rect(drawx+(wwidth/3), drawy, wwidth-((wwidth/3) + ebord*2), itemsize), opt_autogas, selectableOptions, selectableOptions.Length, customStyle);
		}
		else
		{
			selectableOptions = new string[2]{"Touch-Gas", "Auto-Gas"};
			if (Screen.width < 512)
				opt_autogas = GUI.SelectionGrid(new Rect(drawx+(wwidth/3), drawy, wwidth-((wwidth/3) + ebord*2), itemsize), opt_autogas, selectableOptions, selectableOptions.Length, customHalfSizeSelect);
			else	
			opt_autogas = GUI.SelectionGrid(new Rect(drawx+(wwidth/3), drawy, wwidth-((wwidth/3) + ebord*2), itemsize), opt_autogas, selectableOptions, selectableOptions.Length, customFullSizeSelect);
		}
		
		
		drawy = drawy + itemsize + ebord;
		
				// The second advance leaves an empty row's height before the button row.
				drawy = drawy + itemsize + ebord;

		
		if (GUI.tooltip.ToLower().Length>0)
		{
			toolOx = drawx;
			toolOy = drawy;
			toolMsg = GUI.tooltip;
			GUI.tooltip = "";
		}
		
		
		xb = (int)(windowRect.width / 5.0f);
		drawRect = new Rect (20, drawy, xb, yb);
		if (GUI.Button (drawRect, "HELP", customButS))
		{
			PlayMenuSound (sound_menuAccept, 1.0f, opt_sound_vol * menuClickVolMult);
			
			ChangeGameState(12);
		}
		drawRect = new Rect (windowRect.width*8.0f/20.0f - xb/2, drawy, xb, yb);
		if (GUI.Button (drawRect, "Reset", customButS))
		{
			// Only when the test flag is set does Reset also delete the stored "firstwallpost"
			// PlayerPrefs key.
			if (test_facebook_post)
			PlayerPrefs.DeleteKey("firstwallpost");
			ResetOptionsSettings();
			PlayMenuSound (sound_menuAccept, 1.0f, opt_sound_vol * menuClickVolMult);

		}
		
		
		if (WIPE_enabled)
		{
			drawRect = new Rect (windowRect.width/2 - 50, 10, xb * 3 / 2, yb);  //  WIPE
			if (GUI.Button (drawRect, "Wipe All !", customButS))
			{

				DebugResetAll();
				// The wipe button always calls DebugResetAll, but it resets the mod settings only
				// in debug mode.
				if (GLOBAL.DEBUGMODE)
				ResetModSettings(true);
				PlayMenuSound (sound_menuAccept, 1.0f, opt_sound_vol * menuClickVolMult);

			}
		}
		
		bool onlineOK = false;

				// The sync button draws grey unless payments or the score service are available.
				if ((canMakePayments == true) || (canUseGameCenter == true))
		{
			onlineOK = true;
			GUI.color = Color.white;
		}
		else
			GUI.color = Color.gray;
		
		if (androidPhone == false)
		{
			xb = (int)(windowRect.width *7.0f/20.0f);
			drawRect = new Rect (windowRect.width - (xb + 20), drawy, xb, yb);
			if (GUI.Button (drawRect, "Sync i-Tunes", customButS))
			{
				// The ghost race is saved on every click. Resyncing happens only when onlineOK is
				// true; otherwise a clank sound plays.
				SaveMyGhostRaceToServer();
				if (onlineOK == false)
				{
					PlayMenuSound (sound_menuClank, 1.0f, opt_sound_vol * menuClickVolMult);
				}
				else
				{
					PlayMenuSound (sound_menuAccept, 1.0f, opt_sound_vol * menuClickVolMult);

					reSyncGC();
				}
			}
			
		}
		
		// Colour is reset so the grey tint does not reach later draws.
		GUI.color = Color.white;

		
		RenderWindowExit (1);
	}
	
	/// <summary>
	/// Posts the best time only when it lies strictly between 0 and 1000000, then writes a debug
	/// log line on every call.
	/// </summary>
	void reSyncGC()
	{
		if (mod_besttime>0 && mod_besttime < 1000000)
		{
			GCpostScore(mod_besttime);
		}

		Debug.Log("IMPLEMENT THIS reSyncGC() for droid !!!");	
	}
	
	/// <summary>
	/// Sizes and centres the options window. At 1920x1080 the base becomes 1440x945, giving a
	/// 1152x921 window. Centring uses the full screen again, placing it at (384, 80).
	/// </summary>
	private void RenderOptions ()
	{
		int winw = Screen.width;
		int winh = Screen.height;


		
			if (Screen.width > 1200)
			{
				winw = (winw * 6 / 8);
				winh = (winh * 7 / 8);
			}
		if (show_version)
		{
			// game_version 123 shows "V:1.23"; the minor part is not padded, so 105 shows "V:1.5".
			int versionMajor = game_version / 100;
			int versionMinor = game_version - (100 * versionMajor);
			
			string verS = "V:" + versionMajor + "." + versionMinor;
			GUI.Label (new Rect(sw - 80, sh - 35,80,35),verS, customHalfSizeSelect);
		}


			
			
		int bw = 12;
		int headerSize = 28;
		int wwidth = (winw * 8 / 10);
		int hheight = winh * 39 / 40;
			if (sw < 512)
			{
				wwidth = (winw *9 / 10);
				hheight = (winh * 18 / 20);
			}
		
		winw = Screen.width;
		winh = Screen.height;
		int posx = winw/2 - wwidth/2;
		int posy = winh/2 - hheight/2;
		int headerHeight = wwidth - (bw*2);
		windowRect = new Rect(posx, posy, wwidth, hheight);
		
		
		string msg = "";
		// GUI.Window may return a moved rect, so it is stored back into windowRect for the
		// callback and later passes.
		windowRect = GUI.Window (1, windowRect, optionsWindowFunc , "", customOptionsMenu );
	}
	
	/// <summary>
	/// Sizes the help window at 9/10 width and 19/20 height of the screen, or 18/20 height below
	/// 512 wide. At 800x600 it is 720x570, placed at (40, 15).
	/// </summary>
	void RenderAbout ()
	{
		
		
		int winw = Screen.width;
		int winh = Screen.height;
		
		
		int bw = 12;
		int headerSize = 30;
		int wwidth = winw * 9 / 10;
		int hheight =   winh * 19 / 20;
		if(winw < 512)
		{
		wwidth = winw * 9 / 10;
		hheight = winh * 18 / 20;
		}
		
		int posx = winw/2 - wwidth/2;
		int posy = winh/2 - hheight/2;
		int headerHeight = wwidth - (bw*2);
		
		int boxw = wwidth - (bw*2);
		windowRect = new Rect(posx, posy, wwidth, hheight);
		
		string msg = "";
		windowRect = GUI.Window (0, windowRect, aboutWindowFunc , "", customOptionsMenu );

	}
}
