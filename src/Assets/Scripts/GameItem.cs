/*
 * Drives one tile on the puzzle board: it shows the tile's picture, handles clicks and zoom, and
 * plays the matching sounds and animations. A click queues the tile with the game window, and the
 * window later calls SelectItemRelize. The first tile to arrive there is stored in the static
 * Selected slot, and the second is scored against it through shared weighted attributes. The tile
 * also tracks whether it is chained, stone or changed, and swaps its data with the level's pools.
 * While zoomed, it stays subscribed to the shadow mask's click event so that a click on the mask
 * zooms it back out.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameItem : ButtonBehaviour
{
    public List<AudioClip> PairSound;

    protected int properties;
    public List<AudioClip> PropertiesLittle;
    public int PropertiesLittleBorder;
    public List<AudioClip> PropertiesMany;
    public int PropertiesManyBorder;

    public List<AudioClip> IconSelectSounds;
    public List<AudioClip> IconFakeSounds;

    public List<AudioClip> NextIconShowSounds;

    public GameObject magicTouchEffect;

    /// <summary>
    /// Picks one clip uniformly at random and plays it through the sound helper. A null or empty
    /// list plays nothing.
    /// </summary>
    public static void PlayRandomSounds(IList<AudioClip> list)
    {
        if (list != null && list.Count > 0)
        {
            var rand = new System.Random();
            int index = rand.Next(list.Count);
            Singleton<SoundEffectsHelper>.Instance.MakeSound(list[index]);
        }
    }

    public TextSetter tailName;

    private GameItemData _data = null;
    public SpriteRenderer iconRenderer;
    public Animator stoneAnimator;
    public Animator chainLeft;
    public Animator chainRight;
    public Animator chainTop;
    public Animator chainBottom;

    public Sprite Sprite
    {
        get
        {
            return iconRenderer.sprite;
        }
    }

    public void SetImage(Sprite imageSprite)
    {
        iconRenderer.sprite = imageSprite;
    }

    public Vector3 _position;
    private bool _visible;
    private bool selected = false;

    /// <summary>
    /// A single slot shared by every tile, holding the first half of a pair that is still being
    /// chosen. It is cleared once the second tile has been scored.
    /// </summary>
    private static GameItem first = null;
    public static GameItem Selected
    {
        get
        {
            return first;
        }

        set
        {
            first = value;
        }
    }

    public GameItemData Data
    {
        get
        {
            return _data;
        }

        // Every non-null assignment is appended to lastData, so that list holds each data this
        // tile has shown, and SetNextOnPool can step back one entry. The image callback lets the
        // data push later sprite changes into iconRenderer.
        set
        {
            _data = value;
            if (_data != null)
            {
                lastData.Add(_data);
                
                SetImage(_data.ItemSprite);

                _data.SetImageCallback(SetImage);
            }
        }
    }

    List<GameItemData> lastData = new List<GameItemData>();
    public Vector3 Position
    {
        get
        {
            return _position;
        }

        set
        {
            _position = value;
        }
    }

    public bool Visible
    {
        get
        {
            return _visible;
        }

        set
        {
            _visible = value;
        }
    }

    public override void Start()
    {
        try
        {
            base.Start();
            // Calling the handler once right after subscribing brings the effect in line with the
            // current magic-touch state, without waiting for the first change.
            Game.OnMagicTouchChanged += OnMagicTouchChanged;
            OnMagicTouchChanged();
        }
        catch (System.Exception e)
        {
            Logging.LogWarning("[GameItem] Start dropped\n" + e);
        }
    }

    void OnDestroy()
    {
        Game.OnMagicTouchChanged -= OnMagicTouchChanged;
        // Unsubscribing here covers a tile that is destroyed while zoomed, since SetScaled only
        // removes ReverZoom when the tile zooms back out.
        ShadowMask.OnMaskClicked -= ReverZoom;
    }

    public void OnMagicTouchChanged()
    {
        if (magicTouchEffect != null)
        {
            // The effect shows only when magic touch is on and no chain blocks this tile.
            magicTouchEffect.SetActive(Singleton<Game>.Instance.MagicTouch && !Blocked);
        }
    }

    /// <summary>
    /// Scores two items by the attributes they share, summing 10 times the smaller of the two
    /// weights for each equal pair and counting the matches into count. For example,
    /// ["red","round"] with weights [3,2] against ["round","red"] with [1,5] gives red min(3,5)=3 →
    /// 30 and round min(2,1)=1 → 10, so the total is 40 and count is 2. An attribute repeated in a
    /// list is matched once per copy. If either item is null, the result is 0 and count is left
    /// unchanged.
    /// </summary>
    public static int compareObjects(GameItemData first, GameItemData second, List<string> texts, ref int count)
    {
        if (first == null || second == null)
            return 0;
        int result = 0;
        count = 0;
        for (int i = 0; i < first.Attributes.Count; ++i)
        {
            string item1 = first.Attributes[i];
            for (int j = 0; j < second.Attributes.Count; ++j)
            {
                string item2 = second.Attributes[j];
                if (item1.Equals(item2))
                {
                    int w1 = first.Weights[i];
                    int w2 = second.Weights[j];
                    int w = Mathf.Min(w1, w2);
                    result += 10 * w;
                    count++;
                    if (texts != null)
                        texts.Add(item1);
                }
            }
        }

        return result;
    }

    public void ShowName()
    {
        if (Data != null)
        {
            tailName.SetText(Data.Name);
        }
    }

    public void AbortSelection()
    {
        SetSelectedAnim(false);
    }

    public override void OnClick()
    {
        base.OnClick();
        // While zoomed, a click only zooms the tile back out and does not touch the selection.
        if (scaled)
        {
            SetScaled(false);
            return;
        }
        // Clicking the tile that is already first cancels the selection through the window, unless
        // the puzzle is rotated.
        if (first == this)
        {
            if (!Singleton<Game>.Instance.CurrLevel.PuzzleQuest.Rotated)
            {
                LastWindowBehavior<WindowGame>.Last().AbortSelection();

                AnalyticsHelper.Event("Game button " + Game.StrLevel, "item abort", Data.ID.ToString());
            }
        }
        else
        {
            SetSelectedAnim(true);
            // A rotated tile plays the select animation and sound but never joins the selection
            // queue.
            if (!Rotated)
            {
                ShowName();
                SelectItem();
            }
        }
        PlayRandomSounds(IconSelectSounds);
    }

    public void SelectItem()
    {
        LastWindowBehavior<WindowGame>.Last().AddItemToSelectQueue(this);
    }

    public void SelectItemRelize()
    {
        Game game = Singleton<Game>.Instance;

        // Selections are dropped while the tile is hidden, while tiles are being replaced or after
        // the game has ended.
        if (!Visible || game.ReplaseTiles || LastWindowBehavior<WindowGame>.Last().GameCompleated)
        {
            LastWindowBehavior<WindowGame>.Last().AbortSelection();
            return;
        }

        WindowGame window = LastWindowBehavior<WindowGame>.Last();
        if (first == null)
        {
            first = this;

            // Even the first pick can end the game: if the window reports no moves left, the
            // selection is aborted and the lose path runs.
            if (!window.LastMoves())
            {
                window.AbortSelection();
                InvokeLose();
            }
            Singleton<TutorialManager>.Instance.OnSelectGameItem(this);
        }
        else
        {
            List<string> texts = new List<string>();
            bool new_magic_touch = game.MagicTouch;
            // Magic touch is used up by this pair before scoring, whether or not the pair
            // succeeds. A magic pair always scores properties × 10, that is 5 × 10 = 50, with the
            // magic-touch text as its only reason.
            game.MagicTouch = false;
            int score = 0;
            if (new_magic_touch)
            {
                properties = 5;
                if (properties <= 0)
                    properties = Mathf.Min(first.Data.AllWeights(), Data.AllWeights());
                score = properties * 10;
                texts.Add(Singleton<TextManager>.Instance.GetText("magic_touch_effect"));
            }
            else
                score = compareObjects(first.Data, Data, texts, ref properties);

            // Every attempted pair costs a move, matched or not.
            game.CurrLevel.MovesCount++;

            bool success = score != 0;
            string ids = string.Empty;
            // The analytics id lists the lower ID first, so IDs 7 and 3 give "3 7".
            if (first.Data.ID < Data.ID)
                ids = first.Data.ID + " " + Data.ID;
            else
                ids = Data.ID + " " + first.Data.ID;
            if (success)
            {
                AnalyticsHelper.Event("Game button " + Game.StrLevel, "item pair", ids);
                window.SetItemsPair(first, this, texts, score, new_magic_touch);
                PlayRandomSounds(PairSound);
                PlayPropertiesReactionSound();
            }
            else
            {    
                AnalyticsHelper.Event("Game button " + Game.StrLevel, "item fake", ids);
                PlayRandomSounds(IconFakeSounds);
                window.SetTexts();
            }

            // Because && binds tighter than ||, the game is lost either when a failed pair leaves
            // the window with no steps, or when the level has no moves left after any pair.
            if (!success && !window.haveSteps() || !game.CurrLevel.LastMoves())
                InvokeLose();
            
            Singleton<TutorialManager>.Instance.OnSelectGameItem(this);

            // Both tiles are deselected and the shared slot is cleared, so the next selection
            // starts a new pair.
            first.AbortSelection();
            AbortSelection();
            first = null;
        }
    }

    private void InvokeLose()
    {
        WindowGame window = LastWindowBehavior<WindowGame>.Last();
        // Setting GameCompleated makes the lose event fire only once per game, and it also blocks
        // any further selections in SelectItemRelize.
        if (window != null && !window.GameCompleated)
        {
            AnalyticsHelper.Event("Game button " + Game.StrLevel, "lose", window.LastIDs());
            window.GameCompleated = true;
        }
    }

    [Signal]
    void PlayPropertiesReactionSound()
    {
        // Picks the reaction set from the match count left in properties. At or below the little
        // border the little set plays, and at or above the many border the many set replaces it.
        // Between the two, clips stays null and nothing plays. For example, with borders 1 and 3,
        // a count of 2 is silent.
        List<AudioClip> clips = null;
        if (properties <= PropertiesLittleBorder)
            clips = PropertiesLittle;
        if (properties >= PropertiesManyBorder)
            clips = PropertiesMany;
        PlayRandomSounds(clips);
    }

    private void SetSelectedAnim(bool _selected)
    {
        selected = _selected;
        animator.SetBool("selected", selected);
    }

    public void SetStateOnSelect(bool _destroy, bool _magic)
    {
        // A stone tile that is part of a pair only loses its stone, and is neither destroyed nor
        // deselected.
        if (Stone)
        {
            Stone = false;
        }
        else
        {
            animator.SetBool("destroyed", _destroy);
            animator.SetBool("magic", _magic);
            AbortSelection();
        }
    }
    
    public void AnimatedDestroy()
    {
        animator.SetBool("destroyed", true);
        animator.SetBool("magic", false);
        AbortSelection();
    }

    public GameItem nextItem;
    public GameItem NextItem
    {
        get
        {
            return nextItem;
        }

        set
        {
            nextItem = value;
        }
    }

    [Signal]
    public void ShowNextItem()
    {
        // NextItem may be unassigned, in which case nothing is revealed and no sound plays.
        if (NextItem)
        {
            NextItem.ShowItem();
            PlayRandomSounds(NextIconShowSounds);
        }
    }

    [Signal]
    public void ShowItem()
    {
        animator.SetBool("visible", true);
    }

    [Signal]
    public void AlphaDestroy()
    {
        animator.SetBool("alpha", true);
    }

	protected bool rotated;
    public bool Rotated
    {
        get
        {
            return rotated;
        }

        set
        {
            rotated = value;
            animator.SetBool("rotated", rotated);
        }
    }

    public GameObject poolEffect;
    protected bool changed;
    public bool Changed
    {
        get
        {
            return changed;
        }

        set
        {
            changed = value;
            if (poolEffect != null)
                poolEffect.SetActive(changed);
        }
    }

    protected bool blockedLeft;
    protected bool blockedRight;
    protected bool blockedTop;
    protected bool blockedBottom;
    /// <summary>
    /// The tile counts as blocked while any one of its four chains is closed.
    /// </summary>
    public bool Blocked
    {
        get
        {
            return blockedLeft || blockedRight || blockedTop || blockedBottom;
        }
    }

    public void SetBlocked(bool _blockedLeft, bool _blockedRight, bool _blockedTop, bool _blockedBottom)
    {
        blockedLeft = _blockedLeft;
        blockedRight = _blockedRight;
        blockedTop = _blockedTop;
        blockedBottom = _blockedBottom;
        // Each chain animator is updated only when it exists and is active in the hierarchy. The
        // blocked flags are stored in every case.
        if (chainLeft != null && chainLeft.gameObject.activeInHierarchy)
            chainLeft.SetBool("opened", !blockedLeft);
        if (chainRight != null && chainRight.gameObject.activeInHierarchy)
            chainRight.SetBool("opened", !blockedRight);
        if (chainTop != null && chainTop.gameObject.activeInHierarchy)
            chainTop.SetBool("opened", !blockedTop);
        if (chainBottom != null && chainBottom.gameObject.activeInHierarchy)
            chainBottom.SetBool("opened", !blockedBottom);
        if (animator != null)
            animator.SetBool("blocked", Blocked);
    }

    protected bool stone;
    protected bool prevStoneState;
    public bool Stone
    {
        get
        {
            return stone;
        }

        set
        {
            // Setting the same value returns early, so prevStoneState always holds the state from
            // before the last real change.
            if (stone == value)
                return;
            prevStoneState = stone;
            stone = value;
            stoneAnimator.SetBool("opened", !stone);
        }
    }

    public bool PrevStone()
    {
        return prevStoneState;
    }

    protected bool previousData = false;
    public void SetPreviousData()
    {
        previousData = true;
        Flip();
    }

    /// <summary>
    /// The pool index is 1 for a changed tile, 2 for a stone that is not changed, and 0 otherwise.
    /// Changed wins when both flags are set.
    /// </summary>
    int PoolNumber()
    {
        return Changed ? 1 : (Stone ? 2 : 0);
    }

    /// <summary>
    /// Only changed or stone tiles cycle their data through pools. The new data is drawn before the
    /// old data goes back, so the old data is not back in the pool yet when the draw is made.
    /// </summary>
    public void SetNextOnPool()
    {
        if (!Changed && !Stone)
            return;
        LevelData data = Singleton<Game>.Instance.GetLevelData();
        if (data != null)
        {
            GameItemData prevData = Data;
            if (previousData)
            {
                // Restores the data shown before the current one. This needs at least two earlier
                // assignments to Data.
                Data = lastData[lastData.Count - 2];
                previousData = false;
            }
            else
                Data = data.GetRandFromPool(PoolNumber());

            // Both flags are untouched between drawing and returning, so the old data goes back to
            // the same pool the new data came from.
            data.ReturnToPool(prevData, PoolNumber());
        }
    }

    public void ReturnToPool()
    {
        if (!Changed && !Stone)
            return;
        LevelData data = Singleton<Game>.Instance.GetLevelData();
        if (data != null)
            data.ReturnToPool(Data, PoolNumber());
    }

    public void Flip()
    {
        if (!Changed)
            return ;
        animator.SetBool("flip", true);
    }

    public void DropFlip()
    {
        animator.SetBool("flip", false);
    }

    private GameItem ItemAtPos(Vector3 pos)
    {
        return LastWindowBehavior<WindowGame>.Last().ItemAtPos(pos);
    }

    /// <summary>
    /// The four neighbours are found one grid unit away on x or y. A z of -1 is used as part of the
    /// lookup key.
    /// </summary>
    public GameItem LeftItem()
    {
        return ItemAtPos(new Vector3(Position.x - 1, Position.y, -1));
    }

    public GameItem RightItem()
    {
        return ItemAtPos(new Vector3(Position.x + 1, Position.y, -1));
    }

    public GameItem TopItem()
    {
        return ItemAtPos(new Vector3(Position.x, Position.y + 1, -1));
    }

    public GameItem BottomItem()
    {
        return ItemAtPos(new Vector3(Position.x, Position.y - 1, -1));
    }

    public Dictionary<string, object> GetInitialData()
    {
        Dictionary<string, object> data = Data.GetInitialData();
        data["changed"] = Changed;
        data["stone"] = Stone;
        return data;
    }

    bool scaled = false;
    public float scaledDepth = -0.5f;
    public AnimationHelper animHelper;
    [Signal]
    public void CheckZoom()
    {
        if (!scaled)
        {
            SetScaled(true);            
        }
    }

    public void ReverZoom()
    {
        SetScaled(!scaled);
    }

    /// <summary>
    /// Zooming out is always allowed unless the tile tutorial is showing. Zooming in is refused for
    /// a blocked tile, and for a rotated tile that is not selected.
    /// </summary>
    private void SetScaled(bool value)
    {        
        if (Singleton<TutorialManager>.Instance.VisibleTileTutorial())
        {
            return;
        }
        if (value)
        {
            if (Blocked || Rotated && !selected)
            {
                return;
            }
        }
        
        Singleton<TutorialManager>.Instance.OnSetScaleGameItem(this);

        scaled = value;
        if (animator != null)
            animator.SetBool("scaled", scaled);
        // The target starts at the parent's position, pushed by scaledDepth plus the tile's own
        // grid z. When zooming in, x and y stay at the parent's origin. When zooming out, the
        // tile's grid x and y are added so it returns to its slot.
        Vector3 position = Transform.parent.position;
        position.z += scaledDepth;

        Vector3 myPos = LastWindowBehavior<WindowGame>.Last().GetItemPos(Position);
        position.z += myPos.z;

        if (scaled)
        {
            // While zooming in, the tile is moved forward by scaledDepth (−0.5 by default) before
            // the move animation begins.
            Vector3 pos = Transform.position;
            pos.z += scaledDepth;
            Transform.position = pos;
        }
        else
        {
            position.x += myPos.x;
            position.y += myPos.y;
        }
        animHelper.MoveToTarget(position, scaled? 0 : -scaledDepth);

        if (scaled)
        {
            ShowName();
        }

        Singleton<ShadowMask>.Instance.SetVisibleMask(Transform, scaled);

        LockEventsToClick();
        
        // While zoomed, a click on the shadow mask calls ReverZoom to zoom back out. The handler
        // is removed on zoom-out, so it is never left subscribed after the tile returns.
        if (scaled)
            ShadowMask.OnMaskClicked += ReverZoom;
        else
            ShadowMask.OnMaskClicked -= ReverZoom;
    }
}
