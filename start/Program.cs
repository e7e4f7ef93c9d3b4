// The host's part, nothing more: what the Unity scene does (it holds the "Game(Clone)" object with its Game
// component), then the stand-in engine's frame loop on standard input (see README for the input lines).
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		GameObject game = new GameObject();
		game.name = "Game(Clone)";
		game.AddComponent<Game>();
		Engine.Run(System.Console.In);
	}
}
