/*
 * Persists car tuning, store purchases, achievements, options and the best ghost race through
 * Unity PlayerPrefs, and runs the game-state logic of the main loop. Most loaders use one pattern:
 * read a key if it exists, otherwise write the field's current value so the key exists next time.
 * The best race is a comma-separated string paired with an integer time that is divided by 100 for
 * display. getMyBestRace hands that string to the player car for playback and sets gotRecord,
 * which Update checks to retry loading until it succeeds. FixedUpdate advances timers according to
 * gameState, and ChangeGameState runs the teardown and setup for a transition before assigning
 * gameState and lastGameState.
 */
using UnityEngine;

public partial class MainLoop_Script : MonoBehaviour
{
    /// <summary>
    /// Stores a new best only when the run is not downhill, the string differs from the stored one,
    /// and the time is positive and no greater than the stored best. For example, with mod_besttime
    /// 4520, a time of 4500 or 4520 is saved but 4521 or 0 is rejected. Both fields and both
    /// PlayerPrefs keys are updated together, so the string and the time stay a matched pair.
    /// </summary>
    public void SaveBestNewRaceToPrefs(int bestTime, string bestRace)
    {
        Debug.Log("SaveBestNewRaceToPrefs() " + bestTime);
        if (downhill)
        {
            Debug.LogWarning("OOPS, shouldnt save best rafe for downhill, exiting !!! ");
            return;
        }
        // An identical string is rejected before the time is checked, so resubmitting the current
        // best race with a better time leaves the stored time unchanged.
        if (bestRace == mod_bestrace)
        {
            Debug.Log(" ERROR !!!!  bestRace == mod_bestrace ERROR !!!! ");
            Debug.Log("SaveBestRaceToPrefs() FAILED !!!");
            return;
        }
        // Equal times pass this check, so a tie with a different race string replaces the stored
        // ghost.
        if (bestTime <= 0 || bestTime > mod_besttime)
        {
            Debug.Log(" ERROR !!!!  bestTime not Valid ERROR !!!! ");
            return;
        }

        mod_besttime = bestTime;
        mod_bestrace = bestRace;
        PlayerPrefs.SetString("mod_bestrace", mod_bestrace);
        PlayerPrefs.SetInt("mod_besttime", mod_besttime);
        Debug.Log("EXIT SaveBestNewRaceToPrefs() OK");
    }

    /// <summary>
    /// Writes only the race string, with no time or downhill check; an empty string is logged and
    /// ignored.
    /// </summary>
    public void SaveBestRaceToPrefsOld (string bestRace)
    {
        if (bestRace == mod_bestrace)
        {
            Debug.Log(" ERROR !!!!  bestRace == mod_bestrace ERROR !!!! ");
            Debug.Log("SaveBestRaceToPrefs() FAILED length <10  !!!");
            return;
        }
        if (bestRace.Length > 0)
        {
            // Logs at most the first 60 characters so that long race strings do not flood the
            // console.
            Debug.Log("SaveBestRaceToPrefs() " + bestRace.Substring(0, Mathf.Min(60, bestRace.Length)));
            Debug.Log("SaveBestRaceToPrefs() store best race for ghost racing-------------------prefs store race");
            mod_bestrace = bestRace;

            UnityEngine.PlayerPrefs.SetString("mod_bestrace", mod_bestrace);
            Debug.Log("SaveBestRaceToPrefs() EXIT");
        }
        else
        {
            Debug.Log("SaveBestRaceToPrefs() FAILED length <10  !!!");
        }
    }

    // if its the best we did so far, save it
    public void SaveBestTimeToPrefsOld(int bestTime)
    {
        // Downhill and practice runs never change the stored best time.
        if (downhill || practiceMode)
            return;
        Debug.Log("SaveBestTimeToPrefs() " + bestTime);
        // Only a positive time no greater than the current best replaces it, but the best is
        // written back either way; for example, best 5000 with bestTime 5200 writes 5000 again.
        if ((bestTime > 0) && (bestTime <= mod_besttime))
        {
            mod_besttime = bestTime;
        }
        UnityEngine.PlayerPrefs.SetInt("mod_besttime", mod_besttime);
        Debug.Log("SaveBestTimeToPrefs() mainloop saving / remembering best time for ghost racing " + mod_besttime + "------------------prefs store race");
    }

    /// <summary>
    /// Writes the car tuning fields, purchased store items and achievement flags. A store item with
    /// a count of zero or less is skipped, so a key that is already stored keeps its earlier value
    /// instead of being reset.
    /// </summary>
    public void SaveSettings()
    {
        Debug.Log("SAVE SETTINGS");
        UnityEngine.PlayerPrefs.SetFloat("mod_hue", mod_hue);

        UnityEngine.PlayerPrefs.SetFloat("mod_bright", mod_bright);

        UnityEngine.PlayerPrefs.SetFloat("mod_susp", mod_susp);

        UnityEngine.PlayerPrefs.SetFloat("mod_diff", mod_diff);



        UnityEngine.PlayerPrefs.SetFloat("mod_ratio", mod_ratio);

        UnityEngine.PlayerPrefs.SetFloat("mod_spoiler", mod_spoiler);

        UnityEngine.PlayerPrefs.SetFloat("mod_rack", mod_rack);

        UnityEngine.PlayerPrefs.SetInt("mod_tire", mod_tire);

        UnityEngine.PlayerPrefs.SetFloat("mod_brake", mod_brake);

        UnityEngine.PlayerPrefs.SetInt("mod_kit", mod_kit);

        // save store items
        for (int i = 0; i < numStoreItems; i++)
        {
            // Index i links storeItemNames and storePurchased; both need at least numStoreItems
            // entries, and LoadSettings sets that count from the names array's length.
            if (storePurchased[i] > 0)
            {
                UnityEngine.PlayerPrefs.SetInt(storeItemNames[i], storePurchased[i]);

            }
        }

        // save achievements
        for (int i = 0; i < numAchievements; i++)
        {
            // Unlike store items, achievements are written whatever their value, so an achievement
            // set back to zero is persisted.
            UnityEngine.PlayerPrefs.SetInt(achievNames[i], achievCompleted[i]);

        }



    }

