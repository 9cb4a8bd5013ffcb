using UnityEngine;

/// <summary>
/// Race checkpoint marker; IDs are expected to start at 0 and rise by one along the course.
/// </summary>
public class checkPointScript : MonoBehaviour
{
    public int used = 0;
    public bool player = false;

    //which checkpoint id is this?
    public int checkPointID = -1;
    //used for race time completions
    public float time;

    // Use this for initialization
    void Start()
    {
        used = 0;

        if (checkPointID < 0)
        {
            Debug.LogWarning("WARNING, checkPointID is -1/uninitialized, should be 0 and above and progressing ints ++");
        }
    }
}
