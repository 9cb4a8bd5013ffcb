// Stand-in for the outside SpriteManager/Sprite code: sprites batched as quads in one Mesh on the manager's GameObject (place it at the origin, unrotated: vertices are in world space).
using System.Collections;
using UnityEngine;

public class SpriteManager : MonoBehaviour
{
	public Material material;
	public bool autoUpdateBounds;

	protected ArrayList activeBlocks = new ArrayList();		// sprites following their client Transform
	protected ArrayList activeBillboards = new ArrayList();	// sprites turned to the camera
	protected ArrayList playingAnimations = new ArrayList();

	protected internal Vector3[] vertices = new Vector3[0];
	protected internal Vector2[] UVs = new Vector2[0];
	protected internal Color[] colors = new Color[0];
	protected int[] triIndices = new int[0];
	protected Mesh mesh;

	protected bool vertsChanged, uvsChanged, colorsChanged, vertCountChanged, updateBounds;
	protected float animTimeElapsed;
	protected int i;
	protected Sprite tempSprite;

	protected void Awake()
	{
		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter == null) filter = gameObject.AddComponent<MeshFilter>();
		MeshRenderer rend = GetComponent<MeshRenderer>();
		if (rend == null) rend = gameObject.AddComponent<MeshRenderer>();
		if (material != null) rend.material = material;
		mesh = new Mesh();
		filter.mesh = mesh;
	}

	public Sprite AddSprite(GameObject client, float width, float height, Vector2 lowerLeftUV, Vector2 UVDimensions, bool billboarded)
	{
		Sprite s = new Sprite(this, client.transform);
		s.SetSizeXY(width, height);
		s.lowerLeftUV = lowerLeftUV;
		s.uvDimensions = UVDimensions;
		activeBlocks.Add(s);
		if (billboarded) SetBillboarded(s);
		else Rebuild();
		return s;
	}

	public void SetBillboarded(Sprite s)
	{
		activeBlocks.Remove(s);
		if (!activeBillboards.Contains(s)) activeBillboards.Add(s);
		s.billboarded = true;
		Rebuild();
	}

	public void RemoveSprite(Sprite s)
	{
		activeBlocks.Remove(s);
		activeBillboards.Remove(s);
		playingAnimations.Remove(s);
		Rebuild();
	}

	// Lays every sprite out again: four vertices and two triangles each, in list order.
	void Rebuild()
	{
		int n = activeBlocks.Count + activeBillboards.Count;
		vertices = new Vector3[n * 4];
		UVs = new Vector2[n * 4];
		colors = new Color[n * 4];
		triIndices = new int[n * 6];
		int k = 0;
		foreach (ArrayList list in new ArrayList[] { activeBlocks, activeBillboards }) {
			foreach (Sprite s in list) {
				s.mv1 = k * 4; s.mv2 = k * 4 + 1; s.mv3 = k * 4 + 2; s.mv4 = k * 4 + 3;
				int[] tri = { s.mv1, s.mv4, s.mv3, s.mv3, s.mv2, s.mv1 };
				tri.CopyTo(triIndices, k * 6);
				s.Transform();
				SetUV(s);
				s.SetColor(s.color);
				k++;
			}
		}
		vertCountChanged = true;
		updateBounds = true;
	}

	void SetUV(Sprite s)
	{
		Vector2 a = s.lowerLeftUV, d = s.uvDimensions;
		UVs[s.mv1] = new Vector2(a.x, a.y + d.y);
		UVs[s.mv2] = a;
		UVs[s.mv3] = new Vector2(a.x + d.x, a.y);
		UVs[s.mv4] = a + d;
	}

	public void UpdateUV(Sprite s)
	{
		SetUV(s);
		uvsChanged = true;
	}

	internal void ColorChanged() { colorsChanged = true; }

	public void Transform(Sprite s)
	{
		s.Transform();
		vertsChanged = true;
	}

	public void UpdatePositions() { vertsChanged = true; }

	public void UpdateBounds() { updateBounds = true; }
}

public class Sprite
{
	readonly SpriteManager m_manager;
	public Transform clientTransform;
	public bool billboarded;

	// Vertex indices in the manager's mesh, and corner offsets (top-left, bottom-left, bottom-right, top-right) in the client's space.
	public int mv1, mv2, mv3, mv4;
	public Vector3 v1, v2, v3, v4;

	public Vector2 lowerLeftUV;
	public Vector2 uvDimensions;
	Color m_color = Color.white;

	public Sprite(SpriteManager manager, Transform client)
	{
		m_manager = manager;
		clientTransform = client;
	}

	public Color color { get { return m_color; } }

	public void SetColor(Color c)
	{
		m_color = c;
		m_manager.colors[mv1] = m_manager.colors[mv2] = m_manager.colors[mv3] = m_manager.colors[mv4] = c;
		m_manager.ColorChanged();
	}

	// A quad in the client's XY plane.
	public void SetSizeXY(float w, float h)
	{
		v1 = new Vector3(-w / 2, h / 2, 0); v2 = new Vector3(-w / 2, -h / 2, 0);
		v3 = new Vector3(w / 2, -h / 2, 0); v4 = new Vector3(w / 2, h / 2, 0);
	}

	// A quad in the client's XZ plane.
	public void SetSizeXZ(float w, float h)
	{
		v1 = new Vector3(-w / 2, 0, h / 2); v2 = new Vector3(-w / 2, 0, -h / 2);
		v3 = new Vector3(w / 2, 0, -h / 2); v4 = new Vector3(w / 2, 0, h / 2);
	}

	// Writes the corners to the manager's vertices: from the client Transform, or turned to the main camera for a billboard.
	public void Transform()
	{
		Vector3[] verts = m_manager.vertices;
		if (billboarded) {
			Vector3 pos = clientTransform.position;
			Transform cam = Camera.main != null ? Camera.main.transform : null;
			verts[mv1] = pos + (cam != null ? cam.TransformDirection(v1) : v1);
			verts[mv2] = pos + (cam != null ? cam.TransformDirection(v2) : v2);
			verts[mv3] = pos + (cam != null ? cam.TransformDirection(v3) : v3);
			verts[mv4] = pos + (cam != null ? cam.TransformDirection(v4) : v4);
		} else {
			verts[mv1] = clientTransform.TransformPoint(v1);
			verts[mv2] = clientTransform.TransformPoint(v2);
			verts[mv3] = clientTransform.TransformPoint(v3);
			verts[mv4] = clientTransform.TransformPoint(v4);
		}
	}

	// Frame animation: the game never starts one, so no sprite is ever in the playing list.
	public bool StepAnim(float time) { return false; }
}
