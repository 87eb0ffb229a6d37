// Stand-in for the VK sign-in SDK: signs in one local player with the friends in VK/friends.json; invites, messages and shares are printed.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

public static class VKSdk {
	public static bool IsLoggedIn { get; private set; }

	// photos in friends.json are relative to the VK folder (served as file:// URLs)
	static JsonNode Data() {
		string dir = Path.Combine(AppContext.BaseDirectory, "VK") + Path.DirectorySeparatorChar;
		JsonNode d = JsonNode.Parse(File.ReadAllText(dir + "friends.json"));
		foreach (JsonNode p in d["friends"].AsArray().Append(d["user"])) p["photo"] = new Uri(new Uri(dir), (string)p["photo"]).AbsoluteUri;
		return d;
	}

	public static void Login(Action<bool> callback) {
		IsLoggedIn = true;
		Debug.Log("[VK] signed in as " + User());
		callback(true);
	}

	public static void Logout() {
		IsLoggedIn = false;
		Debug.Log("[VK] signed out");
	}

	// {"id","first_name","last_name","photo"} of the local player; null when signed out
	public static string User() { return IsLoggedIn ? Data()["user"].ToJsonString() : null; }

	// {"friends":[{"id","first_name","last_name","photo","app"}...]}: all friends, or those who play the game
	public static string Friends(bool appOnly) {
		if (!IsLoggedIn) return null;
		JsonArray list = new JsonArray(Data()["friends"].AsArray().Where(f => !appOnly || (bool)f["app"]).Select(f => f.DeepClone()).ToArray());
		return new JsonObject { ["friends"] = list }.ToJsonString();
	}

	public static bool Invite(string uids, string text) { return Print("invite to " + uids + ": " + text); }

	public static bool Message(string uids, string text) { return Print("message to " + uids + ": " + text); }

	public static bool Share(string link, string text) { return Print("share " + link + ": " + text); }

	static bool Print(string entry) {
		if (!IsLoggedIn) return false;
		Debug.Log("[VK] " + entry);
		return true;
	}
}
