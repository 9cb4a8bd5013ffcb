// Stand-in for the engine's Rigidbody: mass, forces, drag, inertia from its colliders' box, constraints; moved by Physics.Simulate.
namespace UnityEngine {

public class Rigidbody : Component {
	public float mass = 1f, drag = 0f, angularDrag = 0.05f;
	public bool useGravity = true, isKinematic, detectCollisions = true;
	internal Vector3 m_Velocity, m_AngularVelocity;
	public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; sleeping = false; } }
	public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; sleeping = false; } }
	public RigidbodyConstraints constraints;
	public float maxAngularVelocity = 7f, sleepVelocity = 0.14f, sleepAngularVelocity = 0.14f;

	internal bool sleeping, comSet;
	internal Vector3 com, inertiaUnit = Vector3.one;
	internal int massVersion = -1, massId;
	// accumulated this step: accelerations and velocity changes
	internal Vector3 accLin, accAng, dLin, dAng;

	public Vector3 centerOfMass { get { UpdateMass(); return com; } set { com = value; comSet = true; } }
	public Vector3 worldCenterOfMass { get { UpdateMass(); return transform.position + transform.rotation * com; } }
	/// <summary>
	/// Writes the transform at once, in this stub; in Unity, setting Rigidbody.position teleports
	/// the body, and the transform follows only after the next physics step.
	/// </summary>
	public Vector3 position { get { return transform.position; } set { transform.position = value; } }
	public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

	public void WakeUp() { sleeping = false; }

	public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
		sleeping = false;
		switch (mode) {
			case ForceMode.Force: accLin += force / mass; break;
			case ForceMode.Acceleration: accLin += force; break;
			case ForceMode.Impulse: dLin += force / mass; break;
			default: dLin += force; break;
		}
	}
	public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }

	public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) {
		sleeping = false;
		switch (mode) {
			case ForceMode.Force: accAng += InvInertia(torque); break;
			case ForceMode.Acceleration: accAng += torque; break;
			case ForceMode.Impulse: dAng += InvInertia(torque); break;
			default: dAng += torque; break;
		}
	}
	public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddTorque(new Vector3(x, y, z), mode); }
	public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.rotation * torque, mode); }
	public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddRelativeTorque(new Vector3(x, y, z), mode); }

	// Force at a world point: the force on the centre of mass plus its torque (the mode scales both alike).
	public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) {
		AddForce(force, mode);
		Vector3 torque = Vector3.Cross(position - worldCenterOfMass, force);
		if (mode == ForceMode.Acceleration) { accAng += InvInertia(torque) * mass; sleeping = false; }
		else if (mode == ForceMode.VelocityChange) { dAng += InvInertia(torque) * mass; sleeping = false; }
		else AddTorque(torque, mode);
	}

	public Vector3 GetPointVelocity(Vector3 worldPoint) {
		return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);
	}

	// world-space inverse inertia times a vector
	internal Vector3 InvInertia(Vector3 v) {
		UpdateMass();
		Quaternion r = transform.rotation;
		Vector3 l = Quaternion.Inverse(r) * v, i = Inertia();
		l = new Vector3(i.x > 0 ? l.x / i.x : 0, i.y > 0 ? l.y / i.y : 0, i.z > 0 ? l.z / i.z : 0);
		return r * l;
	}

	// Centre of mass and inertia from the box around the body's own colliders (wheels and triggers left out).
	internal void UpdateMass() {
		if (massVersion == Engine.worldVersion && massId == GetInstanceID()) return;
		massVersion = Engine.worldVersion; massId = GetInstanceID();
		Transform t = transform;
		Quaternion inv = Quaternion.Inverse(t.rotation);
		Vector3 p = t.position;
		bool any = false; Bounds b = new Bounds();
		foreach (Collider c in GetComponentsInChildren<Collider>()) {
			if (c is WheelCollider || c.isTrigger || c.attachedRigidbody != this) continue;
			c.Refresh(true);
			Obb o = c.Box();
			for (int i = 0; i < 8; i++) {
				Vector3 lp = inv * (o.Corner(i) - p);
				if (!any) { b = new Bounds(lp, Vector3.zero); any = true; } else b.Encapsulate(lp);
			}
		}
		if (!comSet) com = any ? b.center : Vector3.zero;
		Vector3 s = any ? b.size : Vector3.one;
		// In this stub the inertia is that of a solid box the size of the colliders' combined
		// local bounds, diagonal in the body's own axes; Unity derives the tensor and its rotation
		// from each collider's shape.
		inertiaUnit = new Vector3(s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y) / 12f;
		inertiaUnit = Vector3.Max(inertiaUnit, Vector3.one * 0.01f);
	}
	internal Vector3 Inertia() { return inertiaUnit * mass; }
}

}
