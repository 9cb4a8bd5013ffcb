// Stand-in for the engine's legacy particles (ParticleEmitter, ParticleAnimator, ParticleRenderer, Particle): state only.
using System.Collections.Generic;

namespace UnityEngine {

public struct Particle {
	public Vector3 position;
	public Vector3 velocity;
	public float energy;
	public float startEnergy;
	public float size;
	public float rotation;
	public float angularVelocity;
	public Color color;
}

public class ParticleEmitter : Component {
	public bool emit = true;
	public bool enabled = true;
	public float minSize = 0.1f, maxSize = 0.1f;
	public float minEnergy = 3f, maxEnergy = 3f;
	public float minEmission = 50f, maxEmission = 50f;
	public float emitterVelocityScale = 0.05f;
	public Vector3 worldVelocity, localVelocity, rndVelocity;
	public bool useWorldSpace = true;
	public bool rndRotation;
	public float angularVelocity, rndAngularVelocity;
	Particle[] m_particles = new Particle[0];
	System.Random rnd = new System.Random(1);	// apart from the game's seeded Random

	public ParticleEmitter() { }

	public Particle[] particles {
		get { return (Particle[])m_particles.Clone(); }
		set { m_particles = value == null ? new Particle[0] : (Particle[])value.Clone(); }
	}
	public int particleCount { get { return m_particles.Length; } }

	float Between(float a, float b) { return a + (b - a) * (float)rnd.NextDouble(); }
	public void Emit() { Emit((int)Between(minEmission, maxEmission)); }
	public void Emit(int count) {
		for (int i = 0; i < count; i++) {
			Vector3 v = worldVelocity + transform.TransformDirection(localVelocity)
				+ Vector3.Scale(rndVelocity, new Vector3(Between(-1f, 1f), Between(-1f, 1f), Between(-1f, 1f)));
			Emit(transform.position, v, Between(minSize, maxSize), Between(minEnergy, maxEnergy), Color.white);
		}
	}
	public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) {
		List<Particle> l = new List<Particle>(m_particles);
		Particle p = new Particle();
		p.position = pos; p.velocity = velocity; p.size = size; p.energy = p.startEnergy = energy; p.color = color;
		p.angularVelocity = angularVelocity;
		l.Add(p);
		m_particles = l.ToArray();
	}
	public void ClearParticles() { m_particles = new Particle[0]; }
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
	public bool doesAnimateColor = true;
	public Vector3 worldRotationAxis, localRotationAxis, rndForce, force;
	public float sizeGrow, damping = 1f;
	public bool autodestruct;
	public Color[] colorAnimation = new Color[5];
	public ParticleAnimator() { }
}

public class ParticleRenderer : Renderer {
	public float lengthScale = 2f, velocityScale, cameraVelocityScale, maxParticleSize = 0.25f;
	public ParticleRenderer() { }
}
}
