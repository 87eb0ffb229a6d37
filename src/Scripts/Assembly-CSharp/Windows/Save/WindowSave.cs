/*
 * Coin-priced rescue bought from the lose screen. It grants one ExtraTiles and one MagicTouch,
 * reopens the game, and applies an ExtraTiles boost at once.
 */
using UnityEngine;

public class WindowSave : WindowBuyBoost
{
	public override int priceCoins() {
		return WindowShop.PRICE_SAVE;
	}
	
	public override void buyItemRelize() {
		
		Singleton<SaveManager>.Instance.ExtraTiles++;
		Singleton<SaveManager>.Instance.MagicTouch++;
		// Needs WindowGame and WindowLose instances, since neither is null-checked. The game is
		// marked unfinished and any selection is aborted before the boost is used and the lose
		// window hidden.
		LastWindowBehavior<WindowGame>.Last().GameCompleated = false;
		LastWindowBehavior<WindowGame>.Last().AbortSelection();
		Boost.UseBoost("ExtraTiles");
		LastWindowBehavior<WindowLose>.Last().hideWindow();
	}
	
	/// <summary>
	/// Holds the most recently awakened instance; OnDestroy clears it only if it still points here.
	/// </summary>
	static WindowSave last = null;
	public static WindowSave Last() {
		return last;
	}
	
	public override void Awake() {
		try {
			last = this;
			base.Awake();
		} catch {
			Logging.LogWarning("[WindowSave] Awake dropped");
		}
	}
	
	public override void OnDestroy() {
		if (last == this) last = null;
		base.OnDestroy();
	}
	
	[Signal]
	void Buy() {
		buy();
	}
	
	public override string TrackName() {
		return "Window buy save life";
	}
	
	public override string PackName() {
		return "Save life";
	}
}
