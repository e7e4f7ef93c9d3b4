/*
 * Decides whether the current actor may save the match under a chosen file name, and saves it if
 * so. Test refuses WAN matches outright. It then allows saving only in scenario mode, and only
 * when the match is hotseat or the actor is the multiplayer master or the engine.
 */
using System;

public class SaveMatchAsRule : AbstractRule
{
    public SaveMatchAsRule()
    {
        priority = 160;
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
            vM.Display("EnableButton", new object[] { "Save Match As..." });
            tooltip = "Save Match As";
        }
        else
            vM.Display("DisableButton", new object[] { "Save Match As..." });
        return canDo;
    }

    public override bool Test(string actor)
    {
        canDo = true;
        if (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN)
        {
            tooltip = Tooltip.TOOLTIP_SAVE_AS_MATCH_ONLINE;
            canDo = false;
        }
        // In the non-hotseat branch WAN has already been excluded above, so this branch covers the
        // remaining multiplayer types.
        if (canDo && !(ww2t.ww2tmode == WW2TMode.Scenario && (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT || ww2t.scenarioPlayer.multiPlayerChoice != Scenario.MULTIPLAYER_TYPE_HOTSEAT && (ww2t.scenarioPlayer.masterOrClientChoice == ScenarioPlayer.MULTIPLAYER_ROLE_MASTER || actor == WW2T.ACTOR_ENGINE))))
        {
            tooltip = Tooltip.TOOLTIP_SAVE_MATCH_HOST;
            canDo = false;
        }
        return canDo;
    }

    public bool Command_SaveMatchAs(string actor, String filename)
    {
        bool canDo = Test(actor);
        if (canDo)
        {
            ww2t.scenarioPlayer.SaveMatchAs(filename);
        }
        else
            vM.Log(tooltip, Game.LOG_TYPE_ERROR);
        return canDo;
    }

    public bool Command_AskCanSaveMatchAs(string actor, string item)
    {
        // Uses the toolbar tooltip display instead of ShowTooltip, showing whatever tooltip the
        // last Test or Test_UI left.
        vM.Display("ShowToolBarTooltip", new object[] { tooltip, item });
        return true;
    }
}
