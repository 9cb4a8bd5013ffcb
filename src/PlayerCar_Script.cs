/*
 * Runs the player car as one MonoBehaviour whose static m points at it: Awake finds the manager,
 * track generator, ghost and wheel colliders, setupCarModel builds the kit's model under the body,
 * and Update rebuilds it whenever MainLoop's mod_kit changes. Each FixedUpdate drives the wheels
 * from MainLoop's inputs; while gameState is 2 it also records a frame every recordEvery steps,
 * follows the segment under the car every 5 steps and watches for jumps, stalls and falls. A race
 * is set up by ResetCar or ResetCarIgnoreY, which freeze the body at a start pose, and begins with
 * unFreezeRigidBody, which zeroes raceStep and ghostStep together so recording and ghost playback
 * count from the same step. PreparePlayback parses playbackString into playFrames for placeGhost,
 * and cacheRecordedRace turns the recording buffer into recordString.
 */
using UnityEngine;
using System.Text;
using System.Globalization;

// the player's car: drives the four wheel colliders from MainLoop's inputs, records the race,
// plays a recorded race back on the ghost car, and handles the track triggers, resets and crashes.
// sits on PlayerCarEmpty (with the Rigidbody), the car model is loaded under it from Resources.
public class PlayerCar_Script : MonoBehaviour {

	/// <summary>
	/// set in Awake to the car that ran it, so other scripts reach the car without a reference.
	/// </summary>
	public static PlayerCar_Script m;
	
	public static string playbackString = string.Empty;		// race to play back on the ghost
	public static string recordString   = string.Empty;		// last recorded race, 8 values a frame
	
	public MainLoop_Script gameManager;
	public GhostCar ghostCar;
	
	/// <summary>
	/// cached in Awake, every force, reset and freeze of the car goes through it.
	/// </summary>
	[HideInInspector] public Rigidbody rigidbod;
	[HideInInspector] public CarScript carScript;
	[HideInInspector] public GameObject carModel;
	[HideInInspector] public GameObject plySpoil;
	[HideInInspector] public Transform steeringWheelObject;
	
//.....engine and gears...............................................
	public float[] GearRatio    = { 2.6f, 1.9f, 1.45f, 1.15f, 0.95f, 0.8f };
	public float   MaxEngineRPM = 7000f;
	public float   MinEngineRPM = 1000f;
	public float   baseMass     = 1000f;
	public float   maxSteer     = 32f;		// steer angle at a stop
	public float   maxSteerFast = 8f;		// steer angle at 45 m/s
	public float   eBrakeTorque = 4000f;
	public float   dragCoef     = 0.8f;
	public float   downForce    = 0.6f;
	public float   rollTorque   = 1.5f;		// steering torque that rights the car from its side/roof
	public float   spoilerBreakSpeed = 14f;	// impact speed (m/s) that knocks the spoiler off
	
	/// <summary>
	/// rebuilt each fixed step from wheel rpm; floored at MinEngineRPM only when not negative, so
	/// rolling backwards gives negative values.
	/// </summary>
	[HideInInspector] public float EngineRPM;
	/// <summary>
	/// index into GearRatio, 0 is first; moved by the shift rule in driveCar and set back to 0 by
	/// reverse and placeCar.
	/// </summary>
	[HideInInspector] public int   CurrentGear;
	[HideInInspector] public float carSpeed;			// km/h along the car, negative backwards
	[HideInInspector] public float timerBackFire;
	
//.....grip per surface code: 2 ice, 3 terrain/dirt, 4 gravel, 5 tarmac.....
	public float[] TerrainGrip       = { 1f, 1f, 0.35f, 0.70f, 0.80f, 1.15f };	// slicks
	/// <summary>
	/// indexed by the surface code above; codes 0 and 1 are 1 in every table.
	/// </summary>
	public float[] TerrainGripDirt   = { 1f, 1f, 0.45f, 0.85f, 0.90f, 1.00f };
	public float[] TerrainGripGravel = { 1f, 1f, 0.55f, 1.00f, 1.00f, 0.85f };
	public float[] TerrainGripIce    = { 1f, 1f, 0.90f, 0.80f, 0.80f, 0.70f };
	
	/// <summary>
	/// grip factors rewritten every step in driveCar from the kit's grip multipliers and the
	/// smoothed acceleration.
	/// </summary>
	[HideInInspector] public float[] weightShift = { 1f, 1f, 1f, 1f };		// FL, FR, BL, BR
	/// <summary>
	/// extra stiffness from speed and spoiler, 0 to 1, set in driveCar.
	/// </summary>
	[HideInInspector] public float   stiffAdd;
	[HideInInspector] public int[]   wheelSurface = { 3, 3, 3, 3 };
	[HideInInspector] public float[] slipWheels  = new float[4];
	[HideInInspector] public float[] slipWheelsF = new float[4];
	[HideInInspector] public bool    eBrakeOn;
	
	[HideInInspector] public bool  spoiler_broken;
	[HideInInspector] public bool  rolledOver;
	[HideInInspector] public bool  crashedOut;
	[HideInInspector] public float jumpDist;			// squared length of the longest jump
	[HideInInspector] public float minHi;				// lowest road height of the segment we are on
	
//.....recorder / ghost................................................
	[HideInInspector] public int  playBackNum;
	[HideInInspector] public bool playbackEnabled;
	/// <summary>
	/// playback divides ghostStep by this too, so the value must match the one the race was
	/// recorded with or the ghost runs at another speed.
	/// </summary>
	public int recordEvery = 10;			// fixed steps per recorded frame (0.2 sec)
	
	[HideInInspector] public GameObject ghostFrontLeftWheel, ghostFrontRightWheel, ghostRearLeftWheel, ghostRearRightWheel;
	[HideInInspector] public GameObject ghostRearLeftDirtFX, ghostRearLeftSmokeFX, ghostRearRightDirtFX, ghostRearRightSmokeFX;
	
	/// <summary>
	/// indexed by practiceStage; entry 2 is also the segment below which Down-Hill practice ends.
	/// </summary>
	public int[] practiceSegs = { 0, 69, 139 };		// start segment of each practice stage
	
