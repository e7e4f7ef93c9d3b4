using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

// A LAN match between two programs on this machine's loopback: the host is the start program, run as a second program
// (the stand-in's Network is one program's), the client is this test's game. The host's broadcast goes to this machine
// only (WW2T_BROADCAST_ADDRESS). As the host holds BROADCAST_PORT here, the client can't bind it to receive the
// broadcast: the test hands the client the host's address as the broadcast would (Net.StartClient).
public class LANTests
{
	const string LOOPBACK = "127.0.0.1";

	// The start program with a data folder of its own, driven by input lines.
	class Host : IDisposable
	{
		Process process;
		StringBuilder output = new StringBuilder();
		int screens;

		public Host()
		{
			// Runs the start program built next to the test assembly, with its own data folder and
			// the same loopback broadcast address as the client.
			ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "WW2TStart.dll") + "\"");
			info.RedirectStandardInput = true;
			info.RedirectStandardOutput = true;
			info.Environment["WW2T_DATA"] = Path.Combine(Path.GetTempPath(), "ww2t-test-" + Guid.NewGuid().ToString("N"));
			info.Environment["WW2T_BROADCAST_ADDRESS"] = LOOPBACK;
			process = Process.Start(info);
			// Output lines arrive on another thread, so the buffer is locked wherever it is read
			// or written.
			process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
			process.BeginOutputReadLine();
		}

		public void Do(params string[] lines)
		{
			// After the host exits, input lines are dropped instead of written to its closed
			// input.
			if (process.HasExited)
			{
				return;
			}
			foreach (string line in lines)
			{
				process.StandardInput.WriteLine(line);
			}
			process.StandardInput.Flush();
		}

		// What the host shows now (an unknown input line marks the end of it).
		public string Screen()
		{
			if (process.HasExited)
			{
				return "(closed)";
			}
			// The host answers an unknown line by naming it. A new marker per call keeps an
			// earlier answer from ending this read.
			string end = "unknown input: end" + ++screens;
			Do("screen", "end" + screens);
			Stopwatch watch = Stopwatch.StartNew();
			while (true)
			{
				lock (output)
				{
					string s = output.ToString();
					int i = s.IndexOf(end);
					if (i >= 0)
					{
						// Everything up to and including the marker is removed, so the next read
						// starts after it.
						output.Remove(0, i + end.Length);
						return s.Substring(0, i);
					}
				}
				Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "the host does not answer");
				Thread.Sleep(5);
			}
		}

		public void Dispose()
		{
			if (!process.HasExited)
			{
				process.Kill();
			}
			// Kill is skipped when the host has already gone, so the second Dispose (by using,
			// after the explicit one) only waits.
			process.WaitForExit();
		}
	}

	// Lets frames pass on both programs until the condition holds.
	static void Until(Harness client, Host host, Func<bool> condition)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!condition())
		{
			if (watch.Elapsed > TimeSpan.FromSeconds(20))
			{
				Assert.Fail("timed out; the client shows:\n" + client.Do("screen") + "\nthe host shows:\n" + host.Screen());
			}
			// Both programs get a frame each round, because the condition may depend on either
			// side.
			host.Do("wait 1");
			client.Do("wait 1");
			Thread.Sleep(5);
		}
	}

	// The client joins (its receiver can't have BROADCAST_PORT: the host holds it) and gets the host's address.
	static void Join(Harness client, string button)
	{
		client.Do("click Play Match", "click " + button);
		client.game.net.StartClient(LOOPBACK);
	}

	[Fact]
	public void HostAndClientPlayOneMatch()
	{
		// Set in this process too, before the client's Game is created, so both sides use
		// loopback.
		Environment.SetEnvironmentVariable("WW2T_BROADCAST_ADDRESS", LOOPBACK);
		Harness client = new Harness();
		Assert.DoesNotContain("LAN Role Select", client.Do("screen"));
		using (Host host = new Host())
		{
			host.Do("click Play Match", "click Show Console", "type 0 engine CreateMatch false false false m Outpost scenarioAttacker",
				"click LAN (Host)", "click m", "click Load");
			// the host chooses its side, then waits for the client
			Assert.Contains("LAN Role Select", host.Screen());
			host.Do("click OK");
			Assert.DoesNotContain("LAN Role Select", host.Screen());

			// the client loads the scenario of its own: the hash is checked
			Join(client, "LAN (Client)");
			client.Do("click Show Console");
			Until(client, host, () => client.game.net.isConnectedToOtherPlayer);
			string screen = client.Do("screen");
			Assert.Contains("Loading Scenario ...", screen);
			Assert.Contains("Text: Phase\\nSetup", screen);
			Assert.Contains("Text: Russian\\nYou", screen);

			// a command done on one side is done on the other
			client.Do("click End Inspection");
			Until(client, host, () => host.Screen().Contains("0 scenarioDefender EndInspection True False True"));
			host.Do("click End Inspection");
			Until(client, host, () => client.Do("screen").Contains("1 scenarioAttacker EndInspection True False True"));

			// the dice of the host's commands come across, whatever the client's own dice would roll
			client.Do("click Commit Setup", "click Yes, I'm done");
			Until(client, host, () => host.Screen().Contains("Setup committed by Russian"));
			host.Do("click Commit Setup", "click Yes, I'm done");
			Until(client, host, () => client.Do("screen").Contains("Place Sniper by Russian"));
			client.Do("type 0 scenarioDefender SelectCounter true true true 17 false",
				"type 0 scenarioDefender SelectLocation true true true 12", "click Place Sniper", "click Commit Sniper");
			Until(client, host, () => host.Screen().Contains("Place Sniper by German"));
			// The client's own dice are fixed here. Matching wind rolls below show the host's roll
			// was used, not the client's.
			UnityEngine.Random.seed = 1;
			host.Do("type 0 scenarioAttacker SelectCounter true true true 16 false", "type 0 scenarioAttacker SelectLocation true true true 43",
				"click Place Sniper", "click Commit Sniper");
			Until(client, host, () => client.game.ww2t.scenario.phaseName == Scenario.PHASE_NAME_RALLY);
			string wind = client.Do("screen");
			// The wind line, up to its line end, as the client shows it.
			wind = wind.Substring(wind.IndexOf("Wind change DR")).Split('\n')[0];
			Assert.Contains(wind, host.Screen());
			// No rolls are left over from a log file on the client.
			Assert.Empty(client.game.ww2t.dice.logFileRolls);

			// the client leaves: the host shows it and waits; the client comes back and gets the match as it is
			client.Do("click Exit Play");
			Until(client, host, () => host.Screen().Contains("Client with IP 127.0.0.1 disconnected"));
			Join(client, "LAN (Client sync w/Master)");
			Until(client, host, () => client.game.net.isConnectedToOtherPlayer);
			screen = client.Do("screen");
			Assert.Contains("Syncing Scenario from other player ...", screen);
			Assert.Contains("Text: Phase\\nRally", screen);
			Assert.Contains("Text: Russian\\nYou", screen);

			// the host leaves: the client shows it and waits for the host to come back
			host.Dispose();
			// netSync is cleared on the client once the host's connection is gone.
			Until(client, host, () => client.game.net.netSync == null);
			screen = client.Do("screen");
			Assert.Contains("disconnected", screen);
			Assert.Contains("Waiting for master to start game...", screen.Substring(screen.IndexOf("disconnected")));
		}
		// The host is gone by now. This stops the client's network in this process.
		client.game.net.StopNetwork();
	}
}
