/*
 * Quest-screen window for the X-ray boost, showing the saved XrayVision count and refreshing it on
 * start and whenever boosts change. Its buy override opens WindowXRay with dots off, while Buy
 * uses the base purchase flow at QUEST_PRICE_XRAY coins.
 */
using UnityEngine;

public class WindowQuestXRay : WindowBuyBoost
{
	public TextSetter count;
	
	public GameObject addIcon;
	
	public override void Start() {
		try {
			base.Start();
			// Removed again in OnDestroy.
			SaveManager.OnBoostsChanged += RefreshPrices;
			RefreshPrices();
		} catch (System.Exception e) {
			Logging.LogWarning("[WindowQuestXRay] Start dropped\n" + e);
		}
	}
	
	public override void OnDestroy() {
		SaveManager.OnBoostsChanged -= RefreshPrices;
		base.OnDestroy();
	}
	
	public override void RefreshPrices() {
		base.RefreshPrices();
		int count = Singleton<SaveManager>.Instance.XrayVision;
		if (this.count != null) {
			// A count of 0 reads "+" with the add icon visible; otherwise the number shows and the
			// icon hides.
			this.count.SetText(count==0?"+":count.ToString(), string.Empty, string.Empty);
		}
		if (addIcon != null) {
			addIcon.SetActive(count == 0);
		}
	}
	
	public override int priceCoins() {
		return WindowShop.QUEST_PRICE_XRAY;
	}
	
	public override void buyItemRelize() {
		Singleton<SaveManager>.Instance.XrayVision++;
		RefreshPrices();
	}
	
	[Signal]
	void Buy() {
		base.buy();
	}
	
	[Signal]
	public override void buy() {
		WindowXRay.Last().SetDots(false);
		WindowXRay.Last().showWindow();
	}
	
	public override string TrackName() {
		return "Window quest XRay";
	}
	
	public override string PackName() {
		return "Quest XRay";
	}
}