    /// <summary>
    /// Sets numStoreItems from storeItemNames, so it must run before the store arrays are looped
    /// over, and storePurchased must be at least that long. Each tuning value is read or seeded,
    /// the spoiler and suspension are then applied from the loaded values, and any pending
    /// ghost-race upload is retried.
    /// </summary>
    void LoadSettings()
    {
        Debug.Log("LOAD SETTINGS");
        numStoreItems = storeItemNames.Length;

        // check if its a new game, if so wipe everything
        int lastGameVersion=-1;
        // A missing game_version key leaves lastGameVersion at -1 while the current version is
        // written, so the comparison below also counts a first launch as a version change.
        if (PlayerPrefs.HasKey("game_version")){
            lastGameVersion = PlayerPrefs.GetInt("game_version");
        } else {
            PlayerPrefs.SetInt("game_version", game_version);
        }
        if (lastGameVersion != game_version) {
            // The reset runs only when new_version_reset is set; otherwise values stored by the
            // older version are loaded as they are.
            if (new_version_reset)
                DebugResetAll();
        }


    // Each key below follows the same read-or-seed pattern: an existing value overwrites the
    // field, and a missing one is created from the field's current default so later HasKey checks
    // succeed.
    if (PlayerPrefs.HasKey("mod_hue"))
        {
            mod_hue = PlayerPrefs.GetFloat("mod_hue");
        }
        else
        {
            UnityEngine.PlayerPrefs.SetFloat("mod_hue", mod_hue);
        }



        if (PlayerPrefs.HasKey("mod_bright"))
        {
            mod_bright = PlayerPrefs.GetFloat("mod_bright");
        }
        else
        {
            UnityEngine.PlayerPrefs.SetFloat("mod_bright", mod_bright);
        }

        if (PlayerPrefs.HasKey("mod_susp"))
        {
            mod_susp = PlayerPrefs.GetFloat("mod_susp");
        }
        else
        {
            UnityEngine.PlayerPrefs.SetFloat("mod_susp", mod_susp);
        }

        if (PlayerPrefs.HasKey("mod_diff"))
        {
            mod_diff = PlayerPrefs.GetFloat("mod_diff");

        }
        else
        {
            UnityEngine.PlayerPrefs.SetFloat("mod_diff", mod_diff);
        }


        if (PlayerPrefs.HasKey("mod_ratio"))
        {
            mod_ratio = PlayerPrefs.GetFloat("mod_ratio");
        }
        else
        {
            UnityEngine.PlayerPrefs.SetFloat("mod_ratio", mod_ratio);
        }

        if (PlayerPrefs.HasKey("mod_spoiler"))
        {
            mod_spoiler = PlayerPrefs.GetFloat("mod_spoiler");
        }
        else
        {
            UnityEngine.PlayerPrefs.SetFloat("mod_spoiler", mod_spoiler);
        }

        if (PlayerPrefs.HasKey("mod_rack"))
        {
            mod_rack = PlayerPrefs.GetFloat("mod_rack");
        }
        else
        {
            UnityEngine.PlayerPrefs.SetFloat("mod_rack", mod_rack);
        }

        // mod_tire and mod_kit are ints and are read with GetInt to match the SetInt calls in
        // SaveSettings; the other tuning values use floats on both sides.
        if (PlayerPrefs.HasKey("mod_tire")) {
            mod_tire = PlayerPrefs.GetInt("mod_tire");
        }
        else {
            UnityEngine.PlayerPrefs.SetInt("mod_tire", mod_tire);
        }

        if (PlayerPrefs.HasKey("mod_brake")) {
            mod_brake = PlayerPrefs.GetFloat("mod_brake");
        }
        else {
            UnityEngine.PlayerPrefs.SetFloat("mod_brake", mod_brake);
        }

        if (PlayerPrefs.HasKey("mod_kit")) {
            mod_kit = PlayerPrefs.GetInt("mod_kit");
        }
        else {
            UnityEngine.PlayerPrefs.SetInt("mod_kit", mod_kit);
        }

        Debug.Log("numStoreItems=" + numStoreItems);
        for (int i = 0; i < numStoreItems; i++)
        {
            // A missing store key means the item is not purchased: the value is set to zero in
            // memory only, and SaveSettings does not write it while it stays zero.
            if (PlayerPrefs.HasKey(storeItemNames[i]))
            {
                storePurchased[i] = PlayerPrefs.GetInt(storeItemNames[i]);
            }
            else
            {
                storePurchased[i] = 0;
            }
            Debug.Log("load mod:" + storeItemNames[i] + " = " + storePurchased[i]);

        }


        Debug.Log("numAchievements=" + numAchievements);
        for (int i = 0; i < numAchievements; i++)
        {
            if (PlayerPrefs.HasKey(achievNames[i]))
            {
                achievCompleted[i] = PlayerPrefs.GetInt(achievNames[i]);
            }
            else
            {
                // Unlike a store item, a missing achievement key is seeded with zero in
                // PlayerPrefs.
                UnityEngine.PlayerPrefs.SetInt(achievNames[i], 0);
                achievCompleted[i] = 0;
            }
            Debug.Log("load achiev:" + achievNames[i] + " = " + achievCompleted[i]);
        }

        // setup suspension etc
        Debug.Log("setup spoiler and suspension");
        // These calls run after the tuning values are loaded so that the car reflects mod_spoiler
        // and mod_susp. When no spoiler is cached yet, SetSpoilerAngle only looks it up and does
        // not apply the angle on this call.
        SetSpoilerAngle();
        SetupSuspension();


        // A pending ghost-race upload is retried only when a player alias is known, and the flag
        // is deleted before the upload is attempted.
        if (PlayerPrefs.HasKey("saveGhostRaceAgain") && GCplayerAlias != string.Empty) {

            Debug.Log("saveGhostRaceAgain");
            PlayerPrefs.DeleteKey("saveGhostRaceAgain");
            SaveMyGhostRaceToServer();
 
        }

        if (PlayerPrefs.HasKey("sendScoreAgain")) {
            Debug.Log("sendScoreAgain");
 
            PlayerPrefs.DeleteKey("sendScoreAgain");
        }


        Debug.Log("loaded Settings OK");
    }

