/*
 * Builds a road track at runtime as a chain of generated grid-mesh segments, then fills the
 * segments around a given segment index with random scenery and guard rails. GenerateTrack builds
 * each segment in index order through GenerateTrackPiece, which starts where the previous segment
 * ended and shapes every vertex row from per-segment cross-section, turn, jump, altitude and width
 * settings via getCrossHeight, optionally baking sun lighting and raycast shadows into vertex
 * colours. Each segment stores a random seed that generateRandomObjectsI restarts from, so a
 * segment filled again later draws from the same sequence. updateTrackSegments keeps a moving
 * window of filled segments, with Update running one queued fill or clear job per frame, and
 * cleared objects are parked in two reuse caches when cacheObjects is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Needs a scene object named SunLight carrying a Light whenever GEN_COLOR is set, because both
/// colour passes look it up by that name.
/// </summary>
public class trackGenerator : MonoBehaviour {
	/// <summary>
	/// Enables the raycast shadow pass in GenerateTrack, but only together with GEN_COLOR. With
	/// DO_OBJ_SHAD it also enables the one-time darkening of vertices under placed objects.
	/// </summary>
	public bool GEN_VERTEX_SHADOW;
	/// <summary>
	/// Has an effect only when a manager is set and its device_slow is false. Objects that are
	/// tilted may then be scaled to 80–100%.
	/// </summary>
	public bool DO_SCALE_FAST;	// make trees biger or smaller on high/low end devices
	/// <summary>
	/// When true, Awake restarts the shared random generator from a fixed seed and rebuilds the
	/// whole track, so every run gives the same layout.
	/// </summary>
	public bool genAtRunTime;
	public GameObject prefabGuardRail;
	/// <summary>
	/// Used as a column offset from the centre column of each segment's grid. Rails sit at that
	/// column, and random objects land at least two columns further out. Segments past the end of
	/// the array fall back to 2.
	/// </summary>
	public int[] guardRailOffset;			// index in vertext track mesh
	/// <summary>
	/// When non-zero, replaces the profile height at the two outermost columns (xLerp exactly 0 or
	/// 1), before the outer-band random scaling is applied.
	/// </summary>
	public float tweak_EdgeFixedY;
	/// <summary>
	/// Indexed by segment. Any segment past the end of the array gets the flat profile.
	/// </summary>
	public sections[] crossSect;			// shape of track ground in cross section
	public string[] segmentNames;
	public Material[] segmentMaterial;
	/// <summary>
	/// Per-row steering, clamped to ±0.4. At 0.4 the heading turns by atan(0.4) ≈ 21.8 degrees on
	/// every row.
	/// </summary>
	public float[] turnVecMul;
	/// <summary>
	/// Adds a hump along the segment that is 0 at both ends and peaks at twice this value
	/// mid-segment. Negative values make a dip and also lower minRoadHeight.
	/// </summary>
	public float[] jumpHeight;		
	/// <summary>
	/// Target climb per segment, spread over meshDenLen rows. The per-row climb eases toward this
	/// target, so a change takes several segments to settle.
	/// </summary>
	public float[] altitudeGain;
	/// <summary>
	/// Width multiplier at the segment's far end. The near end starts from the previous segment's
	/// value (1 for segment 0), so the edges of adjoining segments match.
	/// </summary>
	public float[] widScale;
	/// <summary>
	/// Scenery group per segment for the side with column indices above the centre. no_objects
	/// skips that side.
	/// </summary>
	public genObjGroups[] randomObjLeft; 
	/// <summary>
	/// Base counts before the device scaling in generateRandomObjectsI.
	/// </summary>
	public int[] 	numRandLeft;
	public genObjGroups[] randomObjRight; 
	public int[] 	numRandRight;
	/// <summary>
	/// Which sides of each segment get guard rails.
	/// </summary>
	public enumRails[] rails;
	public GameObject[] genObj_tree_green;
	public GameObject[] genObj_tree_snowy;
	public GameObject[] genObj_rock_bare;
	public GameObject[] genObj_rock_snow;
	public enum enumRails{
		none, rails_left, rails_right, rails_both
	}
	public Material materialDefault;
	/// <summary>
	/// Filled in index order by GenerateTrackPiece; each segment's start point and heading are
	/// copied from the previous segment's end.
	/// </summary>
	[HideInInspector] public Vector3[] startPos;
	[HideInInspector] public Vector3[] startFace;
	[HideInInspector] public Vector3[] endPos;
	[HideInInspector] public Vector3[] endFace;
	public float elevationGain = 0f;
	public int materialID = 0;
	public GameObject[] segments;
	/// <summary>
	/// Parent of all segment objects, found or created under the name in trackName.
	/// </summary>
	[HideInInspector] public GameObject container;
	/// <summary>
	/// Lowest height of the centre column per segment, seeded with 100000 before each piece is
	/// built.
	/// </summary>
	[HideInInspector] public float[] sectionHeight;
	[HideInInspector] public float radius;
	[HideInInspector] public float radiusSqr;
	/// <summary>
	/// Eased per-row climb that carries across segment boundaries; it is reset only at the start of
	/// GenerateTrack.
	/// </summary>
	private float altGain;
	public enum genObjGroups{
		trees_green = 0,
		trees_snowy,
		rock_bare,
		rock_snowy,
		no_objects,
		last_object
	}
	public enum sections{
		valley = 0,
		valley_slight,
		valley_slight_dipFloor,
		valley_slight_humpFloor,
		valley_humpFloor,
		valley_dipFloor,
		valley_bumpy_edges,
		valley_bumpy_dropRight,
		valley_bumpy_dropLeft,
		dropRight,
		dropLeft,
		dropRight_verge,
		dropLeft_verge,
		dropBoth,
		dropBothHump,
		flatBumpyRocky,
		flat,
		last_section
	}
	public MainLoop_Script manager;
	/// <summary>
	/// When true, cleared random objects are deactivated and kept for reuse instead of being
	/// destroyed.
	/// </summary>
	public bool cacheObjects = true;
	public bool GEN_COLOR = true;
	public bool DO_OBJ_SHAD = true;
	/// <summary>
	/// Colour multipliers for the vertex under a placed object (1) and its neighbour (2) when
	/// object shadows are baked.
	/// </summary>
	public float objShadMul1 = 0.7f;
	public float objShadMul2 = 0.9f;
	public Color ambientCol = Color.black;
	public float lightIntensity = 1.3f;
	/// <summary>
	/// The darkest shadowed vertex keeps 1 - shadowIntensity of its colour, so 0.5 halves it.
	/// </summary>
	public float shadowIntensity = 0.5f;
	/// <summary>
	/// Length of each shadow ray toward the sun. A vertex whose ray hits nothing keeps its colour.
	/// </summary>
	public float shadowProjectLen = 15;
	/// <summary>
	/// Empty strings leave the segments' tag and layer unchanged.
	/// </summary>
	public string tagName = string.Empty;
	public string layerName = string.Empty;
	private string trackName = "a-gen-track";
	/// <summary>
	/// A rail's z scale is the distance between its two vertices times this value.
	/// </summary>
	public float railScaleLength = 0.9f;
	public float tweak_hump_multiply = 0.18f;
	public float tweak_edge_variation = 0.25f;
	public float tweak_bump_variation = 0.1f;
	private Transform m_transform;	// cacheObj
	/// <summary>
	/// Jobs queued by updateTrackSegments and run one per frame by Update.
	/// </summary>
	private bool delayAhead;
	private bool delayDel;
	private bool delayBehind;
	private int aheadSeg;
	private int behindSeg;
	private int wipeSeg;
	private GameObject iTrackObj;
	private int iSeg;
	public float tweak_randHeight = 0.1f;
	public float tweak_verge_height_mul = 0.1f;
	public float tweak_lowEdgePullMult = 1.6f;
	public float tweak_Yscale = 1f;
	[HideInInspector]
	private string materialName = string.Empty;
	/// <summary>
	/// Clamped to at least 1 in Awake.
	/// </summary>
	public int numTrackSegments = 1;
	/// <summary>
	/// Width, height scale and length of one segment. Width and length are spread over
	/// meshDenWidth-1 and meshDenLen-1 grid steps, and height multiplies the profile value.
	/// </summary>
	public Vector3 size = new Vector3( 60f, 55f, 100f );
	/// <summary>
	/// Vertex columns across and rows along each segment. A vertex index is row * meshDenWidth +
	/// column.
	/// </summary>
	public int meshDenWidth = 15;
	public int meshDenLen = 12;
	/// <summary>
	/// Maximum x and z tilt in degrees for a tilted object; the yaw range is ten times this.
	/// genObj_tilt_fraction is the chance that an object is tilted.
	/// </summary>
	public float genObj_ang_tilt = 15;
	public float genObj_tilt_fraction = 0.5f;

	/// <summary>
	/// Every generated segment is appended here; GenerateTrack does not clear the list.
	/// </summary>
	public List<GameObject> trackList = new List<GameObject>();

	/// <summary>
	/// Parked scenery and parked rails are kept in separate lists, so a rail can be reused without
	/// a name match.
	/// </summary>
	private List<GameObject> cacheList = new List<GameObject>();
	private List<GameObject> cacheRails = new List<GameObject>();
	void Awake() {
		Debug.Log ("Setup Track Generator  Start()");
		// Cached for reparenting objects into the cache in deleteRandomSegObjects.
		m_transform = transform;
		if (trackName == string.Empty) {
			trackName = "TrackName";
		}
		if (numTrackSegments < 1)
			numTrackSegments = 1;
		if( materialDefault == null ) {
			Debug.LogError( "ERROR! materialDefault must have your default road surface material (road/dirt texture oriented vertically)" );
			materialDefault = new Material( "Default" );
			materialDefault.color = Color.magenta;
		}
		if( segmentMaterial.Length < numTrackSegments ) {
			Debug.LogError( "ERROR! size of segmentMaterial[] must be as large as numTrackSegments. null entries will use default track material 0, or error material(magenta)" );
		}
		if( crossSect.Length < numTrackSegments ) {	
			Debug.LogError( "ERROR! size of crossSect[] must be as large as numTrackSegments. null entries will use default Valley, cross section" );
		}
		if( turnVecMul.Length < numTrackSegments ) {
			Debug.LogError( "ERROR! size of turnVecMul[] must be as large as numTrackSegments. null entries will mean straight track sections" );
		}
		if( jumpHeight.Length < numTrackSegments ) {
			Debug.Log( "WARNING! size of jumpHeight[] must be as large as numTrackSegments. null entries will mean all flat track sections" );
		}
		if( altitudeGain.Length < numTrackSegments ) {
			Debug.Log( "WARNING! size of altitudeGain[] must be as large as numTrackSegments. null entries will mean no altitude gain" );
		}
		if( widScale.Length < numTrackSegments ) {
			Debug.Log( "WARNING! size of widScale[] should be as large as numTrackSegments. null entries will mean uniform track width scale" );
		}
		// Null entries are replaced with the default material. GenerateTrackPiece still falls back
		// to a magenta material for segment indices past the end of the array.
		for( int i=0; i<segmentMaterial.Length; i++ ) {
			if( segmentMaterial[i] == null ) {
				segmentMaterial[i] = materialDefault;
			}
		}
		if( segments.Length < numTrackSegments ) {
			segments = new GameObject[numTrackSegments];
		}
		// Re-binds segments to scene objects with the names GenerateTrackPiece gives them, so a
		// track built earlier can be filled without regenerating it. A name that isn't found
		// leaves null.
		for(int i=0; i < numTrackSegments; i++){
			string name = "TrackSeg " + i.ToString();
			segments[i] = GameObject.Find( name );
		}
		// The fixed seed makes GenerateTrackPiece draw the same per-segment seeds on every run.
		if(genAtRunTime){
			// ** Use a fixed seed
			Random.seed = 0xdead;
			DeleteTrack();
			GenerateTrack();
		}
	}
	void Start() {
	}
	/// <summary>
	/// Runs at most one queued job per frame, in the order fill ahead, clear behind, fill behind,
	/// so the work from one updateTrackSegments call spreads over three frames.
	/// </summary>
	void Update() {
		if (delayAhead) {
			if (aheadSeg>=0 && aheadSeg<segments.Length)
				generateRandomObjects (segments[aheadSeg], aheadSeg, true);
			delayAhead = false;
		} else if (delayDel) {
			if (wipeSeg>=0)
				deleteRandomSegObjects (segments [wipeSeg]);
			delayDel = false;
		} else if (delayBehind) {
			if (behindSeg>=0)
				generateRandomObjects (segments [behindSeg], behindSeg, true);
			delayBehind = false;
		}
	}
		
	/// <summary>
	/// With setup, clears every random object and fills currSeg through currSeg+5 at once; inGame
	/// is false, so those coroutines never yield. Otherwise it clears currSeg+6 now and queues fill
	/// currSeg+5, clear currSeg-6 and fill currSeg-5. For currSeg 10 that is: clear 16, then fill
	/// 15, clear 4, fill 5. Filling a segment that already has objects returns early.
	/// </summary>
	public void updateTrackSegments(int currSeg, bool setup){
		int numSegRand = 5;
		if (setup) {
			destroyRandomGenObjects ();
			for (int i = currSeg; i < currSeg + 1 + numSegRand && i < segments.Length; i++) {
				StartCoroutine (generateRandomObjectsI (segments [i], i, false));
			}
		} else {
			int i;
			i = currSeg+numSegRand+1;
			if(i>=0 && i<segments.Length)
				deleteRandomSegObjects (segments [i]);
			i--;
			aheadSeg = i;
			delayAhead = true;
			delayDel = true;
			wipeSeg = currSeg-(numSegRand+1);
			delayBehind = true;
			behindSeg = wipeSeg+1;
		}
	}
	/// <summary>
	/// Removes the container named trackName and every random object in the scene, so
	/// GenerateTrack, which calls this first, always builds a fresh container.
	/// </summary>
	void DeleteTrack() {
		Debug.Log( "DeleteTrack()" );
		container = GameObject.Find( trackName );
		if( container != null ) {
			container.SetActive( false );	// Find skips it until Destroy removes it at the frame's end
			Object.Destroy( container );
		}
		destroyRandomGenObjects ();
	}
	/// <summary>
	/// Clears gotObjects so the segment can be filled again, then handles only objects flagged
	/// randObj. Each goes to the rail cache or the scenery cache by its guardRail flag. Without
	/// caching, each is destroyed after a random delay of up to 5 seconds.
	/// </summary>
	public void deleteRandomSegObjects(GameObject segm ){
		trackSegment segment = segm.GetComponent(typeof(trackSegment) ) as trackSegment;
		if (segment != null) {
			segment.gotObjects = false;
		}
		trackGenObject[] objList = segm.GetComponentsInChildren<trackGenObject>();
		foreach( trackGenObject obj in objList ) {
			if (obj.randObj) {
				if (cacheObjects) {
					obj.gameObject.transform.parent = m_transform;												// reparent to manager
					obj.gameObject.transform.position = new Vector3( 10000f, -10000f, 10000f );	// move far away
					obj.gameObject.SetActive( false );
					if (obj.guardRail) {
						cacheRails.Add( obj.gameObject );
					} else {
						cacheList.Add( obj.gameObject );
					}
				} else {
					Object.Destroy( obj.gameObject, Random.value * 5f );
				}
			}
		}
	}
	/// <summary>
	/// Scene-wide counterpart of deleteRandomSegObjects that always destroys, ignoring
	/// cacheObjects, and leaves both caches as they are.
	/// </summary>
	public void destroyRandomGenObjects() {
		trackSegment[] segmList = (trackSegment[]) FindSceneObjectsOfType( typeof(trackSegment) );
		foreach( trackSegment sg in segmList ) {
			sg.gotObjects = false;
		}
		trackGenObject[] objList = (trackGenObject[]) FindSceneObjectsOfType( typeof(trackGenObject) );
		foreach( trackGenObject obj in objList ) {
			if( obj.randObj ) {
				Destroy( obj.gameObject );
			}
		}
	}
	
	/// <summary>
	/// Picks a random vertex in a side band of the grid, at centre ± (offset+1 … maxXrand), where
	/// offset is guardRailOffset[seg]+1, or 2 when missing. With meshDenWidth 15 and the default
	/// offset, left gives columns 10–12 and right gives columns 2–4. Returns 0 for a null mesh.
	/// </summary>
	private int getSegmentVergeIndex(MeshFilter mesh, bool left, int seg) {
		if( mesh != null ) {
			int guardRailOffsetFromLeftRight = 2;
			if (seg < guardRailOffset.Length) {
				guardRailOffsetFromLeftRight = guardRailOffset [seg] + 1;
			}
			int maxXrand = (meshDenWidth/2) - 2;
			int xp;
			int yp;
			if (DO_OBJ_SHAD) {
				// Integer Random.Range excludes its upper bound. With meshDenLen 12, rows are 1–9
				// here and 0–10 in the branch below.
				yp = Random.Range (1, meshDenLen - 2);		// don't include edges because shadows
			} else {
				yp = Random.Range (0, meshDenLen - 1);
			}
			int xp2;
			if( left ) {
				xp2 = Random.Range(guardRailOffsetFromLeftRight, maxXrand) + 1;
			} else {
				xp2 = -(Random.Range(guardRailOffsetFromLeftRight, maxXrand) + 1);		
			}
			xp = xp2 + meshDenWidth/2;
			int index = yp * meshDenWidth + xp;
			return index;
		} else {
			return 0;
		}
	}
	/// <summary>
	/// Returns the index of the vertex xp columns from the centre column in row yp. For
	/// meshDenWidth 15, xp -2 and yp 3 give 3*15 + 7 - 2 = 50. A yp above meshDenLen, or an xp
	/// above half the width, is reset to 0 with a log.
	/// </summary>
	private int getSegmentVergeIndex(MeshFilter mesh, int xp, int yp) {
		if (yp > meshDenLen) {
			yp = 0;
			Debug.Log( "error Y is > meshDenLen" );
		}
		if (xp > meshDenWidth/2) {
			xp = 0;
			Debug.Log( "error X is > meshDenWidth" );
		}

		if( mesh != null ) {
			// The result is unused, but the call advances the shared random sequence. Removing it
			// would shift every later draw made from a segment's seed.
			Random.Range(0, meshDenLen-1);
			int xp2;
			xp2 = meshDenWidth/2 + xp;		// center index + xp
			int index = yp * meshDenWidth + xp2;
			return index;
		} else {
			return 0;
		}
	}
	/// <summary>
	/// Returns a random prefab from the group's array. trees_green and every value not listed,
	/// including no_objects, use the green trees. The chosen array must not be empty.
	/// </summary>
	private GameObject getSpawnObjType( genObjGroups grp ) {
		GameObject obj;
		int index = 0;
		switch( grp ) {
		case genObjGroups.trees_snowy:
			index = Random.Range(0, genObj_tree_snowy.Length);
			obj = genObj_tree_snowy[ index ];
			break;
		case genObjGroups.rock_bare:
			index = Random.Range(0, genObj_rock_bare.Length);
			obj = genObj_rock_bare[ index ];
			break;
		case genObjGroups.rock_snowy:
			index = Random.Range(0, genObj_rock_snow.Length);
			obj = genObj_rock_snow[ index ];
			break;
		case genObjGroups.trees_green:
		default:
			index = Random.Range(0, genObj_tree_green.Length);
			obj = genObj_tree_green[ index ];
			break;
		}
		return obj;
	}
	// if told to place cone objects and segmInShadow -> yield lots
	private void generateRandomObjects(GameObject to, int sg, bool inGame ) {
		StartCoroutine (generateRandomObjectsI (to, sg, inGame));
	}

	/// <summary>
	/// Fills one segment with left scenery, right scenery, left rails and right rails, in that
	/// order. seg indexes randomObjLeft/Right, numRandLeft/Right, rails and guardRailOffset, so
	/// each array must cover it; only the first two are checked. When ig is true, it yields a frame
	/// between phases and after each scenery object. When ig is false, it never yields and finishes
	/// inside StartCoroutine.
	/// </summary>
	public IEnumerator generateRandomObjectsI( GameObject to, int sg, bool ig ) {
		GameObject trackObj = to;
		int seg = sg;
		bool inGame = ig;
		if( trackObj == null ) {
			Debug.Log( "ERROR null trackObj" );
			yield break;
		}
		// It's Ok to pre-generate some segs none= random objects, but return.
		if( seg >= randomObjLeft.Length ) {
			Debug.Log( "yield break, seg > randomObjLeft.Length" );
			yield break;	// shouldn't happen
		}
		if( seg >= randomObjRight.Length ) {
			Debug.Log( "yield break, seg > randomObjLeft.Length" );
			yield break;	// shouldn't happen
		}

		int numGen = 0;
		int gro = 2;
		int groNextSeg = 2;
		if (guardRailOffset.Length > 0) {
			 gro = guardRailOffset [seg];
			 // Uses the following segment's offset, clamped to the last entry, so the last rail of
			 // this segment ends at the column where the next segment's rails start.
			 groNextSeg = guardRailOffset [Mathf.Min(seg+1, guardRailOffset.Length-1)];
		}

		trackSegment segScr = (trackSegment)trackObj.GetComponent(typeof(trackSegment));
		if (segScr != null) {
			GameObject segObj = segScr.gameObject;
			// The segment already has objects, so it returns before changing anything and repeated
			// requests add nothing.
			if (segScr.gotObjects)
				yield break;
			segScr.gotObjects = true;
			MeshFilter mesh = (MeshFilter) segObj.GetComponent( typeof( MeshFilter ) );
			// Restarts the shared generator from this segment's seed, so object choice, placement
			// and tilt follow the same draw sequence each time the segment is filled.
			Random.seed = segScr.randSeed;
			float baseScale = 1f;
			bool doScale = false;
			bool doRandScale = false;
			// Random scaling applies only with a manager whose device_slow is false and
			// DO_SCALE_FAST on.
			if (manager && !manager.device_slow && DO_SCALE_FAST) {
				doRandScale = true;
				doScale = true;
			}
			// create some trees
			if( mesh != null ) {
				if (inGame)
					yield return null;
				bool doObjShad = false;
				Color[] cols = new Color[1];
				// Object shadows are baked once per segment. doneObjectShadows is set at the end
				// even if no colours changed, so filling the segment again doesn't darken its
				// vertices a second time.
				if (DO_OBJ_SHAD && GEN_VERTEX_SHADOW && !segScr.doneObjectShadows) {
					doObjShad = true;
				}
				if (doObjShad) {
					cols = mesh.mesh.colors;
				}
				float ra = genObj_ang_tilt;
				if( randomObjLeft[ seg ] != genObjGroups.no_objects ) {
					int numR = numRandLeft[seg];
					// Left count in integer maths: slow keeps it, fast multiplies by 9/4, and
					// anything else (including no manager) multiplies by 3/2. A base of 4 becomes
					// 4, 9 or 6.
					if (manager && manager.device_slow ) {
						numR = numR * 1  / 1;

					} else if( manager && manager.device_fast ) {
						numR = numR * 9 / 4;
					} else {
						numR = numR * 3/2;
					}
					for( int i=0; i<numR; i++ ) {
						GameObject obj = getSpawnObjType( randomObjLeft[ seg ] );		// first number could be none, so need to know which
						int ix = getSegmentVergeIndex( mesh, true, seg );
						Vector3 pos = mesh.mesh.vertices[ ix ];
						pos += trackObj.transform.position;	
						float sc = baseScale;
						Quaternion quat = Quaternion.identity;
						if (Random.value < genObj_tilt_fraction) {
							quat *= Quaternion.Euler (Random.Range (-ra, ra), Random.Range (-ra * 10, ra * 10), Random.Range (-ra, ra));
							if (doRandScale && Random.value < 0.5f) {
								sc *= Random.Range (0.8f, 1f);
							}
						}
						GameObject mapObj = null;
						bool found = false;
						if (cacheObjects) {
							// Searches from the newest cached object for one whose name contains
							// the prefab name, which matches the "(Clone)" suffix Instantiate
							// adds. Setting ii = -1 ends the loop after the first match.
							for (int ii=cacheList.Count-1; ii>=0; ii--){
								if (cacheList[ii].name.Contains( obj.name )) {
									mapObj = cacheList[ii];	// safer than cacheList[cacheList.Count-1]
									mapObj.SetActive( true );
									cacheList.RemoveAt(ii);
									ii = -1;
									found = true;
									mapObj.transform.position = pos;
									mapObj.transform.rotation = quat;
								}
							}
							// With no match and more than 20 objects parked, the oldest is
							// destroyed after a random delay and a new instance is made. That
							// extra random draw shifts the seeded sequence.
							if (!found && cacheList.Count > 20) {
								mapObj = cacheList[0];
								Object.Destroy( mapObj, Random.value * 5f );
								mapObj = null;
								cacheList.RemoveAt(0);
							}
						}
						if (!found) {
							mapObj = (GameObject) Instantiate( obj, pos, quat );	// obj name will have suffix (Clone)
						}
						if( mapObj != null ) {
							mapObj.transform.parent = trackObj.transform;
							// The prefab must carry trackGenObject. These fields let
							// deleteRandomSegObjects find the object and recycle it.
							trackGenObject trkObj = (trackGenObject) mapObj.GetComponent(typeof(trackGenObject));	
							trkObj.randObj = true;
							trkObj.yOffset = -0.1f;
							trkObj.parentSegId = seg;
							trkObj.parentVertexId = ix;
							if (doScale) {
								if (sc != 1f) {
									trkObj.transform.localScale = new Vector3 (sc, sc, sc);
								}
							}
							numGen++;
							if (doObjShad) {
								// Darkens the vertex under the object and the one before it in the
								// same row. The colours are written back to the mesh only after
								// all phases finish.
								cols [ix] = cols [ix] * objShadMul1;
								cols [ix - 1] = cols [ix - 1] * objShadMul2;
							}
						}
						if (inGame) {
							// tried to ease any screen freeze
							yield return null;
						}
					}	
				}
				if (inGame)
					yield return null;
				if( randomObjRight[ seg ] != genObjGroups.no_objects ) {
					int numR = numRandRight[seg];
					// The right side scales differently: slow halves the count, fast doubles it,
					// and it is otherwise unchanged. A base of 5 becomes 2, 10 or 5.
					if (manager && manager.device_slow ) {
						numR /= 2;
					}
					if( manager && manager.device_fast ) {
						numR *= 2;
					}
					for( int i=0; i<numR; i++ ) {
						GameObject obj = getSpawnObjType( randomObjRight[ seg ] );		// first number could be none, so need to know which
						int ix = getSegmentVergeIndex( mesh, false, seg );
						Vector3 pos = mesh.mesh.vertices[ ix ];
						pos += trackObj.transform.position;	
						float sc = baseScale;
						Quaternion quat = Quaternion.identity;
						if (Random.value < genObj_tilt_fraction) {
							quat *= Quaternion.Euler (Random.Range (-ra, ra), Random.Range (-ra * 10, ra * 10), Random.Range (-ra, ra));
							if (doRandScale && Random.value < 0.5f) {
								sc *= Random.Range (0.8f, 1f);
							}
						}
						GameObject mapObj = null;
						bool found = false;
						if (cacheObjects) {
							for (int ii=cacheList.Count-1; ii>=0; ii--){
								if (cacheList[ii].name.Contains( obj.name )) {
									mapObj = cacheList[ii];	// safer than cacheList[cacheList.Count-1]
									mapObj.SetActive( true );
									cacheList.RemoveAt(ii);
									ii = -1;
									found = true;
									mapObj.transform.position = pos;
									mapObj.transform.rotation = quat;
								}
							}
							if (!found && cacheList.Count > 20) {
								mapObj = cacheList[0];
								Object.Destroy( mapObj, Random.value * 5f );
								mapObj = null;
								cacheList.RemoveAt(0);
							}
						}
						if (!found) {
							mapObj = (GameObject) Instantiate( obj, pos, quat );
						}
						if( mapObj != null ) {
							mapObj.transform.parent = trackObj.transform;
							trackGenObject trkObj = (trackGenObject) mapObj.GetComponent(typeof(trackGenObject));	
							trkObj.randObj = true;
							trkObj.yOffset = -0.1f;
							trkObj.parentSegId = seg;
							trkObj.parentVertexId = ix;
							if (doScale) {
								if (sc != 1f) {
									trkObj.transform.localScale = new Vector3 (sc, sc, sc);
								}
							}
							numGen++;
							if (doObjShad) {
								cols [ix] = cols [ix] * objShadMul1;
								cols [ix - 1] = cols [ix - 1] * objShadMul2;
							}
						}
						if (inGame) {
							// tried to ease any screen freeze
							yield return null;
						}
					}	
				}

				if (inGame)
					yield return null;
				// Places meshDenLen-1 rails between consecutive rows at column centre - gro; the
				// last one ends at the next segment's offset. With meshDenLen 12 that is 11 rails,
				// from row pair 0–1 to row pair 10–11.
				if (rails[seg] == enumRails.rails_left || rails[seg] == enumRails.rails_both ) {
					int numR = meshDenLen;
					for (int i = 0; i < numR-1; i++) {
						int ix = getSegmentVergeIndex (mesh, -gro, i);
						int ix2;
						if (i == numR - 2) {
							ix2 = getSegmentVergeIndex (mesh, -groNextSeg, i+1);
						} else {
							ix2 = getSegmentVergeIndex (mesh, -gro, i+1);
						}
						Vector3 pos1 = mesh.mesh.vertices [ix];
						Vector3 pos2 = mesh.mesh.vertices [ix2];
						// Each rail sits at the midpoint of its two vertices, raised by the
						// prefab's yOffset. It faces from the first vertex to the second.
						Vector3 pos = (pos1 + pos2) * 0.5f;
						pos += trackObj.transform.position;	
						pos.y += prefabGuardRail.GetComponent<trackGenObject> ().yOffset;
						Vector3 face = pos2 - pos1;
						Quaternion quat = Quaternion.LookRotation (face.normalized);
						GameObject mapObj = null;
						bool found = false;
						// Takes the oldest cached rail with no name check.
						if (cacheObjects && cacheRails.Count > 0) {
							mapObj = cacheRails [0];	// safer than cacheList[cacheList.Count-1]
							mapObj.SetActive (true);
							cacheRails.RemoveAt (0);
							found = true;
							mapObj.transform.position = pos;
							mapObj.transform.rotation = quat;
						}
						if (!found) {
							mapObj = (GameObject)Instantiate (prefabGuardRail, pos, quat);
						}
						if (mapObj != null) {
							Vector3 scl = mapObj.transform.localScale;
							scl.z = face.magnitude * railScaleLength;
							mapObj.transform.localScale = scl;
							mapObj.transform.parent = trackObj.transform;
							trackGenObject trkObj = (trackGenObject)mapObj.GetComponent (typeof(trackGenObject));	
							trkObj.randObj = true;
							trkObj.yOffset = 0.1f;
							trkObj.parentSegId = seg;
							trkObj.parentVertexId = ix;
							trkObj.guardRail = true;
							numGen++;
							if (doObjShad) {
								cols [ix] = cols [ix] * objShadMul1;
								cols [ix2] = cols [ix2] * objShadMul2;
							}
						}
					}
				}
				if (inGame)
					yield return null;
				// Same as the left rails, but at column centre + gro.
				if (rails[seg] == enumRails.rails_right || rails [seg] == enumRails.rails_both) {
					int numR = meshDenLen;
					for (int i = 0; i < numR-1; i++) {
						int ix = getSegmentVergeIndex (mesh, gro, i);
						int ix2;
						if (i == numR - 2) {
							ix2 = getSegmentVergeIndex (mesh, groNextSeg, i+1);
						} else {
							ix2 = getSegmentVergeIndex (mesh, gro, i+1);
						}
						Vector3 pos1 = mesh.mesh.vertices [ix];
						Vector3 pos2 = mesh.mesh.vertices [ix2];
						Vector3 pos = (pos1 + pos2) * 0.5f;
						pos += trackObj.transform.position;	
						pos.y += prefabGuardRail.GetComponent<trackGenObject> ().yOffset;
						Vector3 face = pos2 - pos1;
						Quaternion quat = Quaternion.LookRotation (face.normalized);
						GameObject mapObj = null;
						bool found = false;
						if (cacheObjects && cacheRails.Count > 0) {
							mapObj = cacheRails [0];	// safer than cacheList[cacheList.Count-1]
							mapObj.SetActive (true);
							cacheRails.RemoveAt (0);
							found = true;
							mapObj.transform.position = pos;
							mapObj.transform.rotation = quat;
						}
						if (!found) {
							mapObj = (GameObject) Instantiate( prefabGuardRail, pos, quat );
						}
						if( mapObj != null ) {
							Vector3 scl = mapObj.transform.localScale;
							scl.z = face.magnitude * railScaleLength;
							mapObj.transform.localScale = scl;
							mapObj.transform.parent = trackObj.transform;
							trackGenObject trkObj = (trackGenObject) mapObj.GetComponent(typeof(trackGenObject));	
							trkObj.randObj = true;
							trkObj.yOffset = 0.1f;
							trkObj.parentSegId = seg;
							trkObj.parentVertexId = ix;
							trkObj.guardRail = true;
							numGen++;
							if (doObjShad) {
								cols [ix] = cols [ix] * objShadMul1;
								cols [ix2] = cols [ix2] * objShadMul2;
							}
						}
					} 
				}
				// A single write applies all the darkening from every phase.
				if (doObjShad) {
					mesh.mesh.colors = cols;
				}
			}
			// Set even when the segment has no mesh, so shadows are never retried for it.
			segScr.doneObjectShadows = true;
		}
	}
	private void OnGenerateTrack() {
		GenerateTrack();	
	}
	/// <summary>
	/// Builds pieces in index order because each reads the previous endPos/endFace, and stops at
	/// the first failure. DeleteTrack deactivates the old container, so the Find below misses it
	/// and a new container is created.
	/// </summary>
	private void GenerateTrack() {
		DeleteTrack();
		Debug.Log( "GenerateTrack()" );
		container = GameObject.Find( trackName );
		if( container == null ) {
			container = new GameObject( trackName );
		}
		segments = new GameObject[numTrackSegments];
		startPos = new Vector3[numTrackSegments];
		startFace = new Vector3[numTrackSegments];
		endPos = new Vector3[numTrackSegments];
		endFace = new Vector3[numTrackSegments];
		sectionHeight = new float[numTrackSegments];
		// Resetting the climb here means segment 0 always starts level.
		altGain = 0f;
		// create all the track meshes, positions based on previous 'face'.
		for(int seg=0; seg < numTrackSegments; seg++){
			sectionHeight[seg] = 100000f;
			GameObject trk = GenerateTrackPiece( seg );
			if( trk != null ) {
				segments[seg] = trk;
				trackList.Add( trk );
			} else {
				Debug.LogError( "unknown ERROR Generating track segment " + seg );
				return;
			}
		}
		// Runs only after every piece and its collider exist. It multiplies the colours set by the
		// lighting pass, which is why GEN_COLOR is required as well.
		if (GEN_VERTEX_SHADOW && GEN_COLOR) {
			GameObject sun = GameObject.Find ("SunLight");
			// sunVec points toward the sun. Scaling y by 0.6 before normalising makes the rays
			// flatter than the real light direction.
			Vector3 sunVec = -sun.transform.forward;
			sunVec.y *= 0.6f;	// just for far mountains
			sunVec.Normalize ();
			// Now calculate any shadows for track segments
			int numX = meshDenWidth;
			int numZ = meshDenLen;
			for (int iSeg = 0; iSeg < numTrackSegments; iSeg++) {
				sectionHeight [iSeg] = 100000f;
				GameObject segment = segments [iSeg];
				MeshFilter mesh = (MeshFilter)segment.GetComponent (typeof(MeshFilter)); 
				Color[] colors = mesh.mesh.colors;
				int i = 0;
				float darkMin = 1f - shadowIntensity;
					
				RaycastHit hit;
				float[] shadeArr = new float[mesh.mesh.vertices.Length]; 
				for (int z = 0; z < numZ; z++) {
					for (int x = 0; x < numX; x++) {
						float distUp = 3f;
						// Each ray starts 3 units on the far side of the vertex from the sun,
						// lifted 0.1, and is cast toward the sun; the 3 units are subtracted from
						// the hit distance. With shadowIntensity 0.5 and shadowProjectLen 15, a
						// hit at 10.5 gives (10.5-3)/15 = 0.5 and a shade of 0.75, and a hit
						// within 3 units gives the full 0.5.
						Vector3 pos = segment.transform.position + mesh.mesh.vertices [i] + Vector3.up * 0.1f - sunVec * distUp;
						if (Physics.Raycast (pos, sunVec, out hit, shadowProjectLen, 0x0000A000)) {			// walls and terrain
							float shadowMul = (hit.distance - distUp) / shadowProjectLen;
							shadowMul = Mathf.Clamp01 (shadowMul);
							float newShade = Mathf.Lerp( darkMin, 1f, shadowMul );
							colors [i] = colors [i] * newShade;
							shadeArr [i] = newShade;
						}
						i++;
					}
				}
				mesh.mesh.colors = colors;
			}

		}
		Debug.Log ("GenerateTrack() finished OK!");
	}
	/// <summary>
	/// Forward (0,0,1) maps to (1,0,0). The result's length equals the input's horizontal length,
	/// so it is shorter when the input tilts.
	/// </summary>
	private Vector3 rot90flat( Vector3 vec ) {	// rotate mesh normal 90 degrees and not pointing down/up, for track side vertex offset
		return new Vector3( vec.z, 0.0f, -vec.x );
	}
	/// <summary>
	/// Returns the profile height across the road at xLerp, where 0 is column 0 and 1 is the last
	/// column. Segments missing from crossSect use the flat profile. variation and bumpVar size the
	/// random bumps, and edge rows pass 0 for both. Random draws still happen when those ranges are
	/// 0, which keeps the seeded sequence the same length.
	/// </summary>
	private float getCrossHeight( int segID, float xLerp, float variation, float bumpVar ) {		// assume z is 0.5f
			if( xLerp < 0 || xLerp > 1f ) {
			Debug.Log( "invalid xlerp : " + xLerp );

		}
		float Yheight = 0f;
		float perc90 = (Mathf.PI * 0.5f);
		float pi = Mathf.PI;
		float pi2 = (Mathf.PI * 2f);
		float pi3 = pi2+pi;
		float qtr = 0.45f;
		// GenerateTrackPiece asks for segID+1 to blend toward the next segment; for the last
		// segment, this clamp makes it blend toward itself.
		if (segID >= numTrackSegments) {
			segID = numTrackSegments - 1;
		}
		sections secWhich = sections.flat;
		if (segID < crossSect.Length) {
			secWhich = crossSect[ segID ];
		}
		switch( secWhich ) {
		case sections.dropLeft:
			// Valley shape, but the left third is replaced by a cosine that falls from 0 at x =
			// 0.33 to about -0.98 at x = 0.
			Yheight = Mathf.Sin(xLerp * pi3) - qtr;
			if (Yheight < 0) {
				Yheight = 0f;
			}
			if (xLerp < 0.33f) {
				Yheight = (Mathf.Cos ((0.33f - xLerp) * perc90 * 3f)) - 1f;
			}
			break;
		case sections.dropRight:
			// Mirror of dropLeft: beyond x = 0.66 the height falls to about -1.03 at x = 1.
			Yheight = Mathf.Sin(xLerp * pi3) - qtr;
			if (Yheight < 0) {
				Yheight = 0f;
			}
			if (xLerp > 0.66f) {
				Yheight = (Mathf.Cos ((xLerp - 0.66f) * perc90 * 3f)) - 1f;
			}
			break;
		case sections.dropLeft_verge:
			Yheight = Mathf.Sin(xLerp * pi3) - qtr;
			if (Yheight < 0) {
				Yheight = 0f;
			}
			if (xLerp < 0.33f) {
				Yheight = (Mathf.Cos ((0.33f - xLerp) * perc90 * 3f)) - 1f;
				// Adds a lip of up to tweak_verge_height_mul, peaking near x ≈ 0.16 and zero at x
				// = 0.33.
				Yheight += Mathf.Sin ((0.33f - xLerp) * pi * 3f) * tweak_verge_height_mul;
			}
			break;
		case sections.dropRight_verge:
			Yheight = Mathf.Sin(xLerp * pi3) - qtr;
			if (Yheight < 0) {
				Yheight = 0f;
			}
			if (xLerp > 0.66f) {
				Yheight = (Mathf.Cos ((xLerp - 0.66f) * perc90 * 3f)) - 1f;
				Yheight += Mathf.Sin ((xLerp - 0.66f) * pi * 3f) * tweak_verge_height_mul;
			}
			break;
		case sections.dropBoth:
			// Keeps only the negative part of sin(πx) - 0.5: 0 between x = 1/6 and 5/6, falling to
			// -0.5 at both edges.
			Yheight = Mathf.Sin(xLerp * pi) - 0.5f;
			if (Yheight > 0) {
				Yheight = 0f;
			}
			break;
		case sections.dropBothHump:
			Yheight = Mathf.Sin(xLerp * pi) - 0.5f;
			if (Yheight > 0) {
				// The raised middle is kept but scaled. At x = 0.5 that is 0.5 * 0.18 = 0.09 with
				// the default multiplier.
				Yheight *= tweak_hump_multiply;
			}
			break;
		case sections.flatBumpyRocky:
			Yheight = 0f;
			// 0 at the centre and 1 at either edge. The outer 30% on each side gets
			// ±0.275*variation, and the next band gets ±0.02*bumpVar.
			float edgVar = Mathf.Abs(xLerp-0.5f) * 2f;
			if (edgVar >= 0.4f) {
				Yheight += 0.275f * Random.Range (-variation, variation);
			} else if (edgVar >= 0.2f) {
				Yheight += 0.02f * Random.Range (-bumpVar, bumpVar);
			}
			break;
		case sections.flat:
			Yheight = 0.0f;
			break;
		case sections.valley_dipFloor:		// probably many combinations to come
			Yheight = Mathf.Sin(xLerp * pi3) - qtr;
			if (Yheight < 0) {
				// The floor keeps a shallow dip instead of being clamped: at x = 0.5, -1.45 * 0.18
				// * 0.4 ≈ -0.104.
				Yheight = Yheight * tweak_hump_multiply* 0.4f;
			}
			break;
		case sections.valley_humpFloor:		// probably many combinations to come
			Yheight = Mathf.Sin(xLerp * pi3) - qtr;
			if (Yheight < 0) {
				// The floor becomes a low hump instead: at x = 0.5, 1.45 * 0.18 * 0.3 ≈ 0.078.
				Yheight = -Yheight * tweak_hump_multiply * 0.3f;
			}
			break;	
		case sections.valley_slight:		// probably many combinations to come
			Yheight = Mathf.Sin(xLerp * pi3) - qtr;
			if (Yheight < 0) {
				Yheight = 0f;
			}
			// Halves the whole profile, so the ridges reach 0.275.
			Yheight *= 0.5f;
			break;
		case sections.valley_slight_humpFloor:		// probably many combinations to come
			Yheight = Mathf.Sin(xLerp * pi3) - qtr;
			if (Yheight < 0) {
				Yheight = -Yheight * tweak_hump_multiply * 0.2f;
			}
			Yheight *= 0.5f;
			break;	
		case sections.valley_slight_dipFloor:		// probably many combinations to come
			Yheight = Mathf.Sin(xLerp * pi3) - qtr;
			if (Yheight < 0) {
				Yheight = Yheight * tweak_hump_multiply* 0.6f;
			}
			Yheight *= 0.5f;
			break;
		case sections.valley_bumpy_edges:		
			// No 0.45 offset here, so the ridges reach 0.5 and only the middle third is flat.
			Yheight = Mathf.Sin(xLerp * pi3) * 0.5f;
			if (Yheight < 0) {
				Yheight = 0f;
			}
			float edgVars = Mathf.Abs(xLerp-0.5f) * 2f;
			if (edgVars >= 0.5f) {
				Yheight *= 1f+Random.Range (-variation, variation);
			} else if (edgVars >= 0.2f) {
				Yheight *= 1f+Random.Range (-bumpVar, bumpVar);
			}
			break;
		case sections.valley_bumpy_dropLeft:
			// (sin(-πx)+1)*0.6 is 0.6 at both edges and 0 at the centre. After scaling by distance
			// from the centre and negating the left half, it slopes from -0.6 at x = 0 to +0.6 at
			// x = 1.
			Yheight = (Mathf.Sin (-xLerp * pi) + 1f) * 0.6f;
			float lerDrpLft = Mathf.Abs(0.5f- xLerp) * 2f;
			Yheight *= Mathf.Lerp( 0f, 1f, lerDrpLft );
			if (xLerp < 0.5f) {
				Yheight = -Yheight;
			}
			float edgVar2 = Mathf.Abs(xLerp-0.5f) * 2f;
			if (edgVar2 >= 0.5f) {
				Yheight *= 1f+Random.Range (-variation, variation);
			} else if (edgVar2 >= 0.2f) {
				Yheight *= 1f+Random.Range (-bumpVar, bumpVar);
			}
			break;
		case sections.valley_bumpy_dropRight:
			// Mirror image: +0.6 at x = 0 down to -0.6 at x = 1.
			Yheight = (Mathf.Sin (-xLerp * pi) + 1f) * 0.6f;
			float lerDrpRgt = Mathf.Abs(0.5f- xLerp) * 2f;
			Yheight *= Mathf.Lerp( 0f, 1f, lerDrpRgt );
			if (xLerp > 0.5f) {
				Yheight = -Yheight;
			}
			float edgVar3 = Mathf.Abs(xLerp-0.5f) * 2f;
			if (edgVar3 >= 0.5f) {
				Yheight *= 1f+Random.Range (-variation, variation);
			} else if (edgVar3 >= 0.2f) {
				Yheight *= 1f+Random.Range (-bumpVar, bumpVar);
			}
			break;

		case sections.valley:
		default:
			// sin(3πx) peaks at x = 1/6 and 5/6. Minus 0.45 and clamped, this leaves two ridges of
			// height 0.55 with a flat floor between them and 0 at both edges.
			Yheight = Mathf.Sin(xLerp * pi3) - qtr;
			if (Yheight < 0) {
				Yheight = 0f;
			}
			break;
		}
		Yheight *= tweak_Yscale;		// overall height adjust, like local player jump size
		if (xLerp == 0 || xLerp == 1) {
			if (tweak_EdgeFixedY != 0) {
				Yheight = tweak_EdgeFixedY;		// overall cross section shape is same, just much higher
			}
		}
		// The outer 20% on each side is scaled by a random factor between 1 and 1+variation. A
		// draw is made even when variation is 0.
		if (xLerp <= 0.2f || xLerp >= 0.8f) {
			Yheight *= 1f + Random.value * variation;
		}
		return Yheight;
	}
	/// <summary>
	/// Builds segment segID as a meshDenWidth × meshDenLen vertex grid starting at the previous
	/// segment's endPos and heading. Each row is a cross-section blended from this segment's
	/// profile to the next one's, so the last row here and the first row of the next segment get
	/// the same heights. The heading turns and climbs between rows, and the last row's centre and
	/// heading become endPos/endFace.
	/// </summary>
	private GameObject GenerateTrackPiece( int segID ) {
		// create empty game object for each track segment
		string name = "TrackSeg " + segID.ToString();
		GameObject trk = new GameObject( name );
		float perc90 = (Mathf.PI * 0.5f);
		float pi2 = (Mathf.PI * 2f);
		// First piece has hardcoded start position (should come from other segment?)
		float startWidthScale = 1f;
		float endWidthScale = 1f;
		if( segID == 0 ) {
			startPos[0] = transform.position;
			startFace[0] = transform.forward;
			if (segID < widScale.Length) {
				endWidthScale = widScale [segID];
			}
		} else {
			startPos[segID] = endPos[segID-1];
			startFace[segID] = endFace[segID-1];
			if (segID-1 < widScale.Length) {
				startWidthScale = widScale [segID-1];
			}
			if (segID < widScale.Length) {
				endWidthScale = widScale [segID];
			}
		}
		if( trk == null ) {
			Debug.LogError( "unknown ERROR creating track segment" );
			return null;
		}

		trk.transform.parent = container.transform;
		trk.transform.position = startPos[segID];
		if (tagName != string.Empty){
			trk.tag = tagName;
		}
		if (layerName != string.Empty) {
			trk.layer = LayerMask.NameToLayer (layerName);
		}
		trk.AddComponent( typeof(MeshFilter));
		trk.AddComponent( typeof (MeshRenderer));
		trk.AddComponent( typeof (MeshCollider));
		trk.AddComponent( typeof (trackSegment));

		trackSegment seg1 = (trackSegment)trk.GetComponent(typeof(trackSegment));
		seg1.segId = segID;
		// The seed is drawn from the running sequence and then used to restart it. Both this
		// mesh's random bumps and later object placement come from one stored value.
		seg1.randSeed = Random.Range (0, 1000000);
		Random.seed = seg1.randSeed;
		if (segID < segmentMaterial.Length && segmentMaterial[segID] != null ) {
			trk.renderer.material = segmentMaterial[segID];
		} else {
			Debug.Log( "WARNING! missing materials or material array index too large, using default Magenta material" );
			trk.renderer.material = new Material( "Default" );
			trk.renderer.material.color = Color.magenta;
		}
		//	create the mesh
		MeshFilter mesh = (MeshFilter) trk.GetComponent(typeof(MeshFilter));	
		MeshCollider mColl = (MeshCollider) trk.GetComponent(typeof(MeshCollider));	
		int numX = meshDenWidth;
		int numZ = meshDenLen;
		int i = 0;
		int x = 0;
		Vector3[] vertices = new Vector3[ numZ*numX ];
		Vector2[] uvs = new Vector2[ numZ*numX ];
		Vector4[] tangents = new Vector4[ numZ*numX ];
		Color[] colors = new Color[ numZ * numX ];
		Vector2 uvDelta = new Vector2(1.0f/(numX-1), 1.0f/(numZ-1));
		// With size (60,55,100), 15 columns and 12 rows, columns are 60/14 ≈ 4.29 apart, rows are
		// 100/11 ≈ 9.09 apart, and profile heights are multiplied by 55.
		Vector3 halfWid = new Vector3( size.x/(numX-1), size.y, size.z/(numZ-1) );
		Vector3 pos = Vector3.zero;
		Vector3 tan = startFace[segID];// Vector3.forward here is like same as startFace
		float maxRadSqr = 0f;
		Vector3 localFace = tan;
		Vector3 localFaceL = rot90flat( localFace );
		for (int z = 0; z < numZ; z++) {				// for each square along route, average height over cross section
			float zLerp = z / (float)(numZ-1);
			bool edgeZ = false;
			if (z ==0 || z == numZ -1) {
				edgeZ = true;
			}
			for( x=0; x<numX; x++) {
				bool edgeX = false;
				bool edgeNext = false;
				if (x ==0 || x == numX -1) {
					edgeX = true;
				}
				if (x ==1 || x == numX -2) {
					edgeNext = true;
				}
				float height = 0f;
				// With numX 15 this runs from -7.5 at column 0 to 6.5 at column 14, so centre
				// column 7 sits half a step off the path line.
				Vector3 xOffset = new Vector3( x - numX/2f, 0f, 0);
				float xLerp = (float)x / (numX-1);
				float height1;
				float height2;
				// Edge rows use no random variation, so they match the touching row of the
				// neighbouring segment.
				if (edgeZ) {
					height1 = getCrossHeight( segID, xLerp, 0f, 0f );
					height2 = getCrossHeight( segID+1, xLerp, 0f, 0f );
				} else {
					height1 = getCrossHeight( segID, xLerp, tweak_edge_variation, tweak_bump_variation );
					height2 = getCrossHeight( segID+1, xLerp, tweak_edge_variation, tweak_bump_variation );
				}
				// Blends this segment's profile into the next one's along the length of the
				// segment.
				height = Mathf.Lerp (height1, height2, zLerp) * halfWid.y;
				if (!edgeZ) {
					height += tweak_randHeight * Random.value;
				}
				if( segID < jumpHeight.Length && jumpHeight[segID] != 0f) {
					// 1 + sin(2π·zLerp - π/2) is 0 at both ends and 2 at zLerp 0.5, so the hump
					// peaks at twice jumpHeight and meets both neighbours at the same height.
					float jumpY = 1f+Mathf.Sin ((zLerp * pi2) - perc90);
					jumpY *= jumpHeight[segID];
					height += jumpY;
				}
				Vector3 xPos;
				float edgeMul = 1f; 
				// The outermost columns are pushed out by tweak_lowEdgePullMult (1.6 by default)
				// and the next ones by (2+1.6)*0.33 ≈ 1.19, which stretches the sides.
				if (edgeX) {
					edgeMul = tweak_lowEdgePullMult;
				} else if (edgeNext) {
					edgeMul = (2f+tweak_lowEdgePullMult) * 0.33f;
				}
				// ALWAYS bias to lower/edge
				float widScl = Mathf.Lerp( startWidthScale, endWidthScale, zLerp );
				// note to future me : height clearly in yPos, x,z from local Face/Facing vector
				xPos = pos
					+ localFaceL * xOffset.x * halfWid.x * widScl * edgeMul
					+ new Vector3( 0, height, 0 );
				// Tracks the lowest vertex of the centre column for this segment.
				if( x == (numX/2) && xPos.y < sectionHeight[segID] ) {
					sectionHeight[segID] = xPos.y;
				}
				vertices[ i ] = xPos;
				float rad = xPos.sqrMagnitude;	// from the segment's own origin
				if (rad > maxRadSqr)
					maxRadSqr = rad;
				Vector2 uvScale = Vector2.Scale(new Vector2(x, z), uvDelta);
				// u is normally x/(numX-1), but columns 0 and 1 get -0.3 and 0 and the last two
				// get 1.0 and 1.3. The texture's 0..1 range therefore spans column 1 to the
				// second-last column, and the outermost columns run past it.
				if (x <= 1) {
					uvScale.x = -0.3f + x * 0.3f; 
				}
				if (x >= numX - 2) {
					uvScale.x = 1.6f - 0.3f * (numX - x); 
				}
				uvs[i] = uvScale;
				float normY = 0f;
				float normY1 = 0f;
				Vector3 v1 = new Vector3( x-1, normY, z );
				Vector3 v2 = new Vector3( x+1, normY1, z );
				// v2 - v1 is always (2,0,0), so every tangent is (1,0,0) with w -1 in mesh space.
				Vector3 normal = Vector3.Scale( halfWid, v2-v1 ).normalized;	// possibly also need to rotate?
				tangents[i] = new Vector4( normal.x, normal.y, normal.z, -1.0f );
				colors [i] = Color.green;
				i++;
			}
			// Advances after every row except the last, so pos ends on the last row's centre line.
			if( z < numZ-1 ) {
				pos += tan * halfWid.z;
				float alt = 0;
				if (segID < altitudeGain.Length) {
					alt = altitudeGain [segID] / meshDenLen;
				}
				// Eases the per-row climb 5% toward altitudeGain/meshDenLen. Starting from 0 with
				// a target of 1, it goes 0.05, then 0.0975, and keeps easing on into following
				// segments.
				altGain += (alt - altGain) * 0.05f; 
				pos.y += altGain;
				// Adding the sideways vector and renormalising turns the heading. The sideways
				// vector is then recomputed, so the next row's cross-section lies square to the
				// new heading.
				if( segID < turnVecMul.Length && turnVecMul[ segID ] != 0f ) {
					float away = turnVecMul[ segID ];
					away = Mathf.Clamp( away, -0.4f, 0.4f );
					tan += localFaceL * away;
				}
				tan.Normalize();
				localFace = tan;
				localFaceL = rot90flat( localFace );
			}
		}
		// Lowest-road estimate: the smaller of start and end height, lowered further by a negative
		// jump and by 1 for valley_dipFloor.
		seg1.minRoadHeight = startPos[segID].y;
		seg1.startPos = startPos[segID];
		seg1.radiusSqr = maxRadSqr;
		if (maxRadSqr > 0) {
			seg1.radius = Mathf.Sqrt (maxRadSqr);
		} else {
			seg1.radius = 0f;
		}
		// pos is local to this segment, so adding the segment's position gives the world start
		// point of the next segment.
		endPos[segID] = pos + trk.transform.position;
		endFace[segID] = tan;
		if (endPos [segID].y < seg1.minRoadHeight) {
			seg1.minRoadHeight = endPos [segID].y;
		}
		if (segID < jumpHeight.Length && jumpHeight [segID] < 0) {
			seg1.minRoadHeight += jumpHeight [segID];
		}
		if (segID < crossSect.Length && crossSect [segID] == sections.valley_dipFloor) {
			seg1.minRoadHeight--;
		}
		mesh.mesh.vertices = vertices;
		mesh.mesh.uv = uvs;
		// Each grid square gives two triangles, (z,x),(z+1,x),(z,x+1) and
		// (z+1,x),(z+1,x+1),(z,x+1). 11 × 14 squares give 924 indices.
		int[] triangles = new int[(numZ-1)*(numX-1)*6]; 	// 6 = 2 triangles per square, 3 verts per triangle
		int tri = 0;
		for(int z=0; z<numZ-1; z++){
			for(int x2=0; x2<numX-1; x2++){
				triangles[tri++] = ((z+0)*numX+x2+0);
				triangles[tri++] = ((z+1)*numX+x2+0);
				triangles[tri++] = ((z+0)*numX+x2+1);
				triangles[tri++] = ((z+1)*numX+x2+0);
				triangles[tri++] = ((z+1)*numX+x2+1);
				triangles[tri++] = ((z+0)*numX+x2+1);
			}
		}
		mesh.mesh.triangles = triangles;
		// Normals must exist before the lighting pass below reads mesh.normals.
		mesh.mesh.RecalculateNormals();	// can strech normals for bumpy, use tangents later if set
		mesh.mesh.tangents = tangents;
		// Assigned after the triangles, so the collider gets the finished geometry.
		mColl.mesh = mesh.mesh;
		if( GEN_COLOR ) {
			GameObject sun = GameObject.Find ("SunLight");
			Vector3 sunVec = sun.transform.forward;
			Light sunLight = sun.GetComponent<Light> ();
			Color sunColor = sunLight.color;
			// do a basic lighting
			int index = 0;
			for (int z1 = 0; z1 < numZ; z1++) {				// for each square along route, average height over cross section
				for (int x2 = 0; x2 < numX; x2++) {
					// Colour = sun colour × clamp(dot(direction toward sun, normal)) ×
					// lightIntensity + ambientCol. The shadow pass in GenerateTrack later
					// multiplies these colours.
					float normVal = Vector3.Dot( -sunVec, mesh.mesh.normals[ index ] );
					normVal = Mathf.Clamp01( normVal );
					colors[ index ] = sunColor * normVal * lightIntensity + ambientCol;
					index++;
				}
			}
			mesh.mesh.colors = colors;
		}

		return trk;
	}
	/// <summary>
	/// Marks the generator's position, which is where segment 0 starts, heading along the
	/// generator's forward axis.
	/// </summary>
	void OnDrawGizmos() {
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere( transform.position, 1 );
	}
}
