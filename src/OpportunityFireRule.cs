/*
 * Lets the attacker declare bounding fire for selected units so they can fire in a later phase.
 * Test checks each selected unit: Infantry must pass InfantryIsCapableOfFiring, while other unit
 * types are added without checks. The accepted units are kept in opportunityFireUnits.
 * Command_OpportunityFire re-runs Test, then marks those units and the functioning support weapons
 * of any Infantry. It shows a summary popup and runs the concealment check for units in enemy line
 * of sight.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Declare units to use Bounding Fire on advancing fire
/// </summary>
public class OpportunityFireRule : AbstractPhaseRule {
    /// <summary>
    /// Units accepted by the latest Test; Command_OpportunityFire acts on exactly this list.
    /// </summary>
    private List<Unit> opportunityFireUnits;

    public OpportunityFireRule(Phase phase_) : base(phase_) {
        priority = 160;
    }

    public override void IsInitialized() {
        base.IsInitialized();
    }

    public override bool Test_UI(string actor) {
        bool result = Test(actor);
        if (result) {
            vM.Display("EnableButton", "Opportunity Fire");
            tooltip = "Mark Unit(s) with Bounding Fire so they can fully fire in Advancing Fire Phase";
        } else {
            vM.Display("DisableButton", "Opportunity Fire");
        }
        return result;
    }

    public override bool Test(string actor) {
        canDo = base.Test(actor);

        // Only the scenario's attacker may declare this.
        if (canDo && actor != ww2t.scenario.attacker) {
            tooltip = Tooltip.TOOLTIP_OPPORTUNITY_FIRE_PLAYER;
            canDo = false;
        }

        if (canDo && ww2t.selection.GetUnits(actor, actor).Count == 0) {
            tooltip = Tooltip.TOOLTIP_OPPORTUNITY_FIRE_SELECT;
            canDo = false;
        }

        // The first Infantry that cannot fire stops the loop, and its reason stays in the tooltip.
        if (canDo) {
            opportunityFireUnits = new List<Unit>();
            foreach (Unit unit in ww2t.selection.GetUnits(actor, actor)) {
                if (unit.Is(typeof(Infantry))) {
                    Infantry infantry = (Infantry)unit;
                    if (!InfantryIsCapableOfFiring(infantry, ref tooltip)) {
                        canDo = false;
                        break;
                    }
                }
                opportunityFireUnits.Add(unit);
            }
        }
        return canDo;
    }

    /// <summary>
    /// Checks run in order and only the first failing reason is written to tooltip. Because of ref,
    /// it writes to the caller's variable, which is the rule's own field.
    /// </summary>
    private bool InfantryIsCapableOfFiring(Infantry infantry, ref string tooltip) {
        bool isCapable = true;
        if (infantry.hasPrepFired) {
            tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED;
            isCapable = false;
        } else if (infantry.isBoundingFire) {
            tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_IS_BOUNDING;
            isCapable = false;
        } else if (!infantry.IsInGoodOrder()) {
            tooltip = Tooltip.TOOLTIP_ADV_FIRE_ATTACKER_UNIT_NOT_IN_GOOD_ORDER;
            isCapable = false;
        } else if (infantry.IsOffboard()) {
            tooltip = Tooltip.TOOLTIP_OFFBOARD;
            isCapable = false;
        } else if (infantry.isTemporarilyImmobilized) {
            tooltip = Tooltip.TOOLTIP_FIRE_UNIT_TI;
            isCapable = false;
        }
        return isCapable;
    }

    public bool Command_OpportunityFire(string actor) {
        bool result = Test(actor);
        if (result) {
            // Test guaranteed at least one selected unit, so index 0 exists; the popup is anchored
            // at that unit's location.
            ViewEvent viewEvent = new ViewEvent(opportunityFireUnits[0].location);
            viewEvent.AddLine();
            viewEvent.AddValue("Opportunity Fire declared");
            viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
            viewEvent.AddLine();
            string unitNumbers = "Units/Weapons: ";

            foreach (Unit unit in opportunityFireUnits) {
                unit.isBoundingFire = true;
                unit.isExhausted = false; //can fire after moving with MF remaining
                unit.Refresh();
                unitNumbers += "#" + unit.id + " ";

                if (unit.Is(typeof(Infantry))) {
                    Infantry infantry = (Infantry)unit;
                    // Functioning support weapons are marked too and listed by id after their
                    // unit.
                    foreach (SupportWeapon supportWeapon in infantry.GetFunctioningSupportWeapons()) {
                        supportWeapon.isBoundingFire = true;
                        supportWeapon.Refresh();
                        unitNumbers += "#" + supportWeapon.id + " ";
                    }
                }
            }
            viewEvent.AddValue(unitNumbers);
            ww2t.game.vM.Display("ShowEvent", viewEvent);

            // Check if Fire is in LOS of Good Order Enemy Unit
            ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);
            // Declaring fire may cost concealment for units in line of sight of good-order enemy
            // units; a reveal event goes to the other side.
            concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(opportunityFireUnits, true, false, false);
            concealmentCheck.RequestRevealEvent(opportunityFireUnits, actor, ww2t.scenario.GetOtherSide(actor));

            // hack becuse of Event raising
            phase.Test_UI(ww2t.guiActor);
        } else {
            Log();
        }
        return result;
    }

    public bool Command_AskCanOpportunityFire(string actor, string item) {
        ShowTooltip(actor, item);
        return true;
    }
}
