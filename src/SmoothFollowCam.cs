/*
 * Places a camera relative to a target every LateUpdate, in one of four modes: a fixed in-car
 * view, an eased chase view behind the car, an orbiting spin view, or a fall view that drifts on
 * its last velocity. The static cameraSel picks the view and indexes the distance, height and
 * damping arrays. toggleCam, the spin starters and setFellCam keep the player car's in-car view
 * flag in line with the mode. DoCamUpdate adds Time.deltaTime to deltaTime on entry and zeroes it
 * at each exit after use.
 */
using UnityEngine;

public class SmoothFollowCam : MonoBehaviour
{

	public Transform target;
	/// <summary>
	/// Indexed by cameraSel, which toggleCam cycles through 0, 1 and 2, so this array and the other
	/// per-view arrays need at least three entries.
	/// </summary>
	public float[] distance ;
	public float[] height ;
	/// <summary>
	/// Replaces distance[] while the spin view is active.
	/// </summary>
	public float distanceSpin ;
	/// <summary>
	/// Height above the target during spin, set by the spin starter: 1.75 in the garage, 1.0 at
	/// game over, 3 when floating, 0 for a plain start.
	/// </summary>
	private float heightSpin = 0.0f;
	public float heightSpinGameOver ;
	public float[] heightDamping ;
	public float[] rotationDamping ;
	[HideInInspector]
	public float spinRotationDamping;
	
	private bool spinCam;
	
	bool fellCam;
		
	Transform startTrans;
	/// <summary>
	/// Offset from the target when Awake runs; ResetCamPos puts the camera back at the target
	/// position plus this offset.
	/// </summary>
	Vector3 startOff;
	
	private float camSideOff;
	/// <summary>
	/// Time left before the automatic orbit resumes after a drag; dragSpinCam sets it to 10 and
	/// DoCamUpdate counts it down.
	/// </summary>
	private float spinDragTimer;
	
	/// <summary>
	/// Camera velocity in world units per second, measured after each update; the fall view keeps
	/// moving the camera along it.
	/// </summary>
	Vector3 camMove;
	
	public float spinTargYoffset = 0.2f;
	private float spinTargYoff = 0.2f;
	
	public float spinTargYgarage = 0.4f; // target height shift while in the garage
	
	public float heightDampingSpin = 0.2f;
	
	public float storeSpinDamp = 0.5f;
	
	
	private float spinSpeed = 0.2f;	// 0.2 is default, Use slower 0.1 in soft environments
	private float spinRangeMul = 0.6f;
	[HideInInspector]
	public float spinOffset = -165f;	// changed by dragSpinCam
	[HideInInspector]
	public float heightOffset = 1.6f;	// based on target's height
	
	/// <summary>
	/// 0 selects the in-car view; 1 and 2 are outside views.
	/// </summary>
	public static int cameraSel = 1;
	
	[HideInInspector]
	public SmoothFollowCam m;
	
	Vector3 lastRigidVel = Vector3.zero;
	Vector3 deltaVelSmooth = Vector3.zero;
	Vector3 camPosDelta = Vector3.zero;
	
	float deltaTime;
	
	Vector3 oldTargetPos;
	Quaternion oldTargetRot;
	
	void Awake ()
	{
		m = this;
		startTrans = transform;
		// Captured before any camera update, so it reflects the camera's placement in the scene.
		startOff = transform.position - target.position ;
		spinRotationDamping = 0;
		
		
		// StartSpinCam zeroes spinOffset and heightOffset, so the intro angle and height are set
		// after it. DoCamUpdate(false) then snaps the camera there with no easing.
		StartSpinCam (0f);
		spinOffset = -165f;
		heightOffset = 1.6f;
		
	   	DoCamUpdate (false);
	}
	
