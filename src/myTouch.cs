/*
 * Collects touch input once per frame into public flags and drag deltas that other scripts read,
 * and answers whether a screen rectangle was hit. Start chooses between real touches and a
 * left-mouse imitation. updateTouch has to be called from outside each frame, since Update is
 * empty. It clears the flags, counts down touchTapDelay and refills the flags from Input.touches
 * or the mouse. Rectangle checks take y measured from the top of the screen.
 */
using UnityEngine;

public class myTouch : MonoBehaviour
{
	public float dragLeftRight;
	public float dragUpDown;
	public bool touchTap;
	public bool touchDown;
	public bool touchUp;
	public bool touchDrag;
    public float touchTapDelay; // wont give touchTap until time expires
	public Vector3 dragPos=Vector3.zero;
	public Vector2 dragRaw=Vector2.zero;
	public Vector3 tapPos=Vector3.zero;
	private bool iOS;
	[HideInInspector]
	public int delay;
	
	private int updateFrameCount=-1;

	private Vector3 mouseOldPos;
	private Vector3 mouseMove;
	
	
	void Start ()
	{
		// Real touches are used unless the OS string contains "Mac" or "Win".
		if(SystemInfo.operatingSystem.Contains("Mac"))
		{
			iOS=false;
		}
		else
		{
			iOS=true;
		}
		if(SystemInfo.operatingSystem.Contains("Win"))
		{
			iOS=false;
		}
		Debug.Log("iOS "+iOS);
	}
	
	/// <summary>
	/// Drag values are the mouse movement since the last call. The flags are only ever set here,
	/// because updateTouch clears them first.
	/// </summary>
	void fakeTouch()
	{
		mouseMove=Input.mousePosition-mouseOldPos;
	
		if(Input.GetMouseButtonDown(0))
		{
			touchTap=true;
			tapPos=Input.mousePosition;
		}
		if(Input.GetMouseButton(0))
		{
			touchDown=true;
			tapPos=Input.mousePosition;
			touchDrag=true;
			dragLeftRight=mouseMove.x;
			dragUpDown=mouseMove.y;
			dragRaw=new Vector2(dragLeftRight, dragUpDown);
		}
		if(Input.GetMouseButtonUp(0))
		{
			touchUp=true;
			touchDrag=false;
			touchDown=false;
			tapPos=Input.mousePosition;
		}		
		
		mouseOldPos=Input.mousePosition;
	}

	void Update ()
	{
	}
	
	
	public void delayFrame()
	{
		// With delay at 2, the next updateTouch call decrements it to 1 and returns without
		// clearing the flags. The call after that reaches 0 and proceeds. Until then, checkTouch
		// and getTouchBox report nothing.
		delay=2;
	}
	
	public void updateTouch()
	{
		if(delay>0)
			delay--;
			
		// Extra calls in the same frame return early, so several scripts can call this without
		// wiping each other's results.
		if(updateFrameCount==Time.frameCount || delay>0)
		{	
			return; // only call 1x per frame
		}
	
		updateFrameCount=Time.frameCount;
		
		touchTap=false;
		touchDown=false;
		touchUp=false;
		touchDrag=false;
		dragLeftRight=0.0f;
		dragUpDown=0.0f;
		dragRaw=Vector2.zero;

        if (touchTapDelay > 0)
        {
            // When deltaTime is 0, the countdown drops 0.01 per call so the delay still runs out.
            if (Time.deltaTime == 0)
            {
                touchTapDelay-=0.01f;
            }
            else
            {
                touchTapDelay -= Time.deltaTime;
            }
        }

        if (!iOS)
		{
			
			fakeTouch();
			return;
		}
		
		foreach(Touch touch in Input.touches)
		{
			if(touch.phase==TouchPhase.Moved )
			{
				dragLeftRight=touch.deltaPosition.x;
				dragUpDown=-touch.deltaPosition.y;
                // Only dragRaw is tripled on Android phones; dragLeftRight and dragUpDown keep the
                // raw delta.
                if (MainLoop_Script.m.androidPhone)
                {
                    dragRaw = touch.deltaPosition * 3;
                }
                else
                {
                    dragRaw = touch.deltaPosition;
                }
				touchDrag=true;
				dragPos=touch.position;
			}
			
		    // Taps are ignored until touchTapDelay has run out, although drags are still reported.
		    if (touchTapDelay <= 0)
            {
                if (touch.phase == TouchPhase.Began)
			    {
				    touchTap=true;
				    tapPos=touch.position;
			    }
            }
		}
	}
	
