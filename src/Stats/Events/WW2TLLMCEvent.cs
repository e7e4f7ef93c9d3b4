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
		List<Unit> list = new List<Unit>();
		List<Unit> list2 = new List<Unit>();
		if (ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT && leader.owner == ww2t.scenario.attacker && leader.hasMoved)
		{
			MovingStack lastMovingStackAtLocation = ww2t.scenario.GetLastMovingStackAtLocation(leader.location);
			if (lastMovingStackAtLocation != null)
			{
				list2 = lastMovingStackAtLocation.GetUnits();
			}
		}
		else
		{
			list2 = leader.location.GetUnits(leader.owner);
		}
		foreach (Unit item in list2)
		{
			if (item.IsInPlay() && item.GetMorale() < leader.GetMorale())
			{
				list.Add(item);
			}
		}
		ViewEvent viewEvent = new ViewEvent(leader.location);
		viewEvent.AddLine();
		viewEvent.AddValue("LLMC");
		viewEvent.AddValue("by " + ww2t.scenario.GetNationalityBySide(leader.owner), Color.blue);
		viewEvent.AddLine();
		if (list.Count == 0)
		{
			viewEvent.AddValue("No Units affected");
		}
		else
		{
			int num = ((leader.GetLeadershipDRM() < 0) ? Mathf.Abs(leader.GetLeadershipDRM()) : 0);
			MoraleCheck moraleCheck = new MoraleCheck(list, num, false);
			viewEvent.AddValue("Units failed MC: ");
			if (list.Count == 0)
			{
				viewEvent.AddValue("-");
			}
			else
			{
				foreach (Unit item2 in list)
				{
					viewEvent.AddValue("#" + item2.id + " ");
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
