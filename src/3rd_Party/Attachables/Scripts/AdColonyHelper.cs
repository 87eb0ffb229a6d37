/*
 * Wraps the AdColony plugin as a singleton component and republishes its callbacks through two
 * static events. On Start it configures the SDK once with fixed app and zone identifiers and
 * routes the SDK's video and V4VC callbacks into its own handlers. The public open and
 * availability methods read the zone ids stored by Initialize, so they depend on Initialize having
 * run first. Only a successful V4VC result is forwarded to OnV4VCChanged, which AdsManager listens
 * to in order to grant rewards.
 */
using UnityEngine;

public class AdColonyHelper : Singleton<AdColonyHelper>
{
	public delegate void V4VCAction(bool success, string name, int amount);
	public static event V4VCAction OnV4VCChanged;
	
	public delegate void VideoPlayed(bool played);
	public static event VideoPlayed OnVideoPlayed;

    protected bool initialized = false;

	private string version;
	private string appId;
	private string zoneId1;
	private string zoneId2;
	private string v4vcId;

	/// <summary>
	/// Raises the event inside try/catch, so an exception thrown by a subscriber is logged and
	/// swallowed, and handlers after the throwing one in the invocation list do not run.
	/// </summary>
	private void callOnV4VCChanged(bool success, string name, int amount){
		try {
			if (OnV4VCChanged != null)
			{
				OnV4VCChanged(success, name, amount);
			}
		}
		catch {
			Logging.LogWarning("[AdColonyHelper] OnV4VCChanged dropped");
		}
	}

	private void callOnVideoPlayed(bool played){
		try {
			if (OnVideoPlayed != null)
			{
				OnVideoPlayed(played);
			}
		}
		catch {
			Logging.LogWarning("[AdColonyHelper] OnVideoPlayed dropped");
		}
	}

	private void Start()
	{
		try {
			Init();
		}
		catch {
			Logging.LogWarning("[AdColonyHelper] Start dropped");
		}
	}

	public void Prepare(){
		return;
	}

    private void Init()
    {
        if (initialized)
        {
            return;
        }

        // The flag is set before Initialize runs, so if Initialize throws (the exception is caught
        // in Start), a second attempt is still prevented.
        initialized = true;
        Initialize("1.0", "YOUR_ADCOLONY_APP_ID", "YOUR_ADCOLONY_ZONE_ID", "YOUR_ADCOLONY_ZONE_ID", "YOUR_ADCOLONY_ZONE_ID");
    }
	
	public void Initialize(string version, string appId, string zoneId1, string zoneId2, string v4vcId)
	{
		this.version = version;
		this.appId = appId;
		this.zoneId1 = zoneId1;
		this.zoneId2 = zoneId2;
		this.v4vcId = v4vcId;
		// The handlers are assigned before Configure, so they are already in place when the SDK is
		// configured with the three zone ids.
		AdColony.OnVideoStarted = OnVideoStarted;
		AdColony.OnVideoFinished = OnVideoFinished;
		AdColony.OnV4VCResult = OnV4VCResult;
		AdColony.OnAdAvailabilityChange = OnAdAvailabilityChange;

		AdColony.Configure(this.version, this.appId, new string[] {this.zoneId1, this.zoneId2, this.v4vcId});
	}
	
	private void OnVideoStarted()
	{
		Logging.Log("[AdColonyHelper] On Video Started");
		callOnVideoPlayed(true);
	}
	
	private void OnVideoFinished(bool ad_was_shown)
	{						
		Logging.Log("[AdColonyHelper] On Video Finished, and Ad was shown: " + ad_was_shown);
		// Reports false whether or not ad_was_shown is true, so subscribers only learn that
		// playback ended.
		callOnVideoPlayed(false);
	}
	
	void OnV4VCResult(bool success, string name, int amount)
	{
		if(success)
			{
				Logging.Log("[AdColonyHelper] V4VC SUCCESS: name = " + name + ", amount = " + amount);
				callOnV4VCChanged(success, name, amount);
			}
			else
			{
				Logging.LogWarning("[AdColonyHelper] V4VC FAILED!");
			}
	}

	void OnAdAvailabilityChange(bool avail, string zone_id)
	{
		Logging.Log("[AdColonyHelper] Ad Availability Changed to available = " + avail + " In zone: " + zone_id);
	}
	
	public bool OpenVideoZone1()
	{
		Logging.Log("Status for zone: " + AdColony.StatusForZone(zoneId1));

		if (AdColony.IsVideoAvailable (zoneId1)) {
			Logging.Log("[AdColonyHelper] Play AdColony Video1");
			AdColony.ShowVideoAd (zoneId1);
			return true;
		} else {
			Logging.Log("[AdColonyHelper] Video1 Not Available");
			return false;
		}
	}
	
	public bool OpenVideoZone2()
	{
		if (AdColony.IsVideoAvailable (zoneId2)) {
			Logging.Log("[AdColonyHelper] Play AdColony Video2");
			AdColony.ShowVideoAd (zoneId2);
			return true;
		} else {
			Logging.Log("[AdColonyHelper] Video2 Not Available");
			return false;
		}
	}

	public bool Available() {
		return AdColony.IsV4VCAvailable(v4vcId);
	}
	
	public bool OpenVideoV4VC()
	{
		if (Available()) {
			Logging.Log("[AdColonyHelper] Do V4VC");
			AdColony.OfferV4VC(true, v4vcId);

			return true;
		} else {
			Logging.Log("[AdColonyHelper] V4VC Not Available");

			return false;
		}
	}
}
