using UnityEngine;

// one generated piece of track, filled in by trackGenerator.GenerateTrackPiece()
public class trackSegment : MonoBehaviour {
	
	public int segId = -1;				// index of this piece along the track (TrackSeg <segId>)
	public int randSeed;				// seed used to place the same random trees/rocks every time
	
	[HideInInspector] public bool gotObjects = false;			// random objects are streamed in
	[HideInInspector] public bool doneObjectShadows = false;	// object shadows already baked in vertex colors
	
	public float minRoadHeight;			// lowest road height of this piece (jumps and dips included)
	public Vector3 startPos;			// start of the road centre line, world space
	public float radius;				// reach of the piece's vertices, for the object snap search
	public float radiusSqr;
	
	void Start () {
		if(segId < 0)
			Debug.LogWarning("WARNING trackSegment has no segId on "+name);
	}
}
