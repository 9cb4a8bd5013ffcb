// Stand-in for the engine's Camera (real perspective/orthographic projection on the host's screen size) and Light.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

public class Camera : Behaviour {
	public float fieldOfView = 60f;
	public float nearClipPlane = 0.3f;
	public float farClipPlane = 1000f;
	public float depth;
	public int cullingMask = -1;
	public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
	public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
	public bool orthographic;
	public float orthographicSize = 5f;
	public Rect rect = new Rect(0f, 0f, 1f, 1f);
	public bool layerCullSpherical;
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
	public static Camera current { get { return null; } }
	public static Camera[] allCameras {
		get {
			List<Camera> l = new List<Camera>();
			foreach (Object o in FindObjectsOfType(typeof(Camera))) if (((Camera)o).enabled) l.Add((Camera)o);
			return l.ToArray();
		}
	}

	public float[] layerCullDistances {
		get { return (float[])m_layerCull.Clone(); }
		set { if (value != null && value.Length == 32) m_layerCull = (float[])value.Clone(); }
	}
	public Rect pixelRect {
		get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
		set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
	}
	public float pixelWidth { get { return pixelRect.width; } }
	public float pixelHeight { get { return pixelRect.height; } }
	public float aspect {
		get { if (m_aspect > 0f) return m_aspect; Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; }
		set { m_aspect = value; }
	}
	public void ResetAspect() { m_aspect = -1f; }

	// camera space here: +z forward (distance in front), ignoring scale
	Vector3 ToCam(Vector3 p) { return Quaternion.Inverse(transform.rotation) * (p - transform.position); }
	Vector3 FromCam(Vector3 c) { return transform.position + transform.rotation * c; }
	float HalfH(float z) { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f) * z; }

	public Vector3 WorldToViewportPoint(Vector3 p) {
		Vector3 c = ToCam(p);
		float hh = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f) * c.z;
		float hw = hh * aspect;
		return new Vector3(0.5f + 0.5f * c.x / hw, 0.5f + 0.5f * c.y / hh, c.z);
	}
	public Vector3 ViewportToWorldPoint(Vector3 v) {
		float hh = HalfH(v.z), hw = hh * aspect;
		return FromCam(new Vector3((v.x - 0.5f) * 2f * hw, (v.y - 0.5f) * 2f * hh, v.z));
	}
	public Vector3 ViewportToScreenPoint(Vector3 v) { Rect p = pixelRect; return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z); }
	public Vector3 ScreenToViewportPoint(Vector3 s) { Rect p = pixelRect; return new Vector3((s.x - p.x) / p.width, (s.y - p.y) / p.height, s.z); }
	public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
	public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
	public Ray ViewportPointToRay(Vector3 v) {
		Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
		if (orthographic) return new Ray(near, transform.forward);
		return new Ray(near, near - transform.position);
	}
	public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(ScreenToViewportPoint(s)); }

	// the engine's matrices: camera space looks down -z
	public Matrix4x4 worldToCameraMatrix {
		get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
	}
	public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }
	public Matrix4x4 projectionMatrix {
		get {
			if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			float h = orthographicSize, w = h * aspect;
			return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
		}
	}
	public void Render() { }
}

public enum LightType { Spot, Directional, Point, Area }
public enum LightShadows { None, Hard, Soft }

public class Light : Behaviour {
	public LightType type = LightType.Point;
	public Color color = new Color(1f, 1f, 1f, 1f);
	public float intensity = 1f;
	public float range = 10f;
	public float spotAngle = 30f;
	public LightShadows shadows = LightShadows.None;
	public float shadowStrength = 1f;
	public int cullingMask = -1;
	public Light() { }
}

public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

public sealed class QualitySettings {
	public static QualityLevel currentLevel = QualityLevel.Good;
	public static float lodBias = 1f;
	public static int pixelLightCount = 1;
	public static float shadowDistance = 40f;
	public static int vSyncCount;
	public static int antiAliasing;
	public static int GetQualityLevel() { return (int)currentLevel; }
	public static void SetQualityLevel(int index) { currentLevel = (QualityLevel)index; }
}

public sealed class RenderSettings {
	public static Material skybox;
	public static bool fog;
	public static Color fogColor = Color.gray;
	public static float fogDensity = 0.01f;
	public static float fogStartDistance;
	public static float fogEndDistance = 300f;
	public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
}

public sealed class SystemInfo {
	// the platform is Android (see Application.platform)
	public static string operatingSystem { get { return "Android OS 4.4.2 / API-19"; } }
	public static string deviceModel { get { return "Stand-in Device"; } }
}

// editor drawing: nothing is drawn here
public sealed class Gizmos {
	public static Color color = Color.white;
	public static Matrix4x4 matrix = Matrix4x4.identity;
	public static void DrawLine(Vector3 from, Vector3 to) { }
	public static void DrawRay(Vector3 from, Vector3 dir) { }
	public static void DrawRay(Ray r) { }
	public static void DrawSphere(Vector3 center, float radius) { }
	public static void DrawWireSphere(Vector3 center, float radius) { }
	public static void DrawCube(Vector3 center, Vector3 size) { }
	public static void DrawWireCube(Vector3 center, Vector3 size) { }
	public static void DrawIcon(Vector3 center, string name) { }
}
}
