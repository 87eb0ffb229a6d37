// Stand-in for the game's own server: the console program that runs it on the WIC_SERVER setting until Ctrl+C.
using System;
using System.IO;
using System.Threading;

namespace GameServerStub {
	static class Program {
		public static void Main() {
			string url = Environment.GetEnvironmentVariable("WIC_SERVER");
			if (string.IsNullOrEmpty(url)) url = "http://127.0.0.1:8765";
			GameServer server = new GameServer(url, Path.Combine(AppContext.BaseDirectory, "data"));
			server.Start();
			Console.WriteLine("[GameServer] listening on " + url);
			ManualResetEvent quit = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
			quit.WaitOne();
			server.Stop();
		}
	}
}
