// Stand-in for the engine's colliders (Collider, BoxCollider, SphereCollider, MeshCollider): world shapes, bounds, raycasts.
namespace UnityEngine {

// A world-space oriented box (centre, unit axes, half extents).
internal struct Obb {
	public Vector3 c, ax, ay, az, h;
	public Vector3 Axis(int i) { return i == 0 ? ax : i == 1 ? ay : az; }
	public float H(int i) { return i == 0 ? h.x : i == 1 ? h.y : h.z; }
	public Vector3 Local(Vector3 p) { Vector3 d = p - c; return new Vector3(Vector3.Dot(d, ax), Vector3.Dot(d, ay), Vector3.Dot(d, az)); }
	public Vector3 Corner(int i) {
		return c + ax * ((i & 1) != 0 ? h.x : -h.x) + ay * ((i & 2) != 0 ? h.y : -h.y) + az * ((i & 4) != 0 ? h.z : -h.z);
	}
	public Bounds Aabb() {
		Vector3 e = new Vector3(
			Mathf.Abs(ax.x) * h.x + Mathf.Abs(ay.x) * h.y + Mathf.Abs(az.x) * h.z,
			Mathf.Abs(ax.y) * h.x + Mathf.Abs(ay.y) * h.y + Mathf.Abs(az.y) * h.z,
			Mathf.Abs(ax.z) * h.x + Mathf.Abs(ay.z) * h.y + Mathf.Abs(az.z) * h.z);
		return new Bounds(c, e * 2f);
	}
	public Vector3 Closest(Vector3 p) {
		Vector3 q = Local(p);
		return c + ax * Mathf.Clamp(q.x, -h.x, h.x) + ay * Mathf.Clamp(q.y, -h.y, h.y) + az * Mathf.Clamp(q.z, -h.z, h.z);
	}
	// Ray entering the box from outside (no hit when the origin is inside).
	public bool Ray(Vector3 o, Vector3 d, float max, out float t, out Vector3 n) {
		t = 0; n = Vector3.zero;
		Vector3 lo = Local(o);
		Vector3 ld = new Vector3(Vector3.Dot(d, ax), Vector3.Dot(d, ay), Vector3.Dot(d, az));
		float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = -1; float sign = 0;
		for (int i = 0; i < 3; i++) {
			float oi = lo[i], di = ld[i], hi = H(i);
			if (Mathf.Abs(di) < 1e-9f) { if (oi < -hi || oi > hi) return false; continue; }
			float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
			float s = -1f;
			if (t1 > t2) { float x = t1; t1 = t2; t2 = x; s = 1f; }
			if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
			if (t2 < tmax) tmax = t2;
			if (tmin > tmax) return false;
		}
		if (axis < 0 || tmin < 0 || tmin > max) return false;
		t = tmin; n = Axis(axis) * sign;
		return true;
	}
}

public class Collider : Component {
	bool m_Enabled = true;
	public bool isTrigger;
	public PhysicMaterial sharedMaterial;
	/// <summary>
	/// The getter hands back sharedMaterial itself, unlike Unity, whose material getter returns a
	/// per-collider copy of the shared material.
	/// </summary>
	public PhysicMaterial material { get { return sharedMaterial; } set { sharedMaterial = value; } }
	public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

	// caches, keyed on this instance's id so a memberwise copy rebuilds its own
	internal int cacheId, cacheStamp = -1, rbVersion = -1, rbId;
	internal Rigidbody cacheRb;
	internal Vector3 cPos, cScale;
	internal Quaternion cRot;
	internal Bounds wBounds;

