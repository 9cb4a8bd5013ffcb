// Stand-in for the engine's Physics: raycasts, the fixed-step simulation of rigidbodies and wheels, contacts, trigger and collision messages.
using System.Collections.Generic;

namespace UnityEngine {

public static class Physics {
	public const int DefaultRaycastLayers = ~4;
	public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
	public static float bounceThreshold = 2f;

	internal static int epoch;
	static int lastWorld = -1, lastFrame = -1;
	static Collider[] cols = new Collider[0];	// live colliders other than wheels
	static Rigidbody[] rbOf = new Rigidbody[0];	// their bodies
	static Rigidbody[] bodies = new Rigidbody[0];
	static WheelCollider[] wheels = new WheelCollider[0];
	static readonly Dictionary<Rigidbody, List<Collider>> bodyCols = new Dictionary<Rigidbody, List<Collider>>();
	static readonly List<Collider> triggers = new List<Collider>();
	static float[] bmin = new float[0], bmax = new float[0];	// static colliders' world bounds, 3 floats each
	static int boundsEpoch = -1;

	// Lists follow the live set; static shapes are re-read once per epoch (a new frame, a change of the
	// live set or of a collider's shape); colliders on a rigidbody are re-read on every use.
	static void Sync() {
		if (lastWorld != Engine.worldVersion) {
			lastWorld = Engine.worldVersion; epoch++;
			var cl = new List<Collider>(); var wl = new List<WheelCollider>();
			bodyCols.Clear();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider))) {
				Collider c = (Collider)o;
				if (c is WheelCollider w) wl.Add(w); else cl.Add(c);
				Rigidbody rb = c.attachedRigidbody;
				if (rb != null) {
					if (!bodyCols.TryGetValue(rb, out List<Collider> l)) bodyCols[rb] = l = new List<Collider>();
					l.Add(c);
				}
			}
			cols = cl.ToArray(); wheels = wl.ToArray();
			rbOf = new Rigidbody[cols.Length];
			for (int i = 0; i < cols.Length; i++) rbOf[i] = cols[i].attachedRigidbody;
			Object[] bs = Object.FindObjectsOfType(typeof(Rigidbody));
			bodies = new Rigidbody[bs.Length];
			for (int i = 0; i < bs.Length; i++) bodies[i] = (Rigidbody)bs[i];
		}
		if (lastFrame != Time.frameCount) { lastFrame = Time.frameCount; epoch++; }
		if (boundsEpoch == epoch) return;
		if (bmin.Length != cols.Length * 3) { bmin = new float[cols.Length * 3]; bmax = new float[cols.Length * 3]; }
		for (int i = 0; i < cols.Length; i++) {
			Collider c = cols[i];
			if (rbOf[i] is object || c.destroyed) {
				for (int a = 0; a < 3; a++) { bmin[i * 3 + a] = float.MaxValue; bmax[i * 3 + a] = float.MinValue; }
				continue;
			}
			c.Refresh(false);
			Vector3 mn = c.wBounds.min, mx = c.wBounds.max;
			bmin[i * 3] = mn.x; bmin[i * 3 + 1] = mn.y; bmin[i * 3 + 2] = mn.z;
			bmax[i * 3] = mx.x; bmax[i * 3 + 1] = mx.y; bmax[i * 3 + 2] = mx.z;
		}
		boundsEpoch = epoch;
	}
	static bool Near(int i, Vector3 mn, Vector3 mx) {
		int k = i * 3;
		return bmin[k] <= mx.x && bmax[k] >= mn.x && bmin[k + 1] <= mx.y && bmax[k + 1] >= mn.y && bmin[k + 2] <= mx.z && bmax[k + 2] >= mn.z;
	}

	// ---- raycasts ----
	public static bool Raycast(Vector3 origin, Vector3 direction) { RaycastHit h; return Cast(origin, direction, Mathf.Infinity, DefaultRaycastLayers, null, false, out h); }
	public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit h; return Cast(origin, direction, distance, DefaultRaycastLayers, null, false, out h); }
	public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { RaycastHit h; return Cast(origin, direction, distance, layerMask, null, false, out h); }
	public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Cast(origin, direction, Mathf.Infinity, DefaultRaycastLayers, null, false, out hitInfo); }
	public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Cast(origin, direction, distance, DefaultRaycastLayers, null, false, out hitInfo); }
	public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return Cast(origin, direction, distance, layerMask, null, false, out hitInfo); }
	public static bool Raycast(Ray ray) { return Raycast(ray.origin, ray.direction); }
	public static bool Raycast(Ray ray, float distance) { return Raycast(ray.origin, ray.direction, distance); }
	public static bool Raycast(Ray ray, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, distance, layerMask); }
	public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo); }
	public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray.origin, ray.direction, out hitInfo, distance); }
	public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask); }

	// Nearest hit along the ray; triggers are hit unless skipped (as the engine of that time did), wheels never.
	internal static bool Cast(Vector3 o, Vector3 dir, float max, int mask, Rigidbody ignore, bool skipTriggers, out RaycastHit hit) {
		hit = new RaycastHit();
		Sync();
		float len = dir.magnitude;
		if (len < 1e-9f || max <= 0f) return false;
		Vector3 d = dir / len;
		Vector3 inv = new Vector3(1f / d.x, 1f / d.y, 1f / d.z);
		bool found = false; float best = max;
		for (int i = 0; i < cols.Length; i++) {
			Rigidbody rb = rbOf[i];
			if (rb is null && !RaySlab(i, o, inv, best)) continue;
			Collider c = cols[i];
			if (!c.enabled || (skipTriggers && c.isTrigger) || ((1 << c.gameObject.layer) & mask) == 0 || c.destroyed) continue;
			if (rb is object) {
				if (ReferenceEquals(rb, ignore)) continue;
				c.Refresh(true);
				if (!RayBox(c.wBounds, o, inv, best)) continue;
			}
			else c.Refresh(false);
			RaycastHit h = new RaycastHit();
			if (c.RayHit(o, d, best, ref h)) { hit = h; best = h.distance; found = true; }
		}
		return found;
	}

	static bool RaySlab(int i, Vector3 o, Vector3 inv, float max) {
		int k = i * 3;
		float t0 = 0f, t1 = max;
		for (int a = 0; a < 3; a++) {
			float oa = a == 0 ? o.x : a == 1 ? o.y : o.z, ia = a == 0 ? inv.x : a == 1 ? inv.y : inv.z;
			float lo = bmin[k + a], hi = bmax[k + a];
			if (float.IsInfinity(ia)) { if (oa < lo || oa > hi) return false; continue; }
			float p = (lo - oa) * ia, q = (hi - oa) * ia;
			if (p > q) { float x = p; p = q; q = x; }
			if (p > t0) t0 = p;
			if (q < t1) t1 = q;
			if (t0 > t1) return false;
		}
		return true;
	}

	static bool RayBox(Bounds b, Vector3 o, Vector3 inv, float max) {
		Vector3 mn = b.min, mx = b.max;
		float t0 = 0f, t1 = max;
		for (int i = 0; i < 3; i++) {
			float a = (mn[i] - o[i]) * inv[i], c = (mx[i] - o[i]) * inv[i];
			if (float.IsNaN(a) || float.IsNaN(c)) { if (o[i] < mn[i] || o[i] > mx[i]) return false; continue; }
			if (a > c) { float x = a; a = c; c = x; }
			if (a > t0) t0 = a;
			if (c < t1) t1 = c;
			if (t0 > t1) return false;
		}
		return true;
	}

	// ---- the fixed step ----
	struct Contact {
		public Vector3 p, n, r; public float s, mu, bounce, kn, target, jn; public Vector3 jt;
		public Collider self, other;
	}
	static readonly List<Contact> contacts = new List<Contact>();
	static readonly Dictionary<long, Collision> touching = new Dictionary<long, Collision>();
	static readonly Dictionary<long, Collider[]> lastTouch = new Dictionary<long, Collider[]>();
	static Dictionary<long, Collider[]> lastTrig = new Dictionary<long, Collider[]>(), nowTrig = new Dictionary<long, Collider[]>();
	static readonly Dictionary<Rigidbody, int> groundedCount = new Dictionary<Rigidbody, int>();

	internal static void Simulate(float dt) {
		if (dt <= 0f) return;
		Sync();
		touching.Clear(); nowTrig.Clear();

		// wheels: find the ground, then push the bodies
		groundedCount.Clear();
		foreach (WheelCollider w in wheels) {
			if (w.destroyed || !w.enabled) continue;
			Rigidbody rb = w.attachedRigidbody;
			w.Probe(rb);
			if (rb != null && w.grounded) { groundedCount.TryGetValue(rb, out int n); groundedCount[rb] = n + 1; }
		}
		foreach (WheelCollider w in wheels) {
			if (w.destroyed || !w.enabled) continue;
			Rigidbody rb = w.attachedRigidbody;
			if (rb == null) { w.grounded = false; continue; }
			groundedCount.TryGetValue(rb, out int n);
			w.Apply(rb, rb.mass / Mathf.Max(n, 1), dt, Dynamic(rb));
		}

		foreach (Rigidbody rb in bodies) {
			if (rb.destroyed) continue;
			if (Dynamic(rb)) Step(rb, dt);
			rb.accLin = rb.accAng = rb.dLin = rb.dAng = Vector3.zero;
		}
		Triggers();

		// messages: triggers, then collisions
		foreach (var kv in nowTrig) TriggerMsg(lastTrig.ContainsKey(kv.Key) ? "OnTriggerStay" : "OnTriggerEnter", kv.Value[0], kv.Value[1]);
		foreach (var kv in lastTrig) if (!nowTrig.ContainsKey(kv.Key)) TriggerMsg("OnTriggerExit", kv.Value[0], kv.Value[1]);
		var t = lastTrig; lastTrig = nowTrig; nowTrig = t;
		foreach (var kv in touching) {
			Collision c = kv.Value; Collider self = c.m_Contacts[0].m_This;
			string msg = lastTouch.ContainsKey(kv.Key) ? "OnCollisionStay" : "OnCollisionEnter";
			CollisionMsg(msg, self, c);
		}
		foreach (var kv in lastTouch) if (!touching.ContainsKey(kv.Key)) {
			Collision c = new Collision { m_Collider = kv.Value[1], m_Contacts = new ContactPoint[0] };
			CollisionMsg("OnCollisionExit", kv.Value[0], c);
		}
		lastTouch.Clear();
		foreach (var kv in touching) lastTouch[kv.Key] = new[] { kv.Value.m_Contacts[0].m_This, kv.Value.m_Collider };
	}

	static bool Dynamic(Rigidbody rb) {
		return !rb.isKinematic && !rb.sleeping && (rb.constraints & RigidbodyConstraints.FreezeAll) != RigidbodyConstraints.FreezeAll;
	}

	static long Key(Collider a, Collider b) { return ((long)a.GetInstanceID() << 32) ^ (uint)b.GetInstanceID(); }

	static void Send(GameObject go, string msg, object arg) {
		if (go) go.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
	}
	static void TriggerMsg(string msg, Collider self, Collider trig) {
		if (!self || !trig) return;
		Rigidbody rb = self.attachedRigidbody, trb = trig.attachedRigidbody;
		Send(self.gameObject, msg, trig);
		if (rb != null && rb.gameObject != self.gameObject) Send(rb.gameObject, msg, trig);
		Send(trig.gameObject, msg, self);
		if (trb != null && trb.gameObject != trig.gameObject) Send(trb.gameObject, msg, self);
	}
	static void CollisionMsg(string msg, Collider self, Collision c) {
		Collider other = c.m_Collider;
		if (!self || !other) return;
		Rigidbody rb = self.attachedRigidbody;
		Send(self.gameObject, msg, c);
		if (rb != null && rb.gameObject != self.gameObject) Send(rb.gameObject, msg, c);
		ContactPoint[] back = new ContactPoint[c.m_Contacts.Length];
		for (int i = 0; i < back.Length; i++) { back[i] = c.m_Contacts[i]; back[i].m_This = other; back[i].m_Other = self; back[i].m_Normal = -back[i].m_Normal; }
		Send(other.gameObject, msg, new Collision { m_Collider = self, m_RelativeVelocity = -c.m_RelativeVelocity, m_Contacts = back });
	}

	static Vector3 Mask(Vector3 v, RigidbodyConstraints c, int shift) {
		if (((int)c & (2 << shift)) != 0) v.x = 0f;
		if (((int)c & (4 << shift)) != 0) v.y = 0f;
		if (((int)c & (8 << shift)) != 0) v.z = 0f;
		return v;
	}

	// One body: velocities from forces, contacts against static colliders, then the new pose.
	static void Step(Rigidbody rb, float dt) {
		rb.UpdateMass();
		Transform tr = rb.transform;
		Vector3 pos = tr.position; Quaternion rot = tr.rotation;
		Vector3 comW = pos + rot * rb.com;
		Vector3 inert = rb.Inertia();
		Vector3 invI = new Vector3(inert.x > 0 ? 1f / inert.x : 0, inert.y > 0 ? 1f / inert.y : 0, inert.z > 0 ? 1f / inert.z : 0);
		Quaternion irot = Quaternion.Inverse(rot);
		float invM = rb.mass > 0 ? 1f / rb.mass : 0f;
		RigidbodyConstraints cons = rb.constraints;

		Vector3 v = rb.m_Velocity, w = rb.m_AngularVelocity;
		v += ((rb.useGravity ? gravity : Vector3.zero) + rb.accLin) * dt + rb.dLin;
		w += rb.accAng * dt + rb.dAng;
		v *= Mathf.Clamp01(1f - rb.drag * dt);
		w *= Mathf.Clamp01(1f - rb.angularDrag * dt);
		if (w.magnitude > rb.maxAngularVelocity) w = w.normalized * rb.maxAngularVelocity;
		v = Mask(v, cons, 0); w = Mask(w, cons, 3);

		// contacts
		contacts.Clear();
		if (rb.detectCollisions && bodyCols.TryGetValue(rb, out List<Collider> mine)) {
			float margin = 0.05f + (v.magnitude + w.magnitude * 2f) * dt;
			foreach (Collider c in mine) {
				if (c.destroyed || !c.enabled || c.isTrigger || c is WheelCollider) continue;
				c.Refresh(true);
				Bounds bb = c.wBounds; bb.Expand(margin * 2f);
				Vector3 bmn = bb.min, bmx = bb.max;
				for (int i = 0; i < cols.Length; i++) {
					// Sync gave every collider on a rigidbody, kinematic or not, an empty bounds
					// range, so Near is always false for it. A body therefore gets contacts only
					// against colliders with no rigidbody, and bodies here pass through one
					// another and through kinematic bodies. Unity resolves both kinds of
					// collision.
					if (!Near(i, bmn, bmx)) continue;
					Collider o = cols[i];
					if (!o.enabled || o.isTrigger || o.destroyed) continue;
					o.Refresh(false);
					Collide(c, o, margin);
				}
			}
		}
		if (contacts.Count > 48) { contacts.Sort((a, b) => a.s.CompareTo(b.s)); contacts.RemoveRange(48, contacts.Count - 48); }

		System.Func<Vector3, Vector3> Iinv = x => { Vector3 l = irot * x; return rot * Vector3.Scale(l, invI); };
		for (int i = 0; i < contacts.Count; i++) {
			Contact k = contacts[i];
			k.r = k.p - comW;
			Vector3 rn = Vector3.Cross(k.r, k.n);
			k.kn = 1f / (invM + Vector3.Dot(k.n, Vector3.Cross(Iinv(rn), k.r)));
			float vn = Vector3.Dot(v + Vector3.Cross(w, k.r), k.n);
			k.target = k.s > 0f ? -k.s / dt : Mathf.Min((-k.s - 0.005f) * 0.25f / dt, 2f);
			if (k.s <= 0.02f && vn < -bounceThreshold && k.bounce > 0f) k.target = Mathf.Max(k.target, -k.bounce * vn);
			k.jn = 0f; k.jt = Vector3.zero;
			contacts[i] = k;
			if (k.s <= 0.01f) {
				long key = Key(k.self, k.other);
				ContactPoint cp = new ContactPoint { m_Point = k.p, m_Normal = k.n, m_This = k.self, m_Other = k.other };
				if (!touching.TryGetValue(key, out Collision col)) {
					touching[key] = new Collision { m_Collider = k.other, m_RelativeVelocity = v + Vector3.Cross(w, k.r), m_Contacts = new[] { cp } };
				} else {
					var l = new List<ContactPoint>(col.m_Contacts) { cp };
					col.m_Contacts = l.ToArray();
				}
			}
		}
		for (int it = 0; it < 10 && contacts.Count > 0; it++) {
			for (int i = 0; i < contacts.Count; i++) {
				Contact k = contacts[i];
				Vector3 vp = v + Vector3.Cross(w, k.r);
				float vn = Vector3.Dot(vp, k.n);
				float jn = Mathf.Max(k.jn + k.kn * (k.target - vn), 0f);
				Vector3 J = k.n * (jn - k.jn); k.jn = jn;
				v += J * invM; w += Iinv(Vector3.Cross(k.r, J));
				v = Mask(v, cons, 0); w = Mask(w, cons, 3);
				// friction: cancel the sliding speed, within mu times the normal impulse
				vp = v + Vector3.Cross(w, k.r);
				Vector3 vt = vp - k.n * Vector3.Dot(vp, k.n);
				float vtm = vt.magnitude;
				if (vtm > 1e-6f) {
					Vector3 tdir = vt / vtm;
					float kt = 1f / (invM + Vector3.Dot(tdir, Vector3.Cross(Iinv(Vector3.Cross(k.r, tdir)), k.r)));
					Vector3 jt = k.jt - tdir * (vtm * kt);
					float maxT = k.mu * k.jn;
					if (jt.magnitude > maxT) jt = jt.normalized * maxT;
					J = jt - k.jt; k.jt = jt;
					v += J * invM; w += Iinv(Vector3.Cross(k.r, J));
					v = Mask(v, cons, 0); w = Mask(w, cons, 3);
				}
				contacts[i] = k;
			}
		}

		rb.m_Velocity = v; rb.m_AngularVelocity = w;
		comW += v * dt;
		float ang = w.magnitude * dt;
		if (ang > 1e-9f) rot = Quaternion.Normalize(Quaternion.AngleAxis(ang * Mathf.Rad2Deg, w.normalized) * rot);
		tr.rotation = rot;
		tr.position = comW - rot * rb.com;
	}

	static void AddContact(Collider self, Collider other, Vector3 p, Vector3 n, float s) {
		PhysicMaterial a = self.sharedMaterial, b = other.sharedMaterial;
		float fa = a != null ? a.dynamicFriction : 0.6f, fb = b != null ? b.dynamicFriction : 0.6f;
		float ba = a != null ? a.bounciness : 0f, bbn = b != null ? b.bounciness : 0f;
		// Friction and bounce are always the plain average of the two materials, and only
		// dynamicFriction is used, even for a contact at rest. Unity instead applies each
		// material's frictionCombine and bounceCombine modes and uses staticFriction when the
		// surfaces do not slide. With no material, both give 0.6 friction and no bounce.
		contacts.Add(new Contact { p = p, n = n, s = s, mu = (fa + fb) * 0.5f, bounce = (ba + bbn) * 0.5f, self = self, other = other });
	}

	// Sample points of a box: corners, edge middles, face middles.
	static readonly List<Vector3> pts = new List<Vector3>();
	static readonly List<int> cand = new List<int>();
	static void BoxPoints(Obb b) {
		pts.Clear();
		for (int x = -1; x <= 1; x++) for (int y = -1; y <= 1; y++) for (int z = -1; z <= 1; z++)
			if (x != 0 || y != 0 || z != 0) pts.Add(b.c + b.ax * (x * b.h.x) + b.ay * (y * b.h.y) + b.az * (z * b.h.z));
	}

	// Contacts of one body collider with one static collider (normals point from the static one to the body).
	static void Collide(Collider self, Collider other, float margin) {
		Vector3 sc, oc; float sr, or;
		bool sSphere = self.IsSphere(out sc, out sr), oSphere = other.IsSphere(out oc, out or);
		Obb sb = self.Box();
		float maxPen = (sSphere ? sr : Mathf.Min(sb.h.x, Mathf.Min(sb.h.y, sb.h.z))) + margin;
		if (other.IsMesh && !((MeshCollider)other).convex) {
			MeshCollider m = (MeshCollider)other;
			Vector3[] tri = m.wTri, nor = m.wNorm;
			Bounds sbb = self.wBounds; sbb.Expand(margin * 2f);
			Vector3 mn = sbb.min, mx = sbb.max;
			if (sSphere) {
				for (int i = 0; i < nor.Length; i++) {
					Vector3 a = tri[i * 3], b = tri[i * 3 + 1], c = tri[i * 3 + 2];
					if (!TriInBox(a, b, c, mn, mx)) continue;
					if (Vector3.Dot(sc - a, nor[i]) < -sr * 0.5f) continue;
					Vector3 cp = ClosestOnTri(sc, a, b, c);
					Vector3 dv = sc - cp; float dist = dv.magnitude;
					if (dist > sr + margin) continue;
					AddContact(self, other, cp, dist > 1e-5f ? dv / dist : nor[i], dist - sr);
				}
				return;
			}
			cand.Clear();
			for (int i = 0; i < nor.Length; i++) if (TriInBox(tri[i * 3], tri[i * 3 + 1], tri[i * 3 + 2], mn, mx)) cand.Add(i);
			if (cand.Count == 0) return;
			BoxPoints(sb);
			foreach (Vector3 q in pts) {
				float bestS = float.MaxValue; Vector3 bestN = Vector3.zero;
				foreach (int i in cand) {
					Vector3 a = tri[i * 3], n = nor[i];
					float s = Vector3.Dot(q - a, n);
					if (s > margin || s < -maxPen || s >= bestS) continue;
					if (!InTri(q - n * s, a, tri[i * 3 + 1], tri[i * 3 + 2], n)) continue;
					bestS = s; bestN = n;
				}
				if (bestS < float.MaxValue) AddContact(self, other, q, bestN, bestS);
			}
			return;
		}
		if (oSphere) {
			Vector3 cp = sSphere ? sc : sb.Closest(oc), dv = cp - oc;
			float dist = dv.magnitude, rr = or + (sSphere ? sr : 0f);
			if (dist > rr + margin || dist < 1e-5f) return;
			Vector3 n = dv / dist;
			AddContact(self, other, sSphere ? sc - n * sr : cp, n, dist - rr);
			return;
		}
		Obb ob = other.Box();
		if (sSphere) {
			Vector3 cp = ob.Closest(sc), dv = sc - cp; float dist = dv.magnitude;
			if (dist > sr + margin) return;
			if (dist < 1e-5f) { Vector3 n; float pen = MinAxis(ob, sc, out n); AddContact(self, other, sc - n * sr, n, -pen - sr); }
			else AddContact(self, other, cp, dv / dist, dist - sr);
			return;
		}
		// box against box: our points inside theirs, their corners inside ours
		BoxPoints(sb);
		foreach (Vector3 q in pts) {
			Vector3 n; float pen = MinAxis(ob, q, out n);
			if (pen > -margin) AddContact(self, other, q, n, -pen);
		}
		for (int i = 0; i < 8; i++) {
			Vector3 q = ob.Corner(i), n; float pen = MinAxis(sb, q, out n);
			if (pen > -margin) AddContact(self, other, q, -n, -pen);
		}
	}

	// Depth of a point inside a box along its shallowest face (negative outside), with that face's normal.
	static float MinAxis(Obb b, Vector3 p, out Vector3 n) {
		Vector3 q = b.Local(p);
		float best = float.MaxValue; n = Vector3.up;
		for (int i = 0; i < 3; i++) {
			float pen = b.H(i) - Mathf.Abs(q[i]);
			if (pen < best) { best = pen; n = b.Axis(i) * (q[i] >= 0f ? 1f : -1f); }
		}
		return best;
	}

	static bool TriInBox(Vector3 a, Vector3 b, Vector3 c, Vector3 mn, Vector3 mx) {
		return !(Mathf.Max(a.x, Mathf.Max(b.x, c.x)) < mn.x || Mathf.Min(a.x, Mathf.Min(b.x, c.x)) > mx.x ||
			Mathf.Max(a.y, Mathf.Max(b.y, c.y)) < mn.y || Mathf.Min(a.y, Mathf.Min(b.y, c.y)) > mx.y ||
			Mathf.Max(a.z, Mathf.Max(b.z, c.z)) < mn.z || Mathf.Min(a.z, Mathf.Min(b.z, c.z)) > mx.z);
	}

	static bool InTri(Vector3 p, Vector3 a, Vector3 b, Vector3 c, Vector3 n) {
		const float e = -1e-4f;
		return Vector3.Dot(Vector3.Cross(b - a, p - a), n) >= e && Vector3.Dot(Vector3.Cross(c - b, p - b), n) >= e && Vector3.Dot(Vector3.Cross(a - c, p - c), n) >= e;
	}

	static Vector3 ClosestOnTri(Vector3 p, Vector3 a, Vector3 b, Vector3 c) {
		Vector3 ab = b - a, ac = c - a, ap = p - a;
		float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
		if (d1 <= 0f && d2 <= 0f) return a;
		Vector3 bp = p - b; float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
		if (d3 >= 0f && d4 <= d3) return b;
		float vc = d1 * d4 - d3 * d2;
		if (vc <= 0f && d1 >= 0f && d3 <= 0f) return a + ab * (d1 / (d1 - d3));
		Vector3 cp = p - c; float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
		if (d6 >= 0f && d5 <= d6) return c;
		float vb = d5 * d2 - d1 * d6;
		if (vb <= 0f && d2 >= 0f && d6 <= 0f) return a + ac * (d2 / (d2 - d6));
		float va = d3 * d6 - d5 * d4;
		if (va <= 0f && (d4 - d3) >= 0f && (d5 - d6) >= 0f) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
		float den = 1f / (va + vb + vc);
		return a + ab * (vb * den) + ac * (vc * den);
	}

	// ---- triggers ----
	static void Triggers() {
		triggers.Clear();
		for (int i = 0; i < cols.Length; i++) if (cols[i].isTrigger && cols[i].enabled && !cols[i].destroyed) triggers.Add(cols[i]);
		if (triggers.Count == 0) return;
		foreach (Rigidbody rb in bodies) {
			if (rb.destroyed || !rb.detectCollisions || !bodyCols.TryGetValue(rb, out List<Collider> mine)) continue;
			foreach (Collider c in mine) {
				if (c.destroyed || !c.enabled) continue;
				c.Refresh(true);
				// Only colliders flagged as triggers are tested here. A trigger collider on a
				// rigidbody that overlaps a non-trigger collider with no rigidbody therefore sends
				// no trigger message in this stub, whereas Unity sends OnTriggerEnter, Stay and
				// Exit for that pair.
				foreach (Collider t in triggers) {
					if (ReferenceEquals(t, c) || ReferenceEquals(t.attachedRigidbody, rb)) continue;
					t.Refresh(t.attachedRigidbody is object);
					if (!c.wBounds.Intersects(t.wBounds) || !Overlap(c, t)) continue;
					nowTrig[Key(c, t)] = new[] { c, t };
				}
			}
		}
	}

	static bool Overlap(Collider a, Collider t) {
		Vector3 ac, tc; float ar, trr;
		bool aS = a.IsSphere(out ac, out ar), tS = t.IsSphere(out tc, out trr);
		if (t.IsMesh && !((MeshCollider)t).convex) {
			MeshCollider m = (MeshCollider)t; Vector3[] tri = m.wTri;
			Bounds ab = a.wBounds; Vector3 mn = ab.min, mx = ab.max; Obb ob = a.Box();
			for (int i = 0; i + 2 < tri.Length; i += 3) {
				if (!TriInBox(tri[i], tri[i + 1], tri[i + 2], mn, mx)) continue;
				if (aS ? (ClosestOnTri(ac, tri[i], tri[i + 1], tri[i + 2]) - ac).sqrMagnitude <= ar * ar : TriObb(tri[i], tri[i + 1], tri[i + 2], ob)) return true;
			}
			return false;
		}
		if (aS && tS) return (ac - tc).sqrMagnitude <= (ar + trr) * (ar + trr);
		if (aS) return (t.Box().Closest(ac) - ac).sqrMagnitude <= ar * ar;
		if (tS) return (a.Box().Closest(tc) - tc).sqrMagnitude <= trr * trr;
		return ObbObb(a.Box(), t.Box());
	}

	static readonly Vector3[] pa = new Vector3[8], pb = new Vector3[8];
	static bool Separated(Vector3 axis, Vector3[] p, int np, Vector3[] q, int nq) {
		if (axis.sqrMagnitude < 1e-10f) return false;
		float amin = float.MaxValue, amax = float.MinValue, bmin = float.MaxValue, bmax = float.MinValue;
		for (int i = 0; i < np; i++) { float d = Vector3.Dot(p[i], axis); amin = Mathf.Min(amin, d); amax = Mathf.Max(amax, d); }
		for (int i = 0; i < nq; i++) { float d = Vector3.Dot(q[i], axis); bmin = Mathf.Min(bmin, d); bmax = Mathf.Max(bmax, d); }
		return amax < bmin || bmax < amin;
	}
	static bool ObbObb(Obb a, Obb b) {
		for (int i = 0; i < 8; i++) { pa[i] = a.Corner(i); pb[i] = b.Corner(i); }
		for (int i = 0; i < 3; i++) {
			if (Separated(a.Axis(i), pa, 8, pb, 8) || Separated(b.Axis(i), pa, 8, pb, 8)) return false;
			for (int j = 0; j < 3; j++) if (Separated(Vector3.Cross(a.Axis(i), b.Axis(j)), pa, 8, pb, 8)) return false;
		}
		return true;
	}
	static bool TriObb(Vector3 a, Vector3 b, Vector3 c, Obb o) {
		for (int i = 0; i < 8; i++) pa[i] = o.Corner(i);
		pb[0] = a; pb[1] = b; pb[2] = c;
		Vector3 e0 = b - a, e1 = c - b, e2 = a - c;
		if (Separated(Vector3.Cross(e0, e1), pa, 8, pb, 3)) return false;
		for (int i = 0; i < 3; i++) {
			Vector3 ax = o.Axis(i);
			if (Separated(ax, pa, 8, pb, 3) || Separated(Vector3.Cross(ax, e0), pa, 8, pb, 3) || Separated(Vector3.Cross(ax, e1), pa, 8, pb, 3) || Separated(Vector3.Cross(ax, e2), pa, 8, pb, 3)) return false;
		}
		return true;
	}
}

}
