/*
 * Shows the puzzle map. Each activation asks the server for the stage list in the profile's
 * language. The answer fills the stage pages in order and hides the pages it doesn't cover. The
 * filled pages form the list that GetStages, FirstClosed and GetCompleatedLevelTypes read. A
 * malformed answer is retried a second later until DeActivate cancels it. A good answer raises
 * OnStagesChanged, scrolls the stage list and lights the next puzzle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WindowStage : LastWindowBehavior<WindowStage>
{
	public static event Action OnStagesChanged;

	// pages of the map in order: stages[i] shows stage i+1
	public List<Stage> stages = new List<Stage>();

	/// <summary>
	/// The pages the last answer filled, in order, as a prefix of stages; SetStages clears and
	/// rebuilds it.
	/// </summary>
	private List<Stage> current = new List<Stage>();
	private PuzzleBehaviour nextPuzzle;
	private PuzzleBehaviour lastOpenedPuzzle;

	public PuzzleBehaviour FirstPuzzle {
		get {
			return (stages.Count > 0 && stages[0].puzzles.Count > 0) ? stages[0].puzzles[0] : null;
		}
	}

	public PuzzleBehaviour NextPuzzle {
		set {
			// Switching to another puzzle turns the old one's indicator off; setting the same
			// puzzle again leaves it lit.
			if (nextPuzzle != null && nextPuzzle != value) {
				nextPuzzle.Indicate = false;
			}
			nextPuzzle = value;
		}
	}

	public PuzzleBehaviour LastOpenedPuzzle {
		set {
			lastOpenedPuzzle = value;
		}
	}

	public static int GetStagesCount() {
		return Last() != null ? Last().current.Count : 0;
	}

	public List<Stage> GetStages() {
		// Returns the live list itself, so its contents change with the next answer.
		return current;
	}

	public override void Activate() {
		try {
			base.Activate();
			RequestStages();
		} catch {
			Logging.LogWarning("[WindowStage] Activate dropped");
		}
	}

	public override void DeActivate() {
		base.DeActivate();
		// Stops a retry that SetStages scheduled after a bad answer.
		CancelInvoke("RequestStages");
	}

	void RequestStages() {
		try {
			string url = "/stages/" + Singleton<SaveManager>.Instance.Language;
			Singleton<NetworkHelper>.Instance.SendRequest(url, SetStages);
		} catch {
			Logging.LogWarning("[WindowStage] RequestStages dropped");
		}
	}

	void SetStages(Dictionary<string, object> data) {
		try {
			List<object> list = (List<object>)data["stages"];
			current.Clear();
			// The old next and last-opened puzzles are dropped before the pages are rebuilt; if
			// nothing sets them again, the list scrolls to stage 1.
			NextPuzzle = null;
			lastOpenedPuzzle = null;
			PuzzleData last = null;
			bool nextNeeded = false;
			for (int i = 0; i < stages.Count; i++) {
				Stage stage = stages[i];
				stage.gameObject.SetActive(i < list.Count);
				if (i >= list.Count) {
					continue;
				}
				Dictionary<string, object> st = (Dictionary<string, object>)list[i];
				object quests;
				st.TryGetValue("quests", out quests);
				stage.ToDefault();
				// The PuzzleData that setState returns, and nextNeeded, are carried into the next
				// page's call, so the chain runs across pages; a stage without quests gets an
				// empty list.
				last = stage.setState(i + 1, quests as List<object> ?? new List<object>(), last, ref nextNeeded, (int)st.GetValueL("keys"), null, st.GetValueB("coming"));
				string image = st.GetValueS("image");
				if (image != string.Empty) {
					stage.SetImage(image, st.GetValueS("md5"));
				}
				current.Add(stage);
			}
		} catch {
			Logging.LogWarning("[WindowStage] SetStages dropped");
			Singleton<StatInformer>.Instance.RequestsDropped ++;
			// Retried every second for as long as answers fail, and each drop is counted.
			Invoke("RequestStages", 1.0f);
			return;
		}
		try {
			if (OnStagesChanged != null) {
				OnStagesChanged();
			}
			// The list opens on the next puzzle's stage, else on the last opened one's, else on
			// stage 1.
			PuzzleBehaviour shown = nextPuzzle != null ? nextPuzzle : lastOpenedPuzzle;
			if (LastWindowBehavior<StageListScroller>.Last() != null) {
				LastWindowBehavior<StageListScroller>.Last().SetScreen(shown != null ? shown.Data.StageNumber : 1);
			}
			TryShowNextPuzzle();
			Singleton<TutorialManager>.Instance.OnStartWindowStage(this);
		} catch {
			Logging.LogWarning("[WindowStage] SetStages show dropped");
		}
	}

	public void TryShowNextPuzzle() {
		try {
			// The next puzzle is lit only when no other window is stacked on the map.
			if (nextPuzzle != null && WindowBase.EmptyWindowsStack()) {
				nextPuzzle.Indicate = true;
			}
		} catch {
			Logging.LogWarning("[WindowStage] TryShowNextPuzzle dropped");
		}
	}

	// id of the first stage still closed by keys
	public string FirstClosed() {
		// Stages marked Coming are skipped; the result is empty when every page is available.
		foreach (Stage stage in current) {
			if (!stage.Coming && !stage.Available()) {
				return stage.StrStageNumber;
			}
		}
		return string.Empty;
	}

	// a type is done once `period` pieces of it have stars: stretch=BASE, button=BLOCKED, hidden=FLIPPED, slider=STONY, exchange=CHANGING
	public void GetCompleatedLevelTypes(int period, ref bool stretch, ref bool button, ref bool hidden, ref bool slider, ref bool exchange) {
		// Counts starred pieces per quest type over the filled pages; for example, period 3 with
		// two starred BASE pieces leaves stretch false. A type with no starred piece stays false
		// even for period 0.
		try {
			Dictionary<QuestType, int> done = new Dictionary<QuestType, int>();
			foreach (Stage stage in current) {
				foreach (PuzzleBehaviour puzzle in stage.puzzles) {
					Quest quest = puzzle.Data.PuzzleQuest;
					if (quest != null && puzzle.Data.StarsCount > 0) {
						int n;
						done.TryGetValue(quest.Type, out n);
						done[quest.Type] = n + 1;
					}
				}
			}
			int count;
			stretch = done.TryGetValue(QuestType.BASE, out count) && count >= period;
			button = done.TryGetValue(QuestType.BLOCKED, out count) && count >= period;
			hidden = done.TryGetValue(QuestType.FLIPPED, out count) && count >= period;
			slider = done.TryGetValue(QuestType.STONY, out count) && count >= period;
			exchange = done.TryGetValue(QuestType.CHANGING, out count) && count >= period;
		} catch {
			Logging.LogWarning("[WindowStage] GetCompleatedLevelTypes dropped");
		}
	}

	public override bool TopWindow() {
		return true;
	}

	public override string TrackName() {
		return "Window puzzle";
	}
}
