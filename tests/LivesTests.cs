using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class LivesTests {
	// the player opens the shop from the menu and closes it: the game takes the server's shop settings (data/shop.json)
	internal static readonly string[] Shop = { "wait 5", "signal WIC_MainMenu AsGuest", "signal WIC_MainMenu/contents/Coins Add", "wait 1", "signal WindowShop hideWindow", "wait 1" };

	[Fact]
	public void SpentLivesOpenNoLivesAndOneComesBackAfterTheRestoreTime() {
		var run = new PlayerRun();
		// with the server's 20 minutes a life, the first start and four restarts spend the five lives; the fifth restart finds none
		string output = run.Run(Shop.Concat(WinLoseTests.Level1).Concat(Enumerable.Repeat(new[] { "signal WIC_MainGame restartGame", "wait 4" }, 5).SelectMany(c => c)).Append("show").ToArray());
		Assert.Contains("windows: WindowNoLives", output);
		// 19:5x allows for a few seconds passing before the show.
		Assert.Matches("timeToLifeTimer \"(20:00|19:5\\d)\"", output);
		Assert.Equal(0, (int)WinLoseTests.Profile(run)["lives"]);
		// 20 minutes later, the shop opened again
		WinLoseTests.Profile(run, s => s["lastUsedLive"] = (long)s["lastUsedLive"] - TimeSpan.FromMinutes(20).Ticks);
		output = run.Run(Shop.Append("show").ToArray());
		Assert.Contains("text WIC/scenes/WIC_MainMenu/contents/Lives/lifes \"1\"", output);
	}

	[Fact]
	public void TheShopsRestoreTimeIsTheOneUsed() {
		UnityEngine.EngineHost.DataPath = Directory.CreateTempSubdirectory("wic-lives").FullName;
		TimeSpan old = WindowShop.LIVES_RESTORE_TIME;
		try {
			// 1 minute + 30 seconds = 90 seconds.
			new UnityEngine.GameObject("shop").AddComponent<WindowShop>().GetShop(new Dictionary<string, object> { ["lives_restore_min"] = 1L, ["lives_restore_sec"] = 30L });
			Assert.Equal(TimeSpan.FromSeconds(90), WindowShop.LIVES_RESTORE_TIME);
			SaveManager save = Singleton<SaveManager>.Instance;
			save.RestoreLives();
			while (save.GetLives() >= 5) save.DecLives();
			Assert.Equal("01:30", save.TimeToRestoreLiveAsString());
		} finally {
			// The time is static, so the default is put back for other tests.
			WindowShop.LIVES_RESTORE_TIME = old;
		}
	}
}
