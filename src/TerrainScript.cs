using UnityEngine;

// sits on the scene's terrain object, tells the wheels what kind of terrain this is
public class TerrainScript : MonoBehaviour {
	
	public bool iOS_terrain = true;		// simple mesh terrain, no splat alphamaps to read grip from
	
	[HideInInspector] public int gameState = -1;
	
	// sent by MainLoop_Script.ChangeGameState() on every change of state
	public void SetGameState(int newState) {
		if(newState == gameState) return;
		
		Debug.Log("TerrainScript SetGameState " + gameState + " -> " + newState);
		gameState = newState;
	}
}
