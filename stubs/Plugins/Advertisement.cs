// Stand-in for the Unity Ads package (UnityEngine.Advertisements): logs what would show.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public bool pause;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		static bool initialised;

		public static bool isSupported { get { return true; } }
		public static bool allowPrecache { get; set; }

		public static void Initialize(string appId, bool testMode)
		{
			Debug.Log("Unity Ads stand-in: Initialize " + appId);
			initialised = true;
		}

		public static bool isReady(string zoneId = null) { return initialised; }

		public static void Show(string zoneId = null, ShowOptions options = null)
		{
			Debug.Log("Unity Ads stand-in: ad shown" + (zoneId != null ? " in zone " + zoneId : ""));
			// Always reports Finished, synchronously; real Unity Ads may report Skipped or Failed,
			// later.
			if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
		}
	}
}
