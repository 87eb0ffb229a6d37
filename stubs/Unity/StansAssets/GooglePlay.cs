// Stand-in for Stan's Assets Android Native Google Play services: one local player; achievements and game requests kept and printed.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sign-in never fails or waits here: connect raises its result and PLAYER_CONNECTED at once, and
/// the result classes carry no data, unlike the plugin's, which report success and a code.
/// </summary>
public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTED }
public enum GPGameRequestType { TYPE_GIFT }

public class GooglePlayConnectionResult {}
public class GooglePlayGiftRequestResult {}

public class GPGameRequest {}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection> {
	public const string PLAYER_CONNECTED = "player_connected";
	public const string PLAYER_DISCONNECTED = "player_disconnected";
	public static Action<GooglePlayConnectionResult> ActionConnectionResultReceived;
	public static GPConnectionState state { get; private set; }

	public void connect() {
		if (state == GPConnectionState.STATE_CONNECTED) return;
		state = GPConnectionState.STATE_CONNECTED;
		Debug.Log("[GooglePlay] local player signed in");
		ActionConnectionResultReceived?.Invoke(new GooglePlayConnectionResult());
		dispatch(PLAYER_CONNECTED);
		GooglePlayManager.DetectPending();
	}

	public void disconnect() {
		if (state != GPConnectionState.STATE_CONNECTED) return;
		state = GPConnectionState.STATE_DISCONNECTED;
		Debug.Log("[GooglePlay] local player signed out");
		dispatch(PLAYER_DISCONNECTED);
	}
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager> {
	public static Action<GooglePlayGiftRequestResult> ActionSendGiftResultReceived;
	public static Action<List<GPGameRequest>> ActionGameRequestsAccepted, ActionPendingGameRequestsDetected;
	public static readonly List<string> Achievements = new List<string>();
	static readonly List<GPGameRequest> pending = new List<GPGameRequest>();

	// Test-only: a friend's gift request waits in the inbox.
	public static void AddPendingRequest() {
		pending.Add(new GPGameRequest());
		DetectPending();
	}

	internal static void DetectPending() {
		if (pending.Count > 0 && GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED) ActionPendingGameRequestsDetected?.Invoke(new List<GPGameRequest>(pending));
	}

	/// <summary>
	/// An unlock is kept only once; an increment is kept each time it is called and never adds up
	/// to an unlock, as it would with the real service.
	/// </summary>
	public void UnlockAchievementById(string achievementId) { if (!Achievements.Contains("unlock " + achievementId)) Keep(Achievements, "unlock " + achievementId); }

	public void IncrementAchievementById(string achievementId, int numsteps) { Keep(Achievements, "increment " + achievementId + " by " + numsteps); }

	/// <summary>
	/// This prints the kept list instead of opening the achievements screen.
	/// </summary>
	public void ShowAchievementsUI() { Console.WriteLine("[GooglePlay] achievements: " + string.Join(", ", Achievements)); }

	public void SendGiftRequest(GPGameRequestType type, int requestLifetimeDays, Texture2D icon, string description, string playload) {
		Console.WriteLine("[GooglePlay] " + type + " '" + description + "' payload " + playload + ", " + requestLifetimeDays + " days");
		ActionSendGiftResultReceived?.Invoke(new GooglePlayGiftRequestResult());
	}

	public void ShowRequestsAccepDialog() {
		Console.WriteLine("[GooglePlay] requests inbox: " + pending.Count + " accepted");
		if (pending.Count == 0) return;
		List<GPGameRequest> accepted = new List<GPGameRequest>(pending);
		pending.Clear();
		ActionGameRequestsAccepted?.Invoke(accepted);
	}

	static void Keep(List<string> list, string entry) {
		list.Add(entry);
		Console.WriteLine("[GooglePlay] " + entry);
	}
}

public class GooglePlusAPI : SA_Singleton<GooglePlusAPI> {
	public void ClearDefaultAccount() { Debug.Log("[GooglePlus] default account cleared"); }
}
