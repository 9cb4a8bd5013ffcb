// Stand-in for the engine's Color, Color32, Rect, Bounds, Ray and Plane value types.
using System;

namespace UnityEngine {

public struct Color {
	public float r, g, b, a;
	public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; this.a = 1f; }

	public static Color red { get { return new Color(1, 0, 0, 1); } }
	public static Color green { get { return new Color(0, 1, 0, 1); } }
	public static Color blue { get { return new Color(0, 0, 1, 1); } }
	public static Color white { get { return new Color(1, 1, 1, 1); } }
	public static Color black { get { return new Color(0, 0, 0, 1); } }
	public static Color yellow { get { return new Color(1, 0.921568632f, 0.0156862754f, 1); } }
	public static Color cyan { get { return new Color(0, 1, 1, 1); } }
	public static Color magenta { get { return new Color(1, 0, 1, 1); } }
	public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }
	public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }

	public float this[int i] {
		get { switch (i) { case 0: return r; case 1: return g; case 2: return b; case 3: return a; default: throw new IndexOutOfRangeException("Invalid Color index!"); } }
		set { switch (i) { case 0: r = value; break; case 1: g = value; break; case 2: b = value; break; case 3: a = value; break; default: throw new IndexOutOfRangeException("Invalid Color index!"); } }
	}

	public static Color operator +(Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
	public static Color operator -(Color x, Color y) { return new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a); }
	public static Color operator *(Color x, Color y) { return new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a); }
	public static Color operator *(Color x, float f) { return new Color(x.r * f, x.g * f, x.b * f, x.a * f); }
	public static Color operator *(float f, Color x) { return x * f; }
	public static Color operator /(Color x, float f) { return new Color(x.r / f, x.g / f, x.b / f, x.a / f); }
	public static bool operator ==(Color x, Color y) { return (Vector4)x == (Vector4)y; }
	public static bool operator !=(Color x, Color y) { return !(x == y); }
	public static implicit operator Vector4(Color c) { return new Vector4(c.r, c.g, c.b, c.a); }
	public static implicit operator Color(Vector4 v) { return new Color(v.x, v.y, v.z, v.w); }

	public override bool Equals(object o) { return o is Color && ((Color)o).r.Equals(r) && ((Color)o).g.Equals(g) && ((Color)o).b.Equals(b) && ((Color)o).a.Equals(a); }
	public override int GetHashCode() { return ((Vector4)this).GetHashCode(); }
	public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
}

public struct Color32 {
	public byte r, g, b, a;
	public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	static byte B(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }
	public static implicit operator Color32(Color c) { return new Color32(B(c.r), B(c.g), B(c.b), B(c.a)); }
	public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
	public override string ToString() { return string.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a); }
}

public struct Rect {
	float m_x, m_y, m_w, m_h;
	public Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_w = width; m_h = height; }
	public Rect(Rect src) { m_x = src.m_x; m_y = src.m_y; m_w = src.m_w; m_h = src.m_h; }
	public void Set(float x, float y, float w, float h) { m_x = x; m_y = y; m_w = w; m_h = h; }

	public float x { get { return m_x; } set { m_x = value; } }
	public float y { get { return m_y; } set { m_y = value; } }
	public float width { get { return m_w; } set { m_w = value; } }
	public float height { get { return m_h; } set { m_h = value; } }
	public Vector2 position { get { return new Vector2(m_x, m_y); } set { m_x = value.x; m_y = value.y; } }
	public Vector2 size { get { return new Vector2(m_w, m_h); } set { m_w = value.x; m_h = value.y; } }
	public Vector2 center { get { return new Vector2(m_x + m_w / 2f, m_y + m_h / 2f); } set { m_x = value.x - m_w / 2f; m_y = value.y - m_h / 2f; } }
	public Vector2 min { get { return new Vector2(xMin, yMin); } set { xMin = value.x; yMin = value.y; } }
	public Vector2 max { get { return new Vector2(xMax, yMax); } set { xMax = value.x; yMax = value.y; } }
	public float xMin { get { return m_x; } set { float xm = xMax; m_x = value; m_w = xm - m_x; } }
	public float yMin { get { return m_y; } set { float ym = yMax; m_y = value; m_h = ym - m_y; } }
	public float xMax { get { return m_x + m_w; } set { m_w = value - m_x; } }
	public float yMax { get { return m_y + m_h; } set { m_h = value - m_y; } }

	public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
	public bool Contains(Vector3 p) { return Contains(new Vector2(p.x, p.y)); }

	public static bool operator ==(Rect a, Rect b) { return a.m_x == b.m_x && a.m_y == b.m_y && a.m_w == b.m_w && a.m_h == b.m_h; }
	public static bool operator !=(Rect a, Rect b) { return !(a == b); }
	public override bool Equals(object o) { return o is Rect && this == (Rect)o; }
	public override int GetHashCode() { return m_x.GetHashCode() ^ (m_w.GetHashCode() << 2) ^ (m_y.GetHashCode() >> 2) ^ (m_h.GetHashCode() >> 1); }
	public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_w, m_h); }
}

