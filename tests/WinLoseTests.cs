/*
 * Checks winning and losing a puzzle piece and holds helpers that other test classes reuse. Level1
 * and Level2 are command lists that reach a running board, and Board reads that board from the
 * last "show". Score rates a pair of pictures from data/tiles.json, and Profile reads or edits the
 * saved profile between runs. The win test plays a first run only to read the board, plans its
 * pairs offline, then replays them in a fresh run. It therefore needs a new run to deal the same
 * board.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

public class WinLoseTests {
	const string Piece = "tap WIC_Puzzle/contents/StageListScroller/Stage1/contents/puzzles";
	// a new user opens the map and starts the first piece (a score quest: 4 pairs, 40/70/100 points)
	internal static readonly string[] Level1 = { "wait 5", "signal WIC_MainMenu AsGuest", "signal WIC_MainMenu openPuzzle", "wait 3",
		"signal WindowRules hideWindow", "wait 1", Piece + "1", "wait 1", "signal WindowQuest playGame", "wait 4" };
	// the second piece: a moves quest (4 pairs, 12/10/8 moves)
	static readonly string[] Level2 = { "wait 5", "signal WIC_MainMenu openPuzzle", "wait 3", Piece + "2", "wait 1", "signal WindowQuest playGame", "wait 4" };

	// the saved profile (PlayerPrefs "save"), changed between runs
	internal static JsonObject Profile(PlayerRun run, Action<JsonObject> change = null) {
		// The profile is stored as a JSON string inside PlayerPrefs.json under strings/save, so it
		// is parsed twice and serialized twice.
		string path = Path.Combine(run.DataDir, "PlayerPrefs.json");
		JsonNode prefs = JsonNode.Parse(File.ReadAllText(path));
		JsonObject save = JsonNode.Parse((string)prefs["strings"]["save"]).AsObject();
		// With no change the file is only read.
		if (change == null) return save;
		change(save);
		prefs["strings"]["save"] = save.ToJsonString();
		File.WriteAllText(path, prefs.ToJsonString());
		return save;
	}

	// the board of the last show (index -> picture), and what two pictures score as a pair (data/tiles.json)
	internal static Dictionary<int, string> Board(string output) =>
		Regex.Matches(output.Substring(output.LastIndexOf("scene:")), @"gameButton\(Clone\)\[(\d+)\]/iconRenderer (\S+)").ToDictionary(m => int.Parse(m.Groups[1].Value), m => m.Groups[2].Value);
	/// <summary>
	/// Keyed by image name, so two entries with the same image would make ToDictionary throw.
	/// </summary>
	static readonly Dictionary<string, JsonNode> Tiles = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "tiles.json")))
		.AsObject().ToDictionary(t => (string)t.Value["image"], t => t.Value);
	/// <summary>
	/// Each word after index 0 in one tile's "en" list that also appears in the other's adds 10
	/// times the smaller of their weights. Weights are offset by one from the words. For example,
	/// one shared word with weights 2 and 3 scores 10 * 2 = 20, and no shared word scores 0.
	/// </summary>
	internal static int Score(string a, string b) {
		int s = 0;
		for (int i = 1; i < Tiles[a]["en"].AsArray().Count; i++)
			for (int j = 1; j < Tiles[b]["en"].AsArray().Count; j++)
				if ((string)Tiles[a]["en"][i] == (string)Tiles[b]["en"][j]) s += 10 * Math.Min((int)Tiles[a]["weights"][i - 1], (int)Tiles[b]["weights"][j - 1]);
		return s;
	}
	static IEnumerable<string> Tap(int i, int j) => new[] { $"tap buttons/gameButton(Clone)[{i}]", $"tap buttons/gameButton(Clone)[{j}]" };

	[Fact]
	public void WinShowsStarsPaysTheRewardOnceAndOpensTheNextPiece() {
		// This run is only for reading the board; the scored play happens in a fresh run below.
		var board = Board(new PlayerRun().Run(Level1.Append("show").ToArray()));
		// the tutorial asks for the apple and the strawberry; then the best pair left, until no pair is left
		var left = board.Keys.ToList();
		var pairs = new List<(int, int)> { (board.First(t => t.Value == "apple.png").Key, board.First(t => t.Value == "strawberry.png").Key) };
		// The loop ends only through the return at its end.
		for (int score = 0; ; ) {
			var (i, j) = pairs.Last();
			score += Score(board[i], board[j]);
			left.Remove(i);
			left.Remove(j);
			// Requiring a < b pairs each two tiles once and never a tile with itself. The
			// highest-scoring pair goes first, and only pairs that score are kept.
			var next = (from a in left from b in left where a < b && Score(board[a], board[b]) > 0 orderby Score(board[a], board[b]) descending select (a, b)).ToList();
			if (next.Count > 0) { pairs.Add(next[0]); continue; }
			// 100 is the three-star mark of this score quest (40/70/100).
			Assert.True(score >= 100); // three stars
			var run = new PlayerRun();
			// After the last pair the commands show the win window, go to the map, close the coin
			// reward and open the second piece.
			string output = run.Run(Level1.Concat(pairs.SelectMany(p => Tap(p.Item1, p.Item2))).Concat(new[] { "wait 2", "show",
				"signal WindowWin openPuzzle", "show", "signal WindowRewardCoins ClickOk", "wait 3", Piece + "2", "wait 1", "show" }).ToArray());
			Assert.Contains("windows: WindowWin", output);
			Assert.Contains($"text WIC/windows/WindowWin/contents/score \"{score}\"", output);
			Assert.Contains("shown WIC/windows/WindowWin/contents/stars3", output);
			Assert.Contains("text WIC/windows/WindowRewardCoins/contents/body1 \"+10\"", output);
			// A new profile has no coins, so "10" means the +10 reward was paid once.
			Assert.Contains("text WIC/scenes/WIC_Puzzle/contents/Coins/coinsText \"10\"", output); // paid once
			Assert.Contains("text WIC/windows/WindowQuest/contents/title \"Level 1-2\"", output); // the next piece opens
			var save = Profile(run);
			Assert.Equal(3, (int)save["stars"]["1_1"]);
			Assert.Equal(score, (int)save["bestScores"]["1_1"]);
			Assert.Equal(10, (int)save["coins"]);
			return;
		}
	}

	[Fact]
	public void LosingOnMovesThenBuyingExtraMovesPlaysOn() {
		// a player who has won the first piece and has 100 coins
		PlayerRun Player() {
			var r = new PlayerRun();
			r.Run("wait 5", "signal WIC_MainMenu AsGuest");
			// The edit makes the first piece won with three stars and gives 100 coins, and it sets
			// the tutorial step so the second piece starts.
			Profile(r, s => { s["coins"] = 100; s["stars"] = new JsonObject { ["1_1"] = 3 }; s["tutorialStep"] = TutorialManager.StepLevel3Step1; });
			return r;
		}
		var board = Board(Player().Run(Level2.Append("show").ToArray()));
		var all = (from a in board.Keys from b in board.Keys where a < b select (a, b)).ToList();
		// A pair that scores 0 uses a move without making a pair.
		var miss = all.First(p => Score(board[p.a], board[p.b]) == 0);
		var hit = all.First(p => Score(board[p.a], board[p.b]) > 0);
		var run = Player();
		// Twelve misses spend all twelve moves of the second piece, which brings up the lose
		// window.
		string output = run.Run(Level2.Concat(Enumerable.Repeat(Tap(miss.a, miss.b), 12).SelectMany(t => t)).Concat(new[] { "wait 2", "show",
			"signal WindowLose extraMoves", "wait 1", "signal WindowAdditionalMoves Buy", "wait 1" }).Concat(Tap(hit.a, hit.b)).Concat(new[] { "wait 1", "show" }).ToArray());
		Assert.Contains("windows: WindowLose", output);
		Assert.Contains("text WIC/windows/WindowLose/contents/score \"12/12\"", output);
		string after = output.Substring(output.LastIndexOf("scene:"));
		Assert.Contains("windows: (none)", after);
		// Buying adds 5 moves to the 12 (17), and the hit after it is the 13th move.
		Assert.Contains("text WIC/scenes/WIC_MainGame/contents/score \"13/17\"", after); // +5 moves, and the level went on
		Assert.Contains("text WIC/scenes/WIC_MainGame/contents/pair \"Pairs: 1/4\"", after);
		var save = Profile(run);
		// 100 coins minus 55 left means the extra moves cost 45.
		Assert.Equal(55, (int)save["coins"]);
		// The loss counts once even though play went on after the extra moves.
		Assert.Equal(1, (int)save["loses"]["1_2"]);
	}
}
