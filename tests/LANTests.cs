using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// A LAN match between two programs on this machine's loopback: the host is the start program, run as a second program
// (the stand-in's Network is one program's), the client is this test's game. The host's broadcast goes to this machine
// only (WW2T_BROADCAST_ADDRESS); as the host holds BROADCAST_PORT here, the client can't bind it to receive: the test
// hands the client the host's address as the broadcast would (Net.StartClient).
public class LANTests
{
	const string SCENARIO = "SCENARIO";

	// The start program with its own data folder, driven by input lines; what it prints is kept.
	class Host : IDisposable
	{
		Process process;
		StringBuilder output = new StringBuilder();

		public Host()
		{
			ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "WW2TStart.dll"));
			info.RedirectStandardInput = true;
			info.RedirectStandardOutput = true;
			info.Environment["WW2T_DATA"] = Path.Combine(Path.GetTempPath(), "ww2t-test-" + Guid.NewGuid().ToString("N"));
			info.Environment["WW2T_BROADCAST_ADDRESS"] = IPLoopback;
			process = Process.Start(info);
			process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
			process.BeginOutputReadLine();
		}

		public void Do(params string[] lines)
		{
			foreach (string line in lines)
			{
				process.StandardInput.WriteLine(line);
			}
			process.StandardInput.Flush();
		}

		public string Output()
		{
			lock (output) return output.ToString();
		}

		public void Dispose()
		{
			if (!process.HasExited) process.Kill();
			process.WaitForExit();
		}
	}

	const string IPLoopback = "127.0.0.1";

	// Lets frames pass on both programs until the condition holds.
	static void Until(Harness client, Host host, Func<bool> condition, string what)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!condition())
		{
			Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "timed out: " + what + "\n" + client.output + "\nHOST:\n" + host.Output());
			host.Do("wait 1", "screen");
			client.Do("wait 1");
			Thread.Sleep(20);
		}
	}
}
