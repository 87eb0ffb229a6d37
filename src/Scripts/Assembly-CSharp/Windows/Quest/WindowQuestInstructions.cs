/*
 * Explains a quest: shows the panel for the quest type and the reward text. WindowQuest calls
 * SetPuzzle before showWindow.
 */
using UnityEngine;

public class WindowQuestInstructions : LastWindowBehavior<WindowQuestInstructions>
{
	public GameObject[] typePanels;
	
	public TextSetter reward;
	public TextSetter reward2;
	
	public void SetPuzzle(PuzzleData _puzzle) {
		
		QuestType type = _puzzle.PuzzleQuest.Type;
		
		SetType((int)type);
		
		string r = _puzzle.PuzzleQuest.Reward.ToString();
		
		// Both reward setters are optional and are skipped when unassigned.
		if (reward) {
			reward.SetText(r, string.Empty, string.Empty);
		}
		if (reward2) {
			reward2.SetText(r, string.Empty, string.Empty);
		}
	}
	
	public void SetType(int type) {
		// Only the panel whose index equals type stays active.
		for (int i = 0; i < typePanels.Length; i++) {
			typePanels[i].SetActive(i == type);
		}
	}
	
	[Signal]
	void HideWindow() {
		hideWindow();
	}
	
	public override string TrackName() {
		return "Window quest description";
	}
}
