/*
 * Paged rules window with two PageBars, one for pages and one for texts, that always move
 * together. On the first show, the page count is parsed from the text "rules_big_pages"; a value
 * of "5" gives both bars five pages. Every show returns to page 0 and logs the page.
 */
using UnityEngine;
using System;

public class WindowRulesBig : LastWindowBehavior<WindowRulesBig>
{

	public PageBar pageBar;
	public PageBar pageBarTexts;
	
	[Signal]
	void SwipeLeft() {
		// Swipes are ignored unless the window is showing.
		if (!showed) return;
		pageBar.IncPage();
		pageBarTexts.IncPage();
		
		TrackPage();
	}
	
	[Signal]
	void SwipeRight() {
		if (!showed) return;
		pageBar.DecPage();
		pageBarTexts.DecPage();
		
		TrackPage();
	}
	
	bool initialized = false;
	
	[Signal]
	public override void showWindow() {
		base.showWindow();
		// The page count is read only once, and later shows reuse it.
		if (!initialized) {
			int pages = Convert.ToInt32(Singleton<TextManager>.Instance.GetText("rules_big_pages", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, true));
			pageBar.InitPages(pages);
			pageBarTexts.InitPages(pages);
			initialized = true;
		}
		pageBar.SelectPage(0);
		pageBarTexts.SelectPage(0);
		
		TrackPage();
	}
	
	void TrackPage() {
		AnalyticsHelper.Event(name, "show page", pageBar.Page.ToString());
	}
	
	public override string TrackName() {
		return "Window rules";
	}
}
