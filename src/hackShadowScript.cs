/*
 * Keeps a shadow under the player car each late frame: it follows the car at its starting height
 * offset, snaps to and tilts with Terrain-layer ground below, and scales its material alpha by the
 * car's height above that ground.
 */
using UnityEngine;

public class hackShadowScript : MonoBehaviour
{

    public GameObject playerCar;
    public MainLoop_Script gameManager;
    float startY;
    float startCarY;
    float yOff;

    public float yFadeDist = 0.9f;
    float alfa = 0.7f;
    public float yAdd = 0.13f;
    // Use this for initialization
    void Start()
    {
        if (playerCar == null)
        {
            Debug.LogError("playercar shadow is missing ref to playercar");
            Destroy(gameObject);
            return;
        }

        startY = transform.position.y;
        startCarY = playerCar.transform.position.y;
        // Recorded once so the shadow keeps its starting height relative to the car when no ground
        // is hit.
        yOff = startY - startCarY;

        alfa = renderer.material.GetColor("_Color").a;
        Debug.Log("storing shadow alpha = " + alfa);
    }

    // Update is called once per frame
    void LateUpdate()
    {
        float yDif = 100;
        RaycastHit hit;
        Vector3 carPos;
        Vector3 forwardV;
        Vector3 upV = Vector3.up;
        Vector3 shadowPos;

        carPos = playerCar.transform.position;
        forwardV = playerCar.transform.forward;

        shadowPos = playerCar.transform.position;
        shadowPos.y += yOff;

        // Ray reaches 3 × yFadeDist, 2.7 by default; a miss leaves yDif at 100, making the shadow
        // transparent.
        if (Physics.Raycast(carPos, -Vector3.up, out hit, yFadeDist * 3.0f, 1 << LayerMask.NameToLayer("Terrain")))
        {
            yDif = (carPos.y + yOff) - hit.point.y;
            //if on terrain overlay, orient shadow to raycast
            upV = hit.normal;
            shadowPos = hit.point;
            shadowPos.y += yAdd;
        }

        transform.position = shadowPos;
        //rotate shadow to orient towards y 
        forwardV.y -= 0.03f;
        forwardV.Normalize();
        transform.LookAt(shadowPos + forwardV, upV);

        shadowPos.y += yDif * 0.15f;

        //fade out close to ground
        float fadeMul = (1 - Mathf.Clamp(yDif, 0, yFadeDist) / yFadeDist);

        // With yFadeDist 0.9, a 0.45 gap halves the stored alpha; 0.9 or more gives 0.
        Color c = renderer.material.GetColor("_Color");
        c.a = alfa * fadeMul;

        renderer.material.SetColor("_Color", c);

    }
}
