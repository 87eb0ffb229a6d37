/*
 * Mirrors the saved coin balance in a label while enabled, subscribing to
 * SaveManager.OnCoinsChanged and refreshing immediately when enabled.
 */
using UnityEngine;

public class CoinsCount : MonoBehaviour {
	
	public TextSetter coinsText;
	public GameObject coinsAdd;
	public bool showZeroValue = false;
	public SpriteRenderer infIcon;
	
	void OnEnable () {
		SaveManager.OnCoinsChanged += OnCoinsChanged;
		OnCoinsChanged();
	}
	
	void OnDisable () {
		SaveManager.OnCoinsChanged -= OnCoinsChanged;
	}
	
	void OnCoinsChanged () {
		// With unlimited coins, the infinity icon is shown when one is assigned, otherwise the ∞
		// text is shown, and the add button is always hidden.
		if (SaveManager.Instance.UnlimitedCoins) {
			if (infIcon != null) {
				infIcon.gameObject.SetActive(true);
			}
			if (coinsText != null) {
				coinsText.SetText("∞", string.Empty, string.Empty);
				coinsText.gameObject.SetActive(infIcon == null);
			}
			if (coinsAdd != null) {
				coinsAdd.SetActive(false);
			}
		} else {
			int count = SaveManager.Instance.GetCoins();
			if (infIcon != null) {
				infIcon.gameObject.SetActive(false);
			}
			// A zero balance with showZeroValue false hides the number and shows the add button
			// instead. For example, 0 coins shows the add button and 5 coins shows "5".
			if (count > 0 || showZeroValue) {
				if (coinsText != null) {
					coinsText.gameObject.SetActive(true);
					coinsText.SetText(count.ToString(), string.Empty, string.Empty);
				}
				if (coinsAdd != null) {
					coinsAdd.SetActive(false);
				}
			} else {
				if (coinsText != null) {
					coinsText.gameObject.SetActive(false);
				}
				if (coinsAdd != null) {
					coinsAdd.SetActive(true);
				}
			}
		}
	}
	
	[Signal]
	void Add () {
		AnalyticsHelper.Event(name, "add");
		// The shop opens only if a WindowShop instance is found.
		if (LastWindowBehavior<WindowShop>.Last() != null)	
			LastWindowBehavior<WindowShop>.Last().showWindow();
	}
}
