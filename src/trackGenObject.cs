/*
 * Snaps a scene object onto the nearest vertex of a generated track mesh, raised by yOffset along
 * its own up axis, and can later move it back onto that same vertex. Start attaches only when no
 * segment id and vertex index are stored yet, then records the pose so OnResetTrack can restore
 * it. reAttachToTrack depends on the ids saved by attachToTrack.
 */
using UnityEngine;

public class trackGenObject : MonoBehaviour {
	
	public float yOffset;
	[HideInInspector]
	public bool randObj;
	[HideInInspector]
	public bool guardRail;
	
	private GameObject trackGenObj;
	public int parentSegId = -1;
	public int parentVertexId = -1;
	public int trackSegWidth = -1;
	public int trackSegLength = -1;
	
	private Vector3 startPos;
	private Quaternion startRot;
	private Transform myTransform;
	
	private Vector3 vertOffset = Vector3.zero;
	
	void Start () {
		myTransform = transform;
		
		// A value of -1 in either id means the object is unattached; ids already set in the
		// inspector skip the nearest-vertex search.
		if(parentSegId == -1 || parentVertexId == -1) {
			attachToTrack();
		}
		
		// The pose is recorded after snapping, so a reset returns the object to its snapped
		// position rather than to where it was placed.
		if(!randObj) {
			startPos = myTransform.position;
			startRot = myTransform.rotation;
		}
	}
	
	public void OnResetTrack() {
		if(!randObj) {
			myTransform.position = startPos;
			myTransform.rotation = startRot;
		}
	}
	
	public void reAttachToTrack() {
		
		if(trackGenObj == null) {
			trackGenObj = GameObject.Find("a-TrackGenerator");
			if(trackGenObj == null) {
				return;
			}
		}
		
		if(parentSegId == -1 || parentVertexId == -1) {
			Debug.LogError("Warning, object not previously attached to track, ignoring re-attach command");
			return;
		}
		
		GameObject trackContainer = GameObject.Find("a-gen-track");
		if(trackContainer == null) {
			Debug.LogError("Error, 'a-gen-track' trackContainer==null");
			return;
		}
		foreach (Transform currObj in trackContainer.transform) {
			
			trackSegment segTrack = (trackSegment)currObj.gameObject.GetComponent(typeof(trackSegment));
			if(segTrack != null && segTrack.segId == parentSegId) {
			
				MeshFilter currMeshF = (MeshFilter)currObj.gameObject.GetComponent(typeof(MeshFilter));
				if(currMeshF != null) {
					
					// A stored index can exceed the current vertex count; in that case the ids are
					// cleared and the loop goes on over the remaining children without moving the
					// object.
					if(parentVertexId < currMeshF.mesh.vertexCount) {
						// Vertices are in mesh-local space, and only the segment's position is
						// added, so the segment's rotation and scale are not applied.
						Vector3 newPos = currMeshF.mesh.vertices[parentVertexId]+currObj.position;
						newPos += transform.up * yOffset;
						newPos+=vertOffset;
						transform.position = newPos;
						
						return;
					} else {
						Debug.LogError("Error, vert index re-attach index out of range, detaching");
						parentVertexId = -1;
						parentSegId = -1;
					}
				}
			}
		}
	}
	
	public void attachToTrack() {
		
		if(trackGenObj == null) {
			trackGenObj = GameObject.Find("a-TrackGenerator");
			if(trackGenObj == null) {
				return;
			}
		}
		
		GameObject trackContainer = GameObject.Find("a-gen-track");
		if(trackContainer == null) {
			Debug.LogError("Error, trackContainer==null");
			return;
		}
		
		// This is compared against squared distances, so only vertices closer than about 3162
		// units can be chosen.
		float minDist = 10000000;
		
		int bestSegId = -1;
		int bestVertIdx = -1;
		Vector3 bestPoint = Vector3.zero;
		
		foreach (Transform currObj in trackContainer.transform) {
			
			trackSegment segTrack = (trackSegment)currObj.gameObject.GetComponent(typeof(trackSegment));
			
			if(segTrack != null) {
				Vector3 distToSeg = (transform.position - currObj.position);
				// Only segments whose pivot lies within their radius of the object are searched;
				// if none qualifies, the ids and position stay unchanged.
				if(distToSeg.magnitude < segTrack.radius) {
				
					MeshFilter currMeshF = (MeshFilter)currObj.gameObject.GetComponent(typeof(MeshFilter));
					if(currMeshF != null) {
						int j=0;
						foreach(Vector3 currVert in currMeshF.mesh.vertices) {
							Vector3 newPos = currVert+currObj.position;
							float tmp;
							tmp = (transform.position - newPos).sqrMagnitude;
							// The strict comparison keeps the first vertex found when two are
							// equally close.
							if(tmp < minDist) {
								minDist = tmp;
								bestVertIdx = j;
								bestSegId = segTrack.segId;
								bestPoint = newPos;
							}
							j++;
						}
					}
				}
			}
		}
		
		if(bestVertIdx >= 0) {
			
			parentSegId = bestSegId;
			parentVertexId = bestVertIdx;
			bestPoint+= transform.up * yOffset;
			bestPoint+= vertOffset;
			transform.position = bestPoint;
		}
	}
}
