/*
 * Drives one effect sprite drawn through the shared SpriteManager. Setup picks a cell in a 4x4
 * texture atlas and a starting size for the chosen kind, registers the sprite and places the
 * object. Update then runs that kind's behaviour each frame: dirt and dust grow and fade, drips
 * move at a clamped speed inside a circle, growing bubbles become moving bubbles, and stuck
 * bubbles wait for a touch. Behaviours move the GameObject and call sm.Transform so the manager
 * picks up the new pose. Switching to sprite_delete_me removes the sprite and destroys the object
 * on the next Update.
 */
using UnityEngine;

public class mySprite : MonoBehaviour
{
	/// <summary>
	/// Only sprite_static is given a value, so the rest follow from 1 upwards. sprite_delete_me
	/// works as a pending state that Update acts on, not as an immediate delete.
	/// </summary>
	public enum spriteType
	{
		sprite_static=0,
		sprite_bubble_grow,
		sprite_bubble,
		sprite_bubble_stuck,
		sprite_drip,
		sprite_dirt,
		sprite_dust,
		sprite_ripple_touch,
		sprite_touch,
		sprite_delete_me
	}
	private spriteType sprType;
			
	private MainLoop_Script gs;
	private SpriteManager sm;
	private Sprite spr;
	
	/// <summary>
	/// Number of seconds to fade from full alpha to zero. A value of 0 or less turns fading off in
	/// doFade.
	/// </summary>
	public float alphaFade;
    /// <summary>
    /// Velocity. Dirt and drip scale it by Time.deltaTime, but updateBubbleSprite adds it to the
    /// position once per frame.
    /// </summary>
    public Vector3 move = Vector3.zero;
    public Vector3 accel = Vector3.zero;

    /// <summary>
    /// Position the object had before Setup placed it. A bubble that strays too far is moved back
    /// here as it is deleted.
    /// </summary>
    private Vector3 homePos;
	private float rot;
	/// <summary>
	/// Lowest y a dirt sprite may reach. The default of -5000 only clamps sprites that fall that
	/// far.
	/// </summary>
	public float floorY = -5000.0f;
    private float width = 1.0f;
    private float height = 1.0f;
                     
    public int nodeIx = -1;
    public bool touch_tapped;
    public bool touch_dragged;
    public Vector2 touch_drag_moved;

    private myTouch tch;


    void Start ()
	{
		init();
	}
	
	/// <summary>
	/// Called from Start and again by Setup, so Setup also works when it runs before Start. Each
	/// failed lookup logs and returns early, leaving the later references unset.
	/// </summary>
	void init()
	{
		GameObject gm;
		gm=GameObject.Find("GAME_MANAGER");
		gs=gm.GetComponent( typeof(MainLoop_Script) ) as MainLoop_Script;
		if(gs==null){ Debug.LogError("couldnt find MainLoop_Script component in gameManager!"); return;	}
		sm=gs.sm;
		if(sm==null){ Debug.LogError("couldnt find SpriteManager, hmmmm");	return;	}
		
		tch=gm.GetComponent( typeof(myTouch) ) as myTouch;
		if(tch==null){ Debug.LogError("ERROR couln't find touch helper script myTouch.cs!"); return; }
		
		
		homePos=transform.position;
	}
	
	
	public void SetMove(Vector3 mov, Vector3 accl)
	{
		move=mov;
		accel=accl;
	}
	public void SetAlphaFade(float fade)
	{
		alphaFade=fade;
	}
	public void SetFloorY(float y)
	{
		floorY=y;
	}

