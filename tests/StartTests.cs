using Xunit;

public class StartTests {
	// the preloader loads scene WIC and the main menu shows a new user's profile; a restart on the same data folder keeps it
	[Fact]
	public void StartsToTheMainMenu() {
		var run = new PlayerRun();
		// On a new profile the menu shows no coins until GetCoins. The next start shows the 1000
		// it gave.
		string first = run.Run("wait 5", "show", "signal WIC_MainMenu GetCoins");
		Assert.Contains("scene: WIC_MainMenu", first);
		Assert.Contains("Lives/lifes \"5\"", first);
		Assert.DoesNotContain("coinsText", first);
		string second = run.Run("wait 5", "show");
		Assert.Contains("scene: WIC_MainMenu", second);
		Assert.Contains("Coins/coinsText \"1000\"", second);
		// a saved field that no longer reads as its type keeps its default; the fields after it load and stay saved
		WinLoseTests.Profile(run, save => save["lockedLevelOpened"] = "maybe");
		Assert.Contains("Coins/coinsText \"1000\"", run.Run("wait 5", "show"));
		// The coins field after the bad one stays in the save.
		Assert.Equal(1000, (int)WinLoseTests.Profile(run)["coins"]);
	}
}
