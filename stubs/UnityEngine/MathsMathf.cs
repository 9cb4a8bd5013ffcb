// Stand-in for the engine's Mathf helpers and its seeded Random (xorshift128, deterministic).
using System;

namespace UnityEngine {

public struct Mathf {
	public const float PI = 3.14159274f;
	public const float Infinity = float.PositiveInfinity;
	public const float Deg2Rad = PI / 180f;
	public const float Rad2Deg = 180f / PI;

	public static float Sin(float f) { return (float)Math.Sin(f); }
	public static float Cos(float f) { return (float)Math.Cos(f); }
	public static float Tan(float f) { return (float)Math.Tan(f); }
	public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
	public static float Abs(float f) { return Math.Abs(f); }
	public static int Abs(int v) { return Math.Abs(v); }
	public static float Min(float a, float b) { return a < b ? a : b; }
	public static float Min(params float[] v) { if (v.Length == 0) return 0f; float m = v[0]; for (int i = 1; i < v.Length; i++) if (v[i] < m) m = v[i]; return m; }
	public static int Min(int a, int b) { return a < b ? a : b; }
	public static int Min(params int[] v) { if (v.Length == 0) return 0; int m = v[0]; for (int i = 1; i < v.Length; i++) if (v[i] < m) m = v[i]; return m; }
	public static float Max(float a, float b) { return a > b ? a : b; }
	public static float Max(params float[] v) { if (v.Length == 0) return 0f; float m = v[0]; for (int i = 1; i < v.Length; i++) if (v[i] > m) m = v[i]; return m; }
	public static int Max(int a, int b) { return a > b ? a : b; }
	public static int Max(params int[] v) { if (v.Length == 0) return 0; int m = v[0]; for (int i = 1; i < v.Length; i++) if (v[i] > m) m = v[i]; return m; }
	public static float Floor(float f) { return (float)Math.Floor(f); }
	public static float Round(float f) { return (float)Math.Round(f); }
	public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
	public static float Clamp(float v, float min, float max) { if (v < min) v = min; else if (v > max) v = max; return v; }
	public static int Clamp(int v, int min, int max) { if (v < min) v = min; else if (v > max) v = max; return v; }
	public static float Clamp01(float v) { return v < 0f ? 0f : (v > 1f ? 1f : v); }
	public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
	public static float LerpAngle(float a, float b, float t) {
		float d = Repeat(b - a, 360f);
		if (d > 180f) d -= 360f;
		return a + d * Clamp01(t);
	}
	public static float MoveTowards(float cur, float target, float maxDelta) {
		if (Math.Abs(target - cur) <= maxDelta) return target;
		return cur + Sign(target - cur) * maxDelta;
	}
	/// <summary>
	/// The result is not clamped to 0..length in this stub, unlike Unity, which clamps it, so float
	/// rounding can leave a value just outside the range.
	/// </summary>
	public static float Repeat(float t, float length) { return t - Floor(t / length) * length; }
}

public sealed class Random {
	static uint sx, sy, sz, sw;
	static int lastSeed;
	static Random() { seed = 0; }

	public static int seed {
		get { return lastSeed; }
		set {
			lastSeed = value;
			sx = (uint)value;
			sy = sx * 1812433253u + 1u;
			sz = sy * 1812433253u + 1u;
			sw = sz * 1812433253u + 1u;
		}
	}
	static uint Next() {
		uint t = sx ^ (sx << 11);
		sx = sy; sy = sz; sz = sw;
		sw = sw ^ (sw >> 19) ^ t ^ (t >> 8);
		return sw;
	}
	// 0..1 inclusive
	public static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }
	public static float Range(float min, float max) { float t = value; return min + (max - min) * t; }
	public static int Range(int min, int max) {
		if (min == max) return min;
		if (min < max) return min + (int)(Next() % (uint)(max - min));
		return min - (int)(Next() % (uint)(min - max));
	}
}
}
