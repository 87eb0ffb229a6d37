/*
 * Boost buttons register in a shared static list so that UseBoost(string) can fire one by its
 * GameObject name. Each button refreshes its count label when SaveManager raises OnBoostsChanged.
 * A use is ignored while a boost tutorial is visible or tiles are being replaced; otherwise Game
 * is asked to spend the boost. On success the use is saved, TutorialManager and PlayGamesHelper
 * are notified, and an effect, a sound and an analytics event follow. On refusal, a purchase
 * window or a cannot-use notice opens instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class Boost : ButtonBehaviour {
	
	public TextSetter count;
	public ParticleSystem useEffect;
	public float useEffectDeltaDepth;
	public AudioClip UseSound;
	public GameObject addIcon;

	/// <summary>
	/// Boosts are added in Start and removed in OnDestroy; the list is static, so every Boost
	/// instance shares it.
	/// </summary>
	private static List<Boost> boosts = new List<Boost>();

	public override void Start () {
		try {
			base.Start ();
			boosts.Add(this);
			SaveManager.OnBoostsChanged += OnBoostsChanged;
			// Called once right away so the label shows the current count before any change event
			// arrives.
			OnBoostsChanged();
		} catch {
			Logging.LogWarning("[Boost] Start dropped");
		}
	}

	void OnDestroy () {
		boosts.Remove(this);
		SaveManager.OnBoostsChanged -= OnBoostsChanged;
	}
	
	[Signal]
	void Use () {
		UseBoost ();
	}

	public static		void	UseBoost(string name) {
		foreach (Boost b in boosts) {
			// The first registered boost with a matching name is used; later boosts with the same
			// name are ignored.
			if (b.name == name) {
				b.UseBoost();
				return;
			}
		}
	}

	public		void	UseBoost () {
		if (TutorialManager.Instance.VisibleBoostTutorial() || Game.Instance.ReplaseTiles)
			return;
		if (Game.Instance.UseBoost(gameObject.name)) {
			SaveManager.Instance.AddUsedBoost(gameObject.name);
			TutorialManager.Instance.OnUseBoost(gameObject.name);
			PlayGamesHelper.Instance.OnUseBoost(gameObject.name);	
			SpecialEffectsHelper.Instance.instantiateParticle(useEffect, transform.position, useEffectDeltaDepth);
			SoundEffectsHelper.Instance.MakeSound(UseSound);
			AnalyticsHelper.Event(name, Game.StrLevel, "used");
			return;
		}
		// Game refused the boost. A count of zero means none are owned, so the purchase window
		// opens; a nonzero count means the boost cannot be used right now.
		if (Game.Instance.GetBoostCount(gameObject.name) == 0) {
			AnalyticsHelper.Event(name, Game.StrLevel, "use empty");
			Buy();
		} else {
			AnalyticsHelper.Event(name, Game.StrLevel, "use locked");
			CantUse();
		}
	}
	
	void OnBoostsChanged () {
		int amount = Game.Instance.GetBoostCount(gameObject.name);
		if (count != null)
			count.SetText(amount == 0 ? "+" : amount.ToString(), string.Empty, string.Empty);
		if (addIcon != null)
			addIcon.SetActive(amount == 0);
	}

	[Signal]
	void Buy ()	{
		// Cases match the GameObject name; any other name does nothing.
		switch (name) {
		case "MagicTouch":
			if (WindowMagicTouch.Last()) {
				WindowMagicTouch.Last ().SetDots (true);
				WindowMagicTouch.Last ().showWindow ();
			}
			break;
		case "ExtraTiles":
			if (WindowExtraTiles.Last()) {
				WindowExtraTiles.Last ().SetDots (true);
				WindowExtraTiles.Last ().showWindow ();
			}
				break;
		case "Xray":
			if (WindowXRay.Last()) {
				WindowXRay.Last ().SetDots (true);
				WindowXRay.Last ().showWindow ();
			}
				break;
		case "Undo":
			if (WindowUndoMove.Last()) {
				WindowUndoMove.Last ().SetDots (true);
				WindowUndoMove.Last ().showWindow ();
			}
				break;
		}
	}
	
	[Signal]
	void CantUse ()	{
		if (LastWindowBehavior<WindowNotification>.Last())
			switch (name) {
			case "MagicTouch":
					LastWindowBehavior<WindowNotification>.Last().CantUseMagic ();
					break;
			case "ExtraTiles":
					LastWindowBehavior<WindowNotification>.Last().CantUseExtra ();
					break;
			case "Xray":
					LastWindowBehavior<WindowNotification>.Last().CantUseXRay ();
					break;
			case "Undo":
					LastWindowBehavior<WindowNotification>.Last().CantUseUndo ();
					break;
			}
	}
}
