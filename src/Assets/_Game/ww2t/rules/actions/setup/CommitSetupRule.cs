/*
 * Hands setup from one side to the other and finishes the setup phase. A commit by setupFirst
 * clears the actor's selections, makes the other side the actor and queues a blocking setup event
 * for it. A commit by the other side reveals every unit counter. It then either queues a blocking
 * sniper placement for a side that still owes a sniper or ends the setup phase.
 */
using UnityEngine;

/// <summary>
/// Commit Setup: the side that sets up first hands over to the other side.
/// When both sides have set up, units become visible to the other side, the snipers are placed
/// and the Setup Phase ends.
/// </summary>
public class CommitSetupRule : AbstractPhaseRule
{
	public CommitSetupRule(Phase phase_, WW2TEvent ww2tEvent_)
		: base(phase_)
	{
		priority = 160;
		ww2tEvent = ww2tEvent_;
	}

	public override void IsInitialized()
	{
		base.IsInitialized();
	}

	public override bool Test_UI(string actor)
	{
		bool canDo = Test(actor);
		if (canDo)
		{
			vM.Display("EnableButton", "Commit Setup");
			tooltip = "Commit your Setup, the other side continues";
		}
		else
		{
			vM.Display("DisableButton", "Commit Setup");
		}
		return canDo;
	}

	public override bool Test(string actor)
	{
		canDo = base.Test(actor);
		return canDo;
	}

	public bool Command_CommitSetup(string actor)
	{
		bool canDo = Test(actor);
		if (canDo)
		{
			// A commit has no location of its own, so the event is anchored at hex 0,0.
			ViewEvent viewEvent = new ViewEvent(ww2t.map.GetHex(0, 0).GetLocation());
			viewEvent.AddLine();
			viewEvent.AddValue("Setup committed");
			viewEvent.AddValue("by " + ww2t.scenario.GetNationalityBySide(actor), Color.blue);
			viewEvent.AddLine();
			vM.Display("ShowEvent", viewEvent);

			ww2t.selection.DeselectAllPlayerCounters(actor);
			ww2t.selection.DeselectAllLocations(actor);
			ww2t.selection.DeselectAllSetupAreas(actor);
			ww2tEvent.Free();

			if (actor == ww2t.scenario.setupFirst)
			{
				ww2t.scenario.actor = ww2t.scenario.GetOtherSide(actor);
				ww2t.scenario.QueueEvent(new WW2TSetupUnitsEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor));
				ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
			}
			else
			{
				foreach (Counter counter in ww2t.scenario.counters)
				{
					if (counter.Is(typeof(Unit)))
					{
						counter.UnHideDuringSetup();
						counter.Refresh();
					}
				}

				// The side that set up first places its sniper first; if it owes none, the other
				// side is tried. Example: setupFirst has already placed its sniper, the other side
				// has SAN 3 and an unplaced sniper, so the other side places.
				string sniperSide = HasSniperToPlace(ww2t, ww2t.scenario.setupFirst) ? ww2t.scenario.setupFirst : ww2t.scenario.GetOtherSide(ww2t.scenario.setupFirst);
				// Checked again because the fallback side may owe no sniper either, and then the
				// phase ends.
				if (HasSniperToPlace(ww2t, sniperSide))
				{
					ww2t.scenario.actor = sniperSide;
					ww2t.scenario.QueueEvent(new WW2TSetupSniperEvent(WW2TEvent.BLOCKING, sniperSide));
					ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
				}
				else
				{
					ww2t.scenarioPlayer.setupPhase.EndPhase();
				}
			}
		}
		else
		{
			Log();
		}
		return canDo;
	}

	// a sniper counter exists (see SetupPhase) and has not been placed yet
	public static bool HasSniperToPlace(WW2T ww2t, string side)
	{
		int san = side == ww2t.scenario.attacker ? ww2t.scenario.sanAttacker : ww2t.scenario.sanDefender;
		// With SAN below 2 the short-circuit never asks for the sniper counter.
		return san >= 2 && !ww2t.scenario.GetSniper(side).isPlaced;
	}

	public bool Command_AskCanCommitSetup(string actor, string item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