	public Rigidbody attachedRigidbody {
		get {
			if (rbVersion != Engine.worldVersion || rbId != GetInstanceID() || (cacheRb is object && !cacheRb)) {
				cacheRb = null;
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null) { cacheRb = rb; break; }
				}
				rbVersion = Engine.worldVersion; rbId = GetInstanceID();
			}
			return cacheRb;
		}
	}

	/// <summary>
	/// Bounds are rebuilt and returned whether or not the collider is enabled, unlike Unity, which
	/// gives an empty box for a disabled collider or an inactive object.
	/// </summary>
	public Bounds bounds { get { Refresh(true); return wBounds; } }

	public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
		hitInfo = new RaycastHit();
		Refresh(true);
		return RayHit(ray.origin, ray.direction, distance, ref hitInfo);
	}

	// Brings the world shape up to date; static colliders re-read their transform once per epoch
	// (a new frame, a change of the live set or of a collider's shape); forced for colliders that move.
	internal void Refresh(bool force) {
		int id = GetInstanceID();
		if (!force && cacheStamp == Physics.epoch && cacheId == id && !ShapeDirty()) return;
		Transform t = transform;
		Vector3 p = t.position, s = t.lossyScale; Quaternion r = t.rotation;
		if (cacheId != id || cacheStamp < 0 || !Same(p, cPos) || !Same(s, cScale) || r.x != cRot.x || r.y != cRot.y || r.z != cRot.z || r.w != cRot.w || ShapeDirty()) {
			cacheId = id; cPos = p; cScale = s; cRot = r;
			Rebuild();
		}
		cacheStamp = Physics.epoch;
	}
	static bool Same(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }

	internal virtual bool ShapeDirty() { return false; }
	internal virtual void Rebuild() { wBounds = new Bounds(cPos, Vector3.zero); }
	internal virtual bool RayHit(Vector3 o, Vector3 d, float max, ref RaycastHit hit) { return false; }
	// The collider as a box for contacts and overlaps (spheres answer through IsSphere).
	internal virtual Obb Box() { Obb b = new Obb(); b.c = cPos; b.ax = cRot * Vector3.right; b.ay = cRot * Vector3.up; b.az = cRot * Vector3.forward; return b; }
	internal virtual bool IsSphere(out Vector3 c, out float r) { c = Vector3.zero; r = 0; return false; }
	internal virtual bool IsMesh { get { return false; } }

	internal Vector3 WorldPoint(Vector3 local) { return cPos + cRot * Vector3.Scale(local, cScale); }
	internal Obb LocalBox(Vector3 center, Vector3 size) {
		Obb b = new Obb();
		b.c = WorldPoint(center);
		b.ax = cRot * Vector3.right; b.ay = cRot * Vector3.up; b.az = cRot * Vector3.forward;
		b.h = new Vector3(Mathf.Abs(size.x * cScale.x), Mathf.Abs(size.y * cScale.y), Mathf.Abs(size.z * cScale.z)) * 0.5f;
		return b;
	}
	internal float MaxScale() { return Mathf.Max(Mathf.Abs(cScale.x), Mathf.Max(Mathf.Abs(cScale.y), Mathf.Abs(cScale.z))); }
	internal bool HitFill(float t, Vector3 o, Vector3 d, Vector3 n, ref RaycastHit hit) {
		hit.distance = t; hit.point = o + d * t; hit.normal = n.normalized; hit.m_Collider = this;
		return true;
	}
}

public class BoxCollider : Collider {
	Vector3 m_Center = Vector3.zero, m_Size = Vector3.one;
	public Vector3 center { get { return m_Center; } set { m_Center = value; Physics.epoch++; } }
	public Vector3 size { get { return m_Size; } set { m_Size = value; Physics.epoch++; } }
	internal Obb wBox;
	internal Vector3 cCenter, cSize;
	internal override bool ShapeDirty() { return center != cCenter || size != cSize; }
	internal override void Rebuild() { cCenter = center; cSize = size; wBox = LocalBox(center, size); wBounds = wBox.Aabb(); }
	internal override Obb Box() { return wBox; }
	internal override bool RayHit(Vector3 o, Vector3 d, float max, ref RaycastHit hit) {
		float t; Vector3 n;
		return wBox.Ray(o, d, max, out t, out n) && HitFill(t, o, d, n, ref hit);
	}
}

public class SphereCollider : Collider {
	Vector3 m_Center = Vector3.zero; float m_Radius = 0.5f;
	public Vector3 center { get { return m_Center; } set { m_Center = value; Physics.epoch++; } }
	public float radius { get { return m_Radius; } set { m_Radius = value; Physics.epoch++; } }
	internal Vector3 wCenter, cCenter;
	internal float wRadius, cRadius;
	internal override bool ShapeDirty() { return center != cCenter || radius != cRadius; }
	internal override void Rebuild() {
		cCenter = center; cRadius = radius;
		wCenter = WorldPoint(center); wRadius = radius * MaxScale();
		wBounds = new Bounds(wCenter, Vector3.one * (2f * wRadius));
	}
	internal override bool IsSphere(out Vector3 c, out float r) { c = wCenter; r = wRadius; return true; }
	internal override Obb Box() { Obb b = base.Box(); b.c = wCenter; b.h = Vector3.one * wRadius; return b; }
	internal override bool RayHit(Vector3 o, Vector3 d, float max, ref RaycastHit hit) {
		Vector3 m = o - wCenter;
		float b = Vector3.Dot(m, d), c = Vector3.Dot(m, m) - wRadius * wRadius;
		if (c <= 0f) return false;	// origin inside
		float disc = b * b - c;
		if (disc < 0f || b > 0f) return false;
		float t = -b - Mathf.Sqrt(disc);
		if (t < 0f || t > max) return false;
		return HitFill(t, o, d, o + d * t - wCenter, ref hit);
	}
}

