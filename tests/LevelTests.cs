using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class LevelTests {
	// a player whose saved profile (SaveManager's "save" in PlayerPrefs) has the tutorial done, the first `won` pieces won, stage 2 open, plus `fields`
	internal static PlayerRun Profile(int won, string fields) {
		PlayerRun run = new PlayerRun();
		// The PlayerPrefs set below belong to this run, so the engine's data path must be its
		// folder first.
		EngineHost.DataPath = run.DataDir;
		// Index i becomes stage i/20+1, piece i%20+1. For example, won = 11 gives 1_1..1_11 and
		// won = 21 ends with 2_1, each with one star.
		string stars = string.Join(",", Enumerable.Range(0, won).Select(i => "\"" + (i / 20 + 1) + "_" + (i % 20 + 1) + "\":1"));
		// `fields` is appended after the stars object, so it must start with a comma, or be empty.
		PlayerPrefs.SetString("save", "{\"tutorialStep\":42,\"opened\":{\"2\":true},\"stars\":{" + stars + "}" + fields + "}");
		return run;
	}

	// from the menu to the board of a stage's piece
	internal static List<string> Play(int stage, int piece, params string[] then) {
		List<string> c = new List<string> { "wait 5", "signal WIC_MainMenu AsGuest", "signal WIC_MainMenu openPuzzle", "wait 3",
			"tap WIC_Puzzle/contents/StageListScroller/Stage" + stage + "/contents/puzzles" + piece, "wait 1", "signal WindowQuest playGame", "wait 4" };
		c.AddRange(then);
		c.Add("show");
		return c;
	}

	internal static string Tile(int k) => "buttons/gameButton(Clone)[" + k + "]";
	internal static string[] MagicPair(int a, int b) => new[] { "signal MagicTouch Use", "tap " + Tile(a), "tap " + Tile(b), "wait 1" };
	/// <summary>
	/// This is the text after "gameButton(Clone)[k]/what " up to the end of the line. It is "" when
	/// no such line was shown.
	/// </summary>
	static string Shown(string output, int k, string what) => Regex.Match(output, @"gameButton\(Clone\)\[" + k + @"\]/" + what + " (.*)").Groups[1].Value;

	[Fact]
	public void PlaysALevelToItsEnd() {
		// a tile selected when the level restarts is not carried into the new one
		string restarted = Profile(1, "").Run(Play(1, 2, "tap " + Tile(0), "signal WIC_MainGame restartGame", "wait 7", "tap " + Tile(0)).ToArray());
		Assert.Contains("score \"0/12\"", restarted);
		// The tap after the restart selects tile 0 afresh, which the new level shows.
		Assert.NotEqual("", Shown(restarted, 0, "tailName"));
		// 1-12 (10 pairs of its 20 tiles in 14 moves): five misses on two tiles that share nothing, magic pairs of the rest (the four
		// tiles that come in among them), a scoring pair kept to the last; that 14th move leaves no pair: the level is lost, once
		var board = WinLoseTests.Board(Profile(11, "").Run(Play(1, 12).ToArray()));
		// Every pair of board cells, counted once (a < b).
		var pairs = (from a in board.Keys from b in board.Keys where a < b select (a, b)).ToList();
		var last = pairs.First(p => WinLoseTests.Score(board[p.a], board[p.b]) > 0);
		// This non-scoring pair shares no cell with `last`, so its five misses leave `last`
		// untouched.
		var keep = pairs.First(p => WinLoseTests.Score(board[p.a], board[p.b]) == 0 && new[] { p.a, p.b }.Intersect(new[] { last.a, last.b }).Count() == 0);
		// That leaves 12 board cells, plus cells 16-19 that come in: 16 tiles for the 8 magic
		// pairs. 5 misses + 8 + 1 = 14 moves.
		var rest = board.Keys.Except(new[] { last.a, last.b, keep.a, keep.b }).Concat(new[] { 16, 17, 18, 19 }).ToList();
		PlayerRun run = Profile(11, ",\"magicTouch\":8");
		string output = run.Run(Play(1, 12, Enumerable.Repeat(new[] { "tap " + Tile(keep.a), "tap " + Tile(keep.b), "wait 1" }, 5).SelectMany(t => t)
			.Concat(Enumerable.Range(0, 8).SelectMany(i => MagicPair(rest[2 * i], rest[2 * i + 1]))).Concat(new[] { "tap " + Tile(last.a), "tap " + Tile(last.b), "wait 3" }).ToArray()).ToArray());
		Assert.Contains("windows: WindowLose", output);
		Assert.Contains("WindowLose/contents/score \"14/14\"", output);
		Assert.Equal(1, (int)WinLoseTests.Profile(run)["loses"]["1_12"]);
	}

	[Fact]
	public void QuestTypesFollowTheirRules() {
		// 17 won opens 1_18. 37 won covers 1_1..1_20 and 2_1..2_17, which opens 2_18.
		PlayerRun run = Profile(17, ",\"magicTouch\":9"), stage2 = Profile(37, ",\"magicTouch\":9");
		// CHANGING (1_16, cells 5 and 10): a pair elsewhere changes the tile of cell 5
		string changing = run.Run(Play(1, 16).Concat(MagicPair(0, 1)).Append("show").ToArray());
		string[] shows = changing.Split("scene: ");
		Assert.Contains("Pairs: 1/6", shows[^1]);
		Assert.NotEqual(Shown(shows[^2], 5, "iconRenderer"), Shown(shows[^1], 5, "iconRenderer"));
		// STONY (2_18, cells 6 and 9): the first pair breaks the stone, the tile stays; the second takes it
		shows = stage2.Run(Play(2, 18, MagicPair(6, 0)).Concat(MagicPair(6, 1)).Append("show").ToArray()).Split("scene: ");
		Assert.Contains("Pairs: 1/6", shows[^2]);
		Assert.NotEqual("", Shown(shows[^2], 6, "iconRenderer"));
		Assert.Contains("Pairs: 2/6", shows[^1]);
		Assert.Equal("", Shown(shows[^1], 6, "iconRenderer"));
		// BLOCKED (2_1, cell 0 chained to cells 1 and 4): no tap and no zoom until both neighbours are paired; then, the zoom closed, it pairs (with 3)
		string zoom = "signal " + Tile(0) + " CheckZoom";
		// Tapping Shadow closes the zoom before tile 0 is tapped again.
		string blocked = stage2.Run(Play(2, 1, "tap " + Tile(0), zoom).Concat(MagicPair(1, 4)).Append(zoom).Append("show").Concat(new[] { "tap Shadow", "wait 1", "tap " + Tile(0), "tap " + Tile(3), "wait 1", "show" }).ToArray());
		Assert.Contains("error: " + Tile(0) + " is behind WIC/scenes/WIC_MainGame/contents/" + Tile(0) + "/chainRight", blocked);
		shows = blocked.Split("scene: ");
		// Shows: [^3] after the tap and zoom on the chained tile, [^2] once cells 1 and 4 are
		// paired, [^1] after 0 pairs with 3.
		Assert.Equal("", Shown(shows[^3], 0, "tailName"));
		Assert.NotEqual("", Shown(shows[^2], 0, "tailName"));
		Assert.Contains("Pairs: 2/6", shows[^1]);
		// FLIPPED (1_18): a face-down tile is selected by its turning clip
		string flipped = run.Run(Play(1, 18, "tap " + Tile(0), "wait 0.5", "tap " + Tile(1), "wait 0.5").ToArray());
		Assert.Contains("score \"1/14\"", flipped);
	}

	/// <summary>
	/// Attributes and weights are split on spaces and match by position.
	/// </summary>
	static GameItemData Data(string attributes, string weights) => new GameItemData(new Dictionary<string, object> {
		["id"] = 1L, ["name"] = "", ["image"] = "", ["attributes"] = attributes.Split(' ').Cast<object>().ToList(),
		["weights"] = weights.Split(' ').Select(w => (object)long.Parse(w)).ToList() });

	[Fact]
	public void PairScoresTenTimesTheSmallerWeightOfEachSharedAttribute() {
		EngineHost.DataPath = new PlayerRun().DataDir;
		GameItemData apple = Data("red fruit round", "2 3 2");
		List<string> texts = new List<string>();
		int count = 0;
		// Red (2 vs 3) and round (2 vs 3) are shared, giving 10×2 + 10×2. Fruit and toy are only
		// on one side.
		Assert.Equal(20 + 20, GameItem.compareObjects(apple, Data("round toy red", "3 3 3"), texts, ref count));
		Assert.Equal(new[] { "red", "round" }, texts);
		Assert.Equal(2, count);
		// When no list is wanted, null is passed for the texts.
		Assert.Equal(0, GameItem.compareObjects(apple, Data("toy", "3"), null, ref count));
		Assert.Equal(0, GameItem.compareObjects(apple, Data("fruit", "0"), null, ref count)); // a weight of 0 makes no pair
	}
}
