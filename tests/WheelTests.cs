/*
 * Checks the lucky wheel window, starting each run from the command list LivesTests.Shop. The
 * first test goes to the puzzle map, opens the first piece and pauses and resumes, after which the
 * free spin window opens by itself. It then spins and reads the sectors and the lives. The second
 * test spends the free spin and tries a paid spin without coins, which opens the shop. It then
 * takes coins and spins again.
 */
using System.Linq;
using Xunit;

public class WheelTests {
	const string Wheel = "WIC/windows/WindowLuckyWheel/contents/";

	[Fact]
	public void BackOnTheMapTheFreeSpinOpensByItselfAndGrantsItsSector() {
		string output = new PlayerRun().Run(LivesTests.Shop.Concat(new[] { "signal WIC_MainMenu openPuzzle", "wait 3",
			"signal WindowRules hideWindow", "wait 1", "tap WIC_Puzzle/contents/StageListScroller/Stage1/contents/puzzles1", "wait 1",
			"signal WindowQuest hideWindow", "wait 1", "pause", "resume", "wait 1", "show",
			"signal WindowLuckyWheel Spin", "wait 6", "signal WindowLuckyWheel Spin", "wait 1", "show" }).ToArray());
		// The window appeared without any tap on the wheel.
		Assert.Contains("windows: WindowLuckyWheel", output);
		// the server's first-spin table: eight sectors, the fifth (three lives) always wins
		Assert.Contains(Wheel + "sectors1/text \"1\"", output);
		Assert.Contains(Wheel + "sectors5/text \"3\"", output);
		Assert.Contains(Wheel + "sectors7/text \"20\"", output);
		// Eight lives are expected after the winning sector of three lives.
		Assert.Contains("WIC_Puzzle/contents/Lives/lifes \"8\"", output);
	}

	[Fact]
	public void APaidSpinCostsItsCoinsAndOpensTheShopWhenShort() {
		string output = new PlayerRun().Run(LivesTests.Shop.Concat(new[] { "tap LuckyWheel", "wait 1",
			"signal WindowLuckyWheel Spin", "wait 6", "signal WindowLuckyWheel Spin", "wait 1", // the free spin
			"tap LuckyWheel", "wait 1", "signal WindowLuckyWheel Spin", "wait 1", "show", // no coins
			"signal WindowShop hideWindow", "signal WIC_MainMenu GetCoins", "signal WindowLuckyWheel Spin", "wait 1", "show" }).ToArray());
		// The price is read from the window, so this checks the value the server sent.
		Assert.Contains(Wheel + "spinPrice \"90\"", output); // the server's price
		Assert.Contains("windows: WindowLuckyWheel, WindowShop", output);
		// GetCoins gives 1000 coins, as StartTests shows, and the 90-coin spin leaves 1000 - 90 =
		// 910.
		Assert.Contains("contents/Coins/coinsText \"910\"", output);
	}
}
