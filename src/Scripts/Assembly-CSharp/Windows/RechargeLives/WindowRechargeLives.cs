/*
 * Coin-priced boost window that costs PRICE_RECHARGE. On purchase it logs an event, restores the
 * player's lives and hides the no-lives window if one exists.
 */
using UnityEngine;

public class WindowRechargeLives : WindowBuyBoost
{
	public override int priceCoins() {
		return WindowShop.PRICE_RECHARGE;
	}
	
	public override void buyItemRelize() {
		AnalyticsHelper.Event("Lives add", WindowNoLives.Level(true), "buy");
		Singleton<SaveManager>.Instance.RestoreLives();
		if (WindowNoLives.Last() != null) {
			WindowNoLives.Last().hideWindow();
		}
	}
	
	/// <summary>
	/// Holds the most recently awakened instance. Awake sets it before base.Awake and logs any
	/// exception instead of rethrowing it.
	/// </summary>
	static WindowRechargeLives last = null;
	public static WindowRechargeLives Last() {
		return last;
	}
	
	public override void Awake() {
		try {
			last = this;
			base.Awake();
		} catch {
			Logging.LogWarning("[WindowRechargeLives] Awake dropped");
		}
	}
	
	public override void OnDestroy() {
		// Cleared only if it still points here, so a newer instance's registration survives.
		if (last == this) last = null;
		base.OnDestroy();
	}
	
	[Signal]
	void Buy() {
		buy();
	}
	
	public override string TrackName() {
		return "Window recharge lifes";
	}
	
	public override string PackName() {
		return "Recharge lifes";
	}
}
