// Stand-in for the engine's Quaternion and Matrix4x4 (left-handed, Y up, Euler order Z then X then Y, degrees).
using System;

namespace UnityEngine {

public struct Quaternion {
	public const float kEpsilon = 1e-6f;
	public float x, y, z, w;
	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

	public float this[int i] {
		get { switch (i) { case 0: return x; case 1: return y; case 2: return z; case 3: return w; default: throw new IndexOutOfRangeException("Invalid Quaternion index!"); } }
		set { switch (i) { case 0: x = value; break; case 1: y = value; break; case 2: z = value; break; case 3: w = value; break; default: throw new IndexOutOfRangeException("Invalid Quaternion index!"); } }
	}
	public void Set(float nx, float ny, float nz, float nw) { x = nx; y = ny; z = nz; w = nw; }

	public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

	public static Quaternion operator *(Quaternion a, Quaternion b) {
		return new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
	}
	public static Vector3 operator *(Quaternion q, Vector3 v) {
		float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
		float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2, xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
		float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
		return new Vector3(
			(1f - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z,
			(xy + wz) * v.x + (1f - (xx + zz)) * v.y + (yz - wx) * v.z,
			(xz - wy) * v.x + (yz + wx) * v.y + (1f - (xx + yy)) * v.z);
	}
	public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 1f - kEpsilon; }
	public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

	public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }
	public static Quaternion Inverse(Quaternion q) {
		float n = Dot(q, q);
		if (n < 1e-12f) return identity;
		return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
	}
	static Quaternion Norm(Quaternion q) {
		float m = (float)Math.Sqrt(Dot(q, q));
		return m < 1e-12f ? identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
	}
	public Quaternion normalized { get { return Norm(this); } }
	public static Quaternion Normalize(Quaternion q) { return Norm(q); }
	public void Normalize() { this = Norm(this); }