	WheelCollider[] wheels = new WheelCollider[4];	// FL, FR, BL, BR
	/// <summary>
	/// collider positions as found in Awake; kit wheel offsets are always added to these, so they
	/// don't pile up over kit changes.
	/// </summary>
	Vector3[] wheelBasePos = new Vector3[4];
	WheelAlignment_Script[] wheelAligns = new WheelAlignment_Script[0];
	Transform spoilerMount;
	Vector3 spoilerMountBase;
	trackGenerator trkGen;
	trackSegment[] segs;
	/// <summary>
	/// the raw mod_kit the current model was built for; Update compares it with the manager to
	/// rebuild.
	/// </summary>
	int loadedKit = -1;
	bool inCarView = false;
	
	bool recordEnabled = false;
	StringBuilder recBuf = new StringBuilder();
	int recFrames;
	/// <summary>
	/// fixed steps since the race started: raceStep paces recording and the 5-step progress check,
	/// ghostStep paces playback.
	/// </summary>
	int raceStep, ghostStep;
	/// <summary>
	/// flat array, 8 floats per frame in recorder order.
	/// </summary>
	float[] playFrames;
	int playFrameCount;
	/// <summary>
	/// accumulated roll angle of the ghost's wheels, in degrees.
	/// </summary>
	float ghostSpin;
	
	/// <summary>
	/// currSeg is the segment id under the car, streamSeg the last window start sent to
	/// updateTrackSegments, lastCheck the last checkpoint id reported so the same one can't count
	/// twice in a row.
	/// </summary>
	int currSeg, streamSeg, lastCheck = -1;
	/// <summary>
	/// lastFwdSpeed and lastGas hold the previous step's values for the acceleration and backfire
	/// checks; shiftSm is the smoothed weight shift.
	/// </summary>
	float wrongTime, crashTimer, stuckTime, shiftSm, lastFwdSpeed, lastGas;
	bool inAir;
	Vector3 takeOffPos, stuckPos;
	
	void Awake () {
		m = this;
		rigidbod = rigidbody;
		rigidbod.sleepVelocity = 0f;			// never sleep, the wheels must always push
		rigidbod.sleepAngularVelocity = 0f;
		
		if(gameManager == null) {
			GameObject g = GameObject.Find("GAME_MANAGER");
			if(g != null) gameManager = g.GetComponent<MainLoop_Script>();
			if(gameManager == null) Debug.LogError("PlayerCar_Script couldnt find GAME_MANAGER !");
		}
		GameObject tg = GameObject.Find("a-TrackGenerator");
		if(tg != null) trkGen = tg.GetComponent<trackGenerator>();
		if(ghostCar == null) {
			GameObject go = GameObject.Find("GhostCar");
			if(go != null) ghostCar = go.GetComponent<GhostCar>();
		}
		if(ghostCar != null && ghostCar.rigidbody != null)
			ghostCar.rigidbody.isKinematic = true;		// the ghost only moves along the recording
		plySpoil = GameObject.Find("PlayerCarSpoiler");
		
		// names in FL, FR, BL, BR order, matching every wheels[] index in this class.
		string[] wheelNames = { "FrontLeftWheelCollider", "FrontRightWheelCollider", "BackLeftWheelCollider", "BackRightWheelCollider" };
		for(int i=0;i<4;i++) {
			GameObject w = EZUtil.FindChildObject(transform, wheelNames[i]);
			if(w == null) {
				Debug.LogError("ERROR PlayerCar_Script missing wheel " + wheelNames[i]);
				continue;
			}
			wheels[i] = w.GetComponent<WheelCollider>();
			wheelBasePos[i] = w.transform.localPosition;
		}
		spoilerMount = EZUtil.FindChildTransform(transform, "SpoilerMount");
		if(spoilerMount != null) spoilerMountBase = spoilerMount.localPosition;
		
		// false marks the first build; Update calls it again with true on a kit change.
		setupCarModel(false);
		Debug.Log("PlayerCar_Script Awake() done");
	}
	
	void Update () {
		// settings loaded (or reset) with another car kit
		if(gameManager != null && loadedKit != gameManager.mod_kit)
			setupCarModel(true);
	}
	
//.....car model.......................................................
	
	public GameObject loadCar(string name) {
		GameObject car = Resources.Load(name) as GameObject;
		if(car == null) Debug.LogError("ERROR loadCar() couldnt load " + name);
		return car;
	}
	
	/// <summary>
	/// swaps in the model for the manager's kit. An out-of-range kit loads entry 0 but loadedKit
	/// keeps the raw value, so Update doesn't rebuild every frame. The model's own Rigidbody and
	/// WheelColliders go, the colliders here move by the kit's wheel offsets, and mass, spoiler
	/// mount, paint and suspension follow the kit. If the prefab fails to load, the old model
	/// stays.
	/// </summary>
	public void setupCarModel(bool changed) {
		if(gameManager == null) return;
		int kit = gameManager.mod_kit;
		if(kit < 0 || kit >= gameManager.carFileNames.Length) kit = 0;
		loadedKit = gameManager.mod_kit;
		
		string name = gameManager.carFileNames[kit];
		Debug.Log("setupCarModel(" + changed + ") kit=" + kit + " model=" + name);
		GameObject prefab = loadCar(name);
		if(prefab == null) return;
		
		if(carModel != null) {
			// deactivated first because Destroy only takes effect at the end of the frame, so the
			// old model stops showing and colliding right away.
			carModel.SetActive(false);
			Destroy(carModel);
		}
		carModel = (GameObject) Instantiate(prefab, transform.position, transform.rotation);
		carModel.transform.parent = transform;
		carScript = carModel.GetComponentInChildren<CarScript>();
		carScript.playerCarScr = this;
		carModel.transform.localPosition = carScript.inCarOffset;
		carModel.transform.localRotation = Quaternion.identity;
		setLayer(carModel.transform, gameObject.layer);
		
		// only our own body moves the model, and our own wheel colliders carry it
		Rigidbody rb = carModel.rigidbody;
		if(rb != null) {
			rb.isKinematic = true;
			Destroy(rb);
		}
		GameObject wcs = EZUtil.FindChildObject(carModel.transform, "WheelColliders");
		if(wcs != null) {
			wcs.SetActive(false);
			Destroy(wcs);
		}
		for(int i=0;i<4;i++) {
			if(wheels[i] == null) continue;
			Vector3 off = (i < 2) ? carScript.frontWheelOffset : carScript.rearWheelOffset;
			// indices 0 and 2 are the left wheels, so the kit's x offset is mirrored: an x of 0.1
			// becomes +0.1 on the right and -0.1 on the left.
			if(i == 0 || i == 2) off.x = -off.x;
			wheels[i].transform.localPosition = wheelBasePos[i] + off;
		}
		wheelAligns = carModel.GetComponentsInChildren<WheelAlignment_Script>();
		foreach(WheelAlignment_Script wa in wheelAligns) {
			// the index is clamped, so a bad wheelIndex on a model still maps to a collider.
			wa.CorrespondingCollider = wheels[Mathf.Clamp(wa.wheelIndex, 0, 3)];
			wa.parentCar = this;
			wa.gameManager = gameManager;
		}
		
		rigidbod.mass = baseMass + carScript.MassBonus;
		rigidbod.centerOfMass = new Vector3(0f, -0.35f, 0f);
		gameManager.carIsTruck = carScript.carIsTruck;
		if(spoilerMount != null) spoilerMount.localPosition = spoilerMountBase + carScript.rearSpoilerOffset;
		
		steeringWheelObject = EZUtil.FindChildTransform(carModel.transform, "SteeringWheel");
		// kits without a SteeringWheel child get an empty one, so steeringWheelObject is set after
		// every build that gets this far.
		if(steeringWheelObject == null) {
			GameObject sw = new GameObject("SteeringWheel");
			sw.transform.parent = carModel.transform;
			sw.transform.localPosition = Vector3.zero;
			steeringWheelObject = sw.transform;
		}
		setFX(carScript.backFireFX, false);
		setFX(carScript.backFireFX2, false);
		
		SetVehicleColor();
		// reapplies the current view so the new model's InCar pieces match it.
		SetInCarView(inCarView);
		gameManager.SetupSuspension();		// trucks get other springs
	}
	
