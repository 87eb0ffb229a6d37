using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using MiniJSON;
using UnityEngine;
using Xunit;

public class AdsTests {
	// a profile past the tutorial, with these fields
	internal static PlayerRun WithProfile(string fields) {
		var run = new PlayerRun();
		Directory.CreateDirectory(run.DataDir);
		var prefs = new { strings = new Dictionary<string, string> { ["save"] = "{\"tutorialStep\":42" + fields + "}" } };
		File.WriteAllText(Path.Combine(run.DataDir, "PlayerPrefs.json"), JsonSerializer.Serialize(prefs));
		return run;
	}

	[Fact]
	public void VideoWithNoAdEndsInAdError() {
		string output = WithProfile(",\"neededShowTV\":1").Run("wait 5", "signal WIC_MainMenu AsGuest", "signal WIC_MainMenu openPuzzle", "wait 3", "show",
			"signal WindowWhatchVideo WatchVideo", "wait 1", "show", "signal WindowAdError hideWindow", "wait 1",
			"signal WIC_Puzzle/contents/Coins Add", "wait 1", "signal WindowShop FreeCoins", "wait 1", "show");
		string[] s = output.Split("scene: ");
		Assert.Contains("windows: WindowWhatchVideo\n", s[1]); // the profile's status offers a video
		Assert.Contains("windows: WindowAdError\n", s[2]);
		Assert.Contains("windows: WindowShop, WindowAdError\n", s[3]); // "free coins" in the shop: no network has an ad
	}

	static void Frames(int n) { for (int i = 0; i < n; i++) EngineHost.Frame(1f / 30); }

	// in-process: the reward window as the Player's scene fills it, and the server's ad reward table holding one reward
	internal static WindowAdReward RewardWindow(string reward) {
		EngineHost.DataPath = Directory.CreateTempSubdirectory("wic-ads").FullName;
		Singleton<SaveManager>.Instance.TutorialStep = 42;
		var table = new List<object> { Json.Deserialize(reward) };
		var rewards = WindowShop.GetAdRewards();
		Assert.True(WindowAdReward.InitRewards(ref table, ref rewards));
		var go = new GameObject("WindowAdReward");
		go.SetActive(false);
		Type.GetType("Filler, Player").GetMethod("Part").Invoke(null, new object[] { go, typeof(WindowAdReward), 0 });
		go.SetActive(true);
		Frames(1);
		return go.GetComponent<WindowAdReward>();
	}

	// the player opens the gift, its clip ends (AfterOpen), the player collects, then taps again
	internal static void Collect(WindowAdReward window) {
		Frames(2);
		Assert.True(window.IsShowed);
		window.SendMessage("ClickOk");
		Frames(30);
		window.SendMessage("AfterOpen");
		window.SendMessage("ClickOk");
		window.SendMessage("ClickOk");
		Frames(30);
		Assert.False(window.IsShowed);
		UnityEngine.Object.Destroy(window.gameObject);
		Frames(1);
	}

	[Fact]
	public void FinishedVideoGrantsItsRewardOnce() {
		var window = RewardWindow("{\"rew\":\"coins\",\"count\":7,\"prob\":1}");
		Singleton<AdsManager>.Instance.Prepare();
		Frames(2); // AdsManager and AdColonyHelper start: AdColony's callbacks reach the game
		int coins = Singleton<SaveManager>.Instance.GetCoins();
		AdColony.OnV4VCResult(true, "v4vc", 1);
		Collect(window);
		Assert.Equal(coins + 7, Singleton<SaveManager>.Instance.GetCoins());
	}
}
