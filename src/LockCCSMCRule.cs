/*
 * Lets attacker or defender lock their SMC status at one close-combat location. Test needs exactly
 * one selected location that holds a close combat attack, and it must match the assign event's
 * location when one is set. It then rejects resolved attacks, attacks this side has already
 * submitted and sides that are already locked. The command shows a view event, sets that side's
 * lock flag on the attack and frees the event.
 */
using System.Linq;
using UnityEngine;

public class LockCCSMCRule : AbstractPhaseRule
{

	private CloseCombatAttack ccA;

	public LockCCSMCRule(Phase phase_, WW2TEvent ww2tEvent_)
		: base(phase_)
	{
		this.priority = 100; // LOCK_CCSMC;
		this.ww2tEvent = ww2tEvent_;
	}

	public override void IsInitialized()
	{
		base.IsInitialized();
	}

	public override bool Test_UI(string actor)
	{
		bool result = this.Test(actor);
		if (result)
		{
			this.vM.Display("EnableButton", "Lock Leader");
			this.tooltip = "Lock SMC status";
		}
		else
		{
			this.vM.Display("DisableButton", "Lock Leader");
		}

		return result;
	}

	public override bool Test(string actor)
	{
		this.canDo = base.Test(actor);
		Location location = null;
		if (this.canDo)
		{
			// Both no selected location and several selected locations get the not-a-CC-location
			// tooltip.
			if (ww2t.selection.GetLocations(actor).Count != 1)
			{
				this.tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION;
				this.canDo = false;
			}
			else
			{
				location = ww2t.selection.GetLocations(actor).ElementAt(0);
				if (!ww2t.scenario.IsCloseCombatAttackLocation(location))
				{
					this.tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION;
					this.canDo = false;
				}

				if (canDo)
				{
					// With NO_LOCATION_SET any CC location is allowed; otherwise only the event's
					// own location passes.
					if (((WW2TAssignCCSMCEvent)ww2tEvent).locationID != WW2TDeclareCCAttacksEvent.NO_LOCATION_SET)
					{
						if (location.id != ((WW2TAssignCCSMCEvent)ww2tEvent).locationID)
						{
							this.tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION_DEFENDER;
							this.canDo = false;
						}
					}
				}
			}
		}

		if (this.canDo)
		{
			// location is non-null here, since canDo survives only through the branch that
			// assigned it.
			this.ccA = ww2t.scenario.GetCloseCombatAttack(location);
			if (this.ccA.isResolved)
			{
				this.tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_RESOLVED;
				this.canDo = false;
			}
			else if (actor == ww2t.scenario.attacker && this.ccA.isSubmittedByAttacker)
			{
				this.tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED;
				this.canDo = false;
			}
			else if (actor == ww2t.scenario.defender && this.ccA.isSubmittedByDefender)
			{
				this.tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED;
				this.canDo = false;
			}

			if (this.canDo)
			{
				// An actor that is neither attacker nor defender passes these checks unchanged.
				if (actor == ww2t.scenario.attacker)
				{
					if (this.ccA.attackerSMCLocked)
					{
						this.tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_SMC_ALREADY_LOCKED;
						this.canDo = false;
					}
				}
				else if (actor == ww2t.scenario.defender)
				{
					if (this.ccA.defenderSMCLocked)
					{
						this.tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_SMC_ALREADY_LOCKED;
						this.canDo = false;
					}
				}
			}
		}

		return this.canDo;
	}

	public bool Command_LockCCSMC(string actor)
	{
		bool result = this.Test(actor);
		if (result)
		{
			ViewEvent vE = new ViewEvent();
			vE.AddLocation(this.ccA.location);
			vE.AddLine();
			vE.AddValue("SMC locked", Color.black);
			vE.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
			vE.AddLine();
			vE.AddValue("CC/Melee location #" + this.ccA.location.id, Color.black);
			this.vM.Display("ShowEvent", vE);

			// The lock flag goes on the CloseCombatAttack that Test stored in ccA, so the command
			// must run Test first.
			if (actor == ww2t.scenario.attacker)
			{
				this.ccA.attackerSMCLocked = true;
			}
			else if (actor == ww2t.scenario.defender)
			{
				this.ccA.defenderSMCLocked = true;
			}
			this.vM.Log("SMC locked");
			this.ww2tEvent.Free();
		}
		else
		{
			this.Log();
		}

		return result;
	}

	public bool Command_AskCanLockCCSMC(string actor, string item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
