using Xunit;

public class StartTests {
	[Fact]
	public void StartsToTheMainMenu() {
		string output = new PlayerRun().Run("wait 5", "show");
		Assert.Contains("scene: WIC_MainMenu", output);
	}
}
