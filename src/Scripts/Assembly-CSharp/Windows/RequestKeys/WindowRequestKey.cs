/*
	Окно показывает, что новые ключи пришли
	предлагаем открыть закрытый паззл
*/

using UnityEngine;
using System.Collections.Generic;

public class WindowRequestKey : LastWindowBehavior<WindowRequestKey>
{
	/// <summary>
	/// Fixed need of 3 keys; it also sets the shown count and the price, 3 × PRICE_KEY.
	/// </summary>
	int Keys {
		get {
			return 3;
		}
	}
	
	/// <summary>
	/// Set by SetPuzzle; used as the analytics label and passed on to WindowOpenPuzzleNow.
	/// </summary>
	string ID = string.Empty;
	public SpriteRenderer puzzleTitle;
	public SpriteRenderer stageTitle;
	public List<TextSetter> titles;
	public TextSetter count;
	public TextSetter price;
	
	public GameObject applyBtn;
	public GameObject buyPlank;
	
	public List<AskFriendPlank> askPlanks;
	
	public void SetPuzzle(string id, int _keys) {
		ID = id;
		showWindow();
	}
	
	[Signal]
	public override void showWindow() {
		base.showWindow();
		// The first n planks get the senders' UIDs and the rest are reset; e.g. 2 requests and 4
		// planks fill planks 0–1 and reset 2–3.
		List<WindowHelpYourFriends.RequestsData> requests = LastWindowBehavior<WindowHelpYourFriends>.Last().Keys();
		newKeys = requests.Count;
		int n = Mathf.Min(newKeys, askPlanks.Count);
		for (int i = 0; i < n; i++) {
			askPlanks[i].SetFriend(requests[i].UID);
		}
		for (int i = n; i < askPlanks.Count; i++) {
			askPlanks[i].ToDefault();
		}
		// Apply appears only once requests reach Keys; with 2 of 3 the buy plank shows instead.
		bool enoghtKeys = Keys <= newKeys;
		applyBtn.SetActive(enoghtKeys);
		buyPlank.SetActive(!enoghtKeys);
		
		// Picks the puzzle or stage title and the "puzzle_" or "stage_" text prefix.
		bool locked = LockedPuzzle();
		if (puzzleTitle != null) {
			puzzleTitle.gameObject.SetActive(locked);
		}
		if (stageTitle != null) {
			stageTitle.gameObject.SetActive(!locked);
		}
			
		string prefix = locked ? "puzzle_" : "stage_";
		foreach (TextSetter title in titles) {
			title.SetPrefix(prefix, string.Empty, string.Empty, string.Empty);
		}
		if (count != null) {
			count.SetText(Keys.ToString(), string.Empty, string.Empty);
		}
		if (price != null) {
			price.SetText((Keys*WindowShop.PRICE_KEY).ToString(), string.Empty, string.Empty);
		}
		// Records the shown count so TryShowMails reopens only when it changes.
		lastKeys = newKeys;
	}
	
	[Signal]
	void AskFriends() {
		AnalyticsHelper.Event(name, ID, "ask friends");
		LastWindowBehavior<WindowSelectFriends>.Last().RequestKeys();
	}
	
	[Signal]
	void BuyKeys() {
		AnalyticsHelper.Event(name, ID, "buy keys");
		if (WindowOpenPuzzleNow.Last() != null) {
			WindowOpenPuzzleNow.Last().SetPuzzle(ID, Keys);
		}
	}
	
	[Signal]
	void ApplyKeys() {
		AnalyticsHelper.Event(name, ID, "apply keys");
		// Opens first, then accepts the friend requests, then hides.
		OpenFirstClosed();
		WindowHelpYourFriends.RequestAcceptKeys();
		hideWindow();
	}
	
	/// <summary>
	/// Static, so the counts are shared by every instance of this window.
	/// </summary>
	protected static int lastKeys = 0;
	protected static int newKeys = 0;
	
	/// <summary>
	/// True only when a locked level is set and not yet opened.
	/// </summary>
	static bool LockedPuzzle() {
		return !Singleton<SaveManager>.Instance.LockedLevel.Equals(string.Empty) && 
			!Singleton<SaveManager>.Instance.LockedLevelOpened;
	}
	
	/// <summary>
	/// Opens the locked puzzle if there is one, else the first closed stage reported by
	/// WindowStage.
	/// </summary>
	public static void OpenFirstClosed() {
		if (LockedPuzzle()) {
			Singleton<SaveManager>.Instance.LockedLevelOpened = true;
		} else {
			string firstClosedID = LastWindowBehavior<WindowStage>.Last().FirstClosed();
			Singleton<SaveManager>.Instance.SetOpened(firstClosedID, true);
		}
	}
	
	public bool TryShowMails()
	{
		newKeys = LastWindowBehavior<WindowHelpYourFriends>.Last().Keys().Count;
		// E.g. last shown 2, now 3, auto-show allowed: the window opens and true is returned.
		if (lastKeys != newKeys && WindowHelpYourFriends.AutoShowAvailable())
		{
			showWindow();
			return true;
		}
		else
		{
			return false;
		}
	}
	
	[Signal]
	void FreeOpen() {
		OpenFirstClosed();
		hideWindow();
	}
	
	public override string TrackName() {
		return "Window request keys";
	}
}
