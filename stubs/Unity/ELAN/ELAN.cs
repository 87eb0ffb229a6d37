// Stand-in for Easy Local Android Notifications (ELAN): sent notifications are kept in a list and printed.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Nothing is ever delivered after its delay: send only adds to Scheduled, which
/// CancelAllNotifications empties.
/// </summary>
public enum EnumTimeType { SECOND, MINUTE, HOUR, DAY }

public class ELANNotification {
	public string title, message, soundName;
	public int delay, repetition;
	public EnumTimeType delayTypeTime, repetitionTypeTime;
	public bool useSound, useVibration;

	public void send() {
		ELANManager.Scheduled.Add(this);
		Debug.Log("[ELAN] scheduled " + toString());
	}

	public string toString() {
		return "'" + title + "': '" + message + "' in " + delay + " " + delayTypeTime + (repetition > 0 ? ", every " + repetition + " " + repetitionTypeTime : "");
	}
}

public static class ELANManager {
	public static readonly List<ELANNotification> Scheduled = new List<ELANNotification>();

	public static void CancelAllNotifications() {
		Debug.Log("[ELAN] " + Scheduled.Count + " notifications cancelled");
		Scheduled.Clear();
	}
}
