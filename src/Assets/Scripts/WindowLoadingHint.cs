/*
 * Loading hint window that starts its HintBoard on activation, stops it on deactivation and counts
 * as a top window.
 */
using UnityEngine;

public class WindowLoadingHint : WindowBase
{
	public HintBoard hint;

	public override void Activate()
	{
		hint.Init();
	}

	public override void DeActivate()
	{
		hint.Stop();
	}

	public override bool TopWindow()
	{
		return true;
	}

	public override string TrackName()
	{
		return "Window loading hint";
	}
}
