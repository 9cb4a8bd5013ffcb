/*
 * Flies a helicopter around the player's car, with the target chosen by MainLoop_Script.gameState.
 * Each frame the rotors spin, and the state picks an aim point: a spot above the start position in
 * state 1, or an offset around the car in states 2 to 4 that is re-rolled every newOffsetTime
 * seconds. State 0 and unlisted states reset it to home; state 8 and practice mode in states 2 to
 * 4 leave it where it is. With a target, a velocity is accelerated toward it, damped, capped at
 * maxSpd and applied, and the body tilts with horizontal acceleration while slowly yawing toward
 * the target.
 */
using UnityEngine;

public class chopper : MonoBehaviour {
	public GameObject playerCar;
	public PlayerCar_Script playerCarSc;
	public GameObject alphaBlades;	// parent object for alpha hud
	public GameObject modelBlades;
	public GameObject modelTail;
	public GameObject modelMain;
	
	public float spinBladeRate;
	public float spinAlphaRate;

	public MainLoop_Script gameManager;
	
	public float accel = 10f;
	
	public float dampY = 0.15f;
	public float dampXZ = 0.05f;
		
	public float maxSpd = 230f;
	
	public float newOffsetTime = 10f;
	
	/// <summary>
	/// Position at Start; the resting position and the state-1 targets are measured from it.
	/// </summary>
	Vector3 homePos;
	Transform mTransform;
	
	Vector3 targetPos;
	Vector3 move;
	
	/// <summary>
	/// Offset from the car to the aim point, kept between frames and re-rolled when newOffsetTimer
	/// runs out.
	/// </summary>
	Vector3 targetOffset;
	
	float newOffsetTimer;
	
	Vector3 tiltAcc;
	
	
	// Use this for initialization
	void Start () {
		homePos = transform.position;
		mTransform = transform;
		
		newOffsetTimer = 0;
		targetOffset = Vector3.zero;
	}
	
