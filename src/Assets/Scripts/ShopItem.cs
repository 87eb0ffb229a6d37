/*
 * Fills one shop entry's labels and sprites from its ShopItemData. UpdateData only stores the data
 * and raises a flag, and the next Update redraws. Infinite-coin and infinite-lives packs get their
 * own text keys and icons. The Buy signal passes Data.iap to the shop window.
 */
using UnityEngine;

public class ShopItem : MonoBehaviour {
	
	public TextSetter coins;
	public TextSetter save;
	
	public TextSetter price;
	public TextSetter description1;
	public TextSetter description2;
	public TextSetter adsFree;
	
	public SpriteRenderer btn;
	public SpriteRenderer icon;
	
	public ShopItemData Data;
	public void UpdateData(ShopItemData _data){
		Data=_data;
		updated=true;
	}
	protected bool updated;
	
	void Start () {
		try {
			SetTexts();
		}catch {
			Logging.LogWarning("[ShopItem] Start dropped");
		}
	}
	void Update () {
		if (updated) {
			SetTexts();
			updated=false;
		}
	}
	
	public void SetTexts(){
		
		try {
			// Used for the coin label and as the argument of every description text, so null Data
			// shows 0.
			string coinsString= Data==null ? "0" : Data.coins.ToString();
			if (coins!=null) {
				if (Data==null) {
					coins.SetText("0",string.Empty,string.Empty);
				}else if (Data.infCoins){
					coins.SetText(
						Singleton<TextManager>.Instance.GetText("shop_inf_coins",string.Empty,string.Empty,string.Empty,string.Empty,string.Empty,true)
						,string.Empty,string.Empty);
				}else if (Data.infLives){
					coins.SetText(
						Singleton<TextManager>.Instance.GetText("shop_inf_lives",string.Empty,string.Empty,string.Empty,string.Empty,string.Empty,true)
						,string.Empty,string.Empty);
				}else 
					coins.SetText(coinsString,string.Empty,string.Empty);
			}
			
			if (save!=null) {
				// When there is no saving, the save label is blanked, not hidden.
				if (Data!=null && Data.save >0) {
					string saveText=Singleton<TextManager>.Instance.GetText("shop_save",Data.save.ToString(),string.Empty,string.Empty,string.Empty,string.Empty,true);
					save.SetText(saveText,string.Empty,string.Empty);
				}else {
					save.SetText(string.Empty,string.Empty,string.Empty);
				}
			}
			
			SetSprite();
			
			if (price!=null) {
				price.SetText(Data==null ? "0" : Data.price.ToString(),"$",string.Empty);
			}
			if (adsFree!=null) {
				// The ads-free badge shows only when Data is present and flags it.
				adsFree.gameObject.SetActive(Data!=null && Data.adsFree);
			}
			
			
			// Default coin-pack descriptions, replaced below for infinite packs. Infinite coins
			// wins when both flags are set.
			string desc1= Singleton<TextManager>.Instance.GetText("shop_coins_1",coinsString,string.Empty,string.Empty,string.Empty,string.Empty,true);
			string desc2= Singleton<TextManager>.Instance.GetText("shop_coins_2",coinsString,string.Empty,string.Empty,string.Empty,string.Empty,true);
			if (Data!=null) {
				if (Data.infCoins){
					desc1= Singleton<TextManager>.Instance.GetText("shop_inf_coins_1",coinsString,string.Empty,string.Empty,string.Empty,string.Empty,true);
					desc2= Singleton<TextManager>.Instance.GetText("shop_inf_coins_2",coinsString,string.Empty,string.Empty,string.Empty,string.Empty,true);
				}else if (Data.infLives){
					desc1= Singleton<TextManager>.Instance.GetText("shop_inf_lives_1",coinsString,string.Empty,string.Empty,string.Empty,string.Empty,true);
					desc2= Singleton<TextManager>.Instance.GetText("shop_inf_lives_2",coinsString,string.Empty,string.Empty,string.Empty,string.Empty,true);
				}
			}
			if (description1!=null) description1.SetText(desc1,string.Empty,string.Empty);
			if (description2!=null) description2.SetText(desc2,string.Empty,string.Empty);
			
		}catch {
			Logging.LogWarning("[ShopItem] SetTexts dropped");
			updated=false;
		}
	}
	void SetSprite(){
		if (Data==null) return;
		if (btn!=null) {
			Sprite s= null;
			// Button background priority is best, then popular, then base. A missing sprite on the
			// shop window leaves the current one in place.
			if (Data.best) s=LastWindowBehavior<WindowShop>.Last().btnBest; 
			else if (Data.pop) s=LastWindowBehavior<WindowShop>.Last().btnPopular;
			else s=LastWindowBehavior<WindowShop>.Last().btnBase;
			if (s!=null) btn.sprite=s;
		}
		if (icon!=null) {
			Sprite s=null;
			// The icon follows the same precedence as the texts: infinite coins, then infinite
			// lives, then plain coins.
			if (Data.infCoins) s= LastWindowBehavior<WindowShop>.Last().iconInfCoins;
			else if (Data.infLives) s=LastWindowBehavior<WindowShop>.Last().iconInfLives;
			else s=LastWindowBehavior<WindowShop>.Last().iconCoins;
			if (s!=null) icon.sprite=s;
		}
	}
	[Signal]
	private void Buy(){
		// Without data there is nothing to buy, so the click is ignored.
		if (Data==null) return;
		LastWindowBehavior<WindowShop>.Last().Buy(Data.iap);
	}
	
}
