// The game's scenes built in code (splash, aGenTrack, viewer) with blank placeholder art and sounds.
using System;
using System.Reflection;
using UnityEngine;

public static class Scenes {
	/// <summary>
	/// N sizes every per-segment array given to the generator and bounds the checkpoint, barrel and
	/// end-of-track placements below.
	/// </summary>
	const int N = 150;	// track segments

	public static void Add() {
		string[] layers = LayerMask.layerNames;
		// These slot names match the layer numbers used below: 3 viewer car, 8 trees, 9 rocks, 10
		// props, 11 sky things, 13 runoff, 14 car, 15 walls.
		layers[3] = "Vehicle"; layers[8] = "Trees"; layers[9] = "Rocks"; layers[10] = "Props"; layers[11] = "Sky";
		layers[13] = "Terrain"; layers[14] = "Car"; layers[15] = "Walls";
		// Each builder is wrapped so the INSPECTOR overrides are applied right after the scene is
		// built.
		Engine.AddScene("splash", Inspector.With(Splash));
		Engine.AddScene("aGenTrack", Inspector.With(Track));
		Engine.AddScene("viewer", Inspector.With(Viewer));
	}

	// ---- placeholders
	static Texture2D Tex(string name, int w, int h) { Texture2D t = new Texture2D(w, h); t.name = name; return t; }
	/// <summary>
	/// Placeholder material with only a name; the names are what distinguish the objects that use
	/// them.
	/// </summary>
	static Material Mat(string name) { Material m = new Material(); m.name = name; return m; }
	/// <summary>
	/// A one-second, mono, 22050 Hz clip named after its use.
	/// </summary>
	static AudioClip Clip(string name) { AudioClip c = AudioClip.Create(name, 22050, 1, 22050, false, false); c.name = name; return c; }