	/// <summary>
	/// Atlas cells are numbered 0 to 15, row by row from the top. For atlasID 6, x = 2 and y = 3 -
	/// 1 = 2. The lower-left UV is then (0.5 + 0.001875, 0.5 + 0.001875) and the size is 0.25 -
	/// 0.00375 = 0.24625. The border shrinks each cell on all sides so sampling at the quad's edges
	/// stays inside its own cell.
	/// </summary>
	public void Setup(spriteType type, Vector3 posn, int atlasID, float ang, bool billboard)
	{
		init();
	
		homePos=transform.position;
		sprType=type;
        width = 1.0f;
        height = 1.0f;

        // Without a manager the sprite cannot be drawn, so the object is destroyed.
        if (sm == null)
        {
            Debug.LogError("sm is null");
            Destroy(gameObject);
            return;
        }

        int id = atlasID;
        int y = 3 - (id / 4);
        int x = id % 4;

        float sze = 0.25f;
        float bord = sze * 0.0075f;

        Vector2 atlasXY = new Vector2((x * sze) + bord, (y * sze) + bord);
        Vector2 atlasWH = new Vector2(sze - (bord * 2.0f), sze - (bord * 2.0f));
 

        // Sets the starting size: growing bubbles start at 0.1, drips at 0.1 to 0.2, and dirt and
        // dust at 0.6 to 1.2. Other kinds stay at 1.
        switch (type)
        {
            case spriteType.sprite_bubble_grow:
				width=0.1f;
				height=0.1f;
				break;
			case spriteType.sprite_bubble:
				break;
				
			case spriteType.sprite_drip:
				width=0.1f+(Random.value*0.1f);
				height=width;
				break;
				
			case spriteType.sprite_dirt:
				width=0.6f+(Random.value*0.6f);
				height=width;
				break;
				
			case spriteType.sprite_dust:
				width=0.6f+(Random.value*0.6f);
				height=width;
				break;

            case spriteType.sprite_ripple_touch:
                break;
				
			default:
				break;
        }
        spr = sm.AddSprite(gameObject, width, height, atlasXY, atlasWH, billboard);
        // Dust is billboarded whatever the billboard argument says.
        if (type == spriteType.sprite_dust) sm.SetBillboarded(spr);
		
		transform.position=posn;
		transform.rotation=Quaternion.Euler(0.0f,0.0f,ang);
		// Position and rotation are set after AddSprite, so this call makes the manager pick up
		// the final placement.
		sm.Transform(spr);
	}
	
	
	
	/// <summary>
	/// Uses the same atlas maths as Setup but changes only the UVs. It needs spr to have been
	/// created by Setup first.
	/// </summary>
	public void updateSpriteID(int ix)
	{
        int y = 3 - (ix / 4);
        int x = ix % 4;

        float sze = 0.25f;
        float bord = sze * 0.0075f;

        Vector2 atlasXY = new Vector2((x * sze) + bord, (y * sze) + bord);
        Vector2 atlasWH = new Vector2(sze - (bord * 2.0f), sze - (bord * 2.0f));

        spr.lowerLeftUV=atlasXY;
        spr.uvDimensions=atlasWH;
        sm.UpdateUV(spr);
    }




    /// <summary>
    /// After each behaviour the manager's positions are refreshed. The delete case returns before
    /// that because the sprite is already gone.
    /// </summary>
    void Update ()
	{
		switch(sprType)
		{
			case spriteType.sprite_drip:
				updateDripSprite();
			break;
			
			case spriteType.sprite_dirt:
				updateDirtSprite(); 
			break;
			
			case spriteType.sprite_dust:
				updateDustSprite(); 
			break;
			
			case spriteType.sprite_bubble_grow:
				updateBubbleGrow();
			break;
			
			case spriteType.sprite_bubble:
				updateBubbleSprite();
			break;
			
			
			case spriteType.sprite_bubble_stuck:
				if(checkTouched())
					changeSpriteType(spriteType.sprite_delete_me);
			break;
			
			case spriteType.sprite_touch:
			break;
			
			case spriteType.sprite_ripple_touch:
			break;
			
			case spriteType.sprite_delete_me:
				sm.RemoveSprite(spr);
				spr=null;
				Destroy(this.gameObject);
				return;
			
			
			case spriteType.sprite_static:
			default:
			break;
		}
		
		sm.UpdatePositions();
	}
	
	
	/// <summary>
	/// Dirt faces its direction of travel. Velocity gains accel and is then damped by 1 - 4·dt,
	/// which is about 0.933 per frame at 60 fps. On the floor it is damped a further 1 - 5·dt.
	/// Width grows 1.5 units per second, and height is kept at 2.8 times the width, set through
	/// SetSizeXZ.
	/// </summary>
	void updateDirtSprite()
	{
        if (move.sqrMagnitude > 0.0f)
        {
            transform.forward = move.normalized;
        }
        move += accel * Time.deltaTime;
        Vector3 pos = transform.position + move * Time.deltaTime;
        move *= 1.0f - (4.0f * Time.deltaTime);

        if (pos.y < floorY)
        {	// hit floor
            pos.y = floorY;
            move *= 1.0f - (5.0f * Time.deltaTime);
        }

        transform.position = pos;


        float aspect = 2.8f;

        float grow = Time.deltaTime * 1.5f;
        width += grow;
        height = width * aspect;
        spr.SetSizeXZ(width, height);

        doFade();

        sm.Transform(spr);
    }
	
