/*
 * Turns mouse presses on a 2D-collider object into clicks that fire a Signal. It mirrors the
 * pressed, locked, clicked and attention states into Animator bools. OnMouseDown marks a press
 * only when the button is clickable. OnMouseUpAsButton fires OnClick unless LockEventsToClick
 * flagged that press. OnMouseUp restores the unpressed look. SetHandleState replays clipIdle
 * whenever the button is neither pressed nor locked.
 */
using UnityEngine;

public class ButtonBehaviour : TransformHelper
{
	public Signal signal;
	
	protected Animator animator;
	protected string clipIdle = string.Empty;
	
	private bool locked = false;
	private bool clicked = false;
	private bool pressed = false;
	private bool skipClick = false;
	
	public override void Awake()
	{
		try
		{
			base.Awake();
			animator = GetComponent<Animator>();
		}
		catch
		{
			Logging.LogWarning("[ButtonBehaviour] Awake dropped");
		}
	}
	
	public virtual void Start()
	{
		try
		{
			SetHandleState(false, locked);
		}
		catch
		{
			Logging.LogWarning("[ButtonBehaviour] Start dropped");
		}
	}
	
	public virtual void OnEnable()
	{
		try
		{
			// Clears any press left over from before the object was disabled, so it cannot linger
			// into the new activation.
			pressed = false;
			SetHandleState(false, locked);
			// Pushes the stored clicked flag to the animator again, so its bool matches the field
			// after re-enabling.
			setClicked(clicked);
		}
		catch
		{
			Logging.LogWarning("[ButtonBehaviour] OnEnable dropped");
		}
	}
	
	private bool Clickable()
	{
		BoxCollider2D box = GetComponent<BoxCollider2D>();
		// A missing or disabled BoxCollider2D, a disabled component or the locked state all block
		// both the press and the click.
		return enabled && !locked && box != null && box.enabled;
	}
	
	void OnMouseDown()
	{
		try
		{
			if (!Clickable())
			{
				return;
			}
			// Each new press clears the flag, so a skip requested during an earlier press cannot
			// swallow this click.
			skipClick = false;
			pressed = true;
			SetHandleState(true, locked);
		}
		catch
		{
			Logging.LogWarning("[ButtonBehaviour] OnMouseDown dropped");
		}
	}
	
	void OnMouseUpAsButton()
	{
		try
		{
			if (skipClick)
			{
				skipClick = false;
				return;
			}
			// Rechecked at release, so locking or disabling the button between press and release
			// cancels the click.
			if (Clickable())
			{
				OnClick();
			}
		}
		catch
		{
			Logging.LogWarning("[ButtonBehaviour] OnMouseUpAsButton dropped " + name);
		}
	}
	
	void OnMouseUp()
	{
		try
		{
			if (pressed)
			{
				pressed = false;
				SetHandleState(false, locked);
			}
		}
		catch
		{
			Logging.LogWarning("[ButtonBehaviour] OnMouseUp dropped");
		}
	}
	
	public virtual void OnClick()
	{
		if (signal != null)
		{
			signal.Invoke();
		}
	}
	
	// the press in progress ends without a click (e.g. it has opened a zoom)
	protected void LockEventsToClick()
	{
		// Outside a press this clears the flag instead of setting it.
		skipClick = pressed;
	}
	
	public void SetLocked(bool locked)
	{
		try
		{
			this.locked = locked;
			SetHandleState(false, locked);
		}
		catch
		{
			Logging.LogWarning("[ButtonBehaviour] SetLocked dropped");
		}
	}
	
	public void Hided(bool hided)
	{
		try
		{
			gameObject.SetActive(!hided);
		}
		catch
		{
			Logging.LogWarning("[ButtonBehaviour] Hided dropped");
		}
	}
	
	protected void setClicked(bool clicked)
	{
		this.clicked = clicked;
		if (animator)
		{
			animator.SetBool("clicked", clicked);
		}
	}
	
	protected void SetHandleState(bool pressed, bool locked)
	{
		if (animator)
		{
			animator.SetBool("pressed", pressed);
			animator.SetBool("locked", locked);
			// clipIdle is empty unless a subclass sets it, and then no clip is played.
			if (!pressed && !locked && clipIdle != string.Empty)
			{
				animator.Play(clipIdle);
			}
		}
	}
	
	public void Attention()
	{
		try
		{
			if (animator)
			{
				animator.SetBool("attention", true);
			}
		}
		catch
		{
			Logging.LogWarning("[ButtonBehaviour] Attention dropped");
		}
	}
	
	public void AttentionBubble()
	{
		try
		{
			if (animator)
			{
				animator.SetBool("bubble", true);
			}
		}
		catch
		{
			Logging.LogWarning("[ButtonBehaviour] AttentionBubble dropped");
		}
	}
	
	/// <summary>
	/// Clears both the attention and bubble bools, ending whichever of Attention or AttentionBubble
	/// was started.
	/// </summary>
	[Signal]
	public virtual void AfterAttention()
	{
		try
		{
			if (animator)
			{
				animator.SetBool("attention", false);
				animator.SetBool("bubble", false);
			}
		}
		catch
		{
			Logging.LogWarning("[ButtonBehaviour] AfterAttention dropped");
		}
	}
}