	// Update is called once per frame
	void Update () {
		bool hasTarget = false;
		float deltaTime = Time.deltaTime;


		alphaBlades.transform.Rotate(0,spinAlphaRate * deltaTime,0);

		
		modelBlades.transform.Rotate(0,spinBladeRate * deltaTime,0);
		modelTail.transform.Rotate(2*spinBladeRate * deltaTime,0,0);
		
		switch( MainLoop_Script.gameState ){
		case 8:	// GHOSTRACE - loading info...
			break;
		case 1:	// photo mode
			// Outside practice the helicopter is shown and heads 30 above home; in practice it is
			// hidden and heads 90 above.
			if( !MainLoop_Script.practiceMode ){
				targetPos = homePos;
				targetPos.y += 30f;
				newOffsetTimer = 0;
				hasTarget = true;
				alphaBlades.renderer.enabled = true;
				modelBlades.renderer.enabled = true;
				modelTail.renderer.enabled = true;
				modelMain.renderer.enabled = true;
				
			}else{
				targetPos = homePos;
				targetPos.y += 90f;
				newOffsetTimer = 0;
				hasTarget = true;
				alphaBlades.renderer.enabled = false;
				modelBlades.renderer.enabled = false;
				modelTail.renderer.enabled = false;
				modelMain.renderer.enabled = false;
			}
			break;
		case 2:
		case 3:
		case 4:
			if( MainLoop_Script.practiceMode ){
				hasTarget = false;
				break;
			}
			
			hasTarget = true;
			newOffsetTimer -= deltaTime;
			// The new offset runs along the camera's flattened forward, scaled by a random 50 to
			// 100, raised by a third of that plus 0 to 20, with up to 12.5 of jitter on x and z; a
			// scale of 60 gives a rise of 20 to 40.
			if( newOffsetTimer < 0 ){
				newOffsetTimer = newOffsetTime;
				float xforward = Random.value * 360f;
				float height = 50f + Random.value * 50f;
				Vector3 cameraFor = Camera.mainCamera.transform.forward;
				cameraFor.y = 0;
				targetOffset = cameraFor * height;
				targetOffset.y = height/3f + Random.value*20f;
				targetOffset.x += 25f*(Random.value-0.5f);
				targetOffset.z += 25f*(Random.value-0.5f);
			}
			// The halving repeats every frame on the kept offset, so in states 3 and 4 x and z
			// shrink toward 0 and y settles at 9, since y becomes y/2 + 4.5.
			if( MainLoop_Script.gameState == 4 || MainLoop_Script.gameState == 3 )
			{
				targetOffset *= 0.5f;
				targetOffset.y += 4.5f;
			}
			
			targetPos = playerCar.transform.position;
			targetPos += targetOffset;
			
			// force heli to set above the car as you level up and above the jumps
			float jumpOverHeight = playerCarSc.minHi + 25f;
			if( targetPos.y < jumpOverHeight ){
				targetPos.y = jumpOverHeight;
			}
			
			// keep the heli at least 15 above the car
			jumpOverHeight = playerCar.transform.position.y + 15f;
			// Unlike the floor above, which moves only the aim point, this lifts the helicopter
			// itself at once.
			if( transform.position.y < jumpOverHeight ){
				Vector3 newpos = transform.position;
				newpos.y = jumpOverHeight;
				transform.position = newpos;
			}
			break;
		case 0:
		default:
			// Snapping home and clearing the velocity makes the next chase start from rest.
			mTransform.position = homePos;
			move = Vector3.zero;
			hasTarget = false;
			break;
		}
		
		// UPDATE MOVEMENT TOWARD TARGET
		if( hasTarget ){
			
			// ACCELERATE MOVE TO TARGET
			Vector3 moveTarg = targetPos - transform.position;
			Vector3 moveAccel = moveTarg*0.02f;
		
			// The pull is 2% of the offset, capped at length 1, then scaled by accel times
			// deltaTime; a target 30 away gives 0.6, and one 100 away gives 1. The vertical pull
			// is cut to a quarter, or to 0.15 when the target is 30 or more above.
			if( moveAccel.sqrMagnitude > 1f )
				moveAccel.Normalize();			
			moveAccel = moveAccel * accel * deltaTime;
			
			if( moveTarg.y < 30f )
				moveAccel.y *= 0.25f;
			else
				moveAccel.y *= 0.15f;
			
			move += moveAccel;
				
			// Drag per second is dampXZ on x and z and dampY on y, applied before the speed cap.
			move.x *= 1f - dampXZ*deltaTime;
			move.y *= 1f - dampY*deltaTime;
			move.z *= 1f - dampXZ*deltaTime;
			
			if( move.sqrMagnitude > maxSpd*maxSpd )
				move = move.normalized * maxSpd;
			
			transform.Translate( move*deltaTime, Space.World );
			
			// ROTATE TO FACE IT
			Vector3 forward = transform.forward;
			Vector3 up = transform.forward;

				// this tilts us toward the horizontal acceleration
				if( moveAccel.sqrMagnitude > 0.05f ){
					// Horizontal acceleration whose squared length exceeds 0.3 is set to length
					// 0.3; tilt eases toward it at rate 4 per second and eases back to zero when
					// acceleration is small.
					moveAccel.y = 0f;
					if( moveAccel.sqrMagnitude > 0.3f ){
						moveAccel = moveAccel.normalized * 0.3f;
					}			
					tiltAcc += ( moveAccel - tiltAcc )*4f*deltaTime;
				}else{
					tiltAcc += (Vector3.zero - tiltAcc)*4f*deltaTime;	// reset tilt quick
				}
				
				up = (Vector3.up+tiltAcc).normalized;
				// Yaw turns only toward targets more than 10 away, by deltaTime times 0.03 of the
				// flattened, unnormalised difference, so farther targets turn it faster.
				if( moveTarg.sqrMagnitude > 100f ){
					Vector3 currFor = forward;
					Vector3 targFor  = moveTarg;
					currFor.y = 0;
					targFor.y = 0;
					forward = (currFor + (targFor-currFor)*deltaTime*0.03f).normalized;
				}
			transform.rotation = Quaternion.LookRotation( forward, up ); 
			
			
		}
	}
}
