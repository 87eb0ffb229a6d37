using UnityEngine;

public class VungleHelper : Singleton< VungleHelper >
{
	public delegate void V4VCAction();
	public delegate void VideoPlayed(bool played);
	
	protected bool initialized = false;

	public VungleHelper()
	{
	}

	public static event V4VCAction OnV4VCChanged;
	public static event VideoPlayed OnVideoPlayed;
	
	private void callOnV4VCChanged()
	{
		try 
		{
			if(OnV4VCChanged != null) OnV4VCChanged();
		}
		catch { Logging.LogWarning("[AdColonyHelper] OnV4VCChanged dropped"); }
	}
	
	private void callOnVideoPlayed(bool played)
	{
		try 
		{
			if(OnVideoPlayed != null) OnVideoPlayed(played);
		}
		catch { Logging.LogWarning("[AdColonyHelper] OnVideoPlayed dropped"); }
	}
	
	void Start()
	{
		try
		{
			#if UNITY_ANDROID
				Init();
			#else
			#endif
		}
		catch { Logging.LogWarning("[AdColonyHelper] Start dropped"); }
	}
	
	public void Prepare()
	{
	}
	
	private void Init()
	{
		if(initialized) return;
		initialized = true;
		#if UNITY_ANDROID
			Vungle.init("", Application.bundleIdentifier);
			Vungle.onAdStartedEvent += onAdStartedEvent;
			Vungle.onAdEndedEvent += onAdEndedEvent;
			Vungle.onAdViewedEvent += onAdViewedEvent;
		#else
		#endif
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		#if UNITY_ANDROID
			Vungle.onAdStartedEvent -= onAdStartedEvent;
			Vungle.onAdEndedEvent -= onAdEndedEvent;
			Vungle.onAdViewedEvent -= onAdViewedEvent;
		#else
		#endif
	}
	
	void onAdStartedEvent() 
	{
		#if UNITY_ANDROID
			callOnVideoPlayed(true);
		#else
		#endif
	}
	
	void onAdEndedEvent() 
	{
		#if UNITY_ANDROID
			callOnVideoPlayed(false);
		#else
		#endif
	}
	
	void onAdViewedEvent(double d1, double d2) 
	{
		#if UNITY_ANDROID
			callOnV4VCChanged();
		#else
		#endif
	}
	
	public bool Available()
	{
		#if UNITY_ANDROID
			return Vungle.isAdvertAvailable();
		#else
			return false;
		#endif
	}

	public bool OpenVideoV4VC()
	{
		if(Available()) 
		{
			Logging.Log("[Vungle] Do playAd");
			#if UNITY_ANDROID
				Vungle.playAd(false, "");
			#else
			#endif
			return true;
		}
		else Logging.Log("[VungleHelper] V4VC Not Available");
		return false;
	}
}
