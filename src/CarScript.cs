using UnityEngine;

/// <summary>
/// Holds per-body tuning values and forwards this body's collisions and triggers to the player car
/// script.
/// </summary>
public class CarScript : MonoBehaviour {
	// offset in the parent (main car obj) this model should be placed
	public Vector3 inCarOffset;
	
	// truck spec
	public bool carIsTruck;
	
	// upgrade tune stuff
	public GameObject rearSpoiler;

	public bool tunePaint = true;
	public bool tuneSpoiler = true;
	public bool tuneDiff = true;
	public bool tuneTires = true;
	public float fixedSpoiler = 0.50f;
	public float fixedDiff = 0.55f;
	public int fixedTire = 1;
	public float DownForceMult = 1.0f;
	public float DragMult = 1.0f;
	public float FrontGripMult = 1.0f;
	public float RearGripMult = 1.0f;
	public float MassBonus = -90.0f;
	public float EngineTorque = 250.0f;

		
	// backfire fx game object children 
	public GameObject backFireFX;
	public GameObject backFireFX2;
	
	public Collider RoofCollider;
	public Collider BodyCollider;

	public Material WheelMaterial;

	[HideInInspector]
	public PlayerCar_Script playerCarScr;	// graph script for player


	public Vector3 frontWheelOffset;	// offset the position of the wheels
	public Vector3 rearWheelOffset;	// offset the position of the wheels
	public Vector3 bodyOffset;	// offset the position of the body
	public Vector3 rearSpoilerOffset;	// offset the position of the rear spoiler

	
	// list of materials to toggle on for ghost mode
	public Material[] ghost_materials;
	
	// store this cars sounds
	public AudioClip sound_engine_idle;	
	public AudioClip sound_engine_roar;	
	public AudioClip sound_engine_coast;	
	public AudioClip sound_bov;	
	public AudioClip sound_backfire1;	
	public AudioClip sound_backfire2;	
	public AudioClip sound_backfire3;	
	public AudioClip sound_backfire4;	
	
	public enum tireTypes
	{
		/// <summary>
		/// Tyre categories; the order sets the underlying values 0, 1 and 2.
		/// </summary>
		tire_slick,
		tire_road,
		tire_off_road
	};

	void Start()
	{
		if(playerCarScr == null)
			Debug.LogWarning("WARNING!!!!! CarScript does not know about PlayerCar_Script");
	}
	
	void OnCollisionEnter(Collision collision)
	{
		// playerCarScr must be assigned before any contact happens; all four handlers dereference
		// it.
		playerCarScr.OnCollisionEnter(collision);
	}

	void OnCollisionStay(Collision collision)
	{
		playerCarScr.OnCollisionStay(collision);
	}

	void OnTriggerEnter(Collider obj)
	{
		playerCarScr.OnTriggerEnter(obj);
		
	}

	void OnTriggerStay(Collider obj)
	{
		playerCarScr.OnTriggerStay(obj);
		
	}

    public void setupGhost()
    { 

    }
}
