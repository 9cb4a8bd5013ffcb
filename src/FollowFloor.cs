/*
 * Keeps this object at a fixed offset from a target transform while active and can scroll its
 * material's texture against the target's horizontal movement. Start captures the material, its
 * offset and the target's position, all of which Update then relies on.
 */
using UnityEngine;

public class FollowFloor : MonoBehaviour {

	public bool active  = true;

	public Transform parentTran;
	public Vector3 offset;

    public float scrollScalar = 1.0f;
    private Vector3 oldPos;
    public bool scrollUV;
    Material mat;
    Vector2 matOff;
	
	void Start () 
	{
        MeshRenderer marend = gameObject.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
        if (marend.material != null)
        {
            mat = marend.material;
            matOff = mat.mainTextureOffset;
        }

		transform.position = parentTran.position + offset;
		oldPos = parentTran.position;
	}

	void Update () {

        if (active == true)
			transform.position = parentTran.position + offset;

        // Only x and z movement scrolls the texture. For example, a target moving 2 units along x
        // with scrollScalar 0.5 lowers the offset's x by 1.
        Vector3 dif = parentTran.transform.position -  oldPos ;
        dif.y = 0;

        if (scrollUV) 
        {
            matOff.x -= dif.x * scrollScalar;
            matOff.y -= dif.z * scrollScalar;
            mat.mainTextureOffset = matOff;
        }
        oldPos = parentTran.transform.position;
	}
}
