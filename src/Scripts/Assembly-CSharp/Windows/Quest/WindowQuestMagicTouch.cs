/*
 * Quest-screen window for the magic-touch boost, keeping its label in step with the saved
 * MagicTouch count through the OnBoostsChanged event. Its buy override opens WindowMagicTouch with
 * dots off, while the Buy signal goes through the base purchase at QUEST_PRICE_MAGIC_TOUCH coins.
 */
using UnityEngine;

public class WindowQuestMagicTouch : WindowBuyBoost
{
	public TextSetter count;
	
	public GameObject addIcon;
	
	public override void Start() {
		try {
			base.Start();
			// Paired with the removal in OnDestroy.
			SaveManager.OnBoostsChanged += RefreshPrices;
			RefreshPrices();
		} catch (System.Exception e) {
			Logging.LogWarning("[WindowQuestMagicTouch] Start dropped\n" + e);
		}
	}
	
	public override void OnDestroy() {
		SaveManager.OnBoostsChanged -= RefreshPrices;
		base.OnDestroy();
	}
	public override void RefreshPrices() {
		base.RefreshPrices();
		int count = Singleton<SaveManager>.Instance.MagicTouch;
		if (this.count != null) {
			// An empty stock (0) reads "+" and shows the add icon; any positive count shows the
			// number instead.
			this.count.SetText(count==0?"+":count.ToString(), string.Empty, string.Empty);
		}
		if (addIcon != null) {
			addIcon.SetActive(count == 0);
		}
	}
	
	public override int priceCoins() {
		return WindowShop.QUEST_PRICE_MAGIC_TOUCH;
	}
	
	public override void buyItemRelize() {
		// One boost per purchase.
		Singleton<SaveManager>.Instance.MagicTouch++;
		RefreshPrices();
	}
	
	[Signal]
	void Buy() {
		base.buy();
	}
	
	[Signal]
	public override void buy() {
		WindowMagicTouch.Last().SetDots(false);
		WindowMagicTouch.Last().showWindow();
	}
	
	public override string TrackName() {
		return "Window quest magic touch";
	}
	
	public override string PackName() {
		return "Quest magic touch";
	}
}