    /// <summary>
    /// Called from Update until gotRecord is set, and again on every entry to state 0.
    /// </summary>
    void LoadSavedRace()
    {
        getMyBestRace();
    }


    // get the best stored race from the Unity preferences (mod_bestrace)
    void getMyBestRace()
    {
        // Reads the best time and race, seeding either key from its field if it is absent, then
        // loads the race into the player car for ghost playback when the string is long enough.
        logMessage("getMyBestRace() prepare");
        logMessage("...from UNITY prefs");
        if (PlayerPrefs.HasKey("mod_besttime")) {
            mod_besttime = PlayerPrefs.GetInt("mod_besttime");
        }
        else {
            Debug.Log("ERROR no saved key mod_besttime ERROR");
            UnityEngine.PlayerPrefs.SetInt("mod_besttime", mod_besttime);
        }

        if (PlayerPrefs.HasKey("mod_bestrace")) {
            mod_bestrace = PlayerPrefs.GetString("mod_bestrace");
        }
        else {
            Debug.Log("ERROR no saved key mod_bestrace ERROR");
            UnityEngine.PlayerPrefs.SetString("mod_bestrace", mod_bestrace);
        }

        // A string of 10 characters or fewer, including an empty one, counts as no record:
        // playback is disabled and gotRecord stays false, so Update tries again on the next frame.
        if (mod_bestrace.Length > 10) {
            string[] arrStr = mod_bestrace.Split(',');
            // Each frame takes 8 comma-separated values, so the frame count is the field count
            // divided by 8 and rounded down; for example, 100 values give 12 frames and the last 4
            // values are ignored.
            int numFrames = arrStr.Length / 8;

            logMessage("Prefs best stored RACE has " + numFrames + " stored FRAMES");
            logMessage("Loaded race String := " + mod_bestrace.Substring(0, Mathf.Min(60, mod_bestrace.Length)));

            // The string is set through the PlayerCar_Script type, so it is a static field shared
            // by every car instance, while the frame count is set only on this loop's playerCar.
            PlayerCar_Script.playbackString = mod_bestrace;
            playerCar.playBackNum = numFrames;

            // The stored integer is divided by 100 before formatting; for example, 4523 becomes
            // 45.23.
            bestRaceTime = mod_besttime / 100f;
            logMessage("bestRaceTime=" + bestRaceTime);
            bestRaceString = getTimeText(bestRaceTime, false);
            gotRecord = true;

        }
        else {
            playerCar.playBackNum = 0;
            gotRecord = false;
			Debug.Log("ERROR, problem setting up playback race string !");
        }
    }


    /// <summary>
    /// Deletes the option keys, restores the in-memory defaults and writes them back through
    /// SaveOptions, then reapplies the quality level. When WIPE_enabled is set, it also clears the
    /// best race and sets the best time to 100000, so any positive time at or below that counts as
    /// a new best.
    /// </summary>
    void ResetOptionsSettings()
    {
        Debug.Log("ResetOptionsSettings ()");
        UnityEngine.PlayerPrefs.DeleteKey("opt_sound_vol");
        UnityEngine.PlayerPrefs.DeleteKey("opt_music_vol");
        UnityEngine.PlayerPrefs.DeleteKey("opt_gfx_qual");
        UnityEngine.PlayerPrefs.DeleteKey("opt_bright");
        UnityEngine.PlayerPrefs.DeleteKey("opt_steer");
        UnityEngine.PlayerPrefs.DeleteKey("opt_digital");
        UnityEngine.PlayerPrefs.DeleteKey("opt_autoGas");
        UnityEngine.PlayerPrefs.DeleteKey("opt_social");
        UnityEngine.PlayerPrefs.DeleteKey("exportMusic");
        UnityEngine.PlayerPrefs.DeleteKey("exportPath");
        UnityEngine.PlayerPrefs.DeleteKey("unfinishedBusiness");

        opt_sound_vol = 1;
        opt_music_vol = 0.5f;
        opt_gfx_qual = QualityLevel.Good;
        opt_bright = 0.5f;
        opt_steer = 0;
        opt_digital = 0;
        opt_autogas = 1;
        opt_social = 1;

        SaveOptions();
        SetupGameBrightness();
        UnityEngine.QualitySettings.currentLevel = opt_gfx_qual;

        if (WIPE_enabled) {
            mod_besttime = 100000;
            mod_bestrace = string.Empty;

            UnityEngine.PlayerPrefs.SetString("mod_bestrace", mod_bestrace);
            UnityEngine.PlayerPrefs.SetInt("mod_besttime", mod_besttime);
        }
    }


