/*
 * Eases one axis of the object toward the fixed direction face each frame, scaled by speed per
 * second. zAxis takes priority over yAxis, which takes priority over xAxis; with all three off,
 * nothing moves.
 */
using UnityEngine;

public class faceVector : MonoBehaviour {
	public Vector3 face;
	public bool yAxis = false;
	public bool xAxis = false;
	public float speed = 1f;
	public bool zAxis = true;
	// Use this for initialization
	void Start () {
	
	}
	void Update(){
		
		if( zAxis ){
	    	transform.forward += ( face - transform.forward ) * speed * Time.deltaTime;
		}else if( yAxis ){
		
			transform.up += ( face - transform.up ) * speed * Time.deltaTime;
		}else if( xAxis ){
		
			transform.right += ( face - transform.right ) * speed * Time.deltaTime;
		}
	}
}