	void updateDustSprite()
	{
        // Dust faces back toward the camera and grows 2 units per second in both width and height.
        transform.forward = -Camera.main.transform.forward; // always facing the front
		float grow=Time.deltaTime*2.0f;
		width+=grow;
		height=width;
		spr.SetSizeXY(width,height);
		
		doFade();		
		sm.Transform(spr);
	}
	
	/// <summary>
	/// Alpha drops by 1/alphaFade per second; for example, alphaFade 2 with dt 0.02 takes 0.01 off
	/// each frame. Reaching zero clamps alpha and marks the sprite for deletion on the next Update.
	/// </summary>
	void doFade()
	{
		if(alphaFade>0)
		{		
			Color col=spr.color;
			float f=col.a - ((1.0f/alphaFade) * Time.deltaTime);
			if(f<=0)
			{	// faded out now, destroy sprite
				f=0;
				changeSpriteType(spriteType.sprite_delete_me);
			}
			col.a=f;
			spr.SetColor(col);
		}	

	}

	void updateDripSprite()
	{
        Vector3 fall = new Vector3(0.0f, 0.0f, 0.0f);
		float radius=4;
        move += fall * 10.0f;

        // clamp max speed of drip
        float maxSpd = 1.0f;
		// Caps speed at 1 unit per second while keeping the direction.
		if(move.magnitude>maxSpd)
		{
			move.Normalize();
			move=move*maxSpd;
		}
		
		transform.Translate(move*Time.deltaTime, Space.World);
		
		Vector3 pos=transform.position;
		pos.z=0;
		// Only the distance in XY is checked. A drip past radius 4 is moved to 0.99 times the
		// radius on the opposite side, keeping its z. For example, (5, 0) becomes (-3.96, 0).
		if(pos.magnitude>radius)
		{
			float posnZ = transform.position.z;
			pos=(-(radius*0.99f)) * (pos.normalized);
            pos.z = posnZ;
			transform.position=pos;
		}

        if (move.sqrMagnitude > 0.0f)
        {
            sm.Transform(spr);
        }
    }


    /// <summary>
    /// Width grows one third of a unit per second, so going from 0.1 to 1.0 takes about 2.7 s.
    /// Width is then clamped to 1 and the sprite turns into a moving bubble.
    /// </summary>
    void updateBubbleGrow()
	{
        float grow = Time.deltaTime / 3.0f;
		width+=grow;
		height=width;
		if(width>1.0f)
		{	// full size, change to bubble
			width=1.0f;
			changeSpriteType(spriteType.sprite_bubble);
		}
				
		spr.SetSizeXY(width,height);
			
		sm.Transform(spr);
	}

