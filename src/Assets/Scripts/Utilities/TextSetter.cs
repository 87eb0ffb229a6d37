/*
 * Shows localized text on a TextMesh and an optional EffectManager. The public text field is a
 * key, optionally prefixed, looked up through TextManager with up to three parameters. The last
 * prefix and parameters are stored so that a language change from TextManager renders the same
 * string again.
 */
using UnityEngine;
using System.Collections;

public class TextSetter : TransformHelper
{	
	public string text = string.Empty;
	
	public bool playAnimOnChange = true;
	
	protected TextMesh textMesh;
	
	protected EffectManager effectManag;
	
	private bool started = false;
	
	protected string lastText = "3AlFMX-y.:Sa<*cM]{q[";
	
	protected int counter = 0;
	
	protected int counterTo = 0;
	
	protected int counterDeltaV = 0;
	
	protected float counterDeltaT = 0.0f;
	
	private string textValue = string.Empty;
	
	public string TextValue()
	{
		return textValue;
	}
	
	public override void Awake()
	{
		try
		{
			base.Awake();
			
			textMesh = GetComponent<TextMesh>();
			
			effectManag = GetComponent<EffectManager>();
		}
		catch
		{
			Logging.LogWarning("[TextSetter] Awake dropped");
		}
	}
	
	void Start()
	{
		started = true;
		
		OnSetLanguage();
	}
	
	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps disabled objects off the static event.
	/// The immediate call does nothing until Start has run, so the first text comes from Start.
	/// </summary>
	void OnEnable()
	{
		TextManager.OnSetLanguage += OnSetLanguage;
		
		OnSetLanguage();
	}
	
	void OnDisable()
	{
		TextManager.OnSetLanguage -= OnSetLanguage;
	}
	
	public void OnSetLanguage()
	{
		if(started)
		{
			SetPrefix(prefix, param1, param2, param3);
		}
	}

	private void SetTextOnComponents(string t)
	{
		textValue = t;
		
		if(textMesh != null)
		{
			textMesh.text = textValue;
		}
		
		// With playAnimOnChange set, the effect is reset before the new text is applied and played
		// again after it.
		if(effectManag != null)
		{
			if(playAnimOnChange)
			{
				effectManag.ResetAnimation();
			}
			
			effectManag.SetText(textValue);
			
			if(playAnimOnChange)
			{
				effectManag.PlayAnimation(0.0f);
			}
		}
	}
	
	/// <summary>
	/// SetText clears any earlier prefix, so the lookup key is just the text field.
	/// </summary>
	public void SetText(string _param1 = "", string _param2 = "", string _param3 = "")
	{
		SetPrefix(string.Empty, _param1, _param2, _param3);
	}
	
	private string prefix = string.Empty;
	private string param1 = string.Empty;
	private string param2 = string.Empty;
	private string param3 = string.Empty;
	
	public void SetPrefix(string _prefix, string _param1 = "", string _param2 = "", string _param3 = "")
	{		
		string t = string.Empty;
		
		try
		{
			prefix = _prefix;
			param1 = _param1;
			param2 = _param2;
			param3 = _param3;
		
			t = Singleton<TextManager>.Instance.GetText(prefix + text, param1, param2, param3);
			
			SetTextOnComponents(t);
		}
		catch(System.Exception e)
		{
			Logging.LogWarning("[TextSetter] SetPrefix dropped\nname:" + name + "\nt:" + t + "\ntext:" + text + "\n" + e.StackTrace);
		}
	}
	
	/// <summary>
	/// Stopping first lets a new count replace one that is already running.
	/// </summary>
	public void SetCounter(int from, int to, int dv, float dt)
	{
		StopCoroutine("ValueCounter");
		
		counter = from;
		counterTo = to;
		counterDeltaV = dv;
		counterDeltaT = dt;
		
		SetText(counter.ToString());
		
		StartCoroutine("ValueCounter");
	}
	
	/// <summary>
	/// Each step shows the value, waits counterDeltaT, adds counterDeltaV clamped to counterTo,
	/// then starts a fresh coroutine. Counting from 0 to 10 by 3 shows 0, 3, 6, 9, 10 and stops
	/// once counter reaches counterTo.
	/// </summary>
	IEnumerator ValueCounter()
	{
		SetText(counter.ToString());
		
		if(counter<counterTo)
		{	
			yield return new WaitForSeconds(counterDeltaT);
			
			counter+=counterDeltaV;
			
			if(counter > counterTo)
			{
				counter = counterTo;
			}
			
			StartCoroutine("ValueCounter");
		}
	}
	
	public void ResetAnimation()
	{
		if(effectManag != null)
		{
			effectManag.ResetAnimation();
			effectManag.PlayAnimation(0.0f);
		}
	}
	
	public bool Playing
	{
		get
		{
			if(effectManag != null)
			{
				return effectManag.Playing;
			}
			
			return false;
		}
	}
}
