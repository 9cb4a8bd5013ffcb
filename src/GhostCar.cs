/*
 * Builds, tints and removes a translucent ghost car under this object, and reports the ghost's
 * checkpoint crossings to the game manager. setupGhostModel first removes any current model
 * through destroyGhostCar. It then instantiates a car from the game manager's file list and
 * parents it here. It strips the physics, collider and wheel-alignment parts and freezes this
 * object's rigidbody until unFreezeGhost releases it. It also hands the wheel and slip-FX objects
 * to the player car script for replay. Materials are first swapped for ghost shaders and then
 * fully replaced by SetGhostVehicleColor. currModel is the shared state, and null means no ghost
 * is loaded.
 */
using UnityEngine;

public class GhostCar : MonoBehaviour
{
	/// <summary>
	/// Supplies the car file list, both ghost materials and the playerCar script, and receives
	/// checkpoint reports, so it must be assigned before any ghost is set up or crosses a
	/// checkpoint.
	/// </summary>
	public MainLoop_Script gameManager;
	
	[HideInInspector]
	public GameObject currModel = null;
	
	private GameObject currWing = null;
	[HideInInspector]
	public bool loadedGhost = false; // set whenever we're actively racing against ghost
	
	void Start()
	{

	}
	/// <summary>
	/// Only objects tagged CheckPoint that also carry a checkPointScript are reported, passing
	/// false with the checkpoint's ID and object.
	/// </summary>
	void OnTriggerEnter(Collider obj)
	{
		if(obj.gameObject.tag == "CheckPoint") {
			
			checkPointScript cps = obj.GetComponent<checkPointScript>();	
			if(cps != null) {
				Debug.Log("checkpoint - ghost");
				gameManager.checkPoint(false,cps.checkPointID, obj.gameObject);
			}
		}
	}
	// unfreeze the ghost car so it drives around on its own
	public void unFreezeGhost()
	{
		// Reverses the FreezeAll that setupGhostModel puts on this object's rigidbody, letting
		// physics move it.
		rigidbody.constraints = RigidbodyConstraints.None;		
	}
	
	public void setupGhostModel(int carID, Vector3 pos, Quaternion orientation)
	{
		loadedGhost = false;
		
		if(currModel != null)
			destroyGhostCar();		
	
		if(carID < 0) {
			Debug.LogError("ERROR !!! invalid car ID = " + carID + "   using default 0");		
			carID = 0;
		}
		
		// have to skip the 6 player cars first
		if(carID+6 >= gameManager.carFileNames.Length) {
			Debug.LogError("ERROR !!! invalid car ID = " + carID + "   using default 0");		
			carID = 0;
		}
		
		string name = gameManager.carFileNames[carID+6];
		
		Debug.Log("LOADING GHOST CAR MODEL " + name);
		GameObject newCar = gameManager.playerCar.loadCar(name);
	
		// By this point an earlier model is already destroyed and loadedGhost is false, so a
		// failed load leaves no ghost at all.
		if(newCar == null) {
			Debug.LogError("ERROR !!! COULDN'T LOAD GHOST CAR MODEL " + name);
			return;	
		}	
		
		// Holds the ghost in place at the start until unFreezeGhost is called.
		rigidbody.constraints = RigidbodyConstraints.FreezeAll;
		transform.rotation = orientation;
		
		Debug.Log("SETUP GHOST CAR MODEL rotation = " + orientation.eulerAngles);
		
		currModel = (GameObject) Instantiate(newCar,pos,orientation);
		currModel.transform.parent = transform;
		
		CarScript cs = currModel.GetComponentInChildren<CarScript>();
		cs.playerCarScr = gameManager.playerCar;
		
		// The model's motion is zeroed before its rigidbody is destroyed; Destroy only takes
		// effect at the end of the frame, so the settings still apply until then.
		currModel.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
		currModel.rigidbody.angularDrag = 10000;
		currModel.rigidbody.angularVelocity = Vector3.zero;
		currModel.rigidbody.velocity = Vector3.zero;			
		Destroy(currModel.rigidbody);
		
		// Both searches start from this object rather than the model, so they also cover this
		// object's own components and any other children.
		WheelAlignment_Script[] was = GetComponentsInChildren<WheelAlignment_Script>();
		foreach(WheelAlignment_Script wa in was) 
			Destroy(wa);
		
		BoxCollider[] bcs = GetComponentsInChildren<BoxCollider>();
		foreach(BoxCollider bc in bcs) 
			Destroy(bc);
	
		CarWing_Script cws = currModel.GetComponentInChildren<CarWing_Script>();
		if(cws != null) {
		  cws.setGhost(true);
		}
		
		GameObject wcs = EZUtil.FindChildObject(currModel.transform, "WheelColliders");
		if(wcs != null) 
			Destroy(wcs.gameObject);
		
		// A fixed yaw replaces the orientation given to Instantiate for the model, while this
		// object keeps orientation.
		currModel.transform.rotation = Quaternion.Euler(0f, 226.6f, 0f);
		
		// copy references over from within player car, needed for Ghost replay
    	gameManager.playerCar.ghostFrontLeftWheel  = EZUtil.FindChildObject(currModel.transform, "FrontLeftWheel" );
    	gameManager.playerCar.ghostFrontRightWheel = EZUtil.FindChildObject(currModel.transform, "FrontRightWheel");
    	gameManager.playerCar.ghostRearLeftWheel   = EZUtil.FindChildObject(currModel.transform, "BackLeftWheel"  );
    	gameManager.playerCar.ghostRearRightWheel  = EZUtil.FindChildObject(currModel.transform, "BackRightWheel" );
    	
    	// tire smoke / dust fx for ghost wheel slip
    	GameObject wheel = EZUtil.FindChildObject(currModel.transform, "BackLeftWheel");
    	gameManager.playerCar.ghostRearLeftDirtFX  = EZUtil.FindChildObject(wheel.transform, "WheelSlip_Dirt");
    	gameManager.playerCar.ghostRearLeftSmokeFX = EZUtil.FindChildObject(wheel.transform, "WheelSlip_Smoke");
    	wheel = EZUtil.FindChildObject(currModel.transform, "BackRightWheel");
    	gameManager.playerCar.ghostRearRightDirtFX  = EZUtil.FindChildObject(wheel.transform, "WheelSlip_Dirt");
    	gameManager.playerCar.ghostRearRightSmokeFX = EZUtil.FindChildObject(wheel.transform, "WheelSlip_Smoke");
    	
 
		
		Transform t = EZUtil.FindChildTransform(transform, "cube-front");
		if(t != null) {
			Destroy(t.gameObject);
		}
		t = EZUtil.FindChildTransform(transform, "cube-rear");
		if(t != null) {
			Destroy(t.gameObject);
		}
		
		 // pass the shader along to car and all its parts
    	Renderer[] itemsToSetShader = currModel.GetComponentsInChildren<Renderer>();
        // Reading materials yields per-renderer copies; names containing tire or Tire get the
        // wheel ghost material's shader and properties, tinted black at 0.3 alpha, and all others
        // get the ghost shader in white at 0.3 alpha.
        for(int i=0;i<itemsToSetShader.Length;i++) {
        	
            Material[] mats = itemsToSetShader[i].materials;

        	foreach(Material mat in mats) {
				if(mat.name.Contains("tire") || mat.name.Contains("Tire")) {
					mat.shader = gameManager.ghostMaterialWheel.shader;
					mat.CopyPropertiesFromMaterial(gameManager.ghostMaterialWheel);
					mat.color = new Color(0f,0f,0f,0.3f);
				} else {
		 	         mat.shader = gameManager.ghostMaterial.shader;
		 				mat.color = new Color(1f,1f,1f,0.3f);
				}
			}
		}
    
    
    // This replaces every material again, so the tints set above do not survive.
    SetGhostVehicleColor(); // set to default  	
	}
	
	
	/// <summary>
	/// After SetGhostVehicleColor, sharedMaterials holds the materials it created, so they are
	/// destroyed together with the model.
	/// </summary>
	public void destroyGhostCar() {
		if(currModel != null) {
			// the ghost materials built by SetGhostVehicleColor go with the model
			foreach(Renderer r in currModel.GetComponentsInChildren<Renderer>())
				foreach(Material mat in r.sharedMaterials)
					Destroy(mat);
			Destroy(currModel);
			currModel = null;
		}
	}
	
