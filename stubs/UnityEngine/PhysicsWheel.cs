// Stand-in for the engine's WheelCollider: ray-cast suspension spring, drive, brake, steer and grip from friction curves.
namespace UnityEngine {

public class WheelCollider : Collider {
	public Vector3 center = Vector3.zero;
	public float radius = 0.5f, suspensionDistance = 0.3f, mass = 1f;
	public float motorTorque, brakeTorque, steerAngle;
	public JointSpring suspensionSpring = new JointSpring { spring = 5500f, damper = 50f, targetPosition = 0f };
	public WheelFrictionCurve forwardFriction = DefaultCurve(), sidewaysFriction = DefaultCurve();

	internal bool grounded;
	internal WheelHit hit;
	internal float compression, wheelSpeed;	// wheelSpeed: tyre surface speed, m/s
	internal RaycastHit ray;

	static WheelFrictionCurve DefaultCurve() {
		return new WheelFrictionCurve { extremumSlip = 1f, extremumValue = 20000f, asymptoteSlip = 2f, asymptoteValue = 10000f, stiffness = 1f };
	}

	public float rpm { get { return wheelSpeed / (2f * Mathf.PI * Mathf.Max(radius, 0.01f)) * 60f; } }
	public bool GetGroundHit(out WheelHit hit) {
		hit = grounded ? this.hit : new WheelHit();
		return grounded;
	}

	internal Vector3 wCenter, cCenter;
	internal float cRadius;
	internal override bool ShapeDirty() { return center != cCenter || radius != cRadius; }
	internal override void Rebuild() {
		cCenter = center; cRadius = radius;
		wCenter = WorldPoint(center);
		wBounds = new Bounds(wCenter, Vector3.one * (2f * radius));
	}
	internal override bool IsSphere(out Vector3 c, out float r) { c = wCenter; r = radius; return true; }
	internal override Obb Box() { Obb b = base.Box(); b.c = wCenter; b.h = Vector3.one * radius; return b; }

	// First pass of a step: find the ground under the wheel.
	internal void Probe(Rigidbody rb) {
		Refresh(true);
		Transform t = transform;
		Vector3 up = t.up;
		float len = suspensionDistance + radius;
		grounded = Physics.Cast(wCenter, -up, len, ~0, rb, true, out ray);
		if (!grounded) { compression = 0f; hit = new WheelHit(); }
	}

	// Second pass: suspension, drive, brake and grip forces on the body (share = the body mass per grounded wheel).
	internal void Apply(Rigidbody rb, float share, float dt, bool moving) {
		Transform t = transform;
		Vector3 up = t.up;
		float r = Mathf.Max(radius, 0.01f);
		if (!grounded) {
			// a free wheel spins up under the motor and stops under the brake
			wheelSpeed += motorTorque / r / Mathf.Max(mass, 1f) * 0.1f * dt;
			if (brakeTorque > 0f) wheelSpeed = Mathf.MoveTowards(wheelSpeed, 0f, brakeTorque / r * dt);
			wheelSpeed = Mathf.Clamp(wheelSpeed * 0.995f, -80f, 80f);
			return;
		}
		// suspension
		float ext = ray.distance - radius;
		float c = suspensionDistance - ext;
		float cVel = Mathf.Clamp((c - compression) / dt, -5f, 5f);
		if (compression == 0f && c > 0f) cVel = Mathf.Min(cVel, 2f);
		compression = c;
		// spring and damper act on the travel as a fraction of suspensionDistance (0 = fully extended)
		JointSpring sp = suspensionSpring;
		float travel = Mathf.Max(suspensionDistance, 0.01f), k = sp.spring / travel;
		float f = k * (c - sp.targetPosition * travel) + sp.damper / travel * cVel;
		// some damping always, so the body settles
		f += 0.25f * 2f * Mathf.Sqrt(Mathf.Max(k, 1f) * share) * cVel;
		if (ext < 0f) f += -ext * k * 4f + share * Mathf.Max(cVel, 0f) / dt * 0.5f;	// bump stop
		f = Mathf.Max(f, 0f);

		Vector3 n = ray.normal;
		Vector3 fwd = Quaternion.AngleAxis(steerAngle, up) * t.forward;
		fwd = (fwd - n * Vector3.Dot(fwd, n)).normalized;
		Vector3 side = Vector3.Cross(n, fwd);
		Vector3 p = ray.point;
		Vector3 v = rb.GetPointVelocity(p);
		Rigidbody other = ray.collider.attachedRigidbody;
		if (other != null) v -= other.GetPointVelocity(p);
		float vl = Vector3.Dot(v, fwd), vs = Vector3.Dot(v, side);
		float load = f;

		// longitudinal: motor, then brake and rolling resistance that never reverse the wheel
		float fDrive = motorTorque / r;
		Vector3 g = rb.useGravity ? Physics.gravity : Vector3.zero;
		float fStop = -share * (vl / dt + Vector3.Dot(g, fwd));
		float brake = Mathf.Max(brakeTorque, 0f) / r + load * 0.015f;
		float fl = fDrive + Mathf.Clamp(fStop - fDrive, -brake, brake);
		float gripF = forwardFriction.Grip(0f) * load;
		float fSlip = 0f;
		if (Mathf.Abs(fl) > gripF) {
			// past the grip: the wheel spins (drive) or locks (brake)
			bool locking = brakeTorque / r > gripF && Mathf.Abs(fDrive) < brakeTorque / r;
			float excess = (Mathf.Abs(fl) - gripF) / Mathf.Max(gripF, 1f);
			float ws = locking ? 0f : vl + Mathf.Sign(fl) * Mathf.Min(excess * 4f + forwardFriction.extremumSlip, 30f);
			fSlip = vl - ws;
			fl = Mathf.Sign(fl) * forwardFriction.Grip(fSlip) * load;
			wheelSpeed = ws;
		}
		else wheelSpeed = vl;

		// lateral: cancel the side speed, up to the grip for that slip
		float gripS = sidewaysFriction.Grip(vs) * load;
		float want = -share * (vs / dt * 0.7f + Vector3.Dot(g, side));
		float fs = Mathf.Clamp(want, -gripS, gripS);

		if (moving) rb.AddForceAtPosition(up * f + fwd * fl + side * fs, p);
		hit.collider = ray.collider; hit.point = p; hit.normal = n; hit.forwardDir = fwd; hit.sidewaysDir = side;
		hit.force = f; hit.forwardSlip = fSlip; hit.sidewaysSlip = vs;
	}
}

}
