/*
 * Base for popup windows. Showing pushes the window onto a static stack, enables its colliders,
 * animators and buttons, and brings it in either through its own animator's visible flag or by
 * sliding it from a side to the center. Hiding reverses this. Both paths refresh the shadow mask
 * on the top window, lock or unlock friend-help auto-show, and send analytics. Timed coroutines
 * follow each transition: two 0.1 second steps after showing, a 0.5 second wait before
 * AfterShowWindow on the sliding path, and a 0.5 second wait before AfterHideWindow on hide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class WindowBase : TransformHelper
{
	public bool RandMoveDirection = true;
	/// <summary>
	/// Shared by all windows and cycled 0, 1, 0, so consecutive sliding windows alternate their
	/// side.
	/// </summary>
	private static int currMoveDirection = 0;
	/// <summary>
	/// Shown windows in show order; the last entry counts as the top window for the mask and for
	/// screen tracking.
	/// </summary>
	private static List<WindowBase> stackWindows = new List<WindowBase>();
	/// <summary>
	/// Screen name of the most recent window whose TopWindow returned true at Start, used when the
	/// stack is empty.
	/// </summary>
	private static string lastTopWindow = string.Empty;
	private static string lastTrackedWindow = string.Empty;
	public AudioClip backgroundMusic;
	public AudioClip WindowInSound;
	public AudioClip WindowOutSound;
	public MoveDirection OutDirection;
	public bool baseOnScene;
	public bool animateOnNextFrame;
	public GameObject contents;
	public List<Animator> animatedOnShow = new List<Animator>();
	private BoxCollider2D[] colliders;
	private Animator[] animators;
	private Animation[] animations;
	private ButtonBehaviour[] bbuttons;
	private ParticleSystem[] particles;
	public AutoPanel[] panels;
	protected Animator animator;
	public bool animatorInOut;
	public bool AvailableShowReel = false;
	protected bool showed;
	private bool lockAutoShow;

	public override void Awake()
	{
		try {
			base.Awake();
			animator = GetComponent<Animator>();
			colliders = GetComponentsInChildren<BoxCollider2D>();
			animators = GetComponentsInChildren<Animator>();
			animations = GetComponentsInChildren<Animation>();
			bbuttons = GetComponentsInChildren<ButtonBehaviour>();
			particles = GetComponentsInChildren<ParticleSystem>();
			// Windows that animate in and out sit at the origin and start hidden through the
			// animator.
			if (animatorInOut) {
				Vector3 pos = this.Transform.position;
				pos.x = 0.0f;
				pos.y = 0.0f;
				this.Transform.position = pos;
				if (animator != null) {
					animator.SetBool("visible", false);
				}
			}
		} catch {
			Logging.LogWarning("[WindowBase] Awake dropped");
		}
	}

	public virtual void Start()
	{
		try {
			if (TopWindow()) {
				lastTopWindow = TrackName();
				TrackTopWindow(true, false);
			}
		} catch {
			Logging.LogWarning("[WindowBase] Start dropped");
		}
	}

	public virtual void Update()
	{
	}

	public void SetPosition(bool visible) {
		if (visible) {
			showWindow();
		} else {
			hideWindow();
		}
	}

	public bool IsShowed
	{
		get {
			return showed;
		}
	}

	public static bool EmptyWindowsStack() {
		return stackWindows.Count == 0;
	}

	public void SetAnimationState(bool value, bool initial) {
		try {
			if (contents) {
				// Contents are switched on when showing, but hiding leaves them active unless
				// initial is set, so the slide-out stays visible until AfterHideWindow turns them
				// off.
				if (value || initial) {
					contents.SetActive(value);
				}
			}
			foreach (BoxCollider2D collider in colliders) {
				if (collider != null) {
					collider.enabled = value;
				}
			}
			foreach (Animator anim in animators) {
				// The window's own animator is skipped so that its in/out animation keeps running.
				if (anim != animator) {
					anim.enabled = value;
				}
			}
			foreach (Animation animation in animations) {
				if (animation != null) {
					animation.enabled = value;
				}
			}
			foreach (ButtonBehaviour button in bbuttons) {
				if (button != null) {
					button.enabled = value;
				}
			}
			foreach (ParticleSystem particle in particles) {
				if (particle != null) {
					particle.GetComponent<Renderer>().enabled = value;
				}
			}
			if (value) {
				foreach (AutoPanel a in panels) {
					if (a != null) {
						a.InitialExpand();
					}
				}
			}
		} catch {
			Logging.LogWarning("[WindowBase] SetAnimationState dropped " + gameObject.name);
		}
	}

	[Signal]
	public virtual void showWindow() {
		if (showed) {
			return;
		}
		stackWindows.Add(this);
		showed = true;
		SetAnimationState(true, false);
		if (animatorInOut && (animator != null)) {
			animator.SetBool("visible", true);
		} else {
			if (RandMoveDirection) {
				// The first sliding window gets direction 0, the next gets 1, and the third wraps
				// back to 0.
				if (currMoveDirection > 1) {
					currMoveDirection = 0;
				}
				OutDirection = (MoveDirection)currMoveDirection;
				currMoveDirection++;
			}
			// Places the window at the x that GUIUtils gives for its direction, then moves it to
			// the center.
			Vector3 pos = this.transform.position;
			pos.x = GUIUtils.WindowTargetXPos(OutDirection);
			this.transform.position = pos;
			GUIUtils.moveObject(this.gameObject, MoveDirection.H_CENTER);
			StopCoroutine("WaitHideWindow");
			StartCoroutine("WaitShowWindow");
		}
		Singleton<SoundEffectsHelper>.Instance.MakeSound(WindowInSound);
		// lockAutoShow limits each window to one lock while shown and one matching unlock when
		// hidden.
		if (!lockAutoShow) {
			WindowHelpYourFriends.ChangeLockAutoShow(true);
			lockAutoShow = true;
		}
		if (LastWindowBehavior<WindowStage>.Last() != null) {
			LastWindowBehavior<WindowStage>.Last().NextPuzzle = null;
		}
		SetMask();
		TrackShowWindow();
		TrackTopWindow(true, false);
		StartCoroutine("WaitNextFrame");
	}

	public virtual void AnimateOnShow(bool value) {
		foreach (Animator animator in animatedOnShow) {
			animator.SetBool("animated", value);
		}
	}

	private IEnumerator WaitNextFrame()
	{
		yield return new WaitForSeconds (0.1f);
		AnimateOnShow(false);
		yield return new WaitForSeconds (0.1f);
		OnShowWindow();
	}

	public virtual void OnShowWindow() {
		if (animateOnNextFrame) {
			AnimateOnShow(true);
		}
	}

	private IEnumerator WaitShowWindow()
	{
		yield return new WaitForSeconds (0.5f);
		AfterShowWindow();
	}

	[Signal]
	public virtual void AfterShowWindow() {
		if (!animateOnNextFrame) {
			AnimateOnShow(true);
		}
	}

	private IEnumerator WaitHideWindow()
	{
		yield return new WaitForSeconds (0.5f);
		AfterHideWindow();
	}

	[Signal]
	public virtual void AfterHideWindow() {
		if (contents) {
			contents.SetActive(false);
		}
	}

	/// <summary>
	/// Clears the out sound for this one hide and puts it back afterwards.
	/// </summary>
	public void hideWindowMute() {
		AudioClip sound = WindowOutSound;
		WindowOutSound = null;
		hideWindow();
		WindowOutSound = sound;
	}

	[Signal]
	public virtual void hideWindow() {
		if (!showed) {
			return;
		}
		// The hide delay runs unless the window animates in and out without an animator.
		if (!animatorInOut || (animator != null)) {
			StopCoroutine("WaitShowWindow");
			StartCoroutine("WaitHideWindow");
		}
		stackWindows.Remove(this);
		showed = false;
		SetAnimationState(false, false);
		if (WindowOutSound) {
			Singleton<SoundEffectsHelper>.Instance.MakeSound(WindowOutSound);
		}
		if (animatorInOut && (animator != null)) {
			animator.SetBool("visible", false);
		} else {
			GUIUtils.moveObject(this.gameObject, OutDirection);
		}
		if (lockAutoShow) {
			WindowHelpYourFriends.ChangeLockAutoShow(false);
			lockAutoShow = false;
		}
		AnimateOnShow(false);
		TrackHideWindow();
		TrackTopWindow(false, false);
		SetMask();
		WindowNewUserOffer.TryShow(false);
		WindowOfferDiscount.TryShow(false);
	}

	public virtual void TrackShowWindow() {
		AnalyticsHelper.Event(name, "show", string.Empty, 0);
	}

	public virtual void TrackHideWindow() {
		AnalyticsHelper.Event(name, "close", string.Empty, 0);
	}

	public virtual bool TopWindow() {
		return false;
	}

	public virtual string TrackName() {
		Logging.LogWarning("[WindowBase] TrackName invoked!");
		return name;
	}

	/// <summary>
	/// Reports the top window's name as an analytics screen, or lastTopWindow when no window is
	/// shown. A hide is ignored while the scene loader reports OnHideAll, and an empty name is
	/// ignored. A name equal to the last one sent is skipped unless onInit is true. For example,
	/// closing B in the stack [A, B] sends A's name, and closing A next sends lastTopWindow.
	/// </summary>
	public static void TrackTopWindow(bool show, bool onInit) {
		if (!show && Singleton<SceneLoader>.Instance.OnHideAll()) {
			return;
		}
		int n = stackWindows.Count;
		string tmpTopWindow = lastTopWindow;
		if (n > 0) {
			tmpTopWindow = stackWindows[n - 1].TrackName();
		}
		if (tmpTopWindow.Equals(string.Empty)) {
			return;
		}
		if (lastTrackedWindow.Equals(tmpTopWindow) && !onInit) {
			return;
		}
		lastTrackedWindow = tmpTopWindow;
		Logging.Log("[WindowBase] TrackTopWindow: " + tmpTopWindow);
		AnalyticsHelper.Screen(tmpTopWindow);
	}

	public virtual void Activate() {
		if (LastWindowBehavior<WindowLuckyWheel>.Last()) {
			LastWindowBehavior<WindowLuckyWheel>.Last().AutoShowReel = AvailableShowReel;
		}
	}

	public virtual void DeActivate() {
	}

	/// <summary>
	/// Puts the shadow mask on the top window, or hides it when no window is shown.
	/// </summary>
	private void SetMask()
	{
		int n = stackWindows.Count;
		if (n > 0) {
			Singleton<ShadowMask>.Instance.SetVisibleMask(stackWindows[n - 1].Transform, true, 0.0f);
		} else {
			Singleton<ShadowMask>.Instance.SetVisibleMask(null, false, 0.0f);
		}
	}
}
