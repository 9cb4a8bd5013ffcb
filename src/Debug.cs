using UnityEngine;

/// <summary>
/// Named Debug so that unqualified Debug calls resolve here instead of to Unity's class. That is
/// why the calls below fully qualify UnityEngine.Debug.
/// </summary>
public class Debug {
	
	/// <summary>
	/// Prepended to every message, so "hit" is logged as "SytaRa-hit".
	/// </summary>
	private static string prefix = "SytaRa-";

	public static void Log(object message)
	{
		if(GLOBAL.DEBUGMODE) 
		{
	       {
				// Modified Unity Debug.Log
				UnityEngine.Debug.Log(prefix + message);
	       }
	   }
	}
	
	public static void LogWarning(object message)
	{
		if(GLOBAL.DEBUGMODE) 
		{
	       {
				// Modified Unity Debug.Log
				UnityEngine.Debug.LogWarning(prefix + message);
	       }
	   }
	}
	
	
	public static void LogError(object message)
	{
		if(GLOBAL.DEBUGMODE) 
		{
	       {
				// Modified Unity Debug.Log
				UnityEngine.Debug.LogError(prefix + message);
	       }
	   }
	}
	
	/// <summary>
	/// Pauses the editor only while DEBUGMODE is on.
	/// </summary>
	public static void Break () 
	{
		if(GLOBAL.DEBUGMODE) 
	    {
	        UnityEngine.Debug.Break();
	    }
	}
	
	public static void DrawRay ( Vector3 start, Vector3 dir ) 
	{
	}
	public static void DrawRay ( Vector3 start, Vector3 dir , Color color)
	{
    }

	public static void DrawRay ( Vector3 start, Vector3 dir , Color color, float duration  )
	{
    }
}
