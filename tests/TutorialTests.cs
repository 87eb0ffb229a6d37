using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class TutorialTests {
	const string Mask = "is behind TutorialManager/TutorialMask(Clone)";
	static int Step(PlayerRun run) => (int)WinLoseTests.Profile(run)["tutorialStep"];
	static string Tile(int i) => $"tap buttons/gameButton(Clone)[{i}]";

	// a new profile walks the first level's block (apple 64, strawberry 148, any tile) behind the mask; the step is saved,
	// and a restart inside the block goes back to its start
	[Fact]
	public void FirstLevelBlockWalksBehindTheMaskAndIsSaved() {
		var first = new PlayerRun();
		string start = first.Run(WinLoseTests.Level1.Append("show").ToArray());
		Assert.Contains("TutorialCat(Clone)/Text1 \"Tap the Apple.\"", start);
		Assert.Equal(5, Step(first));
		// A second run of the same profile restarts inside the block.
		first.Run("wait 5");
		Assert.Equal(4, Step(first)); // back to the block's start

		// Keyed by picture, so a picture shown on two tiles would make ToDictionary throw.
		var board = Regex.Matches(start, @"gameButton\(Clone\)\[(\d+)\]/iconRenderer (\S+)").ToDictionary(m => m.Groups[2].Value, m => int.Parse(m.Groups[1].Value));
		int apple = board["apple.png"], strawberry = board["strawberry.png"], other = board.Values.First(i => i != apple && i != strawberry);
		var run = new PlayerRun();
		string output = run.Run(WinLoseTests.Level1.Concat(new[] { Tile(strawberry), Tile(apple), "wait 1", "show", Tile(other), Tile(strawberry), "wait 1", "show",
			Tile(other), "wait 1", "show" }).ToArray());
		// Text before the first "scene: " is dropped, so shows[i] holds the output of show number
		// i + 1.
		var shows = output.Split("scene: ").Skip(1).ToArray();
		// Substring(4) cuts "tap " to match how the log names a masked tile.
		Assert.Contains(Tile(strawberry).Substring(4) + " " + Mask, output); // before the apple, the strawberry takes no tap
		Assert.Contains(Tile(other).Substring(4) + " " + Mask, output);
		Assert.Contains("Text1 \"Now tap the Strawberry.\"", shows[0]);
		Assert.Contains("pair \"Pairs: 1/4\"", shows[1]);
		Assert.Contains("Text1 \"Well done!\"", shows[1]);
		Assert.DoesNotContain("TutorialMask", shows[2]);
		Assert.Equal(8, Step(run)); // the next block: level 1_2
	}
}
