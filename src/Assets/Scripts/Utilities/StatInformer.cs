/*
 * Draws a developer overlay of request counters and frame rate while SharedConfig.DEVELOP is set.
 * Awake subscribes to the config change event and reads the flag at once. OnDestroy unsubscribes
 * before the base cleanup runs. Other code updates the counters through plain settable properties.
 */
using UnityEngine;

public class StatInformer : Singleton<StatInformer>
{
	private bool dev = false;
	
	private int requestsSended;
	private int requestsDropped;
	private int saveRequests;
	
	private Rect r1;
	private Rect r2;
	
	protected StatInformer()
	{
		try
		{
			r1 = new Rect(25, 25, 70, 20);
			r2 = new Rect(25, 50, 70, 20);
		}
		catch
		{
			Logging.LogWarning("[StatInformer] new dropped");
		}
	}
	
	void Awake()
	{
		SharedConfig.OnChanged += OnChanged;
		
		// Reads the flag now so the overlay is correct before any change event fires.
		OnChanged();
	}
	
	public override void OnDestroy()
	{
		// Unsubscribes so the static event stops calling into this destroyed object.
		SharedConfig.OnChanged -= OnChanged;
		base.OnDestroy();
	}
	
	void OnChanged()
	{
		dev = SharedConfig.DEVELOP;
	}

	public void Prepare()
	{
	}

	public int RequestsSended
	{
	    set{ requestsSended = value; }
	    get{ return requestsSended; }
	}
	
	public int RequestsDropped
	{
	    set{ requestsDropped = value; }
	    get{ return requestsDropped; }
	}
	
	public int SaveRequests
	{
	    set{ saveRequests = value; }
	    get{ return saveRequests; }
	}

	void OnGUI()
	{
		if(dev)
		{
			// Builds "sent/dropped/saves", for example "12/1/3".
			System.Text.StringBuilder s = new System.Text.StringBuilder();
			s.Append(RequestsSended.ToString());
			s.Append("/");
			s.Append(RequestsDropped.ToString());
			s.Append("/");
			s.Append(SaveRequests.ToString());
			
			GUI.Label(r1, s.ToString(), "box");
			
			// Uses only the last frame's time, for example 0.02 s gives 50.
			int fps = (int)(1 / Time.deltaTime);
			GUI.Label(r2, "FPS: " + fps.ToString(), "box");
		}
	}
}
