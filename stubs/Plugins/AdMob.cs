// Stand-in for the AdMob Android plugin (AdMobAndroid, AdMobAndroidAd, AdMobAdPlacement): logs what would show.
using UnityEngine;

/// <summary>
/// Only logs; a requested interstitial is ready at once, without AdMob's network load.
/// </summary>
public enum AdMobAndroidAd { SmartBanner }

public enum AdMobAdPlacement { BOTTOM_CENTER }

public static class AdMobAndroid
{
	static bool interstitialLoaded;

	public static void createBanner(string adUnitId, AdMobAndroidAd type, AdMobAdPlacement placement)
	{
		Debug.Log("AdMob stand-in: banner " + type + " at " + placement + " (" + adUnitId + ")");
	}

	public static void destroyBanner() { Debug.Log("AdMob stand-in: banner removed"); }

	public static void requestInterstital(string adUnitId)
	{
		Debug.Log("AdMob stand-in: interstitial requested (" + adUnitId + ")");
		interstitialLoaded = true;
	}

	public static bool isInterstitalReady() { return interstitialLoaded; }

	public static void displayInterstital()
	{
		if (!interstitialLoaded) return;
		Debug.Log("AdMob stand-in: interstitial shown");
		interstitialLoaded = false;
	}
}
