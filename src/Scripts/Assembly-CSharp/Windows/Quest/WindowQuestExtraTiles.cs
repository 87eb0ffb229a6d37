/*
 * Quest-screen window for the extra-tiles boost, showing the saved ExtraTiles count and refreshing
 * it on start and on every SaveManager.OnBoostsChanged event. Its buy signal opens
 * WindowExtraTiles rather than buying, while the Buy signal runs the base purchase, priced at
 * QUEST_PRICE_EXTRA_TILES coins.
 */
using UnityEngine;

public class WindowQuestExtraTiles : WindowBuyBoost
{
	public TextSetter count;
	
	public GameObject addIcon;
	
	public override void Start() {
		try {
			base.Start();
			// Unsubscribed in OnDestroy, so a destroyed window is not called back.
			SaveManager.OnBoostsChanged += RefreshPrices;
			RefreshPrices();
		} catch (System.Exception e) {
			Logging.LogWarning("[WindowQuestExtraTiles] Start dropped\n" + e);
		}
	}
	
	public override void OnDestroy() {
		SaveManager.OnBoostsChanged -= RefreshPrices;
		base.OnDestroy();
	}
	
	public override void RefreshPrices() {
		base.RefreshPrices();
		int count = Singleton<SaveManager>.Instance.ExtraTiles;
		if (this.count != null) {
			// With 0 tiles this shows "+" and the add icon; with 3 it shows "3" and hides the
			// icon.
			this.count.SetText(count==0?"+":count.ToString(), string.Empty, string.Empty);
		}
		if (addIcon != null) {
			addIcon.SetActive(count == 0);
		}
	}
	
	public override int priceCoins() {
		return WindowShop.QUEST_PRICE_EXTRA_TILES;
	}
	
	public override void buyItemRelize() {
		// Adds one tile per purchase, then redraws the count.
		Singleton<SaveManager>.Instance.ExtraTiles++;
		RefreshPrices();
	}
	
	[Signal]
	void Buy() {
		base.buy();
	}
	
	[Signal]
	public override void buy() {
		WindowExtraTiles.Last().SetDots(false);
		WindowExtraTiles.Last().showWindow();
	}
	
	public override string TrackName() {
		return "Window quest extra tiles";
	}
	
	public override string PackName() {
		return "Quest extra tiles";
	}
}
