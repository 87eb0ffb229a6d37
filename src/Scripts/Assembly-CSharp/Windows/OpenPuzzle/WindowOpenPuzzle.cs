/*
	Окно предлагает выбрать способ, которым можно получить ключи, чтобы открыть закрытый паззл
	варианты:
		- попросить друзей (WindowSelectFriends)
		- купить (WindowOpenPuzzleNow)
*/

using UnityEngine;

public class WindowOpenPuzzle : LastWindowBehavior<WindowOpenPuzzle>
{
	string ID = string.Empty;
	public TextSetter count;
	public TextSetter price;
	
	int keys = 0;
	
	[Signal]
	void AskFriends() {
		// Forwards to WindowSelectFriends' RequestKeys; this window stays open.
		AnalyticsHelper.Event(name, ID, "ask friends");
		LastWindowBehavior<WindowSelectFriends>.Last().RequestKeys();
	}
	
	[Signal]
	void BuyKeys() {
		AnalyticsHelper.Event(name, ID, "buy keys");
		// Passes the stored ID and key count on, so SetPuzzle must have run first, or the buy
		// window gets an empty ID and 0 keys.
		if (WindowOpenPuzzleNow.Last() != null) {
			WindowOpenPuzzleNow.Last().SetPuzzle(ID, keys);
		}
	}
	
	public void SetPuzzle(string id, int _keys) {
		ID = id;
		keys = _keys;
		if (count != null) {
			count.SetText(keys.ToString(), string.Empty, string.Empty);
		}
		if (price != null) {
			// The shown price is keys times PRICE_KEY; for example, 3 keys at a PRICE_KEY of 10
			// show 30. This matches WindowOpenPuzzleNow.priceCoins.
			price.SetText((keys*WindowShop.PRICE_KEY).ToString(), string.Empty, string.Empty);
		}
		showWindow();
	}
	
	public override string TrackName() {
		return "Window open puzzle " + ID;
	}
}
