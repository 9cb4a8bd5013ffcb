// Stand-in for the engine's audio: AudioClip, AudioSource, AudioListener (state only, no sound).
namespace UnityEngine {

public enum AudioRolloffMode { Logarithmic, Linear, Custom }

public sealed class AudioClip : Object {
	int m_samples, m_frequency = 44100;
	public AudioClip() { }
	public float length { get { return m_frequency > 0 ? (float)m_samples / m_frequency : 0f; } }
	public bool isReadyToPlay { get { return true; } }
	// as the engine's: a clip of lengthSamples per channel at frequency (the host makes silent placeholders with it)
	public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) {
		AudioClip c = new AudioClip();
		c.name = name; c.m_samples = lengthSamples; c.m_frequency = frequency;
		return c;
	}
}

public sealed class AudioSource : Behaviour {
	public AudioClip clip;
	public float volume = 1f;
	public float pitch = 1f;
	public bool loop;
	public int priority = 128;
	public float maxDistance = 500f;
	public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
	bool playing, paused;
	float playTime, startTime;	// position in the clip when (re)started, and the game time then

	public AudioSource() { }

	// playing until the clip's end (at this pitch) unless looping
	public float time {
		get {
			if (!playing) return 0f;
			float t = paused ? playTime : playTime + (Time.time - startTime) * Mathf.Abs(pitch);
			float len = clip != null ? clip.length : 0f;
			return len > 0f ? (loop ? t % len : Mathf.Min(t, len)) : 0f;
		}
		set { playTime = value; startTime = Time.time; }
	}

	public bool isPlaying { get { return playing && !paused && (loop || clip != null && time < clip.length); } }
	public void Play() {
		if (paused) { paused = false; startTime = Time.time; return; }
		playing = true; playTime = 0f; startTime = Time.time;
	}
	public void Play(ulong delay) { Play(); }
	public void Stop() { playing = false; paused = false; playTime = 0f; }
	public void Pause() { if (playing && !paused) { playTime = time; paused = true; } }
}

public sealed class AudioListener : Behaviour {
	public AudioListener() { }
}
}
