using System;
using UnityEngine;

public static class SharedConfig {
	// the game's server: environment variable WIC_SERVER, this machine by default
	private const string SERVER_SETTING = "WIC_SERVER";
	private const string DEFAULT_SERVER = "http://127.0.0.1:8765";
	
	// mail and friend lists: rows of this height, friends two to a row
	private const float MAIL_ROW = 1.0f;
	private const float FRIEND_ROW = 0.85f;
	private const float FRIEND_COLUMN_X = 1.1f;
	
	private static bool develop = ReadDevelop();
	
	public static event Action OnChanged;
	
	public static bool DEVELOP {
		get {
			return develop;
		}
		set {
			develop = value;
			if (OnChanged != null) {
				OnChanged();
			}
		}
	}
	
	private static bool ReadDevelop() {
		string value = Environment.GetEnvironmentVariable("WIC_DEVELOP");
		return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
	}
	
	public static string GameRequestsUrl() {
		string url = Environment.GetEnvironmentVariable(SERVER_SETTING);
		if (string.IsNullOrEmpty(url)) {
			url = DEFAULT_SERVER;
		}
		return url.TrimEnd('/');
	}
	
	public static string AssetImagePath() {
		return GameRequestsUrl() + "/images";
	}
	
	public static Vector3 MailPositionDelta(int index) {
		return new Vector3(0, -MAIL_ROW * index, 0);
	}
	
	// add: this friend starts a new row
	public static Vector3 FriendPositionDelta(int index, ref bool add) {
		add = index % 2 == 0;
		return new Vector3(index % 2 == 0 ? -FRIEND_COLUMN_X : FRIEND_COLUMN_X, -FRIEND_ROW * (index / 2), 0);
	}
}
