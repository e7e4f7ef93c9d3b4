/*
 * Runs a morale check triggered by a leader when the event is displayed. It gathers the leader's
 * stack, keeps the in-play units whose morale is below the leader's, builds a MoraleCheck over
 * them and reports its eliminated, reduced, broken and pinned counts. Only leaderID is stored, and
 * IsInitialized looks the leader up again, so it must run before Display. Free only refreshes the
 * current phase.
 */
using System.Collections.Generic;
using UnityEngine;

public class WW2TLLMCEvent : WW2TEvent
{
	public int originLocationID;

	public int leaderID;

	private Location location;

	private Leader leader;

	public WW2TLLMCEvent()
	{
	}

	public WW2TLLMCEvent(bool isBlocking_, string previousActor_, Leader leader_)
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
		// During movement, an attacking leader that has moved is judged with the last moving stack
		// at its location, not with every friendly unit there. If no such stack exists, the list
		// stays empty and no unit is affected.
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
			if (unit.IsInPlay() && unit.GetMorale() < leader.GetMorale())
			{
				affectedUnits.Add(unit);
			}
		}
		ViewEvent viewEvent = new ViewEvent(leader.location);
		viewEvent.AddLine();
		viewEvent.AddValue("LLMC");
		viewEvent.AddValue("by " + ww2t.scenario.GetNationalityBySide(leader.owner), Color.blue);
		viewEvent.AddLine();
		if (affectedUnits.Count == 0)
		{
			viewEvent.AddValue("No Units affected");
		}
		else
		{
			// Only a negative leadership DRM is passed on, as a positive amount: a DRM of -2 gives
			// 2, while 0 or +1 gives 0.
			int leadershipDRMIncrease = ((leader.GetLeadershipDRM() < 0) ? Mathf.Abs(leader.GetLeadershipDRM()) : 0);
			MoraleCheck moraleCheck = new MoraleCheck(affectedUnits, leadershipDRMIncrease, false);
			viewEvent.AddValue("Units failed MC: ");
			if (affectedUnits.Count == 0)
			{
				viewEvent.AddValue("-");
			}
			else
			{
				foreach (Unit affectedUnit in affectedUnits)
				{
					viewEvent.AddValue("#" + affectedUnit.id + " ");
				}
			}
			viewEvent.AddLine();
			viewEvent.AddValue("KIA " + moraleCheck.unitsEliminated, Color.red);
			viewEvent.AddValue("CR " + moraleCheck.unitsReduced, Color.red);
			viewEvent.AddValue("Broken " + moraleCheck.unitsBroken, Color.red);
			viewEvent.AddValue("Pinned " + moraleCheck.unitsPinned, Color.red);
		}
		ww2t.game.vM.Display("ShowEvent", new object[1] { viewEvent });
		hasBeenDisplayed = true;
	}
}
