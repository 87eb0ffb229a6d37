using System;
using System.Linq;
using Xunit;

public class FriendsTests {
	// signed in through the VK stand-in, the login bonus window put away
	static readonly string[] SignIn = { "wait 5", "signal WIC_MainMenu Login", "wait 1", "signal WindowAdReward hideWindow", "wait 1" };

	// with the server's requests and the VK stand-in's calls printed
	static string Verbose(PlayerRun run, params string[] commands) {
		// ProcessStartInfo copies this process's environment, so the variable reaches the Player.
		// The finally clears it even if Run throws, so later runs stay quiet.
		Environment.SetEnvironmentVariable("WIC_VERBOSE", "1");
		try { return run.Run(commands); } finally { Environment.SetEnvironmentVariable("WIC_VERBOSE", null); }
	}

	[Fact]
	public void FirstSignInGrantsTheLoginBonusOnce() {
		var run = new PlayerRun();
		string output = run.Run("wait 5", "signal WIC_MainMenu Login", "wait 1", "show",
			"signal WindowAdReward ClickOk", "wait 1.5", "signal WindowAdReward ClickOk", "wait 1", "show");
		Assert.Contains("windows: WindowAdReward", output);
		Assert.Contains("text WIC/windows/WindowAdReward/contents/body1 \"+200 coins\"", output);
		Assert.Contains("text WIC/scenes/WIC_MainMenu/contents/Coins/coinsText \"200\"", output);
		Assert.Equal("vk1001", (string)WinLoseTests.Profile(run)["id"]);
		// the next start signs in again: no second bonus
		output = run.Run("wait 5", "signal WIC_MainMenu Login", "wait 2", "show");
		Assert.DoesNotContain("WindowAdReward", output);
		Assert.Contains("text WIC/scenes/WIC_MainMenu/contents/Coins/coinsText \"200\"", output);
	}

	[Fact]
	public void AcceptedGiftsBecomeLivesAndLeaveTheMailbox() {
		var run = new PlayerRun();
		run.Run("wait 5");
		// With lastUsedLive set to now, no life comes back on its own during the test. So the 5
		// asserted below is 3 plus the two accepted gifts.
		WinLoseTests.Profile(run, s => { s["lives"] = 3; s["lastUsedLive"] = DateTime.Now.Ticks; s["tutorialStep"] = 42; });
		// the requests come first (answered), then the gifts; the keys left then open their window by themselves (tutorial done)
		string output = Verbose(run, SignIn.Concat(new[] { "signal WIC_MainMenu Mails", "wait 1", "signal WindowHelpYourFriends Accept", "wait 1",
			"signal WIC_MainMenu Mails", "wait 1", "show", "signal WindowHelpYourFriends Accept", "wait 1", "signal WIC_MainMenu Mails", "wait 1", "show" }).ToArray());
		Assert.Contains("POST /user/send_life/vk1001 200 {\"to\":[\"vk1002\"]", output);
		Assert.Contains("mailItem(Clone)[1]/text1 \"Ivan Petrov sent you a life\"", output);
		Assert.Contains("POST /user/accept_life/vk1001 200 {\"ids\":[\"vk1002\",\"vk1003\"]", output);
		// Only the last show is checked, after both windows have been answered.
		string last = output.Substring(output.LastIndexOf("scene:"));
		Assert.Contains("text WIC/scenes/WIC_MainMenu/contents/Lives/lifes \"5\"", last);
		Assert.Contains("Title1Text \"Keys\"", last); // the second fetch holds no gift
		Assert.Contains("windows: WindowRequestKey, WindowHelpYourFriends", last);
	}

	[Fact]
	public void AskingForLivesPostsTheRequestAndInvitesFriendsNotInTheGame() {
		string output = Verbose(new PlayerRun(), SignIn.Concat(new[] { "signal WindowNoLives showWindow", "signal WindowNoLives AskFriends", "wait 1", "show",
			"signal WindowSelectFriends Ask", "wait 1" }).ToArray());
		Assert.Contains("mailItem(Clone)[0]/text1 \"Anna\"", output);
		Assert.Contains("mailItem(Clone)[2]/text2 \"Orlova\"", output); // not in the game, listed too
		Assert.Contains("POST /user/request_life/vk1001 200 {\"from\":[\"vk1002\",\"vk1003\",\"vk1004\"]", output);
		Assert.Contains("[VK] invite to 1004:", output);
	}
}
