/*
 * Builds one shop entry from a parsed JSON dictionary and turns it into a Soomla currency pack
 * bought through the market under its iap id.
 */
using System;
using System.Collections.Generic;
using Soomla.Store;

// one entry of the shop settings' "shop" list:
// {"iap":"coins_100","name":"100 coins","price":0.99,"coins":100,"save":0,"infCoins":false,"infLives":false,"adsFree":false,"onShop":true,"best":false,"pop":false}
public class ShopItemData {
	public string iap;
	public string name;
	public double price;
	public int coins;
	public int save;
	public bool infCoins;
	public bool infLives;
	public bool adsFree;
	public bool onShop;
	public bool best;
	public bool pop;

	public ShopItemData(Dictionary<string, object> data) {
		iap = data.GetValueS("iap");
		name = data.GetValueS("name");
		object p;
		// Uses the invariant culture so that a string price such as "0.99" parses with a dot on
		// any device locale. A missing price gives 0.
		price = data.TryGetValue("price", out p) ? Convert.ToDouble(p, System.Globalization.CultureInfo.InvariantCulture) : 0;
		coins = (int)data.GetValueL("coins");
		save = (int)data.GetValueL("save");
		infCoins = data.GetValueB("infCoins");
		infLives = data.GetValueB("infLives");
		adsFree = data.GetValueB("adsFree");
		// Unlike the other flags, this one passes true as the extra argument.
		onShop = data.GetValueB("onShop", true);
		best = data.GetValueB("best");
		pop = data.GetValueB("pop");
	}

	// the Soomla pack sold under the iap: endless packs give 1 of their currency, the others their coins
	public VirtualCurrencyPack virtualCurrencyPack() {
		// infCoins is checked first, so an entry with both endless flags set sells endless coins.
		string currency = infCoins ? StoreHelper.INF_COINS_ITEM_ID : infLives ? StoreHelper.INF_LIVES_ITEM_ID : StoreHelper.COINS_CURRENCY_ITEM_ID;
		// Endless packs grant an amount of 1, and the rest grant their coins. The market purchase
		// carries the same iap id and price.
		return new VirtualCurrencyPack(name, string.Empty, iap, infCoins || infLives ? 1 : coins, currency, new PurchaseWithMarket(iap, price));
	}
}
