// Stand-in for the engine's Renderer, MeshRenderer, Material, Shader, Texture and Texture2D: state only.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public class Shader : Object {
	static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
	public Shader() { }
	// every name is found: there is no shader compiler here
	public static Shader Find(string name) {
		Shader s;
		if (!known.TryGetValue(name ?? "", out s)) { s = new Shader(); s.name = name ?? ""; known[s.name] = s; }
		return s;
	}
}

public class Material : Object {
	Shader m_shader;
	Dictionary<string, Color> colors = new Dictionary<string, Color>();
	Dictionary<string, float> floats = new Dictionary<string, float>();
	Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
	Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
	Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
	Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
	internal Renderer owner;	// the renderer whose own instance this is
	public int renderQueue = 2000;

	public Material() { m_shader = Shader.Find("Diffuse"); colors["_Color"] = Color.white; }
	public Material(Shader shader) { m_shader = shader; colors["_Color"] = Color.white; }
	// the engine compiles the given shader source; here it only names the shader
	public Material(string contents) { m_shader = Shader.Find(contents); colors["_Color"] = Color.white; }
	public Material(Material source) { name = source.name; m_shader = source.m_shader; renderQueue = source.renderQueue; CopyPropertiesFromMaterial(source); }

	public Shader shader { get { return m_shader; } set { m_shader = value; } }
	public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
	public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
	public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
	public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

	public void SetColor(string p, Color c) { colors[p] = c; }
	public Color GetColor(string p) { Color c; return colors.TryGetValue(p, out c) ? c : new Color(0, 0, 0, 0); }
	public void SetFloat(string p, float f) { floats[p] = f; }
	public float GetFloat(string p) { float f; return floats.TryGetValue(p, out f) ? f : 0f; }
	public void SetVector(string p, Vector4 v) { vectors[p] = v; }
	public Vector4 GetVector(string p) { Vector4 v; return vectors.TryGetValue(p, out v) ? v : Vector4.zero; }
	public void SetTexture(string p, Texture t) { textures[p] = t; }
	public Texture GetTexture(string p) { Texture t; return textures.TryGetValue(p, out t) ? t : null; }
	public void SetTextureOffset(string p, Vector2 v) { offsets[p] = v; }
	public Vector2 GetTextureOffset(string p) { Vector2 v; return offsets.TryGetValue(p, out v) ? v : Vector2.zero; }
	public void SetTextureScale(string p, Vector2 v) { scales[p] = v; }
	public Vector2 GetTextureScale(string p) { Vector2 v; return scales.TryGetValue(p, out v) ? v : Vector2.one; }
	public bool HasProperty(string p) {
		return colors.ContainsKey(p) || floats.ContainsKey(p) || vectors.ContainsKey(p) || textures.ContainsKey(p) || p == "_MainTex";
	}
	public void CopyPropertiesFromMaterial(Material m) {
		colors = new Dictionary<string, Color>(m.colors);
		floats = new Dictionary<string, float>(m.floats);
		vectors = new Dictionary<string, Vector4>(m.vectors);
		textures = new Dictionary<string, Texture>(m.textures);
		offsets = new Dictionary<string, Vector2>(m.offsets);
		scales = new Dictionary<string, Vector2>(m.scales);
	}
}

public class Texture : Object {
	protected int m_width, m_height;
	public Texture() { }
	public virtual int width { get { return m_width; } set { m_width = value; } }
	public virtual int height { get { return m_height; } set { m_height = value; } }
	public FilterMode filterMode = FilterMode.Bilinear;
	public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
	public int anisoLevel = 1;
	public float mipMapBias;
}

public enum FilterMode { Point, Bilinear, Trilinear }
public enum TextureWrapMode { Repeat, Clamp }
public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13 }

public class Texture2D : Texture {
	Color[] pixels;
	public TextureFormat format = TextureFormat.ARGB32;
	public int mipmapCount = 1;

	public Texture2D() { }
	public Texture2D(int width, int height) { m_width = width; m_height = height; }
	public Texture2D(int width, int height, TextureFormat format, bool mipmap) { m_width = width; m_height = height; this.format = format; }

	Color[] Pix() { if (pixels == null || pixels.Length != m_width * m_height) pixels = new Color[m_width * m_height]; return pixels; }
	public Color GetPixel(int x, int y) {
		if (m_width == 0 || m_height == 0) return Color.clear;
		x = Math.Min(Math.Max(x, 0), m_width - 1); y = Math.Min(Math.Max(y, 0), m_height - 1);
		return Pix()[y * m_width + x];
	}
	public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_width && y < m_height) Pix()[y * m_width + x] = c; }
	public Color[] GetPixels() { return (Color[])Pix().Clone(); }
	public void SetPixels(Color[] c) { if (c != null && c.Length == m_width * m_height) pixels = (Color[])c.Clone(); }
	public void Apply() { }
	public void Apply(bool updateMipmaps) { }
	public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
	public bool Resize(int w, int h) { m_width = w; m_height = h; pixels = null; return true; }
}

public class Renderer : Component {
	Material[] m_materials = new Material[0];
	bool m_enabled = true;
	public bool castShadows = true;
	public bool receiveShadows = true;
	public int lightmapIndex = -1;

	public Renderer() { }

	public bool enabled { get { return m_enabled; } set { m_enabled = value; } }

	public Material sharedMaterial {
		get { return m_materials.Length > 0 ? m_materials[0] : null; }
		set { if (m_materials.Length == 0) m_materials = new Material[1]; else m_materials = (Material[])m_materials.Clone(); m_materials[0] = value; }
	}
	public Material[] sharedMaterials {
		get { return (Material[])m_materials.Clone(); }
		set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
	}
	// as the engine: reading gives this renderer its own copy of each shared material, once
	Material Own(int i) {
		Material m = m_materials[i];
		if (m == null || ReferenceEquals(m.owner, this)) return m;
		Material c = new Material(m);
		c.name = m.name + " (Instance)";
		c.owner = this;
		m_materials[i] = c;
		return c;
	}
	public Material material {
		get { return m_materials.Length == 0 ? null : Own(0); }
		set { sharedMaterial = value; }
	}
	public Material[] materials {
		get { for (int i = 0; i < m_materials.Length; i++) Own(i); return (Material[])m_materials.Clone(); }
		set { sharedMaterials = value; }
	}

	// world-space box around the mesh bounds
	public Bounds bounds {
		get {
			MeshFilter mf = GetComponent<MeshFilter>();
			Bounds lb = mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds();
			Vector3 c = lb.center, e = lb.extents;
			Bounds wb = new Bounds(transform.TransformPoint(c), Vector3.zero);
			for (int i = 0; i < 8; i++)
				wb.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
			return wb;
		}
	}
	// seen by a live camera: enabled, active, centre in some camera's view
	public bool isVisible {
		get {
			if (!m_enabled || !gameObject.activeInHierarchy) return false;
			Vector3 c = bounds.center;
			foreach (Camera cam in Camera.allCameras) {
				Vector3 v = cam.WorldToViewportPoint(c);
				if (v.z > 0f && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f) return true;
			}
			return false;
		}
	}
}

public class MeshRenderer : Renderer {
	public MeshRenderer() { }
}
}