	void setLayer(Transform t, int layer) {
		t.gameObject.layer = layer;
		foreach(Transform child in t)
			setLayer(child, layer);
	}
	
	// same colour wheel as the spoiler (CarWing_Script), on every "Car Paint" material
	public void SetVehicleColor() {
		if(carModel == null || gameManager == null) return;
		if(!carScript.tunePaint) return;
		
		// hue comes from three splitHue curves a third apart; fade 0 gives r = splitHue(0.333) =
		// 1, g = splitHue(0) = 0, b = splitHue(0.667) = 0, pure red.
		float fade = gameManager.mod_hue;
		float bright = gameManager.mod_bright;
		Color col = new Color(splitHue(fade + 0.3333333f), splitHue(fade), splitHue(fade + 0.6666667f), 1f);
		// up to 0.5 the brightness scales toward black, above it the colour blends toward grey
		// 0.5; bright 0.75 moves a channel of 1 to 0.75 and a channel of 0 to 0.25.
		if(bright <= 0.5f) {
			col.r *= bright*2f;
			col.g *= bright*2f;
			col.b *= bright*2f;
		} else {
			float dist = (bright - 0.5f)*2f;
			col.r += (0.5f - col.r)*dist;
			col.g += (0.5f - col.g)*dist;
			col.b += (0.5f - col.b)*dist;
		}
		
		foreach(Renderer r in carModel.GetComponentsInChildren<Renderer>()) {
			Material[] mats = r.materials;
			foreach(Material mat in mats) {
				if(mat != null && mat.name.Contains("Car Paint"))
					mat.color = col;
			}
			// the edited array is assigned back, so the renderer keeps the tinted materials.
			r.materials = mats;
		}
	}
	
	float splitHue(float fade) {
		// maps the fractional part of fade onto 0..6 and shapes a trapezoid: rising 0 to 1 over
		// 0..1, holding 1 through 3, falling to 0 at 4, then 0 up to 6. Fade 0.6 gives seg 3.6,
		// then 4 - 3.6 = 0.4.
		float seg = (fade - Mathf.Floor(fade)) * 6f;
		if(seg >= 4f) seg = 0f;
		else if(seg >= 2f) seg = 2f - (seg - 2f);
		return Mathf.Clamp01(seg);
	}
	
	// in-car pieces (children named InCar...) only show from the in-car camera
	public void SetInCarView(bool on) {
		inCarView = on;
		if(carModel == null) return;
		// also matches nested InCar pieces, and every renderer below one is switched, whatever its
		// own name.
		foreach(Transform t in carModel.GetComponentsInChildren<Transform>()) {
			if(!t.name.StartsWith("InCar")) continue;
			foreach(Renderer r in t.GetComponentsInChildren<Renderer>())
				r.enabled = on;
		}
	}
	
	public float getSteerInput() {
		// driveCar scales this by the speed-dependent steer lock.
		return Mathf.Clamp(MainLoop_Script.input_steer_lag, -1f, 1f);
	}
	
//.....driving.........................................................
	
	void FixedUpdate () {
		// no driving until the manager, the model and the last wheel collider exist.
		if(gameManager == null || carScript == null || wheels[3] == null) return;
		
		int state = MainLoop_Script.gameState;
		float dt = Time.fixedDeltaTime;
		Vector3 vel = rigidbod.velocity;
		float fwdSpeed = transform.InverseTransformDirection(vel).z;
		carSpeed = fwdSpeed * 3.6f;
		// racing needs state 2 and an unfrozen body; before unFreezeRigidBody the wheels stay
		// fully braked.
		bool racing = (state == 2) && !rigidbod.isKinematic;
		
		driveCar(racing, state, vel, fwdSpeed, dt);
		
		if(playbackEnabled && (state == 2 || state == 3)) {
			// ghostStep / recordEvery is the fractional recorded frame: step 25 with recordEvery
			// 10 is 2.5, half way between frames 2 and 3. Playback also runs in state 3, so the
			// ghost carries on after we finish.
			placeGhost((float)ghostStep / recordEvery, dt);
			ghostStep++;
		}
		if(state == 2) {
			// records on steps 0, recordEvery, 2 × recordEvery and so on, the frame spacing
			// placeGhost assumes.
			if(recordEnabled && (raceStep % recordEvery) == 0)
				recordFrame();
			// progress runs every 5th step, so its timers advance by 5 steps' time.
			if(raceStep % 5 == 0)
				trackProgress(vel, dt*5f);
			checkCrash(vel, dt);
			raceStep++;
		}
	}
	