    /// <summary>
    /// Uses the same read-or-seed pattern as LoadSettings, then applies brightness and the graphics
    /// quality. The stored int is cast to QualityLevel, so it maps to that enum's order.
    /// </summary>
    void LoadOptions()
    {

        if (PlayerPrefs.HasKey("opt_sound_vol"))
        {
            opt_sound_vol = PlayerPrefs.GetFloat("opt_sound_vol");
        }
        else
        {
            UnityEngine.PlayerPrefs.SetFloat("opt_sound_vol", opt_sound_vol);
        }

        if (PlayerPrefs.HasKey("opt_music_vol"))
        {
            opt_music_vol = PlayerPrefs.GetFloat("opt_music_vol");
        }
        else
        {
            UnityEngine.PlayerPrefs.SetFloat("opt_music_vol", opt_music_vol);
        }



        if (PlayerPrefs.HasKey("opt_gfx_qual"))
        {
            opt_gfx_qual = (QualityLevel)PlayerPrefs.GetInt("opt_gfx_qual");
        }
        else
        {
            UnityEngine.PlayerPrefs.SetInt("opt_gfx_qual", (int)opt_gfx_qual);
        }

        if (PlayerPrefs.HasKey("opt_bright"))
        {
            opt_bright = PlayerPrefs.GetFloat("opt_bright");
        }
        else
        {
            UnityEngine.PlayerPrefs.SetFloat("opt_bright", opt_bright);
        }


        if (PlayerPrefs.HasKey("opt_steer"))
        {
            opt_steer = PlayerPrefs.GetInt("opt_steer");
        }
        else
        {
            UnityEngine.PlayerPrefs.SetInt("opt_steer", opt_steer);
        }

        if (PlayerPrefs.HasKey("opt_digital"))
        {
            opt_digital = PlayerPrefs.GetInt("opt_digital");
        }
        else
        {
            UnityEngine.PlayerPrefs.SetInt("opt_digital", opt_digital);
        }

        if (PlayerPrefs.HasKey("opt_autogas"))
        {
            opt_autogas = PlayerPrefs.GetInt("opt_autogas");
        }
        else
        {
            UnityEngine.PlayerPrefs.SetInt("opt_autogas", opt_autogas);
        }

        if (PlayerPrefs.HasKey("opt_social"))
        {
            opt_social = PlayerPrefs.GetInt("opt_social");
        }
        else
        {
            UnityEngine.PlayerPrefs.SetInt("opt_social", opt_social);
        }

        SetupGameBrightness();
        UnityEngine.QualitySettings.currentLevel = opt_gfx_qual;
    }

    /// <summary>
    /// Writes the same keys that LoadOptions reads, with the quality level stored as its int value.
    /// </summary>
    void SaveOptions()
    {
        UnityEngine.PlayerPrefs.SetFloat("opt_sound_vol", opt_sound_vol);
        UnityEngine.PlayerPrefs.SetFloat("opt_music_vol", opt_music_vol);
        UnityEngine.PlayerPrefs.SetInt("opt_gfx_qual", (int)opt_gfx_qual);
        UnityEngine.PlayerPrefs.SetFloat("opt_bright", opt_bright);
        UnityEngine.PlayerPrefs.SetInt("opt_steer", opt_steer);
        UnityEngine.PlayerPrefs.SetInt("opt_digital", opt_digital);
        UnityEngine.PlayerPrefs.SetInt("opt_autogas", opt_autogas);
        UnityEngine.PlayerPrefs.SetInt("opt_social", opt_social);
    }


    // if the car is dragged move the camera
    void doDragCar()
    {
        // Horizontal drag is scaled far more than vertical drag (0.75 against 0.05) before
        // platform scaling. For example, a drag of (10, 10) gives (7.5, 0.5), which is sent as
        // (1.875, 0.25) on iOS and as (15, -1) elsewhere, where the vertical sign is also flipped.
        float mdx = tch.dragLeftRight * 0.75f, mdy = tch.dragUpDown * 0.05f;

        // With no drag there is no camera call and the idle timer is not reset, so the random idle
        // camera can still start.
        if (mdx == 0 && mdy == 0)
        {
            return;
        }

        if (iOS)
        {
            camra.dragSpinCam(mdx * 0.25f, mdy * 0.5f);
        }
        else
        {
            camra.dragSpinCam(mdx * 2, -mdy * 2);
        }
        // Any drag resets the idle time, which delays the random camera view that FixedUpdate
        // starts after 10 idle seconds.
        menuIdleTime = 0f;

    }