	/// <summary>
	/// Unlike the other checks, y is used in bottom-up screen coordinates with no flip. Returns the
	/// delta of the first moving touch inside the widened box, or zero.
	/// </summary>
	public Vector2 checkDrag(float x, float y, float wid, float hi, float extra)
	{
		foreach(Touch touch in Input.touches)
		{
			if(touch.phase==TouchPhase.Moved)
			{
				if(touch.position.x >= x-extra && touch.position.x <= x+wid+extra)
				{
					if(touch.position.y >= y-extra && touch.position.y <= y+hi+extra)
					{
						return touch.deltaPosition;
					}
				}
			}
		}
		return Vector2.zero;
	}

    /// <summary>
    /// Returns the touch position as 0 to 1 fractions of the box widened by extra. For example, x =
    /// 0, wid = 100, extra = 10 and a touch at x = 60 gives 70 / 120 = 0.583. The result is (-1,
    /// -1) when nothing is inside or a delay is pending.
    /// </summary>
    public Vector2 getTouchBox(float x, float y, float wid, float hi, float extra)
    {
        // return drag pos 0 -> 1 , relative to a part of the screen - for status bar touches etc

        Vector2 drg = new Vector2(-1, -1);

        if (delay > 0)
            return drg;

        foreach (Touch touch in Input.touches)
        {
            float yy = Screen.height - y - hi;
            // height goes the "wrong" way, y=0 is at top

            if (touch.position.x >= x - extra)
            {
                if (touch.position.x <= x + wid + extra)
                {
                    if (touch.position.y >= yy - extra)
                    {
                        if (touch.position.y <= yy + hi + extra)
                        {
                            wid += extra * 2;
                            hi += extra * 2;
                            drg.x = (touch.position.x - (x - extra)) / wid;
                            drg.y = (touch.position.y - (yy - extra)) / hi;
                            return drg;
                        }
                    }
                }
            }
        }

        return drg;
    }

	/// <summary>
	/// Returns a bitmask: 1 for a tap or began, 2 for held, moved or stationary, 4 for released or
	/// ended. Top-origin y is converted with yy = Screen.height - y - hi; for example, height 800,
	/// y = 100 and hi = 50 cover 650 to 700. The touch path ORs the bits from every touch inside
	/// the box.
	/// </summary>
	public int checkTouch(float x, float y, float wid, float hi, float extra)
	{
		if(delay>0)
			return 0;
        if (touchTapDelay > 0)
            return 0;

        int collTest=0;
		
		
        if (!iOS)
        {
			
            if (touchTap || touchDown || touchUp)
            {
                float yy = Screen.height - y - hi;
                if (tapPos.x >= x - extra && tapPos.x <= x + wid + extra)
                {
                    if (tapPos.y >= yy - extra && tapPos.y <= yy + hi + extra)
                    {
                        if (touchTap)
                        {
                            collTest = 1;
                        }
                        if (touchDown)
                        {
                            collTest += 2;
                        }
                        if (touchUp)
                        {
                            collTest += 4;
                        }
                        return collTest;
                    }
                }
            }

            return 0;
        }
		
        collTest=0;        
				
        foreach (Touch touch in Input.touches)
        {
            float yy = Screen.height - y - hi;
            
            if (touch.position.x >= x-extra && touch.position.x <= x + wid + extra)
            {                
                if (touch.position.y >= yy - extra && touch.position.y <= yy + hi + extra)
                {			
					if(touch.phase==TouchPhase.Began)
					{
						collTest|=1;
						}
					if(touch.phase==TouchPhase.Moved || touch.phase==TouchPhase.Stationary)
					{
						collTest|=2;
						}
					if(touch.phase==TouchPhase.Ended)
					{
						collTest|=4;
					}
                }
            }
        }
        return collTest;
    }
}
