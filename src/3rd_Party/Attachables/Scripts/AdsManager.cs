/*
 * Chooses a rewarded video from one of several ad providers, starts it, and grants the reward when
 * a provider reports completion. Start runs once: it subscribes to the AdColony and Vungle
 * completion events and initializes Unity Ads, and OnDestroy removes those subscriptions. VideoAds
 * collects the providers that are ready and have a positive weight in WindowShop, then picks one
 * and starts it. Each completion path ends in GetRewardAndTrack, which counts the view, logs it
 * with the player's max level and asks the open reward window for a random reward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsManager : Singleton<AdsManager>
{
    private bool initialized = false;

	public void Prepare(){
		return;
	}

    private void Start()
    {
		try {
	        if (initialized)
	        {
	            return;
	        }

	        initialized = true;

	        Singleton<AdColonyHelper>.Instance.Prepare();
	        AdColonyHelper.OnV4VCChanged += OnVideoEndedADC;

	        Singleton<VungleHelper>.Instance.Prepare();
	        VungleHelper.OnV4VCChanged += OnVideoEndedVungle;

			Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
		}
		catch {
			Logging.LogWarning("[AdsManager] Prepare dropped");
		}
    }

    public override void OnDestroy()
    {
        AdColonyHelper.OnV4VCChanged -= OnVideoEndedADC;
        VungleHelper.OnV4VCChanged -= OnVideoEndedVungle;
        base.OnDestroy();
    }

    /// <summary>
    /// Callback for Unity Ads; a skipped or failed result gives no reward.
    /// </summary>
    public void OnVideoEnded(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            GetRewardAndTrack("UNITY_ADS");
        }
    }

    public void OnVideoEndedADC(bool success, string name, int amount)
    {
        if (success)
        {
            GetRewardAndTrack("AD_COLONY");
        }
    }

    public void OnVideoEndedVungle()
    {
        GetRewardAndTrack("VUNGLE");
    }

    public void GetRewardAndTrack(string name)
    {
        // The reward window is looked up at call time, so if none is open the view is still
        // counted and logged but no reward is given.
        Singleton<SaveManager>.Instance.IncVideo();

        string level = Singleton<SaveManager>.Instance.GetMaxLevelStr();
		AnalyticsHelper.Event("Video ads showed " + name, level);

		if (LastWindowBehavior<WindowAdReward>.Last() != null)
		{
			LastWindowBehavior<WindowAdReward>.Last().GetRandomReward();
		}
    }

    public static bool TotalAvailable()
    {
		return true;
    }
	
	public void VideoAds()
	{
		if (!TotalAvailable ())
		{
			LastWindowBehavior<WindowNotification>.Last().ComingSoon();
			return;
		}

		// indexes and probabilities are filled in the same order, so the position chosen from the
		// weights names the provider at that same position. For example, with AdColony and Unity
		// Ads ready and weights 30 and 70, the lists are [AD_COLONY, UNITY_ADS] and [30, 70].
		List<string> indexes = new List<string>();
		//add the keyword of provider to the list of candidate to display

		List<int> probabilities = new List<int>();

		if (Singleton<AdColonyHelper>.Instance.Available()
			&& WindowShop.ADS_ADCOL > 0)
		{
			indexes.Add("AD_COLONY");
			probabilities.Add(WindowShop.ADS_ADCOL);
		}
		
		if (Singleton<VungleHelper>.Instance.Available()
			&& WindowShop.ADS_VUNGLE > 0)
		{
			indexes.Add("VUNGLE");
			probabilities.Add(WindowShop.ADS_VUNGLE);
		}
		
		if (Advertisement.isReady() && WindowShop.ADS_UNITY > 0)
		{
			indexes.Add("UNITY_ADS");
			probabilities.Add(WindowShop.ADS_UNITY);
		}
		
		// Woobi is added on its weight alone, without the readiness check the other providers get.
		if (WindowShop.ADS_WOOBI > 0)
		{
			indexes.Add("WOOBI_ADS");
			probabilities.Add(WindowShop.ADS_WOOBI);
		}

		string level = Singleton<SaveManager>.Instance.GetMaxLevelStr();
		
		if(indexes.Count < 1) {
			VideoError();
			return;
		}
		
		
		//based on the randomIndex(probabilities[]) get the element in indexes[] corresponding to the weighted probabilities of each element in probabilities[]
		string provider = indexes[ListExtensions.RandomIndex(probabilities)];
		
		AnalyticsHelper.Event("Video ads start show " + provider, level);
		
		if (provider == "AD_COLONY") {
			Singleton<AdColonyHelper>.Instance.OpenVideoV4VC ();
		} 
		
		else if (provider == "VUNGLE") {
			Singleton<VungleHelper>.Instance.OpenVideoV4VC ();
		}
		
		else if (provider == "UNITY_ADS") {
			ShowOptions options = new ShowOptions();
			options.resultCallback += OnVideoEnded;
			Advertisement.Show(null, options);
		}
		
		else if (provider == "WOOBI_ADS") {
			Singleton<WoobiHelper>.Instance.ShowPopup();
		}
		
		else {
			VideoError();
		}
	}
	
	public void VideoError(){
		string level = Singleton<SaveManager>.Instance.GetMaxLevelStr();
		
		AnalyticsHelper.Event("Video ads error", level);
		LastWindowBehavior<WindowAdError>.Last().showWindow();
	}

}