    void Update()
    {

        pressBack = false;
        // pressBack is cleared every frame and set again while Escape is held, so it reflects the
        // key state for this frame only.
        if (Input.GetKey(KeyCode.Escape))
        {
            pressBack = true;
        }

        sm.UpdateBounds();

        // Loading is retried only once DRscript is assigned, and stops after getMyBestRace sets
        // gotRecord.
        if (DRscript != null)
        {
            if (!gotRecord)
                LoadSavedRace();
        }

        if (tch != null)
            tch.updateTouch();
    }

    /// <summary>
    /// In states 2, 3, 4 and 8, a ray is cast from half a unit above the car toward the sun, with
    /// the ray's vertical part scaled by 0.6. A hit on layer 13 or 15 lowers the target to 0.2;
    /// otherwise the target is sunIntensity.
    /// </summary>
    private void updateSunLight()
    {
        float targetIntens = sunIntensity;
        if ((gameState > 1 && gameState < 5) || (gameState==8)) {
            RaycastHit hit;
            Vector3 sunDir = -sunLightCarObj.transform.forward;
            sunDir.y *= 0.6f;
            sunDir.Normalize();

            Vector3 raycastPos = playerCar.gameObject.transform.position;
            raycastPos.y += 0.5f;

            if(Physics.Raycast(raycastPos, sunDir, out hit, float.PositiveInfinity,(1 << 13) | (1 << 15))) {
                targetIntens = 0.2f;
            }
        }
        // Each call closes deltaTime times 4 of the remaining gap, so at a 0.02 s step, 8% of the
        // gap closes and the light fades in and out of shade instead of jumping.
        sunLightCar.intensity += (targetIntens - sunLightCar.intensity) * Time.deltaTime*4f;
    }

    /// <summary>
    /// Advances the timers tied to each game state at the fixed physics step. State 10 is switched
    /// to state 0 on the first step that sees it, and nothing else runs on that step.
    /// </summary>
    void FixedUpdate()
    {

        frameCount++;

        updateSunLight();

        // if this is the first frame of the game, do some random shit
        if (gameState == 10)
        {
            ChangeGameState(0);
            return;
        }



        if (gameState == 2)
        {
            // In state 2 both race timers run and raceTimerFinish mirrors raceTimer, so it holds
            // the last racing time once the state changes.
            raceTimer += Time.deltaTime;
            raceTimerNoStop += Time.deltaTime;
            raceTimerFinish = raceTimer;
            carMove = playerCar.rigidbod.velocity;

        }


        else if (gameState == 3)
        {
            // get race time anyway, incase its the best time.
            raceTimerNoStop += Time.deltaTime;
        }

        else if (gameState == 1)
        {
            // State 1 counts raceTimer down from the 2.9999 set by ChangeGameState.
            raceTimer -= Time.deltaTime;
            // once timer is past zero, enable diff timer (or whatever)
            dontShowDiff = false;
        }

        else if (gameState == 0)
        {
            // For the first 10 idle seconds the timer only accumulates. After that, a random
            // camera view is chosen each time the timer crosses a multiple of 10; for example,
            // going from 19.99 to 20.01 changes old10ths 1 to new10ths 2 and starts a view.
            if (menuIdleTime < 10)
            {
                menuIdleTime += Time.deltaTime;
            }
            else
            {
                int old10ths, new10ths;
                old10ths = (int)(menuIdleTime / 10);
                menuIdleTime += Time.deltaTime;
                new10ths = (int)(menuIdleTime / 10);
                if (old10ths != new10ths)
                {
                    float doRng = Random.Range(0.5f, 0.75f);
                    DoRandomViewCam(doRng);
                }

            }
            // if user is dragging outside of the menu then drag the cam
            doDragCar();

        }
     

    }

    // NEW "VIRTUAL SPOILER" stuff:
    void SetSpoilerAngle()
    {
        // Each unit of mod_spoiler adds 12 to the wing's angle offset, so 0.5 gives 6. When no
        // spoiler is cached, this call only looks one up, and the angle is applied on a later
        // call.
        if (carSpoiler != null)
        {
            carSpoiler.angleOffset = mod_spoiler * 12;
        }
        else
        {
            getSpoilerObject();
        }
    }

    void getSpoilerObject()
    {
        // Leaves carSpoiler unchanged when the car or its spoiler object is missing.
        if ((playerCar != null) && (playerCar.plySpoil != null))
        {
            carSpoiler = playerCar.plySpoil.GetComponent<CarWing_Script>();
            Debug.Log("getSpoilerObject carSpoiler OK");
        }
        else
        {
            Debug.Log("getSpoilerObject carSpoiler==null");
        }
    }

