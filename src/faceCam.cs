using UnityEngine;

/// <summary>
/// Turns this object's forward toward the main camera every frame; the camera is taken once in
/// Start.
/// </summary>
public class faceCam : MonoBehaviour {
	Transform m_camTran;
	Transform m_tran;
	// Use this for initialization
	void Start () {
		m_camTran = Camera.mainCamera.transform;
		m_tran = transform;
	}
	
	// Update is called once per frame
	void Update () {
		transform.forward = ( m_camTran.position - m_tran.position ).normalized;
	}
}
