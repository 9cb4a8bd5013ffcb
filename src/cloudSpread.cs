/*
 * Resets every cloud particle's energy each frame to 0.5 plus its index mod 16, giving values 0.5
 * to 15.5 in a repeating pattern.
 */
using UnityEngine;

public class cloudSpread : MonoBehaviour
{
	
	
	void Start () {
	
	}
	
	void Update () 
	{
		ParticleEmitter PE;
		
		if(PE = GetComponent(typeof (ParticleEmitter)) as ParticleEmitter)
		{
			Particle[] particleArray = PE.particles;
 			int particleCount = particleArray.Length;
 		
		 	for (int i = 0; i < particleCount; i++) 
			{
			 	particleArray[i].energy = 0.5f;
			 	particleArray[i].energy += i % 16;
			}
	
		 	PE.particles = particleArray;
		}
		else 
		{
			Debug.LogError("ERROR cant find particle emitter on this cloud object");
		}
	}
	
	void LateUpdate()
	{
		// Runs the same reset again after all Update calls.
		Update();
	}
}
