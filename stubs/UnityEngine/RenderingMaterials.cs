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
		// In this stub a null or unknown name gives a new empty shader, cached under that name;
		// Unity returns null when no shader of that name exists.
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
	public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

	public void SetColor(string p, Color c) { colors[p] = c; }
	public Color GetColor(string p) { Color c; return colors.TryGetValue(p, out c) ? c : new Color(0, 0, 0, 0); }
	public void SetFloat(string p, float f) { floats[p] = f; }
	public float GetFloat(string p) { float f; return floats.TryGetValue(p, out f) ? f : 0f; }
	public void SetTextureOffset(string p, Vector2 v) { offsets[p] = v; }
	public Vector2 GetTextureOffset(string p) { Vector2 v; return offsets.TryGetValue(p, out v) ? v : Vector2.zero; }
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
	public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
}

public enum TextureWrapMode { Repeat, Clamp }
public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13 }

public class Texture2D : Texture {
	public TextureFormat format = TextureFormat.ARGB32;

	public Texture2D() { }
	public Texture2D(int width, int height) { m_width = width; m_height = height; }
	/// <summary>
	/// The mipmap argument is ignored here, and no mip levels are kept; Unity builds a mip chain
	/// when it is true.
	/// </summary>
	public Texture2D(int width, int height, TextureFormat format, bool mipmap) { m_width = width; m_height = height; this.format = format; }

	/// <summary>
	/// These do nothing in this stub, since no pixel data is kept; Unity uploads the changed pixels
	/// to the GPU.
	/// </summary>
	public void Apply() { }
	public void Apply(bool updateMipmaps) { }
	public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
}

public class Renderer : Component {
	Material[] m_materials = new Material[0];
	bool m_enabled = true;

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
}

public class MeshRenderer : Renderer {
	public MeshRenderer() { }
}
}
