using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PlayGamesTests {
	/// <summary>
	/// The trailing space lets the method name follow.
	/// </summary>
	const string Panel = "signal WindowSettings/contents/PlayGames ";

	[Fact]
	public void WinUnlocksItsAchievementOnce() {
		string tile = "tap buttons/gameButton(Clone)";
		// Two CheckState calls: the first signs out, the second signs in again.
		string output = AdsTests.WithProfile("").Run("wait 5", "signal WIC_MainMenu AsGuest", "signal WIC_MainMenu Settings", "wait 1",
			Panel + "PlayGamesCheckState", "wait 1", "show", Panel + "PlayGamesCheckState", "wait 1", "show", "signal WindowSettings hideWindow",
			"signal WIC_MainMenu openPuzzle", "wait 3", "tap WIC_Puzzle/contents/StageListScroller/Stage1/contents/puzzles1", "wait 1",
			"signal WindowQuest playGame", "wait 4", // level 1-1, a BASE quest: seven pairs, then no pair is left
			tile + "[0]", tile + "[14]", "wait 1", tile + "[2]", tile + "[9]", "wait 1", tile + "[5]", tile + "[10]", "wait 1", tile + "[1]", tile + "[13]", "wait 1",
			tile + "[3]", tile + "[15]", "wait 1", tile + "[7]", tile + "[6]", "wait 1", tile + "[4]", tile + "[12]", "wait 5", "show",
			"signal WindowWin openPuzzle", "wait 3", "signal WindowSettings showWindow", "wait 1", Panel + "PlayGamesAchievments");
		string[] s = output.Split("scene: ");
		Assert.Contains("PlayGames/loginText \"Sign in\"", s[1]); // signed out from the panel
		Assert.Contains("PlayGames/loginText \"Sign out\"", s[2]); // and in again
		Assert.Contains("windows: WindowWin\n", s[3]);
		// This regex needs "unlock" right after the tag, so the achievements listing line is not
		// counted.
		Assert.Single(Regex.Matches(output, @"\[GooglePlay\] unlock achievement_carpe_diem\n")); // the first BASE quest won
		Assert.Contains("[GooglePlay] achievements: unlock achievement_carpe_diem\n", output);
	}

	[Fact]
	public void AcceptedGiftAddsALife() {
		var window = AdsTests.RewardWindow("{\"rew\":\"life\",\"count\":1,\"prob\":1}");
		// Prepare comes before the pending request, so a handler is there to take it.
		Singleton<PlayGamesHelper>.Instance.Prepare(); // signs in; the gift handlers listen
		int lives = Singleton<SaveManager>.Instance.GetLives();
		GooglePlayManager.AddPendingRequest(); // a friend's gift waits: the inbox opens and the player accepts it
		AdsTests.Collect(window);
		Assert.Equal(lives + 1, Singleton<SaveManager>.Instance.GetLives());
	}
}