	/// <summary>
	/// sets torques and steering for this step, applies drag and downforce and handles backfire and
	/// self-righting. When not racing, the inputs stay at zero and the wheels get full brake.
	/// </summary>
	void driveCar(bool racing, int state, Vector3 vel, float fwdSpeed, float dt) {
		float gas = 0f, steer = 0f;
		bool wantReverse = false;
		eBrakeOn = false;
		if(racing) {
			gas = Mathf.Clamp(gameManager.input_gas_lag, -1f, 1f);
			wantReverse = gameManager.input_gas < 0f;		// the e-brake turned into reverse (DoEbrakeReverse)
			eBrakeOn = gameManager.input_eBrake;
			steer = getSteerInput();
		}
		
		// share of torque to the rear axle, 0.3 plus the diff setting clamped to 0..1; mod_diff
		// 0.4 sends 70% to the rear and 30% to the front.
		float rear = Mathf.Clamp01(0.3f + (carScript.tuneDiff ? gameManager.mod_diff : carScript.fixedDiff));
		// mod_ratio 0 gives 4.0, 1 gives 3.2.
		float finalDrive = Mathf.Lerp(4.0f, 3.2f, gameManager.mod_ratio);	// low gears accelerate, high gears run faster
		
		// engine speed from the driven wheels, negative when rolling backwards
		float wheelRPM = (wheels[0].rpm + wheels[1].rpm)*0.5f*(1f - rear) + (wheels[2].rpm + wheels[3].rpm)*0.5f*rear;
		// both axles at 500 rpm in first (2.6) with final drive 4.0 gives 500 × 2.6 × 4.0 = 5200.
		EngineRPM = wheelRPM * GearRatio[CurrentGear] * finalDrive;
		if(EngineRPM >= 0f && EngineRPM < MinEngineRPM) EngineRPM = MinEngineRPM;
		
		// at most one gear a step: up above MaxEngineRPM (7000), down below 45% of it (3150),
		// never below first.
		if(EngineRPM > MaxEngineRPM && CurrentGear < GearRatio.Length - 1) CurrentGear++;
		else if(CurrentGear > 0 && EngineRPM < MaxEngineRPM*0.45f) CurrentGear--;
		
		float motor = 0f, brake = 0f;
		// mod_brake 0 gives 1200 brake torque, 1 gives 3600.
		float maxBrake = 1200f + 2400f*gameManager.mod_brake;
		if(!racing) {
			brake = maxBrake;
		} else if(wantReverse) {
			// reverse uses first gear's ratio negated at 60% torque, and pushes only while the car
			// goes less than 6 m/s backwards.
			CurrentGear = 0;
			if(fwdSpeed > 1f) brake = maxBrake;				// still rolling forward, stop first
			else if(fwdSpeed > -6f) motor = -carScript.EngineTorque * GearRatio[0] * finalDrive * 0.6f;
		} else if(gas > 0f) {
			// full torque up to MaxEngineRPM, falling to zero at 110%; 7350 rpm gives (7700 -
			// 7350) / 700 = 0.5.
			float limiter = Mathf.Clamp01((MaxEngineRPM*1.1f - EngineRPM) / (MaxEngineRPM*0.1f));
			motor = carScript.EngineTorque * GearRatio[CurrentGear] * finalDrive * gas * limiter;
		} else {
			brake = 60f;									// engine braking
		}
		
		wheels[0].motorTorque = wheels[1].motorTorque = motor*(1f - rear)*0.5f;
		// with the e-brake on, the rear wheels get no drive and the hand-brake torque in place of
		// 70% of the foot brake.
		wheels[2].motorTorque = wheels[3].motorTorque = eBrakeOn ? 0f : motor*rear*0.5f;
		wheels[0].brakeTorque = wheels[1].brakeTorque = brake;
		wheels[2].brakeTorque = wheels[3].brakeTorque = eBrakeOn ? eBrakeTorque*(0.5f + gameManager.mod_brake) : brake*0.7f;
		// the lock shrinks with speed: 32° at rest, 20° at 22.5 m/s, 8° from 45 m/s on, since Lerp
		// clamps.
		float steerMax = Mathf.Lerp(maxSteer, maxSteerFast, Mathf.Abs(fwdSpeed)/45f);
		wheels[0].steerAngle = wheels[1].steerAngle = steer*steerMax;
		
		// weight moves back under power and forward under braking
		float acc = (fwdSpeed - lastFwdSpeed)/dt;
		lastFwdSpeed = fwdSpeed;
		// the target is clamped to ±0.25 and approached by 20% a step; a steady 10 m/s² settles at
		// 0.2, front grip × 0.8 and rear × 1.2.
		shiftSm += (Mathf.Clamp(acc*0.02f, -0.25f, 0.25f) - shiftSm)*0.2f;
		weightShift[0] = weightShift[1] = carScript.FrontGripMult*(1f - shiftSm);
		weightShift[2] = weightShift[3] = carScript.RearGripMult*(1f + shiftSm);
		
		// drag and downforce, more of both with a steeper spoiler
		float spoil = spoiler_broken ? 0f : (carScript.tuneSpoiler ? gameManager.mod_spoiler : carScript.fixedSpoiler);
		float v2 = vel.sqrMagnitude;
		// at 30 m/s (v2 900) with spoiler 0.5 and multiplier 1: 900 × 0.0003 × 1 = 0.27, never
		// over 1.
		stiffAdd = Mathf.Min(v2*0.0003f*(0.5f + spoil)*carScript.DownForceMult, 1f);
		// forces only act on a dynamic body; the 0.01 floor keeps normalized off a zero vector.
		if(!rigidbod.isKinematic && v2 > 0.01f) {
			// drag grows with speed squared, up to 40% more at spoiler 1.
			rigidbod.AddForce(-vel.normalized * v2 * dragCoef * (1f + 0.4f*spoil) * carScript.DragMult);
			rigidbod.AddForce(-transform.up * v2 * downForce * (0.5f + spoil) * carScript.DownForceMult);
		}
		
		// the e-brake takes grip from the rear wheels
		if(eBrakeOn) {
			// every alignment script's getSurface runs each step while the e-brake is held.
			foreach(WheelAlignment_Script wa in wheelAligns)
				if(wa != null) wa.getSurface();
		}
		
		// lifting off at high revs pops the exhaust
		if(timerBackFire > 0f) timerBackFire -= dt;
		// needs the gas to drop from above 0.5 to below 0.1 between two fixed steps with revs over
		// 70% (4900); the pop lasts 0.25 s.
		if(racing && gas < 0.1f && lastGas > 0.5f && EngineRPM > MaxEngineRPM*0.7f) {
			timerBackFire = 0.25f;
			Debug.Log("backfire");
		}
		lastGas = gas;
		setFX(carScript.backFireFX, timerBackFire > 0f);
		setFX(carScript.backFireFX2, timerBackFire > 0f);
		
		// on its side or roof: steering rolls it back over
		if(racing) {
			float upY = transform.up.y;
			// rolledOver latches the first time the roof points down.
			if(upY < 0f && !rolledOver) {
				rolledOver = true;
				Debug.Log("ROLLED OVER !");
			}
			// below upY 0.5 (tilted past 60°) and slower than 4 m/s, the steer input rolls the
			// body about its forward axis, scaled by mass so every kit rights alike.
			if(upY < 0.5f && vel.magnitude < 4f)
				rigidbod.AddRelativeTorque(new Vector3(0f, 0f, -steer*rollTorque*rigidbod.mass));
		}
	}
	
