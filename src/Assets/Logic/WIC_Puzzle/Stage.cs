/*
 * Drives one page of the puzzle stage map. It fills its puzzle tiles with stage data, stars and
 * quests, shows whether the stage is locked, and animates its slide when the stage list scrolls.
 * setState returns the last puzzle's data and updates the ref nextNeeded flag; feeding both into
 * the next stage's call carries previous-puzzle links and the choice of the suggested next puzzle
 * across stages. Lock state comes from the key count and SaveManager's opened flags, and it is
 * refreshed whenever SaveManager raises OnOpenedChanged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Stage : WindowBase {

	public GameObject cat;

	private int stageNumber = -1;
	private string strStageNumber = string.Empty;
	private int keys = 0;
	private bool coming = true;

	public int StageNumber {
		get {
			return stageNumber;
		}
	}

	public string StrStageNumber {
		get {
			return strStageNumber;
		} 
	}

	public bool Coming {
		get {
			return coming;
		}
	}

	public TextSetter levelLabel;

	public List<PuzzleBehaviour> puzzles;

	public SpriteRenderer zanavesSprite;
    
	private PuzzleData lastPuzzle;

    #region OnEnable/OnDisable
    private void OnEnable()
    {
        SaveManager.OnOpenedChanged += OnOpenedChanged;

        StageListScroller.OnMove += OnMove;
        // Runs the handler once right away, so the lock UI matches the saved state as soon as the
        // stage is enabled instead of only after the next change.
        OnOpenedChanged();
    }

    private void OnDisable()
    {
        SaveManager.OnOpenedChanged -= OnOpenedChanged;

        StageListScroller.OnMove -= OnMove;
    }
    #endregion

    // вернуть звезды назад
    public void ToDefault() {
		foreach (PuzzleBehaviour puzzle in puzzles) {
			puzzle.ToDefault();
		}	
	}


	/// <summary>
	/// Puzzles are numbered from 1 in list order. nextNeeded becomes true after the puzzle that
	/// matches Game.Instance.NextTo. The first later puzzle without full stars, in this stage or a
	/// later one, is then handed to WindowStage as NextPuzzle. Returns null if anything outside the
	/// quest step throws.
	/// </summary>
	public PuzzleData setState(int _stageNumber, List<object> quests, PuzzleData lastData, ref bool nextNeeded, int _keys, Sprite zanaves, bool _coming) {
		try {
			Logging.Log("[Stage] setState " + _stageNumber);
			keys = _keys;
			stageNumber = _stageNumber;
			strStageNumber = stageNumber.ToString ();
			lastPuzzle = lastData;
			coming = _coming;
			animator.SetBool ("coming", coming);
			if (zanavesSprite != null && zanaves != null)
			{
				zanavesSprite.sprite = zanaves;	
			}

			PuzzleData next = Game.Instance.NextTo;
			PuzzleData last = Game.Instance.LastOpen;
			int position = 0;
			// ставим звезды
			foreach (PuzzleBehaviour puzzle in puzzles)
			{
				position++;
			
				puzzle.Data.StageNumber = stageNumber;
				puzzle.Data.PuzzleNumber = position;
				puzzle.Data.PreviousPuzzle = lastData;
			
				// обновляем поле
				puzzle.Refresh();

				// теперь лста будет эта пазл
				lastData = puzzle.Data;

				// если следующий пазл для нажатия
				if (nextNeeded && !puzzle.Data.MaxStars())
				{
					if (LastWindowBehavior<WindowStage>.Last() != null)
					{
						LastWindowBehavior<WindowStage>.Last().NextPuzzle = puzzle;
					}
					nextNeeded = false;
				}

				// проверяем следующ элемент на необходиму
				if (next != null && position == next.PuzzleNumber && stageNumber == next.StageNumber)
				{
					nextNeeded = true;
				}
			
				// если это последний пазл - по нему идет анимация
				if (last != null && position == last.PuzzleNumber && stageNumber == last.StageNumber)
				{
					puzzle.SetIsLast();
				} 
				else
				{
					puzzle.SetAnimator(puzzle.Data.MaxStars());
				}

				try
				{
					Logging.Log("[Stage] setState " + _stageNumber + " set quest");

					// position is 1-based, so the quest index is position-1; for example, the
					// third puzzle takes quests[2] only when the list has at least three entries.
					// A null list or an entry that is not a dictionary throws here and is caught
					// below, leaving that puzzle's quest unchanged.
					if (quests.Count >= position && !coming)
					{
						Quest quest = new Quest((Dictionary<string, object>)quests[position-1]);
						if(puzzle != null && puzzle.Data != null)
						{
							puzzle.Data.PuzzleQuest = quest;
						}
					}

					Logging.Log("[Stage] setState " + _stageNumber + " set quest compleated");
				}
				catch (System.Exception e)
				{
					Logging.LogWarning("[Stage] setState " + _stageNumber + " set quest dropped\n" + e);
				}

				// Each available puzzle overwrites LastAvailable, so after the loop it holds the
				// last available puzzle in list order.
				if (puzzle.Data.Available && !_coming)
				{
					Game.Instance.LastAvailable = puzzle.Data;
					if(LastWindowBehavior<WindowStage>.Last() != null)
					{
						LastWindowBehavior<WindowStage>.Last().LastOpenedPuzzle = puzzle;
					}
				}
			}

			if (levelLabel)
			{
				levelLabel.SetText(strStageNumber, string.Empty, string.Empty);
			}

            SetUnlockUI(true);

            Logging.Log("[Stage] setState " + _stageNumber + "compleated");

			return lastData;
		}
		catch {
			Logging.LogWarning("[Stage] setState dropped");
			return null;
		}
	}


    #region stage image
    public SpriteRenderer image;
    public Sprite deffaultSprite;
    public void SetImage(string _image, string MD5)
    {
        try
        {
            Singleton<NetworkHelper>.Instance.LoadSprite(_image, OnSpriteLoaded, MD5, false);
		}
		catch {
			Logging.LogWarning("[Stage] SetImage dropped");
		}
    }

    /// <summary>
    /// Counts only puzzles with exactly three stars.
    /// </summary>
    public bool HaveOpenedPuzzles()
    {
        foreach (PuzzleBehaviour item in puzzles)
        {
            if (item.Data.StarsCount == 3)
            {
                return true;
            }
        }

        return false;
    }

    public void OnSpriteLoaded(Sprite sprite)
    {
		try {
			if (image != null)
	        {
	            // Unity's bool test on a sprite is false for null or destroyed objects, so a
	            // failed load shows the default sprite.
	            if (sprite)
	            {
	                image.sprite = sprite;
	            }
	            else
	            {
	                image.sprite = deffaultSprite;
	            }
	        }
		}
		catch {
			Logging.LogWarning("[Stage] OnSpriteLoaded dropped");	
		}
    }
    #endregion


    #region opened and lockedUI
    public GameObject lockedLevel;

    public ButtonBehaviour unlockButton;

    public int Keys()
    {
        return keys;
    }

    private bool available = false;

    /// <summary>
    /// A stage with no number set is never available, and one that needs no keys is always
    /// available. Otherwise SaveManager's opened flag decides; for example, stage 4 with 2 keys is
    /// available only once "4" is marked opened.
    /// </summary>
    public bool Available()
    {
        if (strStageNumber.Equals(string.Empty))
        {
            return false;
        }
        if (Keys() > 0)
        {
			return Singleton<SaveManager>.Instance.GetOpened(strStageNumber);
        }
        return true;
    }

    [Signal]
    private void Unlock()
    {
        // Checks run in a fixed order: coming-soon stages first, then a previous puzzle with no
        // stars, then missing keys. A stage that passes all the checks does nothing here.
        if (strStageNumber.Equals(string.Empty))
        {
            return;
        }

        if(coming)
        {
			AnalyticsHelper.Event("Stage", "unlock coming", strStageNumber);
            LastWindowBehavior<WindowNotification>.Last().ComingSoon();
            return;
        }

        if (lastPuzzle != null && lastPuzzle.StarsCount <= 0)
        {
			AnalyticsHelper.Event("Stage", "unlock not compleated", strStageNumber);
			LastWindowBehavior<WindowNotification>.Last().CompleatePreviousPuzzle(strStageNumber, (stageNumber-1).ToString());
            return;
        }

        if (!Available())
        {
			AnalyticsHelper.Event("Stage", "unlock window", strStageNumber);
			if (LastWindowBehavior<WindowRequestKey>.Last() != null)
			{
				LastWindowBehavior<WindowRequestKey>.Last().SetPuzzle(strStageNumber, Keys());
			}
            return;
        }
    }

    private void OnOpenedChanged()
    {
        SetUnlockUI (false);
    }

    private void SetUnlockUI(bool onInit)
    {        
        // onInit is true only when called from setState, which is the only path that also sets the
        // visible flag. The change check below compares against the value saved by the previous
        // call.
        bool available = Available();
        if (onInit)
        {
            animator.SetBool("visible", !available);
        }
        animator.SetBool("opened", available);
        if (lockedLevel != null)
        {
            lockedLevel.SetActive(!available);
        }
        if (unlockButton != null)
        {
            unlockButton.SetLocked(available);
        }

        // Костылек
        if (!onInit && this.available != available)
        {
            // When availability flips after setup, the list jumps to this stage. SetScreen takes a
            // 1-based page, so stage 3 moves the list to page index 2.
            if (LastWindowBehavior<StageListScroller>.Last() != null)
            {
                LastWindowBehavior<StageListScroller>.Last().SetScreen(stageNumber - 1 + 1);
            }
        }

        this.available = available;
    }
  

    [Signal]
    private void GetStars()
    {
        foreach (PuzzleBehaviour puzzle in puzzles)
        {
            puzzle.Data.StarsCount = 1;
        }
		
		Game.LoadLevel ("WIC_Puzzle", true);
    }

    [Signal]
    private void CloseAll()
    {
        foreach (PuzzleBehaviour puzzle in puzzles)
        {
            puzzle.Data.StarsCount = 0;
        }
		Singleton<SaveManager>.Instance.SetOpened(StrStageNumber, false);        
		Game.LoadLevel ("WIC_Puzzle", true);
    }
    #endregion
    


    public PuzzleBehaviour BehaviourForData(PuzzleData data)
    {
        if (data == null)
        {
            return null;
        }
        foreach (PuzzleBehaviour item in puzzles)
        {
            // Matches by ID rather than by reference, so a different PuzzleData object with the
            // same ID still finds its tile.
            if (item.Data.ID.Equals(data.ID))
            {
                return item;
            }
        }
        return null;
    }

    public void OnMove(int from, int to)
    {
        // from is greater than to when the page index drops, as in moveLeft, which sets leftMove.
        // Both flags stay true until AfterMove clears them.
        if (from > to)
        {
            animator.SetBool("leftMove", true);
            
        }
        else
        {
            animator.SetBool("rightMove", true);
        }
    }

    public void AfterMove()
    {
        animator.SetBool("leftMove", false);
        animator.SetBool("rightMove", false);
    }
}
