/*
 * Lets the revealing player temporarily show one of their own units so that an enemy unit loses
 * concealment, answering the WW2TRevealUnitEvent passed in at construction. Test checks that the
 * actor is the event's revealing actor and that exactly one own unit is selected. That unit must
 * be among the event's revealable units and must not be a Dummy, and it is stored in unitToReveal.
 * Command_RevealUnit unconceals the event's unitToUnconceal, shows a report describing the
 * revealed unit and frees the event.
 */
using System;
using System.Collections.Generic;
public class RevealUnitRule : AbstractPhaseRule
{
    private WW2TRevealUnitEvent revealUnitEvent;
    private DRM drm;
    private List<Infantry> infantries;
    private Unit unitToReveal;

    public RevealUnitRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
    {
        priority = 160;
        revealUnitEvent = (WW2TRevealUnitEvent)ww2tEvent_;
    }

    public override bool Test_UI(string actor)
    {
        bool canDo = Test(actor);
        if (canDo)
        {
            vM.Display("EnableButton", new object[] { "Reveal Unit" });
            tooltip = "Reveal one of the highlighted Units temporarily to unconceal Enemy units(s)";
            
        }
        else
            vM.Display("DisableButton", new object[] { "Reveal Unit" });
        return canDo;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);
        if (canDo && actor != revealUnitEvent.revealingActor)
        {
            tooltip = Tooltip.TOOLTIP_ACTIVE_PLAYER;
            canDo = false;
        }
        if (canDo && ww2t.selection.GetUnits(actor, actor).Count != 1)
        {
            tooltip = Tooltip.TOOLTIP_REVEAL_UNIT_SELECTION;
            canDo = false;
        }
        unitToReveal = null;
        if (canDo)
        {
            // The count was already checked, so this loop sees a single unit.
            foreach (Unit revealedUnit in ww2t.selection.GetUnits(actor, actor))
            {
                if (!revealUnitEvent.revealableUnits.Contains(revealedUnit))
                {
                    tooltip = Tooltip.TOOLTIP_REVEAL_UNIT_SELECTION;
                    canDo = false;
                    break;
                }
                if (revealedUnit.Is(typeof(Dummy)))
                {
                    tooltip = Tooltip.TOOLTIP_REVEAL_UNIT_DUMMY;
                    canDo = false;
                    break;
                }
                unitToReveal = revealedUnit;
            }
        }
        return canDo;
    }

    /// <summary>
    /// Reports no blocking when the blocking event is this rule's own reveal event, so the rule
    /// stays usable while that event waits. Any other result returns true.
    /// </summary>
    public override bool IsAnyEventBlocking()
    {
        if (ww2t.scenarioPlayer.GetBlockingEvent() == revealUnitEvent)
            return false;
        return true;
    }

    public bool Command_RevealUnit(string actor)
    {
        bool canDo = Test(actor);
        if (canDo)
        {
            // The unit made visible is the event's enemy unit; unitToReveal only supplies the
            // report's location and details.
            revealUnitEvent.unitToUnconceal.Unconceal();
            revealUnitEvent.unitToUnconceal.Refresh();
            ViewEvent ev = new ViewEvent(unitToReveal.location);
            // new line
            ev.AddLine();
            // Unit revealed temp.
            ev.AddValue("Unit revealed temp.");
            // by ...
            ev.AddValue("by " + ww2t.scenario.GetNationalityBySide(actor), UnityEngine.Color.blue);
            ev.AddLine();
            // Location #...
            ev.AddValue("Location #" + unitToReveal.location.id);
            ev.AddLine();
            // The first detail line stays empty for a unit that is neither a Leader nor an MMC. An
            // MMC line reads "MMC #id Class c fp-range-morale".
            string line = String.Empty;
            if (unitToReveal.Is(typeof(Leader)))
            {
                Leader leader = (Leader)unitToReveal;
                line += "Leader #" + leader.id + " " + leader.morale + " " + leader.GetLeadershipDRM();
            }
            else if (unitToReveal.Is(typeof(MMC)))
            {
                MMC mmc = (MMC)unitToReveal;
                line += "MMC #" + mmc.id + " Class " + mmc.clazz + " " + mmc.fp + "-" + mmc.range + "-" + mmc.morale;
            }
            ev.AddValue(line);
            // Infantry also gets one line for each support weapon, with its firepower and range,
            // and one for each gun, with its caliber.
            if (unitToReveal.Is(typeof(Infantry)))
            {
                Infantry infantry = (Infantry)unitToReveal;
                foreach (SupportWeapon sw in infantry.supportWeapons)
                {
                    ev.AddLine();
                    ev.AddValue("SW #" + sw.id + " " + sw.GetType() + " " + sw.GetFP() + "-" + sw.GetRange());
                }
                foreach (Gun gun in infantry.guns)
                {
                    ev.AddLine();
                    ev.AddValue("Gun #" + gun.id + " " + gun.GetType() + " " + gun.GetCaliber());
                }
            }
            vM.Display("ShowEvent", new object[] { ev });
            revealUnitEvent.Free();
        }
        else
            Log();
        return canDo;
    }

    public bool Command_AskCanRevealUnit(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