	void setFX(GameObject fx, bool on) {
		// calls SetActive only when the state changes.
		if(fx != null && fx.activeSelf != on) fx.SetActive(on);
	}
	
//.....track progress, crashes, jumps....................................
	
	trackSegment getSeg(int i) {
		// fills the segment cache from the generator on first use. Indexes are clamped, so -1
		// gives segment 0 and anything past the end gives the last.
		if(segs == null && trkGen != null && trkGen.segments != null) {
			segs = new trackSegment[trkGen.segments.Length];
			for(int s=0;s<segs.Length;s++)
				if(trkGen.segments[s] != null) segs[s] = trkGen.segments[s].GetComponent<trackSegment>();
		}
		if(segs == null || segs.Length == 0) return null;
		return segs[Mathf.Clamp(i, 0, segs.Length - 1)];
	}
	
	int segCount() {
		// called to fill segs.
		getSeg(0);
		return segs == null ? 0 : segs.Length;
	}
	
	// direction the track runs at segment i (uphill)
	Vector3 segDir(int i) {
		// direction from segment i's start to the next one's; the last segment reuses the previous
		// pair, and with fewer than 2 segments the car's own forward is used.
		int n = segCount();
		if(n < 2) return transform.forward;
		if(i >= n - 1) i = n - 2;
		Vector3 d = getSeg(i + 1).startPos - getSeg(i).startPos;
		return d.normalized;
	}
	
	void trackProgress(Vector3 vel, float dt) {
		RaycastHit hit;
		// the ray ignores layers 4 and 14; segPose uses the same mask.
		int mask = ~((1 << 4) | (1 << 14));
		// from 2 m above the car straight down for up to 40 m.
		if(Physics.Raycast(transform.position + Vector3.up*2f, -Vector3.up, out hit, 40f, mask)) {
			// a few segments on at most (cut corners), not a fall onto a lower bend
			trackSegment seg = hit.collider.GetComponent<trackSegment>();
			// on segment 10, a hit on 12 is taken and a hit on 30 is ignored.
			if(seg != null && seg.segId != currSeg && Mathf.Abs(seg.segId - currSeg) <= 3) {
				currSeg = seg.segId;
				minHi = seg.minRoadHeight;
				streamObjects();
				checkPracticeEnd();
			}
		}
		
		// driving against the track direction
		Vector3 dir = segDir(currSeg);
		// Down-Hill runs the track the other way.
		if(gameManager.downhill) dir = -dir;
		// wrong way means moving more than 3 m/s against the track; the time adds up in 5-step
		// chunks and drops to zero as soon as that stops.
		if(Vector3.Dot(vel, dir) < -3f) wrongTime += dt;
		else wrongTime = 0f;
		// warns once the wrong way lasts past 1 s and the previous 3 s warning has run out.
		if(wrongTime > 1f && gameManager.wrongWayTimer <= 0f) {
			Debug.Log("WRONG WAY ! seg=" + currSeg);
			gameManager.wrongWayTimer = 3f;
		}
	}
	
	// random trees/rocks follow the car, the generator keeps 5 segments each side
	void streamObjects() {
		if(trkGen == null) return;
		// the window start stops 7 short of the end: with 150 segments, segment 148 streams at
		// 143. Fewer than 7 segments, or no change, returns.
		int s = Mathf.Min(currSeg, segCount() - 7);
		if(s < 0 || s == streamSeg) return;
		streamSeg = s;
		trkGen.updateTrackSegments(s, false);
	}
	
	void checkPracticeEnd() {
		if(!MainLoop_Script.practiceMode) return;
		// Down-Hill ends once the car drops below practiceSegs[2]; uphill stages 0 and 1 end on
		// reaching the next stage's first segment, and stage 2 ends at the Finish trigger.
		if(gameManager.downhill) {
			if(currSeg < practiceSegs[2]) finishRace("end of down-hill");
		} else if(MainLoop_Script.practiceStage < 2) {
			if(currSeg >= practiceSegs[MainLoop_Script.practiceStage + 1]) finishRace("end of practice stage");
		}
	}
	
	void finishRace(string why) {
		// only from racing, so repeated triggers finish the race once.
		if(MainLoop_Script.gameState != 2) return;
		Debug.Log("FINISH (" + why + ") seg=" + currSeg + " time=" + gameManager.raceTimer);
		gameManager.ChangeGameState(3);
	}
	
