/*
 * Shows the win screen for the current level. showWindow passes Game.CurrLevel to SetPuzzle, which
 * keeps the better star count, saves the best score, fills the texts and star animators and
 * reports the win. The profile is then saved and the rate-us window may be offered. The continue
 * signal hands the quest reward to WindowRewardCoins on its first call and loads the "WIC_Puzzle"
 * scene on the next.
 */
using UnityEngine;
using System.Collections.Generic;

public class WindowWin : LastWindowBehavior<WindowWin>
{
	public TextSetter title;
	public TextSetter scoreTitle;
	public TextSetter score;
	public TextSetter reward;
	public Animator[] stars;
	public List<AudioClip> WinSounds;
	public LeaderboardPanel leaderboard;

	private PuzzleData puzzle;
	private bool rewarded;

	private void SetPuzzle(PuzzleData _puzzle)
	{
		puzzle = _puzzle;
		rewarded = false;
		int won = puzzle.StarsTo();
		// Saved stars only go up. With 2 stars saved and 1 won this time, the saved value stays 2.
		if (won > puzzle.StarsCount) {
			puzzle.StarsCount = won;
		}
		Singleton<SaveManager>.Instance.SetBestScores(puzzle.ID, puzzle.ScoreCount);
		Singleton<Game>.Instance.NextTo = puzzle;
		Singleton<Game>.Instance.LastOpen = puzzle;
		title.SetText(puzzle.StageNumber.ToString(), puzzle.PuzzleNumber.ToString());
		// Moves quests get the "m_" prefix, and score quests get "s_".
		scoreTitle.SetPrefix(puzzle.PuzzleQuest.ForSteps ? "m_" : "s_");
		score.SetText(puzzle.GetScoreProgress());
		reward.SetText(puzzle.PuzzleQuest.Reward.ToString());
		for (int i = 0; i < stars.Length; i++) {
			// With won = 2, only stars[0] and stars[1] are shown.
			stars[i].SetBool("visible", i < won);
		}
		if (leaderboard != null) leaderboard.SetLevel(puzzle.StageNumber, puzzle.PuzzleNumber, true);
		Singleton<PlayGamesHelper>.Instance.OnWinLevel(puzzle);
	}

	[Signal]
	public override void showWindow()
	{
		// Returns early when the window is already showing, so the rewarded flag is not reset and
		// the sounds are not played twice.
		if (showed) return;
		try {
			// A failure here is only logged, so the window still opens.
			SetPuzzle(Singleton<Game>.Instance.CurrLevel);
		} catch {
			Logging.LogWarning("[WindowWin] SetPuzzle dropped");
		}
		base.showWindow();
		GameItem.PlayRandomSounds(WinSounds);
		Singleton<SaveManager>.Instance.Save();
		if (LastWindowBehavior<WindowRateUs>.Last() != null) LastWindowBehavior<WindowRateUs>.Last().TryShow();
	}

	// continue: the quest's coins through WindowRewardCoins, then back to the map
	[Signal]
	void openPuzzle()
	{
		// The rewarded flag makes the reward go out once. A second press, or a reward of 0, goes
		// straight to AfterShowReward.
		if (!rewarded && puzzle != null && puzzle.PuzzleQuest.Reward > 0) {
			rewarded = true;
			LastWindowBehavior<WindowRewardCoins>.Last().GetReward(puzzle.PuzzleQuest.Reward);
			return;
		}
		AfterShowReward();
	}

	public void AfterShowReward()
	{
		try {
			Game.LoadLevel("WIC_Puzzle");
		} catch {
			Logging.LogWarning("[WindowWin] AfterShowReward dropped");
		}
	}

	public void Share()
	{
		try {
			string stage = puzzle.StageNumber.ToString();
			string level = puzzle.PuzzleNumber.ToString();
			string count = puzzle.StarsCount.ToString();
			AnalyticsHelper.Event(name, puzzle.ID, "share");
			Singleton<SocialNetwork>.Instance.Share(string.Empty,
				Singleton<TextManager>.Instance.GetText("share_title", stage, level, count),
				string.Empty,
				Singleton<TextManager>.Instance.GetText("share_body", stage, level, count),
				string.Empty);
			LastWindowBehavior<WindowNotification>.Last().SocialShareOk();
		} catch {
			Logging.LogWarning("[WindowWin] Share dropped");
		}
	}

	public override void TrackShowWindow()
	{
		// Nothing is tracked before a puzzle has been set.
		if (puzzle == null) return;
		AnalyticsHelper.Event(name, puzzle.ID, "show");
		puzzle.TrackEvents("win");
	}

	public override void TrackHideWindow()
	{
		if (puzzle == null) return;
		AnalyticsHelper.Event(name, puzzle.ID, "close");
	}

	public override string TrackName()
	{
		return "Window win " + (puzzle != null ? puzzle.ID : string.Empty);
	}
}
