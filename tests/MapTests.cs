using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

public class MapTests {
	const string Map = "WIC/scenes/WIC_Puzzle/contents/StageListScroller/";

	// a PlayerRun whose profile (SaveManager's "save" in PlayerPrefs) starts with these fields; tutorial done
	static PlayerRun WithProfile(string fields) {
		var run = new PlayerRun();
		Directory.CreateDirectory(run.DataDir);
		var prefs = new { strings = new Dictionary<string, string> { ["save"] = "{\"tutorialStep\":42," + fields + "}" } };
		// The "save" string is written straight into this run's PlayerPrefs file.
		File.WriteAllText(Path.Combine(run.DataDir, "PlayerPrefs.json"), JsonSerializer.Serialize(prefs));
		return run;
	}

	// the output of each show, in order
	static string[] Shows(string output) => output.Split("scene: ").Skip(1).ToArray();

	[Fact]
	public void MapShowsStagesStarsAndOpensAvailableQuests() {
		// 1_1 has 3 stars and 1_2 has 1. Piece 3 has none yet, so piece 4 stays shut. The third
		// moveRight is a try past the last page.
		var s = Shows(WithProfile("\"stars\":{\"1_1\":3,\"1_2\":1}").Run("wait 5", "signal WIC_MainMenu AsGuest", "signal WIC_MainMenu openPuzzle", "wait 3", "show",
			"tap " + Map + "Stage1/contents/puzzles4", "wait 1", "show", "tap " + Map + "Stage1/contents/puzzles3", "wait 1", "show",
			"signal WindowQuest hideWindow", "wait 1", "signal StageListScroller moveRight", "wait 1", "signal StageListScroller moveRight", "wait 1",
			"signal StageListScroller moveRight", "wait 1", "show"));
		Assert.Contains(Map + "Stage1/contents/levelLabel \"Stage 1\"", s[0]);
		Assert.Contains(Map + "Stage1/contents/image stage_1.png", s[0]);
		// The "\n" matches only the piece's own line, not its children.
		Assert.DoesNotContain(Map + "Stage1/contents/puzzles1\n", s[0]); // three stars: the piece is done and hidden
		Assert.Contains(Map + "Stage1/contents/puzzles2/stars1 ", s[0]);
		// One star shows stars1 only.
		Assert.DoesNotContain("puzzles2/stars2", s[0]);
		Assert.Contains("windows: (none)", s[1]); // piece 4 follows a piece without stars
		Assert.Contains("windows: WindowQuest", s[2]);
		Assert.Contains("title \"Level 1-3\"", s[2]);
		Assert.Contains("description1 \"Make 6 pairs.\"", s[2]);
		Assert.Contains("WindowQuest/contents/typePanels1 ", s[2]);
		Assert.Contains(Map + "Stage3/contents/levelLabel \"Stage 3\"", s[3]); // the last page, and no further
	}

	// stage 1 done, stage 2 (3 keys) tapped and bought with 500 coins
	static string[] BuyStage2() => Shows(WithProfile("\"coins\":500,\"stars\":{" + string.Join(",", Enumerable.Range(1, 20).Select(i => "\"1_" + i + "\":1")) + "}")
		.Run("wait 5", "signal WIC_MainMenu AsGuest", "signal WIC_MainMenu openPuzzle", "wait 3", "signal " + Map + "Stage2 Unlock", "wait 1", "show",
			"signal WindowRequestKey BuyKeys", "wait 1", "signal WindowOpenPuzzleNow Buy", "wait 1", "tap " + Map + "Stage2/contents/puzzles1", "wait 1", "show"));

	[Fact]
	public void BuyingOpensTheLockedStage() {
		var s = BuyStage2();
		Assert.Contains("windows: WindowRequestKey", s[0]);
		Assert.Contains(Map + "Stage2/contents/lockedLevel", s[0]);
		// 500 coins less 150 for the keys leaves 350.
		Assert.Contains("coinsText \"350\"", s[1]);
		Assert.DoesNotContain("lockedLevel", s[1]);
		Assert.Contains("title \"Level 2-1\"", s[1]); // the new stage's first piece opens its quest
	}
}
