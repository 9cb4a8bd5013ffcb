using UnityEngine;

public class carColliderScript : MonoBehaviour
{
    MainLoop_Script gameManager;

    /// <summary>
    /// Named OnTrigger, not OnTriggerEnter, so Unity does not call it on collisions.
    /// </summary>
    void OnTrigger()
    {
        Debug.Log("HIT WATER !");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
