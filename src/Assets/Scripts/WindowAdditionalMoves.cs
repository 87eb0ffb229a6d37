/*
 * Coin-priced window that sells extra moves for the level in progress, using the WindowShop price
 * and count constants. A static field keeps the most recently awakened instance for Last(). After
 * a purchase, the moves are added to the current level, the game window is reopened for play and
 * its texts refreshed, and the lose window is hidden.
 */
using UnityEngine;

public class WindowAdditionalMoves : WindowBuyBoost
{
	private static WindowAdditionalMoves last = null;

	public TextSetter count;

	public static WindowAdditionalMoves Last() {
		return last;
	}

	public override void Awake() {
		try {
			// The reference is stored before base.Awake, so Last() still returns this instance if
			// base setup throws and the exception is logged and swallowed.
			last = this;
			base.Awake();
		} catch {
			Logging.LogWarning("[WindowAdditionalMoves] Awake dropped");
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
			count.SetText(WindowShop.COUNT_MOVES.ToString(), string.Empty, string.Empty);
		}
	}

	public override int priceCoins() {
		return WindowShop.PRICE_MOVES;
	}

	public override void buyItemRelize() {
		Singleton<Game>.Instance.CurrLevel.AdditionalMoves += WindowShop.COUNT_MOVES;
		// Reset so the level counts as unfinished again and play can go on with the added moves.
		LastWindowBehavior<WindowGame>.Last().GameCompleated = false;
		LastWindowBehavior<WindowGame>.Last().AbortSelection();
		LastWindowBehavior<WindowGame>.Last().SetTexts();
		LastWindowBehavior<WindowLose>.Last().hideWindow();
	}

	[Signal]
	private void Buy() {
		buy();
	}

	public override string TrackName() {
		return "Window buy additional moves";
	}

	public override string PackName() {
		return "Additional moves";
	}
}
