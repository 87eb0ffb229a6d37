/*
 * Hint window that adds pages to a PageBar, jumps to the newest page and sets the animator's
 * "animated" flag; swipes move pages only when EmptyWindowsStack returns true.
 */
using UnityEngine;
using System.Collections.Generic;

public class WindowHint : WindowBase
{
	public PageBar pageBarTexts;
	public Animator pageAnimator;

	public void AddPage(string text, string text2, List<string> texts, Sprite pic1, Sprite pic2)
	{
		pageBarTexts.AddPage(string.Empty, text, text2, texts, pic1, pic2);

		// Pages() - 1 is the last index, so with 3 pages index 2 is selected.
		pageBarTexts.SelectPage(pageBarTexts.Pages() - 1);
		pageAnimator.SetBool("animated", true);
	}
	
	[Signal]
	void SwipeLeft()
	{
		if(!EmptyWindowsStack()) return;
		pageBarTexts.IncPage();
	}

	[Signal]
	void SwipeRight()
	{
		if(!EmptyWindowsStack()) return;
		pageBarTexts.DecPage();
	}

	public override string TrackName()
	{
		return "Window hint";
	}

	public void Clear()
	{
		pageBarTexts.Clear();
	}

}
