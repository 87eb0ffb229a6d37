// Stand-in for the AdColony Unity plugin 2.x: no ad is ever available; every call is printed.
using UnityEngine;

/// <summary>
/// None of the four callbacks is ever raised here, where the plugin calls them as ads play, and
/// StatusForZone always answers "off".
/// </summary>
public static class AdColony {
	public delegate void VideoStartedDelegate();
	public delegate void VideoFinishedDelegate(bool ad_shown);
	public delegate void V4VCResultDelegate(bool success, string name, int amount);
	public delegate void AdAvailabilityChangeDelegate(bool available, string zone_id);

	public static VideoStartedDelegate OnVideoStarted;
	public static VideoFinishedDelegate OnVideoFinished;
	public static V4VCResultDelegate OnV4VCResult;
	public static AdAvailabilityChangeDelegate OnAdAvailabilityChange;

	public static void Configure(string app_version, string app_id, params string[] zone_ids) {
		Debug.Log("[AdColony] configure " + app_id + " " + app_version + " zones " + string.Join(",", zone_ids));
	}

	public static string StatusForZone(string zone_id) { Debug.Log("[AdColony] status of " + zone_id + ": off"); return "off"; }

	public static bool IsVideoAvailable(string zone_id) { return No("video available in " + zone_id); }

	public static bool IsV4VCAvailable(string zone_id) { return No("V4VC available in " + zone_id); }

	public static bool ShowVideoAd(string zone_id) { return No("show video in " + zone_id); }

	public static bool OfferV4VC(bool popup_result, string zone_id) { return No("offer V4VC in " + zone_id); }

	static bool No(string what) {
		Debug.Log("[AdColony] " + what + ": no ad");
		return false;
	}
}
