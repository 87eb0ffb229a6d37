// Stand-in for the Vungle Unity plugin: no ad is ever available; every call is printed.
using System;
using UnityEngine;

public static class Vungle {
	public static Action onAdStartedEvent, onAdEndedEvent;
	public static Action<double, double> onAdViewedEvent;

	public static void init(string androidAppId, string iosAppId) { Debug.Log("[Vungle] init '" + androidAppId + "' '" + iosAppId + "'"); }

	public static bool isAdvertAvailable() { Debug.Log("[Vungle] ad available: no"); return false; }

	public static void playAd(bool incentivized = false, string user = "") { Debug.Log("[Vungle] play ad (incentivized " + incentivized + "): no ad"); }
}
