/*
 * Lose screen for a puzzle level. showWindow reads the current level from Game, fills texts and
 * buttons, records a loss, plays a random lose sound and saves. keepPlaying passes -1 for the same
 * puzzle ID before hiding. Hiding resets GameCompleated on the last game window. Tracking reads
 * the stored puzzle, so the track overrides return early until one is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class WindowLose : LastWindowBehavior<WindowLose>
{
	public GameObject mainTable;
	public TextSetter title;
	public TextSetter pair;
	public TextSetter scoreTitle;
	public TextSetter score;
	public TextSetter tiles;
	public ButtonBehaviour btnSave;
    public ButtonBehaviour btnReplay;
    public ButtonBehaviour btnKeep;
	public ButtonBehaviour btnMoves;
	public List<AudioClip> LoseSounds;
	public LeaderboardPanel leaderboard;
	public Animator noLivesHeart;
    
	private PuzzleData puzzle;

	private void SetPuzzle(PuzzleData _puzzle)
	{
		puzzle = _puzzle;
		// Passes 1 for this puzzle's ID; keepPlaying passes -1 for the same ID.
		Singleton<SaveManager>.Instance.SetLoses(puzzle.ID, 1);
		title.SetText(puzzle.StageNumber.ToString(), puzzle.PuzzleNumber.ToString());
		tiles.SetText(LastWindowBehavior<WindowGame>.Last().GetTilesProgress());
		pair.SetText(puzzle.GetPairsProgress());
		// ForSteps picks the "m_" prefix, else "s_". The same flag shows the extra moves button
		// and locks keep playing.
		scoreTitle.SetPrefix(puzzle.PuzzleQuest.ForSteps ? "m_" : "s_");
		score.SetText(puzzle.GetScoreProgress());
		btnMoves.Hided(!puzzle.PuzzleQuest.ForSteps);
		// The save button is hidden in every case here.
		btnSave.Hided(true);
		btnKeep.SetLocked(puzzle.PuzzleQuest.ForSteps);
		if(leaderboard != null) leaderboard.SetLevel(puzzle.StageNumber, puzzle.PuzzleNumber, true);
	}

	public override void AnimateOnShow(bool value)
	{
		base.AnimateOnShow(value);
	}

	[Signal]
	public override void showWindow()
	{
		// SetPuzzle runs before base.showWindow, so texts and the stored puzzle are ready when the
		// window shows.
		SetPuzzle(Singleton<Game>.Instance.CurrLevel);
		base.showWindow();
		GameItem.PlayRandomSounds(LoseSounds);
		Singleton<SaveManager>.Instance.Save();
	}

	public override void OnShowWindow()
	{
		base.OnShowWindow();
	}
	
	[Signal]
	public override void hideWindow()
	{
		base.hideWindow();
		// Runs on every hide, including the one from keepPlaying.
		LastWindowBehavior<WindowGame>.Last().GameCompleated = false;
	}

	[Signal]
	void openPuzzle()
	{
		TrackButton("Close");
		Game.LoadLevel("WIC_Puzzle", true);
	}

	[Signal]
	void restartGame()
	{
		TrackButton("Restart");
		AnalyticsHelper.Event(name, puzzle.ID, "restart");
		Singleton<Game>.Instance.CurrLevel.loadLevel(true);
	}

	[Signal]
	void keepPlaying()
	{
		Singleton<SaveManager>.Instance.SetLoses(puzzle.ID, -1);
		TrackButton("Keep playing");
		AnalyticsHelper.Event(name, puzzle.ID, "keep playing");
		hideWindow();
	}

	[Signal]
	void saveLive()
	{
		TrackButton("Save life");
		AnalyticsHelper.Event(name, puzzle.ID, "save live");
		WindowSave.Last().showWindow();
	}

	[Signal]
	void extraMoves()
	{
		TrackButton("Extra moves");
		AnalyticsHelper.Event(name, puzzle.ID, "extra moves");
		WindowAdditionalMoves.Last().showWindow();
	}

	private void TrackButton(string btn)
	{
		AnalyticsHelper.Event("Lose level " + puzzle.ID, btn, "Stars " + puzzle.StarsTo());
	}

	public override void TrackShowWindow()
	{
		// puzzle is set only in SetPuzzle, so calls before the first showWindow do nothing.
		if(puzzle == null) return;
		AnalyticsHelper.Event(name, puzzle.ID, "show");
		puzzle.TrackEvents("lose");
	}

	public override void TrackHideWindow()
	{
		if(puzzle == null) return;
		AnalyticsHelper.Event(name, puzzle.ID, "close");
	}

	public override string TrackName()
	{
		return "Window lose " + (puzzle != null ? puzzle.ID : string.Empty);
	}
}