	/// <summary>
	/// Toggles every renderer under obj, including obj's own, and ignores a null obj.
	/// </summary>
	public void setRenderers(GameObject obj, bool onOff)
	{
		if(obj == null) return;
		
		Renderer[] rends = obj.GetComponentsInChildren<Renderer>();
		foreach(Renderer r in rends)
			r.enabled = onOff;
	}
	
	/// <summary>
	/// Takes the fractional part times six: 0 to 1 ramps up, 1 to 3 gives 1, 3 to 4 ramps down, and
	/// 4 and above gives 0; for example, fade 0.6 gives 3.6, then 2-1.6, which is 0.4.
	/// </summary>
	public float splitHue ( float fade ) {
	
		float baseN = 1.0f * Mathf.Floor( fade );
		float n = fade - baseN;
		
		float n2 = n * 6;
		
		if ( n2 >= 4 ) {
			n2 = 0;
		} else if ( n2 >= 2 ) {
			n2 = 2 - ( n2 - 2 );
		}
		n2 = Mathf.Clamp01(n2);
		return n2;
	}
	
	/// <summary>
	/// With time 0 and speed 1, r=1, g=0, b=0; each is scaled by 0.6, then pulled fully to 0.5
	/// since A=1, so the ghost is grey at 0.4 alpha.
	/// </summary>
	public void SetGhostVehicleColor ()
	{
	
		Color color = new Color();
			float time = 0;
		float speed = 1;
		float rNeg = 1.2f;
	
	color.a = 1;
	color.b = splitHue( time + 2.0f / 3 );
	color.g = splitHue( time );
	color.r = splitHue( time + 1.0f / 3 );
	
	if ( speed <= 0.5f ) {
		color.r *= speed * rNeg;
		color.g *= speed * rNeg;
		color.b *= speed * rNeg;
		
	} else {
		color.r *= 0.5f * rNeg;
		color.g *= 0.5f * rNeg;
		color.b *= 0.5f * rNeg;
		float T = 0.5f;
		float A =  (speed - 0.5f) * 2;
		color.r += (T - color.r) * A;
		color.g += (T - color.g) * A;
		color.b += (T - color.b) * A;
	}
	color.a = 0.4f;
	
		if(currModel == null)
			return;
		
        Renderer[] rends = currModel.GetComponentsInChildren<Renderer>();
        for(int i=0;i<rends.Length;i++) {
        	
        	// Each material is swapped for a new ghost-shader copy, and the old one is destroyed;
        	// the array must be assigned back because materials returns a copy.
        	Material[] mats = rends[i].materials;
        	int numMaterials = mats.Length;
        	for(int j=0;j<numMaterials;j++) {
            	Material curMat = mats[j];
            	Material newMat = new Material(gameManager.ghostMaterial.shader);
				newMat.CopyPropertiesFromMaterial(curMat);
				Destroy(curMat);
				newMat.shader = gameManager.ghostMaterial.shader;
				newMat.color = color;
				mats[j] = newMat;
			}
			rends[i].materials = mats;
		}
	}
}
