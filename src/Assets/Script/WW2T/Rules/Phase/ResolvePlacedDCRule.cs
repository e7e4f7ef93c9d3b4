/*
 * Resolves a demolition charge already placed by the attacker as a fire attack on its location.
 * Test builds a fresh FireGroup for the current phase and finds a selected, operably placed
 * DemolitionCharge. It then creates a PlacedDC FireAttack, sets up the units attacked in the
 * charge's location, adds the charge to the group and validates the attack, keeping these objects
 * in fields. Command_ResolvePlacedDC reruns Test and queues, at the front of the scenario's queue,
 * a non-blocking fire attack event carrying them.
 */
using System.Collections.Generic;

public class ResolvePlacedDCRule : AbstractPhaseRule
{
    private FireAttack fireAttack;
    private FireGroup fireGroup;
    private DemolitionCharge dc;

    public ResolvePlacedDCRule(Phase phase_) : base(phase_)
    {
        priority = 130;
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
            vM.Display("EnableButton", new object[] { "Resolve Placed\nDemolition Charge" });
            // Relies on Test having just filled fireAttack and fireGroup.
            tooltip = fireAttack.GetFireAttackTooltip(fireGroup);
        }
        else
            vM.Display("DisableButton", new object[] { "Resolve Placed\nDemolition Charge" });
        return canDo;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);
        if (actor != ww2t.scenario.attacker)
        {
            tooltip = Tooltip.TOOLTIP_ADV_FIRE_PLAYER;
            canDo = false;
        }
        if (canDo && ww2t.selection.GetPlayerCounters(actor, actor).Count == 0)
        {
            tooltip = Tooltip.TOOLTIP_ADV_FIRE_DC_SELECT;
            canDo = false;
        }
        if (canDo)
        {
            dc = null;
            fireGroup = new FireGroup(ww2t, ww2t.scenario.phaseName);
            List<SupportWeapon> sws = ww2t.selection.GetSupportWeapons(actor, actor);
            // canDo is reused as a found flag: it turns true only at the first selected
            // DemolitionCharge that is operably placed. A non-placed charge met earlier is passed
            // over.
            canDo = false;
            foreach (SupportWeapon sw in sws)
            {
                if (sw.Is(typeof(DemolitionCharge)))
                {
                    dc = (DemolitionCharge)sw;
                    if (dc.isOperablyPlaced)
                    {
                        canDo = true;
                        break;
                    }
                }
            }
            if (!canDo)
            {
                tooltip = Tooltip.TOOLTIP_ADV_FIRE_DC_NOT_OPERABLY_PLACED;
                canDo = false;
            }
        }
        if (canDo)
        {
            fireAttack = new FireAttack(ww2t,FireAttackType.PlacedDC);
            fireAttack.SetupAttackedUnitsInDCLocation(actor, null, dc.location, ref canDo, ref tooltip);
        }
        if (canDo)
            fireGroup.AddSupportWeapon(dc, ref canDo, ref tooltip, fireAttack);
        // The charge must actually be among the group's support weapons before validity is tested.
        if (canDo && fireGroup.sws.Count == 0)
        {
            tooltip = Tooltip.TOOLTIP_ADV_FIRE_DC_SELECT;
            canDo = false;
        }
        if (canDo)
            fireAttack.TestValidity(ref canDo, ref tooltip, fireGroup);
        return canDo;
    }

    public bool Command_ResolvePlacedDC(string actor)
    {
        bool canDo = Test(actor);
        if (canDo)
        {
            ww2t.scenario.QueueEventFirst(new WW2TFireAttackEvent(WW2TEvent.NON_BLOCKING, actor, fireAttack, fireGroup, ww2t.scenario.phaseName));
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }
        return canDo;
    }

    public bool Command_AskCanResolvePlacedDC(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
