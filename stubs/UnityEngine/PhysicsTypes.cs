// Stand-in for the engine's small physics types: hits, contacts, springs, friction curves, materials, layers, enums.
namespace UnityEngine {

public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

public enum RigidbodyConstraints {
	None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
	FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
	FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
}

public struct RaycastHit {
	public Vector3 point;
	public Vector3 normal;
	public float distance;
	public int triangleIndex;
	internal Collider m_Collider;
	public Collider collider { get { return m_Collider; } }
	public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
	public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
}

public struct WheelHit {
	public Collider collider;
	public Vector3 point;
	public Vector3 normal;
	public Vector3 forwardDir;
	public Vector3 sidewaysDir;
	public float force;
	public float forwardSlip;
	public float sidewaysSlip;
}

public struct WheelFrictionCurve {
	public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness;
	// Grip factor for a slip, 1 at the extremum (the curve's values only shape it), times stiffness.
	internal float Grip(float slip) {
		slip = Mathf.Abs(slip);
		float ev = extremumValue != 0 ? extremumValue : 1f, g;
		if (slip <= extremumSlip) g = 1f;
		else if (slip >= asymptoteSlip || asymptoteSlip <= extremumSlip) g = asymptoteValue / ev;
		else g = Mathf.Lerp(1f, asymptoteValue / ev, (slip - extremumSlip) / (asymptoteSlip - extremumSlip));
		return Mathf.Max(0f, g) * stiffness;
	}
}

public struct JointSpring {
	public float spring, damper, targetPosition;
}

public struct ContactPoint {
	internal Vector3 m_Point, m_Normal;
	/// <summary>
	/// The two colliders stay internal in this stub; Unity exposes them as thisCollider and
	/// otherCollider.
	/// </summary>
	internal Collider m_This, m_Other;
	public Vector3 point { get { return m_Point; } }
	public Vector3 normal { get { return m_Normal; } }
}

public class Collision {
	internal Collider m_Collider;
	internal Vector3 m_RelativeVelocity;
	internal ContactPoint[] m_Contacts;
	public Collider collider { get { return m_Collider; } }
	public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
	public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
	public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
	public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
	public ContactPoint[] contacts { get { return m_Contacts; } }
}

public class PhysicMaterial : Object {
	public float dynamicFriction = 0.6f, staticFriction = 0.6f, bounciness = 0f;
	public PhysicMaterial() { }
	public PhysicMaterial(string name) { this.name = name; }
}

public struct LayerMask {
	int m_Mask;
	public int value { get { return m_Mask; } set { m_Mask = value; } }
	public static implicit operator int(LayerMask m) { return m.m_Mask; }
	public static implicit operator LayerMask(int i) { LayerMask m = new LayerMask(); m.m_Mask = i; return m; }

	// Host side: the 32 layer names (the engine's defaults in 0, 1, 2, 4, 5; the host fills the rest).
	public static string[] layerNames = {
		"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

	public static int NameToLayer(string name) {
		if (string.IsNullOrEmpty(name)) return -1;
		for (int i = 0; i < layerNames.Length; i++) if (layerNames[i] == name) return i;
		return -1;
	}
}

}
