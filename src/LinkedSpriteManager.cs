/*
 * Rebuilds the shared sprite mesh late in each frame, after Update calls have moved objects. Each
 * active sprite recomputes its own vertices, while billboards are rebuilt around their object's
 * position to face the main camera. Running animations are then stepped, and only the UV, colour,
 * triangle and bounds data flagged as changed is sent to the mesh.
 */
using UnityEngine;

public class LinkedSpriteManager : SpriteManager
{
	Transform t;
	Vector3 pos;
	Sprite s;
	// Use this for initialization
	void Start ()
	{
	}
	
	
	/// <summary>
	/// Billboards are rebuilt from their stored corner offsets v1 to v4, turned by the camera's
	/// rotation and added to the object's position. This keeps each quad centred on its object and
	/// facing the camera.
	/// </summary>
	void TransformSprites()
	{
		for(int i=0;i<activeBlocks.Count;i++)
		{
			((Sprite)activeBlocks[i]).Transform();
		}
		
		if(activeBillboards.Count>0)
		{
			t=Camera.main.transform;
			for(int i=0; i<activeBillboards.Count; i++)
			{
				s=(Sprite)activeBillboards[i];
				pos=s.clientTransform.position;
				vertices[s.mv1]=pos + t.TransformDirection(s.v1);
				vertices[s.mv2]=pos + t.TransformDirection(s.v2);
				vertices[s.mv3]=pos + t.TransformDirection(s.v3);
				vertices[s.mv4]=pos + t.TransformDirection(s.v4);
			}
		}
	}
	
	
	// Update is called once per frame
	void LateUpdate ()
	{
		TransformSprites();
		// Assigning the array is what sends the recomputed positions to the mesh. It has to come
		// after TransformSprites.
		mesh.vertices=vertices;
		
		if(playingAnimations.Count>0)
		{
			animTimeElapsed=Time.deltaTime;
			for(i=0; i<playingAnimations.Count; i++){
				tempSprite=(Sprite)playingAnimations[i];
				// StepAnim returning false means that animation is finished. Removing it shifts
				// later entries down one place, so i is stepped back to avoid skipping the next
				// sprite.
				if(!tempSprite.StepAnim(animTimeElapsed)){
					playingAnimations.Remove(tempSprite);
					i--;
				}
			}
			uvsChanged=true;
		}
		
		// A vertex count change sends UVs, colours and triangles together and clears all three
		// flags. Bounds are not recalculated on that frame.
		if(vertCountChanged)
		{
			mesh.uv=UVs;
			mesh.colors=colors;
			mesh.triangles=triIndices;
			vertCountChanged=false;
			uvsChanged=false;
			colorsChanged=false;
		}
		else 
		{
			if(uvsChanged){
				mesh.uv=UVs;
				uvsChanged=false;
			}
			if(colorsChanged){
				colorsChanged=false;
				mesh.colors=colors;
			}
			if(updateBounds || autoUpdateBounds){
				mesh.RecalculateBounds();
				updateBounds=false;
			}
		}
	}
}
