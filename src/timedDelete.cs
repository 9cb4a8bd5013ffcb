using UnityEngine;

public class timedDelete : MonoBehaviour
{
	/// <summary>
	/// Public, so it can be set per object in the Inspector.
	/// </summary>
	public float destroyMeTime=10;

	// Use this for initialization
	void Start ()
	{
	}
}
