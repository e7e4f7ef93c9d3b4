/*
 * Implements several player actions as rule objects: rallying broken infantry, reassembling and
 * recovering support weapons, recombining half squads, removing setup dummies, replaying a log
 * file and reconnecting a multiplayer game. Each rule's Test inspects the actor's current
 * selection and the scenario state, caches the units it finds in fields, and sets canDo together
 * with a tooltip that explains any refusal. Test_UI wraps Test to enable or disable the matching
 * toolbar button. Every action command re-runs Test before acting, so it always works on cached
 * fields taken from the present selection. Game actions then record the attempt in scenario lists
 * that block a repeat, show a ViewEvent or log line, and queue concealment checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/*
 * Rules that add further game mechanic (CoreRules add only rules needed to manage the framework)
 */
public class RallyRule : AbstractPhaseRule
{
    /// <summary>
    /// Sum of the rallying leader's leadership DRM and a -1 for Building or Wood terrain. It is
    /// rebuilt from zero on every Test and is read by both the tooltip and Command_Rally.
    /// </summary>
    private int rallyDRM;
    /// <summary>
    /// Broken infantry collected by Test; Command_Rally rolls once for each entry.
    /// </summary>
    List<Infantry> infantriesToRally;
    /// <summary>
    /// The single good-order leader found in the selection, or null when there is none.
    /// </summary>
    Leader leaderThatRallies;
    /// <summary>
    /// Location taken from the first leader or broken unit seen; every later unit must share it.
    /// </summary>
    Location rallyLocation;
    public RallyRule(Phase phase_) : base(phase_)
    {
        this.priority = 170;
    }
    public override void IsInitialized()
    {
        base.IsInitialized();
    }
    public override bool Test_UI(string actor)
    {
        // Test must run before the tooltip is built, because the tooltip shows the rallyDRM that
        // Test has just computed.
        bool result = Test(actor);
        if (result)
        {
            this.vM.Display("EnableButton", "Rally");
            this.tooltip = "Rally Unit(s) with DRM " + this.rallyDRM + " and possibly DM DRM per unit";
        }
        else
        {
            this.vM.Display("DisableButton", "Rally");
        }
        return result;
    }
    public override bool Test(string actor)
    {
        this.canDo = base.Test(actor);
        // The cached fields are reset even when base.Test fails, so stale units from an earlier
        // selection never reach Command_Rally.
        this.infantriesToRally = new List<Infantry>();
        this.leaderThatRallies = null;
        this.rallyLocation = null;
        this.rallyDRM = 0;

        if (this.canDo)
        {
            // An empty selection is refused up front with the generic "select" tooltip.
            if (this.ww2t.selection.GetPlayerCounters(actor, actor).Count == 0)
            {
                this.tooltip = Tooltip.TOOLTIP_RALLY_SELECT;
                this.canDo = false;
            }
        }
        if (this.canDo)
        {
            // Count and check
            // 1 leader
            // broken infantry
            // same location
            foreach (PlayerCounter playerCounter in this.ww2t.selection.GetPlayerCounters(actor, actor))
            {
                // Any off-board counter refuses the whole selection. Because this check runs
                // before the canDo guard below, a later off-board counter can overwrite a tooltip
                // that an earlier refusal already set.
                if (playerCounter.IsOffboard())
                {
                    this.tooltip = Tooltip.TOOLTIP_OFFBOARD;
                    this.canDo = false;
                    break;
                }
                // Once canDo is false, the remaining infantry are skipped. Counters that are not
                // Infantry, such as weapons, are ignored rather than refused.
                if (this.canDo && playerCounter.Is(typeof(Infantry)))
                {
                    Infantry infantry = (Infantry)playerCounter;
                    // A Leader that is not in good order fails this test and falls into the else
                    // branch below. There it is handled like any broken unit and can be rallied
                    // itself.
                    if (infantry.Is(typeof(Leader)) && infantry.IsInGoodOrder())
                    {
                        Leader leader = (Leader)playerCounter;
                        // Only the first good-order leader supplies its leadership DRM. A second
                        // good-order leader refuses the selection at once.
                        if (this.leaderThatRallies == null)
                        {
                            this.leaderThatRallies = leader;
                            this.rallyDRM += this.leaderThatRallies.GetLeadershipDRM();
                            if (this.rallyLocation == null)
                            {
                                this.rallyLocation = this.leaderThatRallies.location;
                            }
                            else
                            {
                                // When broken units were seen first, the leader must stand in
                                // their location. This mismatch does not break the loop, so later
                                // units are still read.
                                if (this.rallyLocation != this.leaderThatRallies.location)
                                {
                                    this.tooltip = Tooltip.TOOLTIP_RALLY_SAME_LOCATION;
                                    this.canDo = false;
                                }
                            }
                        }
                        else
                        {
                            this.tooltip = Tooltip.TOOLTIP_RALLY_ONLY_ONE_LEADER;
                            this.canDo = false;
                            break;
                        }
                    }
                    else
                    {
                        // A non-leader must be broken to be rallied; a good-order squad in the
                        // selection refuses the whole action.
                        if (infantry.isBroken)
                        {
                            // infantriesAttemptedRally holds the ids of units that already tried
                            // to rally, so each unit gets one attempt while the list keeps it.
                            if (this.ww2t.scenario.infantriesAttemptedRally.Contains(infantry.id))
                            {
                                this.tooltip = Tooltip.TOOLTIP_RALLY_ONLY_ONCE;
                                this.canDo = false;
                                break;
                            }
                            this.infantriesToRally.Add(infantry);
                            if (this.rallyLocation == null)
                            {
                                this.rallyLocation = infantry.location;
                            }
                            else
                            {
                                if (this.rallyLocation != infantry.location)
                                {
                                    this.tooltip = Tooltip.TOOLTIP_RALLY_SAME_LOCATION;
                                    this.canDo = false;
                                }
                            }
                        }
                        else
                        {
                            this.tooltip = Tooltip.TOOLTIP_RALLY_ONLY_BROKEN;
                            this.canDo = false;
                            break;
                        }
                    }
                }
            }

        }

        if (this.canDo)
        {
            // A rally needs both a leader and at least one broken unit. For example, two broken
            // squads with no leader are refused here.
            if (this.leaderThatRallies == null || this.infantriesToRally.Count == 0)
            {
                this.tooltip = Tooltip.TOOLTIP_RALLY_SELECT;
                this.canDo = false;
            }
        }
        if (this.canDo)
        {
            // Building and Wood lower the DRM. Example: if GetLeadershipDRM returns -1, a rally in
            // a Building gives rallyDRM = -1 - 1 = -2.
            if (this.rallyLocation.terrain.Is(typeof(Building)) || this.rallyLocation.terrain.Is(typeof(Wood)))
            {
                this.rallyDRM -= 1;
            }
        }
        return this.canDo;
    }
    public bool Command_Rally(string actor)
    {
        // Re-running Test rebuilds infantriesToRally, rallyDRM and rallyLocation from the current
        // selection before any dice are rolled.
        bool result = Test(actor);
        if (result)
        {
            // View
            ViewEvent view = new ViewEvent(this.rallyLocation);
            int line = view.AddLine();
            view.AddValue(line, "Rally", Color.black);
            view.AddValue(line, this.ww2t.scenario.GetNationalityBySide(actor), Color.blue);

            // Tallies for the summary line: units rallied, units that failed their roll, and units
            // that took casualty reduction.
            int rallied = 0;
            int failedCR = 0;
            int failedCombat = 0;
            // Rally units
            foreach (Infantry infantry in this.infantriesToRally)
            {
                line = view.AddLine();
                // Roll
                DiceRoll dr = this.ww2t.dice.Roll(2, 1, 6);
                int roll = dr.sum;
                // desperation
                int DMDRM = infantry.isDesperationMorale ? 4 : 0;
                // Despite its name, totalDRM is the modified roll, not just the modifier.
                int totalDRM = roll + this.rallyDRM + DMDRM;
                // A raw 12 fails whatever the modifiers are and reduces the unit instead of merely
                // failing.
                if (roll == 12)
                {
                    // Casualty reduction
                    infantry.Report(ReportEvent.RALLY_FAILED_ID, roll, totalDRM);
                    // Casualty reduction may return a different surviving unit or null. Only a
                    // survivor's id is stored, since an eliminated unit cannot try again.
                    Unit suviving = infantry.CasualtyReduction(false);
                    failedCR++;
                    if (suviving != null)
                    {
                        // Memorize
                        this.ww2t.scenario.infantriesAttemptedRally.Add(suviving.id);
                    }
                }
                else
                {
                    // The rally succeeds when the modified roll does not exceed brokenMorale.
                    // Example: roll 7, rallyDRM -2, no DM gives 5; against brokenMorale 6 the unit
                    // rallies, while a roll of 9 gives 7 and fails.
                    if (totalDRM <= infantry.brokenMorale)
                    {
                        // Both success and failure fall through to record the unit's id, so a unit
                        // that has rallied cannot be chosen for a second attempt either.
                        infantry.Rally();
                        rallied++;
                        // report
                        infantry.Report(ReportEvent.RALLY_SUCCEEDED_ID, roll, totalDRM);
                    }
                    else
                    {
                        failedCombat++;
                        // report
                        infantry.Report(ReportEvent.RALLY_FAILED_ID, roll, totalDRM);
                    }
                    // Memorize
                    this.ww2t.scenario.infantriesAttemptedRally.Add(infantry.id);
                }

                // View
                view.AddValue(line, infantry.GetType().ToString() + " #" + infantry.id + "  Morale " + infantry.brokenMorale + " DR " + roll + (this.rallyDRM + DMDRM < 0 ? " -" : " +") + Mathf.Abs(this.rallyDRM + DMDRM) + " DRM = ", Color.black);
                // The shown modifier joins rallyDRM and DMDRM, with the sign written separately.
                // For example, -2 plus 4 is printed as " +2".
                view.AddValue(line, totalDRM.ToString(), Color.black);
            }

            // View
            line = view.AddLine();
            // The summary counts add up to infantriesToRally.Count, because each unit lands in
            // exactly one tally.
            view.AddValue(line, "Rallied " + rallied.ToString() + " Failed " + failedCombat + " CR " + failedCR.ToString(), Color.red);

            // The result panel is shown before the concealment check, so the rolls appear even
            // when a reveal event is queued afterwards.
            this.ww2t.game.vM.Display("ShowEvent", view);

            // CONCEALMENT PHASE : LOSS OF CONCEALMENT
            // do check
            ConcealmentCheck concealmentCheck = new ConcealmentCheck(this.ww2t);
            // Only the leader's concealment is checked after a rally; the rallied units themselves
            // are not passed in.
            List<Unit> us1 = new List<Unit>();
            us1.Add(leaderThatRallies);
            concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(us1, true, false, false);
            // queue ccEvents
            concealmentCheck.RequestRevealEvent(us1, actor, this.ww2t.scenario.GetOtherSide(actor));

            // The buttons are refreshed for the player at this screen, because unit states have
            // changed and other rules may now pass or fail.
            this.phase.Test_UI(this.ww2t.guiActor);
        }
        else
        {
            // On refusal, Log is called with the tooltip that Test left behind.
            Log();
        }
        return result;
    }
    public bool Command_AskCanRally(string actor, string item)
    {
        // The tooltip shown is whatever the last Test or Test_UI left in this.tooltip.
        ShowTooltip(actor, item);
        return true;
    }
}
/*
 * Rules that add further game mechanic (CoreRules add only rules needed to manage the framework)
 */
