using UnityEngine;

/// <summary>
/// Orbits the camera around model using the mouse, and toggles to a fixed cockpit pose from the
/// on-screen button.
/// </summary>
public class CameraOrbitCustom : MonoBehaviour 
{
	public float radius = 15.0f;
	public Transform model;
	public float zoomSpeed = 2.0f;
	public Vector3 modelOffset = Vector3.zero;
	
	public float angleXAxis;
	private float angleYAxis;
	private float screenXDelta;
	private float screenYDelta;
	
	private Transform transformCache;	// cache transform of current camera
	
	private bool firstRun = true;
	
	// cockpit vs. orbit mode logic
	private Vector3 cockpitPosition;
	private Quaternion cockpitRotation;
	private Vector3 orbitPosition;
	private Quaternion orbitRotation;
	public bool isShowingCarBody;
	public bool isCockpitView;
		
	
	void Start () 
	{	
		// The cockpit pose is whatever pose the camera has at Start, so the camera must be placed
		// in the cockpit in the scene.
		transformCache = transform;
		
		// save off cockpit info
		cockpitPosition = transformCache.position;
		cockpitRotation = transformCache.rotation;		
	}
	
	void Update () 
	{		
		if(isCockpitView)
			return;

		// flag used to re-calc camera offset
		bool calcOffset = false;
		bool calcOrientation = false;
		
		// everytime game loads up, always re-calc interior cam view correctly
		// fix for Unity bug where quaternions are "remembered" from last level load
		if(firstRun)
		{
			firstRun = false;
			calcOffset = true;
			calcOrientation = true;
		}
		
		var mouseScroll = Input.GetAxis("Mouse ScrollWheel");
		if(mouseScroll != 0)	// ZOOM camera
		    calcOffset = true;

		if(Input.GetMouseButton(0))	// ORBIT camera
			calcOffset = true;
		
		if(Input.GetMouseButton(1) || Input.GetMouseButton(2))	// move camera
			calcOrientation = true;
		
		
		// The camera only moves on frames with input, or on the first run.
		if(calcOffset || calcOrientation)
		{
			// if calcOrientation (pan the camera view with mouse-right click), adjust world orientation
			if(calcOrientation)
			{
				// clear deltas, could cause weird view 
				screenXDelta = 0.0f;
				screenYDelta = 0.0f;
				
				Vector3 horz = transformCache.TransformDirection(Vector3.right);
				horz *= Input.GetAxis("Mouse X")*-0.8f;
				modelOffset.y -= Input.GetAxis("Mouse Y")*0.8f;
		
				modelOffset += horz;
			}
		
	 		Vector3 tgt = model.transform.position + modelOffset;
			Vector3 newPos = tgt;
		    
		    radius -= mouseScroll * zoomSpeed;
		    
			// just getting new deltas from mouse click (we are re-calcing offset ONLY because of zoom)
			if(calcOffset)
			{
				// One unit of mouse axis becomes 270*0.04 = 10.8 degrees of yaw and 60*0.04 = 2.4
				// degrees of pitch.
				screenXDelta = Input.GetAxis("Mouse X")*270.0f*0.04f;
				screenYDelta = Input.GetAxis("Mouse Y")*60.0f*0.04f;
			}

			// UP/DOWN - set xAxis angle, lookup angle from bottom looking up				
			angleXAxis += screenYDelta;
			// stop looking top-down
			if(angleXAxis > 0f)
				angleXAxis = 0.0f;
			// stop looking bottom-up
		    if(angleXAxis < -89f)
		    	angleXAxis = -89.0f;
						
			float fPi = Mathf.PI/180.0f;
			float rotX, rotY, rotZ;
			
			// horizontal mouse scroll 
			float angle = angleXAxis*fPi;	// convert to radians
			rotZ = Mathf.Sin(angle)*radius;
			
			angleYAxis += screenXDelta;
			angle = angleYAxis*fPi;		// convert to radians;
			// rotZ is zero or negative, so it shrinks the horizontal radius. At -30 degrees with
			// radius 15, rotZ is -7.5, the camera rises 7.5 units and orbits at 7.5 units
			// horizontally.
			rotX = (Mathf.Sin(angle)*(radius+rotZ));
			rotY = (Mathf.Cos(angle)*(radius+rotZ));
			
			// push the pos to user controlled adjustment
			newPos.x -= rotX;
			newPos.y -= rotZ;
			newPos.z -= rotY;
			
			// set camera position
			transformCache.position = newPos;
	        transformCache.LookAt(tgt);
		}
	}
	
	void OnGUI()
	{ 
		if(GUI.Button(new Rect(10, 10, 150, 30), "Toggle Cockpit View"))
		{				
			isCockpitView = !isCockpitView;			
			if(isCockpitView)
			{
				// The orbit pose is saved before the switch so that toggling back restores it.
				orbitPosition = transformCache.position;
				orbitRotation = transformCache.rotation;
				transformCache.position = cockpitPosition;
				transformCache.rotation = cockpitRotation;
				Camera.main.fieldOfView = 81f;
			}
			else
			{
				transformCache.position = orbitPosition;
				transformCache.rotation = orbitRotation;
				Camera.main.fieldOfView = 60;
			}
		}

	}

}
