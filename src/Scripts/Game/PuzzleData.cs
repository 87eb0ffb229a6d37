using System;

// one puzzle piece of the map ("stage_puzzle") and its running attempt
public class PuzzleData {
	private int pairs;
	private int scoreCount;

	public int StageNumber;
	public int PuzzleNumber;
	public PuzzleData PreviousPuzzle;
	public Quest PuzzleQuest;

	public int MovesCount;
	public int AdditionalMoves;
	public int ScoreCount { get { return scoreCount; } }

	public static string CalcID(int stage, int puzzle) {
		return stage + "_" + puzzle;
	}

	public string ID { get { return CalcID(StageNumber, PuzzleNumber); } }

	// best stars, kept in the profile
	public int StarsCount {
		get { return Singleton<SaveManager>.Instance.GetStars(ID); }
		set { Singleton<SaveManager>.Instance.SetStars(ID, value); }
	}

	public bool Available {
		get { return PreviousPuzzle == null || PreviousPuzzle.StarsCount > 0; }
	}

	public bool MaxStars() {
		return StarsCount >= 3;
	}

	public void loadLevel(bool replay) {
		try {
			MovesCount = AdditionalMoves = scoreCount = pairs = 0;
			Singleton<Game>.Instance.LoadGame(this, replay);
		} catch {
			Logging.LogWarning("[PuzzleData] loadLevel dropped");
		}
	}

	public void addPair(int points) {
		scoreCount += points;
		pairs++;
	}

	public void removePair(int points) {
		scoreCount -= points;
		pairs--;
	}

	bool PairsDone() {
		return pairs >= PuzzleQuest.Pairs;
	}

	// move limit for that many stars; the 1-star limit grows with bought moves
	public int MaxMoves(int stars) {
		return stars <= 1 ? PuzzleQuest.Scores()[0] + AdditionalMoves : PuzzleQuest.Scores()[Math.Min(stars, 3) - 1];
	}

	// stars this attempt earns: the pairs goal met, then score reached (or moves kept within the limits)
	public int StarsTo() {
		try {
			if (!PairsDone()) return 0;
			int stars = 0;
			for (int s = 1; s <= 3; s++) {
				if (PuzzleQuest.ForSteps ? MovesCount <= MaxMoves(s) : ScoreCount >= PuzzleQuest.Scores()[s - 1]) stars = s;
			}
			return stars;
		} catch {
			Logging.LogWarning("[PuzzleData] StarsTo dropped");
			return 0;
		}
	}

	public bool Complete() {
		return StarsTo() > 0;
	}

	// false ends the level: a moves quest whose moves are used up or whose pairs goal is met
	public bool LastMoves() {
		try {
			return !PuzzleQuest.ForSteps || (MovesCount < MaxMoves(1) && !(PuzzleQuest.Pairs > 0 && PairsDone()));
		} catch {
			Logging.LogWarning("[PuzzleData] LastMoves dropped");
			return true;
		}
	}

	public string GetPairsProgress() {
		return PuzzleQuest.Pairs > 0 ? pairs + "/" + PuzzleQuest.Pairs : pairs.ToString();
	}

	public string GetScoreProgress() {
		return PuzzleQuest.ForSteps ? MovesCount + "/" + MaxMoves(1) : ScoreCount.ToString();
	}

	public void TrackEvents(string action) {
		AnalyticsHelper.Event("Level " + action, ID, Singleton<SaveManager>.Instance.GetMaxLevelStr(), ScoreCount);
	}
}