	void checkCrash(Vector3 vel, float dt) {
		// longest jump, measured flat from take off to landing
		bool grounded = false;
		WheelHit wh;
		// the car counts as grounded when any wheel touches.
		for(int i=0;i<4;i++) {
			bool g = wheels[i].GetGroundHit(out wh);
			grounded |= g;
		}
		if(!grounded && !inAir) {
			inAir = true;
			takeOffPos = transform.position;
		} else if(grounded && inAir) {
			inAir = false;
			Vector3 d = transform.position - takeOffPos;
			d.y = 0f;
			// squared lengths are compared, so a 12 m flat jump stores 144; landings tilted past
			// 60° or during a crash countdown don't count.
			if(d.sqrMagnitude > jumpDist && transform.up.y > 0.5f && crashTimer <= 0f) {
				jumpDist = d.sqrMagnitude;
				Debug.Log("JUMP " + Mathf.Sqrt(jumpDist) + "m");
			}
		}
		
		// the stuck and fall checks pause for the countdown.
		if(crashTimer > 0f) {
			crashTimer -= dt;
			if(crashTimer <= 0f) resetAfterCrash();
			return;
		}
		
		// stuck on its roof or side, or wedged (upright or tilted) with the gas on: not 2 m on in 6 sec
		if((transform.up.y < 0.3f || gameManager.input_gas_lag > 0.1f) && (transform.position - stuckPos).sqrMagnitude < 4f) stuckTime += dt;
		else {
			stuckTime = 0f;
			stuckPos = transform.position;
		}
		
		// falling more than 15 m below the current segment's lowest road height counts only with
		// the manager's resetFall on.
		bool fell = transform.position.y < minHi - 15f && gameManager.resetFall;
		if(fell || stuckTime > 6f) {
			crashedOut = true;
			crashTimer = 3f;
			stuckTime = 0f;
			Debug.Log("CRASHED OUT ! reset in 3 sec, fell=" + fell);
			if(fell && gameManager.camra != null) gameManager.camra.setFellCam(true);
		}
	}
	
	void resetAfterCrash() {
		Vector3 pos;
		Quaternion rot;
		// back on the current segment, 5 m in, facing the race direction.
		segPose(currSeg, gameManager.downhill, 5f, out pos, out rot);
		Debug.Log("reset after crash at seg " + currSeg);
		rigidbod.velocity = Vector3.zero;
		rigidbod.angularVelocity = Vector3.zero;
		transform.position = pos;
		transform.rotation = rot;
		// zeroed so the next step doesn't read the crash speed as a hard deceleration.
		lastFwdSpeed = 0f;
		inAir = false;
		if(gameManager.camra != null) {
			gameManager.camra.setFellCam(false);
			gameManager.camra.DoCamUpdate(false);
		}
	}
	
//.....resets..........................................................
	
	// a pose on the road centre line, 'into' metres along segment seg, facing up (or down) the track
	void segPose(int seg, bool backwards, float into, out Vector3 pos, out Quaternion rot) {
		// pos starts at the segment start, moved 'into' metres along the uphill direction;
		// backwards only turns the facing.
		trackSegment ts = getSeg(seg);
		Vector3 dir = segDir(seg);
		pos = (ts != null) ? ts.startPos : transform.position;
		pos += dir*into;
		if(backwards) dir = -dir;
		
		Vector3 up = Vector3.up;
		RaycastHit hit;
		int mask = ~((1 << 4) | (1 << 14));
		// a ray from 30 m above, 80 m long, puts the car on the ground and aligns it to the
		// normal; on a miss it keeps the computed height and world up.
		if(Physics.Raycast(pos + Vector3.up*30f, -Vector3.up, out hit, 80f, mask)) {
			pos.y = hit.point.y;
			up = hit.normal;
		}
		// 0.8 m along the ground normal, so the car starts just above the road.
		pos += up*0.8f;
		// dir projected onto the ground plane, so LookRotation gets a forward at right angles to
		// up.
		Vector3 fwd = dir - up*Vector3.Dot(dir, up);
		rot = Quaternion.LookRotation(fwd, up);
	}
	
	void getStartPose(out Vector3 pos, out Quaternion rot, out int startSeg) {
		startSeg = 0;
		bool backwards = false;
		float into = 5f;
		if(MainLoop_Script.practiceMode && gameManager.downhill) {
			// Down-Hill starts below the finish, half way down the last segment
			startSeg = Mathf.Max(segCount() - 1, 0);
			backwards = true;
			// into becomes half the distance from the previous segment's start to the last one's,
			// applied along segDir of the last segment.
			trackSegment a = getSeg(startSeg - 1), b = getSeg(startSeg);
			into = (a != null && b != null) ? (b.startPos - a.startPos).magnitude*0.5f : 5f;
		} else if(MainLoop_Script.practiceMode) {
			// practice stages start at their own segment, 5 m in; a normal race starts at segment
			// 0.
			startSeg = practiceSegs[Mathf.Clamp(MainLoop_Script.practiceStage, 0, 2)];
		}
		segPose(startSeg, backwards, into, out pos, out rot);
	}
	
	public void ResetCar(bool ghostRace) {
		Vector3 pos;
		Quaternion rot;
		int seg;
		getStartPose(out pos, out rot, out seg);
		Debug.Log("ResetCar(" + ghostRace + ") seg=" + seg + " pos=" + pos);
		placeCar(pos, rot, seg);
		// the ghost is rewound to frame 0 only for a ghost race with playback on.
		if(ghostRace && playbackEnabled) {
			ghostStep = 0;
			placeGhost(0f, 0f);
		}
	}
	
	public void ResetCarIgnoreY(bool ghostRace) {
		Vector3 pos;
		Quaternion rot;
		int seg;
		getStartPose(out pos, out rot, out seg);
		// keeps the car's current height in place of the ground height, and leaves the ghost as it
		// is.
		pos.y = transform.position.y;
		Debug.Log("ResetCarIgnoreY(" + ghostRace + ") seg=" + seg);
		placeCar(pos, rot, seg);
	}
	
