/// <summary>
/// Pass other player
/// </summary>
public class PassOtherPlayerRule : AbstractPhaseRule {

    /// <summary>
    /// The event given here is freed by Command_PassOtherPlayer to let play continue.
    /// </summary>
    public PassOtherPlayerRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_) {
        ww2tEvent = ww2tEvent_;
        priority = 160;
    }

    public override void IsInitialized() {
        base.IsInitialized();
    }

    public override bool Test_UI(string actor) {
        bool result = Test(actor);
        if (result) {
            vM.Display("EnableButton", "Pass other Player");
            tooltip = "Pass FOR other Player [P]";
        } else {
            vM.Display("DisableButton", "Pass other Player");
        }
        return result;
    }

    public override bool Test(string actor) {
        canDo = base.Test(actor);
        // The base test fails with TOOLTIP_ACTIVE_PLAYER for the non-active player; that one
        // failure is turned into success so a player can pass for the other. Any other base
        // failure still blocks.
        if (!canDo && tooltip == Tooltip.TOOLTIP_ACTIVE_PLAYER) {
            canDo = true;
        }
        // Passing for the other player works only in hotseat play, or when the log is read from
        // disk.
        if (canDo && ww2t.scenarioPlayer.multiPlayerChoice != Scenario.MULTIPLAYER_TYPE_HOTSEAT && !ww2t.isLogReadFromDisk) {
            tooltip = Tooltip.TOOLTIP_PASS_OTHER_PLAYER;
            canDo = false;
        }
        return canDo;
    }

    public bool Command_PassOtherPlayer(string actor) {
        bool result = Test(actor);
        if (result) {
            // The sound plays only when the GUI's own player acts.
            if (actor == ww2t.guiActor) {
                ww2t.game.PlaySound(2);
            }
            ww2tEvent.Free();
        } else {
            vM.Log(tooltip, Game.LOG_TYPE_ERROR);
        }
        return result;
    }

    public bool Command_AskCanPassOtherPlayer(string actor, string item) {
        ShowTooltip(actor, item);
        return true;
    }
}
