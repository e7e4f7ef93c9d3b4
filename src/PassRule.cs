/// <summary>
/// Pass to other player
/// </summary>
public class PassRule : AbstractPhaseRule {

    /// <summary>
    /// The event given here is freed by Command_Pass to let play continue.
    /// </summary>
    public PassRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_) {
        ww2tEvent = ww2tEvent_;
        priority = 160;
    }

    public override void IsInitialized() {
        base.IsInitialized();
    }

    public override bool Test_UI(string actor) {
        bool result = Test(actor);
        if (result) {
            vM.Display("EnableButton", "Pass");
            tooltip = "Pass to other Player [P]";
        } else {
            vM.Display("DisableButton", "Pass");
        }
        return result;
    }

    /// <summary>
    /// Only the base rule conditions apply; no checks of its own are added.
    /// </summary>
    public override bool Test(string actor) {
        canDo = base.Test(actor);
        return canDo;
    }

    /// <summary>
    /// On success it plays a sound for the GUI's player and frees the event held since
    /// construction. On failure it logs the tooltip as an error.
    /// </summary>
    public bool Command_Pass(string actor) {
        bool result = Test(actor);
        if (result) {
            if (actor == ww2t.guiActor) {
                ww2t.game.PlaySound(2);
            }
            ww2tEvent.Free();
        } else {
            vM.Log(tooltip, Game.LOG_TYPE_ERROR);
        }
        return result;
    }

    public bool Command_AskCanPass(string actor, string item) {
        ShowTooltip(actor, item);
        return true;
    }
}
