using System;
using System.Collections.Generic;

// order = the typePanels of WindowQuest / WindowQuestInstructions
public enum QuestType {
	BASE,
	CHANGING,
	BLOCKED,
	FLIPPED,
	STONY
}

// a puzzle's goal, one entry of a stage's "quests":
// {"type":"BASE","special":0,"reward":20,"pairs":6,"steps":false,"scores":[100,200,300],"description":["..."]}
// scores: points for 1,2,3 stars, ascending; with "steps" the move limits for 1,2,3 stars, descending
public class Quest {
	private QuestType type;
	private int special;
	private int reward;
	private int pairs;
	private bool forSteps;
	private List<int> scores = new List<int>();
	private List<string> description = new List<string>();

	public Quest(Dictionary<string, object> data) {
		type = (QuestType)Enum.Parse(typeof(QuestType), data.GetValueS("type", "BASE"), true);
		special = (int)data.GetValueL("special");
		reward = (int)data.GetValueL("reward");
		pairs = (int)data.GetValueL("pairs");
		forSteps = data.GetValueB("steps");
		object list;
		if (data.TryGetValue("scores", out list)) {
			foreach (object o in (List<object>)list) scores.Add(Convert.ToInt32(o));
		}
		if (data.TryGetValue("description", out list)) {
			foreach (object o in (List<object>)list) description.Add(Convert.ToString(o));
		}
	}

	public QuestType Type { get { return type; } }

	// goes into the /levels and /boost paths
	public int Special { get { return special; } }

	// coins for winning
	public int Reward { get { return reward; } }

	// pairs to make (0: none)
	public int Pairs { get { return pairs; } }

	public bool ForSteps { get { return forSteps; } }

	// tiles face down
	public bool Rotated { get { return type == QuestType.FLIPPED; } }

	public List<int> Scores() {
		return scores;
	}

	// line 1..6 of the quest window
	public string getDescription(int index) {
		return index >= 1 && index <= description.Count ? description[index - 1] : string.Empty;
	}
}
