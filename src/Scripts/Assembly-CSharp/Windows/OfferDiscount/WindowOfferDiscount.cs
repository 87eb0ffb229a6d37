/// <summary>
/// Promotional window that offers two discounted in-app products, each shown beside a base
/// product's price. Awake subscribes to WindowShop.OnShopChanged. Each change marks the prices
/// stale and retries the static TryShow, and Update rewrites all four price texts on the next
/// frame. TryShow opens the window only when all four product ids are set, the offer is enabled and
/// the save-state checks pass, and then only on every SHOW_OFFER_DISCOUNT_TIMES-th counted attempt.
/// </summary>
public class WindowOfferDiscount : LastWindowBehavior<WindowOfferDiscount>
{
	public TextSetter priceBase1;
	public TextSetter price1;
	public TextSetter priceBase2;
	public TextSetter price2;
	
	/// <summary>
	/// Starts true so the first Update fills in the prices. OnShopChanged sets it again, so the
	/// texts refresh one frame after the shop data changes.
	/// </summary>
	protected bool updated = true;
	
	public override void Awake() {
		base.Awake();
		
		WindowShop.OnShopChanged += OnShopChanged;
	}
	
	/// <summary>
	/// Unsubscribes from the static event so the event doesn't keep calling a destroyed window.
	/// </summary>
	void OnDestroy() {
		WindowShop.OnShopChanged -= OnShopChanged;
	}
	
	public void OnShopChanged() {
		updated = true;
		TryShow(false);
	}
	
	public override void Update() {
		base.Update();
		if (updated) {
			RefreshTexts();
			updated = false;
		}
	}
	
	/// <summary>
	/// Leaves the text as it was when the setter is unassigned or WindowShop has no data for the
	/// product id.
	/// </summary>
	void SetPrice(TextSetter text, string iap) {
		if (text == null) return;
		
		ShopItemData data = WindowShop.DataByProduct(iap);
		if (data != null) {
			text.SetText(data.price.ToString(),"$",string.Empty);
		}
	}
	
	void RefreshTexts() {
		SetPrice(priceBase1, WindowShop.OFFER_DISCOUNT_PURCHASE_BASE_1);
		SetPrice(price1, WindowShop.OFFER_DISCOUNT_PURCHASE_1);
		SetPrice(priceBase2, WindowShop.OFFER_DISCOUNT_PURCHASE_BASE_2);
		SetPrice(price2, WindowShop.OFFER_DISCOUNT_PURCHASE_2);
	}
	
	/// <summary>
	/// Static, so all instances share it; it counts attempts to show. The window shows when the
	/// count is a multiple of SHOW_OFFER_DISCOUNT_TIMES. With 3: at 0 it shows and the count
	/// becomes 1, two add=true calls move it to 3 without showing, and the next call shows. Calls
	/// with add=false never move it between shows.
	/// </summary>
	private static int tryTimes = 0;
	public static bool TryShow(bool add) {
		if (Last() == null) return false;
		if (WindowShop.OFFER_DISCOUNT_PURCHASE_BASE_1 == string.Empty ||
			WindowShop.OFFER_DISCOUNT_PURCHASE_1 == string.Empty ||
			WindowShop.OFFER_DISCOUNT_PURCHASE_BASE_2 == string.Empty ||
			WindowShop.OFFER_DISCOUNT_PURCHASE_2 == string.Empty)
			return false;
		if (!WindowShop.SHOW_OFFER_DISCOUNT) return false;
		if (!WindowHelpYourFriends.AutoShowAvailable()) return false;
		if (Singleton<SaveManager>.Instance.UnlimitedCoins) return false;
		if (Singleton<SaveManager>.Instance.UnlimitedLives) return false;
		if (Singleton<SaveManager>.Instance.MaxLevelLess(WindowShop.SHOW_OFFER_DISCOUNT_STAGE, WindowShop.SHOW_OFFER_DISCOUNT_LEVEL)) return false;
		if ((tryTimes % WindowShop.SHOW_OFFER_DISCOUNT_TIMES) == 0) {
			tryTimes++;
			LastWindowBehavior<WindowOfferDiscount>.Last().showWindow();
			return true;
		} else {
			if (add) tryTimes++;
			return false;
		}
	}
	
	void SetTexts() {
	}
	
	/// <summary>
	/// Checks the first discounted product, then the second, and returns whichever has a price
	/// equal to amount. Returns null if neither matches or no data exists.
	/// </summary>
	public ShopItemData DataByAmount(int amount) {
		ShopItemData data = WindowShop.DataByProduct(WindowShop.OFFER_DISCOUNT_PURCHASE_1);
		if (data != null && data.price == amount) return data;
		data = WindowShop.DataByProduct(WindowShop.OFFER_DISCOUNT_PURCHASE_2);
		if (data != null && data.price == amount) return data;
		return null;
	}
	
	void Buy(string iap) {
		// The attempt is logged even when no WindowShop exists to take the purchase.
		AnalyticsHelper.Event(name, "Try buy "+iap);
		if (LastWindowBehavior<WindowShop>.Last() != null) {
			LastWindowBehavior<WindowShop>.Last().Buy(iap);
		}
	}
	
	[Signal]
	void BuyFirst() {
		Buy(WindowShop.OFFER_DISCOUNT_PURCHASE_1);
	}
	
	[Signal]
	void BuySecond() {
		Buy(WindowShop.OFFER_DISCOUNT_PURCHASE_2);
	}
	
	[Signal]
	void Shop() {
		AnalyticsHelper.Event(name, "Shop");
		if (LastWindowBehavior<WindowShop>.Last() != null) {
			LastWindowBehavior<WindowShop>.Last().showWindow();
		}
		hideWindow();
	}
	
	[Signal]
	void Close() {
		AnalyticsHelper.Event(name, "Close");
		hideWindow();
	}
	
	[Signal]
	public override void showWindow() {
		// Each show also asks Game to start a shop refresh.
		base.showWindow();
		Singleton<Game>.Instance.StartRefreshShop();
	}
	
	public override string TrackName() {
		return "Window offer discount";
	}
}
