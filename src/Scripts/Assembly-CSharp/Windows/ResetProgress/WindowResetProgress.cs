/*
	Форточка подтверждения сброса прогресса
*/

using UnityEngine;

public class WindowResetProgress : LastWindowBehavior<WindowResetProgress>
{
	
	[Signal]
	void ResetProgress() {
		AnalyticsHelper.Event(name, "reset progress");
		if (LastWindowBehavior<WindowNotification>.Last() != null) {
			LastWindowBehavior<WindowNotification>.Last().ResetShow();
		} else {
			Singleton<SaveManager>.Instance.NewUser(true);
		}
	}
	
	[Signal]
	void Close() {
		AnalyticsHelper.Event(name, "close");
		hideWindow();
	}
	
	public override string TrackName() {
		return "Window reset progress";
	}
}
