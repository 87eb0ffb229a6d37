/*
 * Buy window for the X-ray boost. The price and pack size come from WindowShop constants. A
 * purchase adds the pack to SaveManager.XrayVision, which raises OnBoostsChanged.
 */
using UnityEngine;

public class WindowXRay : WindowBuyBoost
{
	/// <summary>
	/// The newest instance, set in Awake.
	/// </summary>
	private static WindowXRay last = null;

	public GameObject dots;
	public TextSetter count;

	public void SetDots(bool value) {
		if (dots) {
			dots.SetActive(value);
		}
	}

	public static WindowXRay Last() {
		return last;
	}

	public override void Awake() {
		try {
			last = this;
			base.Awake();
		} catch {
			Logging.LogWarning("[WindowXRay] Awake dropped");
		}
	}

	/// <summary>
	/// Clears the reference only if no newer window has replaced it.
	/// </summary>
	public override void OnDestroy() {
		if (last == this)
			last = null;
		base.OnDestroy();
	}

	public override void RefreshPrices() {
		base.RefreshPrices();
		if (count != null) {
			count.SetText(WindowShop.COUNT_XRAY.ToString(), string.Empty, string.Empty);
		}
	}

	public override int priceCoins() {
		return WindowShop.PRICE_XRAY;
	}

	public override void buyItemRelize() {
		Singleton<SaveManager>.Instance.XrayVision += WindowShop.COUNT_XRAY;
	}

	public override string TrackName() {
		return "Window buy xray";
	}

	public override string PackName() {
		return "XRay";
	}
}