	public static Quaternion AngleAxis(float angle, Vector3 axis) {
		Vector3 n = axis.normalized;
		if (n.sqrMagnitude < 1e-12f) return identity;
		double h = angle * Mathf.Deg2Rad * 0.5;
		float s = (float)Math.Sin(h);
		return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(h));
	}

	// rotation about z, then x, then y (world axes)
	public static Quaternion Euler(float ex, float ey, float ez) {
		double hx = ex * Mathf.Deg2Rad * 0.5, hy = ey * Mathf.Deg2Rad * 0.5, hz = ez * Mathf.Deg2Rad * 0.5;
		Quaternion qx = new Quaternion((float)Math.Sin(hx), 0, 0, (float)Math.Cos(hx));
		Quaternion qy = new Quaternion(0, (float)Math.Sin(hy), 0, (float)Math.Cos(hy));
		Quaternion qz = new Quaternion(0, 0, (float)Math.Sin(hz), (float)Math.Cos(hz));
		return qy * qx * qz;
	}
	public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }

	public Vector3 eulerAngles {
		get {
			Quaternion q = Norm(this);
			Vector3 c0 = q * Vector3.right, c1 = q * Vector3.up, c2 = q * Vector3.forward;
			// rotation matrix m[row][col] = column vectors c0, c1, c2
			float m12 = c2.y, m02 = c2.x, m22 = c2.z, m10 = c0.y, m11 = c1.y, m00 = c0.x, m01 = c1.x;
			float ex, ey, ez;
			float sx = Mathf.Clamp(-m12, -1f, 1f);
			ex = (float)Math.Asin(sx);
			if (Math.Abs(sx) < 0.99999f) {
				ey = (float)Math.Atan2(m02, m22);
				ez = (float)Math.Atan2(m10, m11);
			} else {
				ez = 0f;
				ey = sx > 0f ? (float)Math.Atan2(m01, m00) : (float)Math.Atan2(-m01, m00);
			}
			return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
		}
		set { this = Euler(value); }
	}
	static float Wrap(float a) { a %= 360f; if (a < 0f) a += 360f; if (a >= 360f) a -= 360f; return a; }

	static Quaternion FromBasis(Vector3 r, Vector3 u, Vector3 f) {
		float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
		float tr = m00 + m11 + m22;
		Quaternion q;
		if (tr > 0f) {
			float s = (float)Math.Sqrt(tr + 1f) * 2f;
			q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
		} else if (m00 > m11 && m00 > m22) {
			float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
			q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
		} else if (m11 > m22) {
			float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
			q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
		} else {
			float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
			q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
		}
		return Norm(q);
	}

	public static Quaternion LookRotation(Vector3 forward, Vector3 up) {
		Vector3 f = forward.normalized;
		// A zero forward vector silently gives identity in this stub; Unity also returns identity
		// but logs that the look rotation viewing vector is zero.
		if (f.sqrMagnitude < 1e-12f) return identity;
		Vector3 r = Vector3.Cross(up, f);
		if (r.sqrMagnitude < 1e-12f) return FromToRotation(Vector3.forward, f);
		r.Normalize();
		return FromBasis(r, Vector3.Cross(f, r), f);
	}
	public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

	public static Quaternion FromToRotation(Vector3 from, Vector3 to) {
		Vector3 a = from.normalized, b = to.normalized;
		if (a.sqrMagnitude < 1e-12f || b.sqrMagnitude < 1e-12f) return identity;
		float d = Vector3.Dot(a, b);
		if (d < -0.999999f) {
			Vector3 axis = Vector3.Cross(Vector3.right, a);
			if (axis.sqrMagnitude < 1e-6f) axis = Vector3.Cross(Vector3.up, a);
			return AngleAxis(180f, axis);
		}
		Vector3 c = Vector3.Cross(a, b);
		return Norm(new Quaternion(c.x, c.y, c.z, 1f + d));
	}

	public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t) {
		float d = Dot(a, b);
		if (d < 0f) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); d = -d; }
		if (d > 0.9995f) return LerpUnclamped(a, b, t);
		double th = Math.Acos(Math.Min(d, 1f)), s = Math.Sin(th);
		float wa = (float)(Math.Sin((1 - t) * th) / s), wb = (float)(Math.Sin(t * th) / s);
		return Norm(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
	}
	public static Quaternion Slerp(Quaternion a, Quaternion b, float t) { return SlerpUnclamped(a, b, Mathf.Clamp01(t)); }
	public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t) {
		if (Dot(a, b) < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
		return Norm(new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
	}

	public override bool Equals(object o) { return o is Quaternion && ((Quaternion)o).x.Equals(x) && ((Quaternion)o).y.Equals(y) && ((Quaternion)o).z.Equals(z) && ((Quaternion)o).w.Equals(w); }
	public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
	public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
}

public struct Matrix4x4 {
	public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;

	public float this[int row, int col] { get { return this[row + col * 4]; } set { this[row + col * 4] = value; } }
	// column-major index
	public float this[int i] {
		get {
			switch (i) {
				case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
				case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
				case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
				case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
				default: throw new IndexOutOfRangeException("Invalid matrix index!");
			}
		}
		set {
			switch (i) {
				case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
				case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
				case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
				case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
				default: throw new IndexOutOfRangeException("Invalid matrix index!");
			}
		}
	}

	public static Matrix4x4 zero { get { return new Matrix4x4(); } }
	public static Matrix4x4 identity { get { Matrix4x4 m = new Matrix4x4(); m.m00 = m.m11 = m.m22 = m.m33 = 1f; return m; } }

	public void SetColumn(int c, Vector4 v) { this[0, c] = v.x; this[1, c] = v.y; this[2, c] = v.z; this[3, c] = v.w; }

	public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) {
		Matrix4x4 m = new Matrix4x4();
		for (int r = 0; r < 4; r++)
			for (int c = 0; c < 4; c++)
				m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
		return m;
	}
	public static Vector4 operator *(Matrix4x4 a, Vector4 v) {
		return new Vector4(
			a.m00 * v.x + a.m01 * v.y + a.m02 * v.z + a.m03 * v.w,
			a.m10 * v.x + a.m11 * v.y + a.m12 * v.z + a.m13 * v.w,
			a.m20 * v.x + a.m21 * v.y + a.m22 * v.z + a.m23 * v.w,
			a.m30 * v.x + a.m31 * v.y + a.m32 * v.z + a.m33 * v.w);
	}
	/// <summary>
	/// All 16 entries are compared exactly in this stub, unlike Unity, which compares the four
	/// columns with Vector4 equality and so treats nearly equal matrices as equal.
	/// </summary>
	public static bool operator ==(Matrix4x4 a, Matrix4x4 b) { for (int i = 0; i < 16; i++) if (a[i] != b[i]) return false; return true; }
	public static bool operator !=(Matrix4x4 a, Matrix4x4 b) { return !(a == b); }

	public Vector3 MultiplyPoint3x4(Vector3 p) {
		return new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + m03, m10 * p.x + m11 * p.y + m12 * p.z + m13, m20 * p.x + m21 * p.y + m22 * p.z + m23);
	}
	public Vector3 MultiplyVector(Vector3 v) {
		return new Vector3(m00 * v.x + m01 * v.y + m02 * v.z, m10 * v.x + m11 * v.y + m12 * v.z, m20 * v.x + m21 * v.y + m22 * v.z);
	}

	public static Matrix4x4 Rotate(Quaternion q) {
		Matrix4x4 m = identity;
		Vector3 r = q * Vector3.right, u = q * Vector3.up, f = q * Vector3.forward;
		m.SetColumn(0, r); m.SetColumn(1, u); m.SetColumn(2, f);
		return m;
	}
	public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) {
		Matrix4x4 m = Rotate(q);
		m.m00 *= s.x; m.m10 *= s.x; m.m20 *= s.x;
		m.m01 *= s.y; m.m11 *= s.y; m.m21 *= s.y;
		m.m02 *= s.z; m.m12 *= s.z; m.m22 *= s.z;
		m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
		return m;
	}

	public override bool Equals(object o) { return o is Matrix4x4 && this == (Matrix4x4)o; }
	public override int GetHashCode() { int h = 0; for (int i = 0; i < 16; i++) h = h * 31 + this[i].GetHashCode(); return h; }
	public override string ToString() {
		var c = System.Globalization.CultureInfo.InvariantCulture;
		string s = "";
		for (int r = 0; r < 4; r++) s += string.Format(c, "{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n", this[r, 0], this[r, 1], this[r, 2], this[r, 3]);
		return s;
	}
}
}
