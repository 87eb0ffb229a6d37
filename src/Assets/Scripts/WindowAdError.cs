/*
 * Reward-ad error window whose only own behavior is its analytics name.
 */
using UnityEngine;

public class WindowAdError : LastWindowBehavior<WindowAdError>
{
	public override string TrackName() {
		return "Window ads error";
	}
}
