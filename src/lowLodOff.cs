/*
 * Removes its whole object on low-spec devices; otherwise it removes only this component.
 */
using UnityEngine;

public class lowLodOff : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if( MainLoop_Script.m  && MainLoop_Script.m.lowSpec ){
			Destroy (gameObject);
		}else{
			Destroy (this);
		}
	}
}
