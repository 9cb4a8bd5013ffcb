using UnityEngine;

public class CarWing_Script : MonoBehaviour {
	
	MainLoop_Script gameManager;

	public Transform stickToObj;
	public Vector3 stickOffset;
	public bool spoilerBroken = false;
	public float angleOffset = 0.0f;

	GameObject currModel;
	
	Vector3 startPos;
	Quaternion startRot;

	// are we using a ghost class? stupid extra code in here for ghost materials
	private bool amGhost = false;

	// Use this for initialization
	void Awake () {
		// Requires an object named GAME_MANAGER that carries a MainLoop_Script when Awake runs.
		GameObject GM = GameObject.Find("GAME_MANAGER");
		gameManager = GM.GetComponent<MainLoop_Script>();
	}
	
	void Start ()
	{
		startPos = (transform.position);
		startRot = (transform.rotation);
		
		// setupWingModel already applies the colour, so a non-ghost wing is painted twice at
		// Start.
		setupWingModel();
		if(!amGhost)
			SetVehicleColor();
	}
	
	public void setGhost(bool gst)
	{
		amGhost = gst;
	}
	
	public void setupWingModel() {
		// turn on new models, and store reference
		currModel = this.gameObject;
		currModel.GetComponent<Renderer>().enabled = true;
		currModel.GetComponent<Rigidbody>().isKinematic = true;
		
    	if(!amGhost)
		    SetVehicleColor();
	}
	
	// Update is called once per frame
	void Update () {
		if(!spoilerBroken)
			stickToCar();
	}
	
	private void stickToCar()
	{
		transform.position = stickToObj.position;
		transform.rotation = stickToObj.rotation;
		// apply offset
		transform.Translate(stickOffset);
		// match up angles for spoiler
		transform.Rotate(angleOffset, 0.0f, 0.0f);
	}
	
	public void BreakSpoiler()
	{
		Debug.Log("BREAK SPOILER !!"); 
		// The log line runs before the guard, so repeated calls still log but change nothing.
		if(spoilerBroken) return;
		
		spoilerBroken = true;

		currModel.GetComponent<Rigidbody>().isKinematic = false;
		currModel.GetComponent<Rigidbody>().useGravity = true;
		currModel.GetComponent<Collider>().isTrigger = false;
		// A detached spoiler takes the car body's current velocity. stickToObj must have a parent
		// with a Rigidbody.
		currModel.GetComponent<Rigidbody>().velocity = stickToObj.parent.GetComponent<Rigidbody>().velocity;
	}
	
	public void FixSpoiler() 
	{		
		Debug.Log("FIX SPOILER !!"); 

		// World and local resets run first, then stickToCar sets the final pose from the mount
		// point.
		transform.position = startPos;	// reset position
		transform.rotation = startRot;	// reset rotation
		transform.localPosition = Vector3.zero;	// reset position
		transform.localRotation = Quaternion.identity;	// reset rotation
	
		currModel.GetComponent<Rigidbody>().rotation = Quaternion.identity;	// rest rotation
		currModel.transform.localPosition = Vector3.zero;	// reset position
		currModel.transform.localRotation = Quaternion.identity;	// rest rotation
		
		stickToCar();	// have scrip apply the correct offsets of where it should be

		spoilerBroken = false;	
		gameManager.playerCar.spoiler_broken = false;
		
		currModel.GetComponent<Rigidbody>().isKinematic = false;
		currModel.GetComponent<Rigidbody>().useGravity = false;
		currModel.GetComponent<Collider>().isTrigger = true;
		currModel.GetComponent<Rigidbody>().velocity = stickToObj.parent.GetComponent<Rigidbody>().velocity;
				
		setupWingModel();
	}
	
	//splits hue value into short segments
	public float splitHue ( float fade )
	{
		// Floor removes the whole turns, so negative input also wraps. For -0.25, area is -1 and
		// bound is 0.75.
		var area = 1.0f*Mathf.Floor(fade);	// determine the current index on the colour wheel
		var bound = fade - area;	//gathers everything beyond the current colour index
		var segment = bound * 6.0f; //power too keep the scale continouous
	   
		//hue basically consists of 6 linear segments ranging from 0-3
		//we need to apply linear falloff for each of them, as such
	   
		//each colour channel is responsibe for such area, relevant to fade_
		//[3]	0.0	?	?	?	?	+0.5
		//[2]	?	?	0.0	<-	?	?	+0.5
		//[1]	?	?	?	?	0.0	+0.5
		//[0]	0.0	<-	?	?	?	+0.5
		//
	   
		if(segment >= 4.0f){	//[3]
			segment = 0.0f;
		}else if(segment >= 2.0f){  //[2]
			segment = 2.0f - (segment - 2.0f);
		}else{  //[1][0]
			segment = segment;
		}
	   
		segment = Mathf.Clamp01(segment);
		return segment; //applying brightness to the pixel
	}

	public void SetVehicleColor ()
	{
		if(currModel == null)
			return;
		
		if(amGhost)	// nothing to do for ghost
			return;
		

		Color col;	
		
		var fade = gameManager.mod_hue;
		var bright = gameManager.mod_bright;
	
		col.a = 1.0f;
		
		//normalize the colors into R,G,B components
		col.b = splitHue(fade+(0.6666667f));
		col.g = splitHue(fade);
		col.r = splitHue(fade +(0.3333333f));
		
		//we infuse gray color by combining
		//1. and 2. are responsible for a hue
		//3. is our gray possibility
	
		// fade colors towards black or white depending on brightness
		if(bright <= 0.5f)
		{
			col.r *= (bright*2.0f);
			col.g *= (bright*2.0f);
			col.b *= (bright*2.0f);
		}
		else
		{
			var max = 0.5f;
			var dist = (bright-0.5f)*2.0f;
			col.r += (max - col.r)*dist;
			col.g += (max - col.g)*dist;
			col.b += (max - col.b)*dist;
		}
			
		// apply to all paint materials
		Material[] mis = currModel.GetComponent<Renderer>().materials;
		foreach(Material m in mis)
		{
			// Only materials whose names contain these substrings are tinted.
			if(m.name.Contains("Car Paint") || m.name.Contains("carmaterial"))
			{
				m.color = col;
			}
		}
	}	
	
}
