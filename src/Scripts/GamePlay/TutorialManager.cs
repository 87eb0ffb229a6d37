/*
 * Drives a saved, linear tutorial. A single integer step is stored in SaveManager and goes up by
 * one whenever a game callback sees the step it expects. Those callbacks are window starts, cat
 * clicks or disappearances, tile selection, item scaling, pair adds, boost use, puzzle opening and
 * rules hiding. Each handler places a shared mask, arrow and cat overlay (created in Awake) over
 * the relevant object, sets their animator flags through SetActiveUI, shows localized cat text,
 * then calls NextStep. Objects moved forward for highlighting are put back by AbortObjDepth, and
 * timed steps finish in the Wait coroutine. AfterLoad rewinds a half-finished block to its first
 * step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialManager : Singleton< TutorialManager >
{
	// RULES_BOX
	public const int StepRulesShow = 0;
	public const int StepRulesHide = 1;

	public const int StepPuzzleOneArrow = 2;
	public const int StepPuzzleOneOpen = 3;
	
	// LEVEL_1
	public const string StepLevel1Level = "1_1";
	public const int StepLevel1Tile1 = 4;
	/// <summary>
	/// A tile ID passed to GetTileByID and compared with GameItem.Data.ID, not a step value.
	/// </summary>
	public const int StepLevel1Tile1ID = 64;
	public const int StepLevel1Tile2 = 5;
	public const int StepLevel1Tile2ID = 148;
	public const int StepLevel1TileLast1 = 6;
	public const int StepLevel1TileLast2 = 7;

	// LEVEL_2
	public const string StepLevel2Level = "1_2";
	public const int StepLevel2Step1 = 8;
	/// <summary>
	/// Used as a tile ID in level 2 and also as a wildcard. When OnSelectGameItem expects this
	/// value, it accepts any selected item.
	/// </summary>
	public const int StepLevel2TileID = -1;
	public const int StepLevel2Step2 = 9;

	// LEVEL_3
	public const int StepLevel3StepBoosts = 1;
	public const int StepLevel3Step1 = 10;
	public const int StepLevel3Step2 = 11;
	public const int StepLevel3Step3 = 12;

	// LEVEL_6
	public const int StepLevel6Step1 = 13;
	public const int StepLevel6Step2 = 14;

	// LEVEL_11
	public const int StepLevel11StepBoosts = 1;
	public const int StepLevel11Step1 = 15;
	public const int StepLevel11Step2 = 16;
	public const int StepLevel11Step3 = 17;
	public const int StepLevel11Step4 = 18;

	// LEVEL_12
	public const int StepLevel12StepBoosts = 2;
	/// <summary>
	/// Threshold for OnAddPair: the level-12 block starts once TilesLast() reports this many tiles
	/// or fewer.
	/// </summary>
	public const int StepLevel12Tiles = 4;
	public const int StepLevel12Step1 = 19;
	public const int StepLevel12Step2 = 20;
	public const int StepLevel12Step3 = 21;
	public const int StepLevel12Step4 = 22;
	
	// LEVEL_16
	public const int StepLevel16Step1 = 23;
	public const int StepLevel16Step2 = 24;
	public const int StepLevel16Step3 = 25;
	/// <summary>
	/// Seconds the Wait coroutine pauses while the mask highlights items, before the step moves on.
	/// </summary>
	public const float StepLevel16Step3Wait = 1.5f;
	public const int StepLevel16Step4 = 26;
	
	// LEVEL_18
	public const int StepLevel18Step1 = 27;
	public const int StepLevel18Step2 = 28;
	public const int StepLevel181Tile1ID = 226;
	public const int StepLevel18Step3 = 29;
	public const int StepLevel18Step4 = 30;
	public const int StepLevel181Tile2ID = 227;
	public const int StepLevel18Step5 = 31;
	public const int StepLevel18Step6 = 32;
	
	// LEVEL_21
	public const int StepLevel21Step1 = 33;
	public const int StepLevel21Step2 = 34;
	public const int StepLevel21Step3 = 35;
	public const float StepLevel21Step3Wait = 1.5f;
	public const int StepLevel21Step4 = 36;
	public const int StepLevel21Step5 = 37;
	public const float StepLevel21Step5Wait = 1.5f;
	
	// LEVEL_38
	public const int StepLevel38Step1 = 38;
	public const int StepLevel38Step2 = 39;
	public const int StepLevel38Step3 = 40;
	public const float StepLevel38Step3Wait = 1.5f;
	public const int StepLevel38Step4 = 41;

	/// <summary>
	/// Overlay components cached in Awake from instantiated prefabs. Every positioning and
	/// SetActiveUI call uses them.
	/// </summary>
	private TutorialMask tutorialMask = null;	
	private Animator tutorialMaskAnimator = null;
	private Transform tutorialArrow = null;
	private Animator tutorialArrowAnimator = null;
	private TutorialCat tutorialCat = null;
	private Animator tutorialCatAnimator = null;

	protected Transform transf = null;

	/// <summary>
	/// Localization key prefix and up to three format arguments for the cat's lines. They are kept
	/// so RefreshCatTexts can rebuild the text when the language changes.
	/// </summary>
	private string text = "";

	/// <summary>
	/// Resources paths of the three overlay prefabs loaded in Awake.
	/// </summary>
	protected string TutorialMask = "Prefabs/TutorialMask";
	protected string TutorialArrow = "Animations/ArrowTutorial/TutorialArrow";
	protected string TutorialCat = "Animations/Cat/CatTutorial/TutorialCat";
	
	/// <summary>
	/// Z offsets. DepthObject shifts a highlighted object, while DepthArrow and DepthMask place the
	/// arrow and mask relative to that object's z.
	/// </summary>
	protected float DepthMask = 0.2f;
	protected float DepthArrow = -1.5f;
	protected float DepthObject = -1f;
	
	private string param1 = string.Empty;
	private string param2 = string.Empty;
	private string param3 = string.Empty;
	
	protected TutorialManager()
	{
	}

	public void Prepare()
	{
	}
	
	/// <summary>
	/// Returns false only while the saved step is StepLevel3Step1 and the current level is
	/// WindowShop.TUTORIAL_MT. With no current level it returns true.
	/// </summary>
	public bool ReshuffleLevelTiles()
	{
		if(Game.Instance.CurrLevel == null) return true;
		string id = Game.Instance.CurrLevel.ID;
		if(TutorialStep == StepLevel3Step1 && id.Equals(WindowShop.TUTORIAL_MT)) return false;
		return true;
	}
	
	/// <summary>
	/// Each Visible* check reports whether the saved step lies inside one tutorial phase, so other
	/// code can gate input or UI on it.
	/// </summary>
	public bool VisibleBoostTutorial()
	{
		return TutorialStep == StepLevel3Step2 || TutorialStep == StepLevel3Step3 || 
				TutorialStep == StepLevel11Step2 || TutorialStep == StepLevel11Step3 || TutorialStep == StepLevel11Step4 ||
				TutorialStep == StepLevel12Step2 || TutorialStep == StepLevel12Step3;
	}
	
	public bool VisiblePuzzleTutorial()
	{
		return TutorialStep == StepPuzzleOneArrow || TutorialStep == StepPuzzleOneOpen;
	}
	
	public bool VisibleRulesTutorial()
	{
		return TutorialStep == StepRulesShow || TutorialStep == StepRulesHide;
	}
	
	public bool VisibleTileTutorial()
	{
		return TutorialStep == StepLevel1Tile2 || TutorialStep == StepLevel1TileLast1 || TutorialStep == StepLevel1TileLast2 || 
			TutorialStep == StepLevel16Step3 ||
			TutorialStep == StepLevel21Step3 || TutorialStep == StepLevel21Step5 || 
			TutorialStep == StepLevel18Step3 || TutorialStep == StepLevel18Step5 ||
			TutorialStep == StepLevel38Step3
		;
	}
	
	public void AfterLoad()
	{
		// Example: a saved 9 (StepLevel2Step2) falls in 8..9 and becomes 8. Steps 0 to 3 all
		// return to 0, so the rules and puzzle prompts replay together. Values outside every
		// range, such as above 41, are left as they are.
		if(TutorialStep >= StepRulesShow && TutorialStep <= StepPuzzleOneOpen) TutorialStep = StepRulesShow;
		else if(TutorialStep >= StepLevel1Tile1 && TutorialStep <= StepLevel1TileLast2) TutorialStep = StepLevel1Tile1;
		else if(TutorialStep >= StepLevel2Step1 && TutorialStep <= StepLevel2Step2) TutorialStep = StepLevel2Step1;
		else if(TutorialStep >= StepLevel3Step1 && TutorialStep <= StepLevel3Step3) TutorialStep = StepLevel3Step1;
		else if(TutorialStep >= StepLevel6Step1 && TutorialStep <= StepLevel6Step2) TutorialStep = StepLevel6Step1;
		else if(TutorialStep >= StepLevel11Step1 && TutorialStep <= StepLevel11Step4) TutorialStep = StepLevel11Step1;
		else if(TutorialStep >= StepLevel12Step1 && TutorialStep <= StepLevel12Step4) TutorialStep = StepLevel12Step1;
		else if(TutorialStep >= StepLevel16Step1 && TutorialStep <= StepLevel16Step4) TutorialStep =  StepLevel16Step1;
		else if(TutorialStep >= StepLevel18Step1 && TutorialStep <= StepLevel18Step6) TutorialStep =  StepLevel18Step1;
		else if(TutorialStep >= StepLevel21Step1 && TutorialStep <= StepLevel21Step5) TutorialStep =  StepLevel21Step1;
		else if(TutorialStep >= StepLevel38Step1 && TutorialStep <= StepLevel38Step4) TutorialStep =  StepLevel38Step1;
	}
	
	void Awake()
	{
		try
		{
			transf = transform;
			if(tutorialMask!=null) Destroy(tutorialMask.gameObject); 
			if(tutorialArrow!=null) Destroy(tutorialArrow.gameObject);
			if(tutorialCat!=null) Destroy(tutorialCat.gameObject);
			// Each prefab is instantiated and parented under this object. The catch logs and
			// discards any failure partway through, leaving the remaining fields null.
			GameObject goMask = (GameObject)Instantiate(Resources.Load(TutorialMask, typeof(GameObject)));
			goMask.transform.parent = transf;
			tutorialMask = goMask.GetComponent< TutorialMask >();
			tutorialMaskAnimator = goMask.GetComponent< Animator >();
			GameObject goArrow = (GameObject)Instantiate(Resources.Load(TutorialArrow, typeof(GameObject)));
			tutorialArrow = goArrow.transform;
			tutorialArrow.parent = transf;
			tutorialArrowAnimator = tutorialArrow.GetComponent< Animator >();
			// The arrow's legacy Animation child, if present, is started once here.
			Animation arrowAnim = tutorialArrow.GetComponentInChildren< Animation >();
			if(arrowAnim) arrowAnim.Play();
			GameObject goCat = (GameObject)Instantiate(Resources.Load(TutorialCat, typeof(GameObject)));
			goCat.transform.parent = transf;
			tutorialCat = goCat.GetComponent< TutorialCat >();
			tutorialCatAnimator = goCat.GetComponent< Animator >();
		}
		catch { Logging.LogWarning("[TutorialManager] Awake dropped"); }
	}
	
	public void DeactivateUI()
	{
		SetActiveUI(false, false, false, false, 0);
	}
	
	/// <summary>
	/// Pushes all overlay state into animator parameters in one call. Example: (true, true, true,
	/// false, 0) shows mask, arrow and cat with rotate off and boost 0.
	/// </summary>
	public void SetActiveUI(bool mask, bool arrow, bool cat, bool catRotate, int catBoost)
	{
		tutorialMaskAnimator.SetBool("visible", mask);
		tutorialArrowAnimator.SetBool("visible", arrow);
		tutorialCatAnimator.SetInteger("boost", catBoost);
		tutorialCatAnimator.SetBool("rotate", catRotate);
		tutorialCatAnimator.SetBool("visible", cat);
	}
	
	void Start()
	{
		try
		{
			// Start runs after Awake, so the animators exist before they are hidden. The language
			// subscription is removed in OnDestroy.
			DeactivateUI();
			TextManager.OnSetLanguage += OnSetLanguage;
		}
		catch { Logging.LogWarning("[TutorialManager] Start dropped"); }
	}
	
	public override void OnDestroy()
	{
		TextManager.OnSetLanguage -= OnSetLanguage;
		base.OnDestroy();
	}

	public void OnSetLanguage()
	{
		RefreshCatTexts();
	}
	
	private void SetCatTexts(string _text, string _param1 = "", string _param2 = "", string _param3 = "")
	{
		text = _text;
		param1 = _param1;
		param2 = _param2;
		param3 = _param3;
		RefreshCatTexts();
	}

	private void RefreshCatTexts()
	{
		// Builds five keys by appending _0 to _4 to the stored prefix, e.g. "StepLevel1Tile1"
		// gives "StepLevel1Tile1_0" through "StepLevel1Tile1_4". Each is formatted with the same
		// three parameters and gets a trailing space.
		tutorialCat.Text1.SetText(TextManager.Instance.GetText(text + "_0", param1, param2, param3) + " ");
		tutorialCat.Text2.SetText(TextManager.Instance.GetText(text + "_1", param1, param2, param3) + " ");
		tutorialCat.Text3.SetText(TextManager.Instance.GetText(text + "_2", param1, param2, param3) + " ");
		tutorialCat.Text4.SetText(TextManager.Instance.GetText(text + "_3", param1, param2, param3) + " ");
		tutorialCat.Text5.SetText(TextManager.Instance.GetText(text + "_4", param1, param2, param3) + " ");
    }
	
	/// <summary>
	/// Reads and writes go straight to SaveManager, so every NextStep lands in the save data at
	/// once.
	/// </summary>
	int TutorialStep
	{
		get { return SaveManager.Instance.TutorialStep; }
		set { SaveManager.Instance.TutorialStep = value; }
	}
	
	void Log(string msg)
	{
		Logging.Log(msg);
	}
	
	private void NextStep()
	{
		// The only place the step advances. Callers check their step first, so each call moves
		// exactly one stage forward.
		TutorialStep += 1;
		Log("[TutorialManager] NextStep: " + TutorialStep);
	}

	/// <summary>
	/// Example: an object at z 0 with withObj true moves to z -1 and the arrow to z -2.5. Setting
	/// rotated turns the arrow 180 degrees about Y. A null object is ignored.
	/// </summary>
	private void ArrowToObj(Transform obj, bool withObj, bool rotated = false)
	{
		if(obj == null) return;
		if(withObj) obj.position = new Vector3(obj.position.x,obj.position.y,obj.position.z+DepthObject);
		tutorialArrow.position = new Vector3(obj.position.x,obj.position.y,obj.position.z+DepthArrow);
		tutorialArrow.rotation = Quaternion.Euler(0, rotated ? 180 : 0, 0);
	}
	
	private void MaskToObj(GameItem obj, bool withObj)
	{
		if(obj == null) return;
		MaskToObj(obj.Transform, withObj, DepthMask);
	}

	public void MaskToObj(Transform obj, bool withObj)
	{
		MaskToObj(obj, withObj, DepthMask);
	}
	
	/// <summary>
	/// Only the mask's z follows the object; its x and y are set to 0. In a loop over several items
	/// each call overwrites the mask's z, so the last item decides it. Example: an item at z 0 with
	/// withObj true moves to -1 and the mask to -0.8.
	/// </summary>
	public void MaskToObj(Transform obj, bool withObj, float depth)
	{
		if(obj == null) return;
		if(withObj) obj.position = new Vector3(obj.position.x,obj.position.y,obj.position.z+DepthObject);
		float add = obj.position.z+depth;
		tutorialMask.Transform.position = new Vector3(0, 0, add);
	}
	
	private void AbortObjDepth(GameItem obj)
	{
		if(obj == null) return;
		AbortObjDepth(obj.Transform);
	}
	
	/// <summary>
	/// Undoes one withObj shift by subtracting DepthObject, which adds 1. Calls must pair
	/// one-to-one with the shifts, since two calls move the object back twice.
	/// </summary>
	private void AbortObjDepth(Transform obj)
	{
		if(obj == null) return;
		obj.position = new Vector3(obj.position.x, obj.position.y, obj.position.z-DepthObject);
	}
	
	public void OnStartWindowStage(WindowStage ws)
	{	
		// Positions and masks the rules window, then moves to StepRulesHide, which
		// OnHideWindowRules waits for.
		if(TutorialStep == StepRulesShow)
		{
			LastWindowBehavior<WindowRules>.Last().SetPosition(true);
			MaskToObj(LastWindowBehavior<WindowRules>.Last().Transform, true);
			SetActiveUI(true, false, false, false, 0);
			NextStep();
		}
	}
	
	public void OnStartWindowGame(WindowGame wg)
	{
		PuzzleData currPuzzle = Game.Instance.CurrLevel;
		if(currPuzzle == null) return;
		string id = currPuzzle.ID;
		
		// && binds tighter than ||, so each clause pairs one step with its own level check. That
		// check is a level id, a quest type, or more than 8 pairs for level 6.
		if(TutorialStep == StepLevel1Tile1 && id.Equals(StepLevel1Level) || TutorialStep == StepLevel2Step1 && id.Equals(StepLevel2Level) ||
			TutorialStep == StepLevel3Step1 && id.Equals(WindowShop.TUTORIAL_MT) || TutorialStep == StepLevel6Step1 && Game.Instance.CurrLevel.PuzzleQuest.Pairs > 8 ||
			TutorialStep == StepLevel11Step1 && id.Equals(WindowShop.TUTORIAL_XR) || TutorialStep == StepLevel16Step1 && Game.Instance.CurrLevel.PuzzleQuest.Type == QuestType.CHANGING ||
			TutorialStep == StepLevel21Step1 && currPuzzle.PuzzleQuest.Type == QuestType.BLOCKED || TutorialStep == StepLevel18Step1 && Game.Instance.CurrLevel.PuzzleQuest.Type == QuestType.FLIPPED ||
			TutorialStep == StepLevel38Step1 && Game.Instance.CurrLevel.PuzzleQuest.Type == QuestType.STONY)
		{
			// The level-1 block advances only when the tile is found; otherwise the step stays and
			// the next window start tries again.
			if(TutorialStep == StepLevel1Tile1)
			{
				GameItem tile = LastWindowBehavior<WindowGame>.Last().GetTileByID(StepLevel1Tile1ID);
				if(tile != null)
				{
					ArrowToObj(tile.Transform, true);
					MaskToObj(tile.Transform, false);
					SetActiveUI(true, true, true, false, 0);
					SetCatTexts("StepLevel1Tile1", tile.Data.Name);
					NextStep();
				}
			}
			else
			{
				// Unlike level 1, these branches advance even if the level-2 tile is missing, in
				// which case the arrow and mask keep their earlier positions.
				if(TutorialStep == StepLevel2Step1)
				{
					GameItem tile = LastWindowBehavior<WindowGame>.Last().GetTileByID(StepLevel2TileID);
					if(tile != null)
					{
						ArrowToObj(tile.Transform, true);
						MaskToObj(tile.Transform, false);
					}
					SetActiveUI(true, true, true, false, 0);
					SetCatTexts("StepLevel2Step1");
				}
				else if(TutorialStep == StepLevel3Step1)
				{
					SetActiveUI(true, false, true, true, StepLevel3StepBoosts);
					SetCatTexts("StepLevel3Step1");
				}
				else if(TutorialStep == StepLevel6Step1)
				{
					SetActiveUI(true, false, true, true, 0);
					SetCatTexts("StepLevel6Step1");
				}
				else if(TutorialStep == StepLevel11Step1)
				{
					SetActiveUI(true, false, true, true, 3);
					SetCatTexts("StepLevel11Step1");
					MaskToObj(LastWindowBehavior<WindowGame>.Last().Xray.Transform, true);
				}
				else if(TutorialStep == StepLevel16Step1)
				{
					SetActiveUI(true, false, true, true, 0);
					SetCatTexts("StepLevel16Step1");
				}
				else if(TutorialStep == StepLevel21Step1)
				{
					SetActiveUI(true, false, true, true, 0);
					SetCatTexts("StepLevel21Step1");
				}
				else if(TutorialStep == StepLevel18Step1)
				{
					SetActiveUI(true, false, true, true, 0);
					SetCatTexts("StepLevel18Step1");
				}
				else if(TutorialStep == StepLevel38Step1)
				{
					SetActiveUI(true, false, true, true, 0);
					SetCatTexts("StepLevel38Step1");
				}
				
	 			// One shared NextStep for every non-level-1 branch.
	 			NextStep();
			}
		}
	}

	public void TryShowPuzzleHelp()
	{
		if(TutorialStep == StepPuzzleOneArrow)
		{
			WindowStage ws = LastWindowBehavior<WindowStage>.Last();
			if(ws != null)
			{
				PuzzleBehaviour pb = ws.FirstPuzzle;
				if(pb != null)
				{
					ArrowToObj(pb.Transform, true);
					MaskToObj(pb.Transform, false);
					SetActiveUI(true, true, true, false, 0);
					SetCatTexts("StepPuzzleOneArrow");
					NextStep();
				}
			}
		}
	}
	
	/// <summary>
	/// Called when the cat hides. At certain steps it grants a boost (one magic touch, two extra
	/// tiles or one x-ray), draws attention to that boost's button, then advances.
	/// </summary>
	public void OnDissapearCat(TutorialCat cat)
	{
		if(TutorialStep == StepLevel3Step3)
		{
			SaveManager.Instance.MagicTouch++;
			LastWindowBehavior<WindowGame>.Last().MagicTouch.Attention();
			NextStep();
		}
		else if(TutorialStep == StepLevel12Step3)
		{
			SaveManager.Instance.ExtraTiles += 2;
			LastWindowBehavior<WindowGame>.Last().ExtraTiles.Attention();
			ArrowToObj(LastWindowBehavior<WindowGame>.Last().ExtraTiles.Transform, false);
			tutorialArrowAnimator.SetBool("visible", true);
			NextStep();
		}
		else if(TutorialStep == StepLevel11Step3)
		{
			SaveManager.Instance.XrayVision++;
			LastWindowBehavior<WindowGame>.Last().Xray.Attention();
			NextStep();
		}
		else if(TutorialStep == StepLevel11Step4)
		{
			// Restores the x-ray button that MaskToObj moved in OnStartWindowGame at
			// StepLevel11Step1.
			AbortObjDepth(LastWindowBehavior<WindowGame>.Last().Xray.Transform);
			NextStep();
		}
	}

	public void OnClickTutorialCat(TutorialCat cat)
	{
		try 
		{
			// Steps that end a cat explanation: a click hides the whole overlay and advances.
			if(TutorialStep == StepLevel3Step2 || TutorialStep == StepLevel6Step2 || TutorialStep == StepLevel11Step2 || TutorialStep == StepLevel16Step4 || TutorialStep == StepLevel18Step6 || TutorialStep == StepLevel38Step4
				)
			{
				DeactivateUI();
				NextStep();
			}
			else if(TutorialStep == StepLevel12Step2)
			{
				SetActiveUI(true, false, false, false, 0);
				NextStep();
			}
			else if(TutorialStep == StepLevel16Step2)
			{
				// NextStep must come before StartCoroutine. Wait reads the step to pick its pause
				// as soon as it starts, so here it sees StepLevel16Step3 and waits 1.5 seconds; in
				// the other order the pause would be 0.
				SetActiveUI(true, false, false, false, 0);
				List < GameItem > items = LastWindowBehavior< WindowGame >.Last().CurrentItems(true);
				foreach(GameItem item in items) MaskToObj(item.Transform, true);
				NextStep();
				StartCoroutine("Wait");
			}
			else if(TutorialStep == StepLevel21Step2)
			{
				SetActiveUI(true, false, false, false, 0);
				List < GameItem > items = LastWindowBehavior< WindowGame >.Last().CurrentItems(false, true);
				foreach(GameItem item in items) MaskToObj(item.Transform, true);
				NextStep();
				StartCoroutine("Wait");
			}
			else if(TutorialStep == StepLevel21Step4)
			{
				SetActiveUI(true, false, false, false, 0);
				// Masks only the border items of the CurrentItems(false, true) set, using the
				// GameItem overload.
				List < GameItem > borders = LastWindowBehavior< WindowGame >.Last().BorderItems(LastWindowBehavior<WindowGame>.Last().CurrentItems(false, true));
				foreach(GameItem item in borders) MaskToObj(item, true);
				NextStep();
				StartCoroutine("Wait");
			}
			else if(TutorialStep == StepLevel18Step2 || TutorialStep == StepLevel18Step4)
			{
				// Picks the level-18 tile for the current step; the trailing 0 is never reached
				// inside this branch.
				int tileId = TutorialStep == StepLevel18Step2 ? StepLevel181Tile1ID : TutorialStep == StepLevel18Step4 ? StepLevel181Tile2ID : 0;
				GameItem tile = LastWindowBehavior<WindowGame>.Last().GetTileByID(tileId);
				// If the tile is missing nothing changes, and a later click tries again.
				if(tile != null)
				{
					ArrowToObj(tile.Transform, true);
					MaskToObj(tile.Transform, false);
					SetActiveUI(true, true, false, false, 0);
					NextStep();
				}
			}
			else if(TutorialStep == StepLevel38Step2)
			{
				SetActiveUI(true, false, false, false, 0);
				List < GameItem > items = LastWindowBehavior< WindowGame >.Last().CurrentItems(false, false, true);
				foreach(GameItem item in items) MaskToObj(item.Transform, true);
				NextStep();
				StartCoroutine("Wait");
			}
		}
		catch (System.Exception e) { Logging.LogWarning("[TutorialManager] OnClickTutorialCat dropped\n" + e); }
	}
	
	private IEnumerator Wait()
	{
		// The pause comes from the step set just before StartCoroutine; any other step gives 0
		// seconds.
		float pause = TutorialStep == StepLevel16Step3 ? StepLevel16Step3Wait :
			TutorialStep == StepLevel21Step3 ? StepLevel21Step3Wait :
			TutorialStep == StepLevel21Step5 ? StepLevel21Step5Wait :
			TutorialStep == StepLevel38Step3 ? StepLevel38Step3Wait : 0;
		yield return new WaitForSeconds(pause);
		// After the pause, each branch restores the depth of the items it moved, then either
		// brings the cat back or hides everything, and advances. The item lists are fetched again
		// here, so they must match the earlier ones for the depths to return exactly.
		if(TutorialStep == StepLevel16Step3)
		{
			List < GameItem > items = LastWindowBehavior< WindowGame >.Last().CurrentItems(true);
			foreach(GameItem item in items) AbortObjDepth(item.Transform);
			SetActiveUI(true, false, true, true, 0);
			SetCatTexts("StepLevel16Step3");
			NextStep();
		}
		else if(TutorialStep == StepLevel21Step3)
		{
			List < GameItem > items = LastWindowBehavior< WindowGame >.Last().CurrentItems(false, true);
			foreach(GameItem item in items) AbortObjDepth(item.Transform);
			SetActiveUI(true, false, true, true, 0);
			SetCatTexts("StepLevel21Step3");
			NextStep();
		}
		else if(TutorialStep == StepLevel21Step5)
		{
			List < GameItem > borders = LastWindowBehavior< WindowGame >.Last().BorderItems(LastWindowBehavior<WindowGame>.Last().CurrentItems(false, true));
			foreach(GameItem item in borders) AbortObjDepth(item.Transform);
			DeactivateUI();
			NextStep();
		}
		else if(TutorialStep == StepLevel38Step3)
		{
			List < GameItem > items = LastWindowBehavior< WindowGame >.Last().CurrentItems(false, false, true);
			foreach(GameItem item in items) AbortObjDepth(item.Transform);
			SetActiveUI(true, false, true, true, 0);
			SetCatTexts("StepLevel38Step3");
			NextStep();
		}
	}
	
	public void AfterAttentionTutorialMask()
	{
	}
	
	public void OnSelectGameItem(GameItem item)
	{
		// Items without Data are ignored before any step check.
		if(item.Data == null) return;
		Log("[TutorialManager] OnClickGameItem: " + item.Data.Name + " step: " + TutorialStep);
		if(TutorialStep == StepLevel1Tile2 || TutorialStep == StepLevel1TileLast1 || TutorialStep == StepLevel1TileLast2 || TutorialStep == StepLevel18Step3 || TutorialStep == StepLevel18Step5)
		{
			// Maps the step to the tile it expects. At StepLevel1TileLast2 this gives
			// StepLevel2TileID (-1), and the second test below then accepts any selected item.
			int tileID = TutorialStep == StepLevel1Tile2 ? StepLevel1Tile1ID : 
						 TutorialStep == StepLevel1TileLast1 ? StepLevel1Tile2ID : 
						 TutorialStep == StepLevel1TileLast2 ? StepLevel2TileID : 
						 TutorialStep == StepLevel18Step3 ? StepLevel181Tile1ID : 
						 TutorialStep == StepLevel18Step5 ? StepLevel181Tile2ID : 0;
			if(tileID == item.Data.ID || tileID == StepLevel2TileID)
			{
				// The expected tile was moved forward when the arrow pointed at it, so its depth
				// is restored first.
				AbortObjDepth(item.Transform);
				if(TutorialStep == StepLevel1Tile2)
				{
					GameItem next = LastWindowBehavior<WindowGame>.Last().GetTileByID(StepLevel1Tile2ID);
					if(next != null)
					{
						ArrowToObj(next.Transform, true);
						MaskToObj(next.Transform, false);
						SetActiveUI(true, true, true, false, 0);
						SetCatTexts("StepLevel1Tile2", next.Data.Name);
					}
				}
				else if(TutorialStep == StepLevel1TileLast1)
				{
					SetActiveUI(true, false, true, false, 0);
					SetCatTexts("StepLevel1TileLast");
					List < GameItem > items = LastWindowBehavior<WindowGame>.Last().CurrentAddedItems;
					foreach(GameItem i in items) MaskToObj(i.Transform, true);
				}
				else if(TutorialStep == StepLevel1TileLast2)
				{
					DeactivateUI();
				}
				else if(TutorialStep == StepLevel18Step3)
				{
					SetActiveUI(true, false, true, true, 0);
					SetCatTexts("StepLevel18Step3");
				}
				else if(TutorialStep == StepLevel18Step5)
				{
					SetActiveUI(true, false, true, true, 0);
					// The result of MaxMoves(3) is passed as the first text parameter.
					SetCatTexts("StepLevel18Step5", Game.Instance.CurrLevel.MaxMoves(3).ToString());
				}
				NextStep();
			}
		}
		Log("[TutorialManager] OnClickGameItem compleated");
	}
	
	public void OnSetScaleGameItem(GameItem item)
	{
		// At StepLevel2Step2 the first scale change of any item finishes level 2. The level-2
		// tile's depth is restored if the tile is found.
		if(TutorialStep == StepLevel2Step2)
		{
			GameItem tile = LastWindowBehavior<WindowGame>.Last().GetTileByID(StepLevel2TileID);
			if(tile != null)
			{
				AbortObjDepth(tile.Transform);
			}
			DeactivateUI();
			NextStep();
		}
	}
	
	/// <summary>
	/// Returns true only when it starts the level-12 block: step StepLevel12Step1, at most 4 tiles
	/// left, and level TUTORIAL_ET. This lets the caller tell that the tutorial took over.
	/// </summary>
	public bool OnAddPair()
	{
		if(TutorialStep == StepLevel12Step1 && LastWindowBehavior<WindowGame>.Last().TilesLast() <= StepLevel12Tiles && Game.Instance.CurrLevel.ID.Equals(WindowShop.TUTORIAL_ET))
		{
			SetActiveUI(true, false, true, true, StepLevel12StepBoosts);
			SetCatTexts("StepLevel12Step1");
			MaskToObj(LastWindowBehavior<WindowGame>.Last().ExtraTiles.Transform, true);
			NextStep();
			return true;
		}
		return false;
	}
	
	public void OnOpenPuzzle(PuzzleBehaviour puzzle)
	{
		// puzzle.Data is read for the log before any step check.
		Log("[TutorialManager] OnOpenPuzzle: " + puzzle.Data.ID + " step: " + TutorialStep);
		if(TutorialStep == StepPuzzleOneOpen)
		{
			DeactivateUI();
			NextStep();
		}
	}
	
	public void OnUseBoost(string boost)
	{
		// The boost name is compared as an exact string.
		if(TutorialStep == StepLevel12Step4 && boost == "ExtraTiles")
		{
			AbortObjDepth(LastWindowBehavior<WindowGame>.Last().ExtraTiles.Transform);
			DeactivateUI();
			NextStep();
		}
	}
	
	public void OnHideWindowRules(WindowRules wr)
	{
		if(TutorialStep == StepRulesHide)
		{
			DeactivateUI();
			NextStep();
		}
	}
}