	public void ResetCamPos(){
		transform.position = target.transform.position + startOff; 
		transform.rotation = startTrans.rotation;
	}
	
	
	void Start ()
	{
		
		Debug.Log ("Setting up layer cull distances");
		
		// Spin mode is left here, so the Awake spin setup only affects the first snapped
		// placement.
		StopSpinCam ();
		
		float[] dist;
		
		float reduce = 1;
		// Slow devices get 85% of each cull distance, so 65 becomes 55.25.
		if (MainLoop_Script.m && MainLoop_Script.m.device_slow) {
						reduce = 0.85f;
		}
		// layerCullDistances hands back a copy of the 32-entry array, so it is edited and then
		// assigned back; a zero entry makes that layer use the far clip plane.
		dist = camera.layerCullDistances;
		dist [8] = 65 * reduce;
		dist [9] = 100 * reduce;
		dist [10] = 140 * reduce;
		dist [11] = 180 * reduce;

		dist [13] = 330 * reduce;

		camera.layerCullDistances = dist;
		Debug.Log ("layer cull distances =" + dist);
		
		fellCam = false;
		
		
	}
	
	public void dragSpinCam( float dx, float dy )
	{
		// Pauses the automatic orbit for 10 seconds of camera time.
		spinDragTimer = 10;
		// Horizontal drag is doubled and limited to 30 degrees either way per call, so dx 20 gives
		// 30. Vertical drag is doubled too, and the height offset is kept between -0.7 and 3.
		dx = Mathf.Clamp( dx*2f, -30f, 30f );
		spinOffset += dx;
		
		heightOffset += dy*2f;
		heightOffset = Mathf.Clamp( heightOffset, -0.7f, 3f );		
		
	}
	
	public void StartSpinCamGarage( float sSpeed ){
		StartSpinCam( sSpeed );

		heightSpin = 1.75f;
		spinTargYoff = spinTargYgarage;
	}
	public void StartSpinCamGameOver( float sSpeed ){
		StartSpinCam( sSpeed );
		heightSpin = 1.0f;
	}
	
	public void StartSpinCamFloating( float sSpeed ){
		StartSpinCam(sSpeed);
		heightSpin = 3f;
	}

	public void toggleCam(){
		// Cycles 1, 2, 0, 1. The in-car model view is turned on only at 0, and only when neither
		// the spin view nor the fall view is active.
		cameraSel++;
		if( cameraSel > 2 )
			cameraSel = 0;
		if (PlayerCar_Script.m != null) {
						if (cameraSel == 0 && !spinCam && !fellCam)
								PlayerCar_Script.m.SetInCarView (true);
						else
								PlayerCar_Script.m.SetInCarView (false);
				}
	}
	
	public void StartSpinCam( float sSpeed ){
		Debug.Log ("StartSpinCam");
		if (sSpeed != 0)
			spinSpeed = sSpeed;
		// Clears the offsets and sets the spin defaults; the mode-specific starters override
		// heightSpin after this call returns.
		heightSpin = 0f;
		spinOffset = 0f;
		heightOffset = 0f;
		spinCam = true;
		spinSpeed = 0.2f;
		spinRangeMul = 0.6f;
		// StartSpinCamGarage replaces this with spinTargYgarage once this call returns.
		spinTargYoff = spinTargYoffset;
		setupInCarCam();
		spinRotationDamping = 0f;	// zero damping
	}
	
	// left-right distance to the player from the car
	public void SetSideOffset( float sideOffset ){
		this.camSideOff = sideOffset;	
	}	
	
	public void SetSpinRangeMul( float rMul ){
		this.spinRangeMul = rMul;
	}	
	
	/// <summary>
	/// Returns to the chase view directly behind the car and refreshes the in-car view flag.
	/// </summary>
	public void StopSpinCam (){
		spinCam = false;
		spinOffset = 0;	// default behind player
		camSideOff = 0;
		heightOffset = 0;
		setupInCarCam ();
	}

	/// <summary>
	/// Turns the in-car view on only for cameraSel 0 with no spin or fall view, the same condition
	/// that DoCamUpdate's in-car branch uses.
	/// </summary>
	public void setupInCarCam(){
		if (PlayerCar_Script.m != null) {
			if (fellCam || spinCam || cameraSel > 0)
				PlayerCar_Script.m.SetInCarView (false);
			else
				PlayerCar_Script.m.SetInCarView (true);
		}
	}
	
