// Stand-in for the engine's Camera (real perspective/orthographic projection on the host's screen size) and Light.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public class Camera : Behaviour {
	public float fieldOfView = 60f;
	public float farClipPlane = 1000f;
	public bool orthographic;
	public float orthographicSize = 5f;
	public Rect rect = new Rect(0f, 0f, 1f, 1f);
	float[] m_layerCull = new float[32];
	float m_aspect = -1f;

	public Camera() { }

	// the enabled camera tagged MainCamera
	public static Camera main {
		get {
			foreach (Object o in FindObjectsOfType(typeof(Camera))) {
				Camera c = (Camera)o;
				if (c.enabled && c.tag == "MainCamera") return c;
			}
			return null;
		}
	}
	public static Camera mainCamera { get { return main; } }

	public float[] layerCullDistances {
		get { return (float[])m_layerCull.Clone(); }
		set { if (value != null && value.Length == 32) m_layerCull = (float[])value.Clone(); }
	}
	public Rect pixelRect {
		get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
		set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
	}
	public float aspect {
		get { if (m_aspect > 0f) return m_aspect; Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; }
		set { m_aspect = value; }
	}

	// camera space here: +z forward (distance in front), ignoring scale
	Vector3 ToCam(Vector3 p) { return Quaternion.Inverse(transform.rotation) * (p - transform.position); }

	public Vector3 WorldToViewportPoint(Vector3 p) {
		Vector3 c = ToCam(p);
		float hh = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f) * c.z;
		float hw = hh * aspect;
		return new Vector3(0.5f + 0.5f * c.x / hw, 0.5f + 0.5f * c.y / hh, c.z);
	}
	public Vector3 ViewportToScreenPoint(Vector3 v) { Rect p = pixelRect; return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z); }
	public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
}

public enum LightType { Spot, Directional, Point, Area }

public class Light : Behaviour {
	public LightType type = LightType.Point;
	public Color color = new Color(1f, 1f, 1f, 1f);
	public float intensity = 1f;
	public Light() { }
}

public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

public sealed class QualitySettings {
	public static QualityLevel currentLevel = QualityLevel.Good;
	public static float lodBias = 1f;
}

public sealed class RenderSettings {
	public static Material skybox;
}

public sealed class SystemInfo {
	/// <summary>
	/// This stub always gives this fixed text; Unity reports the system the player actually runs
	/// on.
	/// </summary>
	public static string operatingSystem { get { return "Android OS 4.4.2 / API-19"; } }
}

// editor drawing: nothing is drawn here
public sealed class Gizmos {
	public static Color color = Color.white;
	public static void DrawLine(Vector3 from, Vector3 to) { }
	public static void DrawSphere(Vector3 center, float radius) { }
	public static void DrawWireSphere(Vector3 center, float radius) { }
}
}
