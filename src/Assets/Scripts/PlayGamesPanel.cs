/*
 * Binds a Play Games panel to PlayGamesHelper. It listens to OnLoginedChanged to relabel the login
 * button and lock sign-in-only buttons while signed out, and its Signal handlers log an analytics
 * event before forwarding to the helper.
 */
using UnityEngine;

public class PlayGamesPanel : MonoBehaviour {
	public TextSetter loginText;
	public ButtonBehaviour[] lockedButtons;

	public ButtonBehaviour loginButton;
	public ButtonBehaviour giftButton;
	public ButtonBehaviour inboxButton;

	public Texture2D giftIcon;

	string giftID = "gift";

	void Awake() {
		// Awake faster than OnRestore
		if ( giftButton ) {
			giftButton.gameObject.SetActive( PlayGamesHelper.GiftsAvailable );
		}
		if ( inboxButton ) {
			inboxButton.gameObject.SetActive( PlayGamesHelper.GiftsAvailable );
		}

		// Applied once right away, since the event only reports later changes.
		PlayGamesHelper.OnLoginedChanged += OnLoginedChanged;

		OnLoginedChanged();
	}

	void OnDestroy() {
		// Required because the event is static and would otherwise keep calling this destroyed
		// panel.
		PlayGamesHelper.OnLoginedChanged -= OnLoginedChanged;
	}

	/// <summary>
	/// The prefix switches to logout_ while signed in; lockedButtons are unlocked only while signed
	/// in.
	/// </summary>
	public void OnLoginedChanged() {
		bool logined = Singleton<PlayGamesHelper>.Instance.IsLogined();

		if ( loginText ) {
			loginText.SetPrefix( logined ? "logout_" : "login_" );
		}

		foreach ( var item in lockedButtons ) {
			if ( item ) {
				item.SetLocked( !logined );
			}
		}

		if ( PlayGamesHelper.LockLogout && loginButton ) {
			loginButton.SetLocked( logined );
		}
	}

	[Signal]
	void PlayGamesCheckState() {
		if ( Singleton<PlayGamesHelper>.Instance.IsLogined() ) {
			Singleton<PlayGamesHelper>.Instance.Logout();
		}
		else {
			Singleton<PlayGamesHelper>.Instance.Login();
		}
	}

	[Signal]
	void PlayGamesAchievments() {
		string level = Singleton<SaveManager>.Instance.GetMaxLevelStr();
		AnalyticsHelper.Event( "Play games", level, "Show achievmants" );

		Singleton<PlayGamesHelper>.Instance.ShowAchievments();
	}

	[Signal]
	void SendGift() {
		string level = Singleton<SaveManager>.Instance.GetMaxLevelStr();
		AnalyticsHelper.Event( "Play games", level, "Send gift" );

		// Sends one gift with id "gift"; the button is locked only when the request was handed
		// off.
		bool success = Singleton<PlayGamesHelper>.Instance.SendGiftRequest( giftIcon, Singleton<TextManager>.Instance.GetText( "gift_text" ), giftID, 1 );

		if ( success && giftButton ) {
			giftButton.SetLocked( true );
		}
	}

	[Signal]
	void OpenInbox() {
		string level = Singleton<SaveManager>.Instance.GetMaxLevelStr();
		AnalyticsHelper.Event( "Play games", level, "Open inbox" );

		Singleton<PlayGamesHelper>.Instance.OpenInbox();
	}
}