	// put the car down, frozen until unFreezeRigidBody() at the start of the race
	void placeCar(Vector3 pos, Quaternion rot, int seg) {
		rigidbod.velocity = Vector3.zero;
		rigidbod.angularVelocity = Vector3.zero;
		// kinematic, so physics can't move the car until unFreezeRigidBody.
		rigidbod.isKinematic = true;
		transform.position = pos;
		transform.rotation = rot;
		
		CurrentGear = 0;
		EngineRPM = MinEngineRPM;
		timerBackFire = 0f;
		for(int i=0;i<4;i++) {
			if(wheels[i] == null) continue;
			wheels[i].motorTorque = 0f;
			wheels[i].steerAngle = 0f;
		}
		currSeg = seg;
		// streamSeg matches the start, so streamObjects asks for a new window only once its
		// computed start differs.
		streamSeg = seg;
		trackSegment ts = getSeg(seg);
		if(ts != null) minHi = ts.minRoadHeight;
		wrongTime = crashTimer = stuckTime = shiftSm = lastFwdSpeed = 0f;
		inAir = false;
		raceStep = 0;
		// -1 lets the first checkpoint of the race count.
		lastCheck = -1;
		if(gameManager != null) {
			gameManager.wrongWayTimer = 0f;
			if(gameManager.camra != null) gameManager.camra.setFellCam(false);
		}
		
		// checkpoints count again for the next race
		foreach(checkPointScript cp in FindObjectsOfType(typeof(checkPointScript))) {
			cp.used = 0;
			cp.player = false;
			cp.time = 0f;
		}
	}
	
	public void unFreezeRigidBody() {
		Debug.Log("unFreezeRigidBody()");
		rigidbod.isKinematic = false;
		rigidbod.velocity = Vector3.zero;
		rigidbod.angularVelocity = Vector3.zero;
		// both counters restart on the same step, so recording frame 0 and ghost frame 0 line up
		// with the launch.
		raceStep = 0;
		ghostStep = 0;
	}
	
//.....recorder: 8 values a frame: pos x,y,z, euler x,y,z, front steer angle, rear wheel rpm.....
	
	public void ResetRecorder() {
		// clears the buffer only; recordString keeps the last cached race until cacheRecordedRace.
		recBuf.Length = 0;
		recFrames = 0;
		raceStep = 0;
		ghostStep = 0;
	}
	
	public void SetRecorderPlay(bool record, bool play) {
		recordEnabled = record;
		// playback needs at least 2 parsed frames, so PreparePlayback has to run first.
		playbackEnabled = play && playFrameCount > 1;
		if(play && !playbackEnabled) Debug.Log("SetRecorderPlay() nothing to play back");
		if(!playbackEnabled) SetGhostCarVisibility(false);
		Debug.Log("SetRecorderPlay(record=" + record + ", play=" + playbackEnabled + ")");
	}
	
	public void SetRecorder(bool record) {
		recordEnabled = record;
	}
	
	public void cacheRecordedRace(int raceTime) {
		// raceTime is only logged.
		recordString = recBuf.ToString();
		Debug.Log("cacheRecordedRace() time=" + raceTime + " frames=" + recFrames + " length=" + recordString.Length);
	}
	
	void recordFrame() {
		Vector3 p = transform.position;
		Vector3 e = transform.eulerAngles;
		// rear axle average; the ghost spins all four wheels at this rate.
		float rpm = (wheels[2].rpm + wheels[3].rpm)*0.5f;
		// the recording is one comma list, 8 values a frame, for example
		// 1.50,2.00,3.25,0.0,90.0,0.0,12.5,640.
		if(recBuf.Length > 0) recBuf.Append(',');
		recBuf.Append(f(p.x, "F2")).Append(',').Append(f(p.y, "F2")).Append(',').Append(f(p.z, "F2")).Append(',');
		recBuf.Append(f(e.x, "F1")).Append(',').Append(f(e.y, "F1")).Append(',').Append(f(e.z, "F1")).Append(',');
		recBuf.Append(f(wheels[0].steerAngle, "F1")).Append(',').Append(f(rpm, "F0"));
		recFrames++;
	}
	
	string f(float v, string fmt) {
		// invariant culture keeps '.' as the decimal mark, which the ',' separator depends on.
		return v.ToString(fmt, CultureInfo.InvariantCulture);
	}
	
	public bool PlaybackAvailable(bool logIt) {
		// a string of 10 characters or fewer counts as empty.
		bool ok = playBackNum > 1 && playbackString != null && playbackString.Length > 10;
		if(logIt) Debug.Log("PlaybackAvailable() = " + ok + " frames=" + playBackNum);
		return ok;
	}
	
	// parse playbackString and put the ghost car at its first frame
	public void PreparePlayback() {
		playFrameCount = 0;
		if(string.IsNullOrEmpty(playbackString)) {
			Debug.Log("PreparePlayback() no race to play");
			return;
		}
		string[] vals = playbackString.Split(',');
		// n counts whole frames and leftover values are dropped: 20 values give 2 frames. A value
		// that fails to parse reads as 0.
		int n = vals.Length / 8;
		playFrames = new float[n*8];
		for(int i=0;i<n*8;i++)
			float.TryParse(vals[i], NumberStyles.Float, CultureInfo.InvariantCulture, out playFrames[i]);
		playFrameCount = n;
		playBackNum = n;
		Debug.Log("PreparePlayback() frames=" + n);
		if(ghostCar == null || n < 2) return;
		
		ghostCar.transform.position = framePos(0);
		// the ghost model uses the player's current kit.
		ghostCar.setupGhostModel(gameManager.mod_kit, ghostCar.transform.position, Quaternion.Euler(0f, 226.6f, 0f));
		if(ghostCar.currModel != null) {
			CarScript cs = ghostCar.currModel.GetComponentInChildren<CarScript>();
			if(cs != null) ghostCar.currModel.transform.localPosition = cs.inCarOffset;
			setLayer(ghostCar.currModel.transform, ghostCar.gameObject.layer);
		}
		ghostSpin = 0f;
		ghostStep = 0;
		// dt 0 sets the frame 0 pose without turning the wheels.
		placeGhost(0f, 0f);
		SetGhostCarVisibility(true);
	}
	
	Vector3 framePos(int i) {
		// frame i's values start at i × 8: position 0..2, Euler angles 3..5, steer 6, rpm 7.
		return new Vector3(playFrames[i*8], playFrames[i*8 + 1], playFrames[i*8 + 2]);
	}
	
	Quaternion frameRot(int i) {
		return Quaternion.Euler(playFrames[i*8 + 3], playFrames[i*8 + 4], playFrames[i*8 + 5]);
	}
	
