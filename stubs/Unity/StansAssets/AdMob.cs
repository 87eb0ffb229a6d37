// Stand-in for Stan's Assets Google Mobile Ad (AdMob): no ad ever fills; banners are created, shown and hidden, drawing nothing.
using UnityEngine;

/// <summary>
/// Only the BANNER size exists here, where the plugin offers several.
/// </summary>
public enum GADBannerSize { BANNER }

public interface GoogleMobileAdBanner {
	int id { get; }
	void Show();
	void Hide();
	void Refresh();
}

public class AndroidAdMobController : SA_Singleton<AndroidAdMobController> {
	class Banner : GoogleMobileAdBanner {
		public int id { get; set; }
		public string place;
		public void Show() { Debug.Log("[AdMob] banner " + id + " at " + place + " shown (no ad filled)"); }
		public void Hide() { Debug.Log("[AdMob] banner " + id + " hidden"); }
		public void Refresh() { Debug.Log("[AdMob] banner " + id + " refresh: no fill"); }
	}

	int lastId;

	public void Init(string ad_unit_id) { Debug.Log("[AdMob] banner unit " + ad_unit_id); }

	public void SetInterstisialsUnitID(string ad_unit_id) { Debug.Log("[AdMob] interstitial unit " + ad_unit_id); }

	public GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size) { return Create(anchor.ToString(), size); }

	public GoogleMobileAdBanner CreateAdBanner(int x, int y, GADBannerSize size) { return Create(x + "," + y, size); }

	GoogleMobileAdBanner Create(string place, GADBannerSize size) {
		Banner b = new Banner { id = ++lastId, place = place };
		Debug.Log("[AdMob] banner " + b.id + " " + size + " created at " + place);
		return b;
	}

	/// <summary>
	/// This only prints: the banner object lives on and still answers Show and Hide, where the
	/// plugin removes it.
	/// </summary>
	public void DestroyBanner(int id) { Debug.Log("[AdMob] banner " + id + " destroyed"); }

	public void LoadInterstitialAd() { Debug.Log("[AdMob] interstitial load: no fill"); }

	public void StartInterstitialAd() { Debug.Log("[AdMob] interstitial start: no fill"); }

	public void ShowInterstitialAd() { Debug.Log("[AdMob] interstitial show: none loaded"); }
}
