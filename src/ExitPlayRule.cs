/*
 * Closes the scenario player on request, allowed only in Scenario or ScenarioPlayer mode, and
 * shows the reason from the last test when the toolbar asks.
 */
using UnityEngine;

public class ExitPlayRule : AbstractRule
{
    public ExitPlayRule()
    {
        priority = 160;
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
            vM.Display("EnableButton", new object[] { "Exit Play" });
            tooltip = "Exit Play";
        }
        else
        {
            vM.Display("DisableButton", new object[] { "Exit Play" });
        }
        return result;
    }

    public override bool Test(string actor)
    {
        // When the test passes, tooltip is left unchanged here; Test_UI sets it in that case.
        canDo = true;
        if (ww2t.ww2tmode != WW2TMode.Scenario && ww2t.ww2tmode != WW2TMode.ScenarioPlayer)
        {
            tooltip = Tooltip.TOOLTIP_NOT_IN_SCENARIO_MODE;
            canDo = false;
        }
        return canDo;
    }

    public bool Command_ExitPlay(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            vM.Log("Exiting Player...");
            ww2t.CloseScenarioPlayer();
        }
        else
        {
            // On failure the log receives the reason that Test just left in tooltip.
            vM.Log(tooltip, Game.LOG_TYPE_ERROR);
        }
        return result;
    }

    public bool Command_AskCanExitPlay(string actor, string item)
    {
        // Shows whatever tooltip the most recent Test or Test_UI call left behind.
        vM.Display("ShowToolBarTooltip", new object[] { tooltip, item });
        return true;
    }
}