	// every inspector field still empty gets a blank texture (128x128), sound, style or material named after it
	static void Fill(Component c) {
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			// Fields already set by the builder, or hidden from the inspector, are left as they
			// are. Fields of any type other than the four below also stay null.
			if (f.GetValue(c) != null || f.IsDefined(typeof(HideInInspector), false)) continue;
			if (f.FieldType == typeof(Texture2D)) f.SetValue(c, Tex(f.Name, 128, 128));
			else if (f.FieldType == typeof(AudioClip)) f.SetValue(c, Clip(f.Name));
			else if (f.FieldType == typeof(GUIStyle)) f.SetValue(c, new GUIStyle());
			else if (f.FieldType == typeof(Material)) f.SetValue(c, Mat(f.Name));
		}
	}

	/// <summary>
	/// Names run prefix0, prefix1 and so on, e.g. storeIcon0 to storeIcon13 for 14 items.
	/// </summary>
	static Texture2D[] Texs(string prefix, int n, int w, int h) {
		Texture2D[] a = new Texture2D[n];
		for (int i = 0; i < n; i++) a[i] = Tex(prefix + i, w, h);
		return a;
	}

	/// <summary>
	/// The parent is set before the position, so pos is a world position even under a moved parent.
	/// </summary>
	static GameObject Obj(string name, Vector3 pos, Transform parent) {
		GameObject g = new GameObject(name);
		if (parent != null) g.transform.parent = parent;
		g.transform.position = pos;
		return g;
	}

	// a visible object; size > 0 gives it a box collider
	static GameObject Shape(string name, Vector3 pos, Transform parent, string mat, Vector3 size, int layer, bool trigger) {
		// Only this object gets the layer; children added later keep their own, which is why the
		// car uses SetLayer.
		GameObject g = Obj(name, pos, parent);
		g.layer = layer;
		g.AddComponent<MeshFilter>();
		g.AddComponent<MeshRenderer>().material = Mat(mat);
		// A zero size means a visual-only object with no collider.
		if (size != Vector3.zero) {
			BoxCollider b = g.AddComponent<BoxCollider>();
			b.size = size;
			b.isTrigger = trigger;
		}
		return g;
	}

	static Light Sun() {
		GameObject s = Obj("SunLight", Vector3.up * 100, null);
		s.transform.rotation = Quaternion.Euler(50, -30, 0);
		Light l = s.AddComponent<Light>();
		l.type = LightType.Directional;
		l.intensity = 0.8f;
		return l;
	}

	static Camera MainCamera(Vector3 pos) {
		GameObject c = Obj("Main Camera", pos, null);
		// The MainCamera tag is what lets Camera.main, read by Program.State, find this camera.
		c.tag = "MainCamera";
		c.AddComponent<AudioListener>();
		return c.AddComponent<Camera>();
	}

	// ---- splash: the persistent cloud objects, then dontDestroy loads aGenTrack
	static void Splash() {
		MainCamera(Vector3.zero);
		GameObject cloud = new GameObject("CLOUD-SCRIPTS");
		// This object holds the cross-scene scripts, and its dontDestroy component is told to go
		// on to aGenTrack.
		cloud.AddComponent<dontDestroy>().loadScene = "aGenTrack";
		PLUGINS p = cloud.AddComponent<PLUGINS>();
		p.AdMobEnabledDroid = true;
		p.playGameEnabled = true;
		cloud.AddComponent<GPGSEventListener>();
		Obj("SQLmanager", Vector3.zero, cloud.transform).AddComponent<HSController>();
	}

	// ---- aGenTrack: the generated track, the car, the camera and the game manager
	static void Track() {
		Light sun = Sun();
		// The generator runs inside TrackGen, so its start and end arrays exist before
		// TrackObjects and the car placement read them.
		trackGenerator tg = TrackGen();
		TrackObjects(tg);
		GameObject terrain = Shape("TERRAIN_DevilsPeak", new Vector3(0, -60, 0), null, "terrain", new Vector3(6000, 2, 6000), 0, false);
		terrain.AddComponent<TerrainScript>();

		// The car starts 12 units along the first segment's heading and 1 unit up, facing the same
		// way.
		Vector3 start = tg.startPos[0] + tg.startFace[0] * 12 + Vector3.up;
		PlayerCar_Script car = Car(start, Quaternion.LookRotation(tg.startFace[0]));

		Camera cam = MainCamera(start + new Vector3(0, 3, -8));
		cam.farClipPlane = 1500;
		SmoothFollowCam follow = cam.gameObject.AddComponent<SmoothFollowCam>();
		follow.target = car.transform;
		// The four follow arrays have three entries each, and the same index across them belongs
		// together.
		follow.distance = new float[] { 0.2f, 6f, 9f };
		follow.height = new float[] { 1.1f, 2.2f, 3.5f };
		follow.heightDamping = new float[] { 3f, 3f, 2f };
		follow.rotationDamping = new float[] { 4f, 3f, 2.5f };
		follow.distanceSpin = 6f;
		follow.heightSpinGameOver = 1f;

		GameObject gm = new GameObject("GAME_MANAGER");
		gm.AddComponent<myTouch>();
		gm.AddComponent<myJoypad>();
		MainLoop_Script m = gm.AddComponent<MainLoop_Script>();
		// The manager is attached after the track is already generated, so nothing during
		// generation can reach it.
		tg.manager = m;
		GameObject.Find("GhostCar").GetComponent<GhostCar>().gameManager = m;
		m.playerCar = car;
		m.camra = follow;
		m.gameCam = cam.transform;
		m.sunLightCar = sun;
		m.sunLightCarObj = sun.gameObject;
		m.droid_LB_ID = "lb_race";
		m.droid_downHill_LB_ID = "lb_downhill";
		m.droid_practice_LB_ID = new string[] { "lb_prac1", "lb_prac2", "lb_prac3" };
		m.menuTitleScreen = Tex("menuTitleScreen", 1024, 768);
		m.menuTitleLogo = Tex("menuTitleLogo", 512, 256);
		m.menuFinishLogo = Tex("menuFinishLogo", 512, 128);
		m.menuGameOver = Tex("menuGameOver", 512, 128);
		m.menuVs = Tex("menuVs", 128, 64);
		// The countdown textures are in the order GO, 1, 2, 3.
		m.menuCount321GO = new Texture2D[] { Tex("count_GO", 256, 256), Tex("count_1", 256, 256), Tex("count_2", 256, 256), Tex("count_3", 256, 256) };
		m.icon_camera_off = Tex("icon_camera_off", 220, 128);
		m.icon_camera_on = Tex("icon_camera_on", 220, 128);
		m.icon_turn_around = Tex("icon_turn_around", 96, 96);
		m.icon_wireless = Tex("icon_wireless", 64, 64);
		m.icon_wheel = Tex("icon_wheel", 256, 256);
		m.icon_locked = Tex("icon_locked", 64, 64);
		m.icon_purchase = Tex("icon_purchase", 64, 64);
		m.icon_checker_left = Tex("icon_checker_left", 32, 32);
		m.icon_checker_tile = Tex("icon_checker_tile", 32, 32);
		m.icon_checker_right = Tex("icon_checker_right", 32, 32);
		m.iconStoreHeader = Tex("iconStoreHeader", 1024, 100);
		m.iconStoreTitle = Tex("iconStoreTitle", 512, 100);
		m.iconStoreBack = Tex("iconStoreBack", 560, 128);
		m.iconStoreExit = Tex("iconStoreExit", 80, 80);
		m.iconStoreExitDown = Tex("iconStoreExitDown", 80, 80);

		// achievements 4301-4310: names are also their PlayerPrefs keys
		m.achievNames = new string[] { "First Finish", "No Brakes", "Ghost Buster", "Big Air", "Roll Over",
			"Under 7 Minutes", "Under 6:45", "Down-Hill Survivor", "Clean Descent", "Down-Hill Under 6" };
		m.achievDescrip = new string[] { "Finish a race", "Finish a race without braking", "Beat your ghost", "Jump more than 45 m",
			"Roll the car over and finish", "Finish in under 7 minutes", "Finish in under 6:45", "Finish Down-Hill Mayhem",
			"Finish Down-Hill Mayhem without crashing", "Finish Down-Hill Mayhem in under 6 minutes" };
		m.achievIDs = new string[10];
		m.achievIDdroid = new string[10];
		// Index i gets "4301"+i as its id and "ach_" plus the same number for Android, e.g. index
		// 0 gets "4301" and "ach_4301".
		for (int i = 0; i < 10; i++) { m.achievIDs[i] = (4301 + i).ToString(); m.achievIDdroid[i] = "ach_" + (4301 + i); }
		m.achievCompleted = new int[10];
		m.achievIcons = Texs("achievIcon", 10, 128, 128);

		// store: paint and steering owned, 6802-6807 upgrades, car kits 6809-6813 (mod_kit 1-5), 6818 all cars
		string[] ids = { "color", "steering", "6802", "6803", "6804", "6805", "6807", "6806", "6809", "6810", "6811", "6812", "6813", "6818" };
		string[] names = { "Paint", "Steering Rack", "Spoiler", "Tires", "Suspension", "Gear Ratio", "Differential", "Brakes" };
		int n = ids.Length;
		m.storeKitIDs = ids;
		// Both id fields share one array instance.
		m.storeKitIDsDroid = ids;
		m.storeItemNames = new string[n];
		m.storeKitDescrip = new string[n];
		m.storeKitYpercent = new int[n];
		for (int i = 0; i < n; i++) {
			// The first eight items take their names from the list. 6818 becomes "All Cars Pack".
			// Other ids give "Car Kit" plus id minus 6808, so 6809 to 6813 become kits 1 to 5.
			m.storeItemNames[i] = i < names.Length ? names[i] : ids[i] == "6818" ? "All Cars Pack" : "Car Kit " + (int.Parse(ids[i]) - 6808);
			m.storeKitDescrip[i] = "Upgrade: " + m.storeItemNames[i];
			m.storeKitYpercent[i] = 80;
		}
		m.storeIcons = Texs("storeIcon", n, 128, 128);
		m.storeKitImages = Texs("storeKitImage", n, 256, 256);
		m.carFileNames = CarFiles;

		m.SkyBoxMaterials = new Material[] { Mat("sky_day"), Mat("sky_snow") };
		// The two arrays pair by index: segment 100 goes with material 1, sky_snow, the same
		// segment where TrackGen switches to snowy objects.
		m.SkyBoxTrackSegSwap = new int[] { 100 };
		m.SkyBoxSwapMatID = new int[] { 1 };
		GameObject sm = new GameObject("SpriteManager");
		sm.AddComponent<LinkedSpriteManager>();
		m.spriteManagerObj = sm;
		GameObject spr = new GameObject("sprite");
		spr.AddComponent<mySprite>();
		m.spritePrefab = Engine.Asset(spr);
		m.VFX_dirtCrash1 = Engine.Asset(new GameObject("VFX_dirtCrash1"));
		m.VFX_dirtCrash2 = Engine.Asset(new GameObject("VFX_dirtCrash2"));
		m.VFX_sparks = Engine.Asset(new GameObject("VFX_sparks"));
		m.VFX_dustCrash = Engine.Asset(new GameObject("VFX_dustCrash"));
		// Fill runs after the explicit assignments, so it only fills what this method left null.
		Fill(m);

		Scenery(tg, car, m);
	}

	// ---- the track: generated here as the editor did (OnGenerateTrack), then found by name at Awake
	static trackGenerator TrackGen() {
		GameObject g = new GameObject("a-TrackGenerator");
		trackGenerator tg = g.AddComponent<trackGenerator>();
		tg.numTrackSegments = N;
		// The generator finds its road layer by the name given to slot 13 in Add.
		tg.GEN_VERTEX_SHADOW = false;
		tg.layerName = "Terrain";
		tg.materialDefault = Mat("dirt road");
		trackGenerator.sections[] cycle = { trackGenerator.sections.valley, trackGenerator.sections.valley_slight,
			trackGenerator.sections.valley_humpFloor, trackGenerator.sections.valley_slight_dipFloor,
			trackGenerator.sections.dropRight_verge, trackGenerator.sections.valley, trackGenerator.sections.valley_bumpy_edges,
			trackGenerator.sections.dropLeft_verge, trackGenerator.sections.valley_slight_humpFloor, trackGenerator.sections.valley_dipFloor };
		Material gravel = Mat("gravel road"), tarmac = Mat("tarmac road"), ice = Mat("icey snow road");
		tg.crossSect = new trackGenerator.sections[N];
		tg.segmentMaterial = new Material[N];
		tg.turnVecMul = new float[N];
		tg.jumpHeight = new float[N];
		tg.altitudeGain = new float[N];
		tg.widScale = new float[N];
		tg.randomObjLeft = new trackGenerator.genObjGroups[N];
		tg.randomObjRight = new trackGenerator.genObjGroups[N];
		tg.numRandLeft = new int[N];
		tg.numRandRight = new int[N];
		tg.rails = new trackGenerator.enumRails[N];
		tg.guardRailOffset = new int[N];
		for (int i = 0; i < N; i++) tg.guardRailOffset[i] = 3;
		for (int i = 0; i < N; i++) {
			// The last six segments (144–149) are all dropRight. The rest repeat the ten-entry
			// cycle, e.g. segment 14 takes cycle[4], dropRight_verge.
			tg.crossSect[i] = i >= N - 6 ? trackGenerator.sections.dropRight : cycle[i % cycle.Length];
			// Ice wins from 120 on, then tarmac for 40–55, then gravel where the index ends in
			// 0–2. So 42 is tarmac, 122 is ice and 62 is gravel; everything else uses the default
			// dirt.
			tg.segmentMaterial[i] = i >= 120 ? ice : i >= 40 && i < 56 ? tarmac : i % 10 < 3 ? gravel : tg.materialDefault;
			// The first five segments are straight; after that the bend follows a cosine with
			// period about 21 segments, starting at 0.006 at segment 5.
			tg.turnVecMul[i] = i < 5 ? 0f : 0.006f * Mathf.Cos((i - 5) * 0.3f);
			// Jumps are at segments 6, 18, 30 and every 12th after.
			tg.jumpHeight[i] = i % 12 == 6 ? 1.2f : 0f;
			// Climbing starts at segment 3, at 8 per segment.
			tg.altitudeGain[i] = i < 3 ? 0f : 8f;
			tg.widScale[i] = 1f;
			bool snow = i >= 100;
			tg.randomObjLeft[i] = snow ? trackGenerator.genObjGroups.trees_snowy : trackGenerator.genObjGroups.trees_green;
			// Every fourth segment has nothing on the right; otherwise rocks, snowy from segment
			// 100 on.
			tg.randomObjRight[i] = i % 4 == 0 ? trackGenerator.genObjGroups.no_objects : snow ? trackGenerator.genObjGroups.rock_snowy : trackGenerator.genObjGroups.rock_bare;
			tg.numRandLeft[i] = 3;
			tg.numRandRight[i] = 2;
			// Rails appear only on the two verge sections of the cycle, on their drop side. The
			// final dropRight segments get none.
			tg.rails[i] = tg.crossSect[i] == trackGenerator.sections.dropRight_verge ? trackGenerator.enumRails.rails_right
				: tg.crossSect[i] == trackGenerator.sections.dropLeft_verge ? trackGenerator.enumRails.rails_left : trackGenerator.enumRails.none;
		}
		tg.genObj_tree_green = new GameObject[] { Prop("tree_green", 8, new Vector3(1, 8, 1)), Prop("tree_green_tall", 8, new Vector3(1, 12, 1)) };
		tg.genObj_tree_snowy = new GameObject[] { Prop("tree_snowy", 8, new Vector3(1, 8, 1)) };
		tg.genObj_rock_bare = new GameObject[] { Prop("rock_bare", 9, new Vector3(3, 2, 3)), Prop("rock_bare_big", 9, new Vector3(5, 3, 5)) };
		tg.genObj_rock_snow = new GameObject[] { Prop("rock_snow", 9, new Vector3(3, 2, 3)) };
		tg.prefabGuardRail = Prop("guard_rail", 15, new Vector3(0.2f, 0.8f, 1f));
		// The rail's yOffset is set on the registered prefab, so every placed rail carries it.
		tg.prefabGuardRail.GetComponent<trackGenObject>().yOffset = 0.4f;
		// A fixed seed makes the generated track the same on every load of the scene.
		UnityEngine.Random.seed = 0xdead;
		// The generation runs from this message, so the settings above must all be in place before
		// it is sent.
		g.SendMessage("OnGenerateTrack");
		return tg;
	}

	// a prefab the track generator places beside the road
	static GameObject Prop(string name, int layer, Vector3 size) {
		// The material is named after the prop, and the prop's collider is solid.
		GameObject g = Shape(name, Vector3.zero, null, name, size, layer, false);
		g.AddComponent<trackGenObject>();
		// The built object is handed to Engine.Asset, and its result is what the generator
		// receives.
		return Engine.Asset(g);
	}

	// checkpoints every 10 segments, the finish at the end of the last segment with a run-off, a wall behind the start,
	// water below the drop beside the last segments,
	// and a few objects that snap to the track
	static void TrackObjects(trackGenerator tg) {
		Transform root = new GameObject("a-gen-track-objects").transform;
		int id = 0;
		// Checkpoints sit at segments 10, 20 … 140, giving 14 of them with ids 0 to 13 in track
		// order.
		for (int s = 10; s < N; s += 10) {
			GameObject c = Shape("CheckPoint " + id, tg.startPos[s] + Vector3.up * 4, root, "checkpoint", new Vector3(80, 16, 2), 2, true);
			c.transform.rotation = Quaternion.LookRotation(tg.startFace[s]);
			c.tag = "CheckPoint";
			c.AddComponent<checkPointScript>().checkPointID = id++;
		}
		// The finish trigger stands 5 units back from the end of the last segment, facing along
		// it.
		GameObject fin = Shape("Finish", tg.endPos[N - 1] - tg.endFace[N - 1] * 5 + Vector3.up * 4, root, "finish", new Vector3(80, 16, 2), 2, true);
		fin.transform.rotation = Quaternion.LookRotation(tg.endFace[N - 1]);
		fin.tag = "Finish";
		Shape("start wall", tg.startPos[0] - tg.startFace[0] * 4 + Vector3.up * 3, root, "wall", new Vector3(120, 12, 2), 15, false).transform.rotation = Quaternion.LookRotation(tg.startFace[0]);
		// The runoff's centre is 100 ahead of the track end and it is 200 long, so it runs from
		// the end to 200 beyond. The end wall's local z of 100 puts it at the far edge.
		GameObject runoff = Shape("runoff", tg.endPos[N - 1] + tg.endFace[N - 1] * 100 + Vector3.down, root, "gravel runoff", new Vector3(120, 2, 200), 13, false);
		runoff.transform.rotation = fin.transform.rotation;
		GameObject wall = Shape("end wall", runoff.transform.position, runoff.transform, "wall", new Vector3(120, 10, 2), 15, false);
		wall.transform.localPosition = new Vector3(0, 3, 100);
		wall.transform.localRotation = Quaternion.identity;
		Vector3 mid = tg.startPos[N - 3];
		// Rotating the heading this way gives its right-hand side on the ground: a heading of
		// (0,0,1) gives (1,0,0).
		Vector3 right = new Vector3(tg.startFace[N - 3].z, 0, -tg.startFace[N - 3].x);
		// The water lies 70 units right and 25 down from segment 147, below the dropRight edge of
		// the closing segments.
		GameObject water = Shape("Water", mid + right * 70 + Vector3.down * 25, root, "water", new Vector3(80, 4, 300), 4, true);
		water.transform.rotation = Quaternion.LookRotation(tg.startFace[N - 3]);
		water.tag = "Water";
		// Barrels stand at segments 5, 30, 55, 80, 105 and 130, 22 units to the right.
		for (int s = 5; s < N; s += 25) {
			Vector3 r = new Vector3(tg.startFace[s].z, 0, -tg.startFace[s].x);
			GameObject b = Shape("barrel", tg.startPos[s] + r * 22 + Vector3.up * 3, root, "barrel", new Vector3(1, 1.2f, 1), 10, false);
			b.AddComponent<trackGenObject>().yOffset = 0.6f;
		}
	}

	// the helicopter, blob shadow, birds, clouds, floor, fading mountain, billboards and low-LOD detail
	static void Scenery(trackGenerator tg, PlayerCar_Script car, MainLoop_Script m) {
		Vector3 s0 = tg.startPos[0];
		// The chopper's name is how Program.State finds it.
		GameObject heli = Obj("chopper", s0 + new Vector3(15, 25, -20), null);
		chopper ch = heli.AddComponent<chopper>();
		ch.playerCar = car.gameObject;
		ch.playerCarSc = car;
		ch.gameManager = m;
		ch.spinBladeRate = 900;
		ch.spinAlphaRate = 1400;
		ch.modelMain = Shape("chopper_body", heli.transform.position, heli.transform, "chopper", Vector3.zero, 0, false);
		ch.modelBlades = Shape("chopper_blades", heli.transform.position + Vector3.up * 1.5f, heli.transform, "blades", Vector3.zero, 0, false);
		ch.modelTail = Shape("chopper_tail", heli.transform.position - Vector3.forward * 5, heli.transform, "blades", Vector3.zero, 0, false);
		ch.alphaBlades = Shape("chopper_alpha_blades", heli.transform.position + Vector3.up * 1.6f, heli.transform, "alpha blades", Vector3.zero, 0, false);

		GameObject shadow = Shape("car_shadow", car.transform.position - Vector3.up * 0.5f, null, "blob shadow", Vector3.zero, 0, false);
		// Black at 70% alpha.
		shadow.renderer.material.SetColor("_Color", new Color(0, 0, 0, 0.7f));
		hackShadowScript hs = shadow.AddComponent<hackShadowScript>();
		hs.playerCar = car.gameObject;
		hs.gameManager = m;

		Vector3 b = tg.startPos[15];
		Vector3 bright = new Vector3(tg.startFace[15].z, 0, -tg.startFace[15].x);
		// The bird trigger spans the road at segment 15. Birds spawn 20 units to its right and
		// head for a point 80 right and 40 up.
		GameObject birds = Shape("BirdGenerator", b + Vector3.up * 3, null, "bird trigger", new Vector3(60, 12, 6), 2, true);
		birds.transform.rotation = Quaternion.LookRotation(tg.startFace[15]);
		BirdGenerator bg = birds.AddComponent<BirdGenerator>();
		bg.SpawnPos = Obj("SpawnPos", b + bright * 20 + Vector3.up * 2, birds.transform).transform;
		bg.TargetPos = Obj("TargetPos", b + bright * 80 + Vector3.up * 40, birds.transform).transform;
		bg.birdPrefab = Engine.Asset(Shape("bird", Vector3.zero, null, "bird", Vector3.zero, 11, false));
		bg.animClip = new AnimationClip();
		bg.animClip.name = "fly";
		bg.numSpawn = 5;

		GameObject clouds = Obj("Clouds", s0 + new Vector3(0, 300, 400), null);
		clouds.layer = 11;
		ParticleEmitter pe = clouds.AddComponent<ParticleEmitter>();
		clouds.AddComponent<ParticleRenderer>();
		Particle[] ps = new Particle[24];
		// The 24 clouds spread along x from -480 to 440 in steps of 40, in five depth rows 60
		// apart: cloud 23 sits at x 440, z 180.
		for (int i = 0; i < ps.Length; i++) { ps[i].position = clouds.transform.position + new Vector3(i * 40 - 480, 0, i % 5 * 60); ps[i].size = 200; }
		pe.particles = ps;
		clouds.AddComponent<cloudSpread>();

		FollowFloor ff = Shape("floor_haze", car.transform.position, null, "haze", Vector3.zero, 11, false).AddComponent<FollowFloor>();
		ff.parentTran = car.transform;
		// The haze floor stays 40 units below the car.
		ff.offset = new Vector3(0, -40, 0);
		ff.scrollUV = true;
		ff.scrollScalar = 0.01f;

		GameObject mount = Shape("mountain_far", tg.startPos[N - 1] + new Vector3(0, 200, 800), null, "mountain", Vector3.zero, 11, false);
		FadeAlphaWithDistance fade = mount.AddComponent<FadeAlphaWithDistance>();
		fade.lowSpecDestroy = false;
		// Together with maxDist, this sets the fading range at 1000 to 1500 units.
		fade.startFadeDist = 1000;
		fade.maxDist = 1500;

		Shape("sun_flare", s0 + new Vector3(-300, 400, 600), null, "flare", Vector3.zero, 11, false).AddComponent<faceCam>();
		faceVector fv = Shape("flag", tg.startPos[1] + new Vector3(14, 5, 0), null, "flag", Vector3.zero, 10, false).AddComponent<faceVector>();
		fv.face = new Vector3(1, 0, 1).normalized;
		Shape("spectators", tg.endPos[N - 1] + new Vector3(-20, 2, 0), null, "spectators", Vector3.zero, 10, false).AddComponent<lowLodOff>();
		// Tagged as an object kept only on fast hardware.
		Shape("finish_banner", tg.endPos[N - 1] + Vector3.up * 8, null, "banner", Vector3.zero, 10, false).tag = "fast_HW_only";
	}

	// ---- the cars: 6 player models and their ghost versions as prefabs for Resources.Load
	static string[] CarFiles = { "Cars/car0", "Cars/car1", "Cars/car2", "Cars/car3", "Cars/car4", "Cars/truck5",
		"Cars/ghost0", "Cars/ghost1", "Cars/ghost2", "Cars/ghost3", "Cars/ghost4", "Cars/ghost5" };

	static PlayerCar_Script Car(Vector3 pos, Quaternion rot) {
		// Every model is registered under its path before the car is built. i % 6 == 5 marks
		// truck5 and ghost5 as trucks.
		for (int i = 0; i < CarFiles.Length; i++) Resources.Register(CarFiles[i], CarModel(CarFiles[i], i % 6 == 5));
		GameObject g = Obj("PlayerCarEmpty", pos, null);
		g.transform.rotation = rot;
		Rigidbody rb = g.AddComponent<Rigidbody>();
		rb.mass = 1000;
		rb.angularDrag = 0.05f;
		Transform wc = Obj("WheelColliders", pos, g.transform).transform;
		string[] names = { "FrontLeftWheelCollider", "FrontRightWheelCollider", "BackLeftWheelCollider", "BackRightWheelCollider" };
		for (int i = 0; i < 4; i++) {
			GameObject w = Obj(names[i], pos, wc);
			// Even indexes are left wheels at x -0.78, and the first two are front wheels at z
			// 1.25.
			w.transform.localPosition = new Vector3(i % 2 == 0 ? -0.78f : 0.78f, -0.1f, i < 2 ? 1.25f : -1.25f);
			WheelCollider c = w.AddComponent<WheelCollider>();
			c.radius = 0.34f;
			c.suspensionDistance = 0.425f;
			WheelFrictionCurve f = c.forwardFriction; f.stiffness = 1; c.forwardFriction = f;
			f = c.sidewaysFriction; f.stiffness = 1; c.sidewaysFriction = f;
			// The friction and spring values are structs, so each is copied, changed and written
			// back.
			JointSpring sp = c.suspensionSpring; sp.spring = 6500; sp.damper = 150; sp.targetPosition = 0.5f; c.suspensionSpring = sp;
		}
		GameObject mount = Obj("SpoilerMount", pos, g.transform);
		mount.transform.localPosition = new Vector3(0, 0.55f, -1.9f);
		PlayerCar_Script car = g.AddComponent<PlayerCar_Script>();
		// This runs after the wheel colliders and spoiler mount are added, so the whole car
		// hierarchy is on layer 14.
		SetLayer(g, 14);

		// The spoiler has no parent. It is a kinematic trigger that CarWing_Script keeps on the
		// mount.
		GameObject spoiler = Shape("PlayerCarSpoiler", mount.transform.position, null, "Car Paint", new Vector3(1.4f, 0.1f, 0.4f), 14, true);
		Rigidbody srb = spoiler.AddComponent<Rigidbody>();
		srb.isKinematic = true;
		srb.useGravity = false;
		spoiler.AddComponent<CarWing_Script>().stickToObj = mount.transform;

		// The ghost is a trigger sphere of radius 1.5 on the car layer, found by its name later.
		GameObject ghost = Obj("GhostCar", pos, null);
		ghost.layer = 14;
		ghost.AddComponent<Rigidbody>();
		SphereCollider sc = ghost.AddComponent<SphereCollider>();
		sc.isTrigger = true;
		sc.radius = 1.5f;
		ghost.AddComponent<GhostCar>();
		return car;
	}

	static void SetLayer(GameObject g, int layer) {
		g.layer = layer;
		// Depth-first, so every descendant gets the layer, however deep.
		foreach (Transform t in g.transform) SetLayer(t.gameObject, layer);
	}

	// a car model prefab: body with paint and tyre materials, four wheels, hubs, in-car pieces
	static GameObject CarModel(string name, bool truck) {
		// The prefab sits at the origin, so the world positions given to its children below equal
		// their local positions.
		GameObject g = Shape(name, Vector3.zero, null, "Car Paint", new Vector3(1.7f, 1f, 4f), 14, false);
		((BoxCollider)g.collider).center = new Vector3(0, 0.2f, 0);
		// The body gets three material slots: paint and tyre named after the model, plus shared
		// glass.
		g.renderer.materials = new Material[] { Mat("Car Paint " + name), Mat("tire " + name), Mat("glass") };
		g.AddComponent<Rigidbody>();
		CarScript cs = g.AddComponent<CarScript>();
		cs.carIsTruck = truck;
		cs.BodyCollider = g.collider;
		cs.ghost_materials = new Material[] { Mat("ghost body") };
		cs.backFireFX = Shape("BackFire", new Vector3(0.4f, 0, -2.1f), g.transform, "backfire", Vector3.zero, 14, false);
		cs.backFireFX2 = Shape("BackFire2", new Vector3(-0.4f, 0, -2.1f), g.transform, "backfire", Vector3.zero, 14, false);
		// Fill runs after the explicit fields, so it only supplies placeholders for the ones still
		// empty.
		Fill(cs);
		HitSoundScript hit = g.AddComponent<HitSoundScript>();
		hit.sound_land = Clip("sound_land");
		string[] wheels = { "FrontLeftWheel", "FrontRightWheel", "BackLeftWheel", "BackRightWheel" };
		for (int i = 0; i < 4; i++) {
			float x = i % 2 == 0 ? -0.78f : 0.78f, z = i < 2 ? 1.25f : -1.25f;
			GameObject w = Shape(wheels[i], new Vector3(x, -0.1f, z), g.transform, "tire", Vector3.zero, 14, false);
			WheelAlignment_Script wa = w.AddComponent<WheelAlignment_Script>();
			wa.wheelIndex = i;
			wa.rearWheel = i >= 2;
			wa.rightWheel = i % 2 == 1;
			// Rear wheels get the dirt and smoke slip points. Front wheels get a hub with axle and
			// shock targets at 0.3 and 0.6 of the wheel's x offset.
			if (i >= 2) {
				Obj("WheelSlip_Dirt", w.transform.position, w.transform);
				Obj("WheelSlip_Smoke", w.transform.position, w.transform);
			} else {
				wheelHubScript hub = w.AddComponent<wheelHubScript>();
				hub.axle = Shape("axle", w.transform.position, w.transform, "metal", Vector3.zero, 14, false).transform;
				hub.piston = Shape("piston", w.transform.position, w.transform, "metal", Vector3.zero, 14, false).transform;
				hub.axleTargetTransform = Obj("AxleTarget", new Vector3(x * 0.3f, -0.1f, z), g.transform).transform;
				hub.pistonTargetTransform = Obj("ShockTop", new Vector3(x * 0.6f, 0.45f, z), g.transform).transform;
			}
		}
		Obj("SteeringWheel", new Vector3(-0.35f, 0.35f, 0.4f), g.transform).layer = 14;
		Shape("InCar_dash", new Vector3(0, 0.3f, 0.6f), g.transform, "dash", Vector3.zero, 14, false);
		return Engine.Asset(g);
	}

	// ---- viewer: the orbit camera around the cheap car rig
	static void Viewer() {
		Sun();
		Shape("ground", new Vector3(0, -0.5f, 0), null, "grass", new Vector3(400, 1, 400), 0, false);
		// The viewer car uses layer 3 and the cheap mover instead of PlayerCar_Script.
		GameObject car = Shape("ViewerCar", new Vector3(0, 0.7f, 0), null, "Car Paint", new Vector3(1.8f, 0.6f, 4f), 3, false);
		Rigidbody rb = car.AddComponent<Rigidbody>();
		rb.mass = 1000;
		MoveCarCheap move = car.AddComponent<MoveCarCheap>();
		car.AddComponent<myTouch>();
		string[] wheels = { "FrontLeftWheel", "FrontRightWheel", "BackLeftWheel", "BackRightWheel" };
		for (int i = 0; i < 4; i++) {
			GameObject w = Shape(wheels[i], car.transform.position + new Vector3(i % 2 == 0 ? -0.8f : 0.8f, -0.2f, i < 2 ? 1.3f : -1.3f), car.transform, "tire", Vector3.zero, 3, false);
			FastWheelScript f = w.AddComponent<FastWheelScript>();
			f.frontWheel = i < 2;
			f.parentVehicle = car;
			f.carScript = move;
		}
		Camera cam = MainCamera(car.transform.position + new Vector3(-0.35f, 0.5f, 0.2f));
		// The component gets placeholders for all its empty inspector fields.
		Fill(cam.gameObject.AddComponent<DummyScript>());
		CameraOrbitCustom orbit = cam.gameObject.AddComponent<CameraOrbitCustom>();
		orbit.model = car.transform;
		orbit.radius = 8;
		orbit.angleXAxis = -20;
	}
}
