/*
 * Drives a PlayerRun with text commands and checks the settings window through each command's
 * answer. Answers splits the run's output into per-command answers, so the answer to the n-th
 * command sits at index n-1. The first test calls Run twice on one PlayerRun to restart on the
 * same data, and the second switches the language. The third sets WIC_VERBOSE around its run and
 * clears it in finally, because the variable is process-wide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class SettingsTests {
	const string Toggles = "WindowSettings/contents/";

	// the answer of each command, in order (the output up to its "ok" or "error: ...")
	static List<string> Answers(string output) {
		// Each finished answer ends at an "ok" or "error: " line, and any text after the last such
		// line is dropped.
		var res = new List<string>();
		string cur = "";
		foreach (string l in output.Split('\n').Select(l => l.TrimEnd('\r'))) {
			cur += l + "\n";
			if (l == "ok" || l.StartsWith("error: ")) { res.Add(cur); cur = ""; }
		}
		return res;
	}

	/// <summary>
	/// A toggle counts as on only when its path line ends in " clicked".
	/// </summary>
	static bool On(string answer, string toggle) => answer.Contains(Toggles + toggle + " clicked\n");

	[Fact]
	public void TogglesAreKeptAcrossARestart() {
		var run = new PlayerRun();
		var a = Answers(run.Run("wait 5", "signal WIC_MainMenu Settings", "wait 1", "show",
			"tap " + Toggles + "Sound", "tap " + Toggles + "Music", "tap " + Toggles + "Notifications", "show"));
		// The answer at index 3 is the first "show", after four commands, so all three toggles
		// start on.
		Assert.True(On(a[3], "Sound") && On(a[3], "Music") && On(a[3], "Notifications"));
		// The answer at index 7 is the second "show", after one tap on each toggle.
		Assert.False(On(a[7], "Sound") || On(a[7], "Music") || On(a[7], "Notifications"));
		var b = Answers(run.Run("wait 5", "signal WIC_MainMenu Settings", "wait 1", "show"));
		// Asserts the Sound line is present, so the next check cannot pass just because the window
		// is missing.
		Assert.Contains(Toggles + "Sound\n", b[3]);
		Assert.False(On(b[3], "Sound") || On(b[3], "Music") || On(b[3], "Notifications"));
	}

	[Fact]
	public void LanguageSwitchRedrawsTheTexts() {
		var a = Answers(new PlayerRun().Run("wait 5", "signal WIC_MainMenu Settings", "wait 1", "show", "signal WindowSettings SetLanguageRU", "show"));
		Assert.Contains("loginText \"Sign ", a[3]);
		Assert.Contains("loginText \"В", a[5]);
	}

	[Fact]
	public void NotificationsAreScheduledOnPauseOnlyWithTheOptionOn() {
		Environment.SetEnvironmentVariable("WIC_VERBOSE", "1");
		List<string> a;
		try {
			a = Answers(new PlayerRun().Run("wait 5", "pause", "resume", "signal WIC_MainMenu Settings", "tap " + Toggles + "Notifications", "pause"));
		} finally { Environment.SetEnvironmentVariable("WIC_VERBOSE", null); }
		// The answer at index 1 belongs to "pause", with all options still at their defaults.
		Assert.Contains("[ELAN] scheduled", a[1]);
		Assert.Contains("in 86400 SECOND, every 1 DAY", a[1]); // the return notification, a day later
		Assert.Contains("notifications cancelled", a[2]);
		// The final pause comes after the Notifications tap turned the option off, so verbose
		// output still appears but nothing is scheduled.
		Assert.Contains("[ELAN]", a[5]);
		Assert.DoesNotContain("[ELAN] scheduled", a[5]);
	}
}