	void placeGhost(float frame, float dt) {
		if(ghostCar == null || playFrameCount < 2) return;
		int i = (int)frame;
		float t = frame - i;
		// past the last frame the ghost holds the final pose, using the last pair with t 1.
		if(i >= playFrameCount - 1) {
			i = playFrameCount - 2;
			t = 1f;
		}
		Vector3 p0 = framePos(i), p1 = framePos(i + 1);
		Quaternion q = Quaternion.Slerp(frameRot(i), frameRot(i + 1), t);
		ghostCar.transform.position = Vector3.Lerp(p0, p1, t);
		ghostCar.transform.rotation = q;
		
		// i × 8 + 14 and + 15 are the next frame's steer and rpm.
		float steer = Mathf.Lerp(playFrames[i*8 + 6], playFrames[i*8 + 14], t);
		float rpm = Mathf.Lerp(playFrames[i*8 + 7], playFrames[i*8 + 15], t);
		// rpm × 360 / 60 = 6 degrees a second per rpm.
		ghostSpin += rpm*6f*dt;
		Quaternion spin = Quaternion.Euler(ghostSpin, 0f, 0f);
		Quaternion spinSteer = Quaternion.Euler(ghostSpin, steer, 0f);
		if(ghostFrontLeftWheel != null)  ghostFrontLeftWheel.transform.localRotation = spinSteer;
		if(ghostFrontRightWheel != null) ghostFrontRightWheel.transform.localRotation = spinSteer;
		if(ghostRearLeftWheel != null)   ghostRearLeftWheel.transform.localRotation = spin;
		if(ghostRearRightWheel != null)  ghostRearRightWheel.transform.localRotation = spin;
		
		// dirt and smoke when the ghost's wheels spin or it slides sideways
		Vector3 move = p1 - p0;
		// speed over one recorded interval, recordEvery fixed steps; 10 steps of 0.02 s are 0.2 s.
		float bodySpeed = move.magnitude / (recordEvery*Time.fixedDeltaTime);
		// rpm to m/s with a 0.34 m radius: 600 rpm is 10 rev/s × 2π × 0.34 ≈ 21.4 m/s.
		float wheelSpeed = rpm/60f*2f*Mathf.PI*0.34f;
		// slip when wheel and body speed differ by more than 4 m/s, or above 5 m/s when more than
		// 0.3 of the motion is sideways.
		bool slip = Mathf.Abs(wheelSpeed - bodySpeed) > 4f
			|| (bodySpeed > 5f && Mathf.Abs(Vector3.Dot(move.normalized, q*Vector3.right)) > 0.3f);
		setFX(ghostRearLeftDirtFX, slip);
		setFX(ghostRearRightDirtFX, slip);
		setFX(ghostRearLeftSmokeFX, slip);
		setFX(ghostRearRightSmokeFX, slip);
	}
	
	public void SetGhostCarVisibility(bool visible) {
		if(ghostCar == null) return;
		if(ghostCar.currModel != null) ghostCar.setRenderers(ghostCar.currModel, visible);
		// the collider follows the model, so a hidden ghost can't be hit.
		if(ghostCar.collider != null) ghostCar.collider.enabled = visible;
		if(!visible) {
			setFX(ghostRearLeftDirtFX, false);
			setFX(ghostRearRightDirtFX, false);
			setFX(ghostRearLeftSmokeFX, false);
			setFX(ghostRearRightSmokeFX, false);
		}
	}
	
//.....contacts, forwarded by CarScript on the car model..................
	
	bool isWater(Collider c) {
		// layer 4, or a name containing "Water" or "water".
		return c != null && (c.gameObject.layer == 4 || c.name.Contains("Water") || c.name.Contains("water"));
	}
	
	// CarScript forwards from every body that has it (the ghost too): only triggers around us count
	bool nearMe(Collider c) {
		Bounds b = c.bounds;
		b.Expand(8f);
		// Expand grows the size by 8, so the car must be within 4 m of the collider's box on each
		// axis.
		return b.Contains(transform.position);
	}
	
	void hitWater() {
		// state 4 follows only from racing.
		if(MainLoop_Script.gameState != 2) return;
		Debug.Log("HIT WATER ! game over");
		gameManager.ChangeGameState(4);
	}
	
	public void OnCollisionEnter(Collision collision) {
		if(MainLoop_Script.gameState != 2) return;
		if(isWater(collision.collider)) {
			hitWater();
			return;
		}
		// how hard we hit, along the contact normal
		float impact = collision.relativeVelocity.magnitude;
		if(collision.contacts.Length > 0)
			impact = Mathf.Abs(Vector3.Dot(collision.relativeVelocity, collision.contacts[0].normal));
		if(impact > spoilerBreakSpeed && !spoiler_broken && plySpoil != null) {
			CarWing_Script wing = plySpoil.GetComponent<CarWing_Script>();
			if(wing != null) {
				Debug.Log("hard hit " + impact + " m/s, spoiler off");
				spoiler_broken = true;
				wing.BreakSpoiler();
			}
		}
	}
	
	public void OnCollisionStay(Collision collision) {
		// water in contact keeps ending the race; hitWater ignores it outside racing.
		if(isWater(collision.collider)) hitWater();
	}
	
	public void OnTriggerEnter(Collider obj) {
		// water is checked before the state test, but hitWater still requires racing.
		if(obj == null || !nearMe(obj)) return;
		if(isWater(obj)) {
			hitWater();
			return;
		}
		if(MainLoop_Script.gameState != 2) return;
		
		if(obj.gameObject.tag == "CheckPoint") {
			checkPointScript cps = obj.GetComponent<checkPointScript>();
			// the same checkpoint twice in a row is ignored.
			if(cps != null && cps.checkPointID != lastCheck) {
				lastCheck = cps.checkPointID;
				Debug.Log("checkpoint - player " + cps.checkPointID);
				gameManager.checkPoint(true, cps.checkPointID, obj.gameObject);
			}
		} else if(obj.gameObject.tag == "Finish") {
			// the finish line ends a race and practice stage 3, Down-Hill starts below it
			if(!gameManager.downhill && (!MainLoop_Script.practiceMode || MainLoop_Script.practiceStage >= 2))
				finishRace("finish line");
		}
	}
	
	public void OnTriggerStay(Collider obj) {
		// hitWater ignores this outside racing.
		if(obj != null && isWater(obj) && nearMe(obj)) hitWater();
	}
}
