/*
 * Rating prompt. TryShow opens it unless the player has already rated, or SaveManager.MaxLevelLess
 * is true for the configured stage and level.
 */
using UnityEngine;

public class WindowRateUs : LastWindowBehavior<WindowRateUs>
{

	public void TryShow() {
		if (Singleton<SaveManager>.Instance.Rated) return;
		if (!Singleton<SaveManager>.Instance.MaxLevelLess(WindowShop.RATEUS_AFTER_STAGE,WindowShop.RATEUS_AFTER_LEVEL)) {
			showWindow();
		}
	}
	
	[Signal]
	void Late() {
		AnalyticsHelper.Event(TrackName(), "Late");
		hideWindow();
	}
	
	[Signal]
	void Rate() {
		AnalyticsHelper.Event(TrackName(), "Rate");
		Application.OpenURL("market://details?id=com.example.puzzlegame.free");
		Singleton<SaveManager>.Instance.Rated = true;
		hideWindow();
	}
	
	[Signal]
	void Close() {
		AnalyticsHelper.Event(TrackName(), "Close");
		Singleton<SaveManager>.Instance.Rated = true;
		hideWindow();
	}
	
	public override string TrackName() {
		return "Window rate us";
	}
}
