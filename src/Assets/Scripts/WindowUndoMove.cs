/*
 * A buy-boost window for undo moves. It charges WindowShop.PRICE_UNDO_MOVE coins, shows
 * COUNT_UNDO_MOVE as the amount and adds that amount to the saved UndoMove total on purchase. The
 * static last field lets other code reach the live instance.
 */
using UnityEngine;

public class WindowUndoMove : WindowBuyBoost
{
	private static WindowUndoMove last = null;

	public GameObject dots;
	public TextSetter count;

	public void SetDots(bool value) {
		if (dots) {
			dots.SetActive(value);
		}
	}

	public static WindowUndoMove Last() {
		return last;
	}

	public override void Awake() {
		try {
			last = this;
			base.Awake();
		} catch {
			Logging.LogWarning("[WindowUndoMove] Awake dropped");
		}
	}

	public override void OnDestroy() {
		// Cleared only while it still points here, so a newer window's reference survives this
		// one's destruction.
		if (last == this)
			last = null;
		base.OnDestroy();
	}

	public override void RefreshPrices() {
		base.RefreshPrices();
		if (count != null) {
			count.SetText(WindowShop.COUNT_UNDO_MOVE.ToString(), string.Empty, string.Empty);
		}
	}

	public override int priceCoins() {
		return WindowShop.PRICE_UNDO_MOVE;
	}

	public override void buyItemRelize() {
		Singleton<SaveManager>.Instance.UndoMove += WindowShop.COUNT_UNDO_MOVE;
	}

	public override string TrackName() {
		return "Window buy undo move";
	}

	public override string PackName() {
		return "Undo move";
	}
}
