/*
 * Window asking friends for either lives or keys. RequestLives or RequestKeys sets currBox before
 * showing the window. That value later picks which request askFriends forwards to
 * WindowSelectFriends, and which name and label the analytics events use.
 */
using System.Security.Cryptography;
using UnityEngine;

public class WindowAskFriends : LastWindowBehavior<WindowAskFriends>
{
	private string currBox = string.Empty;

	[Signal]
	private void askFriends() {
		AnalyticsHelper.Event(name, "ask friends", currBox, 0);
		// With no friend-selection window, no request is sent, but the window still hides.
		if (LastWindowBehavior<WindowSelectFriends>.Last() != null) {
			if (currBox == "life") {
				LastWindowBehavior<WindowSelectFriends>.Last().RequestLives();
			}
			if (currBox == "key") {
				LastWindowBehavior<WindowSelectFriends>.Last().RequestKeys();
			}
		}
		hideWindow();
	}

	public override void TrackShowWindow() {
		AnalyticsHelper.Event(name, "show", currBox, 0);
	}

	public override void TrackHideWindow() {
		AnalyticsHelper.Event(name, "close", currBox, 0);
	}

	public void RequestLives() {
		currBox = "life";
		showWindow();
	}

	public void RequestKeys() {
		currBox = "key";
		showWindow();
	}

	public override string TrackName() {
		if (currBox == "life") {
			return "Window ask friends lifes";
		}
		if (currBox == "key") {
			return "Window ask friends keys";
		}
		// Fallback when neither request method has set currBox.
		return "Window ask friends";
	}
}