public struct Bounds {
	Vector3 m_center, m_extents;
	public Bounds(Vector3 center, Vector3 size) { m_center = center; m_extents = size * 0.5f; }

	public Vector3 center { get { return m_center; } set { m_center = value; } }
	public Vector3 extents { get { return m_extents; } set { m_extents = value; } }
	public Vector3 size { get { return m_extents * 2f; } set { m_extents = value * 0.5f; } }
	public Vector3 min { get { return m_center - m_extents; } set { SetMinMax(value, max); } }
	public Vector3 max { get { return m_center + m_extents; } set { SetMinMax(min, value); } }
	public void SetMinMax(Vector3 mn, Vector3 mx) { m_extents = (mx - mn) * 0.5f; m_center = mn + m_extents; }

	public void Encapsulate(Vector3 p) { SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p)); }
	public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }
	public void Expand(float amount) { m_extents += new Vector3(amount, amount, amount) * 0.5f; }
	public void Expand(Vector3 amount) { m_extents += amount * 0.5f; }
	public bool Contains(Vector3 p) {
		Vector3 mn = min, mx = max;
		return p.x >= mn.x && p.x <= mx.x && p.y >= mn.y && p.y <= mx.y && p.z >= mn.z && p.z <= mx.z;
	}
	public bool Intersects(Bounds b) {
		Vector3 mn = min, mx = max, bn = b.min, bx = b.max;
		return mn.x <= bx.x && mx.x >= bn.x && mn.y <= bx.y && mx.y >= bn.y && mn.z <= bx.z && mx.z >= bn.z;
	}

	public static bool operator ==(Bounds a, Bounds b) { return a.m_center == b.m_center && a.m_extents == b.m_extents; }
	public static bool operator !=(Bounds a, Bounds b) { return !(a == b); }
	public override bool Equals(object o) { return o is Bounds && this == (Bounds)o; }
	public override int GetHashCode() { return m_center.GetHashCode() ^ (m_extents.GetHashCode() << 2); }
	public override string ToString() { return "Center: " + m_center + ", Extents: " + m_extents; }
}

public struct Ray {
	Vector3 m_origin, m_direction;
	public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_direction = direction.normalized; }
	public Vector3 origin { get { return m_origin; } set { m_origin = value; } }
	public Vector3 direction { get { return m_direction; } set { m_direction = value.normalized; } }
	public override string ToString() { return "Origin: " + m_origin + ", Dir: " + m_direction; }
}

public struct Plane {
	Vector3 m_normal; float m_distance;
	public Plane(Vector3 inNormal, Vector3 inPoint) { m_normal = inNormal.normalized; m_distance = -Vector3.Dot(m_normal, inPoint); }
	public Plane(Vector3 inNormal, float d) { m_normal = inNormal.normalized; m_distance = d; }
	public Plane(Vector3 a, Vector3 b, Vector3 c) { m_normal = Vector3.Cross(b - a, c - a).normalized; m_distance = -Vector3.Dot(m_normal, a); }
	public Vector3 normal { get { return m_normal; } set { m_normal = value; } }
	public float distance { get { return m_distance; } set { m_distance = value; } }
	public bool Raycast(Ray ray, out float enter) {
		float vdot = Vector3.Dot(ray.direction, m_normal), ndot = -Vector3.Dot(ray.origin, m_normal) - m_distance;
		// A ray counts as parallel here whenever the absolute value of vdot is below 1e-6, unlike
		// Unity, which tests Mathf.Approximately(vdot, 0); against zero that bound is far tighter.
		// So a nearly grazing ray gives false here where Unity would still report a distant hit.
		if (Math.Abs(vdot) < 1e-6f) { enter = 0f; return false; }
		enter = ndot / vdot;
		return enter > 0f;
	}
}
}
