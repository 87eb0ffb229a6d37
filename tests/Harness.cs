using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as a user does: the Player in a child process, fed a command script, on its own data folder and server port.
public class PlayerRun {
	public readonly string DataDir = Path.Combine(Path.GetTempPath(), "wic-test-" + Guid.NewGuid().ToString("N"));

	public string Run(params string[] commands) {
		int port;
		// Port 0 lets the OS pick a free port. The probe is stopped so the port is left open for
		// the server address given to the Player.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll")) {
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
			WorkingDirectory = AppContext.BaseDirectory
		};
		info.Environment["WIC_DATA"] = DataDir;
		info.Environment["WIC_SERVER"] = "http://127.0.0.1:" + port;
		info.Environment["LC_ALL"] = "C"; // a phone without a language of its own: English, whatever this machine's locale
		using Process p = Process.Start(info);
		// The trailing "quit" ends the script, and closing stdin means the Player reads no further
		// input.
		p.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
		p.StandardInput.Close();
		// Stderr is read asynchronously while stdout is read to its end, so neither pipe can fill
		// up and stall the child.
		var err = p.StandardError.ReadToEndAsync();
		string output = p.StandardOutput.ReadToEnd();
		// The limit is 120000 ms, two minutes.
		Assert.True(p.WaitForExit(120000), "the Player did not stop");
		return output + err.Result;
	}
}
