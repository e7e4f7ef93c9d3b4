using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the host does (start/Program.cs) on a fresh stand-in engine, with the player's files in a
// folder of its own, and drives it with the input lines a player gives.
public class Harness
{
	public StringWriter output = new StringWriter();
	public Game game;

	public Harness()
	{
		// Engine is static: Reset drops the previous test's state. It and the process-wide
		// WW2T_DATA are why the assembly turns off test parallelization.
		Engine.Reset();
		Engine.Out = output;
		// A new folder per harness keeps one test's matches, saves and logs away from the next.
		// The variable is set before the Game is created.
		string data = Path.Combine(Path.GetTempPath(), "ww2t-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("WW2T_DATA", data);
		GameObject go = new GameObject();
		go.name = "Game(Clone)";
		game = go.AddComponent<Game>();
	}

	// A hotseat match M1 of the shipped scenario Outpost, created and loaded from the main menu as a player does;
	// copy makes the test's own copy of the scenario from the shipped one, loaded as the match's autosave.
	// Returns the scenario that was loaded.
	public string StartOutpostMatch(Func<string, string> copy = null)
	{
		Do("click Play Match", "click Hotseat", "click Create", "click Select Scenario", "click Outpost",
			"click Select Scenario", "type M1", "click Create Match", "click Hotseat", "click M1");
		string scenario = File.ReadAllText(Game.CONFIG[Game.CONFIG_DIR_SCENARIOS] + "Outpost");
		if (copy == null)
		{
			Do("click Load");
			return scenario;
		}
		scenario = copy(scenario);
		File.WriteAllText(Game.CONFIG[Game.CONFIG_DIR_AUTOSAVE] + "M1_Outpost_copy", scenario);
		string match = File.ReadAllText(Game.CONFIG[Game.CONFIG_DIR_MATCHES] + "M1");
		// Replace only matches the empty element as written here. If the match file holds it in
		// another form, the file is written back unchanged.
		File.WriteAllText(Game.CONFIG[Game.CONFIG_DIR_MATCHES] + "M1", match.Replace("<lastAutosave />", "<lastAutosave>M1_Outpost_copy</lastAutosave>"));
		Do("click Load from Autosave");
		return scenario;
	}

	// Acts on each line and returns what the engine printed meanwhile.
	public string Do(params string[] lines)
	{
		// Clearing first makes the result hold only this call's output.
		output.GetStringBuilder().Clear();
		foreach (string line in lines)
		{
			Engine.Execute(line);
		}
		return output.ToString();
	}
}
