using UnityEngine;

public class WindowWhatchVideo : LastWindowBehavior<WindowWhatchVideo>
{
	private static bool autoShowed = false;

	// the offer stands while the profile still needs a video shown
	public static bool CheckStatus() {
		return Singleton<SaveManager>.Instance.NeedShowTV > 0;
	}

	// shown by itself once a session, past the login screen, when no popup, tutorial or loading is in the way
	public static void TryAutoShow() {
		if (!autoShowed && Singleton<Game>.Instance.InitialLogined && Last() != null && CheckStatus() && WindowHelpYourFriends.AutoShowAvailable()) {
			autoShowed = true;
			Last().showWindow();
		}
	}

	[Signal]
	private void WatchVideo() {
		AnalyticsHelper.Event(name, "watch");
		hideWindow();
		Singleton<AdsManager>.Instance.VideoAds();
	}

	public override string TrackName() {
		return "Window watch video";
	}
}
