using UnityEngine;

/// <summary>
/// Keeps this object between scenes and loads loadScene after pause seconds; pause &lt;= 0 loads at
/// once from Start.
/// </summary>
public class dontDestroy : MonoBehaviour {
	public string loadScene = "";
	public float pause = 3f;
	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(this.gameObject);
		// An empty loadScene means no load at all.
		if( pause <= 0 && loadScene!="" )
			Application.LoadLevel( loadScene );
	}
	
	// Update is called once per frame
	void Update () {
		if( pause>0 ){
			pause -= Time.deltaTime;
			if( pause <= 0 && loadScene!="" )
				Application.LoadLevel( loadScene );
			
		}
	}
}
