/*
 * Checks the game's texts and images. The first test runs the player with WIC_DEVELOP set,
 * switches to Russian and reads the main menu, a notice and the dropped profile. A second run
 * without the variable finds Develop inactive. The second test loads both languages into
 * TextManager and checks parameters and plural forms. The third test serves an image from a local
 * HttpListener and counts requests while NetworkHelper.LoadSprite is called three times: a stale
 * file on disk is replaced, the next call is served from memory, and a copied file is served from
 * the cache folder.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using UnityEngine;
using Xunit;

public class TextsTests {
	[Fact]
	public void DeveloperModeShowsItsToolsAndNoticesSpeakTheChosenLanguage() {
		Environment.SetEnvironmentVariable("WIC_DEVELOP", "1");
		string output;
		try {
			// After DropSave the last "show" reflects a profile with no coins.
			output = new PlayerRun().Run("wait 5", "signal WIC_MainMenu AsGuest", "signal Develop OnChanged", "signal WIC_MainMenu GetCoins",
				"signal WIC_MainMenu Settings", "signal WindowSettings SetLanguageRU", "signal WindowSettings hideWindow",
				"signal WindowNotification ComingSoon", "wait 1", "show", "signal WindowNotification Ok", "signal WIC_MainMenu DropSave", "wait 2", "show");
		} finally { Environment.SetEnvironmentVariable("WIC_DEVELOP", null); }
		Assert.DoesNotContain("error:", output); // the Develop object is active
		Assert.Contains("text WIC/scenes/WIC_MainMenu/contents/Coins/coinsText \"1000\"", output);
		Assert.Contains("sprite WIC/scenes/WIC_MainMenu/contents/Logo ruPictureFB", output);
		Assert.Contains("text WIC/windows/WindowNotification/contents/body \"Новые этапы скоро появятся!\"", output);
		Assert.Matches("gui \"[1-9]\\d*/0/", output); // StatInformer: requests sent, none dropped
		// The text after the last "scene:" is the final show, taken after DropSave.
		Assert.DoesNotContain("coinsText", output.Substring(output.LastIndexOf("scene:"))); // the profile dropped
		// This run has no WIC_DEVELOP, so signalling Develop fails.
		Assert.Contains("error: no active object Develop", new PlayerRun().Run("wait 5", "signal Develop OnChanged"));
	}

	[Fact]
	public void TextsTakeParametersAndPluralsInBothLanguages() {
		EngineHost.DataPath = Directory.CreateTempSubdirectory("wic-texts").FullName;
		TextManager texts = Singleton<TextManager>.Instance;
		Assert.True(texts.LoadLanguage("en"));
		Assert.Equal("Finish in 1 move for three stars.", texts.GetText("StepLevel18Step5_1", "1").Trim());
		Assert.Equal("Finish in 3 moves for three stars.", texts.GetText("StepLevel18Step5_1", "3").Trim());
		Assert.Equal("Level 2-5", texts.GetText("title", "2", "5").Trim());
		// An unknown key comes back unchanged instead of throwing.
		Assert.Equal("no_such_key", texts.GetText("no_such_key"));
		Assert.True(texts.LoadLanguage("ru"));
		Assert.Equal("Пройди за 1 ход, чтобы получить три звезды.", texts.GetText("StepLevel18Step5_1", "1").Trim());
		Assert.Equal("Пройди за 3 хода, чтобы получить три звезды.", texts.GetText("StepLevel18Step5_1", "3").Trim());
		// Russian takes a different plural form for 1, 3 and 7, so all three counts are checked.
		Assert.Equal("Пройди за 7 ходов, чтобы получить три звезды.", texts.GetText("StepLevel18Step5_1", "7").Trim());
		// TextManager is a singleton, so English is restored for tests that run after this one.
		texts.LoadLanguage("en");
	}

	[Fact]
	public void AnImageIsFetchedOnceThenServedFromTheCache() {
		EngineHost.DataPath = Directory.CreateTempSubdirectory("wic-images").FullName;
		byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");
		string md5 = Convert.ToHexStringLower(MD5.HashData(png)), name = Guid.NewGuid().ToString("N");
		// Binding port 0 makes the OS choose a free port, which is then released so the
		// HttpListener can take it.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		int requests = 0;
		using var server = new HttpListener();
		server.Prefixes.Add(url);
		server.Start();
		new Thread(() => {
			// Every request gets the same bytes, and the count uses Interlocked because the test
			// thread reads it. When the using block disposes the listener, GetContext throws, and
			// the empty catch ends the thread.
			try { while (true) { var c = server.GetContext(); Interlocked.Increment(ref requests); c.Response.OutputStream.Write(png); c.Response.Close(); } } catch { }
		}) { IsBackground = true }.Start();
		int served = 0;
		// LoadSprite completes over later frames, so ten frames (a third of a second) are pumped
		// before anything is checked.
		void Load(string file) {
			Singleton<NetworkHelper>.Instance.LoadSprite(url + file, s => served++, md5, true);
			for (int i = 0; i < 10; i++) EngineHost.Frame(1f / 30);
		}
		// The three-byte file's hash does not match md5, so the first load must fetch the image
		// from the server.
		File.WriteAllBytes(Path.Combine(EngineHost.DataPath, name + "a.png"), new byte[] { 1, 2, 3 }); // a stale copy: its MD5 differs
		Load(name + "a.png");
		Assert.Equal(1, requests);
		// The download overwrote the stale file with the served bytes.
		Assert.Equal(png, File.ReadAllBytes(Path.Combine(EngineHost.DataPath, name + "a.png")));
		Load(name + "a.png"); // from memory
		// The b copy was never requested, so it can only be found in the cache folder, with a
		// matching hash.
		File.Copy(Path.Combine(EngineHost.DataPath, name + "a.png"), Path.Combine(EngineHost.DataPath, name + "b.png"));
		Load(name + "b.png"); // from the cache folder
		Assert.Equal(1, requests);
		// Each of the three loads called the callback once, though only one request reached the
		// server.
		Assert.Equal(3, served);
	}
}
