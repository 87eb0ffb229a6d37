/*
	Окно описание паззла
*/

using UnityEngine;

public class WindowQuest : LastWindowBehavior<WindowQuest>
{
	/// <summary>
	/// Set by SetPuzzle. OnShowWindow, AfterShowWindow and the analytics overrides read it without
	/// a null check, so SetPuzzle must run before the window is shown.
	/// </summary>
	PuzzleData puzzle;
	
	public TextSetter title;
	public TextSetter description1;
	public TextSetter description2;
	public TextSetter description3;
	public TextSetter description4;
	public TextSetter description5;
	public TextSetter description6;
	
	public TextSetter descriptionWinCoins;
	public TextSetter descriptionWinCoins2;
	
	public LeaderboardPanel leaderboard;
	
	public CatController cat;
	public ButtonBehaviour adsBtn;
	
	public Animator[] stars;
	

	public GameObject[] typePanels;
	public GameObject notBasePanel;
	
	/// <summary>
	/// Fills the title with the stage and puzzle numbers and the six description setters with quest
	/// descriptions 1 to 6; those six setters must be assigned. The reward goes on the two optional
	/// setters. It then points the leaderboard at this level and picks the panel matching the quest
	/// type's integer value.
	/// </summary>
	public void SetPuzzle(PuzzleData _puzzle) {
		
		puzzle = _puzzle;
		
		
		if (title != null) {
			title.SetText(puzzle.StageNumber.ToString(), puzzle.PuzzleNumber.ToString(), string.Empty);
		}
		description1.SetText(puzzle.PuzzleQuest.getDescription(1), string.Empty, string.Empty);
		description2.SetText(puzzle.PuzzleQuest.getDescription(2), string.Empty, string.Empty);
		description3.SetText(puzzle.PuzzleQuest.getDescription(3), string.Empty, string.Empty);
		description4.SetText(puzzle.PuzzleQuest.getDescription(4), string.Empty, string.Empty);
		description5.SetText(puzzle.PuzzleQuest.getDescription(5), string.Empty, string.Empty);
		description6.SetText(puzzle.PuzzleQuest.getDescription(6), string.Empty, string.Empty);
		
		if (descriptionWinCoins != null) {
			descriptionWinCoins.SetText(puzzle.PuzzleQuest.Reward.ToString(), string.Empty, string.Empty);
		}
		if (descriptionWinCoins2 != null) {
			descriptionWinCoins2.SetText(puzzle.PuzzleQuest.Reward.ToString(), string.Empty, string.Empty);
		}
		
		leaderboard.SetLevel(puzzle.StageNumber, puzzle.PuzzleNumber, false);
		
		SetType((int)puzzle.PuzzleQuest.Type);
	}
	
	public override void OnShowWindow() {
		base.OnShowWindow();
		// Only the first StarsCount animators get visible=true. For example, StarsCount 2 with 3
		// stars shows stars 0 and 1 and hides star 2.
		for (int i = 0; i < stars.Length; i++) {
			if (stars[i] != null) {
				stars[i].SetBool("visible", i<puzzle.StarsCount);
			}
		}
	}
	
	[Signal]
	public override void AfterShowWindow() {
		base.AfterShowWindow();
		// The cat's action 2 plays only for BASE quests.
		if (puzzle.PuzzleQuest.Type == QuestType.BASE && cat != null) cat.doAction(2);
		if (adsBtn) {
			adsBtn.AttentionBubble ();
		}
	}
	
	[Signal]
	void playGame() {
		if (puzzle != null) {
			AnalyticsHelper.Event(name, puzzle.ID, "play");
			puzzle.loadLevel(false);
		}
	}
	
	/// <summary>
	/// Activates only the panel whose index equals type; a type past the array's end turns every
	/// panel off. notBasePanel is shown for any type other than 0. For example, type 2 turns on
	/// panel 2 and notBasePanel.
	/// </summary>
	public void SetType(int type) {
		for (int i = 0; i < typePanels.Length; i++) {
			typePanels[i].SetActive(i == type);
		}
		if (notBasePanel != null) {
			notBasePanel.SetActive(type != 0);
		}
	}
	
	[Signal]
	void FreeCoins() {
		AnalyticsHelper.Event(name, "free coins");
		Singleton<AdsManager>.Instance.VideoAds();
	}
	
	[Signal]
	void ShowInstructions() {
		AnalyticsHelper.Event(name, puzzle.ID, "show instructions");
		// The instructions window is configured with this puzzle before it is shown, so its panel
		// and reward match.
		LastWindowBehavior<WindowQuestInstructions>.Last().SetPuzzle(puzzle);
		LastWindowBehavior<WindowQuestInstructions>.Last().showWindow();
	}
	
	[Signal]
	void OpenMainMenu() {
		AnalyticsHelper.Event(name, puzzle.ID, "main menu");
		Game.LoadLevel("WIC_MainMenu", true);
	}
	
	[Signal]
	void SuperOffer() {
		AnalyticsHelper.Event(name, puzzle.ID, "super offer");
		if (WindowSuperOffer.Last()) {
			WindowSuperOffer.Last().showWindow();
		}
	}
	
	public override void TrackShowWindow() {
		AnalyticsHelper.Event(name, puzzle.ID, "show");
	}
	
	public override void TrackHideWindow() {
		AnalyticsHelper.Event(name, puzzle.ID, "close");
	}

	public override string TrackName() {
		// Unlike the show and hide tracking, this override tolerates a null puzzle.
		return "Window quest " + (puzzle != null ? puzzle.ID : string.Empty);
	}
}
