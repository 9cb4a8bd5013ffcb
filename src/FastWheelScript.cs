using UnityEngine;

/// <summary>
/// Per-wheel raycast suspension, drive force and sideways slip force, all applied to the parent
/// vehicle's Rigidbody.
/// </summary>
public class FastWheelScript : MonoBehaviour
{
	public bool frontWheel = false;
	
	public bool current_flat_floor;
	public float current_flat_y_height;		// the height of the floor at our current position

	public float current_power;
	public float current_brake;
		
	Vector3 lastPos;
	
	// logic for making the tires show slipping when driving sideways
	bool slipping;
	
	// information on where it needs to sit naturally?
	Vector3 local_home_pos;
	
	GameObject myParent;
	public MoveCarCheap carScript;
	public GameObject parentVehicle;
	Rigidbody vehicleRigidbody;
	
	public bool onGround;
	
	bool skidding;
	
	
	// other tunables
	public float tweak_spring_strength = 1.0f;
	public float tweak_damping = 0.9f;
	
	// how far down the spring begins
	public float tweak_spring_length = 0.2f;
	// force at the end of the spring
	public float tweak_spring_force = 2000.0f;
	// kg of our target RC Car
	public float tweak_vehicle_kg = 1000.0f;
	// radius of the tire
	public float tweak_tire_radius = 0.25f;
	public float tweak_max_speed = 100;
	public float tweak_max_torque = 100;
	public float tweak_max_brake = 100;
	
	// how strong the tire is going to grip
	// 1.0 being highest, 0.1 being super slidy
	public float current_tire_grip = 0.8f;
	public float slip_tire_grip = 0.6f;
	
	void Start ()
	{
		lastPos = transform.position;
		local_home_pos = transform.localPosition;
		myParent = transform.parent.gameObject;
		
		vehicleRigidbody = parentVehicle.GetComponent<Rigidbody>();
		
		// drop the center of mass a lot, so we get less flips
		var comVec = vehicleRigidbody.centerOfMass;
		// The centre of mass height is set to zero in the body's local space. Every wheel repeats
		// this on Start.
		comVec.y = 0.0f;
		vehicleRigidbody.centerOfMass = comVec;
		
		Debug.Log("parentVehicle = " + parentVehicle);
		Debug.Log("vehicleRigidbody = " + vehicleRigidbody);
		Debug.Log("myParent = " + myParent);
	}
	
	void Update ()
	{
	}
	
	void FixedUpdate()
	{
		Vector3 force = Vector3.zero;
		float angle = carScript.steer;		
		
		RaycastHit hit;
		
		var pos = myParent.transform.position + myParent.transform.rotation * local_home_pos;
		
		// shoot a raycast from home down the spring length plus the tire radius
		// against every layer except layer 3
		var cachedEnvironmentMask = -9;
		
		var maxLength = tweak_spring_length + tweak_tire_radius;
		if(Physics.Raycast(pos, -myParent.transform.up, out hit, maxLength, cachedEnvironmentMask))
		{
			transform.position = hit.point + myParent.transform.up*tweak_tire_radius;
			onGround = true;
			
			// only do spring logic if onGround
			
			var diff = transform.localPosition - local_home_pos;	// get our distance
			var springCrossPercent = diff.magnitude;	
			springCrossPercent = Mathf.Clamp(springCrossPercent, 0, tweak_spring_length);
			// With length 0.2, a 0.05 offset from home gives 0.25, inverted to 0.75, so the force
			// is 2000*0.75*deltaTime.
			springCrossPercent /= tweak_spring_length;	// now its just 0..1 from top
			
			springCrossPercent = 1.0f-springCrossPercent;	// now 0..1 from bottom
			
			var finalForce = tweak_spring_force*springCrossPercent*Time.deltaTime;
			
			force = myParent.transform.up*finalForce;

			vehicleRigidbody.AddForceAtPosition(force, transform.position, ForceMode.Acceleration);
		}
		else	// slam tire in complete downard position
		{
			transform.position = (pos-(transform.up*tweak_spring_length));		
			onGround = false;
		}
		
		
		
		if(onGround)
		{
			// if its on the ground, lets throw a force forward          
			var speedNow = vehicleRigidbody.velocity.magnitude;
			// At 50 of a tweak_max_speed of 100 the scale is 0.5. Above max speed it turns
			// negative.
			var speedScale = 1.0f - Mathf.Abs(speedNow/tweak_max_speed);
			var gasForce = carScript.gas*speedScale;
			if(Mathf.Abs(gasForce) > 1.0f)
				gasForce = Mathf.Sign(gasForce);
			
			// gasForce is limited to plus or minus 1 above, so the drive force is at most
			// tweak_max_torque*8*deltaTime.
			var driveForce = tweak_max_torque*gasForce*Time.deltaTime*8f;
			force = parentVehicle.transform.forward*driveForce;
			vehicleRigidbody.AddForce(force, ForceMode.Acceleration);
			
			// text out the slipage of the  wheel
			var currVelocity = transform.position-lastPos;
			var validity = Vector3.Dot(currVelocity.normalized, transform.forward);	// how aligned are we to the direction of the wheel's fwd?
			// The result is 0 when moving along the wheel's forward or straight backwards and 1 when
			// moving sideways.
			validity = 1.0f - Mathf.Abs(validity);
			
			// now detect the direction
			var cross = Vector3.Cross(currVelocity.normalized, transform.forward);

			// The sign of the cross product's y decides which side the slip force pushes toward.
			var validityMod = Mathf.Sign(cross.y);
			validity*= validityMod;
			
			var r_force = 1.0f;	// adjust the power of the slipping
			
			var m = vehicleRigidbody.velocity.magnitude;	// adjust based on speed
		
			var finalForce = m*validity*10.0f;
			
			if(frontWheel)
				Debug.Log(" " + finalForce);
				

			var skidThreshold = 100.0f;
			
			if(skidding)
				skidThreshold = 80.0f;	// lower the threshold above which we can skid
			
			// The cap is 10000, or 8000 while already skidding, so a skid keeps going at a lower
			// force than started it.
			skidThreshold *= 100.0f;
			if(Mathf.Abs(finalForce) > skidThreshold)
			{
				finalForce = (skidThreshold*Mathf.Sign(finalForce));
				skidding = true;
			}
			else
			{
				skidding = false;
			}
			
			finalForce *= Time.deltaTime;
			force = parentVehicle.transform.right*finalForce*r_force;
			vehicleRigidbody.AddForceAtPosition(force, transform.position, ForceMode.Acceleration);			
			
			
			if(frontWheel)
			{
				// Steer input maps to at most plus or minus 30 degrees when steer is within -1 to
				// 1.
				var currAngle = angle*30.0f;
				transform.localRotation = Quaternion.Euler(0.0f, currAngle, 0.0f);
			}
			
			
			// remember position for the next step
			lastPos = transform.position;
		}
	}
}
