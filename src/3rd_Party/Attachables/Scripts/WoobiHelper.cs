using UnityEngine;

// Woobi offers and ads: the Woobi SDK is not in this build, so no offer or ad is ever shown
public class WoobiHelper : Singleton<WoobiHelper>
{
	protected WoobiHelper()
	{
	}
	
	public void ShowPopup()
	{
		try
		{
			Logging.Log("[WoobiHelper] ShowPopup: no Woobi offer available");
			Singleton<AdsManager>.Instance.VideoError();
		}
		catch
		{
			Logging.LogWarning("[WoobiHelper] ShowPopup dropped");
		}
	}
	
	public void ShowInterstitial()
	{
		Logging.Log("[WoobiHelper] ShowInterstitial: no Woobi ad available");
	}
}
