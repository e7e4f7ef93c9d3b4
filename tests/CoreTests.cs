/*
 * Tests how WW2T dispatches commands. A console line typed through the Harness, or a direct call
 * to Do, reaches the Command_ method of each added fact in ascending priority, until a fact sets
 * stopExecution. An unknown command, or a known one given the wrong number of parameters, makes Do
 * return false and is reported rather than thrown.
 */
using System.Collections.Generic;
using Xunit;

public class CoreTests
{
	// A fact of the test's own that records which facts got a command, in order.
	class PingFact : AbstractFact
	{
		List<string> calls;
		string tag;
		bool stops;

		public PingFact(int priority_, string tag_, List<string> calls_, bool stops_)
		{
			priority = priority_;
			tag = tag_;
			calls = calls_;
			stops = stops_;
		}

		public bool Command_Ping(string actor, string text)
		{
			calls.Add(tag + ":" + actor + ":" + text);
			// The test sets the shared flag from stops, so a fact's own priority decides which
			// later facts get skipped.
			ww2t.stopExecution = stops;
			return true;
		}
	}

	[Fact]
	public void ConsoleLineRunsThroughDoAndUnknownActionIsReported()
	{
		Harness h = new Harness();
		List<string> calls = new List<string>();
		h.game.ww2t.Add(new PingFact(0, "a", calls, false));
		// After the actor and action come three flags, then the parameters that Command_Ping
		// receives as text.
		string output = h.Do("click Show Console", "type 0 scenarioAttacker Ping true false true hello", "type 0 scenarioAttacker Unknown true false false", "screen");
		Assert.Equal(new List<string> { "a:scenarioAttacker:hello" }, calls);
		Assert.Contains("Unknown command Unknown with 0 parameters", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void DoDispatchesInAscendingPriorityUntilStopExecution()
	{
		WW2T ww2t = new Harness().game.ww2t;
		List<string> calls = new List<string>();
		ww2t.Add(new PingFact(5, "late", calls, false));
		ww2t.Add(new PingFact(-3, "early", calls, false));
		PingFact stopper = new PingFact(1, "stopper", calls, true);
		ww2t.Add(stopper);

		Assert.True(ww2t.Do(WW2T.ACTOR_ENGINE, "Ping", "x"));
		// Priorities -3, 1 and 5: early runs first, then stopper sets stopExecution, so late never
		// runs.
		Assert.Equal(new List<string> { "early:engine:x", "stopper:engine:x" }, calls);

		calls.Clear();
		// With stopper removed, nothing stops the dispatch, so both remaining facts run in
		// priority order.
		ww2t.Remove(stopper);
		Assert.True(ww2t.Do(WW2T.ACTOR_ENGINE, "Ping", "y"));
		Assert.Equal(new List<string> { "early:engine:y", "late:engine:y" }, calls);

		// no fact handles it, or none with that many parameters: reported, not thrown
		Assert.False(ww2t.Do(WW2T.ACTOR_ENGINE, "Pong", "x"));
		Assert.False(ww2t.Do(WW2T.ACTOR_ENGINE, "Ping"));
	}
}