    // update bubble in bottle grid
    void updateBubbleSprite()
    {
        Vector3 fall = new Vector3(0, 0, 0);
        move += fall;
        
        float guard = 20.0f;
		
        transform.Translate(move, Space.World);
        // A bubble more than 20 units from the world origin is sent back to homePos and marked for
        // deletion.
        if (transform.position.magnitude > guard)
        {
            sprType = spriteType.sprite_delete_me;
            transform.position = homePos;
        }

        int ix = -1;
        if (ix >= 0)
        {
            changeSpriteType(spriteType.sprite_bubble_stuck);
            nodeIx = ix;
        }
        else if (ix == -2)
        {
            changeSpriteType(spriteType.sprite_delete_me);
        }

        if(move.sqrMagnitude>0.0f)
        {
            sm.Transform(spr);
        }
    }



    /// <summary>
    /// Outside a square of half-size 4 × 0.866 (about 3.46), the bubble is pulled onto a circle of
    /// that radius, stopped and marked stuck. It is then snapped to a hex grid. Rows sit 0.866
    /// apart, x rounds to a whole unit, and odd rows shift 0.5 left. For example, y = 3.0 gives row
    /// 3.464, rounded to 3, so y = 2.598; row 3 is odd, so x is offset by -0.5.
    /// </summary>
    void checkHitWall()
    {
		float stickOffset = 0.866025f; // distance of center of row (A) bubbles to row(B) - bubbles are 1.0, so must be /2*sqrt(3) = 0.866025404
		
		float rad=4.0f*stickOffset;
		float halfWid=stickOffset*4.0f;
		float halfHei=stickOffset*4.0f;
				
		float x,y;
		x=transform.position.x;
		y=transform.position.y;
		
		if(Mathf.Abs(x)>halfWid || Mathf.Abs(y)>halfHei)
		{
			Vector3 postn=transform.position.normalized*rad;
			transform.position=postn;
	        move = new Vector3(0.0f, 0.0f, 0.0f);
			changeSpriteType( spriteType.sprite_bubble_stuck );

            // now left-right align to bubble grid
            float rowN = transform.position.y / 0.866025f;

            rowN = Mathf.Round(rowN);
            int rowNInt = (int)rowN;
            rowN *= 0.866025f;
            
            float newX = Mathf.Round(transform.position.x);
            if ((rowNInt & 0x1) == 1)
            {
                newX -= 0.5f;
            }

            Vector3 newPos = new Vector3(newX, rowN, 0.0f);
            transform.position = newPos;
            sm.Transform(spr);
        }
    }
    


	void checkHitBubble()
	{
	}

    /// <summary>
    /// Takes effect on the next Update, which reads sprType.
    /// </summary>
    public void changeSpriteType(spriteType newType)
    {
        sprType = newType;
    }




    // check touched yourself
    bool checkTouched()
    {
        // Projects the sprite's width into pixels as Screen.height × width / (2 · tan(fov/2) ·
        // distance). With a 1000 px screen, width 1, a 60° fov and distance 10, that gives 500 /
        // 5.77, about 86.6 px. The box y is flipped to a top-origin value because checkTouch flips
        // it back, which leaves the square centred on the sprite.
        if (tch != null && tch.touchTap)
        {
            Vector3 scrXY = Camera.mainCamera.WorldToScreenPoint(transform.position);
            float fovy = Camera.mainCamera.fieldOfView;
            float halfScreenHeight = Screen.height * 0.5f;
            float halfSize = width * 0.5f;
            float dist = scrXY.z;
            if (dist <= 0)  return false; // object behind cam, scale is -ve, so reject

            scrXY.z = 2.0f * halfScreenHeight * halfSize / (Mathf.Tan(fovy * 0.5f * Mathf.Deg2Rad) * dist); // size on screen, in pixels

            float size = scrXY.z;

            float ht = size * 0.5f;
            int cols = tch.checkTouch(scrXY.x - ht, Screen.height - scrXY.y - ht, size, size, 0.0f);
            Debug.Log("chk touch spr " + scrXY + " =" + cols);
            // Any of the tap, held or release bits counts as a touch.
            if (cols > 0)
            {
                // touched
                return true;
            }
        }
        return false;
    }
}