public class ReadLogFileRule : AbstractRule
{
    public ReadLogFileRule()
    {
        this.priority = 160;
    }
    public override void IsInitialized()
    {
        base.IsInitialized();
    }
    public override bool Test_UI(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            this.vM.Display("EnableButton", "Read Log...");
            // The literal tooltip replaces any refusal message from an earlier failed Test.
            this.tooltip = "Read Log";
        }
        else
        {
            this.vM.Display("DisableButton", "Read Log...");
        }
        return result;
    }
    public override bool Test(string actor)
    {
        // Unlike the phase rules, this rule starts from true without a base.Test call, so only the
        // two conditions below can refuse it.
        this.canDo = true;
        // Replaying a log is allowed only in Scenario mode.
        if (this.ww2t.ww2tmode != WW2TMode.Scenario)
        {
            this.tooltip = Tooltip.TOOLTIP_NOT_IN_SCENARIO_MODE;
            this.canDo = false;
        }
        // This check runs after the mode check without an else. If both fail, the log-written
        // tooltip is the one shown.
        if (this.ww2t.isLogWrittenToDisk)
        {
            this.tooltip = Tooltip.TOOLTIP_LOG_IS_WRITTEN;
            this.canDo = false;
        }
        return this.canDo;
    }
    public bool Command_ReadLogFile(string actor, string logFileName)
    {
        bool result = Test(actor);
        if (result)
        {
            this.vM.Log("Reading log file...");
            // The untimed command forwards to the timed reader with the delta "1.0", passed as a
            // string just like the user-supplied value in the command below.
            this.ww2t.ReadLogFileTimed(actor, logFileName, "1.0");
        }
        else
        {
            // A refusal is logged as an error using the tooltip from Test.
            this.vM.Log(this.tooltip, Game.LOG_TYPE_ERROR);
        }
        return result;
    }
    public bool Command_ReadLogFileTimed(string actor, string logFileName, string deltaTime_)
    {
        bool result = Test(actor);
        if (result)
        {
            this.vM.Log("Reading log file...");
            // deltaTime_ is passed through unparsed; ReadLogFileTimed receives it as text.
            this.ww2t.ReadLogFileTimed(actor, logFileName, deltaTime_);
        }
        else
        {
            this.vM.Log(this.tooltip, Game.LOG_TYPE_ERROR);
        }
        return result;
    }
    public bool Command_AskCanReadLogFile(string actor, string item)
    {
        // Shows the toolbar tooltip directly instead of calling ShowTooltip, as the phase rules
        // do.
        this.vM.Display("ShowToolBarTooltip", this.tooltip, item);
        return true;
    }
}
/// <summary>
/// Puts a dismantled support weapon back together. It needs exactly one good-order infantry unit
/// and the one dismantled weapon that unit holds. In Prep Fire and Defensive Fire it also respects
/// the unit's weapon-use limit, and the reassembly itself then counts as a use.
/// </summary>
public class ReassembleSWRule : AbstractPhaseRule
{
    /// <summary>
    /// The single support weapon in the selection, cached by Test for Command_ReassembleSW.
    /// </summary>
    private SupportWeapon sw;
    /// <summary>
    /// The single infantry unit in the selection, which must already possess sw.
    /// </summary>
    private Infantry infantry;
    /// <summary>
    /// Setup event that, while it is the blocking event, still lets this rule run. It is null when
    /// no event was passed to the constructor.
    /// </summary>
    private WW2TSetupUnitsEvent setupUnitsEvent;
    public ReassembleSWRule(Phase phase_, WW2TEvent ww2tEvent_ = null) : base(phase_)
    {
        this.priority = 180;
        // The rule can be built without an event, and then the blocking override simply defers to
        // the base class.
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
        // While the scenario player blocks on the very setup event this rule was made for, the
        // rule reports no blocking event, so reassembly stays possible during that setup step.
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
            this.vM.Display("EnableButton", "Reassemble\nSupport Weapon");
            this.tooltip = "Reassemble Support Weapon";
        }
        else
        {
            this.vM.Display("DisableButton", "Reassemble\nSupport Weapon");
        }
        return result;
    }
    public override bool Test(string actor)
    {
        this.canDo = base.Test(actor);
        if (this.canDo)
        {
            // The cached units are cleared only when base.Test passes, so after a base failure the
            // fields keep values from an earlier call.
            this.sw = null;
            this.infantry = null;
            foreach (PlayerCounter playerCounter in this.ww2t.selection.GetPlayerCounters(actor, actor))
            {
                if (playerCounter.Is(typeof(Infantry)))
                {
                    // A second infantry unit refuses the selection with the same "select" tooltip
                    // as a second weapon.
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
                    // Only a weapon that is still dismantled can be reassembled; an assembled one
                    // is refused with its own tooltip.
                    if (!this.sw.isDismantled)
                    {
                        this.tooltip = Tooltip.TOOLTIP_ASSEMBLE_ALREADY;
                        this.canDo = false;
                        break;
                    }
                }
            }
        }
        if (this.canDo)
        {
            // Both one infantry unit and one weapon must be present. Other counter types are
            // ignored by the loop.
            if (this.infantry == null || this.sw == null)
            {
                this.tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_SELECT;
                this.canDo = false;
            }
        }
        // The infantry must hold the weapon in its supportWeapons list, not merely stand beside
        // it.
        if (this.canDo && !this.infantry.supportWeapons.Contains(this.sw))
        {
            this.tooltip = Tooltip.TOOLTIP_DISASSEMBLE_POSESSION;
            this.canDo = false;
        }
        // usage count
        if (this.canDo)
        {
            // Weapon-use limits and the off-board check apply only in the two fire phases; in
            // other phases neither is enforced here.
            if (this.ww2t.scenario.phaseName == Scenario.PHASE_NAME_PREP_FIRE || this.ww2t.scenario.phaseName == Scenario.PHASE_NAME_DEFENSIVE_FIRE)
            {
                int usageCount = this.infantry.weaponsUsed.Count;
                // The refusal is keyed to the unit type and the exact number of weapons used.
                // Example: a Squad that has used one weapon (count 1) may still reassemble, while
                // one at count 2 is refused; a HalfSquad, Crew or SMC is refused at count 1.
                if ((this.infantry.Is(typeof(SMC)) && usageCount == 1)
                    || (this.infantry.Is(typeof(HalfSquad)) && usageCount == 1)
                    || (this.infantry.Is(typeof(Crew)) && usageCount == 1)
                    || (this.infantry.Is(typeof(Squad)) && usageCount == 2))
                {
                    this.tooltip = Tooltip.TOOLTIP_DISASSEMBLE_USAGE_COUNT;
                    this.canDo = false;
                }
                if (this.canDo && this.infantry.IsOffboard())
                {
                    this.tooltip = Tooltip.TOOLTIP_OFFBOARD;
                    this.canDo = false;
                }
            }
        }
        return this.canDo;
    }
    public bool Command_ReassembleSW(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            // View
            ViewEvent view = new ViewEvent(this.infantry.location);
            // The line index from AddLine is unused, because the AddValue calls here take no line
            // argument.
            int line = view.AddLine();
            view.AddValue("Resassemble SW", Color.black);
            view.AddValue(this.ww2t.scenario.GetNationalityBySide(actor), Color.blue);
            line = view.AddLine();
            view.AddValue("Weapon #" + this.sw.id + " reassembled", Color.black);
            this.ww2t.game.vM.Display("ShowEvent", view);

            // The weapon is detached before its dismantled flag is cleared and attached again
            // afterwards, so AddWeapon sees it as assembled.
            this.infantry.RemoveWeapon(this.sw);
            this.sw.isDismantled = false;
            this.infantry.AddWeapon(this.sw);
            // report
            this.sw.Report(ReportEvent.WEAPON_RESASSEMBLED_ID, this.sw.id);
            // refresh 
            this.sw.Refresh();
            // Usage counts as firing : infantry won't be able to recover weapon 
            // even if it's reassembled in later second phase
            if (this.ww2t.scenario.phaseName == Scenario.PHASE_NAME_PREP_FIRE || this.ww2t.scenario.phaseName == Scenario.PHASE_NAME_DEFENSIVE_FIRE)
            {
                // This applies to the same two phases as the usage-count check in Test, which
                // keeps the later limit check consistent with this action.
                this.infantry.UseSupportWeapon(this.sw);
            }

            // The buttons are refreshed for the player at this screen, since the selection state
            // has changed.
            this.phase.Test_UI(this.ww2t.guiActor);
        }
        else
        {
            Log();
        }
        return result;
    }
    public bool Command_AskCanReassembleSW(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
/// <summary>
/// Merges two good-order half squads of the same class and variant into one squad. The selection
/// must hold exactly those two plus one good-order leader, all in one location. Each unit may try
/// only once per stored list, and the new squad's id is added to that list.
/// </summary>
public class RecombineHalfSquadRule : AbstractPhaseRule
{
    /// <summary>
    /// The two half squads found in the selection; Recombine is called on the first with the
    /// second.
    /// </summary>
    List<HalfSquad> halfSquads;
    /// <summary>
    /// The one leader required in the selection.
    /// </summary>
    Leader leader;
    public RecombineHalfSquadRule(Phase phase_) : base(phase_)
    {
        this.priority = 170;
    }
    public override void IsInitialized()
    {
        base.IsInitialized();
    }
    public override bool Test_UI(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            this.vM.Display("EnableButton", "Recombine\nHalf Squad");
            this.tooltip = "Recombine Half Squads as their sole action";
        }
        else
        {
            this.vM.Display("DisableButton", "Recombine\nHalf Squad");
        }
        return result;
    }
    public override bool Test(string actor)
    {
        // Fields are reset on every call, so Command_RecombineHalfSquad always sees units from the
        // current selection.
        this.canDo = base.Test(actor);
        this.halfSquads = new List<HalfSquad>();
        this.leader = null;
        if (this.canDo)
        {
            // Count and check
            // 1 one Leader
            // 2 good order half squads of SAME CLASS and VARIANT
            // same location
            string clazz = string.Empty;
            // clazz starts empty and takes the first half squad's class and variant; every later
            // half squad must match both.
            string variant = string.Empty;
            // GetUnits is used here, unlike the GetPlayerCounters used by the rally rule, and its
            // count is checked again below.
            foreach (PlayerCounter playerCounter in this.ww2t.selection.GetUnits(actor, actor))
            {
                // An off-board unit refuses the action, and the loop stops.
                if (playerCounter.IsOffboard())
                {
                    this.tooltip = Tooltip.TOOLTIP_OFFBOARD;
                    this.canDo = false;
                    break;
                }
                if (this.canDo && playerCounter.Is(typeof(Infantry)))
                {
                    if (playerCounter.Is(typeof(Leader)))
                    {
                        // A second leader is refused, reusing the rally rule's "only one leader"
                        // tooltip.
                        if (this.leader != null)
                        {
                            this.tooltip = Tooltip.TOOLTIP_RALLY_ONLY_ONE_LEADER;
                            this.canDo = false;
                            break;
                        }
                        this.leader = (Leader)playerCounter;
                        if (!this.leader.IsInGoodOrder())
                        {
                            this.tooltip = Tooltip.TOOLTIP_RECOMBINE_HALF_SQUAD_LEADER_GOOD_ORDER;
                            this.canDo = false;
                            break;
                        }
                        // The leader is checked against the once-only list, but the command below
                        // adds only the new squad's id to it.
                        if (this.ww2t.scenario.infantriesAttemptedRecombine.Contains(leader.id))
                        {
                            this.tooltip = Tooltip.TOOLTIP_RECOMBINE_HALF_SQUAD_ONLY_ONCE;
                            this.canDo = false;
                            break;
                        }
                    }
                    else if (playerCounter.Is(typeof(HalfSquad)))
                    {
                        HalfSquad infantry = (HalfSquad)playerCounter;
                        if (!infantry.IsInGoodOrder())
                        {
                            this.tooltip = Tooltip.TOOLTIP_RECOMBINE_HALF_SQUAD_SQUAD_GOOD_ORDER;
                            this.canDo = false;
                            break;
                        }
                        if (this.ww2t.scenario.infantriesAttemptedRecombine.Contains(infantry.id))
                        {
                            this.tooltip = Tooltip.TOOLTIP_RECOMBINE_HALF_SQUAD_ONLY_ONCE;
                            this.canDo = false;
                            break;
                        }
                        // The first half squad fixes the required class and variant for the rest.
                        if (clazz == string.Empty)
                        {
                            clazz = infantry.clazz;
                            variant = infantry.variant;
                        }
                        else
                        {
                            // Example: two half squads of the same class but different variants
                            // are refused here.
                            if (infantry.clazz != clazz || infantry.variant != variant)
                            {
                                this.tooltip = Tooltip.TOOLTIP_RECOMBINE_HALF_SQUAD_CLAZZ;
                                this.canDo = false;
                                break;
                            }
                        }
                        this.halfSquads.Add(infantry);
                    }
                }
            }

        }
        if (this.canDo)
        {
            // Exactly three units must be selected: two half squads and one leader. Example: a
            // leader plus three half squads gives 4 units and is refused, and so is any extra unit
            // of another type.
            if (this.ww2t.selection.GetUnits(actor, actor).Count != 3 || this.halfSquads.Count != 2 || this.leader == null)
            {
                this.tooltip = Tooltip.TOOLTIP_RECOMBINE_HALF_SQUAD_SELECT;
                this.canDo = false;
            }
        }
        if (this.canDo)
        {
            // same location
            foreach (HalfSquad halfSquad in this.halfSquads)
            {
                // Location is checked against the leader only after the counts pass, so every unit
                // ends up in one location.
                if (halfSquad.location != this.leader.location)
                {
                    this.tooltip = Tooltip.TOOLTIP_RECOMBINE_HALF_SQUAD_LOCATION;
                    this.canDo = false;
                    break;
                }
            }
        }
        return this.canDo;
    }
    public bool Command_RecombineHalfSquad(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            // Recombine half squads
            Squad squad = this.halfSquads[0].Recombine(this.halfSquads[1]);
            // log
            this.vM.Log("Half Squads recombined into Squad # " + squad.id);
            // Memorize
            this.ww2t.scenario.infantriesAttemptedRecombine.Add(squad.id);

            // CONCEALMENT PHASE : LOSS OF CONCEALMENT
            // do check
            ConcealmentCheck concealmentCheck = new ConcealmentCheck(this.ww2t);
            List<Unit> us1 = new List<Unit>();
            us1.Add(this.leader);
            // Both the leader and the new squad go through the concealment loss check; the
            // original half squads no longer take part.
            us1.Add(squad);
            concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(us1, true, false, false);
            // queue ccEvents
            concealmentCheck.RequestRevealEvent(us1, actor, this.ww2t.scenario.GetOtherSide(actor));

            // The buttons are refreshed for the player at this screen, since the selection now
            // holds a different unit set.
            this.phase.Test_UI(this.ww2t.guiActor);
        }
        else
        {
            Log();
        }
        return result;
    }
    public bool Command_AskCanRecombineHalfSquad(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
/// <summary>
/// Restarts the connection to the other player in a networked game that has dropped offline. It
/// clears any blocking event, stops the scenario player, and then reconnects either over LAN or
/// through the Photon room, depending on the multiplayer choice and the player's role.
/// </summary>
public class ReconnectRule : AbstractRule
{
    public ReconnectRule()
    {
        this.priority = 160;
    }
    public override void IsInitialized()
    {
        base.IsInitialized();
    }
    public override bool Test_UI(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            this.vM.Display("EnableButton", "Reconnect");
            this.tooltip = "Try to reconnect";
        }
        else
        {
            this.vM.Display("DisableButton", "Reconnect");
        }
        return result;
    }
    public override bool Test(string actor)
    {
        // As with ReadLogFileRule, there is no base.Test call; the two checks below are the only
        // gates.
        this.canDo = true;
        // Reconnecting is allowed in Scenario or ScenarioPlayer mode.
        if (this.ww2t.ww2tmode != WW2TMode.Scenario && this.ww2t.ww2tmode != WW2TMode.ScenarioPlayer)
        {
            this.tooltip = Tooltip.TOOLTIP_NOT_IN_SCENARIO_MODE;
            this.canDo = false;
        }
        // A hotseat game has no connection to restore, and an online game is already connected;
        // both show the "connected" tooltip. This check runs after the mode check, so its tooltip
        // wins when both fail.
        if (this.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT || this.ww2t.game.net.isOnline)
        {
            this.tooltip = Tooltip.TOOLTIP_IS_CONNECTED;
            this.canDo = false;
        }
        return this.canDo;
    }
    public bool Command_Reconnect(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            this.vM.Log("Trying to re-establish connection...");
            // The flag is set before the player is stopped, so the scenario player will
            // synchronise with the other side once the link is back.
            this.ww2t.scenarioPlayer.syncScenarioWithOtherPlayer = true;
            // A pending blocking event would stall play after reconnecting. It is removed from the
            // scenario and freed first.
            WW2TEvent ww2tEvent = this.ww2t.scenarioPlayer.GetBlockingEvent();
            if (ww2tEvent != null)
            {
                this.ww2t.scenario.RemoveEvent(ww2tEvent);
                ww2tEvent.Free();
                ww2tEvent = null;
            }
            // The scenario player is stopped before any network call starts.
            this.ww2t.StopScenarioPlayer();
            // Over LAN, the master announces its IP and the client listens for one; an empty
            // string is passed as the client's argument.
            if (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN)
            {
                if (ww2t.scenarioPlayer.masterOrClientChoice == ScenarioPlayer.MULTIPLAYER_ROLE_MASTER)
                {
                    this.ww2t.game.net.StartBroadcastingIP();
                }
                else
                {
                    ww2t.game.net.StartReceivingIP(string.Empty);
                }
            }
            else
            {
                // Any choice other than LAN reconnects to the stored photonRoomID, passing whether
                // this player is the master.
                ww2t.game.net.ConnectToPhoton(this.ww2t.game.net.photonRoomID, this.ww2t.scenarioPlayer.masterOrClientChoice == ScenarioPlayer.MULTIPLAYER_ROLE_MASTER);
            }
        }
        else
        {
            // A refusal is logged as an error using the tooltip from Test.
            this.vM.Log(this.tooltip, Game.LOG_TYPE_ERROR);
        }
        return result;
    }
    public bool Command_AskCanReconnect(string actor, string item)
    {
        // Shows the toolbar tooltip directly, like ReadLogFileRule.
        this.vM.Display("ShowToolBarTooltip", this.tooltip, item);
        return true;
    }
}
/*
 * Rules that add further game mechanic (CoreRules add only rules needed to manage the framework)
 */
