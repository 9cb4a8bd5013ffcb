using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

public class EZUtil
{
	#region public static methods
	/// <summary>
	/// Generates an MD5 hash and returns the string.
	/// </summary>
	/// <param name="strToEncrypt">The string to hash</param>
	/// <returns></returns>
	public static string Md5Sum(string strToEncrypt)
	{
		System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);

		// encrypt bytes
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);

		// Convert the encrypted bytes back to a string (base 16)
		string hashString = string.Empty;

		for (int i = 0; i < hashBytes.Length; i++)
		{
			// Each byte becomes two lowercase hex digits, so 16 bytes give 32 characters and the
			// final pad never adds anything.
			hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}

		return hashString.PadLeft(32, '0');
	}


	/// <summary>
	/// Finds the child transform.
	/// </summary>
	/// <returns>The child transform.</returns>
	/// <param name="tr">Transform.</param>
	/// <param name="name">Name of the GameObject we are trying to find.</param>
	public static Transform FindChildTransform(Transform tr, string name)
	{
		foreach (Transform child in tr)
		{
			if (child.name == name)
				return child;
		} // end foreach child

		// not found at this level so recurse and see all their children
		foreach (Transform child in tr)
		{
			Transform found;
			// Assignment inside the test uses Unity's implicit bool conversion, true for a live
			// object.
			if ((found = FindChildTransform(child, name)))
				return found;
		} // end foreach child
		return null;
	}


	/// <summary>
	/// Finds the child object by name recursively
	/// </summary>
	/// <param name="tr">Trans.</param>
	/// <param name="name">Name of the gameobject .</param>
	public static GameObject FindChildObject(Transform tr, string name)
	{
		foreach (Transform child in tr)
		{
			if (child.name == name)
				return child.gameObject;
		} // end foreach child

		// not found at this level so recurse and see all their children
		foreach (Transform child in tr)
		{
			Transform found;
			// Recursion goes through FindChildTransform; the first match at this level still wins.
			if ((found = FindChildTransform(child, name)))
				return found.gameObject;
		} // end foreach child
		return null;
	}


	/// <summary>
	/// Finds the object by name. this is case insensitive
	/// </summary>
	/// <returns>The non null gameobjects with the name passed in</returns>
	/// <param name="name">Name.</param>
	public static List<GameObject> FindObjects(string name)
	{
		// Whole-name match, case-insensitive; an empty list when nothing matches.
		name = name.ToLower();
		UnityEngine.Object[] objects = UnityEngine.Object.FindSceneObjectsOfType(typeof(GameObject));
		List<GameObject> list = new List<GameObject>();
		foreach (GameObject go in objects)
		{
			if (go.name.ToLower() == name)
				list.Add(go);
		}

		return list;
	}


	/// <summary>
	/// Finds objects containing the text
	/// </summary>
	/// <returns>The non null GameObjects whose name contains the text</returns>
	/// <param name="name">Name.</param>
	public static List<GameObject> FindObjectsContaining(string name)
	{
		name = name.ToLower();
		UnityEngine.Object[] objects = UnityEngine.Object.FindSceneObjectsOfType(typeof(GameObject));
		List<GameObject> list = new List<GameObject>();
		foreach (GameObject go in objects)
		{
			string goName = go.name.ToLower();
			if (goName.Contains(name))
				list.Add(go);
		}

		return list;
	}


	/// <summary>
	/// Computes the distance from P to the nearest point on the line segment which is
	/// defined by (start, end).
	/// </summary>
	public static float DistPointToLineSegment(Vector3 P, Vector3 start, Vector3 end)
	{
		Vector3 outPoint;
		return DistPointToLineSegment(P, start, end, out outPoint);
	}


	// same as above but also gives point on line where distance is computed
	public static float DistPointToLineSegment(Vector3 P, Vector3 start, Vector3 end, out Vector3 outPoint)
	{
		// Return minimum distance between line segment vw and point p
		Vector3 v = end - start;
		Vector3 w = P - start;

		float c1 = Vector3.Dot(w, v);
		// Projection falls before start, so start is the closest point.
		if (c1 <= 0)
		{
			outPoint = start;
			return Vector3.Distance(P, start);
		}

		float c2 = Vector3.Dot(v, v);
		// Projection lies past end, so end is the closest point.
		if (c2 <= c1)
		{
			outPoint = end;
			return Vector3.Distance(P, end);
		}

		// Example: start (0,0,0), end (2,0,0), P (1,1,0) gives b 0.5, point (1,0,0), distance 1.
		float b = c1 / c2;
		outPoint = start + b * v;
		return Vector3.Distance(P, outPoint);
	}


	/// <summary>
	/// Computes the distance from P to the infinite line through start and end.
	/// </summary>
	public static float DistPointToLine(Vector3 P, Vector3 start, Vector3 end)
	{
		Vector3 outPoint;
		return DistPointToLine(P, start, end, out outPoint);
	}


	public static float DistPointToLine(Vector3 P, Vector3 start, Vector3 end, out Vector3 outPoint)
	{
		// Return minimum distance between line vw and point p
		Vector3 v = end - start;
		Vector3 w = P - start;

		float c1 = Vector3.Dot(w, v);
		float c2 = Vector3.Dot(v, v);
		// If start equals end, c2 is 0 and b becomes NaN or infinite.
		float b = c1 / c2;
		outPoint = start + b * v;
		return Vector3.Distance(P, outPoint);
	}


	/// <summary>
	/// Useful for quickly getting a singleton. If the singleton is not found it returns null and logs the qurstion and stack trace
	/// of the question to fatal_error_debug.txt in the temp folder
	/// </summary>
	/// <returns>The single instance of class.</returns>
	/// <param name="pointer">Pointer.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T GetSingleInstanceOfClass<T>(ref T pointer) where T : UnityEngine.Object
	{
		try
		{
			// convoluted test due to stupid Unity bug
			if ((T)pointer == null)
			{
				pointer = UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
				if (pointer == null)
					WriteFile("Failed to get pointer to static: " + typeof(T).ToString());
			}
		}
		catch (Exception e)
		{
			WriteFile("Failed to get pointer to static: " + typeof(T).ToString() + "\r\nStack Trace: " + e.StackTrace);
		}

		return pointer;
	}


	/// <summary>
	/// Callback to write text to the fatal_error_debug.txt in the temp folder
	/// </summary>
	/// <param name="text">Text.</param>
	public static void WriteFile(string text)
	{
		// create a writer and open the file
		TextWriter tw = new StreamWriter(Path.Combine(Path.GetTempPath(), "fatal_error_debug.txt"), true);

		// write a line of text to the file
		tw.WriteLine(System.DateTime.Now.ToShortTimeString() + ": " + text);

		// close the stream
		tw.Flush();
		tw.Close();
	}
	#endregion
}
