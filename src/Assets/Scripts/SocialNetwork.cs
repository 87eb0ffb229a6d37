using UnityEngine;
using System;
using System.Collections.Generic;

// the game's social network, over its one client VKHelper (created here)
public class SocialNetwork : Singleton<SocialNetwork> {
	public static event Action<bool> OnLoginedIn;
	public static event Action OnRefreshedFriends;
	public static event Action<string, int, string> OnPurchase; // product, amount, info of a purchase paid through the network

	private SocialInterface social;
	private bool logined;
	private SocialUser user;

	protected SocialNetwork() {}

	void Awake() {
		try {
			social = gameObject.AddComponent<VKHelper>();
		} catch {
			Logging.LogWarning("[SocialNetwork] Awake dropped");
		}
	}

	public string SocialPref() {
		return social != null ? social.SocialPref() : string.Empty;
	}

	public bool IsLogined() {
		return social != null && social.IsLogined;
	}

	public void Login() {
		try {
			social.Login();
		} catch {
			Logging.LogWarning("[SocialNetwork] Login dropped");
		}
	}

	public void Logout() {
		try {
			social.Logout();
		} catch {
			Logging.LogWarning("[SocialNetwork] Logout dropped");
		}
	}

	// VKHelper reports the sign-in state; on sign-in the user and friends are asked for
	public void LoginedIn(bool state) {
		try {
			if (logined == state) return;
			logined = state;
			user = state ? new SocialUser(new Dictionary<string, object>()) : null;
			if (OnLoginedIn != null) OnLoginedIn(state);
			if (state) {
				social.RequestSocialUser();
				social.RequestSocialFriends();
			}
		} catch {
			Logging.LogWarning("[SocialNetwork] LoginedIn dropped");
		}
	}

	// VKHelper hands over the signed-in player: {"id","first_name","last_name","photo"}
	public void SetUser(Dictionary<string, object> data) {
		try {
			if (user == null) return;
			user.Read(data);
			Singleton<SaveManager>.Instance.SetSocial(user.UserID, (user.FirstName + " " + user.LastName).Trim(), user.Ava);
			if (WindowHelpYourFriends.Last() != null) WindowHelpYourFriends.Last().RequestMails();
		} catch {
			Logging.LogWarning("[SocialNetwork] SetUser dropped");
		}
	}

	// VKHelper hands over friends: {"friends":[{"id","first_name","last_name","photo"}...]}; inGame: they play the game
	public void AddFriends(Dictionary<string, object> data, bool inGame) {
		try {
			if (user == null) return;
			foreach (object o in (List<object>)data["friends"]) {
				SocialFriend f = new SocialFriend((Dictionary<string, object>)o);
				SocialFriend known = user.Friend(f.UserID);
				if (known == null) user.Friends.Add(known = f);
				if (inGame) known.InGame = true;
			}
			if (OnRefreshedFriends != null) OnRefreshedFriends();
		} catch {
			Logging.LogWarning("[SocialNetwork] AddFriends dropped");
		}
	}

	public SocialUser User { get { return user; } }

	// game UIDs (prefix + social id) of the friends, those in the game only if inGame, and the player's if withMe
	public List<string> Friends(bool inGame, bool withMe) {
		List<string> res = new List<string>();
		if (user == null) return res;
		string pref = SocialPref();
		if (withMe) res.Add(pref + user.UserID);
		foreach (SocialFriend f in user.Friends) {
			if (!inGame || f.InGame) res.Add(pref + f.UserID);
		}
		return res;
	}

	// uid: a social id or a game UID; withMe: the player may be asked for too
	SocialFriend Find(string uid, bool withMe) {
		if (user == null || uid == null) return null;
		string pref = SocialPref();
		if (pref != string.Empty && uid.StartsWith(pref)) uid = uid.Substring(pref.Length);
		if (withMe && uid == user.UserID) return user;
		return user.Friend(uid);
	}

	public string FriendName(string uid, bool firstName = true, bool lastName = true, bool withMe = false) {
		SocialFriend f = Find(uid, withMe);
		if (f == null) return string.Empty;
		return ((firstName ? f.FirstName : string.Empty) + " " + (lastName ? f.LastName : string.Empty)).Trim();
	}

	public string FriendAva(string uid, bool withMe = false) {
		SocialFriend f = Find(uid, withMe);
		return f != null ? f.Ava : string.Empty;
	}

	public bool InviteFriends(string title, string message, string selected_uids, string objectID) {
		try {
			return social.InviteFriends(title, message, selected_uids, objectID);
		} catch {
			Logging.LogWarning("[SocialNetwork] InviteFriends dropped");
			return false;
		}
	}

	public bool SendMessages(string title, string message, string selected_uids, string objectID, bool send) {
		try {
			return social.SendMessages(title, message, selected_uids, objectID, send);
		} catch {
			Logging.LogWarning("[SocialNetwork] SendMessages dropped");
			return false;
		}
	}

	public void Share(string link, string linkName, string linkCaption, string linkDescription, string picture) {
		try {
			social.Share(link, linkName, linkCaption, linkDescription, picture);
		} catch {
			Logging.LogWarning("[SocialNetwork] Share dropped");
		}
	}

	// the game's group page: the one the settings window links to
	public void OpenGroup() {
		try {
			LastWindowBehavior<WindowSettings>.Last().SendMessage("LoadWicSocialGroup");
		} catch {
			Logging.LogWarning("[SocialNetwork] OpenGroup dropped");
		}
	}
}
