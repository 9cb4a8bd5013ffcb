using UnityEngine;

/// <summary>
/// Fades a mesh's alpha, or a shader float, between startFadeDist and maxDist from the main camera.
/// </summary>
public class FadeAlphaWithDistance : MonoBehaviour
{
	public bool lowSpecDestroy = true;	// kill if device is slow
	
	public float maxDist = 1500f;	// furthest you can see 
	public float startFadeDist = 1000f;	// distance to start fading
	public bool shaderParam = false;	// use shader or default method
	public string shaderFade = string.Empty;
	public float shaderBaseFloat = 0.9f;
		
	
	private Color baseCol;
	private Material cloneMat;
	private Material[] mats;
	
	private float divRange;
	
	private MeshRenderer mesh;
	
	void Start () 
	{
		mesh = GetComponentInChildren<MeshRenderer>();
		if(mesh == null)
		{
			Debug.LogWarning("FadeAlphaWithDistance, cant find mesh, DESTROYING  SELF!");
			GameObject.Destroy(this);
			return;
		}
			
		// setup material
		int matsNum = mesh.materials.Length;
		
		// only do this once, one on start, create a new material w/ these properties
		if(cloneMat == null)
		{
			// Only the first material is copied, and the renderer is left with just that copy, so
			// the shared asset is never modified.
			cloneMat = new Material(mesh.materials[0]);
			mats = new Material[1];
			mats[0] = cloneMat;

			// setup std transparent cutoff 
			if(!shaderParam)
				baseCol = cloneMat.color;     

			// apply new material
			mesh.materials = mats;
		}
			
		// setup min/max range
		divRange = maxDist - startFadeDist;
		
        if (MainLoop_Script.m != null)
        {

            // Slow devices drop the object here, after its material has already been cloned.
            if (MainLoop_Script.m.device_slow && lowSpecDestroy)
            {
                GameObject.Destroy(gameObject);
                return;
            }
        }	
	}
	
	void Update()
	{
		float currFloat;
		var dist = (transform.position-Camera.main.transform.position).magnitude;	// tweak this for distance method
		
		// calc the baseColor/Shader we should use
		if(shaderParam)
			currFloat = 1f;	
		else
			currFloat = baseCol.a;
		
		// one more step to get value between 0..1
		var r = (dist-startFadeDist)/divRange;
		
		// clamp
		r = Mathf.Clamp01(r);
		
		// invert it
		r = 1f-r;
		
		// final check
		if(dist >= maxDist)		// out of range
			r = 0.0f;
		else if(dist < startFadeDist)	// no need for fade, closer 
			r = 1.0f;
		
		// apply modifier
		currFloat = Mathf.Lerp(0f, currFloat, r);	
		
		// apply new trans
		if(shaderParam)	// using shader, get shader fields
		{
			// shaderFade must name a float property on the cloned material's shader.
			mats[0].SetFloat(shaderFade, currFloat);
			mesh.materials = mats;	// update shader to render			
		}
		else
		{
			Color c = baseCol;
			c.a = currFloat;	// fade out alpha over distance
			mats[0].color = c;
			mesh.materials = mats;	// update mat to render
		}

		// lastly, cull if alpha is too small
		if(r == 0.0f)
		{
			if(mesh.enabled)
				mesh.enabled = false;
		}
		else	// make sure we are rendering
		{
			if(!mesh.enabled)
				mesh.enabled = true;
		}
	}
}