	public void setFellCam( bool fell )
	{
		fellCam = fell;
		setupInCarCam();
	}
	
	public void DoRandomViewCam( float vRange ){
		spinOffset = Random.Range(0, 360f);
		spinCam = true;
		// spinSpeed 0 keeps the random angle fixed instead of orbiting.
		spinSpeed = 0f;
		spinRangeMul = 0.6f;
		spinRotationDamping = 0f;	// zero damping
	}
	
	void LateUpdate ()
	{
		// Runs after the frame's movement updates, so the camera follows the target's final pose.
		if (!target)
			return;
		DoCamUpdate(true);
	}
	
	//
	//
	//  Can call DoCamUpdate multiple times in a single from if you need precise cameras: explosions/respawns
	//
	public void DoCamUpdate ( bool lerpIt )
	{
		if (!target)
			return;
	
		deltaTime += Time.deltaTime;
		bool useForwardVector = false;
		float speedMul = 1f;
		Vector3 oldCamPos = transform.position;
		Vector3 rayStart = transform.position;

		if (fellCam) {
			// The drift keeps a factor of 1 minus 4 times deltaTime, never below 0.5, so at 60 fps
			// it keeps about 93% each update; the camera's pitch flattens by 1 minus deltaTime.
			float mulCamMove = 1f - deltaTime * 4;
			mulCamMove = Mathf.Max( 0.5f, mulCamMove );
			camMove = camMove * mulCamMove;
			Vector3 amt = camMove * deltaTime;
			transform.Translate( amt, Space.World );
			Vector3 fwdCam =  transform.forward;
			mulCamMove = 1f - deltaTime * 1f;
			fwdCam.y *= mulCamMove;
			transform.forward = fwdCam.normalized;
			
			RaycastHit wallHit;       
			// In the outside views, the camera stops 0.3 short of any Terrain-layer hit along its
			// move, and its drift is cancelled.
			if (cameraSel > 0 && Physics.Raycast(rayStart, amt, out wallHit, amt.magnitude + 0.3f, 1<<LayerMask.NameToLayer ("Terrain"))) {
				transform.position = wallHit.point - camMove.normalized*0.3f;
				camMove = Vector3.zero;
			} 
			deltaTime = 0;
			return;
		}

		if (spinDragTimer > 0f)
			spinDragTimer -= deltaTime;
		
		float currentDistance;
		Quaternion currentRotation;
		float hitCorOut = 0f;
		bool useInCarView = false;
		
		if (cameraSel == 0)
			useInCarView = true;
			
		if( useInCarView && !spinCam && !fellCam ){
			float dHi, dgHi;
			dHi  = distance[ cameraSel ] ;
			dgHi = height[ cameraSel ] ;

			float lrtiltfix = -0.5f;	// move camera to the left a little

			// The camera copies the car's rotation, so transform.up, right and forward below are
			// the car's axes. It sits height[0] up, 0.5 to the left and distance[0] forward of the
			// target.
			transform.rotation = target.rotation;		// rotate camera with the car
						
			// add incar view adjustments			
			Vector3 newPos = target.position;
			newPos += transform.up * dgHi;
			newPos += transform.right * lrtiltfix;
			newPos += transform.forward * dHi;

			transform.position = newPos;
			if(deltaTime>0)
				camMove = (transform.position - oldCamPos)/deltaTime;
			
			// smooth out the rough spots when going over jumps
			float mulStable = 0.08f;
			float maxOff = 0.06f;
			// The change in car velocity is smoothed with an 80/20 running average, and the camera
			// is shifted against it by 0.08 per unit, capped at 0.06. A smoothed change of 2 would
			// give 0.16, limited to 0.06. This branch reads PlayerCar_Script.m directly, so the
			// in-car view needs the player car present.
			Vector3 diff = PlayerCar_Script.m.rigidbod.velocity - lastRigidVel;
			deltaVelSmooth = deltaVelSmooth * 0.8f + diff * 0.2f;
			Vector3 move = transform.position - deltaVelSmooth*mulStable;
			Vector3 moveC = transform.position - move;
			if( moveC.sqrMagnitude > maxOff * maxOff )
				move = transform.position - moveC.normalized * maxOff;
			transform.position = move;
			
			lastRigidVel = PlayerCar_Script.m.rigidbod.velocity;
			
			oldTargetPos = target.transform.position;
			oldTargetRot = target.transform.rotation;
			deltaTime = 0;
			return;
		}	
		
		// Always look forward IF outside
		Vector3 dirToUseVector = target.forward;
		if( !useInCarView )
			dirToUseVector.y = 0;
		
		dirToUseVector.Normalize();
									
		float wantedRotationAngle, wantedHeight;
		
		// if spinning the camera override player forward positions for spinning camera
		if( spinCam ){
			// The spin angle is the car's heading plus spinOffset, wrapped into 0 to 360 for
			// LerpAngle; heading 300 plus offset 100 gives 400, then 40.
			wantedRotationAngle = target.eulerAngles.y + spinOffset;
			if( wantedRotationAngle < 0 )			// keep wanted between 0-360 for the lerpangle
				wantedRotationAngle += 360;
			if( wantedRotationAngle >= 360 )
				wantedRotationAngle -= 360;
			
			// The orbit advances spinSpeed degrees per sixtieth of a second, so 0.2 gives 12
			// degrees per second; it pauses while the drag timer runs.
			if( spinDragTimer <= 0 )
				spinOffset += spinSpeed * deltaTime * 60;

			// Approaches storeSpinDamp at rate 2 per second and is clamped to 0 to 1.
			spinRotationDamping += ( storeSpinDamp - spinRotationDamping )*2f*deltaTime;
			spinRotationDamping = Mathf.Clamp01( spinRotationDamping );
		}else{
			wantedRotationAngle = target.eulerAngles.y;
		}
		
		// Set the height of the camera
		// condition target distances based on all stuff
		if( spinCam ){
			currentDistance = distanceSpin;
			wantedHeight = target.position.y + heightSpin;
		}else if( useInCarView ){
			currentDistance = distance[ cameraSel ] ;
			wantedHeight = height[ cameraSel ] ;
			hitCorOut = 0.5f;
		}else{
			currentDistance = distance[ cameraSel ] ;
			wantedHeight = target.position.y + height[ cameraSel ] ;
		}
		// The drag height offset is added in every mode reaching this point.
		wantedHeight += heightOffset;
		
		
		// CALCULATE The current and Wanted Rotation angles
		float yAngle = transform.eulerAngles.y;
		float cameraHi = transform.position.y;
		// pointing behind the player
		Vector3 currentForward = transform.forward;
		currentForward.y = 0;
		currentForward.Normalize();
		
		if( lerpIt ){
			if( spinCam ){
				// The turn factor is 5 times spinRotationDamping times deltaTime, clamped to 1; at
				// damping 0.5 and 60 fps the camera covers about 4% of the remaining angle per
				// update.
				float rotationDamping = Mathf.Clamp01( 5f*spinRotationDamping * deltaTime);
				yAngle = Mathf.LerpAngle (yAngle, wantedRotationAngle, rotationDamping);
				// and the height
				float heightDamping = Mathf.Clamp01( this.heightDampingSpin * deltaTime);
				cameraHi =  Mathf.Lerp (cameraHi, wantedHeight, heightDamping * speedMul); 
			}else{
				// The outside views turn toward the car's heading by rotationDamping[cameraSel]
				// times deltaTime of the remaining angle each update.
				float rotationDamping = Mathf.Clamp01( this.rotationDamping[ cameraSel ] * deltaTime);
			
				yAngle = Mathf.LerpAngle (yAngle, wantedRotationAngle, rotationDamping * speedMul);
				currentForward += (dirToUseVector-currentForward)*rotationDamping*speedMul;			
		
				// and the height
				rotationDamping = Mathf.Clamp01(heightDampingSpin * deltaTime);
				cameraHi =  Mathf.Lerp (cameraHi, wantedHeight, rotationDamping * speedMul);
			}
			
		}else{
			// With lerpIt false the camera snaps straight to the wanted angle, as in the Awake
			// placement.
			yAngle = wantedRotationAngle;
			currentForward = dirToUseVector;
			cameraHi =  wantedHeight; 
		}
		
		 // Only yaw is kept, and the camera is placed currentDistance behind the target along this
		 // heading.
		 currentRotation = Quaternion.Euler( 0, yAngle, 0 );

		// Set the position of the camera on the x-z plane to:
		// distance meters behind the target
		Vector3 cameraPosition = target.position;
		
		if( useForwardVector )
			cameraPosition -= currentForward * currentDistance;
		else
			cameraPosition -= currentRotation * Vector3.forward * currentDistance;
			
		// Set the height of the camera
		cameraPosition.y = wantedHeight;
		
		
		// setup a raycast to keep us above the ground
		RaycastHit hit;
		// Casts from the target toward the planned spot on mask 1, the Default layer, reaching 1
		// unit past it. A hit on the collider with that exact terrain name pulls the camera in to
		// 1 unit short of the hit, so the ground doesn't sit between camera and car.
		Vector3 targetToGround = cameraPosition - target.position; 
		float mag = targetToGround.magnitude;
		targetToGround.Normalize();
		int defaultLayerMask = 1;
		if (Physics.Raycast( target.position, targetToGround, out hit, mag+1f, defaultLayerMask))
		{  // If found target on the ground:
			if( hit.collider.name == "TERRAIN_DevilsPeak" ){
			
				float groundDist;
				groundDist = Vector3.Distance( hit.point, target.position );
				
					cameraPosition = target.position + targetToGround * (groundDist-1f);
					
					cameraHi = hit.point.y;
			}
		}
		
		if (lerpIt) {
			Vector3 lerpPos = cameraPosition;
		
			// Only the height is eased, by heightDamping[cameraSel]; x and z are set directly from
			// the eased yaw.
			float delta = Mathf.Clamp01( this.heightDamping[ cameraSel ] * deltaTime);
			lerpPos.y = Mathf.Lerp (transform.position.y, cameraPosition.y, delta * speedMul);
			transform.position = lerpPos;
		} else {
			transform.position = cameraPosition;
		}
		
		Vector3 lookat = target.position;
		if( spinCam ){
			lookat.y += spinTargYoff;
		}else{
			lookat.y += 1.5f;	// if using in car, could mess things up!
		}
		
		Vector3 camLook = lookat - transform.position;
		camLook.Normalize();
		// Downward pitch is limited by setting forward y to -0.4 and renormalising; a forward of
		// (0, -0.8, 0.6) becomes (0, -0.4, 0.6) normalised, about 34 degrees down.
		transform.forward = camLook;
		if( transform.forward.y < -0.4f ){
			Vector3 camFor = transform.forward;
			camFor.y = -0.4f;
			transform.forward = camFor.normalized;
		}

		// Applied after aiming, so the camera slides sideways without re-aiming at the car.
		if( camSideOff != 0 ){
			transform.position += transform.right * camSideOff;
		}

		if(deltaTime>0)
			camMove = (transform.position - oldCamPos)/deltaTime;
		
		if( MainLoop_Script.opt_digital == 1 && !spinCam )
		{
			// With digital steering and no spin, the camera rolls about its own forward axis by
			// -0.62 times the steering lag.
			float rotAmt = -MainLoop_Script.input_steer_lag*0.62f;
			transform.RotateAroundLocal( transform.forward,  rotAmt );// negated, since it's CW
		}
		
		oldTargetPos = target.transform.position;
		oldTargetRot = target.transform.rotation;
		
		deltaTime = 0;
	}
	// returns the ground height below start, -1 if nothing was hit
	float GetTerrainHeight( Vector3 start ){
		// Casts straight down, at most 20 units, against all layers.
		float raycastRange= 20f;

		RaycastHit hit;       
		Vector3 carDown = Vector3.up * -1;

		if (Physics.Raycast(start, carDown, out hit, raycastRange))       
		{  // If found target on the ground:
			return hit.point.y;
		}else{			
			return -1;
		}
	}
}
