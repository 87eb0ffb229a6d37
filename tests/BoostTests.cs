using System.Linq;
using Xunit;
using static LevelTests;

public class BoostTests {
	/// <summary>
	/// Each run ends in a show, so splitting at "scene: " makes shows[^1] the last show and
	/// shows[^2] the one before it.
	/// </summary>
	static string[] Shows(PlayerRun run, int stage, int piece, params string[] then) => run.Run(Play(stage, piece, then).ToArray()).Split("scene: ");

	[Fact]
	public void MagicTouchPairsAnyTwoTilesAndIsGivenBackWhenUsedTwice() {
		// The second Use takes back the first, so the show after both still reads 2. The magic
		// pair then spends one, leaving 1.
		string[] shows = Shows(Profile(0, ",\"magicTouch\":2"), 1, 1,
			new[] { "signal MagicTouch Use", "signal MagicTouch Use", "show" }.Concat(MagicPair(0, 1)).ToArray());
		Assert.Contains("MagicTouch/count \"2\"", shows[^2]);
		Assert.Contains("MagicTouch/count \"1\"", shows[^1]);
		Assert.Contains("score \"50\"", shows[^1]);
		Assert.Contains("Pairs: 1/4", shows[^1]);
	}

	[Fact]
	public void ExtraTilesFillTheFreeCellsOnly() {
		// The first ExtraTiles use comes on a full board, so it brings the notice and keeps its
		// count. The pair frees two cells, which the second use fills.
		string[] shows = Shows(Profile(0, ",\"magicTouch\":1,\"extraTiles\":1"), 1, 1,
			new[] { "signal ExtraTiles Use", "show", "signal WindowNotification hideWindow" }.Concat(MagicPair(0, 1)).Concat(new[] { "signal ExtraTiles Use", "wait 3" }).ToArray());
		Assert.Contains("works only when there is free room", shows[^2]);
		Assert.Contains("ExtraTiles/count \"1\"", shows[^2]);
		Assert.Contains("ExtraTiles/count \"+\"", shows[^1]);
		Assert.Contains("gameButton(Clone)[17]/iconRenderer", shows[^1]);
		Assert.Contains("Tiles: 16/18", shows[^1]);
	}

	[Fact]
	public void XrayDealsTheBoardAndTheQueueAgain() {
		// One piece won opens piece 2. After the deal, cell 0 is gone and cell 31 has a tile.
		string[] shows = Shows(Profile(1, ",\"xrayVision\":1"), 1, 2, "signal Xray Use", "wait 3");
		Assert.Contains("Xray/count \"+\"", shows[^1]);
		Assert.DoesNotContain("gameButton(Clone)[0]/", shows[^1]);
		Assert.Contains("gameButton(Clone)[31]/iconRenderer", shows[^1]);
		Assert.Contains("Tiles: 20/20", shows[^1]);
	}

	[Fact]
	public void UndoBringsThePairBackWithItsScore() {
		string[] shows = Shows(Profile(0, ",\"magicTouch\":1,\"undoMove\":1"), 1, 1,
			new[] { "signal Undo Use", "show", "tap " + Tile(0), "signal WindowNotification hideWindow" }.Concat(MagicPair(0, 1)).Concat(new[] { "signal Undo Use", "wait 1" }).ToArray());
		Assert.Contains("There is no move to undo.", shows[^2]);
		Assert.Contains("error: " + Tile(0) + " is behind ShadowMask/ShadowMask(Clone)/Shadow, which takes the tap", shows[^2]); // the notice's shadow covers the board
		Assert.Contains("Undo/count \"+\"", shows[^1]);
		Assert.Contains("Pairs: 0/4", shows[^1]);
		Assert.Contains("score \"0\"", shows[^1]);
		Assert.Contains("Tiles: 16/16", shows[^1]);
	}

	[Fact]
	public void BuysABoostWithEnoughCoinsAndOffersTheShopWithTooFew() {
		// the quest window sells one Magic Touch at the quest price (60 of 100 coins); in the level, 40 coins don't buy X-ray (60)
		string[] shows = Purchase(Profile(0, ",\"coins\":100"));
		Assert.Contains("Coins/coinsText \"40\"", shows[^2]);
		Assert.Contains("MagicTouch/contents/count \"1\"", shows[^2]);
		Assert.Contains("windows: WindowXRay, WindowShop", shows[^1]);
		Assert.Contains("Xray/count \"+\"", shows[^1]);
		Assert.Contains("MagicTouch/count \"1\"", shows[^1]);
	}

	/// <summary>
	/// The quest's Buy spends 60 of 100 coins. The 40 left can't pay for X-ray in the level, so its
	/// window leads on to the shop.
	/// </summary>
	static string[] Purchase(PlayerRun p) => p.Run("wait 5", "signal WIC_MainMenu AsGuest", "signal WIC_MainMenu openPuzzle", "wait 3",
		"tap WIC_Puzzle/contents/StageListScroller/Stage1/contents/puzzles1", "wait 1", "signal WindowQuest/contents/MagicTouch Buy", "wait 1", "show",
		"signal WindowQuest playGame", "wait 4", "signal Xray Use", "wait 1", "signal WindowXRay buy", "wait 1", "show").Split("scene: ");
}
