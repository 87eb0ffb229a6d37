/*
 * Boost purchase window: buy spends the coin price from SaveManager. If coins are short, it opens
 * the shop and keeps a pending purchase that is retried when the shop closes. Shop change events
 * only set a flag, and prices are redrawn on the next Update.
 */
using UnityEngine;

public class WindowBuyBoost : WindowBase
{
	public TextSetter price;
	public AudioClip OnPurchaseSound;
	protected bool waitPurchase;
	protected bool updated;

	public override void Awake() {
		try {
			base.Awake();
			WindowShop.OnShopChanged += MarkUpdated;
			WindowShop.OnClose += OnClosedShop;
			// Forces a price refresh on the first Update.
			MarkUpdated();
		} catch {
			Logging.LogWarning("[WindowBuyBoost] Awake dropped");
		}
	}

	/// <summary>
	/// Unsubscribes from the static shop events so they stop calling a destroyed window.
	/// </summary>
	public virtual void OnDestroy() {
		WindowShop.OnShopChanged -= MarkUpdated;
		WindowShop.OnClose -= OnClosedShop;
	}

	public void MarkUpdated() {
		updated = true;
	}

	public virtual void RefreshPrices() {
		if (price != null) {
			price.SetText(priceCoins().ToString(), string.Empty, string.Empty);
		}
	}

	/// <summary>
	/// Retries only if the buy is still pending and the player now has the price; closing the shop
	/// always clears the pending flag.
	/// </summary>
	public virtual void OnClosedShop() {
		TryPurchase();
		waitPurchase = false;
	}

	[Signal]
	public virtual void buy() {
		waitPurchase = true;
		TrackTryBuyItem();
		buyItem();
	}

	private bool buyItem() {
		if (Singleton<SaveManager>.Instance.DecCoins(priceCoins())) {
			Singleton<SoundEffectsHelper>.Instance.MakeSound(OnPurchaseSound);
			buyItemRelize();
			TrackBuyItem();
			hideWindow();
			Singleton<SaveManager>.Instance.Save();
			waitPurchase = false;
			return true;
		}
		if (LastWindowBehavior<WindowShop>.Last() != null) {
			LastWindowBehavior<WindowShop>.Last().showWindow();
		}
		return false;
	}

	public virtual void buyItemRelize() {
	}

	public virtual void TrackTryBuyItem() {
		AnalyticsHelper.Event(PackName() + " try buy", Singleton<SaveManager>.Instance.GetMaxLevelStr(), string.Empty, 0);
	}

	public virtual void TrackBuyItem() {
		AnalyticsHelper.Event(PackName() + " buy", Singleton<SaveManager>.Instance.GetMaxLevelStr(), string.Empty, 0);
	}

	public virtual int priceCoins() {
		return 0;
	}

	[Signal]
	public override void showWindow() {
		base.showWindow();
		MarkUpdated();
	}

	public override void Update() {
		base.Update();
		if (updated) {
			RefreshPrices();
			updated = false;
		}
	}

	private void TryPurchase()
	{
		if (waitPurchase && Singleton<SaveManager>.Instance.HaveCoins(priceCoins())) {
			buyItem();
		}
	}

	[Signal]
	public override void hideWindow() {
		// Hiding this window cancels a pending purchase, so a later shop close does not buy.
		waitPurchase = false;
		base.hideWindow();
	}

	public override string TrackName() {
		Logging.LogWarning("[WindowBuyBoost] TrackName invoked!");
		return name;
	}

	public virtual string PackName() {
		Logging.LogWarning("[WindowBuyBoost] PackName invoked!");
		return name;
	}
}
