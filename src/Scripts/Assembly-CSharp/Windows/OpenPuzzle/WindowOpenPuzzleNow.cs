/*
	Окно, которое предлагает купить ключи
*/

using UnityEngine;

public class WindowOpenPuzzleNow : WindowBuyBoost
{
	string ID = string.Empty;
	public TextSetter count;
	
	int keys = 0;
	
	/// <summary>
	/// Holds the most recently awakened instance; Last returns it.
	/// </summary>
	static WindowOpenPuzzleNow last = null;
	public static WindowOpenPuzzleNow Last() {
		return last;
	}
	
	public override void Awake() {
		try {
			// Set before base.Awake, so the instance stays registered even if the base throws. Any
			// exception is logged and not rethrown.
			last = this;
			base.Awake();
		} catch {
			Logging.LogWarning("[WindowOpenPuzzleNow] Awake dropped");
		}
	}
	
	public override void OnDestroy() {
		// Cleared only if it still points here, so a newer instance's registration survives.
		if (last == this) last = null;
		base.OnDestroy();
	}
	
	public override int priceCoins() {
		return keys*WindowShop.PRICE_KEY;
	}
	
	/// <summary>
	/// After the purchase, opens the first closed puzzle, then hides the puzzle-offer, key-buy and
	/// key-request windows where they exist.
	/// </summary>
	public override void buyItemRelize() {
		WindowRequestKey.OpenFirstClosed();
		if (LastWindowBehavior<WindowOpenPuzzle>.Last() != null) {
			LastWindowBehavior<WindowOpenPuzzle>.Last().hideWindow();
		}
		if (Last() != null) {
			Last().hideWindow();
		}
		if (LastWindowBehavior<WindowRequestKey>.Last() != null) {
			LastWindowBehavior<WindowRequestKey>.Last().hideWindow();
		}
	}
	
	public void SetPuzzle(string id, int _keys) {
		ID = id;
		keys = _keys;
		// Requires count to be assigned.
		count.SetText(keys.ToString(), string.Empty, string.Empty);
		showWindow();
	}
	
	[Signal]
	void Buy() {
		buy();
	}
	
	public override string TrackName() {
		return "Window buy keys " + ID;
	}
	
	public override string PackName() {
		return "Keys";
	}
}
