/*
 * Runs the play field of a layered tile-pairing puzzle. It lays tiles from a level queue into a
 * grid of btnColumns by btnRows cells, handles matched pairs, undoes the last pair, refills the
 * field for the extra-tiles and reshuffle boosts, and decides when the level ends. Activate calls
 * Init, which resets every list through ClearData and then fills the first layer by moving a
 * column, row and layer cursor through addItemToScene. Shown tiles live in showedItems, matched
 * ones move to hidedItems, and queued data waits in levelItems; changed, stone and blocked cells
 * are kept as coordinate lists that tiles re-read through RefreshStone and RefreshBlocked.
 * SetItemsPair saves the blocked list, the points and the matched stones before changing anything,
 * and UndoMove reads that saved state back, so undo covers only the latest pair.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WindowGame : LastWindowBehavior<WindowGame> {
	public Boost ExtraTiles;
	public Boost MagicTouch;
	public Boost Xray;
    public Boost Undo;
	
	/// <summary>
	/// Hidden at every Init when assigned.
	/// </summary>
	public AutoPanel bottomPanel;
    /// <summary>
    /// Active exactly while GameCompleated is true, because the property setter switches it.
    /// </summary>
    public GameObject UILocker;

	public Transform catParent;
	public GameObject catPrefab = null;

	/// <summary>
	/// Made from catPrefab in Activate under catParent. RemoveCat destroys it before a new one is
	/// made and on deactivation, so at most one exists.
	/// </summary>
	private GameObject cat;
	
	public TextSetter textEffect;
	public TextSetter textEffectProps;
	public Transform textEffectParent;
    /// <summary>
    /// Vertical step between stacked text effects in SetItemsPair; the points line is followed by a
    /// double step.
    /// </summary>
    public float textEffectDelta = -0.5f;
    /// <summary>
    /// Seconds before a pair's text group removes itself; a newer pair destroys the older group at
    /// once.
    /// </summary>
    public float textEffectGroupLifeTime = 2f;
    protected GameObject textEffectGroup;

    /// <summary>
    /// Level layout read once in Init for the changed, blocked and stone cell indexes and the tile
    /// queue.
    /// </summary>
    private LevelData _level;
    /// <summary>
    /// Tile data not yet placed on the field. addItemTo takes index 0 and undo pushes data back to
    /// index 0, so it works as a queue served from the front.
    /// </summary>
    private List<GameItemData> levelItems;
    /// <summary>
    /// Points of the latest pair, subtracted again by UndoMove.
    /// </summary>
    private int lastPairPoints;

	private bool gameCompleated;

	/// <summary>
	/// Setting true starts WaitLoseWindow and shows UILocker to block the field; setting false only
	/// hides the locker.
	/// </summary>
	public bool GameCompleated {
		set {
			gameCompleated = value;
			if (GameCompleated) {
                StartCoroutine("WaitLoseWindow");
			}
			UILocker.SetActive(GameCompleated);
		}
		get {
			return gameCompleated;
		}
	}
	/// <summary>
	/// Cells, as 1-based column and row, whose tiles get SetNextOnPool instead of queued data.
	/// Matched cells are removed, and undo adds them back.
	/// </summary>
	private List<UnityEngine.Vector2> changedPositions = new List<UnityEngine.Vector2>();
	/// <summary>
	/// Cells with blocked sides. Each entry keeps one flag per side, cleared as neighbours are
	/// matched, and is dropped once all four flags are false.
	/// </summary>
	private List<Blocked> blockedPositions = new List<Blocked>();
	/// <summary>
	/// Copy of blockedPositions taken just before the last pair changed it, read back by UndoMove.
	/// </summary>
	private List<Blocked> prevBlockedPositions = new List<Blocked>();
	/// <summary>
	/// Stone cells. A tile created on one is marked Stone and stays on the field when matched.
	/// </summary>
	private List<UnityEngine.Vector2> stonePositions = new List<UnityEngine.Vector2>();

	/// <summary>
	/// Resets the field to empty before a level is built. Tile objects under buttons are destroyed,
	/// every list is replaced, and the cursor returns to 1,1,1. Assigning GameCompleated false
	/// deactivates UILocker.
	/// </summary>
	public void ClearData(){
		foreach (Transform t in buttons) {
			Destroy(t.gameObject);
		}
		this.changedPositions = new List<UnityEngine.Vector2>();
		this.blockedPositions = new List<Blocked>();
		this.prevBlockedPositions = new List<Blocked>();
		this.stonePositions = new List<UnityEngine.Vector2>();
		this.levelItems = null;
		this.showedItems = new List<GameItem>();
		this.hidedItems = new List<GameItem>();
		this.lastUsedStones = new List<GameItem>();
		this.GameCompleated = false;

		Game.Instance.ReplaseTiles = false;
		this.currRow = 1;
		this.currColumn = 1;
		this.currLayer = 1;
	}
	/// <summary>
	/// Tiles currently on the field, in creation order; HideLastShowed depends on that order.
	/// </summary>
	private List<GameItem> showedItems = new List<GameItem> ();
	/// <summary>
	/// Matched non-stone tiles in match order; RestoreLastHided pops from the end.
	/// </summary>
	private List<GameItem> hidedItems = new List<GameItem> ();
	/// <summary>
	/// Stone tiles matched by the latest pair, cleared at each new pair.
	/// </summary>
	private List<GameItem> lastUsedStones = new List<GameItem> ();
	
	public List<GameItem> CurrentAddedItems{
		get{
			return this.showedItems;
		}
	}
	/// <summary>
	/// Each flag set to true adds a filter and false ignores that property. For example,
	/// CurrentItems(true) returns every changed tile whether blocked or stone, and
	/// CurrentItems(false) returns all shown tiles.
	/// </summary>
	public List<GameItem> CurrentItems(bool changed, bool blocked = false, bool stone = false){
		List<GameItem> res = new List<GameItem>();
		foreach(GameItem item in this.showedItems){
			if (!changed || item.Changed) {
				if (!blocked || item.Blocked) {
					if (!stone || item.Stone) {
						res.Add(item);
					}
				}
			}
		}
		return res;
	}
	/// <summary>
	/// Collects the distinct left, right, top and bottom neighbours of the given tiles; neighbours
	/// that are themselves in the input list are not left out.
	/// </summary>
	public List<GameItem> BorderItems(List<GameItem> tiles){
		List<GameItem> res = new List<GameItem>();
		foreach(GameItem item in tiles){
			GameItem litem = item.LeftItem();
			if(litem != null && !res.Contains(litem)){
				res.Add(litem);
			}
			litem = item.RightItem();
			if(litem != null && !res.Contains(litem)){
				res.Add(litem);
			}
			litem = item.TopItem();
			if(litem != null && !res.Contains(litem)){
				res.Add(litem);
			}
			litem = item.BottomItem();
			if(litem != null && !res.Contains(litem)){
				res.Add(litem);
			}
		}
		return res;
	}

	public float btnWidth = 1.23f;	//width of item
	public float btnHeight = 1.25f;	//height of item
	public float btnDepthInitial = -2f;	// first item depth
	public float btnDepth = 0.05f;	//depth for next item
	public int btnRows = 4;	//rows count on field
	public int btnColumns = 4; //columns count on field

	public Transform buttons; //parent transform for items
    public GameItem gameButton; //game item 'prototype'
    /// <summary>
    /// Row-major list of 1-based column and row numbers, since tile positions taken from it are
    /// compared with loops from 1 to btnColumns and btnRows. It needs at least btnRows times
    /// btnColumns entries.
    /// </summary>
    public List<UnityEngine.Vector2> itemPositions = new List<UnityEngine.Vector2>(); //list of item positions

    public TextSetter pair;
    public TextSetter scoreTitle;
    public TextSetter score;
    public TextSetter tiles;
    public TextSetter title;
    public ProgressStars progressStars;
    public WindowHint windowHint;

    public ParticleSystem ExtraTilesEffect;
    public float ExtraTilesEffectDepth = 0;
    public ParticleSystem ReshuffleEffect;
    public float ReshuffleEffectDepth = 0;

    /// <summary>
    /// Tile data handed to ReplaceTiles and kept until its coroutine lays it out.
    /// </summary>
    protected List<GameItemData> waitItems;

    public AudioClip ExtraTilesUseSound;
    public AudioClip ExtraTilesRelizeSound;
    public AudioClip ReshuffleUseSound;
    public AudioClip ReshuffleRelizeSound;
    public AudioClip MagicTouchUseSound;

    /// <summary>
    /// Init runs first, so the field exists before the interstitial, the hint reset and the cat
    /// spawn. The interstitial is shown only when MaxLevelLess for the ad stage and level returns
    /// false.
    /// </summary>
    public override void Activate()
    {
        base.Activate();

        this.Init();

        if (!Singleton<SaveManager>.Instance.MaxLevelLess(WindowShop.ADMOB_AFTER_STAGE, WindowShop.ADMOB_AFTER_LEVEL)) {
            Singleton<AdMobHelper>.Instance.ShowInterstitial();
        }

		this.RemoveCat();
        if (windowHint)
        {
            windowHint.Clear();
        }

		if (catPrefab) {
            this.cat = (Instantiate(this.catPrefab) as GameObject);
			this.cat.transform.parent = this.catParent;
			this.cat.transform.localPosition = new Vector3( 0, 0, 0 );
		}
    }

    public override void DeActivate()
    {
        // Only the cat is removed here; tiles stay until the next ClearData.
        base.DeActivate();

		this.RemoveCat();
    }

	private void RemoveCat(){
		if (this.cat) {
			Destroy(this.cat);
			this.cat = null;
		}
	}
	
	/// <summary>
	/// 1-based cursor for addItemToScene; Init and ReplaceTilesRelize fill layer 1 only.
	/// </summary>
	protected int currRow = 1;	//variables for automatic items positioning
	protected int currColumn = 1;
	protected int currLayer = 1;

    private void Init()
    {
        // Any exception inside is caught and logged, which leaves the field as far as it got and
        // skips the tutorial hook.
        try{
        Logging.Log("[WindowGame] Init");
        this.ClearData();
        this.progressStars.ToDefault();

        if (this.bottomPanel) {
	        this.bottomPanel.SetHided(true);
        }
        //try start level, add items to scene
        PuzzleData puzzle = Game.Instance.CurrLevel;
        // Star positions and direction come from the quest. ForSteps inverts the bar, and SetTexts
        // then shows moves instead of score.
        if (puzzle != null){
            this.progressStars.SetPositions(puzzle.PuzzleQuest.Scores());
            this.progressStars.Inverted = puzzle.PuzzleQuest.ForSteps;
        }

        this._level = Game.Instance.GetLevelData();
        if (this._level != null) {
            // The level gives changed, blocked and stone cells as indexes into itemPositions,
            // which are stored here as cell coordinates.
            IList changes = this._level.GetChanges();
            foreach (int i in changes) {
                this.changedPositions.Add(new UnityEngine.Vector2( this.itemPositions[i].x, this.itemPositions[i].y));
            }
            IList blocked = this._level.GetBlocked();
            foreach (int i in blocked) {
                // A blocked cell starts blocked on every side that has a neighbour cell. On a 4 by
                // 4 field, column 1 row 1 gets right and top only, while column 2 row 2 gets all
                // four.
                Blocked block = new Blocked();
                block.x = (int)this.itemPositions[i].x;
                block.y = (int)this.itemPositions[i].y;
                block.left = block.x > 1;
                block.right = block.x < this.btnColumns;
                block.top = block.y < this.btnRows;
                block.bottom = block.y > 1;
                this.blockedPositions.Add(block);
            }
            IList stone = this._level.GetStone();
            foreach (int i in stone) {
                this.stonePositions.Add(new UnityEngine.Vector2( this.itemPositions[i].x, this.itemPositions[i].y));
            }

            this.levelItems = this._level.GetTiles();

            if (this.levelItems != null) {

                // Queue order decides which tile lands in which cell, so when the tutorial returns
                // false the level's own order is kept.
                if (Singleton<TutorialManager>.Instance.ReshuffleLevelTiles()) {
                    this.levelItems.Shuffle();	//random shuffle of items
                }

                // Fills at most one layer: on a 4 by 4 field the cursor reaches layer 2 after 16
                // calls. The loop also ends as soon as levelItems is empty, even if later changed
                // or stone cells are still unfilled.
                while (this.levelItems.Count > 0 && this.currLayer == 1) {
                    this.addItemToScene(true, true);
                }
            }

            this.SetVisibleItems();
            this.SetTexts();
        }
        Singleton<TutorialManager>.Instance.OnStartWindowGame(this);
        Logging.Log("[WindowGame] Init done");
        } catch {
            Logging.LogWarning("[WindowGame] Init dropped");
        }
    }
    //convert item position to item coordinates in scene
	public Vector3 GetItemPos(Vector3 pos){
		Vector3 res = new Vector3(
            -(this.btnColumns * this.btnWidth / 2) + (pos.x - 0.5f) * this.btnWidth,
            -(this.btnRows * this.btnHeight / 2) + (pos.y - 0.5f) * this.btnHeight,
            this.btnDepthInitial + pos.z * this.btnDepth
        );
        return res;
	}

	/// <summary>
	/// Places a tile at the cursor cell, then moves the cursor across columns, then rows, then
	/// layers.
	/// </summary>
	private GameItem addItemToScene(bool visible, bool selPoolData){
		GameItem res = this.addItemTo(this.currColumn, this.currRow, this.currLayer, visible, selPoolData);
        // The cursor advances even when addItemTo returns null, so an occupied cell or an empty
        // queue is skipped, not retried. After column btnColumns it wraps to the next row, and
        // after the last row to the next layer.
        this.currColumn++;
        if (this.currColumn > this.btnColumns) {
            this.currColumn = 1;
            this.currRow++;
            if (this.currRow > this.btnRows) {
                this.currRow = 1;
                this.currLayer++;
            }
        }
		return res;
	}
    //instantiate new item in scene
    private GameItem addItemTo(int column, int row, int layer, bool visible, bool selPoolData){
        // Row-major index into itemPositions; with 4 columns, column 3 of row 2 gives 1 * 4 + 2 =
        // 6.
        int index = (row - 1) * this.btnColumns + (column - 1);
        UnityEngine.Vector2 pos = this.itemPositions[index];
        UnityEngine.Vector3 vpos = new UnityEngine.Vector3(pos.x, pos.y, layer);
		return this.addItemTo(vpos, visible, selPoolData);
	}
	
	/// <summary>
	/// Creates a tile only if the prefab is set and no shown tile has the same column, row and
	/// layer. Ordinary cells also need queued data, while changed and stone cells do not.
	/// </summary>
	private GameItem addItemTo(UnityEngine.Vector3 pos, bool visible, bool selPoolData){
        if (this.gameButton == null) {
            Logging.LogWarning("[WindowGame] addItemTo empty gameButton prefab");
            return null;
        }

        GameItem exItem = this.ItemAtPos (pos);
        if (exItem != null) {
            return null;
        }
        bool changed = this.IsChangedPosition(pos);
        bool stone = this.IsStonePosition(pos);
        if (!changed && !stone) {
            if (this.levelItems == null || this.levelItems.Count <= 0) {
                return null;
            }
        }
        GameItem btn = (GameItem)Instantiate(this.gameButton);
        
		btn.Transform.parent = this.buttons;
		btn.Transform.localPosition = this.GetItemPos(pos);
		btn.Position = pos;
		// Changed cells fetch pool data only when selPoolData is true; RestoreLastHided passes
		// false and sets the data itself. Stone cells always fetch, and ordinary cells consume
		// levelItems[0].
		if (changed) {
			btn.Changed = true;
			if(selPoolData){
				btn.SetNextOnPool();
			}
		} else if (stone) {
			btn.Stone = true;
			btn.SetNextOnPool();
		} else {
			GameItemData data = this.levelItems[0];
			btn.Data = data;
			this.levelItems.Remove(data);
		}
		// Blocked sides and rotation are applied before the tile joins showedItems and is shown.
		this.RefreshBlocked(btn);
		PuzzleData puzzle = Game.Instance.CurrLevel;
		if (puzzle != null) {
			btn.Rotated = puzzle.PuzzleQuest.Rotated;
		}
		this.showedItems.Add(btn);
		if (visible) {
			btn.ShowItem();
		}
		return btn;
    }

	/// <summary>
	/// Matches on x and y only, so a listed cell applies to every layer at that position.
	/// </summary>
	private static bool InList (UnityEngine.Vector3 pos, ref List<UnityEngine.Vector2> list){
        foreach (UnityEngine.Vector2 vec in list) {
            if (vec.x == pos.x && vec.y == pos.y) {
				return true;
			}
		}
		return false;
		
	}
	
	/// <summary>
	/// Removes only the first match; the break also stops the enumeration right after the list
	/// changes.
	/// </summary>
	private static void RemoveOnList (UnityEngine.Vector3 pos, ref List<UnityEngine.Vector2> list){
		foreach (UnityEngine.Vector2 vec in list) {
			if (vec.x == pos.x && vec.y == pos.y) {
				list.Remove(vec);
				break;
			}
		}
	}

    private bool IsChangedPosition(UnityEngine.Vector3 pos){
		return WindowGame.InList(pos, ref this.changedPositions);
	}
	private void RemoveChangedPosition(UnityEngine.Vector3 pos){
		WindowGame.RemoveOnList(pos, ref this.changedPositions);
	}
	private void AddChangedPosition(UnityEngine.Vector3 pos){
		this.changedPositions.Add(new UnityEngine.Vector2(pos.x, pos.y));	
	}

	private bool IsStonePosition(UnityEngine.Vector3 pos){
		return WindowGame.InList(pos, ref this.stonePositions);
	}
	private void RemoveStonePosition(UnityEngine.Vector3 pos){
		WindowGame.RemoveOnList(pos, ref this.stonePositions);
	}
	private void AddStonePosition(UnityEngine.Vector3 pos){
		this.stonePositions.Add(new UnityEngine.Vector2(pos.x, pos.y));	
	}

    /// <summary>
    /// Outputs all false when the cell has no entry.
    /// </summary>
    private void IsBlockedPosition(UnityEngine.Vector3 pos, ref bool left, ref bool right, ref bool top, ref bool bottom){
        left = right = top = bottom = false;
        foreach (Blocked block in this.blockedPositions) {
            if (block.x == pos.x && block.y == pos.y) {
                left = block.left;
                right = block.right;
                top = block.top;
                bottom = block.bottom;
                break;
            }
        }
    }
    /// <summary>
    /// Clears one side of the entry at pos: 1 is right, 2 left, 3 bottom and 4 top. Any entry met
    /// in the scan with all four sides false is removed, and the scan stops there.
    /// </summary>
    private void RemoveInList(ref List<Blocked> list, UnityEngine.Vector3 pos, int direct)
    {
        for (int i = 0; i < list.Count; i++) {
            Blocked block = list[i];
            if (block.x == pos.x && block.y == pos.y) {
                if (direct == 1) {
                    block.right = false;
                }
                else if (direct == 2) {
                    block.left = false;
                }
                else if (direct == 3)
                {
                    block.bottom = false;
                }
                else if (direct == 4)
                {
                    block.top = false;
                }
            }
            if (!block.left && !block.right && !block.top && !block.bottom) {
                list.Remove(block);
                break;
            }
        }
    }
    /// <summary>
    /// Frees the neighbours of a matched cell. The cell to its left loses its right block, the one
    /// to its right its left block, the one below its top block and the one above its bottom block.
    /// pos is a copy, so the shifts leave the caller's value alone.
    /// </summary>
    private void RemoveBlockedPosition(UnityEngine.Vector3 pos)
    {
        pos.x--;
        RemoveInList(ref this.blockedPositions, pos, 1);
        pos.x += 2;
        RemoveInList(ref this.blockedPositions, pos, 2);
        pos.x--;
        pos.y--;
        RemoveInList(ref this.blockedPositions, pos, 4);
        pos.y += 2;
        RemoveInList(ref this.blockedPositions, pos, 3);
        pos.y--;
    }
    /// <summary>
    /// Recomputes Stone for every shown tile from stonePositions, so tiles on a removed stone cell
    /// lose the flag.
    /// </summary>
    private void RefreshStone()
    {
        foreach (GameItem item in this.showedItems)
        {
            this.RefreshStone(item);
        }
    }
    private void RefreshStone(GameItem item)
    {
        item.Stone = this.IsStonePosition(item.Position);
    }
    private void RefreshBlocked()
    {
        foreach (GameItem item in this.showedItems)
        {
            this.RefreshBlocked(item);
        }
    }
    /// <summary>
    /// Copies the cell's side flags into the tile; a cell without an entry becomes unblocked.
    /// </summary>
    private void RefreshBlocked(GameItem item)
    {
        bool left = false;
        bool right = false;
        bool top = false;
        bool bottom = false;
        this.IsBlockedPosition(item.Position, ref left, ref right, ref top, ref bottom);
        item.SetBlocked(left, right, top, bottom);
    }
    /// <summary>
    /// Rebuilds _to from Blocked.Copy results rather than the same entries, because RemoveInList
    /// edits entries in place and the snapshot must keep the old flags.
    /// </summary>
    private void SaveBlockedPositions(ref List<Blocked> _in, ref List<Blocked> _to)
    {
        _to.Clear();
        foreach (Blocked block in _in)
        {
            Blocked b = Blocked.Copy(block);
            _to.Add(b);
        }
    }

    /// <summary>
    /// Casts the coordinates to int and returns the first shown tile at that column, row and layer,
    /// or null.
    /// </summary>
    public GameItem ItemAtPos(UnityEngine.Vector3 pos){
		List<GameItem> items = this.ItemsAtPos((int)pos.x, (int)pos.y, (int)pos.z);
		if (items.Count > 0) {
			return items[0];
		}
		return null;
	}
    
	/// <summary>
	/// A layer of -1 matches any layer.
	/// </summary>
	private List<GameItem> ItemsAtPos(int col, int row, int lay=-1){
		List<GameItem> res = new List<GameItem>();
		foreach (GameItem item in this.showedItems) {
            if (col == item.Position.x) {
                if (row == item.Position.y) {
                    if (lay != -1) {
                        if (lay != item.Position.z) {
                            continue;
                        }
                    }
                    res.Add(item);
                }
            }
		}
		return res;
	}

	/// <summary>
	/// In each cell only the tiles on the highest occupied layer are Visible; with tiles on layers
	/// 1 and 2, only the layer 2 tile is.
	/// </summary>
	private void SetVisibleItems(){
		for (int col = 1; col <= this.btnColumns; col++) {
			for (int row = 1; row <= this.btnRows; row++) {
				List<GameItem> items = this.ItemsAtPos(col, row);
				float maxlayer = 0f;
				int count = items.Count;
				for(int i = 0; i < count; i++){
					if (i == 0 || items[i].Position.z > maxlayer) {
						maxlayer = items[i].Position.z;
					}
				}
				for(int i = 0; i < count; i++){
					items[i].Visible = items[i].Position.z == maxlayer;
				}
			}
		}
	}

    public void AddInfoText(string text, string text2, List<string> texts, Sprite pic1, Sprite pic2)
    {
        // Does nothing when windowHint is unassigned.
        if (windowHint != null)
        {
            windowHint.AddPage(text, text2, texts, pic1, pic2);
        }
    }

    public void SetItemsPair(GameItem item1, GameItem item2, List<string> properties, int points, bool magic)
    {
        // Ignored once the game is completed. Otherwise it scores the pair, shows the texts, then
        // updates cells and tiles in the order below.
        if (this.gameCompleated) return;
        Game.Instance.CurrLevel.addPair(points);
        this.lastPairPoints = points;

        if (magic)
        {
            Singleton<SoundEffectsHelper>.Instance.MakeSound(this.MagicTouchUseSound);
        }

        //add text effects
        if (this.textEffectGroup != null)
        {
            Destroy(this.textEffectGroup);
        }
        // With textEffectDelta -0.5, the points line sits at y 0, the first property at -1 and the
        // next at -1.5.
        this.textEffectGroup = new GameObject();
        Transform parent = this.textEffectGroup.transform;
        Destroy(this.textEffectGroup, this.textEffectGroupLifeTime);
        parent.position = this.textEffectParent.position;
        Vector3 spos = new Vector3(0, 0, 0);
        {
            string text = Singleton<TextManager>.Instance.GetText("pair_points", points.ToString(), string.Empty, string.Empty, string.Empty, string.Empty);
            Singleton<SpecialEffectsHelper>.Instance.InstantiateText(parent, this.textEffectProps, spos, text);
            spos.y += 2 * this.textEffectDelta;
        }
        foreach (string s in properties)
        {
            Singleton<SpecialEffectsHelper>.Instance.InstantiateText(parent, this.textEffect, spos, s);
            spos.y += this.textEffectDelta;
        }

        //remove changed, stone and blocked properties
        this.RemoveChangedPosition(item1.Position);
        // The matched cells stop being changed or stone before refills are added, so addItemTo
        // treats them as ordinary cells fed from levelItems.
        this.RemoveChangedPosition(item2.Position);
        this.RemoveStonePosition(item1.Position);
        this.RemoveStonePosition(item2.Position);
        // The snapshot is taken before the two removals so UndoMove can restore the sides.
        this.SaveBlockedPositions(ref this.blockedPositions, ref this.prevBlockedPositions);
        this.RemoveBlockedPosition(item1.Position);
        this.RemoveBlockedPosition(item2.Position);
        this.RefreshBlocked();
        Game.Instance.AvailableUndo = true;
        this.lastUsedStones.Clear();
        // OnSetItemPairTo still sees the old Stone flags because RefreshStone runs only
        // afterwards, and that is how matched stones are kept on the field.
        this.OnSetItemPairTo(item1, magic);
        this.OnSetItemPairTo(item2, magic);
        this.RefreshStone();
        foreach(GameItem item in this.showedItems){
            item.Flip();
        }
        this.SetVisibleItems();
        this.SetTexts();
        bool res = Singleton<TutorialManager>.Instance.OnAddPair();
        // The end check is skipped whenever the tutorial handles the pair. Otherwise, an empty
        // field or no matching visible pair completes the game and starts the end delay.
        if (!res)
        {
            //if not tutorial
            if (this.showedItems.Count == 0 || !this.haveSteps())
            {
                this.GameCompleated = true;
            }
        }
    }

    /// <summary>
    /// A non-stone tile leaves showedItems before addItemTo, since addItemTo refuses a cell still
    /// holding a shown tile on that layer; the old tile is then shifted by btnDepth in z. A stone
    /// stays shown and is only recorded for undo.
    /// </summary>
    private void OnSetItemPairTo(GameItem item, bool magic)
    {
        if (!item.Stone)
        {
            //if not stone - hide and add next
            this.showedItems.Remove(item);
            this.hidedItems.Add(item);
            this.addItemTo(item.Position, true, true);
            this.addDepth(item);
        }
        else
        {
            //else set stone on pool
            this.lastUsedStones.Add(item);
        }
        item.SetStateOnSelect(true, magic);
    }

    private void addDepth(GameItem item){
		Vector3 pos = item.Transform.position;
		pos.z -= this.btnDepth;
		item.Transform.position = pos;
	}
    //checing having steps on field
	public bool haveSteps(){
        // Tests every pair of visible tiles with compareObjects and returns true on the first
        // positive result; blocked tiles are not excluded.
        int count = this.showedItems.Count;
        for(int i = 0; i < count; i++) {
            GameItem item1 = this.showedItems[i];
            if (!item1.Visible) {
                continue;
            }
            for (int j = i + 1; j < count; j++) {
                GameItem item2 = this.showedItems[j];
                if (!item2.Visible) {
                    continue;
                }
                int dummy = 0;
                if (GameItem.compareObjects(item1.Data, item2.Data, null, ref dummy) > 0) {
                    return true;
                }
            }
        }
		return false;
	}
	
	/// <summary>
	/// Counts tiles that are visible and not blocked, and returns true when at least two remain.
	/// For example, 5 shown with 2 hidden and 1 blocked leaves 2.
	/// </summary>
	public bool LastMoves(){
		int count = this.showedItems.Count;
		int available = count;
		for (int i = 0; i < count; i++) {
			GameItem item = this.showedItems[i];
			if(!item.Visible || item.Blocked){
                available--;
			}
		}
		return available > 1;
	}

	//when game is over - wait and show end level window
	IEnumerator WaitLoseWindow(){
		// Waits one second, then opens the win window if the puzzle reports Complete and the lose
		// window otherwise.
		yield return new WaitForSeconds(1f);
		this.showWindowEndLevel();
	}
	//show lose or win window
	void showWindowEndLevel(){
		PuzzleData puzzle = Game.Instance.CurrLevel;
		if (puzzle.Complete()) {
			LastWindowBehavior<WindowWin>.Last().showWindow();
		} else {
			LastWindowBehavior<WindowLose>.Last().showWindow();
		}
	}

	//set texts in Labels on Game Window
    public void SetTexts()
    {
        // Each label is optional. ForSteps switches the score prefix to m_ and the stars to moves
        // plus additional moves; otherwise the stars show the score.
        PuzzleData puzzle = Game.Instance.CurrLevel;
        if (puzzle == null)
        {
            return;
        }
        if (this.title != null)
        {
            this.title.SetText(puzzle.StageNumber.ToString(), puzzle.PuzzleNumber.ToString(), string.Empty);
        }
        if (this.pair != null) {
            this.pair.SetText(puzzle.GetPairsProgress(), string.Empty, string.Empty);
		}
		if (this.score != null) {
			this.score.SetText(puzzle.GetScoreProgress(), string.Empty, string.Empty);
        }
        if (this.tiles != null)
        {
            this.tiles.SetText(this.GetTilesProgress(), string.Empty, string.Empty);
        }
        if (this.scoreTitle != null)
        {
            this.scoreTitle.SetPrefix(puzzle.PuzzleQuest.ForSteps ? "m_" : "s_", string.Empty, string.Empty, string.Empty);
        }
        if (puzzle.PuzzleQuest.ForSteps)
        {
            progressStars.SetValue(puzzle.MovesCount, puzzle.AdditionalMoves);
        }
        else
        {
            progressStars.SetValue(puzzle.ScoreCount, 0);
        }
    }

	public int TilesLast(){
		// Shown tiles plus queued data; a null queue counts as empty.
		return this.showedItems.Count + (this.levelItems == null ? 0 : this.levelItems.Count);
	}
	/// <summary>
	/// Sorted, comma-separated IDs of shown and queued tiles; IDs 5, 2 and 9 give 2,5,9.
	/// </summary>
	public string LastIDs(){
		List<int> ints = new List<int>();
		foreach (GameItem item in this.showedItems) {
			ints.Add(item.Data.ID);
		}
		foreach (GameItemData item in this.levelItems) {
			ints.Add(item.ID);
		}
		ints.Sort();
		string res = string.Empty;
		foreach (int i in ints) {
			if(!res.Equals(string.Empty)){
				res += ",";
			}
			res += i.ToString();
		}
		return res;
	}

    /// <summary>
    /// Remaining over total, where total adds the matched tiles: 10 shown, 6 queued and 4 matched
    /// give 16/20.
    /// </summary>
    public string GetTilesProgress()
    {
        int last = this.TilesLast();
        int all = last + this.hidedItems.Count;
        return last.ToString() + "/" + all.ToString();
    }
	
	public GameItem GetTileByName(string Name){
		foreach (GameItem item in this.showedItems) {
			if (item.Data.Name.Equals(Name)) {
				return item;
			}
		}
		return null;
	}
    
	/// <summary>
	/// Tiles without data are skipped; an ID of -1 with no match returns the first shown tile.
	/// </summary>
	public GameItem GetTileByID(int ID){
        foreach (GameItem item in this.showedItems)
        {
            if (item.Data != null && item.Data.ID == ID)
            {
                return item;
            }
        }
        if (ID == -1 && this.showedItems.Count > 0)
        {
            return this.showedItems[0];
        }
		return null;
	}

    /// <summary>
    /// extra wins when both flags are true; with neither, only waitItems is stored. Exceptions
    /// while starting the effect or coroutine are logged and dropped.
    /// </summary>
    public void ReplaceTiles(List<GameItemData> items, bool extra, bool reshuffle)
    {
        try{
        this.waitItems = items;
        if (extra)
        {
            Singleton<SpecialEffectsHelper>.Instance.instantiateParticle(this.ExtraTilesEffect, this.transform.position, this.ExtraTilesEffectDepth);
            this.StartCoroutine("ExtraWaitReplase");
        } else if (reshuffle)
        {
            Singleton<SpecialEffectsHelper>.Instance.instantiateParticle(this.ReshuffleEffect, this.transform.position, this.ReshuffleEffectDepth);
            this.StartCoroutine("ReshuffleWaitReplase");
        }
        } catch {
            Logging.LogWarning("[WindowGame] ReplaceTiles dropped");
        }
    }

    /// <summary>
    /// Drops from waitItems one entry per shown tile with a matching ID, so tiles already on the
    /// field are not placed twice, then fills the free cells after one second.
    /// </summary>
    IEnumerator ExtraWaitReplase()
    {
        Singleton<SoundEffectsHelper>.Instance.MakeSound(this.ExtraTilesUseSound);
        //find removed item and remove
        foreach (GameItem item in this.showedItems) {
            foreach (GameItemData itemData in this.waitItems) {
                if (item.Data.ID.Equals(itemData.ID)) {
                    this.waitItems.Remove(itemData);
                    break;
                }
            }
        }
        yield return new WaitForSeconds(1f);
        Singleton<SoundEffectsHelper>.Instance.MakeSound(this.ExtraTilesRelizeSound);
        this.ReplaceTilesRelize(this.waitItems, false);
    }

    /// <summary>
    /// Destroys every shown tile with a fade, waits 0.7 seconds, then lays the whole list out again
    /// hidden and chained.
    /// </summary>
    IEnumerator ReshuffleWaitReplase()
    {
        Singleton<SoundEffectsHelper>.Instance.MakeSound(this.ReshuffleUseSound);
        this.destroyAllTiles(true);
        yield return new WaitForSeconds(0.7f);
        Singleton<SoundEffectsHelper>.Instance.MakeSound(this.ReshuffleRelizeSound);
        this.ReplaceTilesRelize(this.waitItems, true);
    }

    /// <summary>
    /// Also clears GameItem.Selected, since the selected tile may be among those destroyed.
    /// </summary>
    protected void destroyAllTiles(bool alpha)
    {
        foreach (GameItem item in this.showedItems)
        {
            if (alpha)
            {
                item.AlphaDestroy();
            }
            item.AnimatedDestroy();
        }
        this.showedItems.Clear();
        GameItem.Selected = null;
    }

    /// <summary>
    /// Takes the given list as the new queue and shuffles it in place, then refills layer 1 from
    /// cell 1,1. Cells that still hold a shown tile are skipped, which is how the extra-tiles path
    /// keeps existing tiles.
    /// </summary>
    protected void ReplaceTilesRelize(List<GameItemData> items, bool withOffset)
    {
        this.levelItems = items;
        this.levelItems.Shuffle();
        this.currRow = 1;
        this.currColumn = 1;
        this.currLayer = 1;
        while (this.levelItems.Count > 0 && this.currLayer == 1)
        {
            this.addItemToScene(!withOffset, true);
        }
        if (withOffset)
        {
            // Here the tiles were created hidden. Only the first is shown directly, and each
            // earlier tile gets the following one as NextItem, linking them in creation order.
            int count = this.showedItems.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                if (i == 0)
                {
                    this.showedItems[i].ShowItem();
                }
                if (i < count - 1)
                {
                    this.showedItems[i].NextItem = this.showedItems[i + 1];
                }
            }
        }
        this.SetVisibleItems();
        this.SetTexts();
        Game.Instance.ReplaseTiles = false;
    }

    /// <summary>
    /// Returns the live queue, not a copy.
    /// </summary>
    public List<GameItemData> NotAddedItems(){
		return this.levelItems;
	}
	
	public List<object> GetTilesData(){
		List<object> list = new List<object>();
		foreach (GameItem item in this.showedItems) {
			list.Add(item.GetInitialData());
		}
		return list;
	}

    //check if full - no place for adding new items
	public bool FullField(){
		// Full when queued data plus all shown tiles, changed and stone included, reach the cell
		// count, for example 16 on a 4 by 4 field.
		int itemsCount = this.btnRows * this.btnColumns;
		return this.CurrentLastItems(true, true).Count >= itemsCount;
	}

    /// <summary>
    /// Queued data first, then the data of shown tiles, leaving out changed and stone tiles unless
    /// requested.
    /// </summary>
    public List<GameItemData> CurrentLastItems(bool withChanged = false, bool withStone = false){
        List<GameItemData> res = new List<GameItemData>();
        if (this.levelItems != null) {
            foreach(GameItemData item in this.levelItems){
                res.Add(item);
            }
        }
        if (this.showedItems != null) {
            foreach (GameItem item in this.showedItems) {
                if (withChanged || !item.Changed) {
                    if (withStone || !item.Stone) {
                        res.Add(item.Data);
                    }
                }
            }
        }
        return res;
	}

    public void ReturnToPool(){
        if (this.showedItems != null) {
            foreach (GameItem item in this.showedItems) {
                item.ReturnToPool();
            }
        }
    }

    /// <summary>
    /// Removes the most recently added shown tile and puts its data back at the front of levelItems
    /// unless it is a changed tile.
    /// </summary>
    private void HideLastShowed(){
		GameItem item = this.showedItems[this.showedItems.Count - 1];
		this.showedItems.Remove(item);
        item.AlphaDestroy();
		item.AnimatedDestroy();
		if (!item.Changed) {
			this.levelItems.Insert(0, item.Data);
		}
	}
	/// <summary>
	/// Pops the latest matched tile and re-creates it at its position. Ordinary data is reinserted
	/// at the front of levelItems so addItemTo takes it back. A changed cell is re-registered, and
	/// its new tile is returned to the pool before getting the old data.
	/// </summary>
	private GameItemData RestoreLastHided(){
		GameItem item = this.hidedItems[this.hidedItems.Count - 1];
		this.hidedItems.Remove(item);
		if (item.Changed) {
			this.AddChangedPosition(item.Position);
		} else {
			this.levelItems.Insert(0, item.Data);
		}
		GameItem btn = this.addItemTo(item.Position, true, false);
		if (item.Changed) {
			btn.ReturnToPool();
			btn.Data = item.Data;
		}
		return item.Data;
	}

    /// <summary>
    /// Reverses only the latest pair, since lastPairPoints, lastUsedStones and prevBlockedPositions
    /// hold just that pair's state.
    /// </summary>
    public void UndoMove()
    {
        LevelData level = Game.Instance.GetLevelData();
        if (level == null)
        {
            return;
        }
        this.AbortSelection();
        
		GameItemData stone1 = null;
		GameItemData stone2 = null;
		// Matched stones never left the field, so their cells only need to become stone again and
		// count as already restored.
		if (this.lastUsedStones.Count > 0) {
			stone1 = this.lastUsedStones[0].Data;
			this.AddStonePosition(this.lastUsedStones[0].Position);
		}
		if (this.lastUsedStones.Count > 1) {
			stone2 = this.lastUsedStones[1].Data;
			this.AddStonePosition(this.lastUsedStones[1].Position);
		}

		// When FullField holds, one last-added tile is removed for each matched tile that was not
		// a stone.
		if(this.FullField()){
			if (stone1 == null) {
			    this.HideLastShowed();
			}
			if (stone2 == null) {
			    this.HideLastShowed();
			}
		}
		for(int i = this.showedItems.Count - 1; i >= 0; i--){
			GameItem item = this.showedItems[i];
            if (item.Changed)
            {
                item.SetPreviousData();
            }
		}
		// Non-stone matches come back from hidedItems in reverse match order.
		if (stone1 == null) {
		    stone1 = this.RestoreLastHided();
        }
		if (stone2 == null) {
		    stone2 = this.RestoreLastHided();
        }
        int points = this.lastPairPoints;

        // Points and one move are taken back, then the saved blocked sides replace the current
        // ones.
        Game.Instance.CurrLevel.removePair(points);
        Game.Instance.CurrLevel.MovesCount--;

        this.SaveBlockedPositions(ref this.prevBlockedPositions, ref this.blockedPositions);
        this.RefreshBlocked();
        this.RefreshStone();

        List<string> texts = new List<string>();
        texts.Add(Singleton<TextManager>.Instance.GetText("tile_undo_1", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty));
        texts.Add(Singleton<TextManager>.Instance.GetText("tile_undo_2", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty));
        this.AddInfoText(string.Empty, string.Empty, texts, null, null);

        this.SetVisibleItems();
		this.SetTexts();
	}

	/// <summary>
	/// Cancels selection on every shown tile and drops pending selection requests.
	/// </summary>
	public void AbortSelection(){
		foreach (GameItem item in this.showedItems) {
			item.AbortSelection();
		}
		GameItem.Selected = null;
		this.selectQueue.Clear();
	}
	protected List<GameItem> selectQueue = new List<GameItem>();
	/// <summary>
	/// Duplicate requests are ignored.
	/// </summary>
	public void AddItemToSelectQueue(GameItem item){
		if (!this.selectQueue.Contains(item)) {
			this.selectQueue.Add(item);
		}
	}
	public override void Update ()
	{
		base.Update ();
		// Handles one queued selection per frame, oldest first.
		if (this.selectQueue.Count > 0) {
			GameItem item1 = this.selectQueue[0];
			item1.SelectItemRelize();
			this.selectQueue.Remove(item1);
		}
	}
	
	/// <summary>
	/// Logs a restart event and reloads the current puzzle; without a puzzle nothing happens.
	/// </summary>
	[SignalAttribute]
    void restartGame()
    {
		PuzzleData puzzle = Game.Instance.CurrLevel;
		if(puzzle != null){
			AnalyticsHelper.Event(this.name, "restart", puzzle.ID, 0);
			Game.Instance.CurrLevel.loadLevel(true);
		}
	}

	public override bool TopWindow ()
	{
		return true;
	}
	
	public override string TrackName ()
	{
		// Window level followed by the puzzle ID, or by nothing when no puzzle is loaded.
		PuzzleData puzzle = Game.Instance.CurrLevel;
		return "Window level " + (puzzle != null ? puzzle.ID : string.Empty);
	}
	
	void OnApplicationQuit(){
		// Reports an out event for the current level when the application quits.
		if(Game.Instance && Game.Instance.CurrLevel != null){
			Game.Instance.CurrLevel.TrackEvents("out");
		}
	}
}
