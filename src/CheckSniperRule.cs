/*
 * Resolves a Sniper Check while a WW2TSniperCheckEvent is pending. Test gathers the eligible
 * Infantry of the event's Location into checkingInfantry, and Command_CheckSniper reads that list,
 * so it calls Test first in the same call. The command rolls against the enemy Sniper of the
 * event's againstSide, gives each checking unit the fire status of the current phase, shows the
 * result and frees the event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sniper Check: the Good Order, unpinned Infantry of the Location attacked by the enemy Sniper that has neither moved
/// nor fired uses its fire against the Sniper: dr 1 kills the Sniper (SAN -1), dr 2 pins it.
/// </summary>
public class CheckSniperRule : AbstractPhaseRule
{
	private WW2TSniperCheckEvent sniperCheckEvent;
	private List<Infantry> checkingInfantry;

	public CheckSniperRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
	{
		this.priority = 160;
		this.ww2tEvent = ww2tEvent_;
		// The event passed in must be a sniper check event; any other event type makes this cast
		// throw.
		this.sniperCheckEvent = (WW2TSniperCheckEvent) this.ww2tEvent;
	}

	override public bool Test_UI (string actor)
	{
		bool canDo = Test(actor);
		if (canDo) {
			vM.Display ("EnableButton", "Check Sniper");
			this .tooltip = "Check the enemy Sniper with the Units in the Location (they count as having fired)";
		}
		else
		{
			vM.Display ("DisableButton", "Check Sniper");
		}
		return canDo;
	}

	override public bool Test (string actor)
	{
		this.canDo = base.Test(actor);
		// The list is rebuilt on every test, so it never keeps units from an earlier call, and it
		// stays empty when the base test fails.
		checkingInfantry = new List<Infantry>();
		if (canDo) {
			foreach (Unit u in sniperCheckEvent.location.GetUnits(actor)) {
				if (u.Is(typeof(Infantry))) {
					Infantry infantry = (Infantry) u;
					if (!infantry.isTemporarilyImmobilized && !infantry.isPinned && infantry.IsInGoodOrder() && !infantry.hasMoved && !infantry.hasFired) {
						checkingInfantry.Add(infantry);
					}
				}
			}
			if (checkingInfantry.Count == 0) {
				this.tooltip = "No Unit in the Location can check the Sniper";
				this.canDo = false;
			}
		}
		return this.canDo;
	}

	public bool Command_CheckSniper(String actor)
	{
		bool canDo = Test(actor);
		if (canDo) {
			Sniper enemySniper = ww2t.scenario.GetSniper (sniperCheckEvent.againstSide);
			// The result decides the outcome below: for example, a dr of 2 pins the Sniper, and a
			// dr of 4 leaves it unchanged.
			int dr = ww2t.dice.Roll (1, 1, 6).sum;

			ViewEvent viewEvent = new ViewEvent(sniperCheckEvent.location);
			viewEvent.AddLine();
			viewEvent.AddValue("Sniper Check Result", Color.red);
			viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
			viewEvent.AddLine();
			viewEvent.AddValue("Sniper Check dr " + dr);
			viewEvent.AddLine();
			if (dr == 1) {
				enemySniper.KillInAction ();
				viewEvent.AddValue ("Enemy Sniper Killed In Action, SAN -1");
			} else if (dr == 2) {
				enemySniper.Pin ();
				viewEvent.AddValue ("Enemy Sniper pinned for remainder of Player Turn");
			} else {
				viewEvent.AddValue ("No effect");
			}
			enemySniper.Refresh ();

			viewEvent.AddLine();
			viewEvent.AddValue("Units fired ");
			// Each checking unit takes the fire status of the current phase: First Fire in
			// Movement, Final Fire in Defensive Fire, Advancing Fire in Advancing Fire, and Prep
			// Fire in any other phase.
			foreach (Infantry infantry in checkingInfantry) {
				if (ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT) {
					infantry.FirstFire();
				} else if (ww2t.scenario.phaseName == Scenario.PHASE_NAME_DEFENSIVE_FIRE) {
					infantry.FinalFire();
				} else if (ww2t.scenario.phaseName == Scenario.PHASE_NAME_ADVANCING_FIRE) {
					infantry.AdvancingFire();
				} else {
					infantry.PrepFire();
				}
				infantry.Refresh();
				viewEvent.AddValue("#" + infantry.id + " ");
			}
			vM.Display("ShowEvent", viewEvent);

			// This line is reached only on success, so a failed check leaves the event pending.
			sniperCheckEvent.Free();
		}
		else
		{
			Log();
		}
		return canDo;
	}

	public bool Command_AskCanCheckSniper(String actor, String item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
