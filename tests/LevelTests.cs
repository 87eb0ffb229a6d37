using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class LevelTests {
	// a player whose saved profile (SaveManager's "save" in PlayerPrefs) has the tutorial done, the first `won` pieces won, stage 2 open, plus `fields`
	internal static PlayerRun Profile(int won, string fields) {
		PlayerRun run = new PlayerRun();
		EngineHost.DataPath = run.DataDir;
		string stars = string.Join(",", Enumerable.Range(0, won).Select(i => "\"" + (i / 20 + 1) + "_" + (i % 20 + 1) + "\":1"));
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
	static string Shown(string output, int k, string what) => Regex.Match(output, @"gameButton\(Clone\)\[" + k + @"\]/" + what + " (.*)").Groups[1].Value;

	[Fact]
	public void PlaysALevelToItsEnd() {
		// a tile selected when the level restarts is not carried into the new one; then every two tiles in turn, until the level ends
		List<string> c = Play(1, 2, "tap " + Tile(0), "signal WIC_MainGame restartGame", "wait 7", "tap " + Tile(0));
		for (int i = 0; i < 16; i++)
			for (int j = i + 1; j < 16; j++) c.AddRange(new[] { "tap " + Tile(i), "tap " + Tile(j) });
		string[] shows = Profile(1, "").Run(c.Concat(new[] { "wait 2", "show" }).ToArray()).Split("scene: ");
		Assert.Contains("score \"0/12\"", shows[^2]);
		Assert.NotEqual("", Shown(shows[^2], 0, "tailName"));
		Assert.Single(Regex.Matches(shows[^1].Split('\n')[1], "WindowWin|WindowLose")); // the end opens one window, once
	}

	[Fact]
	public void QuestTypesFollowTheirRules() {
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
		// BLOCKED (2_1, cell 0 chained to cells 1 and 4): no zoom until both neighbours are paired
		string zoom = "signal " + Tile(0) + " CheckZoom";
		shows = stage2.Run(Play(2, 1, zoom).Concat(MagicPair(1, 4)).Append(zoom).Append("show").ToArray()).Split("scene: ");
		Assert.Equal("", Shown(shows[^2], 0, "tailName"));
		Assert.NotEqual("", Shown(shows[^1], 0, "tailName"));
		// FLIPPED (1_18): a face-down tile is selected by its turning clip
		string flipped = run.Run(Play(1, 18, "tap " + Tile(0), "wait 0.5", "tap " + Tile(1), "wait 0.5").ToArray());
		Assert.Contains("score \"1/14\"", flipped);
	}

	static GameItemData Data(string attributes, string weights) => new GameItemData(new Dictionary<string, object> {
		["id"] = 1L, ["name"] = "", ["image"] = "", ["attributes"] = attributes.Split(' ').Cast<object>().ToList(),
		["weights"] = weights.Split(' ').Select(w => (object)long.Parse(w)).ToList() });

	[Fact]
	public void PairScoresTenTimesTheSmallerWeightOfEachSharedAttribute() {
		EngineHost.DataPath = new PlayerRun().DataDir;
		GameItemData apple = Data("red fruit round", "2 3 2");
		List<string> texts = new List<string>();
		int count = 0;
		Assert.Equal(20 + 20, GameItem.compareObjects(apple, Data("round toy red", "3 3 3"), texts, ref count));
		Assert.Equal(new[] { "red", "round" }, texts);
		Assert.Equal(2, count);
		Assert.Equal(0, GameItem.compareObjects(apple, Data("toy", "3"), null, ref count));
		Assert.Equal(0, GameItem.compareObjects(apple, Data("fruit", "0"), null, ref count)); // a weight of 0 makes no pair
	}
}
