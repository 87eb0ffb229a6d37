/*
 * Rules window whose hiding tells TutorialManager it closed, then lets it try to show puzzle help.
 */
using UnityEngine;

public class WindowRules : LastWindowBehavior<WindowRules>
{
	[Signal]
	public override void hideWindow() {
		base.hideWindow();
		Singleton<TutorialManager>.Instance.OnHideWindowRules(this);
		Singleton<TutorialManager>.Instance.TryShowPuzzleHelp();
	}
	
	public override string TrackName() {
		return "Window rules";
	}
}
