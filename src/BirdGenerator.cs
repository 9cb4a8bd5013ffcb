/*
 * Spawns prefab birds when something enters this object's trigger, flies each straight to a random
 * point near TargetPos, then destroys itself. OnTriggerEnter starts SpawnBirds, which creates one
 * bird per frame into the birds list, and Update moves the listed birds and removes those that
 * arrive. The activated flag gates Update and blocks re-triggering, and once the list empties the
 * generator's GameObject is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BirdGenerator : MonoBehaviour
{
	public Transform SpawnPos;
	public Transform TargetPos;
	public GameObject birdPrefab;
	public AnimationClip animClip;	// the anim clip to play on the bird

	public float spawnRadius = 3.0f;
	public int numSpawn = 1;
	public float targetRadius = 5.0f;
	public float speed = 8.0f;
	public float animRate = 1.0f;	// the speed to play the anim clip
	
	private bool activated = false;
	
	private List<Bird> birds = new List<Bird>();	// keep track of all birds
	
	public class Bird
	{
		public GameObject bird;
		public Vector3 targetPos;
		public float speed;
		public bool deleteMe;
		
		public void initBird(GameObject b, Vector3 targ, float spd)
		{
			bird = b;
			targetPos = targ;
			speed = spd;
		}
	}	
	
	/// <summary>
	/// Destroys the whole GameObject when a required reference is missing or numSpawn is below one,
	/// so nothing can spawn.
	/// </summary>
	void Start () 
	{
		if(SpawnPos == null || TargetPos == null || birdPrefab == null || numSpawn < 1)
		{
			Debug.LogWarning("BirdGenerator() has null data, destroying self");
			GameObject.Destroy(gameObject);
			return;
		}	
	}
	
	void Update()
	{
		if(activated)
		{
			foreach(Bird b in birds)
			{
				Vector3 dir = b.targetPos - b.bird.transform.position;
				// A squared distance under 0.5 means within about 0.71 units of the target; the
				// bird still moves this frame and is removed below.
				if(dir.sqrMagnitude < 0.5f)
					b.deleteMe = true;
				b.bird.transform.Translate(dir.normalized* b.speed * Time.deltaTime, Space.World);
			}

			bool allDone = true;
			// Walks backwards so RemoveAt does not shift entries not yet visited.
			for(int i =birds.Count-1; i>=0; i--)
			{
				if(birds[i].deleteMe)
				{
					GameObject.Destroy(birds[i].bird);
					birds.RemoveAt(i);
				}
				else
				{
					allDone = false;
				}
			}
			
			if(allDone)
			{
				GameObject.Destroy(gameObject);
			}
		}
	}
	
	IEnumerator SpawnBirds()
	{
		// Set before the first yield, so a second trigger entering during spawning cannot start
		// another run.
		activated = true;

		for(int i=0; i<numSpawn; ++i)
		{
			var startPos = SpawnPos.position;
			var endPos = TargetPos.position;
			
			// add offs for randomness
			startPos.x += Random.Range(-spawnRadius, spawnRadius);
			startPos.y += Random.Range(-spawnRadius, spawnRadius);
			startPos.z += Random.Range(-spawnRadius, spawnRadius);
			
			endPos.x += Random.Range(-targetRadius, targetRadius);
			endPos.y += Random.Range(-targetRadius, targetRadius);
			endPos.z += Random.Range(-targetRadius, targetRadius);
			
			Vector3 move = (endPos - startPos).normalized;
	
			GameObject bird = GameObject.Instantiate(birdPrefab, startPos, Quaternion.identity) as GameObject;
			if(bird != null)
			{				
				bird.transform.forward = move;	// face target
	
				Bird brd = new Bird();
				if(brd != null)
				{
					// Each bird's speed varies by up to 20 percent; for example, speed 8 gives 6.4
					// to 9.6 units per second.
					brd.initBird(bird, endPos, speed * Random.Range(0.8f, 1.2f));
				}

				// setup bird's animation
				Animation anim = bird.GetComponentInChildren<Animation>();
				if(anim != null && animClip != null)
				{
					var animSpeed = animRate * Random.Range(0.8f, 1.2f);
					string aName = animClip.name;
					// Falls back to the name Take001 when the clip has no name.
					if(aName == null || aName == string.Empty)
						aName = "Take001";
					anim[aName].speed = animSpeed;
					Debug.Log("set bird anim rate = " + animSpeed);
				}
				birds.Add(brd);
			}

			yield return null;
		}

			
	}	

	public void OnTriggerEnter(Collider obj)
	{
		if(!activated)
		{
			if(SpawnPos == null || TargetPos == null || birdPrefab == null)
			{
				GameObject.Destroy(gameObject);
				return;
			}

			StartCoroutine("SpawnBirds");
		}
	}
	
	void OnDrawGizmos()
	{
		if(SpawnPos == null || TargetPos == null)
			return;
		// Red marks a missing prefab; otherwise the spawn sphere is blue and the line and target
		// sphere are cyan.
		if(birdPrefab == null)
			Gizmos.color = Color.red;
		else
			Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere(SpawnPos.position, spawnRadius);
		if(birdPrefab != null)
			Gizmos.color = Color.cyan;
		Gizmos.DrawLine(SpawnPos.position, TargetPos.position);
		Gizmos.DrawWireSphere(TargetPos.position, targetRadius);
	}
}
