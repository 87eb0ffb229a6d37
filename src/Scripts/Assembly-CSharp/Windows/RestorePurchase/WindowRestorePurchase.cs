/*
 * Restore-purchases prompt. Its button logs an event and calls WindowShop's static
 * RestorePurchases; Close logs an event and hides the window.
 */
using UnityEngine;

public class WindowRestorePurchase : LastWindowBehavior<WindowRestorePurchase>
{
	[Signal]
	void RestorePurchases() {
		AnalyticsHelper.Event(name, "restore purchases");
		WindowShop.RestorePurchases();
	}
	
	[Signal]
	void Close() {
		AnalyticsHelper.Event(name, "close");
		hideWindow();
	}
	
	public override string TrackName() {
		return "Window restore purchases";
	}
}
