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
		Engine.Reset();
		Engine.Out = output;
		string data = Path.Combine(Path.GetTempPath(), "ww2t-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("WW2T_DATA", data);
		GameObject go = new GameObject();
		go.name = "Game(Clone)";
		game = go.AddComponent<Game>();
	}

	// Acts on each line and returns what the engine printed meanwhile.
	public string Do(params string[] lines)
	{
		output.GetStringBuilder().Clear();
		foreach (string line in lines)
		{
			Engine.Execute(line);
		}
		return output.ToString();
	}
}
