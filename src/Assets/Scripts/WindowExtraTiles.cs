/*
 * Coin-priced window selling extra tiles, which are added straight to the saved ExtraTiles total.
 * Like the moves window, it keeps a static reference to the latest awakened instance for Last().
 * It also exposes an optional dots object that callers can toggle.
 */
using UnityEngine;

public class WindowExtraTiles : WindowBuyBoost
{
	private static WindowExtraTiles last = null;

	public GameObject dots;
	public TextSetter count;

	public void SetDots(bool value) {
		// Unity's object test skips the call when dots is unassigned or destroyed.
		if (dots) {
			dots.SetActive(value);
		}
	}

	public static WindowExtraTiles Last() {
		return last;
	}

	public override void Awake() {
		try {
			last = this;
			base.Awake();
		} catch {
			Logging.LogWarning("[WindowExtraTiles] Awake dropped");
		}
	}

	public override void OnDestroy() {
		// Only the current holder clears the reference, so destroying an older instance leaves a
		// newer one reachable.
		if (last == this)
			last = null;
		base.OnDestroy();
	}

	public override void RefreshPrices() {
		base.RefreshPrices();
		if (count != null) {
			count.SetText(WindowShop.COUNT_EXTRA_TILES.ToString(), string.Empty, string.Empty);
		}
	}

	public override int priceCoins() {
		return WindowShop.PRICE_EXTRA_TILES;
	}

	public override void buyItemRelize() {
		// Saved on the SaveManager rather than the current level, unlike additional moves.
		Singleton<SaveManager>.Instance.ExtraTiles += WindowShop.COUNT_EXTRA_TILES;
	}

	[Signal]
	private void Buy() {
		buy();
	}

	[Signal]
	private void ShowWindow() {
		showWindow();
	}

	public override string TrackName() {
		return "Window buy extra tiles";
	}

	public override string PackName() {
		return "Extra tiles";
	}
}
