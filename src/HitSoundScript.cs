/*
 * Plays sound_land through a temporary AudioSource child whenever a collision's relative speed
 * exceeds 1, then destroys that child 0.1 seconds after the clip ends.
 */
using UnityEngine;

public class HitSoundScript : MonoBehaviour 
{ 
	public AudioClip sound_land;  
	private float pitch_random;  
	private float impact_threshold = 1.0f;  
	private float base_volume = 2.0f; 
	
	private string debug_text_hit = "impact";

	void Update() { 

	} 

	void OnCollisionEnter (Collision collision) { 
		print (debug_text_hit); 
		// A relative speed of exactly 1.0 or lower plays nothing, though impact is still printed.
		if (collision.relativeVelocity.magnitude > impact_threshold) { 
		PlaySoundOneShot(sound_land, transform);
			} 
		} 
	
	// create new 'one shot' audio source and then delete the game object it is attached to
	void PlaySoundOneShot(AudioClip sound,Transform tf)
	{
		GameObject one_shot_audio = new GameObject("Temporary GameObject (Sound)");
	
		AudioSource new_sound = one_shot_audio.AddComponent<AudioSource>();		
		new_sound.clip = sound;
		new_sound.volume = base_volume;
		new_sound.pitch = 1.0f;

		one_shot_audio.transform.parent = tf;
		one_shot_audio.transform.position = tf.position;
		
		new_sound.Play();	
		
		// sound must be non-null, since its length sets the destroy delay.
		Destroy(one_shot_audio, (sound.length + 0.1f)  );
	}
	
} 
