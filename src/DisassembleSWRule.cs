/*
 * Lets a player disassemble an assembled machine gun held by one of their infantry units. Test
 * reads the actor's current selection and must find exactly one Good Order Infantry and one
 * SupportWeapon of the allowed kind, possessed by it. It caches both in fields and leaves the
 * reason for any refusal in tooltip. Command_DisassembleSW re-runs Test so it acts on those
 * fields, flips the weapon's dismantled state, and in the Prep or Defensive Fire phase counts it
 * as a use. Test_UI shows the button enabled or disabled from the same Test.
 */
using UnityEngine;

/*
 * Disassemble a MMG or HMG possessed by a Good Order infantry (reassembled by ReassembleSWRule)
 */
public class DisassembleSWRule : AbstractPhaseRule
{
    private SupportWeapon sw;
    private Infantry infantry;
    private WW2TSetupUnitsEvent setupUnitsEvent;
    public DisassembleSWRule(Phase phase_, WW2TEvent ww2tEvent_ = null) : base(phase_)
    {
        this.priority = 180;
        if (ww2tEvent_ != null)
        {
            this.setupUnitsEvent = (WW2TSetupUnitsEvent)ww2tEvent_;
        }
    }
    public override void IsInitialized()
    {
        base.IsInitialized();
    }
    public override bool IsAnyEventBlocking()
    {
        // While the setup-units event given to the constructor is the blocking one, this rule
        // stays available; any other blocking event falls back to the base check.
        if (this.setupUnitsEvent != null && this.ww2t.scenarioPlayer.GetBlockingEvent() == this.setupUnitsEvent)
        {
            return false;
        }
        return base.IsAnyEventBlocking();
    }
    public override bool Test_UI(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            this.vM.Display("EnableButton", "Disassemble\nSupport Weapon");
            this.tooltip = "Disassemble Support Weapon";
        }
        else
        {
            this.vM.Display("DisableButton", "Disassemble\nSupport Weapon");
        }
        return result;
    }
    public override bool Test(string actor)
    {
        this.canDo = base.Test(actor);
        if (this.canDo)
        {
            // Cleared before each scan so a weapon or unit from an earlier selection is never
            // reused; the first failed check sets tooltip and stops the loop.
            this.sw = null;
            this.infantry = null;
            foreach (PlayerCounter playerCounter in this.ww2t.selection.GetPlayerCounters(actor, actor))
            {
                if (playerCounter.Is(typeof(Infantry)))
                {
                    // A second infantry counter in the selection makes the choice ambiguous.
                    if (this.infantry != null)
                    {
                        this.tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_SELECT;
                        this.canDo = false;
                        break;
                    }
                    this.infantry = (Infantry)playerCounter;
                    if (!this.infantry.IsInGoodOrder())
                    {
                        this.tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_GOOD_ORDER;
                        this.canDo = false;
                        break;
                    }
                }
                else if (playerCounter.Is(typeof(SupportWeapon)))
                {
                    if (this.sw != null)
                    {
                        this.tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_SELECT;
                        this.canDo = false;
                        break;
                    }
                    this.sw = (SupportWeapon)playerCounter;
                    if (!this.sw.Is(typeof(MediumMachineGun)) && !this.sw.Is(typeof(HeavyMachineGun)))
                    {
                        this.tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_TYPE;
                        this.canDo = false;
                        break;
                    }
                    if (this.sw.nationality == Scenario.NATIONALITY_RUSSIAN)
                    {
                        this.tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_NATIONALITY;
                        this.canDo = false;
                        break;
                    }
                    if (this.sw.isDismantled)
                    {
                        this.tooltip = Tooltip.TOOLTIP_DISASSEMBLE_ALREADY;
                        this.canDo = false;
                        break;
                    }
                }
            }
        }
        if (this.canDo)
        {
            // The selection may also lack one of the two counters, e.g. a weapon selected alone.
            if (this.infantry == null || this.sw == null)
            {
                this.tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_SELECT;
                this.canDo = false;
            }
        }
        // The weapon must be one of this unit's own, not just selected beside it.
        if (this.canDo && !this.infantry.supportWeapons.Contains(this.sw))
        {
            this.tooltip = Tooltip.TOOLTIP_DISASSEMBLE_POSESSION;
            this.canDo = false;
        }
        // usage count
        if (this.canDo)
        {
            if (this.ww2t.scenario.phaseName == Scenario.PHASE_NAME_PREP_FIRE || this.ww2t.scenario.phaseName == Scenario.PHASE_NAME_DEFENSIVE_FIRE)
            {
                int usageCount = this.infantry.weaponsUsed.Count;
                // A unit that has already used its limit of weapons this phase cannot disassemble:
                // e.g. a Squad with one weapon used may, one with two may not; an SMC, HalfSquad
                // or Crew is stopped after one.
                if ((this.infantry.Is(typeof(SMC)) && usageCount == 1)
                    || (this.infantry.Is(typeof(HalfSquad)) && usageCount == 1)
                    || (this.infantry.Is(typeof(Crew)) && usageCount == 1)
                    || (this.infantry.Is(typeof(Squad)) && usageCount == 2))
                {
                    this.tooltip = Tooltip.TOOLTIP_DISASSEMBLE_USAGE_COUNT;
                    this.canDo = false;
                }
                // The offboard check is only made in these two fire phases.
                if (this.canDo && this.infantry.IsOffboard())
                {
                    this.tooltip = Tooltip.TOOLTIP_OFFBOARD;
                    this.canDo = false;
                }
            }
        }
        return this.canDo;
    }
    public bool Command_DisassembleSW(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            // View
            ViewEvent view = new ViewEvent(this.infantry.location);
            int line = view.AddLine();
            view.AddValue("Disassemble SW", Color.black);
            view.AddValue(this.ww2t.scenario.GetNationalityBySide(actor), Color.blue);
            line = view.AddLine();
            view.AddValue("Weapon #" + this.sw.id + " disassembled", Color.black);
            this.ww2t.game.vM.Display("ShowEvent", view);

            // PP and firepower of the weapon change with its dismantled status
            this.infantry.RemoveWeapon(this.sw);
            // The weapon is taken from the unit before the flag changes and handed back after, so
            // the unit gives up its assembled values and takes its dismantled ones.
            this.sw.isDismantled = true;
            this.infantry.AddWeapon(this.sw);
            // refresh 
            this.sw.Refresh();
            // Usage counts as firing in a fire phase
            if (this.ww2t.scenario.phaseName == Scenario.PHASE_NAME_PREP_FIRE || this.ww2t.scenario.phaseName == Scenario.PHASE_NAME_DEFENSIVE_FIRE)
            {
                this.infantry.UseSupportWeapon(this.sw);
            }

            // Re-test the phase's rules so the buttons reflect the new state for the GUI actor.
            this.phase.Test_UI(this.ww2t.guiActor);
        }
        else
        {
            // On refusal only the log is written; the tooltip left by Test holds the reason.
            Log();
        }
        return result;
    }
    public bool Command_AskCanDisassembleSW(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
