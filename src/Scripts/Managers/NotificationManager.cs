/*
 * Schedules local notifications when the app pauses or quits and cancels them all when it starts
 * or resumes. SetNotifications builds a list of text keys with delays in seconds and sorts it by
 * delay, shortest first. Each entry is then sent as an ELANNotification, and only the last one,
 * with the longest delay, repeats daily. Titles and bodies are looked up from the key with
 * "_title" and "_body" suffixes.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class NotificationManager : Singleton<NotificationManager> {
    public void Prepare() {

    }

	void Awake () {
		ClearNotifications();
	}

	void OnApplicationQuit() {
		SetNotifications();
	}

	void OnApplicationPause(bool pause) {
        try {
		    if (pause) {
		    	 SetNotifications();
		    }
		    else {
		    	ClearNotifications();
		    }
        }
        catch (Exception e) {
            Logging.LogWarning("[NotificationManager] OnApplicationPause dropped\n" + e);
        }
	}

	/// <summary>
	/// Clears first so that repeated pauses do not stack duplicates; with notifications turned off
	/// in SaveManager, nothing is scheduled after the clear.
	/// </summary>
	void SetNotifications() {
		ClearNotifications();
		if (!Singleton<SaveManager>.Instance.Notifications) return;

        int sec = 0;

        DateTime now = DateTime.Now;
        DateTime today = DateTime.Today;
        DateTime tomorrow = today.AddDays(1);

        List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
	
        // Two consecutive midnights are exactly one day apart, so notif_return is always 86400
        // seconds away.
        sec = (int)(tomorrow - today).TotalSeconds;
        list.Add(new KeyValuePair<string,int>("notif_return", sec));

        // Seconds until the next local midnight; at 22:30, for example, this gives 5400.
        sec = (int)(tomorrow - now).TotalSeconds;
        list.Add(new KeyValuePair<string,int>("notif_wheel", sec));

        if(WindowWhatchVideo.CheckStatus() || Singleton<SaveManager>.Instance.NeedShowTV == 1) {
            sec = WindowShop.VIDEO_PUSH;
            list.Add(new KeyValuePair<string, int>("notif_free_energy", sec));
        }

        // The lives reminder is added only while lives are not full, timed to the restore delay
        // SaveManager reports.
        if (Singleton<SaveManager>.Instance && !Singleton<SaveManager>.Instance.FullLives()) {
   			sec = Singleton<SaveManager>.Instance.TimeToRestoreLiveAsSec(true);
            list.Add(new KeyValuePair<string,int>("notif_lives", sec));
        }

        // Sorted by delay, shortest first. For example, at 22:30 with lives due in 1200 s:
        // notif_lives 1200 gets number 1, notif_wheel 5400 gets 2, and notif_return 86400 gets 3
        // and is the only repeating one.
        list.Sort((KeyValuePair<string, int> x, KeyValuePair<string, int> y) => x.Value.CompareTo(y.Value));
       
        int number = 1;
        int count = list.Count;
        foreach(KeyValuePair<string, int> pair in list) {
		    AddNotification(pair.Key, pair.Value, number, (number == count));
		    number ++;
        }
	}

    /// <summary>
    /// Expresses seconds in the largest unit whose value stays at or below 60, rounding up at each
    /// step. 5400 s becomes 90 minutes, then 2 HOUR. 86400 s becomes 1440 minutes, then 24 HOUR.
    /// Past 60 hours, the hours are divided by 24 into DAY.
    /// </summary>
    void ConvertSec(int sec, ref int value, ref EnumTimeType type) {
        value = sec;
        if (value <= 60) {
            type = EnumTimeType.SECOND;
            return;
        }
        value = Mathf.CeilToInt(value / 60f);
        if (value <= 60) {
            type = EnumTimeType.MINUTE;
            return;
        }
        value = Mathf.CeilToInt(value / 60f);
        if (value <= 60) {
            type = EnumTimeType.HOUR;
            return;
        }
        value = Mathf.CeilToInt(value / 24f);
        type = EnumTimeType.DAY;
        return;
    }

	/// <summary>
	/// The key is turned into localized title and body strings before scheduling.
	/// </summary>
	void AddNotification(string text, int sec, int number, bool repeat)
	{
		string title = Singleton<TextManager>.Instance.GetText(text + "_title");
		string body  = Singleton<TextManager>.Instance.GetText(text + "_body");

		AddNotification(title, body, sec, number, repeat);
	}
	
	void AddNotification(string title, string body, int sec, int number, bool repeat)
	{
        Logging.Log("[NotificationManager] AddNotification " + title + " " + body + " " + sec.ToString() + " " + number.ToString() + " " + repeat.ToString());
        ELANNotification notification = new ELANNotification();
        notification.message = body;
        notification.title = title;
        // A repeating notification fires again once per day after its first delivery.
        if (repeat) {
            notification.repetitionTypeTime = EnumTimeType.DAY;
            notification.repetition = 1;
        }

        EnumTimeType type = EnumTimeType.SECOND;
        int value = sec;
        ConvertSec(sec, ref value, ref type);
        notification.delayTypeTime = EnumTimeType.SECOND;
        notification.delay = sec;

        notification.useSound = true;
        notification.useVibration = true;
        notification.soundName = "bing";

        notification.send();
        Logging.Log(notification.toString());
	}

	/// <summary>
	/// Cancels every notification pending with the plugin, not only those made here.
	/// </summary>
	void ClearNotifications() {
		ELANManager.CancelAllNotifications();
	}
}
