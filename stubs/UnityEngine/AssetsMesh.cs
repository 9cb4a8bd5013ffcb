// Stand-in for the engine's Mesh and MeshFilter: vertex data kept as copies, real normals and bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public sealed class Mesh : Object {
	Vector3[] m_vertices = new Vector3[0], m_normals = new Vector3[0];
	Vector2[] m_uv = new Vector2[0], m_uv2 = new Vector2[0];
	Color[] m_colors = new Color[0];
	Vector4[] m_tangents = new Vector4[0];
	List<int[]> m_subMeshes = new List<int[]> { new int[0] };
	Bounds m_bounds;
	internal int version;
	internal Component owner;	// the MeshFilter whose own instance this is

	public Mesh() { name = ""; }

	static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
	void Changed() { version++; }

	public Vector3[] vertices { get { return Copy(m_vertices); } set { m_vertices = Copy(value); Changed(); } }
	public Vector3[] normals { get { return Copy(m_normals); } set { m_normals = Copy(value); Changed(); } }
	public Vector2[] uv { get { return Copy(m_uv); } set { m_uv = Copy(value); Changed(); } }
	public Vector4[] tangents { get { return Copy(m_tangents); } set { m_tangents = Copy(value); Changed(); } }
	public Color[] colors { get { return Copy(m_colors); } set { m_colors = Copy(value); Changed(); } }
	public int vertexCount { get { return m_vertices.Length; } }

	public int[] triangles {
		get { List<int> all = new List<int>(); foreach (int[] s in m_subMeshes) all.AddRange(s); return all.ToArray(); }
		// Indices are stored without being checked against the vertex count, unlike Unity, which
		// logs an error and rejects a triangle array whose indices reach past the vertices.
		set { m_subMeshes = new List<int[]> { Copy(value) }; RecalculateBounds(); }
	}

	public Bounds bounds { get { return m_bounds; } set { m_bounds = value; Changed(); } }

	public void RecalculateBounds() {
		if (m_vertices.Length == 0) { m_bounds = new Bounds(); Changed(); return; }
		Vector3 mn = m_vertices[0], mx = m_vertices[0];
		foreach (Vector3 v in m_vertices) { mn = Vector3.Min(mn, v); mx = Vector3.Max(mx, v); }
		Bounds b = new Bounds();
		b.SetMinMax(mn, mx);
		m_bounds = b;
		Changed();
	}

	// area-weighted face normals summed per vertex; clockwise front faces (left-handed)
	public void RecalculateNormals() {
		Vector3[] n = new Vector3[m_vertices.Length];
		foreach (int[] tris in m_subMeshes) {
			for (int i = 0; i + 2 < tris.Length; i += 3) {
				int a = tris[i], b = tris[i + 1], c = tris[i + 2];
				if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
				Vector3 f = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]);
				n[a] += f; n[b] += f; n[c] += f;
			}
		}
		for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
		m_normals = n;
		Changed();
	}

	internal Mesh Duplicate() {
		Mesh m = new Mesh();
		m.name = name;
		m.m_vertices = Copy(m_vertices); m.m_normals = Copy(m_normals); m.m_uv = Copy(m_uv); m.m_uv2 = Copy(m_uv2);
		m.m_colors = Copy(m_colors); m.m_tangents = Copy(m_tangents); m.m_bounds = m_bounds;
		m.m_subMeshes = new List<int[]>();
		foreach (int[] s in m_subMeshes) m.m_subMeshes.Add(Copy(s));
		return m;
	}
}

public sealed class MeshFilter : Component {
	Mesh m_mesh;
	public MeshFilter() { }

	public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; } }
	// as the engine: the first access gives this filter its own copy (or a new empty mesh)
	public Mesh mesh {
		get {
			if (m_mesh == null) { m_mesh = new Mesh(); m_mesh.owner = this; }
			else if (!ReferenceEquals(m_mesh.owner, this)) {
				Mesh m = m_mesh.Duplicate();
				m.name = m_mesh.name + " Instance";
				m.owner = this;
				m_mesh = m;
			}
			return m_mesh;
		}
		set { m_mesh = value; if (!ReferenceEquals(value, null)) value.owner = this; }
	}
}
}
