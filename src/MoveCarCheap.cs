/*
 * Caches this object's rigidbody, the DummyScript on the main camera and a myTouch helper. Each
 * fixed step, it scales the DummyScript inputs into the public gas and steer fields. For example,
 * input_gas 0.5 gives gas 150 with the default maxPower.
 */
using UnityEngine;
public class MoveCarCheap : MonoBehaviour
{
    public float steer;
    public float gas;
    public float brake;
    public float maxPower = 300.0f;
    public float topSpeed = 5.0f;
    public float turnSpeed = 35.0f;
    private DummyScript gs;
    private Rigidbody rigid;
    private myTouch tch;
    void Start()
    {
        rigid = (Rigidbody)GetComponent(typeof(Rigidbody));
        Debug.Log("rigidbody = " + rigid);
        gs = Camera.mainCamera.gameObject.GetComponent(typeof(DummyScript)) as DummyScript;
        // Without DummyScript, Start returns before waking the body, and FixedUpdate leaves gas
        // and steer unchanged.
        if (gs == null)
        {
            Debug.LogError("ERROR couln't find DummyScript.cs!");
            return;
        }
        rigidbody.WakeUp();
        // Zero sleep thresholds keep the body from falling asleep while it moves slowly.
        rigidbody.sleepVelocity = 0.000000f;
        rigidbody.sleepAngularVelocity = 0.000000f;
        tch = gameObject.GetComponent(typeof(myTouch)) as myTouch;
        if (tch == null)
        {
            Debug.LogError("ERROR couln't find touch helper script myTouch.cs!");
            return;
        }
    }
    void Update()
    {
    }
    void FixedUpdate()
    {
        // Brake is never written here.
        if (gs != null)
        {
            gas = gs.input_gas * maxPower;
            steer = gs.input_steer * turnSpeed;
        }
    }
}
