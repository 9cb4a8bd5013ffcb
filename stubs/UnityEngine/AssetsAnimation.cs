// Stand-in for the engine's legacy Animation, AnimationClip and AnimationState: state only.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

public sealed class AnimationClip : Object {
	public float length;
	public WrapMode wrapMode;
	public AnimationClip() { }
}

public sealed class AnimationState {
	internal Animation owner;
	public string name;
	public AnimationClip clip;
	public float speed = 1f;
	public float time;
	public float weight;
	public bool enabled;
	public int layer;
	public WrapMode wrapMode;
	public float length { get { return clip != null ? clip.length : 0f; } }
	internal AnimationState CopyFor(Animation a) { AnimationState s = (AnimationState)MemberwiseClone(); s.owner = a; return s; }
}

public sealed class Animation : Behaviour, IEnumerable {
	public AnimationClip clip;
	public WrapMode wrapMode;
	List<AnimationState> states = new List<AnimationState>();

	public Animation() { }

	// a copy made by Instantiate gets its own states on first use
	List<AnimationState> States() {
		if (states == null) states = new List<AnimationState>();
		if (states.Count > 0 && !ReferenceEquals(states[0].owner, this)) {
			List<AnimationState> l = new List<AnimationState>();
			foreach (AnimationState s in states) l.Add(s.CopyFor(this));
			states = l;
		}
		if (clip != null && Find(clip.name) == null) AddClip(clip, clip.name);
		return states;
	}
	AnimationState Find(string name) {
		foreach (AnimationState s in states) if (s.name == name) return s;
		return null;
	}

	public AnimationState this[string name] { get { States(); return Find(name); } }
	public void AddClip(AnimationClip c, string newName) {
		States();
		AnimationState s = Find(newName);
		if (s == null) { s = new AnimationState(); s.owner = this; s.name = newName; states.Add(s); }
		s.clip = c;
		s.wrapMode = c != null ? c.wrapMode : WrapMode.Default;
	}

	public bool Play() { return clip != null && Play(clip.name); }
	public bool Play(PlayMode mode) { return Play(); }
	public bool Play(string name) {
		AnimationState s = this[name];
		if (s == null) return false;
		// Stops every other state, whatever its layer or the mode passed in; in Unity,
		// StopSameLayer leaves other layers playing.
		foreach (AnimationState o in states) if (o != s) { o.enabled = false; o.weight = 0f; }
		// Only flags the state; time never advances here, unlike Unity, which plays the clip over
		// frames.
		s.enabled = true; s.weight = 1f;
		return true;
	}
	public bool Play(string name, PlayMode mode) { return Play(name); }
	public void Stop() { foreach (AnimationState s in States()) { s.enabled = false; s.time = 0f; } }
	public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }

	public IEnumerator GetEnumerator() { return States().ToArray().GetEnumerator(); }
}
}