public class MeshCollider : Collider {
	Mesh m_Mesh;
	public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; Physics.epoch++; } }
	public Mesh mesh { get { return m_Mesh; } set { sharedMesh = value; } }
	/// <summary>
	/// convex is stored but never read, so RayHit always tests the mesh's own triangles, whereas
	/// Unity tests queries on a convex MeshCollider against its convex hull.
	/// </summary>
	public bool convex;
	// world triangles: 3 corners each, with unit front-face normals (Cross(b - a, c - a));
	// held in a plain object so a copy made by Instantiate shares it until it rebuilds its own
	internal sealed class Tris { public Vector3[] tri = new Vector3[0], nor = new Vector3[0]; }
	internal Tris tris = new Tris();
	internal Vector3[] wTri { get { return tris.tri; } }
	internal Vector3[] wNorm { get { return tris.nor; } }
	internal Obb wBox;
	internal Mesh cMesh; internal int cVersion = -1;

	internal override bool IsMesh { get { return true; } }
	internal override bool ShapeDirty() { return !ReferenceEquals(sharedMesh, cMesh) || (sharedMesh is object && sharedMesh.version != cVersion); }
	internal override void Rebuild() {
		cMesh = sharedMesh; cVersion = sharedMesh is object ? sharedMesh.version : -1;
		if (sharedMesh is null) { tris = new Tris(); wBox = LocalBox(Vector3.zero, Vector3.zero); wBounds = new Bounds(cPos, Vector3.zero); return; }
		Vector3[] v = sharedMesh.vertices; int[] tr = sharedMesh.triangles;
		Vector3[] wv = new Vector3[v.Length];
		Bounds b = new Bounds(v.Length > 0 ? WorldPoint(v[0]) : cPos, Vector3.zero);
		for (int i = 0; i < v.Length; i++) { wv[i] = WorldPoint(v[i]); b.Encapsulate(wv[i]); }
		int n = tr.Length / 3;
		Vector3[] tri = new Vector3[n * 3], nor = new Vector3[n];
		for (int i = 0; i < n; i++) {
			Vector3 a = wv[tr[i * 3]], bb = wv[tr[i * 3 + 1]], c = wv[tr[i * 3 + 2]];
			tri[i * 3] = a; tri[i * 3 + 1] = bb; tri[i * 3 + 2] = c;
			nor[i] = Vector3.Cross(bb - a, c - a).normalized;
		}
		tris = new Tris { tri = tri, nor = nor }; wBounds = b;
		Bounds lb = sharedMesh.bounds;
		wBox = LocalBox(lb.center, lb.size);
	}
	internal override Obb Box() { return wBox; }
	internal override bool RayHit(Vector3 o, Vector3 d, float max, ref RaycastHit hit) {
		float best = max; int bi = -1;
		Vector3[] tri = wTri, nor = wNorm;
		for (int i = 0; i < nor.Length; i++) {
			if (Vector3.Dot(nor[i], d) >= 0f) continue;	// front faces only
			Vector3 a = tri[i * 3], e1 = tri[i * 3 + 1] - a, e2 = tri[i * 3 + 2] - a;
			Vector3 p = Vector3.Cross(d, e2);
			float det = Vector3.Dot(e1, p);
			if (Mathf.Abs(det) < 1e-12f) continue;
			float inv = 1f / det;
			Vector3 s = o - a;
			float u = Vector3.Dot(s, p) * inv;
			if (u < 0f || u > 1f) continue;
			Vector3 q = Vector3.Cross(s, e1);
			float v = Vector3.Dot(d, q) * inv;
			if (v < 0f || u + v > 1f) continue;
			float t = Vector3.Dot(e2, q) * inv;
			if (t < 0f || t > best) continue;
			best = t; bi = i;
		}
		if (bi < 0) return false;
		hit.triangleIndex = bi;
		return HitFill(best, o, d, nor[bi], ref hit);
	}
}

}
