/*
 * Holds the state of a puzzle session and drives the loading of levels: the current level, the
 * replay flag, boost toggles and per-run boost counters. LoadGame spends a life, shows the loading
 * scene, records the attempt and requests the level's tiles. GetTiles builds a LevelData whose
 * callback, onLoadDone, starts WaitRunGame; that coroutine resets the boost state and opens the
 * main game scene after two seconds. UseBoost spends boost stock held in SaveManager and acts on
 * the last WindowGame; Extra Tiles needs a second request, which GetExtraTiles handles. A failed
 * response is retried after one second through Invoke, and the RefreshShop coroutine started in
 * Awake keeps rescheduling itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Soomla.Store;


public class Game : Singleton<Game> {
	public delegate void AttrChanged(); //attributes changed
	/// <summary>
	/// Raised every time MagicTouch is assigned, even with an unchanged value, and always through
	/// callOnMagicTouchChanged.
	/// </summary>
	public static event AttrChanged OnMagicTouchChanged; //events

	private LevelData _levelData;

	/// <summary>
	/// Set true when UseBoost spends a Magic Touch charge and false when a second press refunds it;
	/// WaitRunGame resets it.
	/// </summary>
	private bool         magicTouch;
	/// <summary>
	/// While true, UseBoost refuses every boost. Extra Tiles and X-ray set it when they start
	/// replacing tiles, and WaitRunGame resets it.
	/// </summary>
	private bool        replaseTiles;
	
	/// <summary>
	/// Gate for the Undo boost. Extra Tiles, X-ray and Undo itself clear it, so an Undo is refused
	/// until other code sets it true again.
	/// </summary>
	private bool     availableUndo;

	/// <summary>
	/// The four counters count boosts used in the current run and go back to zero in WaitRunGame.
	/// usedMagicTouch also goes down when an armed Magic Touch is refunded.
	/// </summary>
	private int          usedMagicTouch;
	private int          usedExtraTiles;
	private int          usedXRay;
	private int          usedUndoMove;

	private PuzzleData          currLevel;
	private PuzzleData     nextData;
	private PuzzleData     lastData;
	private PuzzleData     lastAvailable;

    private bool        initialLogined;
    /// <summary>
    /// Static so that the static OnReplay can read it without an instance. LoadGame sets it and
    /// ToDefault clears it.
    /// </summary>
    private static bool    onReplay = false; //режим запуска уровня

	protected Game () {
	}

	/// <summary>
	/// Starts the shop balance loop as soon as the singleton is created.
	/// </summary>
	void Awake () {
        StartRefreshShop();
	}

    public void Prepare() {

    }

	/// <summary>
	/// An exception thrown by any handler is logged rather than passed to whoever set MagicTouch.
	/// Handlers later in the multicast list do not run after a throw.
	/// </summary>
	void callOnMagicTouchChanged() {
        try {
		    if (OnMagicTouchChanged != null) {
		    	OnMagicTouchChanged();
		    }
        }
        catch {
            Logging.LogWarning("[Game] callOnMagicTouchChanged dropped");
        }
	}

    /// <summary>
    /// Clears only the level and navigation references and the replay flag; boost flags and
    /// counters keep their values.
    /// </summary>
    public void ToDefault() {
        currLevel = null;
        onReplay = false;

        nextData = null;
        lastData = null;
        lastAvailable = null;
    }

	public LevelData GetLevelData() {
		return _levelData;
	}

	public bool MagicTouch {
		get {
			return magicTouch;
		}
		set {
			magicTouch = value;
			callOnMagicTouchChanged();
		}
	}

	public bool ReplaseTiles {
		get {
			return replaseTiles;
		}
		set {
			replaseTiles = value;
		}
	}

	public bool AvailableUndo {
		get {
			return availableUndo;
		}
		set {
			availableUndo = value;
		}
	}

	public int UsedMagicTouch {
		get {
			return usedMagicTouch;
		}
	}

	public int UsedExtraTiles {
		get {
			return usedExtraTiles;
		}
	}

	public int UsedXRay {
		get {
			return usedXRay;
		}
	}

	public int UsedUndoMove {
		get {
			return usedUndoMove;
		}
    }

    /// <summary>
    /// Returns true only when boost state actually changed. It needs a live WindowGame and refuses
    /// while a tile replacement is pending. An unknown name falls through to false, and any
    /// exception is logged and returns false.
    /// </summary>
    public bool UseBoost(string BoostName) {
        try {
            WindowGame window = LastWindowBehavior<WindowGame>.Last();
            if (window == null) {
                return false;
            }

            if (ReplaseTiles) return false;

            switch (BoostName) {
                case "MagicTouch":
                    // Magic Touch works as a toggle. With stock 3, one press arms it and leaves
                    // stock 2; a second press refunds the charge, giving stock 3 and disarmed
                    // again.
                    if (MagicTouch) {
                        Singleton<SaveManager>.Instance.MagicTouch ++;
                        usedMagicTouch --;
                        MagicTouch = false;
                        return true;
                    }

                    if (Singleton<SaveManager>.Instance.MagicTouch > 0) {
                        Singleton<SaveManager>.Instance.MagicTouch --;
                        usedMagicTouch ++;
                        MagicTouch = true;
                        return true;
                    }
                    break;

                case "ExtraTiles":
                    // Extra Tiles is refused when the field is already full; no stock is spent.
                    if (window.FullField()) {
                        return false;
                    }
                    if (Singleton<SaveManager>.Instance.ExtraTiles > 0) {
                        Singleton<SaveManager>.Instance.ExtraTiles --;
                        // ReplaseTiles is set before the request goes out, so any boost call is
                        // refused while the server reply is pending. Undo is disabled because the
                        // board is being rebuilt.
                        ReplaseTiles = true;
                        AvailableUndo = false;
                        usedExtraTiles ++;
                        RequestExtraTiles();
                        return true;
                    }
                    break;

                case "Xray":
                    // X-ray only runs when the window still has items not yet added. Unlike Extra
                    // Tiles it works locally, with no server request.
                    if (window.NotAddedItems().Count <= 0) {
                        return false;
                    }
                    if (Singleton<SaveManager>.Instance.XrayVision > 0) {
                        Singleton<SaveManager>.Instance.XrayVision --;
                        ReplaseTiles = true;
                        AvailableUndo = false;
                        usedXRay ++;
                        window.ReturnToPool();
                        window.ReplaceTiles(window.CurrentLastItems(), false, true);
                        return true;
                    }
                    break;
                    
                case "Undo":
                    // Undo needs AvailableUndo and clears it, so two Undos in a row are refused
                    // until something re-enables it.
                    if (!AvailableUndo) {
                        return false;
                    }
                    if (Singleton<SaveManager>.Instance.UndoMove > 0) {
                        Singleton<SaveManager>.Instance.UndoMove --;
                        AvailableUndo = false;
                        usedUndoMove ++;
                        
                        window.UndoMove();
                        return true;
                    }
                    break;
            }

            return false;
        }
        catch{
            Logging.LogWarning("[Game] UseBoost dropped");
            return false;
        }
	}

	/// <summary>
	/// Reads the stock straight from SaveManager ("Xray" maps to XrayVision and "Undo" to
	/// UndoMove). The default empty name or an unknown name gives 0.
	/// </summary>
	public int GetBoostCount(string BoostName = "") {
		switch (BoostName) {
		case "MagicTouch":
			return Singleton<SaveManager>.Instance.MagicTouch;
		case "ExtraTiles":
			return Singleton<SaveManager>.Instance.ExtraTiles;
		case "Xray":
			return Singleton<SaveManager>.Instance.XrayVision;
		case "Undo":
			return Singleton<SaveManager>.Instance.UndoMove;
		default:
			return 0;
		}
	}

	/// <summary>
	/// With at least one life the steps run in this order: transition, spend a life, store the
	/// level and replay flag, record the attempt, request tiles, then send the analytics event.
	/// currLevel must be set before RequestTiles because the request path is built from it. With no
	/// lives, the level is handed to WindowNoLives and no other state changes.
	/// </summary>
	public void LoadGame(PuzzleData level, bool replay) {
        try {
            if (Singleton<SaveManager>.Instance.GetLives() > 0) {
                loadingTransition();

                Singleton<SaveManager>.Instance.DecLives(); 

                currLevel = level;
                onReplay = replay;

                //записываем факт попытки пройти уровень
                Singleton<SaveManager>.Instance.AddPlayed(currLevel.ID);

                RequestTiles();

                if (replay) {
                    level.TrackEvents("replay");
                }
                else {
                    level.TrackEvents("play");
                }
            }
            else {
                WindowNoLives.Last().SetPuzzle(level);
            }
        }
        catch{
            Logging.LogWarning("[Game] LoadGame dropped");
        }
	}

	private void RequestTiles() {
		// Cleared so that GetLevelData returns null while the request is in flight.
		_levelData = null;

		// The path is made of puzzle number, stage number, language and the Special value. For
		// example, puzzle 3, stage 2 and language "en" give "/levels/3/2/en/" followed by
		// Special's ToString.
		string access = string.Format ("/levels/{0}/{1}/{2}/{3}", 
			currLevel.PuzzleNumber.ToString(), 
			currLevel.StageNumber.ToString (),
            Singleton<SaveManager>.Instance.Language,
			currLevel.PuzzleQuest.Special.ToString());

		Singleton<NetworkHelper>.Instance.SendRequest(access, GetTiles, false, null);
	}

	/// <summary>
	/// A missing "tiles" key leaves tilesData null, while every other missing key gives an empty
	/// list. A value that is not a List&lt;object&gt; becomes null through the "as" cast. On any
	/// exception a dropped request is counted and RequestTiles is invoked again by name after 1
	/// second, so renaming RequestTiles silently stops the retry.
	/// </summary>
	public void GetTiles(Dictionary<string, object> data) {
        Logging.Log("[Game] GetTiles");
        try {
            List<object> tilesData = null;
            if (data.ContainsKey("tiles")) {
                tilesData = data["tiles"] as List<object>;
            }

            List<object> lpoolData = new List<object>();
            if (data.ContainsKey("pool1")) {
                lpoolData = data["pool1"] as List<object>;
            }

            List<object> changesData = new List<object>();
            if (data.ContainsKey("changes")) {
                changesData = data["changes"] as List<object>;
            }

            List<object> blockedData = new List<object>();
            if (data.ContainsKey("blocked")) {
                blockedData = data["blocked"] as List<object>;
            }

            List<object> lunderData = new List<object>();
            if (data.ContainsKey("pool2")) {
                lunderData = data["pool2"] as List<object>;
            }

            List<object> stoneData = new List<object>();
            if (data.ContainsKey("stone")) {
                stoneData = data["stone"] as List<object>;
            }

            // The game scene starts only when LevelData calls onLoadDone; this method only builds
            // the data.
            _levelData = new LevelData(tilesData, lpoolData, changesData, blockedData, 
                                       lunderData, stoneData,
                                       onLoadDone);
        }
        catch {
            Logging.LogWarning("[Game] GetTiles dropped");
            Singleton<StatInformer>.Instance.RequestsDropped ++;
            Invoke("RequestTiles", 1);
        }
	}

	/// <summary>
	/// Starts the coroutine by name, so the string must match WaitRunGame.
	/// </summary>
	public void onLoadDone() {
        StartCoroutine("WaitRunGame");
	}

    IEnumerator WaitRunGame() {
        // Waits two seconds, then resets the boost flags and counters for the new run before
        // switching scenes.
        yield return new WaitForSeconds(2);

        MagicTouch = false;
        ReplaseTiles = false;

        AvailableUndo = false;

        usedMagicTouch = 0;
        usedExtraTiles = 0;
        usedXRay = 0;
        usedUndoMove = 0;
        
        // Passes false so the image and network callback caches survive the switch into the main
        // game.
        LoadLevel("WIC_MainGame",false);
    }

	/// <summary>
	/// Posts the current tiles of the last WindowGame together with the player's group, to the
	/// boost path built from the same level fields as RequestTiles.
	/// </summary>
	private void RequestExtraTiles() {
        Dictionary<string, object> PostData = new Dictionary<string, object>();
        PostData["tiles"] = LastWindowBehavior<WindowGame>.Last().GetTilesData();
        PostData["group"] = Singleton<SaveManager>.Instance.Group;

        string access = string.Format("/boost/{0}/{1}/extra/{2}/{3}",
			currLevel.PuzzleNumber.ToString(), 
			currLevel.StageNumber.ToString (),
			Singleton<SaveManager>.Instance.Language,
			currLevel.PuzzleQuest.Special.ToString());
		
		Singleton<NetworkHelper>.Instance.SendRequest (access, GetExtraTiles, true, PostData);
	}

	/// <summary>
	/// Converts the returned tiles with the _levelData built by GetTiles, so it depends on that
	/// earlier load. A reply without "tiles" triggers an immediate new request, an exception
	/// triggers a retry after one second, and the new tiles are dropped if no WindowGame exists.
	/// </summary>
	public void GetExtraTiles(Dictionary<string, object> data) {
        try {
            if (data.ContainsKey("tiles")) {
                Logging.Log("[Game] GetExtraTiles finded key tiles");
                List<object> tilesData = data["tiles"] as List<object>;

                List<GameItemData> newItemsData = _levelData.LoadTilesData(tilesData, null);

                if (LastWindowBehavior<WindowGame>.Last() != null) {
                    LastWindowBehavior<WindowGame>.Last().ReplaceTiles(newItemsData, true, false);
                }
            }
            else {
                Logging.LogWarning("[Game] GetExtraTiles not contain tiles");
                RequestExtraTiles();
            }
        }
        catch {
            Logging.LogWarning("GetExtraTiles() dropped");
            Singleton<StatInformer>.Instance.RequestsDropped ++;
            Invoke ("RequestExtraTiles", 1);
        }
	}

	public PuzzleData CurrLevel {
		get {
			return currLevel;
		}
	}

	/// <summary>
	/// Empty string when no level is current, otherwise the current level's ID.
	/// </summary>
	public static string StrLevel {
		get {
			string res = string.Empty;
			if (Game.Instance.CurrLevel != null) {
				res = Game.Instance.CurrLevel.ID;
			}
			return res;
		}
	}

	public static bool OnReplay {
		get {
			return onReplay;
		}
	}

	public PuzzleData NextTo {
		get {
			return nextData;
		}
		set {
            nextData = value;
		}
	}

	public PuzzleData LastOpen {
		get {
			return lastData;
		}
		set {
			lastData = value;
		}
	}

	public PuzzleData LastAvailable {
		get {
			return lastAvailable;
		}
		set {
			lastAvailable = value;
		}
    }

    /// <summary>
    /// Hides the shadow mask, locks the auto-show of the help-friends window, clears both callback
    /// caches when clearCash is true (the default), then hands the scene name to SceneLoader.
    /// </summary>
    public static void LoadLevel(string level, bool clearCash = true)
    {
        try {
            Singleton <ShadowMask>.Instance.SetVisibleMask (null, false, 0);

            WindowHelpYourFriends.ChangeLockAutoShow (true);

            if (clearCash) {
                Singleton <ImageCache>.Instance.ClearCallbackCache ();
                Singleton <NetworkCache>.Instance.ClearCallbackCache ();
            }
            Singleton <SceneLoader>.Instance.LoadLevel (level); 
        }
        catch {
            Logging.LogWarning("[Game] LoadLevel dropped");
        }
    }

    /// <summary>
    /// Runs before a life is spent in LoadGame. It hides the mask, the tutorial UI and all loader
    /// content, then shows the loading hint scene with a banner.
    /// </summary>
    public void loadingTransition() {
        WindowHelpYourFriends.ChangeLockAutoShow(true);

        Singleton<ShadowMask>.Instance.SetVisibleMask(null, false, 0);
        Singleton<TutorialManager>.Instance.DeactivateUI();
        Singleton<SceneLoader>.Instance.HideAll();

        LoadingScene();
    }

    public void LoadingScene() {
        Singleton<AdMobHelper>.Instance.ShowBannerAds();
        SceneObjects.Last().SetScene("WIC_LoadingHint");
    } 
	
	public bool InitialLogined {
		get {
            bool useFilter = true;
            if (useFilter) {
			    return initialLogined;
            }
            else {
                return true;
            }
		}
		set {
			initialLogined = value;
		}
    }

    /// <summary>
    /// Stopping by name first keeps only one RefreshShop loop running, however many times this is
    /// called.
    /// </summary>
    public void StartRefreshShop() {
        StopCoroutine("RefreshShop");
        StartCoroutine("RefreshShop");
    }

    /// <summary>
    /// Chooses the wait before waiting: 6 seconds, or 1.5 seconds while the discount offer or the
    /// shop window is shown. It then passes every currency with a positive store balance to the
    /// shop window's Take and starts itself again. An exception restarts the loop through
    /// StartRefreshShop.
    /// </summary>
    IEnumerator RefreshShop() {
        float time = 6;
        // Uses Unity's object-to-bool conversion, so a missing or destroyed window counts as
        // false.
        if ((LastWindowBehavior<WindowOfferDiscount>.Last() && LastWindowBehavior<WindowOfferDiscount>.Last().IsShowed) ||
            (LastWindowBehavior<WindowShop>.Last() && LastWindowBehavior<WindowShop>.Last().IsShowed)) {
            time = 1.5f;
        }
        yield return new WaitForSeconds(time);
        
        try {
            if (LastWindowBehavior<WindowShop>.Last()) {
                VirtualCurrency[] currs = Singleton<StoreHelper>.Instance.GetCurrencies();
                foreach (VirtualCurrency vc in currs) {
                    int count = StoreInventory.GetItemBalance(vc.ID);
                    if (count > 0) {
                        LastWindowBehavior<WindowShop>.Last().Take(count, vc);
                    }
                }
            }

            StartCoroutine("RefreshShop");
        }
        catch(System.Exception e) {
            Logging.LogWarning("[WindowShop] RefreshShop dropped\n"+e.StackTrace);
            StartRefreshShop();
        }
    }
}
