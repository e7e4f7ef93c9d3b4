/*
 * Runs a pin task check triggered by a leader when the event is displayed. It collects the
 * leader's stack the same way as the morale-check event and keeps in-play units that are neither
 * broken nor pinned and have lower morale than the leader. It then reports the units in the
 * PinTaskCheck's resultingUnits and its pinned count. The leader is looked up from leaderID in
 * IsInitialized, which must precede Display.
 */
using System.Collections.Generic;
using UnityEngine;

public class WW2TLLTCEvent : WW2TEvent
{
	public int originLocationID;

	public int leaderID;

	private Location location;

	private Leader leader;

	public WW2TLLTCEvent()
	{
	}

	public WW2TLLTCEvent(bool isBlocking_, string previousActor_, Leader leader_)
		: base(isBlocking_, previousActor_)
	{
		leaderID = leader_.id;
	}

	public override void IsInitialized()
	{
		base.IsInitialized();
		leader = (Leader)ww2t.scenario.GetCounterByID(leaderID);
		hasBeenDisplayed = false;
	}

	public override void Free()
	{
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	}

	public override void Display()
	{
		List<Unit> affectedUnits = new List<Unit>();
		List<Unit> leaderStackUnits = new List<Unit>();
		if (ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT && leader.owner == ww2t.scenario.attacker && leader.hasMoved)
		{
			MovingStack lastMovingStackAtLocation = ww2t.scenario.GetLastMovingStackAtLocation(leader.location);
			if (lastMovingStackAtLocation != null)
			{
				leaderStackUnits = lastMovingStackAtLocation.GetUnits();
			}
		}
		else
		{
			leaderStackUnits = leader.location.GetUnits(leader.owner);
		}
		foreach (Unit unit in leaderStackUnits)
		{
			// Broken and pinned units are left out, so a stack holding only such units shows "No
			// Units affected" and no check is built.
			if (unit.IsInPlay() && !unit.isBroken && !unit.isPinned && unit.GetMorale() < leader.GetMorale())
			{
				affectedUnits.Add(unit);
			}
		}
		ViewEvent viewEvent = new ViewEvent(leader.location);
		viewEvent.AddLine();
		viewEvent.AddValue("LLTC");
		viewEvent.AddValue("by " + ww2t.scenario.GetNationalityBySide(leader.owner), Color.blue);
		viewEvent.AddLine();
		if (affectedUnits.Count == 0)
		{
			viewEvent.AddValue("No Units affected");
		}
		else
		{
			int leadershipDRMIncrease = ((leader.GetLeadershipDRM() < 0) ? Mathf.Abs(leader.GetLeadershipDRM()) : 0);
			PinTaskCheck pinTaskCheck = new PinTaskCheck(affectedUnits, leadershipDRMIncrease, false);
			viewEvent.AddValue("Units failed PTC ");
			// Only the units the check returns are listed, not every affected unit, so an empty
			// result shows the header with no IDs.
			foreach (Unit resultingUnit in pinTaskCheck.resultingUnits)
			{
				viewEvent.AddValue("#" + resultingUnit.id + " ");
			}
			viewEvent.AddLine();
			viewEvent.AddValue("Pinned " + pinTaskCheck.unitsPinned, Color.red);
		}
		ww2t.game.vM.Display("ShowEvent", new object[1] { viewEvent });
		hasBeenDisplayed = true;
	}
}
