/*
 * Checks buying coin packs, first through a player run and then in-process through EngineHost. The
 * in-process test reads the shop from data/shop.json and captures Console output while Verbose is
 * set. It buys twice, and only the second purchase is approved. It then pumps frames so the
 * balance poll can run, and checks that 550 coins and one analytics transaction arrive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Soomla.Store;
using UnityEngine;
using Xunit;

public class ShopTests {
	[Fact]
	public void AnUnpaidPurchaseGivesNothingAndTheShopStays() {
		string output = new PlayerRun().Run("wait 5", "signal WIC_MainMenu AsGuest", "wait 1", "signal Coins Add", "wait 2",
			"signal items1 Buy", "wait 3", "show");
		Assert.Contains("windows: WindowShop", output);
		// the six on-shop packs fill the six rows in order, the discount packs off the shop leave no gap
		Assert.Contains("WindowShop/contents/items3/coins \"1200\"", output);
		Assert.Contains("WindowShop/contents/items4/coins \"2500\"", output);
		Assert.Contains("WindowShop/contents/items6/coins \"Endless lives\"", output);
		// No coin text anywhere means the unpaid purchase credited nothing.
		Assert.DoesNotContain("coinsText", output);
	}

	[Fact]
	public void AnApprovedPurchaseIsCreditedOnceByTheBalancePoll() {
		// A new empty temp folder keeps this test's saved files apart from other runs.
		EngineHost.DataPath = Directory.CreateTempSubdirectory("wic-shop").FullName;
		SaveManager save = Singleton<SaveManager>.Instance;
		// Keeping a baseline lets the check hold whatever balance the save starts with.
		int coins = save.GetCoins();
		WindowShop shop = new GameObject("shop").AddComponent<WindowShop>();
		shop.GetShop((Dictionary<string, object>)MiniJSON.Json.Deserialize(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "shop.json"))));
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		// Verbose log lines go to Console, so they are captured here and checked for the
		// transaction count.
		Console.SetOut(log);
		EngineHost.Verbose = true;
		try {
			shop.Buy("coins_550"); // not approved: cancelled
			SoomlaStore.ApproveNextPurchase();
			shop.Buy("coins_550");
			Singleton<Game>.Instance.StartRefreshShop();
			// At 1/30 s per frame, 600 frames are 20 simulated seconds.
			for (int i = 0; i < 30 * 20; i++) EngineHost.Frame(1f / 30); // three polls and more
		} finally {
			EngineHost.Verbose = false;
			// Restoring the console in finally keeps later tests' output uncaptured even if a
			// frame throws.
			Console.SetOut(console);
		}
		Assert.Equal(coins + 550, save.GetCoins());
		Assert.Single(Regex.Matches(log.ToString(), @"\[AnalyticsHelper\] Transaction .*coins_550"));
	}
}
