// Stand-in for the engine's legacy particles (ParticleEmitter, ParticleAnimator, ParticleRenderer, Particle): state only.
using System.Collections.Generic;

namespace UnityEngine {

public struct Particle {
	public Vector3 position;
	public Vector3 velocity;
	public float energy;
	public float size;
	public float rotation;
	public float angularVelocity;
	public Color color;
}

public class ParticleEmitter : Component {
	/// <summary>
	/// In this stub, emit and the emission settings are only stored, and nothing spawns particles;
	/// Unity's legacy emitter creates them each frame while emit is true.
	/// </summary>
	public bool emit = true;
	public bool enabled = true;
	public float minSize = 0.1f, maxSize = 0.1f;
	public float minEnergy = 3f, maxEnergy = 3f;
	public float minEmission = 50f, maxEmission = 50f;
	public Vector3 worldVelocity, localVelocity, rndVelocity;
	public float angularVelocity;
	Particle[] m_particles = new Particle[0];

	public ParticleEmitter() { }

	public Particle[] particles {
		get { return (Particle[])m_particles.Clone(); }
		set { m_particles = value == null ? new Particle[0] : (Particle[])value.Clone(); }
	}

	// moves and ages the particles by t seconds, dropping the dead ones
	public void Simulate(float t) {
		List<Particle> l = new List<Particle>();
		foreach (Particle p in m_particles) {
			Particle q = p;
			q.position += q.velocity * t; q.rotation += q.angularVelocity * t; q.energy -= t;
			if (q.energy > 0f) l.Add(q);
		}
		m_particles = l.ToArray();
	}
}

public sealed class ParticleAnimator : Component {
	public Vector3 worldRotationAxis, localRotationAxis, rndForce, force;
	public float sizeGrow, damping = 1f;
	public ParticleAnimator() { }
}

public class ParticleRenderer : Renderer {
	public ParticleRenderer() { }
}
}
