/*
 * Slides a panel between two local positions and turns button signals into scene loads, window
 * openings, analytics events and save changes. Awake places the panel on its initial side without
 * animation. expandPanel then toggles it with a 0.7-second easeOutBack tween that keeps the
 * panel's z. A window signal acts only when LastWindowBehavior finds an instance of that window.
 */
using UnityEngine;

public class AutoPanel : MonoBehaviour {
	
	public Vector2 showed;
	public Vector2 hided;
	public GameObject panel;

	/// <summary>
	/// DefaultPosition sets this to the negation of initialShowed, and every SetHided call
	/// overwrites it. It holds the side last requested, which during a tween is not where the panel
	/// is yet.
	/// </summary>
	private bool panelHided = true;
	public bool initialShowed = true;

	 void Awake () {
		try {
			DefaultPosition();
		} catch {
			// An exception from DefaultPosition is only logged, so the component still finishes
			// Awake.
			Logging.LogWarning("[BottomPanel] Awake dropped");
		}
	}

	void DefaultPosition () {
		panelHided = !initialShowed;
		if (panel != null) {
			Vector3 pos = panel.transform.localPosition;
			pos.x = initialShowed ? showed.x : hided.x;
			pos.y = initialShowed ? showed.y : hided.y;
			panel.transform.localPosition = pos;
		}
	}

	/// <summary>
	/// Snaps the panel to its initial side and then tweens it to the other side. For example, with
	/// initialShowed true the panel jumps to showed and slides to hided.
	/// </summary>
	public		void	InitialExpand() {
		DefaultPosition();
		expandPanel();
	}

	[Signal]
	void expandPanel () {
		SetHided(!panelHided);
	}

	public		void	SetHided(bool value) {
		if (panel == null)
			return;
		panelHided = value;
		if (panelHided) {
			// Only x and y are animated; z is read from the panel's current position.
			LeanTween.moveLocal(panel.transform.gameObject, new Vector3(hided.x, hided.y, panel.transform.localPosition.z), 0.7f).setEase( LeanTweenType.easeOutBack );
		} else {
			LeanTween.moveLocal(panel.transform.gameObject, new Vector3(showed.x, showed.y, panel.transform.localPosition.z), 0.7f).setEase( LeanTweenType.easeOutBack );
		}
	}

	[Signal]
	void openMainMenu () {
		Game.LoadLevel("WIC_MainMenu");
	}

	[Signal]
	void openPuzzle () {
		Game.LoadLevel("WIC_Puzzle");
	}
	
	[Signal]
	void openGroup () {
		string lvl = "Level " + SaveManager.Instance.GetMaxLevelStr();
		AnalyticsHelper.Event("Group enter", lvl);
		AnalyticsHelper.Event(name, "open group");
		SocialNetwork.Instance.OpenGroup();	
	}

	[Signal]
	void Rules () {
		AnalyticsHelper.Event(name, "show rules");
		if (LastWindowBehavior<WindowRulesBig>.Last() != null)
			LastWindowBehavior<WindowRulesBig>.Last().showWindow();
	}

	[Signal]
	void Settings () {
		AnalyticsHelper.Event(name, "show settings");
		if (LastWindowBehavior<WindowSettings>.Last() != null)
			LastWindowBehavior<WindowSettings>.Last().showWindow();
	}

	[Signal]
	void Mails () {
		AnalyticsHelper.Event(name, "mails");
		if (LastWindowBehavior<WindowHelpYourFriends>.Last() != null)
			LastWindowBehavior<WindowHelpYourFriends>.Last().showWindow();
	}

	[Signal]
	void Restart () {
		AnalyticsHelper.Event(name, "restart", Game.StrLevel);
		if (LastWindowBehavior<WindowNotification>.Last() != null)
			LastWindowBehavior<WindowNotification>.Last().RestartShow();
	}

	[Signal]
	void ExitFromLevel () {
		AnalyticsHelper.Event(name, "leave level", Game.StrLevel);
		if (LastWindowBehavior<WindowNotification>.Last() != null)
			LastWindowBehavior<WindowNotification>.Last().ToPuzzleShow();
	}
	
	[Signal]
	void DropSave () {
		// Saved progress and game state are reset before the main menu reloads, so the menu starts
		// from defaults.
		SaveManager.Instance.ToDefault();
		Game.Instance.ToDefault();
		Game.LoadLevel("WIC_MainMenu");
	}
	
	[Signal]
	void GetCoins () {
		SaveManager.Instance.AddCoins(1000);
	}
	
	[Signal]
	void RandomReward () {
		if (LastWindowBehavior<WindowAdReward>.Last())
			LastWindowBehavior<WindowAdReward>.Last().GetRandomReward();
	}
	
	[Signal]
	void Rate () {
		if (LastWindowBehavior<WindowRateUs>.Last() != null)
			LastWindowBehavior<WindowRateUs>.Last().showWindow();
	}
}
