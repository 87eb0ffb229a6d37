/*
 * Shows ads through the Android AdMob controller. On its first Start it registers ad unit IDs and
 * interstitial listeners, creates a top-centre banner that starts hidden, and preloads an
 * interstitial. Callers then use ShowBannerAds, HideBannerAds and ShowInterstitial, which show
 * nothing while the save data marks the player ads-free. Each interstitial close loads a new one,
 * so an ad is ready for the next show. Every public entry point catches all exceptions and only
 * logs a warning, so an ad failure never reaches the caller.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdMobHelper : Singleton<AdMobHelper>
{
    /// <summary>
    /// This is set before Init runs, so even if setup throws, a later Start returns early instead
    /// of retrying.
    /// </summary>
    private bool initialized = false;

    protected AdMobHelper()
    {
    }


    /// <summary>
    /// Counts the ShowInterstitial calls that got past the ads-free check. Only every
    /// ADMOB_SHOW_COUNTER-th call, starting with the first, picks a provider.
    /// </summary>
    private int interstitialTryShowsCounter = 0;

    /// <summary>
    /// The only banner handle. The CreateBanner methods set it and the B1 methods use it, so a
    /// banner must be created before it is shown, hidden or refreshed.
    /// </summary>
    private GoogleMobileAdBanner banner1;


    public void Prepare(){
        return;
    }

    // Use this for initialization
    void Start()
    {
		try {
	        if (initialized)
	        {
	            return;
	        }

	        initialized = true;

	        Init();

	        RequestBannerAds();

	        RequestInterstitialAds();
		}
		catch {
			Logging.LogWarning("[AdMobHelper] Start dropped");	
		}
    }

    private void RequestBannerAds()
    {
		try {
	    	CreateBannerUpperCneter();
	        // The banner is hidden right after it is created, so it stays off screen until
	        // ShowBannerAds is called.
	        HideBannerAds();
		}
		catch {
			Logging.LogWarning("[AdMobHelper] RequestBannerAds dropped");		
		}
    }

    private void RequestInterstitialAds()
    {
		try {
	        LoadInterstitialAd();
		}
		catch {
			Logging.LogWarning("[AdMobHelper] RequestInterstitialAds dropped");			
		}
    }

    public void ShowBannerAds()
    {
		try {
	        if (Singleton<SaveManager>.Instance.AdsFree)
	        {
	            return;
	        }

	        B1Show();
	        B1Refresh();
		}
		catch {
			Logging.LogWarning("[AdMobHelper] ShowBannerAds dropped");			
		}
    }

    public void HideBannerAds()
    {
		try {
        	B1Hide();
		}
		catch {
			Logging.LogWarning("[AdMobHelper] HideBannerAds dropped");	
		}
    }

    public void ShowInterstitial()
    {
		try {
	        if (Singleton<SaveManager>.Instance.AdsFree)
	        {
	            return;
	        }

	        // With ADMOB_SHOW_COUNTER at 3, counter values 0, 3 and 6 show an ad, and values 1, 2,
	        // 4 and 5 do nothing.
	        if (interstitialTryShowsCounter % WindowShop.ADMOB_SHOW_COUNTER == 0)
	        {
	            List<string> indexes = new List<string>();
	            //add the keyword of provider to the list of candidate to display
	            List<int> probabilities = new List<int>();

	            indexes.Add("WOOBI_ADS");
	            probabilities.Add(WindowShop.BANNERS_WOOBI);

	            indexes.Add("ADMOB_ADS");
	            probabilities.Add(WindowShop.BANNERS_ADMOB);

	            if (indexes.Count > 0)
	            {
	                //based on the randomIndex(probabilities[]) get the element in indexes[] corresponding to the weighted probabilities of each element in probabilities[]
	                string provider = indexes[ListExtensions.RandomIndex(probabilities)];

					// WOOBI_ADS passes the request to the Woobi helper, and ADMOB_ADS shows the
					// preloaded AdMob interstitial.
					switch (provider)
					{
					    case "WOOBI_ADS":
					        Singleton<WoobiHelper>.Instance.ShowInterstitial();
					        break;
					    case "ADMOB_ADS":
					        ShowInterstitialAd();
					        break;
					}
	            }
	        }
	        // The counter goes up on every call that is not ads-free, whether or not an ad was
	        // shown, and that spaces out the shows. An ads-free return leaves the counter
	        // unchanged.
	        interstitialTryShowsCounter++;
		}
		catch {
			Logging.LogWarning("[AdMobHelper] ShowInterstitial dropped");	
		}
    }

    private void Init()
    {
        SA_Singleton<AndroidAdMobController>.instance.Init("YOUR_ADMOB_BANNER_UNIT_ID");
        
        // interstitial
        SA_Singleton<AndroidAdMobController>.instance.SetInterstisialsUnitID("YOUR_ADMOB_INTERSTITIAL_UNIT_ID");

        // Only the closed event does any work; the loaded and opened handlers are empty.
        SA_Singleton<AndroidAdMobController>.instance.addEventListener("on_interstitial_ad_loaded", OnInterstisialsLoaded);
        SA_Singleton<AndroidAdMobController>.instance.addEventListener("on_interstitial_ad_opened", OnInterstisialsOpen);
        SA_Singleton<AndroidAdMobController>.instance.addEventListener("on_interstitial_ad_closed", OnInterstisialsClosed);
    }

    private void StartInterstitialAd()
    {
        SA_Singleton<AndroidAdMobController>.instance.StartInterstitialAd();
    }

    private void LoadInterstitialAd()
    {
        SA_Singleton<AndroidAdMobController>.instance.LoadInterstitialAd();
    }

    private void ShowInterstitialAd()
    {
        SA_Singleton<AndroidAdMobController>.instance.ShowInterstitialAd();
    }

    private void CreateBannerCustomPos()
    {
        //300x100 banner
        banner1 = SA_Singleton<AndroidAdMobController>.instance.CreateAdBanner(300, 100, GADBannerSize.BANNER);

    }

    private void CreateBannerUpperLeft()
    {
        banner1 = SA_Singleton<AndroidAdMobController>.instance.CreateAdBanner(TextAnchor.UpperLeft, GADBannerSize.BANNER);
    }

    private void CreateBannerUpperCneter()
    {
        banner1 = SA_Singleton<AndroidAdMobController>.instance.CreateAdBanner(TextAnchor.UpperCenter, GADBannerSize.BANNER);
    }

    private void CreateBannerBottomLeft()
    {
        banner1 = SA_Singleton<AndroidAdMobController>.instance.CreateAdBanner(TextAnchor.LowerLeft, GADBannerSize.BANNER);
    }

    private void CreateBannerBottomCenter()
    {
        banner1 = SA_Singleton<AndroidAdMobController>.instance.CreateAdBanner(TextAnchor.LowerCenter, GADBannerSize.BANNER);
    }

    private void CreateBannerBottomRight()
    {
        banner1 = SA_Singleton<AndroidAdMobController>.instance.CreateAdBanner(TextAnchor.LowerRight, GADBannerSize.BANNER);
    }

    private void B1Hide()
    {
        banner1.Hide();
    }

    private void B1Show()
    {
        banner1.Show();
    }

    private void B1Refresh()
    {
        banner1.Refresh();
    }

    private void B1Destrouy()
    {
        SA_Singleton<AndroidAdMobController>.instance.DestroyBanner(banner1.id);
        banner1 = null;
    }

    private void OnInterstisialsLoaded()
    {
    }

    private void OnInterstisialsOpen()
    {
    }


    private void OnInterstisialsClosed()
    {
        // The next interstitial is loaded as soon as one closes, so a later ShowInterstitialAd has
        // an ad to show.
        RequestInterstitialAds();
    }

}