    /// <summary>
    /// mod_susp is centred on 0.5, so suspExt ranges around zero and suspCom is its opposite. For
    /// example, mod_susp 0.7 gives suspExt 0.2, a travel of 0.425 + 0.025 = 0.45 and a damper of
    /// 150 - 36 = 114. Higher settings give longer travel, stiffer springs and less damping.
    /// </summary>
    void setupSusp(GameObject wheelob, bool front)
    {
        float suspExt = mod_susp - 0.5f;
        float suspCom = -suspExt;

        if (wheelob != null)
        {
            WheelCollider wWheel = (wheelob.collider.GetComponent(typeof(WheelCollider)) as WheelCollider);
            // Travel uses suspExt before the truck multipliers below change it, so for trucks only
            // the spring and damper differ.
            wWheel.suspensionDistance = 0.425f + 0.125f * suspExt;
            JointSpring spring = wWheel.suspensionSpring;
            if (front)
            {
                // Truck front springs get 90% of the extension effect with damping unchanged,
                // while the rear gets 1.4 times both.
                if (carIsTruck) { suspExt *= 0.9f; suspCom *= 1f; }
                spring.spring = springMinF * 0.92f + 0.92f * springAddF * suspExt;
                spring.damper = 150f + 180 * suspCom;
            }
            else
            {
                if (carIsTruck) { suspExt *= 1.4f; suspCom *= 1.4f; }
                spring.spring = springMinR * 0.92f + 0.92f * springAddR * suspExt;
                spring.damper = 150f + 180 * suspCom;
            }
            // JointSpring is a struct, so the edited copy must be assigned back or the wheel keeps
            // its old spring.
            wWheel.suspensionSpring = spring;
            Debug.Log("         SUSP:-" + wheelob.name + " = " + spring.spring + " : " + spring.damper);
        }
        else
        {
            Debug.LogWarning("WARNING !!!! CANNOT SETUP SUSPENSION, wheelob=null");
        }
    }


    // MAIN "SUSPENSION" function
    public void SetupSuspension()
    {
        // Finds the four wheel colliders by scene name, passing false for the rear pair and true
        // for the front pair; a wheel that is not found is logged and skipped.
        Debug.Log("    SETUP suspension()");

        GameObject wheelob = GameObject.Find("BackRightWheelCollider");
        setupSusp(wheelob, false);
        wheelob = GameObject.Find("BackLeftWheelCollider");
        setupSusp(wheelob, false);
        wheelob = GameObject.Find("FrontLeftWheelCollider");
        setupSusp(wheelob, true);
        wheelob = GameObject.Find("FrontRightWheelCollider");
        setupSusp(wheelob, true);

    }


    void SetupGameBrightness()
    {
        GameObject sunob = GameObject.Find("SunLight");
    }


    void StartSpinCam(float sideOff)
    {
        // Each spin helper finds the object tagged MainCamera and messages it and its parents.
        // Nothing happens when that object or a receiver is missing. The mode message goes out
        // before SetSideOffset.
        GameObject camob = GameObject.FindGameObjectWithTag("MainCamera");
        if (camob != null)
        {
            camob.SendMessageUpwards("StartSpinCam", 0, SendMessageOptions.DontRequireReceiver);
            camob.SendMessageUpwards("SetSideOffset", sideOff, SendMessageOptions.DontRequireReceiver);
        }
    }

    void StartSpinCamGarage(float sideOff)
    {
        GameObject camob = GameObject.FindGameObjectWithTag("MainCamera");
        if (camob != null)
        {
            camob.SendMessageUpwards("StartSpinCamGarage", 0, SendMessageOptions.DontRequireReceiver);
            camob.SendMessageUpwards("SetSideOffset", sideOff, SendMessageOptions.DontRequireReceiver);
        }
    }

    void StartSpinCamGameOver(float sideOff)
    {
        GameObject camob = GameObject.FindGameObjectWithTag("MainCamera");
        if (camob != null)
        {
            camob.SendMessageUpwards("StartSpinCamGameOver", 0, SendMessageOptions.DontRequireReceiver);
            camob.SendMessageUpwards("SetSideOffset", sideOff, SendMessageOptions.DontRequireReceiver);
        }
    }

    void StopSpinCam()
    {
        // Without an object tagged MainCamera, the spin keeps running.
        GameObject camob = GameObject.FindGameObjectWithTag("MainCamera");
        if (camob != null)
        {
            camob.SendMessageUpwards("StopSpinCam", SendMessageOptions.DontRequireReceiver);
        }
    }

    void DoRandomViewCam(float rng)
    {
        camra.DoRandomViewCam(rng);

    }

    public void ReceiveScore(int score)
    {
    }

    public void RenderFacebookFriends()
    {
    }

    void resetCam(bool staticCam)
    {
      
        // The camera is reset once, set to spin at side offset -1.4, then given spin angle -165,
        // height 1.6 and zero spin damping. It is reset again so the reset uses those values, and
        // one update is forced so they show without easing.
        camra.ResetCamPos();

        StartSpinCam(-1.4f);
        camra.dragSpinCam(0, 0);
        camra.spinOffset = -165f;
        camra.heightOffset = 1.6f;
        camra.spinRotationDamping = 0f;
        camra.ResetCamPos();
        camra.DoCamUpdate(false);


    }
 
