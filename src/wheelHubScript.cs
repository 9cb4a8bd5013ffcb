using UnityEngine;

/// <summary>
/// Stretches an axle and a piston mesh between this hub and their targets every frame.
/// </summary>
public class wheelHubScript : MonoBehaviour
{

    public Transform axleTargetTransform;
    public Transform axle;

    public Transform piston;
    public Transform pistonTargetTransform;

    public bool pistonAlongZ = true;
    public float pistonOffset = 0.23f;
    // Use this for initialization
    void Start()
    {
        // Detached from the hub so the world-space scale and position written each frame are not
        // altered by parent transforms.
        axle.transform.parent = null;
        piston.transform.parent = null;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        //no rotation

        //axle forward = positionDiff.Normalized. length = length
        Vector3 positionDiff = axleTargetTransform.position - transform.position;
        float dist = positionDiff.magnitude;

        // Mesh is assumed to be one unit long along local z, so scale z equals the hub-to-target
        // distance.
        axle.localScale = new Vector3(0.09f, 0.09f, dist);
        //f = f1 - f2, move to mid = middle of wherever we want f
        axle.transform.position = transform.position + positionDiff * 0.5f;
        axle.forward = positionDiff.normalized;

        //--------------------------------------------------------------------------------
        float pistonDist;
        Vector3 pistonDiff;
        // Piston starts pistonOffset along the axle from the hub, not at the hub centre.
        Vector3 pistonStart = transform.position + axle.forward * pistonOffset;
        if (pistonAlongZ)
        {
            pistonDiff = pistonTargetTransform.position - pistonStart;//put start at end of axle eith offset added
            pistonDist = pistonDiff.magnitude;
            piston.localScale = new Vector3(0.09f, 0.09f, pistonDist);

            //-----
            //f = f1 - f2, move to mid = middle of wherever we want f
            piston.transform.position = pistonStart + pistonDiff * 0.5f; ;
            piston.forward = pistonDiff.normalized;
        }
        else
        {
            pistonDiff = pistonTargetTransform.position - pistonStart;//put start at end of axle eith offset added
            pistonDist = pistonDiff.magnitude;
            //transform.right direction, orient upvector so we look at target
            piston.transform.localScale = new Vector3(0.13f, pistonDist, 0.13f);

            //f = f1 - f2, move to mid = middle of wherever we want f
            piston.transform.position = pistonStart + pistonDiff * 0.5f; ;
            piston.up = pistonDiff.normalized;
        }
    }

}
