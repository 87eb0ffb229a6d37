/*
 * Scrolls the horizontal list of stages one page at a time, with each page 9 units wide, and keeps
 * the arrow buttons locked at the ends. A move is refused at the list edge or while a tutorial or
 * any window is open. Otherwise it tweens this object and the optional background, and raises
 * OnMove with the old and new page. After the 0.7 second tween it updates the stage animations and
 * asks WindowStage to show the next puzzle. SetScreen jumps straight to a page without animation,
 * and the arrows are refreshed when WindowStage reports a change in its stages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageListScroller : LastWindowBehavior<StageListScroller>
{
    public Transform bg;


    #region moveEvent
    public delegate void MoveAction(int from, int to);
    public static event MoveAction OnMove;	

    private void callOnMove()
    {
		try {
	        if (OnMove != null)
	        {
	            OnMove(previousPage, currentPage);
	        }
		}
		catch {
			Logging.LogWarning("[StageListScroller] OnMove dropped");	
		}
    }
    #endregion

    public override void Start()
    {
		try {
        	base.Start();
	        WindowStage.OnStagesChanged += RefreshControls;
	        RefreshControls();
		}
		catch {
			Logging.LogWarning("[StageListScroller] Start dropped");		
		}
    }

    private void OnDestroy()
    {
        WindowStage.OnStagesChanged -= RefreshControls;
    }

    #region move
    private int previousPage = 0;
    private int currentPage = 0;
    private float currentPos = 0f;

    private enum Direction
    {
        Left,
        Right
    }

	public ButtonBehaviour leftArrow;
	public ButtonBehaviour rightArrow;

    /// <summary>
    /// Direction.Left advances to the next page and shifts the content 9 units left, while
    /// Direction.Right goes back a page. Note that moveLeft uses Direction.Right and moveRight uses
    /// Direction.Left.
    /// </summary>
    private bool moveStages(Direction direction)
    {
        if (Singleton<TutorialManager>.Instance.VisiblePuzzleTutorial() ||Singleton<TutorialManager>.Instance.VisibleRulesTutorial())
        {
            return false;
        }

        if (!WindowBase.EmptyWindowsStack())
        {
            return false;
        }

        if (direction == Direction.Left && currentPage >= WindowStage.GetStagesCount() - 1)
        {
            return false;
        }

        if (direction == Direction.Right && currentPage <= 0)
        {
            return false;
        }

        previousPage = currentPage;
        if (direction == Direction.Left)
        {
            this.currentPage++;

            this.currentPos -= 9f;
        }
        else
        {
            this.currentPage--;

            this.currentPos += 9f;
        }
		LeanTween.moveLocal(this.gameObject, new Vector3(currentPos, Transform.localPosition.y, Transform.localPosition.z), 0.7f)
           .setEase(LeanTweenType.easeOutBack);
        if (bg != null)
        {
			LeanTween.moveLocal(bg.gameObject, new Vector3(currentPos, Transform.localPosition.y, Transform.localPosition.z), 0.7f)
                .setEase(LeanTweenType.easeOutBack);
        }	

        
        RefreshControls();

        SetActivePage(true);

        // Stopping the pending coroutine first means a quick second move restarts the wait, so the
        // settle step runs once, 0.7 seconds after the last move.
        StopCoroutine("WaitMove");
        StartCoroutine("WaitMove");

        return true;
    }

    public void SetActivePage(bool onlyVisible)
    {
        foreach (Stage stage in LastWindowBehavior<WindowStage>.Last().GetStages())
        {
            bool visible = false;
            // The loop runs once, so a stage counts as visible when currentPage equals its number
            // minus one. With onlyVisible set, only that stage is updated; otherwise every stage
            // gets its visibility set.
            for (int i = 1; i <= 1; i++)
            {
                visible = visible || (currentPage == stage.StageNumber - i);
            }
            if(onlyVisible && !visible)
            {
                continue;
            }
            stage.SetAnimationState(visible, true);
        }
    }

    private IEnumerator WaitMove()
    {
		yield return new WaitForSeconds(0.7f);

        SetActivePage(false);

        LastWindowBehavior<WindowStage>.Last().TryShowNextPuzzle();
    }

    [Signal]
    private void MoveLeft()
    {
        moveLeft();
    }

    [Signal]

    public void moveLeft()
    {
        if (moveStages(Direction.Right))
        {
            callOnMove();
        }
    }
    
    [Signal]
    private void MoveRight()
    {
        moveRight();
    }
    
    [Signal]

    public void moveRight()
    {
        if (moveStages(Direction.Left))
        {
            callOnMove();
        }
    }

    public int GetScreen()
    {
        return currentPage + 1;
    }

    public void SetScreen(int page)
    {
        // page is 1-based and clamped to the stage count; for example, page 3 of 5 gives
        // currentPage 2 and x = -18. With no stages, the upper clamp leaves currentPage at -1.
        this.currentPage = page - 1;
        
        if (this.currentPage < 0)
        {
            this.currentPage = 0;
        }
        if (this.currentPage > WindowStage.GetStagesCount() - 1)
        {
            this.currentPage = WindowStage.GetStagesCount() - 1;
        }
        this.currentPos = -currentPage * 9f;
        Vector3 position = Transform.position;
        position.x = this.currentPos;
        Transform.position = position;

        if (bg != null)
        {
            this.bg.position = Transform.position;
        }

        RefreshControls();

        SetActivePage(false);
    }

    public void RefreshControls()
    {
		if (leftArrow != null) leftArrow.SetLocked(currentPage <= 0);

		if (rightArrow != null) rightArrow.SetLocked(currentPage >= WindowStage.GetStagesCount () - 1);
    }
    #endregion

}
