/*
 * Splits a selected Squad into two Half Squads when the acting side is the scenario attacker and
 * exactly one Leader and one Squad are selected in the same Location. Test walks the selection and
 * stores the pair in the squad and leader fields, which Command_DeploySquad uses, so the command
 * calls Test first. The Leader and both Half Squads are then recorded in
 * infantriesAttemptedDeploy, which Test checks, and the new units go through a concealment-loss
 * check and a reveal request against the other side.
 */
using System.Collections.Generic;

/*
 * Deploy a Good Order Squad into two Half Squads, assisted by a Good Order Leader (Rally Phase, Attacker only)
 */
public class DeploySquadRule : AbstractPhaseRule
{
    Squad squad;
    Leader leader;
    public DeploySquadRule(Phase phase_) : base(phase_)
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
            this.vM.Display("EnableButton", "Deploy Squad");
            this.tooltip = "Deploy Squad into 2 Half Squads as their sole action";
        }
        else
        {
            this.vM.Display("DisableButton", "Deploy Squad");
        }
        return result;
    }
    public override bool Test(string actor)
    {
        this.canDo = base.Test(actor);
        // The pair is cleared on every test, so a failed test never leaves a stale pair for the
        // command.
        this.squad = null;
        this.leader = null;
        if (this.canDo && actor != this.ww2t.scenario.attacker)
        {
            this.tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_PLAYER;
            this.canDo = false;
        }
        if (this.canDo)
        {
            // 1 Leader and 1 Squad, both in good order and not yet part of a deploy attempt
            foreach (PlayerCounter playerCounter in this.ww2t.selection.GetUnits(actor, actor))
            {
                if (playerCounter.Is(typeof(Leader)))
                {
                    if (this.leader != null)
                    {
                        this.tooltip = Tooltip.TOOLTIP_RALLY_ONLY_ONE_LEADER;
                        this.canDo = false;
                        break;
                    }
                    this.leader = (Leader)playerCounter;
                    if (!this.leader.IsInGoodOrder())
                    {
                        this.tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_LEADER_GOOD_ORDER;
                        this.canDo = false;
                        break;
                    }
                    if (this.ww2t.scenario.infantriesAttemptedDeploy.Contains(this.leader.id))
                    {
                        this.tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_ONLY_ONCE;
                        this.canDo = false;
                        break;
                    }
                }
                else if (playerCounter.Is(typeof(Squad)))
                {
                    if (this.squad != null)
                    {
                        this.tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_ONLY_ONE_SQUAD;
                        this.canDo = false;
                        break;
                    }
                    this.squad = (Squad)playerCounter;
                    // A pinned Squad fails even when it is in Good Order.
                    if (!this.squad.IsInGoodOrder() || this.squad.isPinned)
                    {
                        this.tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_SQUAD_GOOD_ORDER;
                        this.canDo = false;
                        break;
                    }
                    if (this.ww2t.scenario.infantriesAttemptedDeploy.Contains(this.squad.id))
                    {
                        this.tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_ONLY_ONCE;
                        this.canDo = false;
                        break;
                    }
                    // An offboard Squad may deploy only if it is not Russian and only on the turn
                    // its setup condition names: for example, a Squad set to enter on turn 3 may
                    // deploy offboard only on turn 3.
                    if (this.squad.IsOffboard())
                    {
                        if (this.squad.nationality == Scenario.NATIONALITY_RUSSIAN)
                        {
                            this.tooltip = Tooltip.TOOLTIP_DEPLOY_OFFBOARD_SQUAD_RUSSIAN;
                            this.canDo = false;
                            break;
                        }
                        if (this.squad.setupCondition.turn != this.ww2t.scenario.turn)
                        {
                            this.tooltip = Tooltip.TOOLTIP_DEPLOY_OFFBOARD_SQUAD_TURN;
                            this.canDo = false;
                            break;
                        }
                    }
                }
                else
                {
                    this.tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_SELECT;
                    this.canDo = false;
                    break;
                }
            }
        }
        // canDo can still be true here only when the loop found no fault, so a selection of just a
        // Leader, just a Squad, or nothing fails here.
        if (this.canDo && (this.squad == null || this.leader == null))
        {
            this.tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_SELECT;
            this.canDo = false;
        }
        // Both fields are non-null here, since the check above cleared canDo otherwise.
        if (this.canDo && this.squad.location != this.leader.location)
        {
            this.tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_LOCATION;
            this.canDo = false;
        }
        return this.canDo;
    }
    public bool Command_DeploySquad(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            // The id is read before the Squad is split, for the log line.
            int squadID = this.squad.id;
            // Deploy squad
            List<HalfSquad> halfSquads = this.squad.Deploy();
            // log
            this.vM.Log("Squad # " + squadID + " deployed into Half Squads # " + halfSquads[0].id + " and # " + halfSquads[1].id);
            // Memorize
            this.ww2t.scenario.infantriesAttemptedDeploy.Add(this.leader.id);
            // The Half Squads are recorded next to the Leader, so Test refuses them in a later
            // deploy attempt.
            foreach (HalfSquad halfSquad in halfSquads)
            {
                this.ww2t.scenario.infantriesAttemptedDeploy.Add(halfSquad.id);
                halfSquad.Refresh();
            }

            // CONCEALMENT PHASE : LOSS OF CONCEALMENT
            ConcealmentCheck concealmentCheck = new ConcealmentCheck(this.ww2t);
            // The Leader and both Half Squads are checked together for loss of concealment, and
            // the same list goes into the reveal request between the actor and the other side.
            List<Unit> us1 = new List<Unit>();
            us1.Add(this.leader);
            us1.AddRange(halfSquads);
            concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(us1, true, false, false);
            concealmentCheck.RequestRevealEvent(us1, actor, this.ww2t.scenario.GetOtherSide(actor));

            // Refreshes the inspection and the phase's buttons for the GUI side after the deploy.
            this.ww2t.inspection.Refresh();
            this.phase.Test_UI(this.ww2t.guiActor);
        }
        else
        {
            Log();
        }
        return result;
    }
    public bool Command_AskCanDeploySquad(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
