/*
 * Draws on-screen driving buttons and merges them with the keyboard axes into public throttle,
 * brake, e-brake and steering values, and plays positioned sounds. Start sets whether hit tests
 * read touches or the mouse, and a button scale from screen width; quickBut reads both.
 * renderTouchGui places five buttons through quickBut, which draws, clamps and hit-tests each one,
 * then smooths steering and throttle into the lag fields. updateTouch separately stores taps and
 * drags from raw touches.
 */
using UnityEngine;

public class DummyScript : MonoBehaviour
{
    bool iOS;
    myTouch tch;
    public GameObject spriteManagerObj;
    public GameObject spritePrefab;
    GameObject spriteContainer;
    GameObject soundContainer;

    public Texture2D icon_gas;
    public Texture2D icon_brake;
    public Texture2D icon_eBrake;
    public Texture2D icon_left;
    public Texture2D icon_right;

    public float input_gas;
    public float input_gas_lag ;
    public float input_brake;
    public float input_steer;
    public float input_steer_lag;
    public bool input_eBrake;


    bool touchTap = false;
    Vector3 tapPos;
    float dragLeftRight;
    float dragUpDown;
    float butScale = 1.0f;
    float opt_soundVol = 1.0f;
    // Use this for initialization
    void Start()
    {
        Debug.Log("System OS = " + SystemInfo.operatingSystem);

        // An OS string containing "Mac" or "Win" selects mouse input; any other string selects
        // touch input.
        if (SystemInfo.operatingSystem.Contains("Mac"))
        {
            iOS = false;
        }
        else
        {
            iOS = true;
        }
        if (SystemInfo.operatingSystem.Contains("Win"))
        {
            iOS = false;
        }

        // A 400-pixel-wide screen gives 400 / 800 = 0.5, so a 128-pixel icon is drawn 64 pixels
        // wide.
        if (Screen.width > 800)
        {
            butScale = 1.0f;
        }
        else
        {
            butScale = Screen.width / 800.0f;
        }

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnGUI_off()
    {
        renderTouchGui();
    }

    /// <summary>
    /// Uses GUI drawing, so it only works when called during a GUI event. Keyboard axes are read
    /// first and any pressed button then overrides them.
    /// </summary>
    void renderTouchGui()
    {
        int screenWidth = Screen.width;
        int screenHeight = Screen.height;

        float buttonOpAlpha = 1.0f;

        float fps = 0;
        if (Time.deltaTime > 0)
        {
            fps = 1 / Time.deltaTime;
        }
        int fpsInt = (int)fps;
        string myText = "fps= " + fpsInt;
        // Black text drawn two pixels below and right of the white copy gives the fps counter a
        // drop shadow.
        GUI.color = Color.black;
        GUI.Label(new Rect(5, 55, 90, 30), myText);
        GUI.color = Color.white;
        GUI.Label(new Rect(3, 53, 90, 30), myText);

        screenWidth = Screen.width;
        screenHeight = Screen.height;

        float TouchButSc = 1.0f;
        // With a 100-pixel icon and butScale 1, gap is 125: gas sits at (W-50, H-50), e-brake 125
        // above it, brake 125 to its left.
        float wid = icon_gas.width * butScale * TouchButSc;
        float gap = wid * 1.25f;
        float posX = screenWidth - wid / 2;
        float posY = screenHeight - wid / 2;


        //throttle
        input_gas = Input.GetAxis("Vertical");
        int gasRes = quickBut(icon_gas, posX, posY, TouchButSc, TouchButSc, true, true);

        if (gasRes != 0) { input_gas = 1.0f; }


        int eBrakeRes = quickBut(icon_eBrake, posX, posY - gap, TouchButSc, TouchButSc, true, true);
        if (eBrakeRes != 0)
        {
            input_eBrake = true;
        }
        else
        {
            input_eBrake = false;
        }

        // Brake is cleared each call and, checked after gas, replaces the throttle with -1 while
        // pressed.
        input_brake = 0.0f;
        int brakeRes = quickBut(icon_brake, posX - gap, posY, TouchButSc, TouchButSc, true, true);
        if (brakeRes != 0)
        {
            input_gas = -1.0f;
            input_brake = 1.0f;
        }

        //left right
        input_steer = Input.GetAxis("Horizontal");

        posX = wid / 2;
        int leftRes = quickBut(icon_left, posX, posY, TouchButSc, TouchButSc, true, true);
        if (leftRes != 0) { input_steer = -1.0f; }
        int rightRes = quickBut(icon_right, posX + gap, posY, TouchButSc, TouchButSc, true, true);
        if (rightRes != 0) { input_steer = 1.0f; }



        // Exponential smoothing: lag moves toward a held direction at rate 1.5 and back toward
        // zero at 3.5. At deltaTime 0.02, lag 0 and steer 1, lag becomes 0.03.
        if (input_steer != 0)
        {
            input_steer_lag += (input_steer - input_steer_lag) * Time.deltaTime * 1.5f;
        }
        else
        {
            input_steer_lag += (input_steer - input_steer_lag) * Time.deltaTime * 3.5f;
        }
        // Throttle uses rate 4: lag 0 toward gas 1 at deltaTime 0.02 gives 0.08.
        input_gas_lag += (input_gas - input_gas_lag) * Time.deltaTime * 4.0f; ;
    }

    //return 0=nothing, 1=pressed, 2=held
    int quickBut(Texture tex, float x, float y, float sx, float sy, bool center, bool touchable)
    {
        if (tex == null)
        {
            return 0;
        }

        int scrW = Screen.width;
        int scrH = Screen.height;

        int retVal = 0;

        float wid = tex.width * sx * butScale;
        float hi = tex.height * sy * butScale;

        if (center)
        {
            x -= wid / 2;
            y -= hi / 2;
        }

        // Keeps the button 3 pixels inside each screen edge: a 100-wide button centred at x=20
        // starts at -30 and is moved to 3.
        float dist = 3.0f;
        if (x < dist)
        {
            x = dist;
        }
        if (x + wid > scrW - dist)
        {
            x = scrW - (dist + wid);
        }
        if (y < dist)
        {
            y = dist;
        }
        if (y + hi > scrH - dist)
        {
            y = scrH - (dist + hi);
        }


        GUI.DrawTexture(new Rect(x, y, wid, hi), tex);

        if (touchable)
        {
            // Touch positions start at the bottom-left, GUI rects at the top-left, so the rect's
            // bottom edge is converted: scrH 600, y 500, hi 80 gives 20. A 15-pixel margin is
            // added.
            if (iOS == true)
            {
                //y coordinate flip on apple for check:
                retVal = checkTouch(x, (scrH - (y + hi)), wid, hi, 15);
            }
            else
            {

                if ((Input.GetMouseButtonDown(0)) || (Input.GetMouseButton(0)) == true)
                {
                    //raw mouse position
                    Vector3 mousePos = Input.mousePosition;
                    //2 and 4 for down and hold
                    mousePos.y = Screen.height - mousePos.y;
                    if (mousePos.x >= x && mousePos.x <= x + wid)
                        if (mousePos.y >= y && mousePos.y <= y + hi)
                        {
                            // The first frame of a click inside the rect returns 2 + 2 = 4, later
                            // held frames 2; a click outside returns 0.
                            int mouseRes = 0;
                            if (Input.GetMouseButtonDown(0) == true)
                            {
                                mouseRes += 2;
                            }
                            if (Input.GetMouseButton(0) == true)
                            {
                                mouseRes += 2;
                            }
                            return mouseRes;
                        }
                }
            }
        }

        return retVal;
    }

    /// <summary>
    /// Each touch's position is normalised to -1..1 from the screen centre; a beginning touch sets
    /// touchTap and tapPos.
    /// </summary>
    void updateTouch()
    {
        touchTap = false;
        foreach (Touch theTouch in Input.touches)
        {
            float dy = theTouch.position.y - Screen.height / 2.0f;
            dy /= Screen.height / 2.0f;
            float dx = theTouch.position.x - Screen.width / 2.0f;
            dx /= Screen.width / 2.0f;

            if (theTouch.phase == TouchPhase.Began)
            {
                touchTap = true;
                tapPos = theTouch.position;
            }

            // Drags count only above the bottom eighth: dy > -0.75 means y > height/8, e.g. above
            // 100 on an 800-high screen.
            if (theTouch.phase == TouchPhase.Moved)
            {
                //if not pressing reload
                if (dy > -0.75f)
                {
                    {
                        dragLeftRight = theTouch.deltaPosition.x;
                        dragUpDown = -theTouch.deltaPosition.y;
                    }
                }
            }
        }

    }

    //returns 0=none, 1=down, 2=held, 3=both
    int checkTouch(float x, float y, float wid, float hi, float extra)
    {
        // Sets bit 1 when a touch begins over the padded rect and bit 2 while one moves or rests
        // there, so several touches can give 3.
        int outRes = 0;
        foreach (Touch theTouch in Input.touches)
        {
            bool insideX = theTouch.position.x >= x - extra && theTouch.position.x <= x + wid + extra;
            bool insideY = theTouch.position.y >= y - extra && theTouch.position.y <= y + hi + extra;
            if (insideX && insideY)
            {
                if (theTouch.phase == TouchPhase.Began)
                {
                    outRes |= 1;
                }
                if (theTouch.phase == TouchPhase.Moved || theTouch.phase == TouchPhase.Stationary)
                {
                    outRes |= 2;
                }
            }
        }
        return outRes;
    }




    public void PlaySound(AudioClip sound, Vector3 pos, float pit, float vol, bool loop, GameObject parentObj, int pri)
    {
        // Each call creates its own object and AudioSource, so sounds overlap freely.
        GameObject soundObject = new GameObject("Temp (Sound)");
        AudioSource audioSource = soundObject.AddComponent<AudioSource>();

        soundObject.name = "Sound " + sound.name;
        audioSource.maxDistance = 70;
        audioSource.rolloffMode = AudioRolloffMode.Linear;

        audioSource.clip = sound;
        audioSource.volume = vol * opt_soundVol;
        audioSource.pitch = pit;
        soundObject.transform.position = pos;
        audioSource.priority = pri;

        audioSource.Play();

        // A given parent wins over the sound container; with neither, the object stays at scene
        // root.
        if (parentObj != null)
        {
            soundObject.transform.parent = parentObj.transform;

        }
        else if (soundContainer != null)
        {
            soundObject.transform.parent = soundContainer.transform;
        }

        // Non-looping sounds remove themselves 0.15 s after the clip ends; looping ones remain
        // until destroyed elsewhere.
        if (loop == false)
        {
            if (pri == 69)
            {
                Destroy(soundObject, sound.length + 0.15f);
            }
            else
            {
                Destroy(soundObject, sound.length + 0.15f);
            }
        }

    }


}
