/*
 * Runs the close combat phase. StartPhase builds attacks for every location where attacker and
 * defender units share a location, works out SMC locking and ambush eligibility, and rolls for
 * ambush where it applies. It then queues blocking events: withdraw-from-ambush first and, only if
 * none was queued, SMC assignment and attack declaration. The phase can end only after every
 * attack is resolved and both sides have ended it; the attacker ends first, and then play passes
 * to the other player. EndPhase clears per-turn unit flags, may re-conceal attacker units and
 * clears wind gusts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CloseCombatPhase : AbstractPhase
{
	/// <summary>
	/// Records whether SetupCloseCombatAttacks queued a withdraw-from-ambush event, which holds
	/// back the SMC and declaration events.
	/// </summary>
	private bool isCCEventTriggered;

	public CloseCombatPhase()
	{
		this.priority = 100;
	}

	public override void IsInitialized()
	{
		base.IsInitialized();
	}

	/** Setup everything required to start the close combat phase */
	public override void StartPhase()
	{
		ww2t.scenario.actor = ww2t.scenario.attacker;
		ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;
		// Reset runs before SetupCloseCombatAttacks rebuilds the attacks from the current unit
		// positions.
		ww2t.scenario.ResetCloseCombatAttacks();
		SetupCloseCombatAttacks();
		vM.Log("Close Combat Phase started");
	}
	/** Cleanup everything after the phase is ended */
	public override void EndPhase()
	{
		ww2t.scenario.ResetCloseCombatAttacks();

		foreach (Counter c in ww2t.scenario.counters)
		{

			if (c.Is(typeof(Unit)))
			{
				bool refresh = false;
				Unit u = (Unit)c;
				if (u.isPinned)
				{
					u.isPinned = false;
					refresh = true;
				}
				if (u.Is(typeof(Infantry)))
				{
					Infantry inf = (Infantry)u;
					if (inf.weaponsUsed.Count > 0)
					{
						inf.weaponsUsed.Clear();
						refresh = true;
					}
					if (inf.hasLostInherentFirepower)
                    {
						inf.hasLostInherentFirepower = false;
						refresh = true;
					}
					if (inf.isTemporarilyImmobilized)
                    {
						inf.isTemporarilyImmobilized = false;
						refresh = true;
					}
					// hasFired and hasMoved are cleared only for infantry; other units keep these
					// flags here.
					if (u.hasFired)
					{
						u.hasFired = false;
						refresh = true;
					}
					if (u.hasMoved)
					{
						u.hasMoved = false;
						refresh = true;
					}
				}
				// Attacker units that are not concealed may regain concealment here, as decided by
				// concealmentLossGain.GainsConcealment.
				if(u.owner == ww2t.scenario.attacker && !u.IsConcealed() && ww2t.scenarioPlayer.concealmentLossGain.GainsConcealment(u))
                {
					u.Conceal();
					refresh = true;
                }
				if (refresh)
				{
					u.Refresh();
				}
			}
			else if (c.Is(typeof(Sniper)))
			{
				Sniper s = (Sniper)c;
				if (s.isPinned)
				{
					s.isPinned = false;
					s.Refresh();
				}
			}
		}

        if (ww2t.scenario.ecConditions.hasWindGusts)
        {
			ww2t.scenario.ecConditions.hasWindGusts = false;
        }

		vM.Log("Close Combat Phase ended");
		vM.Display("HideCCInspector");
		ww2t.inspection.Clear();
		ww2t.selection.DeselectAll();
		ww2t.scenarioPlayer.NextPhase();
	}

	private void SetupCloseCombatAttacks()
	{		
		isCCEventTriggered = false;
		
		// Each attacker unit sharing a location with defender units is added, together with all
		// defender units there, to that location's attack.
		foreach (Unit u in ww2t.scenario.GetUnits(ww2t.scenario.attacker))
		{
			Location location = u.location;
			List<Unit> defenderUnits = location.GetUnits(ww2t.scenario.defender);
			if (defenderUnits.Count > 0)
			{
				CloseCombatAttack ccA = ww2t.scenario.GetCloseCombatAttack(location);
				ccA.AddUnit(u);
				foreach (Unit du in defenderUnits)
				{
					ccA.AddUnit(du);
				}
			}
		}

		foreach (CloseCombatAttack ccA in ww2t.scenario.closeCombatAttacks)
		{
			// Leadership starts at 99 as a marker for "no eligible leader". GetAmbushDRM lowers it
			// through Min to the best leader DRM, and DoAmbushDr turns a leftover 99 into 0.
			DRM ambushDRMAttacker = new DRM();
			ambushDRMAttacker.SetModifier(DRModifier.LEADERSHIP(99f));
			// Only woods or building locations can qualify for ambush.
			if (ccA.location.terrain.Is(typeof(Wood)) || ccA.location.terrain.Is(typeof(Building)))
			{
				ccA.qualifiesForAmbush = true;
			}

			// A side stays SMC-locked unless it has an SMC together with at least one other unit.
			// A lone SMC or a side with no SMC is locked; an SMC with a squad is not.
			bool smcLocked = true;
			foreach (Unit u in ccA.attackerUnits)
			{
				if (u.Is(typeof(SMC)))
				{
					smcLocked = ccA.attackerUnits.Count == 1;					
				}

				if (ccA.qualifiesForAmbush)
				{
					// Any unit in melee on either side cancels ambush for this attack, and the DRM
					// collected before that no longer matters.
					if (u.isInMelee)
					{
						ccA.qualifiesForAmbush = false;
					}
					else
					{
						GetAmbushDRM(ambushDRMAttacker, u);
					}
				}
			}

			// Only sets the lock here; an unlocked side keeps whatever value the attack already
			// held.
			if (smcLocked)
			{
				ccA.attackerSMCLocked = true;
			}

			smcLocked = true;
			DRM ambushDRMDefender = new DRM();
			ambushDRMDefender.SetModifier(DRModifier.LEADERSHIP(99f));			

			foreach (Unit u in ccA.defenderUnits)
			{
				if (u.Is(typeof(SMC)))
				{
					smcLocked = ccA.defenderUnits.Count == 1;					
				}

				if (ccA.qualifiesForAmbush)
				{
					if (u.isInMelee)
					{
						ccA.qualifiesForAmbush = false;
					}
					else
					{
						GetAmbushDRM(ambushDRMDefender, u);
					}
				}
			}

			if (smcLocked)
			{
				ccA.defenderSMCLocked = true;
			}

			if (ccA.qualifiesForAmbush)
			{
				DoAmbushDr(ccA, ambushDRMAttacker, ambushDRMDefender);
			}
		}

		// At most one withdraw event is queued per call. If one is queued, SMC assignment and
		// declaration wait.
		isCCEventTriggered = TriggerNextWithdrawFromAmbushEvent(ww2t);

		if (!isCCEventTriggered)
		{
			TriggerAssignCCSMCEvents(ww2t);
			TriggerNextDeclareCCAttacksEvent(ww2t);
		}

		Test_UI(ww2t.guiActor);
	}

	/// <summary>
	/// Queues a blocking withdraw event for the first unresolved, undeclared attack where either
	/// side holds ambush status, and returns true when it queued one for either side.
	/// </summary>
	public static bool TriggerNextWithdrawFromAmbushEvent(WW2T ww2t)
	{
		bool triggeredForAttacker = false;
		foreach (CloseCombatAttack ccA in ww2t.scenario.closeCombatAttacks)
		{
			if (!ccA.isResolved && !ccA.withdrawFromAmbushDeclared)
			{
				if (ccA.sideWithAmbushStatus == ww2t.scenario.attacker)
				{
					ww2t.scenario.QueueEvent(new WW2TWithdrawFromAmbushEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor, ww2t.scenario.attacker, ccA.location));
					triggeredForAttacker = true;
					break;
				}
				else if (ccA.sideWithAmbushStatus == ww2t.scenario.defender)
				{
					ww2t.scenario.QueueEvent(new WW2TWithdrawFromAmbushEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor, ww2t.scenario.defender, ccA.location));
					triggeredForAttacker = true;
					break;
				}
			}
		}

		return triggeredForAttacker;
	}

	/// <summary>
	/// Queues a single declare event for the attacker if any attack is unresolved and not yet
	/// submitted, however many attacks are open.
	/// </summary>
	public static void TriggerNextDeclareCCAttacksEvent(WW2T ww2t)
	{
		foreach (CloseCombatAttack ccA in ww2t.scenario.closeCombatAttacks)
		{
			if (!ccA.isResolved && !ccA.isSubmittedByAttacker)
			{
				ww2t.scenario.QueueEvent(new WW2TDeclareCCAttacksEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor, ww2t.scenario.attacker, WW2TDeclareCCAttacksEvent.NO_LOCATION_SET));
				break;
			}
		}
	}

	/// <summary>
	/// Unlike the declare trigger, this queues an event for each unlocked side of every unresolved
	/// attack, so one attack can produce two events.
	/// </summary>
	public static void TriggerAssignCCSMCEvents(WW2T ww2t)
    {
		foreach (CloseCombatAttack ccA in ww2t.scenario.closeCombatAttacks)
		{
			if (!ccA.isResolved)
			{
				if (!ccA.attackerSMCLocked)
				{
					ww2t.scenario.QueueEvent(new WW2TAssignCCSMCEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor, ww2t.scenario.attacker, ccA.location));
				}

				if (!ccA.defenderSMCLocked)
				{
					ww2t.scenario.QueueEvent(new WW2TAssignCCSMCEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor, ww2t.scenario.defender, ccA.location));
				}
			}
		}
	}

	private void DoAmbushDr(CloseCombatAttack ccA, DRM ambushDRMAttacker, DRM ambushDRMDefender)
	{
        // A leadership value still at the 99 marker means no leader qualified, so it counts as 0.
        if (ambushDRMAttacker.GetModifier(DRModifier.LEADERSHIP_NAME) == 99f)
        {
			ambushDRMAttacker.SetModifier(DRModifier.LEADERSHIP(0));
		}
		if (ambushDRMDefender.GetModifier(DRModifier.LEADERSHIP_NAME) == 99f)
		{
			ambushDRMDefender.SetModifier(DRModifier.LEADERSHIP(0));
		}

		DiceRoll attackerDiceRoll = ww2t.dice.Roll(1, 1, 6);
		int attackerRoll = attackerDiceRoll.sum;
		// Each side's result is its dice sum plus its DRM total, truncated to int.
		int attackerResult = attackerRoll + (int)ambushDRMAttacker.result;

		DiceRoll defenderDiceRoll = ww2t.dice.Roll(1, 1, 6);
		int defenderRoll = defenderDiceRoll.sum;
		int defenderResult = defenderRoll + (int)ambushDRMDefender.result;

		// A side gets ambush status when its result is at least 3 lower than the other side's. For
		// example, attacker 1 against defender 5 gives 1 <= 2, so the attacker has it. When the
		// results are within 2 of each other, nobody gets it.
		if (attackerResult <= defenderResult - 3)
		{
			ccA.sideWithAmbushStatus = ww2t.scenario.attacker;
		}
		else if (defenderResult <= attackerResult - 3)
		{
			ccA.sideWithAmbushStatus = ww2t.scenario.defender;
		}

		ViewEvent shape = new ViewEvent();
		shape.AddLocation(ccA.location);
		shape.AddLine();
		shape.AddValue("Ambush", Color.red);
		shape.AddLine();
		shape.AddValue("Advance into Woods/Building Loc# " + ccA.locationID, Color.blue);
		shape.AddLine();
		shape.AddValue(ww2t.scenario.GetNationalityBySide(ww2t.scenario.attacker), Color.blue);
		// The sign is written separately from the absolute DRM, so a negative modifier reads " -1"
		// rather than " +-1".
		shape.AddValue("dr " + attackerRoll + (ambushDRMAttacker.result < 0 ? " -" : " +") + Mathf.Abs(ambushDRMAttacker.result) + " DRM = ", Color.black);
		shape.AddValue(attackerResult.ToString(), Color.black);
		shape.AddLine();
		shape.AddValue(ww2t.scenario.GetNationalityBySide(ww2t.scenario.defender), Color.blue);
		shape.AddValue("dr " + defenderRoll + (ambushDRMDefender.result < 0 ? " -" : " +") + Mathf.Abs(ambushDRMDefender.result) + " DRM = ", Color.black);
		shape.AddValue(defenderResult.ToString(), Color.black);
		shape.AddLine();
		shape.AddValue("Qualified for ambush", Color.red);
		// An empty sideWithAmbushStatus is shown as Nobody.
		shape.AddValue(ccA.sideWithAmbushStatus == String.Empty ? "Nobody" : ww2t.scenario.GetNationalityBySide(ccA.sideWithAmbushStatus), Color.blue);
		
		ww2t.game.vM.Display("ShowEvent", new System.Object[] { shape});
	}

	/// <summary>
	/// Adds CX, broken and pinned modifiers for each unit, so every affected unit raises the side's
	/// total. A leader in good order and not pinned lowers leadership to its own DRM when that is
	/// below the current value.
	/// </summary>
	private void GetAmbushDRM(DRM drm, Unit u)
    {
		if (u.isExhausted)
		{
			drm.AddModifier(DRModifier.CX());
		}
		if (u.Is(typeof(Infantry)))
		{
			Infantry i = (Infantry)u;
			if (i.isBroken)
			{
				drm.AddModifier(DRModifier.BROKEN(1f));
			}
			if (i.isPinned)
			{
				drm.AddModifier(DRModifier.PINNED(1f));
			}
			if (i.Is(typeof(Leader)))
			{
				Leader l = (Leader)i;
				if (l.IsInGoodOrder() && !l.isPinned)
				{
					drm.SetModifier(DRModifier.LEADERSHIP(Mathf.Min(drm.GetModifier(DRModifier.LEADERSHIP_NAME), l.GetLeadershipDRM())));
				}
			}
		}
	}

	public override void Test_UI(String actor)
	{
		base.Test_UI(actor);
		if (actor == ww2t.guiActor)
		{
			foreach (Rule r in rules)
			{
				r.Test_UI(actor);
			}
		}
	}

	public override bool TestCanEndPhase(String actor) {
		canEndPhase = base.TestCanEndPhase(actor);
        if (canEndPhase)
        {
			foreach (CloseCombatAttack ccA in ww2t.scenario.closeCombatAttacks)
			{
				// Any unresolved attack blocks ending, whichever side asks.
				if (!ccA.isResolved)
				{
					this.tooltipEndPhase = Tooltip.TOOLTIP_CLOSE_COMBAT_CLOSE_COMBAT_NOT_RESOLVED;
					canEndPhase = false;
					break;
				}
			}
			if (canEndPhase)
            {
                if (actor == ww2t.scenario.attacker && ww2t.scenario.attackerHasEndedPhase)
				{
					this.tooltipEndPhase = AbstractPhase.TOOLTIP_PHASE_ALREADY_ENDED;
					canEndPhase = false;
				}
				else if (actor == ww2t.scenario.defender && ww2t.scenario.defenderHasEndedPhase)
				{
					this.tooltipEndPhase = AbstractPhase.TOOLTIP_PHASE_ALREADY_ENDED;
					canEndPhase = false;
				}
			}			
		}
		return canEndPhase;
	}

	public override void EndPhaseCommand(String actor)
	{
		if (TestCanEndPhase(actor))
		{
			if (actor == ww2t.scenario.attacker)
			{
				ww2t.scenario.attackerHasEndedPhase = true;
			}
			else
			{
				ww2t.scenario.defenderHasEndedPhase = true;
			}
			vM.Log("Phase ended for player " + actor);
			vM.Display("DisableButton", new System.Object[] { "End Phase" });

			// Both sides must end the phase. After the attacker ends, control passes to the other
			// player and the scenario player is tested again.
			if (ww2t.scenario.attackerHasEndedPhase && ww2t.scenario.defenderHasEndedPhase)
			{
				EndPhase();
			}
			else
			{
				if (ww2t.scenario.attackerHasEndedPhase)
				{
					ww2t.scenario.PassToOtherPlayer(actor);
					ww2t.scenarioPlayer.Test();
				}
				Test_UI(actor);
			}
		}
		else
		{
			vM.Log(tooltipEndPhase, Game.LOG_TYPE_ERROR);
		}
	}

	public override void Refresh()
	{
		vM.Display("EnableScenarioCloseCombatMenu", new System.Object[] { ww2t.guiActor });
		base.Refresh();
	}
}