public class RecoverWeaponRule : AbstractPhaseRule
{
    /// <summary>
    /// The single infantry unit attempting the recovery.
    /// </summary>
    private Infantry recoveringInfantry;
    /// <summary>
    /// The single unpossessed weapon being recovered.
    /// </summary>
    private Weapon recoveredWeapon;
    /// <summary>
    /// Modifier collected by Test; it gains the CX modifier when the infantry is exhausted, and its
    /// result is added to the recovery roll.
    /// </summary>
    private DRM drm;
    /// <summary>
    /// Moving-stack query built in Test during the Movement Phase and reused by Command_RecoverSW
    /// to fetch the stack.
    /// </summary>
    private MovingStackQuery movingStackQuery;
    /// <summary>
    /// List holding only the recovering infantry, used for the moving-stack query and lookup.
    /// </summary>
    private List<Unit> movingUnits;
    public RecoverWeaponRule(Phase phase_) : base(phase_)
    {
        this.priority = 180;
    }
    public override void IsInitialized()
    {
        base.IsInitialized();
    }
    public override bool Test_UI(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            this.vM.Display("EnableButton", "Recover\n Weapon");
            // drm is created only after the selection passes its first check, so this text is
            // built only when Test has succeeded.
            this.tooltip = "Recover with dr < 6 with DRM " + this.drm.result + ", MF 1 in Movement Phase";
        }
        else
        {
            this.vM.Display("DisableButton", "Recover\n Weapon");
        }
        return result;
    }
    public override bool Test(string actor)
    {
        // Unlike the other rules, GetPlayerCounters is called with the actor alone; the later
        // owner check makes sure the infantry is the actor's own.
        this.canDo = base.Test(actor);
        if (this.canDo && this.ww2t.selection.GetPlayerCounters(actor).Count == 0)
        {
            this.tooltip = Tooltip.TOOLTIP_RECOVER_SW_SELECT_INFANTRY_UNIT_AND_SW;
            this.canDo = false;
        }
        if (this.canDo)
        {
            List<PlayerCounter> playerCounters = this.ww2t.selection.GetPlayerCounters(actor);
            this.recoveringInfantry = null;
            this.recoveredWeapon = null;
            // The modifier is rebuilt from scratch on each Test so CX is never counted twice.
            this.drm = new DRM();

            foreach (PlayerCounter playerCounter in playerCounters)
            {
                if (playerCounter.IsOffboard())
                {
                    this.tooltip = Tooltip.TOOLTIP_OFFBOARD;
                    this.canDo = false;
                    break;
                }
                // Exactly one infantry unit is allowed; a second refuses the selection.
                if (playerCounter.Is(typeof(Infantry)))
                {
                    if (this.recoveringInfantry != null)
                    {
                        this.tooltip = Tooltip.TOOLTIP_RECOVER_SW_SELECT_INFANTRY_UNIT_AND_SW;
                        this.canDo = false;
                        break;
                    }
                    this.recoveringInfantry = (Infantry)playerCounter;
                    if (this.recoveringInfantry.isExhausted)
                    {
                        // Exhaustion does not forbid recovery; it only adds the CX modifier to the
                        // roll.
                        this.drm.SetModifier(DRModifier.CX());
                    }
                    // A pinned unit, or one not in good order, cannot recover.
                    if (this.recoveringInfantry.isPinned || !this.recoveringInfantry.IsInGoodOrder())
                    {
                        this.tooltip = Tooltip.TOOLTIP_RECOVER_SW_GOOD_ORDER;
                        this.canDo = false;
                        break;
                    }
                    // In the Movement Phase the recovery costs 1 MF, so the movement limits below
                    // apply only there.
                    if (this.phase.GetType() == typeof(MovementPhase))
                    {
                        // last MF (at least 1 MF) suffices
                        if (this.recoveringInfantry.GetMFWithWouldBeBonuses() < 1)
                        {
                            // With fewer than one MF left, the unit cannot pay for the recovery.
                            this.tooltip = Tooltip.TOOLTIP_RECOVER_SW_MF;
                            this.canDo = false;
                            break;
                        }
                        if (this.recoveringInfantry.isAssaulting)
                        {
                            // An assaulting unit must keep MF after paying 1. Example: a unit with
                            // 1 MF left would reach 0 and is refused, while 2 MF passes.
                            if (this.recoveringInfantry.GetMFWithWouldBeBonuses() - 1 == 0)
                            {
                                this.tooltip = Tooltip.TOOLTIP_ASSAULT_MF_REMAINING;
                                this.canDo = false;
                                break;
                            }
                        }
                        else if (this.recoveringInfantry.HasUsedWeapon())
                        {
                            // A non-assaulting unit that has already used a weapon is refused;
                            // this check is not made for assaulting units.
                            this.tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_SW_USED;
                            this.canDo = false;
                            break;
                        }
                    }
                }
                else if (playerCounter.Is(typeof(Weapon)))
                {
                    Weapon weapon = (Weapon)playerCounter;
                    // With one weapon already recorded, a further unpossessed weapon is refused
                    // here. A possessed one is refused just below, so two weapons never pass.
                    if (this.recoveredWeapon != null && !weapon.isPossessed)
                    {
                        this.tooltip = Tooltip.TOOLTIP_RECOVER_SW_SELECT_INFANTRY_UNIT_AND_SW;
                        this.canDo = false;
                        break;
                    }
                    // Only weapons no unit holds can be recovered.
                    if (weapon.isPossessed)
                    {
                        this.tooltip = Tooltip.TOOLTIP_RECOVER_SW_MUST_BE_UNPOSSESSED;
                        this.canDo = false;
                        break;
                    }
                    this.recoveredWeapon = (Weapon)playerCounter;
                }
            }
            if (this.canDo)
            {
                // Both one infantry unit and one weapon are needed.
                if (this.recoveringInfantry == null || this.recoveredWeapon == null)
                {
                    this.tooltip = Tooltip.TOOLTIP_RECOVER_SW_SELECT_INFANTRY_UNIT_AND_SW;
                    this.canDo = false;
                }
            }
            // The infantry and the weapon must share a location.
            if (this.canDo && this.recoveringInfantry.location != this.recoveredWeapon.location)
            {
                this.tooltip = Tooltip.TOOLTIP_RECOVER_SW_LOCATION;
                this.canDo = false;
            }
            // Because the selection may include counters of other owners, the recovering unit must
            // belong to the acting player.
            if (this.canDo && this.recoveringInfantry.owner != actor)
            {
                this.tooltip = Tooltip.TOOLTIP_RECOVER_SW_NOT_OWN_UNIT;
                this.canDo = false;
            }
            // no recovery twice PER UNIT (Unit could recover multiple weapon sequentially)
            // hence Pair
            if (this.canDo)
            {
                // Attempts are stored per infantry-and-weapon pair. Example: after infantry 5
                // tries weapon 9, pair (5, 9) is refused, but infantry 5 may still try weapon 10
                // and infantry 6 may try weapon 9.
                KeyPair keyPair = new KeyPair(this.recoveringInfantry.id, this.recoveredWeapon.id);
                if (this.ww2t.scenario.infantryRecoveryAttempts.Contains(keyPair))
                {
                    this.tooltip = Tooltip.TOOLTIP_RECOVER_SW_SELECT_UNUSED_INFANTRY;
                    this.canDo = false;
                }
            }
            // manage movement move (1 MF).  
            if (this.phase.GetType() == typeof(MovementPhase) && this.canDo)
            {
                this.movingUnits = new List<Unit>();
                this.movingUnits.Add(this.recoveringInfantry);
                // The query reports whether this unit would join a moving stack that mixes new and
                // old units.
                this.movingStackQuery = this.ww2t.scenario.QueryMovingStack(this.movingUnits);
                // Mixing new and old units in a stack is refused, unless the stack has only spent
                // MF on non-movement actions.
                if (this.movingStackQuery.containsNewUnit && this.movingStackQuery.containsOldUnit && !this.movingStackQuery.hasSpentNonMovementMFOnly)
                {
                    this.tooltip = Tooltip.TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW;
                    this.canDo = false;
                }
                else
                {
                    // An unfinished bypass move elsewhere must end before this action.
                    MovingStack lastBypassStack = this.ww2t.scenario.GetLastUnfinishedBypassStack();
                    if (lastBypassStack != null)
                    {
                        this.tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
                        this.canDo = false;
                    }
                    else
                    {
                        // The sub-stack flag is cleared on the cached query, so the stack
                        // Command_RecoverSW fetches is not treated as a sub-stack.
                        if (this.movingStackQuery.isSubStack)
                        {
                            this.movingStackQuery.isSubStack = false;
                        }
                        // An unfinished dash move elsewhere must end first.
                        MovingStack lastDashStack = this.ww2t.scenario.GetLastUnfinishedDashStack();
                        if (lastDashStack != null)
                        {
                            this.tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
                            this.canDo = false;
                        }
                    }
                }
            }
        }
        return this.canDo;
    }
    public bool Command_RecoverSW(string actor)
    {
        // Test rebuilds drm and the cached units, and in the Movement Phase it also rebuilds the
        // moving-stack query that is used below.
        bool result = Test(actor);
        if (result)
        {

            // View
            ViewEvent view = new ViewEvent(this.recoveringInfantry.location);
            int line = view.AddLine();
            view.AddValue("Recover Weapon", Color.black);
            view.AddValue(this.ww2t.scenario.GetNationalityBySide(actor), Color.blue);

            // memorize
            KeyPair keyPair = new KeyPair(this.recoveringInfantry.id, this.recoveredWeapon.id);
            // The pair is stored before the roll, so a failed attempt also blocks a retry.
            this.ww2t.scenario.infantryRecoveryAttempts.Add(keyPair);
            // 1d6 + DRM < 6
            int roll = this.ww2t.dice.Roll(1, 1, 6).sum;
            // The roll plus drm.result must be below 6. Example: with drm.result 0, a roll of 5
            // succeeds and a roll of 6 fails; a positive modifier shrinks the winning range.
            float totalDRM = roll + this.drm.result;
            line = view.AddLine();
            // The modifier is printed with its sign written separately from its absolute value.
            view.AddValue(this.recoveringInfantry.GetType().ToString() + " #" + this.recoveringInfantry.id + "  dr " + roll + (this.drm.result < 0 ? " -" : " +") + Mathf.Abs(this.drm.result) + " DRM = ", Color.black);
            view.AddValue(totalDRM.ToString(), Color.black);
            line = view.AddLine();
            if (totalDRM < 6)
            {
                // On success, unpossess
                if (this.recoveringInfantry.owner != this.recoveredWeapon.owner)
                {
                    // When the weapon belongs to the other side, it is deselected from both
                    // players' selections before it changes hands.
                    this.ww2t.selection.DeselectPlayerCounter(this.recoveredWeapon.owner, this.recoveredWeapon);
                    this.ww2t.selection.DeselectPlayerCounter(actor, this.recoveredWeapon);
                }
                // The weapon is handed to the infantry only on success; a failure leaves it
                // unpossessed where it lies.
                this.recoveredWeapon.RecoverByInfantry(this.recoveringInfantry);
                view.AddValue("Successfully recovered Weapon #" + this.recoveredWeapon.id.ToString(), Color.red);
            }
            else
            {
                view.AddValue("Recovery failed of Weapon #" + this.recoveredWeapon.id.ToString(), Color.red);
            }
            this.ww2t.game.vM.Display("ShowEvent", view);

            // In movement phase, we spend MF
            if (this.phase.GetType() == typeof(MovementPhase))
            {
                // The stack is looked up with the query and unit list cached by Test, at the
                // unit's current location.
                MovingStack stack = this.ww2t.scenario.GetMovingStack(this.movingStackQuery, this.movingUnits, this.recoveringInfantry.location);
                // The unit pays 1 MF but moves to its own location, so it spends movement without
                // changing hex.
                this.recoveringInfantry.Move(1.0f, this.recoveringInfantry.location);
                this.recoveringInfantry.Refresh();

                // The stack records the recovery as a 1 MF expenditure at this location.
                stack.RecoverSW(this.recoveringInfantry.location, 1.0f);


                this.ww2t.inspection.Refresh();

                // CONCEALMENT PHASE : WILL HAVE TO HAPPEN IN NEXT PHASE + MF EXP
                ConcealmentCheck concealmentCheck = new ConcealmentCheck(this.ww2t);
                // Concealment is checked for every unit in the moving stack, not only the
                // recovering infantry.
                concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(stack.GetUnits(), true, false, false);
                concealmentCheck.RequestRevealEvent(stack.GetUnits(), actor, this.ww2t.scenario.GetOtherSide(actor));
                // Residual firepower events are queued as non-blocking for the attacker at this
                // location, once for ordinary residual firepower and once for fire lanes.
                this.ww2t.scenario.QueueEvent(new WW2TResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, this.ww2t.scenario.attacker, this.recoveringInfantry.location));
                this.ww2t.scenario.QueueEvent(new WW2TFireLaneResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, this.ww2t.scenario.attacker, this.recoveringInfantry.location));
                // The MF expenditure event is queued last and is blocking, so play waits for the
                // defender's response to the spent MF.
                this.ww2t.scenario.QueueEvent(new WW2TMFExpenditureInMovementPhaseEvent(WW2TEvent.BLOCKING, this.ww2t.scenario.attacker, "Recover Weapon (MF spent)", this.recoveringInfantry.location, this.recoveringInfantry.location, 1));

            }
            else
            {
                // CONCEALMENT PHASE : WILL HAVE TO HAPPEN NEXT PHASE (change status)
                List<Unit> us1 = new List<Unit>();
                // Outside the Movement Phase no MF is spent, and only the recovering infantry goes
                // through the concealment check.
                us1.Add(this.recoveringInfantry);
                ConcealmentCheck concealmentCheck = new ConcealmentCheck(this.ww2t);
                concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(us1, true, false, false);
                concealmentCheck.RequestRevealEvent(us1, actor, this.ww2t.scenario.GetOtherSide(actor));
            }
            // The buttons are refreshed for the player at this screen after the attempt.
            this.phase.Test_UI(this.ww2t.guiActor);
        }
        else
        {
            Log();
        }
        return result;
    }
    public bool Command_AskCanRecoverSW(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}

