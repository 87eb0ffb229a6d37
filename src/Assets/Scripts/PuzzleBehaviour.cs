/*
 * Drives one puzzle button on a stage map. Setting Data updates its number label and star icons.
 * Animator flags are pushed only while the object is enabled. A click goes through openPuzzle,
 * which checks the stage's coming state, availability, star count, quest and the save's
 * locked-level marker. It then shows coming soon, asks for keys, logs that the puzzle is
 * unavailable, or opens the quest window.
 */
using UnityEngine;

public class PuzzleBehaviour : ButtonBehaviour {
	public TextSetter numberLabel;
	public Stage stage;
	public Animator locked;

	public GameObject[] stars;
	public bool animatorActive;
	
	private bool last;
	public float lastDepth=-0.5f;
	protected bool indicate;

	private PuzzleData _data=new PuzzleData();
	public PuzzleData Data {
		get {return _data;}
		set {_data=value;
			 Refresh();}
	}

	public void ToDefault(){
		Indicate=false;
	}

	private void RefreshAnimator(){
		// Skipped while disabled. OnEnable sets the flag and replays the state, and OnDisable
		// clears it.
		if (!animatorActive) return;
		if (locked!=null) locked.SetBool("locked",IsFirstLocked);
		if (animator!=null) {
			animator.SetBool("indicate",indicate);
			animator.SetBool("last",last);
			animator.SetBool("available",Data.Available);
			animator.SetBool("indicate",indicate);
			// Set once three stars are earned, the same limit at which openPuzzle refuses to open
			// the puzzle.
			animator.SetBool("hided", Data.StarsCount>=3);
		}
	}
	/// <summary>
	/// True when the saved locked level, written as stage_puzzle, is not yet opened and this puzzle
	/// is at or after it in that stage. For example, "3_5" locks puzzles 5 and up of stage 3.
	/// </summary>
	bool IsFirstLocked{
		get{ 
			if (SaveManager.Instance==null) return false;
			string lockedLevel=SaveManager.Instance.LockedLevel;
			if (Data!=null && !SaveManager.Instance.LockedLevelOpened && !lockedLevel.Equals(string.Empty)){
				string[] u= lockedLevel.Split('_');
				// A marker without an underscore locks nothing.
				if (u.Length<2) return false;
				int lockedStage=System.Convert.ToInt32(u[0]);
				int lockedPuzzle =System.Convert.ToInt32(u[1]);
				return Data.StageNumber==lockedStage && Data.PuzzleNumber>=lockedPuzzle;
			}
			else return false;
		}
	}

	override public void OnEnable(){
		base.OnEnable();
		// Subscribing here and unsubscribing in OnDisable keeps the static event from reaching
		// disabled buttons.
		SaveManager.OnOpenedChanged+= RefreshAnimator;
		animatorActive=true;
		RefreshAnimator();
	}
	void OnDisable(){
		SaveManager.OnOpenedChanged-= RefreshAnimator;
		animatorActive=false;
	}
	override public void Start(){
		try {
			base.Start();
			Refresh();
		}catch {
			Logging.LogWarning("[PuzzleBehaviour] Start dropped");
		}
	}
	public void Refresh(){
		if (Data==null) return;
		if (numberLabel) numberLabel.SetText(Data.PuzzleNumber.ToString(),string.Empty,string.Empty);
		for (int i=0; i<stars.Length;i++) {
			stars[i].SetActive(i<Data.StarsCount);
		}
	}
	public void SetAnimator(bool hided){
		if (hided) {
			gameObject.SetActive(false);
		}else {
			gameObject.SetActive(true);
			RefreshAnimator();
		}
	}
	public void SetIsLast(){
		SetAnimator(false);
		last=true;
		Vector3 v= transform.localPosition;
		// Shifts the last puzzle along z by lastDepth, -0.5 by default, relative to its
		// neighbours.
		v.z+=lastDepth;
		transform.localPosition=v;
		RefreshAnimator();
	}
	public  override void OnClick(){
		base.OnClick();
		openPuzzle();
	}
	public void openPuzzle(){
		if (stage.Coming) {
			AnalyticsHelper.Event("Stage","unlock coming",stage.StrStageNumber,0); 
			LastWindowBehavior<WindowNotification>.Last().ComingSoon();
		}else if (Data.Available && Data.StarsCount<3 && Data.PuzzleQuest!=null) {
			// The locked-level case and the closed-stage case both open the key request window for
			// this stage instead of the quest.
			if (IsFirstLocked){
				AnalyticsHelper.Event("Puzzle","first locked",_data.ID,0);
				Logging.Log("[PuzzleBehaviour] openPuzzle first locked");
				if (LastWindowBehavior<WindowRequestKey>.Last()!=null) LastWindowBehavior<WindowRequestKey>.Last().SetPuzzle(Data.StageNumber.ToString(),stage.Keys());
			}else if (!stage.Available()){
				AnalyticsHelper.Event("Puzzle","open closed",_data.ID,0);
				Logging.Log("[PuzzleBehaviour] openPuzzle not closed");
				if (LastWindowBehavior<WindowRequestKey>.Last()!=null) LastWindowBehavior<WindowRequestKey>.Last().SetPuzzle(Data.StageNumber.ToString(),stage.Keys());
			}else { 
				Logging.Log("[PuzzleBehaviour] openPuzzle open");
				AnalyticsHelper.Event("Puzzle","open",_data.ID,0);
				OpenPuzzle();
			}
		}else {
			AnalyticsHelper.Event("Puzzle","open not available",_data.ID,0);
			if (Data.StarsCount>=3) Logging.Log("[PuzzleBehaviour] openPuzzle not available Data.StarsCount >= SharedConfig.MAX_PUZZLE_STARS");
			else if (Data.PuzzleQuest==null) Logging.Log("[PuzzleBehaviour] openPuzzle not available Data.PuzzleQuest == null");
			else Logging.Log("[PuzzleBehaviour] openPuzzle not available");
		}
	}
	public void OpenPuzzle(){
		LastWindowBehavior<WindowQuest>.Last().SetPuzzle(Data);
		LastWindowBehavior<WindowQuest>.Last().showWindow();
		Singleton<TutorialManager>.Instance.OnOpenPuzzle(this);
	}
	[Signal]
	public void onHided(){
		LastWindowBehavior<WindowStage>.Last().TryShowNextPuzzle();
	}
	public bool Indicate{
		get{ return indicate;}
		set{indicate=value; RefreshAnimator();}
	}
}