    public void showWirelessIcon()
    {
        // Draws a pulsing wireless icon while showNetworkTimer is positive, counting the timer
        // down by frame time; with no network it clears the timer and draws nothing. The alpha
        // swings between 0.15 and 0.65 about every 3.14 seconds, and GUI.color is restored to
        // white so later GUI calls are not faded.
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            showNetworkTimer = 0f;
            return;
        }
        // flash the icon for 20 seconds ( 10 seconds for each x2 scan)
        if (showNetworkTimer > 0) {
            showNetworkTimer -= Time.deltaTime;
            float iconAlpha = Mathf.Sin(Time.realtimeSinceStartup * 2f) * 0.25f + 0.4f;
            GUI.color = new Color(1f, 1f, 1f, iconAlpha);
            quickBut(icon_wireless, 0f, 0f, 0.8f, 0.8f, false, false);
            GUI.color = Color.white;
        }
    }

    /// <summary>
    /// Transition work runs only when the state actually changes. Each block below keys on the
    /// target state, several can run for one call, and the previous state is stored only at the
    /// end.
    /// </summary>
    public void ChangeGameState(int newState)
    {
        // Entering state 0 triggers a garbage collection and an asset unload even when the game is
        // already in state 0, because this runs before the change check.
        if (newState == 0) {
            Debug.Log("System.GC() ");
            System.GC.Collect();
            Debug.Log("Resources.UnloadUnusedAssets() ");
            Resources.UnloadUnusedAssets();
        }

        Debug.Log("ChangeGameState() " + newState);

        if (gameState != newState)
        {
            bool resetAllDriftValues = false;

            // in case we are exiting the garage early, stop the sound
            if (sfx_garage != null)
            {
                // Any garage sound loop is stopped and destroyed on every real state change, and
                // entering state 7 starts a new one below.
                sfx_garage.Stop();
                Destroy(sfx_garage);
                sfx_garage = null;
            }

            if (gameState == 7)
            {
                iCadeBinding.setActive(true);
            }

            bool leavingRace = false;
            // States 2, 3 and 10 count as leaving a race. Only a move from one of them to state 0
            // clears the finish, drift and downhill data and can restart leaderboard setup.
            leavingRace = (gameState == 2) || (gameState == 3) || (gameState == 10);

            if (leavingRace) {
                if (newState == 0) {
                    sentScore = false;
                    cachedRace = false;
                    finishTimer = 0f;
                    freeDrive = false;
                    awardedText = string.Empty;
                    resetAllDriftValues = true;
                   
                    downhill = false;
                    input_steer_lag = input_steer = 0f;
                    showNetworkTimer = 20f;

                    if (PLUGINS.m != null) // non-amazon version only
                        PLUGINS.m.ad_Start_interstitial();

                    if (Application.internetReachability != NetworkReachability.NotReachable) {
                        // Leaderboard setup is retried only when online and Game Center cannot be
                        // used or no leaderboard has been fetched. showNetworkTimer at 20 keeps
                        // the wireless icon flashing for 20 seconds.
                        if (!canUseGameCenter || !gotLeaderboard) {
                            setupGameCenterGoogPlay();
                            showNetworkTimer = 20f;
                        }
                    }
                }
            }

            // Setup for state 0 runs on every entry, whatever the previous state.
            // resetAllDriftValues is true only when arriving from a race, and it chooses ResetCar
            // over ResetCarIgnoreY.
            if (newState == 0)
            {
                // reset the race times etc
                sentScore = false;
                downhill = false;
                QualitySettings.lodBias = 1.4f;
                input_steer_lag = input_steer = 0f;

                useGUILayout = true;
                frameCount = 0;

                if (trkGen != null)
                {
                    if (SkyBoxSwapEnabled) {
                        RenderSettings.skybox = SkyBoxMaterials[0];
                    }
                    trkGen.updateTrackSegments(0, true);


                }
                handleMenuMusic(true);
                ghostValid = false;
                playerCar.SetGhostCarVisibility(false);
                wrongWayTimer = 0;
                // setup practice stage, 0=nothing, 1=not done backwards, 2=not done abs, 3=drift mode, 4=not done gears, 5=x2, 
                awardedText = string.Empty;
                practiceStage = 0;
                practiceMode = false;

                if (resetAllDriftValues) {
                    playerCar.ResetCar(false);
                } else {
                    playerCar.ResetCarIgnoreY(false);
                }
                // set first gear
                playerCar.CurrentGear = 0;
                playerCar.EngineRPM = playerCar.MinEngineRPM;
                playerCar.timerBackFire = 0f; // prevent any backfires from trickling through

                // The spoiler is looked up again here, so a spoiler that was created or replaced
                // since the last lookup is used before it is fixed and its model is set up.
                getSpoilerObject();
                // for "virtual spoiler", reset spoiler to horizontal;
                if (carSpoiler != null) {
                    Debug.Log("RESET SPOILER carSpoiler = OK");
                    carSpoiler.FixSpoiler();
                    playerCar.spoiler_broken = false;
                }
                else {
                    Debug.Log("WARNING carSpoiler = null, cant fix it, when resetting car");

                }


                waitPostRace = newBestRace = false;
                // Reloading the stored best here means a record saved during the last race becomes
                // the ghost for the next one.
                LoadSavedRace();
                practiceMode = false;
                menuIdleTime = 0f;

                // camera start point
                resetCam(resetAllDriftValues);

                // Any one of these purchases, or the all-cars product, sets bought_car and unlocks
                // downhill; nothing here clears them when none match.
                if (checkBought("6809")
                    || checkBought("6810")
                    || checkBought("6811")
                    || checkBought("6812")
                    || checkBought("6813")
                    || checkBought("6814")
                    || checkBought("6815")
                    || checkBought("6816")
                    || checkBought("6817")
                    || checkBought(productIDallCars)
                    ) {
                    bought_car = 1;
                    unlockDownHill = true;
                }

                if (carSpoiler != null) {
                    carSpoiler.setupWingModel();
                }
                if (PlayerCar_Script.m != null) {
                    PlayerCar_Script.m.SetInCarView(false);
                }
                // if any objects need to reset, easiest way is to send an
                // update message ("OnResetTrack) to them all.
                Debug.Log("reset the physics object's positions-------------------");

                // Track objects are reset by sending OnResetTrack to each trackGenObject under
                // a-gen-track-objects; an object without a handler is skipped because no receiver
                // is required.
                GameObject goRoot = GameObject.Find("a-gen-track-objects");
                if (goRoot != null)
                {
                    trackGenObject[] tob = goRoot.GetComponentsInChildren<trackGenObject>();

                    foreach (trackGenObject to in tob) {

                        to.SendMessage("OnResetTrack", SendMessageOptions.DontRequireReceiver);
                    }
                    Debug.Log("tried to reset trackObj positions :" + tob.Length);
                }
                else
                {
                     Debug.Log("Warning, couldn't find objects in order to reset the physics positions");
                }

                if (PLUGINS.m != null) // non-amazon version only
                    PLUGINS.m.ad_Start();

            } else if (((newState != 9) && (newState != 11) && (newState != 7)))
            {
                // For every other target state except 9, 11 and 7, the ad is stopped; those three
                // leave the ad as it was.
                if (PLUGINS.m != null) // non-amazon version only
                    PLUGINS.m.ad_Stop();
            }


            // if moving to paused game state, stop racing !
            if (newState == 1 || newState == 8)
            {
                // States 1 and 8 start a countdown. raceTimer is set just under 3 so that
                // FixedUpdate takes it past zero after about 3 seconds, and the level-of-detail
                // bias is set to 1.5, or to 1.0 on slow devices.
                StopSpinCam();
                waitPostRace = newBestRace = false;
                raceTimer = 2.9999f;
                Debug.Log("newState==1, raceTimer= " + raceTimer);
                camra.SetSideOffset(0f);
                raceTimerNoStop = 0f;

                // drop render distance for a bit of extra performance
                QualitySettings.lodBias = 1.5f;
                if (device_slow)
                    QualitySettings.lodBias = 1.0f;

            }

            if (newState == 1 || newState == 2 || newState == 8)
            {
                // Clears the per-run crash, jump and brake flags for states 1, 2 and 8. State 2
                // arrives with raceTimer as the countdown left it, and that value is only logged.
                useGUILayout = false;
                raceTimerNoStop = 0;

                usedBrakes = false;

                // these are not resetting otherwise
                // probably cause resetcar isnt called
                // when you're not in free drive.
                playerCar.rolledOver = false;
                playerCar.crashedOut = false;
                playerCar.jumpDist = 0f;
                bigJump = false;
                cachedRace = false;

                if (newState == 2)
                {
                    Debug.Log("newState==2, raceTimer= " + raceTimer);
                }

            }

            if (newState == 2)
            {
                // unfreeze the car when racing starts

                playerCar.unFreezeRigidBody();
            }

            if (newState == 3)
            {
                // steady the camera for a sec after finishing.
                QualitySettings.lodBias = 1.5f;
                input_steer_lag = input_steer = 0f;
                // The finish timer is set to 5 on entering state 3, and entering state 4 sets it
                // to -1.
                finishTimer = 5f; // AGENT MODE TIMER finish
                Debug.Log("finishTimer= " + finishTimer);
                handleMenuMusic(true);
                if (sound_finish != null) {
                    PlayMenuSound(sound_finish, 1f, opt_sound_vol*menuFinishVolMult);
                }
                if (sound_finish_crowd != null && !practiceMode) {
                    PlayMenuSound(sound_finish_crowd, 1f, opt_sound_vol);
                }
                // when you new best, disable other diff timer for a sec.
                if (!playerCar.PlaybackAvailable(false) ) {
                    dontShowDiff = true;
                }
            }

            if (newState == 4)
            {
                finishTimer = -1f; // AGENT MODE allow menu etc
            }

            if (newState == 6)
            {
                // for iCade
                myJoypad.iCadeDetected = false;

            }

            // transitioning to the SHOP, make sure its well stocked
            if (newState == 7) {
                // Entering state 7 resets the shop description timer, starts the garage camera at
                // offset 3.5, and keeps the looping garage sound in sfx_garage so the next state
                // change can stop it.
                shopDescripTimer = 0f;
                StartSpinCamGarage(3.5f);
                sfx_garage = PlayMenuSoundLoop(sound_inGarage, 1f, opt_sound_vol * 0.45f);
            }

            if (newState == 9) {
                StartSpinCam(2f);

            }

            if (newState == 11) {
                StartSpinCam(2f);

            }
            if (newState == 12) {
                StartSpinCam(0f);
            }

            // in case practice mode, arrow keys get stuck.
            if (newState == 8)
            {
                // State 8 is never stored: it is rewritten to state 1 with free drive and practice
                // mode set, after the state-1 setup above has run for it.
                newState = 1;
                freeDrive = true;
                practiceMode = true;
            }

            // lastGameState takes the old state only here, after every block above has compared
            // against it, so those blocks still read gameState as the previous state.
            lastGameState = gameState;
            gameState = newState;
            // The terrain object receives the stored state, so a request for state 8 arrives there
            // as 1.
            if (terrainObj != null)
                terrainObj.SendMessageUpwards("SetGameState", gameState);

        }

    }

}