/*
 * Rule of a phase.  
 * Must be added as a phase rule in RuleBook
 */
public class RemoveDummyUnitRule : AbstractPhaseRule
{
    public static string REMOVE_DUMMY = "RemoveDummyUnit";
    /// <summary>
    /// Setup event during which this rule may run.
    /// </summary>
    WW2TSetupUnitsEvent setupUnitsEvent;
    /// <summary>
    /// Dummies from the current selection, filled by Test.
    /// </summary>
    List<Dummy> dummies;
    public RemoveDummyUnitRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
    {
        priority = 160;
        // The event is cast without a null check, so the rule expects a WW2TSetupUnitsEvent.
        setupUnitsEvent = (WW2TSetupUnitsEvent)ww2tEvent_;
    }
    public override bool Test_UI(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            this.vM.Display("EnableButton", "Remove\nDummy Unit");
            tooltip = "Create Dummy Unit for 1 Concealment Point";
        }
        else
        {
            vM.Display("DisableButton", "Remove\nDummy Unit");
        }
        return result;
    }
    public override bool Test(string actor)
    {
        canDo = base.Test(actor);
        // An empty selection is refused before the dummies are collected.
        if (canDo && ww2t.selection.GetUnits(actor, actor).Count == 0)
        {
            tooltip = Tooltip.TOOLTIP_SETUP_DUMMY_SELECT;
            canDo = false;
        }
        if (canDo)
        {
            dummies = new List<Dummy>();
            // Every selected unit must be a Dummy; one unit of any other kind refuses the whole
            // selection.
            foreach (Unit unit in ww2t.selection.GetUnits(actor, actor))
            {
                if (unit.Is(typeof(Dummy)))
                {
                    dummies.Add((Dummy)unit);
                }
                else
                {
                    tooltip = Tooltip.TOOLTIP_SETUP_DUMMY_SELECT;
                    canDo = false;
                    break;
                }
            }
        }
        return canDo;
    }
    public override Boolean IsAnyEventBlocking()
    {
        // No events other than setup event
        if (ww2t.scenarioPlayer.GetBlockingEvent() == setupUnitsEvent)
        {
            // The rule may run only while the setup event is the blocking one. With any other
            // blocking event, or with none, it reports blocking, and it does not consult the base
            // class.
            return false;
        }
        return true;
    }
    public bool Command_RemoveDummyUnit(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            // Each removed dummy refunds one concealment point to its own setup area, so dummies
            // from different areas refund to different areas.
            foreach (Dummy dummy in dummies)
            {
                // The point goes back to the actor's count in that setup area.
                dummy.setupCondition.setupArea.AddConcealmentPoints(actor, 1);
                dummy.setupCondition.setupArea.Refresh();
                // No event !
                ww2t.scenario.RemoveCounter(dummy);
            }
            // Inspection is refreshed after the loop, once all dummies have been removed.
            ww2t.inspection.Refresh();
            // The actor's selection is cleared, since the selected counters no longer exist.
            ww2t.selection.DeselectAllPlayerCounters(actor);
            // The button refresh runs only for the player at this screen.
            if (actor == ww2t.guiActor)
            {
                this.phase.Test_UI(ww2t.guiActor);
            }
        }
        else
        {
            Log();
        }
        return result;
    }
    public bool Command_AskCanRemoveDummyUnit(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
