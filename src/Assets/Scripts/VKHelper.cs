/*
 * Bridges the game's social-network layer to VKSdk. A coroutine started in Awake runs once a
 * second, marks the helper initialized and reports login changes to the SocialNetwork singleton.
 * Friend and user requests take the SDK's JSON strings, pass them through Parse and hand the
 * resulting dictionaries to SocialNetwork. Login, logout, invites, messages, sharing and the
 * friend and user requests wrap their VKSdk calls in catch blocks that log a warning instead of
 * throwing.
 */
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class VKHelper : MonoBehaviour, SocialInterface {

	protected bool initialized;
	/// <summary>
	/// Last login state reported; it starts false, so a user who is already logged in is reported
	/// on the first pass.
	/// </summary>
	private bool lastLogined;

	private VKHelper() {
	}

	private void Awake() {
		StartCoroutine("Refresh");
	}

	private void Init() {
		try {
			initialized = true;
			Logging.Log("[VKHelper] Init");
		} catch {
			Logging.LogWarning("[VKHelper] Init dropped");
		}
	}

	private void OnDestroy() {
	}

	/// <summary>
	/// Restarts itself at the end of each pass instead of looping; an exception in a pass skips the
	/// restart, which ends the polling.
	/// </summary>
	private IEnumerator Refresh() {
		yield return new WaitForSeconds(1.0f);
		try {
			if (!initialized) {
				Init();
			} 
			if (lastLogined != IsLogined) {
				lastLogined = IsLogined;
				callOnLoginedIn(lastLogined);
			}
			StartCoroutine("Refresh");
		} catch {
			Logging.LogWarning("[VKHelper] Refresh dropped");
		}
	}

	private void callOnLoginedIn(bool state) {
		Singleton<SocialNetwork>.Instance.LoginedIn(state);
	}

	public string SocialPref() {
		return "vk";
	}

	private void OnInitComplete() {
		Logging.Log("[VKHelper] OnInitComplete Is user logged in? " + IsLogined);
	}

	private void OnHideUnity(bool isGameShown) {
		Logging.Log("[VKHelper] Is game showing? " + isGameShown);
	}

	public bool IsLogined {
		get {
			return VKSdk.IsLoggedIn;
		}
	}

	public void Login() {
		try {
			VKSdk.Login(LoginCallback);
		} catch {
			Logging.LogWarning("[VKHelper] Login dropped");
		}
	}

	private void LoginCallback(bool success) {
		callOnLoginedIn (success);
	}

	public void Logout() {
		try {
			VKSdk.Logout();
			// Reports the flag read back from the SDK after logout rather than a fixed false.
			callOnLoginedIn(IsLogined);
		} catch {
			Logging.LogWarning("[VKHelper] Logout dropped");
		}
	}

	public void MakePurchase(string name, string description, string code, int price, string _params) {
		Logging.Log("[VKHelper] MakePurchase");
	}

	public bool InviteFriends(string title, string message, string selected_uids, string objectID) {
		try {
			// Joins title and message with a colon, e.g. "Gift" and "Take it" become "Gift: Take
			// it"; false is returned when the call throws.
			return VKSdk.Invite(selected_uids, title + ": " + message);
		} catch {
			Logging.LogWarning("[VKHelper] InviteFriends dropped");
		}
		return false;
	}

	public bool SendMessages(string title, string message, string selected_uids, string objectID, bool send) {
		try {
			return VKSdk.Message(selected_uids, title + ": " + message);
		} catch {
			Logging.LogWarning("[VKHelper] SendMessages dropped");
		}
		return false;
	}

	public void Share(string link, string linkName, string linkCaption, string linkDescription, string picture) {
		try {
			VKSdk.Share(link, linkName + " - " + linkDescription);
		} catch {
			Logging.LogWarning("[VKHelper] Share dropped");
		}
	}

	public void RequestSocialFriends() {
		try {
			// The first result is added with onGame false and the second with onGame true.
			GetSocialFriends(VKSdk.Friends(false));
			GetAppFriends(VKSdk.Friends(true));
		} catch {
			Logging.LogWarning("[VKHelper] RequestSocialFriends dropped");
		}
	}

	public void GetSocialFriends(string result) {
		AddSocialFriends(result, false);
	}

	public void GetAppFriends(string result) {
		AddSocialFriends(result, true);
	}

	private void AddSocialFriends(string data, bool onGame) {
		Logging.Log("[VKHelper] AddSocialFriends: " + data);
		Singleton<SocialNetwork>.Instance.AddFriends(Parse(data), onGame);
	}

	public void RequestSocialUser() {
		try {
			GetSocialUser(VKSdk.User());
		} catch {
			Logging.LogWarning("[VKHelper] RequestSocialUser dropped");
		}
	}

	public void GetSocialUser(string data) {
		Logging.Log("[VKHelper] GetSocialUser: " + data);
		Singleton<SocialNetwork>.Instance.SetUser(Parse(data));
	}

	/// <summary>
	/// A result that is not a JSON object becomes null through the cast; only a thrown exception
	/// yields an empty dictionary.
	/// </summary>
	private Dictionary<string, object> Parse(string data) {
		try {
			return Json.Deserialize(data) as Dictionary<string, object>;
		} catch {
			Logging.LogWarning("[VKHelper] Parse dropped\ndata: " + data);
		}
		return new Dictionary<string, object>();
	}

	public void ClearGifts() {
	}

}
