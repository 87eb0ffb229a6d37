/*
 * Wraps the Google Play connection and manager objects for sign-in, achievements and gift
 * requests, and turns game events into achievement unlocks. Prepare runs Init once, which
 * subscribes to connection and manager events and then either reports an existing connection or
 * starts a login. Every connect or disconnect raises the static OnLoginedChanged event, which UI
 * panels use to re-read IsLogined. Achievement calls return quietly when signed out, while calls
 * that open UI or send gifts start a login instead. Most public methods catch every exception and
 * log a warning, so plugin failures do not reach callers.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayGamesHelper : Singleton<PlayGamesHelper> {
	/// <summary>
	/// Parameterless handler type for OnLoginedChanged; listeners get no state argument.
	/// </summary>
	public delegate void Action();

	/// <summary>
	/// Protected so other code cannot construct it with new; callers go through
	/// Singleton&lt;PlayGamesHelper&gt;.Instance.
	/// </summary>
	protected PlayGamesHelper() {
	}

	#region Callbacks

	/// <summary>
	/// Raised by Prepare and on every connect or disconnect, with no payload, so handlers must call
	/// IsLogined to learn the current state.
	/// </summary>
	public static event Action OnLoginedChanged;

	/// <summary>
	/// An exception from any subscriber is logged and swallowed here; because the delegate is
	/// multicast, a throwing handler also stops the handlers after it.
	/// </summary>
	static void callOnLoginedChanged() {
		try {
			if ( OnLoginedChanged != null ) {
				OnLoginedChanged();
			}
		}catch{
			Logging.LogWarning("[PlayGamesHelper] callOnLoginedChanged dropped");
		}
	}

	#endregion

	#region Contract	

	/// <summary>
	/// Safe to call more than once since Init runs its body only once, but each call raises
	/// OnLoginedChanged again; when already connected, listeners hear it from both
	/// OnPlayerConnected and here.
	/// </summary>
	public void Prepare() {
		try {
			Init();
			callOnLoginedChanged();
		}catch{
			Logging.LogWarning("[PlayGamesHelper] Prepare dropped");
		}
	}
	
	/// <summary>
	/// Routes a boolean login result to the connected or disconnected path, which both end in the
	/// same event.
	/// </summary>
	void OnLogined( bool success ) {
		Logging.Log( "[PlayGamesHelper] OnLogined success: " + success );

		if ( success ) {
			OnPlayerConnected();
		}
		else {
			OnPlayerDisconnected();
		}
	}

	void OnPlayerDisconnected() {
		callOnLoginedChanged();
	}

	void OnPlayerConnected() {
		callOnLoginedChanged();
	}

	void ActionConnectionResultReceived( GooglePlayConnectionResult result ) {
		
	}

	#endregion

	#region Gift

	void OnGiftResult( GooglePlayGiftRequestResult result ) {
	}
	
	/// <summary>
	/// Opens the requests dialog as soon as pending requests are seen; OpenInbox starts a login
	/// instead when signed out.
	/// </summary>
	void OnPendingGiftsDetected( List<GPGameRequest> gifts ) {
		OpenInbox();
	}

	/// <summary>
	/// Records an analytics event, then queues one waited reward per accepted request, e.g. three
	/// accepted requests give AddWaitedRewards(3) and an empty list gives 0.
	/// </summary>
	void OnGameRequestAccepted( List<GPGameRequest> gifts ) {
		string level = Singleton<SaveManager>.Instance.GetMaxLevelStr();
		AnalyticsHelper.Event( "Play games", level, "Receive gift" );

		WindowAdReward.AddWaitedRewards( gifts.Count );
	}

	#endregion

	#region Internal

	void Init() {
		try {
			if ( initialized ) {
				return;
			}
			
			// Set before subscribing, so an exception partway through still leaves it true and
			// Init never retries.
			initialized = true;
			
			GooglePlayConnection.instance.addEventListener( GooglePlayConnection.PLAYER_CONNECTED, OnPlayerConnected );
			GooglePlayConnection.instance.addEventListener( GooglePlayConnection.PLAYER_DISCONNECTED, OnPlayerDisconnected );

			GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;

			// internals
			GooglePlayManager.ActionSendGiftResultReceived += OnGiftResult;
			GooglePlayManager.ActionPendingGameRequestsDetected += OnPendingGiftsDetected;
			GooglePlayManager.ActionGameRequestsAccepted += OnGameRequestAccepted;

			// An existing connection is reported at once; otherwise connect is started and its
			// outcome comes back through the PLAYER_CONNECTED and PLAYER_DISCONNECTED listeners
			// added above.
			if ( IsLogined() ) {
				OnPlayerConnected();
			}
			else {
				Login();
			}

		}catch{
			Logging.LogWarning("[PlayGamesHelper] Init dropped");
		}
	}

	/// <summary>
	/// Removes the handlers Init added; each group is skipped when its owner reports IsDestroyed,
	/// so an already destroyed object is not touched.
	/// </summary>
	public override void OnDestroy() {
		base.OnDestroy();

		if ( !GooglePlayConnection.IsDestroyed ) {
			GooglePlayConnection.instance.removeEventListener( GooglePlayConnection.PLAYER_CONNECTED, OnPlayerConnected );
			GooglePlayConnection.instance.removeEventListener( GooglePlayConnection.PLAYER_DISCONNECTED, OnPlayerDisconnected );

			GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
		}
		
		if ( !GooglePlayManager.IsDestroyed ) {
			GooglePlayManager.ActionSendGiftResultReceived -= OnGiftResult;
			GooglePlayManager.ActionPendingGameRequestsDetected -= OnPendingGiftsDetected;
			GooglePlayManager.ActionGameRequestsAccepted -= OnGameRequestAccepted;
		}
	}

	/// <summary>
	/// Never reset, so subscriptions happen at most once per instance.
	/// </summary>
	bool initialized = false;

	#endregion

	#region Const

	/// <summary>
	/// maxStars is the star count passed to GetLevelsForStars, maxLevel builds the level keys in
	/// OnWinLevel, PERIOD_INDEX is passed to GetCompleatedLevelTypes and ALL_BOOST_TYPES is the
	/// UsedBoostTypes threshold in OnUseBoost.
	/// </summary>
	const int maxStars = 3;
	const int maxLevel = 20;
	const int PERIOD_INDEX = 1;
	const int ALL_BOOST_TYPES = 4;

	/// <summary>
	/// Always true; the panel uses it to show the gift and inbox buttons.
	/// </summary>
	public static bool GiftsAvailable {
		get {
			return true;
		}
	}

	/// <summary>
	/// Always false, so the panel never locks the login button while signed in.
	/// </summary>
	public static bool LockLogout {
		get {
			return false;
		}
	}
	#endregion

	#region New API

	/// <summary>
	/// True only in STATE_CONNECTED; any other state or an exception gives false.
	/// </summary>
	public bool IsLogined() {
		try {
			return GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED;
		}catch{
			Logging.LogWarning("[PlayGamesHelper] IsLogined dropped");
		}
		return false;
	}

	/// <summary>
	/// Does nothing when connected; the return says nothing about the outcome, which arrives
	/// through the connection listeners registered in Init.
	/// </summary>
	public void Login() {
		try {
			if ( IsLogined() ) {
				return;
			}
			
			Logging.Log( "[PlayGamesHelper] Login" );
			
			GooglePlayConnection.instance.connect();
		} catch( System.Exception e ) {
			Logging.LogWarning("[PlayGamesHelper] Login dropped\n" + e.StackTrace);
		}
	}

	/// <summary>
	/// Clears the default account before disconnecting; does nothing when already signed out.
	/// </summary>
	public void Logout() {
		try {
			if ( !IsLogined() ) {
				return;
			}

			Logging.Log( "[PlayGamesHelper] Logout" );

			GooglePlusAPI.instance.ClearDefaultAccount();
			GooglePlayConnection.instance.disconnect();
		} catch {
			Logging.LogWarning("[PlayGamesHelper] Logout dropped");
		}
	}

	/// <summary>
	/// When signed out it only starts a login and returns, so the user must ask again once
	/// connected.
	/// </summary>
	public void ShowAchievments() {
		try {
			if ( !IsLogined() ) {
				Login();
				return;
			}
			
			GooglePlayManager.instance.ShowAchievementsUI();
		}catch {
			Logging.LogWarning("[PlayGamesHelper] ShowAchievments dropped");
		}
	}

	/// <summary>
	/// Ignored while signed out, with no login attempt and no queueing, so unlocks requested then
	/// are not sent.
	/// </summary>
	public void UnlockAchievement( string achievement ) {
		try {
			if ( !IsLogined() ) {
				return;
			}
			
			GooglePlayManager.instance.UnlockAchievementById( achievement );
		}catch{
			Logging.LogWarning("[PlayGamesHelper] UnlockAchievement " + achievement + " dropped");
		}
	}

	/// <summary>
	/// Same signed-out rule as UnlockAchievement; count defaults to one step.
	/// </summary>
	public void IncrementalAchievement( string achievement, int count = 1 ) {
		try {
			if ( !IsLogined() ) {
				return;
			}
			
			GooglePlayManager.instance.IncrementAchievementById( achievement, count );
		}catch{
			Logging.LogWarning("[PlayGamesHelper] IncrementAchievement " + achievement + " dropped");
		}
	}
	
	/// <summary>
	/// Returns true only once the request was handed to the manager; false when signed out (a login
	/// is started) or on an exception. The panel locks its gift button on true.
	/// </summary>
	public bool SendGiftRequest( Texture2D icon, string text, string id, int count ) {
		try {
			if ( !IsLogined() ) {
				Login();
				return false;
			}
			
			GooglePlayManager.instance.SendGiftRequest( GPGameRequestType.TYPE_GIFT, count, icon, text, id );
			return true;
		} catch {
			Logging.LogWarning("[PlayGamesHelper] SendGiftRequest dropped");
		}
		return false;
	}
	
	public void OpenInbox() {
		try {
			if ( !IsLogined() ) {
				Login();
				return;
			}

			GooglePlayManager.instance.ShowRequestsAccepDialog();
		} catch {
			Logging.LogWarning("[PlayGamesHelper] OpenInbox dropped");
		}
	}

	/// <summary>
	/// Achievement ids come from ConfigsManager under key group "ach". Each known boost name adds
	/// one step to two achievements and unknown names add none. The boost-type check below runs on
	/// every call whatever the name.
	/// </summary>
	public void OnUseBoost( string name ) {
		try {
			#region "Google social"
			
			if ( name == "MagicTouch" ) {
				IncrementalAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_APPRENTICE_MAGICIAN", "ach"), 1 );
				IncrementalAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_WIZARD", "ach"), 1 );
			}
			
			if ( name == "ExtraTiles" ) {
				IncrementalAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_GIMME_MORE", "ach"), 1 );
				IncrementalAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_KEEPEM_COMING", "ach"), 1 );
			}
			
			if ( name == "Xray" ) {
				IncrementalAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_SHOW_THEM_ALL", "ach"), 1 );
				IncrementalAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_MATER_OF_CHAOS", "ach"), 1 );
			}
			
			if ( name == "Undo" ) {
				IncrementalAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_INDECISIVE", "ach"), 1 );
				IncrementalAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_INDECISIVE_SQUARED", "ach"), 1 );			
			}
			
			// With ALL_BOOST_TYPES at 4, ACH_PIECEOCAKE is requested once UsedBoostTypes reports 4
			// or more.
			if ( Singleton<SaveManager>.Instance.UsedBoostTypes() >= ALL_BOOST_TYPES ) {
				UnlockAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_PIECEOCAKE", "ach") );
			}
			
			#endregion
		} catch {
			Logging.LogWarning("[PlayGamesHelper] OnUseBoost " + name + " dropped");
		}
	}
	
	public void OnPlayWheel( bool free ) {
		try {
			#region "Google social"
			
			// Only paid spins count.
			if ( !free ) {
				UnlockAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_GAMBLER", "ach") );
			}
			
			#endregion
		} catch {
			Logging.LogWarning("[PlayGamesHelper] OnPlayWheel dropped");
		}
	}
	
	public void OnPurchase( ShopItemData itemData ) {
		try {
			#region "Google social"
			
			// Any purchase unlocks this achievement.
			UnlockAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_THE_GENEROUS_ONE", "ach") );
			
			#endregion
		} catch {
			Logging.LogWarning("[PlayGamesHelper] OnPurchase dropped");
		}
	}

	/// <summary>
	/// Rechecks every win-based achievement from saved progress on each win, so qualifying
	/// achievements are requested again every time.
	/// </summary>
	public void OnWinLevel( PuzzleData _puzzle ) {
		try {
			#region "Google social"
			
			// Thresholds are cumulative, e.g. 12 levels with maxStars stars unlock ACH_GREAT_START
			// and ACH_AIMING_HIGH but not ACH_PRO.
			int starsLevels = Singleton<SaveManager>.Instance.GetLevelsForStars( maxStars );
			
			if ( starsLevels >= 3 ) {
				UnlockAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_GREAT_START", "ach") );
			}
			
			if ( starsLevels >= 10 ) {
				UnlockAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_AIMING_HIGH", "ach") );
			}
			
			if ( starsLevels >= 25 ) {
				UnlockAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_PRO", "ach") );
			}
			
			if ( starsLevels >= 60 ) {
				UnlockAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_FLAWLESS", "ach") );
			}
			
			// These stay false when no WindowStage is found, so the type achievements are skipped
			// then.
			bool typeStretch    = false;
			bool typeButton     = false;
			bool typeHidden     = false;
			bool typeSlider     = false;
			bool typeExchange   = false;
			
			if ( LastWindowBehavior<WindowStage>.Last() ) {
				LastWindowBehavior<WindowStage>.Last().GetCompleatedLevelTypes( PERIOD_INDEX, ref typeStretch, ref typeButton, ref typeHidden, ref typeSlider, ref typeExchange );
			}
			
			if ( typeStretch ) {
				UnlockAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_CARPE_DIEM", "ach") );
			}
			
			if ( typeButton ) {
				UnlockAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_LOCKPICKER", "ach") );
			}
			
			if ( typeHidden ) {
				UnlockAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_PSYCHIC", "ach") );
			}
			
			if ( typeSlider ) {
				UnlockAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_TILE_BREAKER", "ach") );
			}
			
			if ( typeExchange ) {
				UnlockAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_SPECIALIST", "ach") );
			}
			
			// Needs all five types in the same call.
			if ( typeStretch && typeButton && typeHidden && typeSlider && typeExchange ) {
				UnlockAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_RIDDLE_MASTER", "ach") );
			}
			
			// Nested so stage n is checked only after stage n-1, e.g. ACH_EINSTEIN needs stages 1,
			// 2 and 3 completed.
			bool completedStage = Singleton<SaveManager>.Instance.CompleatedStage(1);
			
			if ( completedStage ) {
				UnlockAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_WITTY", "ach") );
				
				completedStage = Singleton<SaveManager>.Instance.CompleatedStage(2);
				
				if ( completedStage ) {
					UnlockAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_EXPERT", "ach") );
					
					completedStage = Singleton<SaveManager>.Instance.CompleatedStage(3);
					
					if ( completedStage ) {
						UnlockAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_EINSTEIN", "ach") );
					}
				}
			}
			
			// With maxLevel 20 the keys are "1_20", "2_20" and "3_20"; a level counts as completed
			// when it has more than zero stars.
			string level_1 = "1_" + maxLevel.ToString();
			string level_2 = "2_" + maxLevel.ToString();
			string level_3 = "3_" + maxLevel.ToString();
			
			bool completedLevel_1 = Singleton<SaveManager>.Instance.GetStars( level_1 ) > 0;
			bool completedLevel_2 = Singleton<SaveManager>.Instance.GetStars( level_2 ) > 0;
			bool completedLevel_3 = Singleton<SaveManager>.Instance.GetStars( level_3 ) > 0;
			
			// Completed with no recorded loses on that level.
			if ( completedLevel_1 && Singleton<SaveManager>.Instance.GetLoses( level_1 ) == 0 ) {
				UnlockAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_THE_SMART_ONE", "ach") );
			}
			
			if ( completedLevel_2 && Singleton<SaveManager>.Instance.GetLoses( level_2 ) == 0 ) {
				UnlockAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_TWICE_THE_SMART_ONE", "ach") );
			}
			
			if ( completedLevel_3 && Singleton<SaveManager>.Instance.GetLoses( level_3 ) == 0 ) {
				UnlockAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_THE_WISE_ONE", "ach") );
			}
			
			// Same nesting as above: each later stage also needs the earlier ones completed
			// without a loss on the stage.
			if ( completedLevel_1 && !Singleton<SaveManager>.Instance.LoseOnStage(1) ) {
				UnlockAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_INVINCIBLE", "ach") );
				
				if ( completedLevel_2 && !Singleton<SaveManager>.Instance.LoseOnStage(2) ) {
					UnlockAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_MISSION_IMPOSSIBLE", "ach") );
					
					if ( completedLevel_3 && !Singleton<SaveManager>.Instance.LoseOnStage(3) ) {
						UnlockAchievement( Singleton<ConfigsManager>.Instance.GetValue("ACH_IMMORTAL", "ach") );
					}
				}
			}
			
			#endregion
		} catch {
			Logging.LogWarning("[PlayGamesHelper] OnWinLevel dropped");
		}
	}
	#endregion
}
