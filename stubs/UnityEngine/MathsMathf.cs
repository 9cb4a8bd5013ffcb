// Stand-in for the engine's Mathf helpers and its seeded Random (xorshift128, deterministic).
using System;

namespace UnityEngine {

public struct Mathf {
	public const float PI = 3.14159274f;
	public const float Infinity = float.PositiveInfinity;
	public const float NegativeInfinity = float.NegativeInfinity;
	public const float Deg2Rad = PI / 180f;
	public const float Rad2Deg = 180f / PI;
	public static readonly float Epsilon = float.Epsilon;

	public static float Sin(float f) { return (float)Math.Sin(f); }
	public static float Cos(float f) { return (float)Math.Cos(f); }
	public static float Tan(float f) { return (float)Math.Tan(f); }
	public static float Asin(float f) { return (float)Math.Asin(f); }
	public static float Acos(float f) { return (float)Math.Acos(f); }
	public static float Atan(float f) { return (float)Math.Atan(f); }
	public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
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
	public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
	public static float Exp(float p) { return (float)Math.Exp(p); }
	public static float Log(float f, float p) { return (float)Math.Log(f, p); }
	public static float Log(float f) { return (float)Math.Log(f); }
	public static float Log10(float f) { return (float)Math.Log10(f); }
	public static float Ceil(float f) { return (float)Math.Ceiling(f); }
	public static float Floor(float f) { return (float)Math.Floor(f); }
	public static float Round(float f) { return (float)Math.Round(f); }
	public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
	public static int FloorToInt(float f) { return (int)Math.Floor(f); }
	public static int RoundToInt(float f) { return (int)Math.Round(f); }
	public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
	public static float Clamp(float v, float min, float max) { if (v < min) v = min; else if (v > max) v = max; return v; }
	public static int Clamp(int v, int min, int max) { if (v < min) v = min; else if (v > max) v = max; return v; }
	public static float Clamp01(float v) { return v < 0f ? 0f : (v > 1f ? 1f : v); }
	public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
	public static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }
	public static float LerpAngle(float a, float b, float t) {
		float d = Repeat(b - a, 360f);
		if (d > 180f) d -= 360f;
		return a + d * Clamp01(t);
	}
	public static float MoveTowards(float cur, float target, float maxDelta) {
		if (Math.Abs(target - cur) <= maxDelta) return target;
		return cur + Sign(target - cur) * maxDelta;
	}
	public static float MoveTowardsAngle(float cur, float target, float maxDelta) {
		float d = DeltaAngle(cur, target);
		if (-maxDelta < d && d < maxDelta) return target;
		return MoveTowards(cur, cur + d, maxDelta);
	}
	public static float SmoothStep(float from, float to, float t) {
		t = Clamp01(t);
		t = -2f * t * t * t + 3f * t * t;
		return to * t + from * (1f - t);
	}
	public static float SmoothDamp(float cur, float target, ref float vel, float smoothTime, float maxSpeed, float deltaTime) {
		smoothTime = Max(0.0001f, smoothTime);
		float num = 2f / smoothTime, x = num * deltaTime;
		float e = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
		float change = cur - target, orig = target;
		float maxChange = maxSpeed * smoothTime;
		change = Clamp(change, -maxChange, maxChange);
		target = cur - change;
		float temp = (vel + num * change) * deltaTime;
		vel = (vel - num * temp) * e;
		float res = target + (change + temp) * e;
		if (orig - cur > 0f == res > orig) { res = orig; vel = (res - orig) / deltaTime; }
		return res;
	}
	public static float SmoothDamp(float cur, float target, ref float vel, float smoothTime) { return SmoothDamp(cur, target, ref vel, smoothTime, Infinity, Time.deltaTime); }
	public static float SmoothDamp(float cur, float target, ref float vel, float smoothTime, float maxSpeed) { return SmoothDamp(cur, target, ref vel, smoothTime, maxSpeed, Time.deltaTime); }
	public static float SmoothDampAngle(float cur, float target, ref float vel, float smoothTime, float maxSpeed, float deltaTime) {
		return SmoothDamp(cur, cur + DeltaAngle(cur, target), ref vel, smoothTime, maxSpeed, deltaTime);
	}
	public static float SmoothDampAngle(float cur, float target, ref float vel, float smoothTime) { return SmoothDampAngle(cur, target, ref vel, smoothTime, Infinity, Time.deltaTime); }
	public static float Repeat(float t, float length) { return t - Floor(t / length) * length; }
	public static float PingPong(float t, float length) { t = Repeat(t, length * 2f); return length - Math.Abs(t - length); }
	public static float InverseLerp(float a, float b, float v) { return a != b ? Clamp01((v - a) / (b - a)) : 0f; }
	public static float DeltaAngle(float cur, float target) { float d = Repeat(target - cur, 360f); if (d > 180f) d -= 360f; return d; }
	public static bool Approximately(float a, float b) { return Math.Abs(b - a) < Max(1E-06f * Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f); }
	public static bool IsPowerOfTwo(int v) { return v > 0 && (v & (v - 1)) == 0; }
	public static int ClosestPowerOfTwo(int v) { int p = 1; while (p * 2 <= v) p *= 2; return (v - p > p * 2 - v) ? p * 2 : p; }
	public static int NextPowerOfTwo(int v) { int p = 1; while (p < v) p *= 2; return p; }
	public static float Gamma(float v, float absmax, float gamma) {
		bool neg = v < 0f; float a = Math.Abs(v);
		if (a > absmax) return neg ? -a : a;
		float r = Pow(a / absmax, gamma) * absmax;
		return neg ? -r : r;
	}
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
	public static Vector3 onUnitSphere {
		get {
			float z = Range(-1f, 1f), a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(1f - z * z);
			return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
		}
	}
	public static Vector3 insideUnitSphere { get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); } }
	public static Vector2 insideUnitCircle {
		get { float a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(value); return new Vector2(r * Mathf.Cos(a), r * Mathf.Sin(a)); }
	}
	public static Quaternion rotation {
		get {
			Quaternion q = new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
			return q.normalized;
		}
	}
	public static Quaternion rotationUniform { get { return rotation; } }
}
}
