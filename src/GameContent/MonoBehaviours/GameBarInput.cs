/*
 * Turns game bar buttons into actions. Hovering a button that has a query sends the matching
 * AskCan command through ww2t.Do for the GUI actor, but only while a scenario is open. Leaving any
 * button hides the tooltip. A click is dispatched by button id to ww2t.Do, a file explorer, a
 * dialog, a mode change or the web service, and the tooltip is hidden afterwards. The New Map
 * dialog is kept in newMapDialog between the click that opens it and CreateNewMapConfirmed, which
 * reads its inputs, so the confirm callback relies on that click having come first.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameBarInput : InputInterface
{
    /// <summary>
    /// Set through SetInputManager; every method reads ww2t through it, so it must be set before
    /// the first pointer event or click.
    /// </summary>
    private InputManager iM;
    private GameObject newMapDialog;
    /// <summary>
    /// Its value, false, is passed for both logging flags of the hover query.
    /// </summary>
    static bool DONT_LOG = false;

    public void SetInputManager(InputManager iM_)
    {
        iM = iM_;
    }

    public void OnPointerEnter(string item)
    {
        // Stays null for buttons without a query, so hovering them runs nothing.
        string action = null;
        switch (item)
        {
            case GameBarView.BUTTON_EXIT_PLAY: action = "AskCanExitPlay"; break;
            case GameBarView.BUTTON_SAVE_MATCH: action = "AskCanSaveMatch"; break;
            case GameBarView.BUTTON_SAVE_MATCH_AS: action = "AskCanSaveMatchAs"; break;
            case GameBarView.BUTTON_READ_LOG: action = "AskCanReadLogFile"; break;
            case GameBarView.BUTTON_WRITE_LOG: action = "AskCanWriteLogFile"; break;
            case GameBarView.BUTTON_STOP_LOG: action = "AskCanStopLogFile"; break;
            case GameBarView.BUTTON_SWITCH_PLAYER: action = "AskCanSwitchPlayer"; break;
            case GameBarView.BUTTON_RECONNECT: action = "AskCanReconnect"; break;
        }
        // the rules that answer exist only while a scenario is played
        if (action != null && (iM.ww2t.ww2tmode == WW2TMode.Scenario || iM.ww2t.ww2tmode == WW2TMode.ScenarioPlayer))
        {
            // The button id is the only argument, matching the (actor, item) signature of the
            // rules' Command_AskCan methods; the query is kept off the network.
            iM.ww2t.Do(iM.ww2t.guiActor, action, new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
        }
    }

    public void OnPointerExit(string item)
    {
        // Hides the tooltip whichever button is left.
        iM.ww2t.game.vM.Display("HideTooltip", null);
    }

    public void Clicked(string item)
    {
        WW2T ww2t = iM.ww2t;
        ViewManager vM = ww2t.game.vM;
        switch (item)
        {
            // *** Main menu ***
            case GameBarView.BUTTON_EXIT_GAME:
                // Application.Quit closes the built player; in the Unity editor it has no effect.
                Application.Quit();
                break;
            case GameBarView.BUTTON_PLAY_GAME:
                ww2t.OpenScenarioPlayer();
                break;
            case GameBarView.BUTTON_EDIT_MAP:
                ww2t.OpenMapEditor();
                break;
            case GameBarView.BUTTON_EDIT_SCENARIO:
                ww2t.OpenScenarioEditor();
                break;
            case GameBarView.BUTTON_ABOUT:
                // A single OK button bound to CancelDialog, so it only closes the dialog.
                vM.ShowDialog("About", "WW2T v0.2.05a\nA WW2 tactical hex-and-counter game.", new string[] { "OK" }, new ViewManager.DialogCallbackDelegate[] { vM.CancelDialog });
                break;

            // *** Scenario player ***
            case GameBarView.BUTTON_PLAY_HOTSEAT:
                // Play modes are chosen locally: the command is kept off the network.
                ww2t.Do(ww2t.guiActor, "PlayHotseat", null, false, Net.DONT_SEND_OVER_NETWORK, true);
                break;
            case GameBarView.BUTTON_PLAY_LAN_MASTER:
                ww2t.Do(ww2t.guiActor, "PlayLANMaster", null, false, Net.DONT_SEND_OVER_NETWORK, true);
                break;
            case GameBarView.BUTTON_PLAY_LAN_CLIENT:
                // The sync-with-master variant below differs only in its last argument, true
                // instead of false.
                ww2t.Do(ww2t.guiActor, "PlayLANClientOrMaster", new object[] { string.Empty, ScenarioPlayer.MULTIPLAYER_ROLE_CLIENT, string.Empty, "false", "false" }, false, Net.DONT_SEND_OVER_NETWORK, true);
                break;
            case GameBarView.BUTTON_PLAY_LAN_CLIENT_SYNC_WITH_MASTER:
                ww2t.Do(ww2t.guiActor, "PlayLANClientOrMaster", new object[] { string.Empty, ScenarioPlayer.MULTIPLAYER_ROLE_CLIENT, string.Empty, "false", "true" }, false, Net.DONT_SEND_OVER_NETWORK, true);
                break;
            case GameBarView.BUTTON_PLAY_ONLINE:
                ww2t.Do(ww2t.guiActor, "PlayOnline", null, false, Net.DONT_SEND_OVER_NETWORK, true);
                break;
            case GameBarView.BUTTON_CREATE_MATCH:
                vM.ShowCreateMatch("Create new Match");
                break;

            // *** Web service ***
            case GameBarView.BUTTON_REGISTER_NEW_USER:
                ww2t.webService.RegisterNewUser();
                break;
            case GameBarView.BUTTON_REMIND_PASSWORD:
                ww2t.webService.RemindPassword();
                break;
            case GameBarView.BUTTON_RESEND_VERIFICATION:
                ww2t.webService.ResendVerification();
                break;
            case GameBarView.BUTTON_LOGOUT:
                ww2t.webService.Logout();
                // The login menu is shown again, with an empty argument, after logout.
                vM.Display("EnableWebServiceLoginMenu", new object[] { "" });
                break;
            case GameBarView.BUTTON_CHANGE_PASSWORD:
                ww2t.webService.ChangePassword();
                break;
            case GameBarView.BUTTON_LIST_MY_MATCHES:
                ww2t.webService.ListMyMatches();
                break;
            case GameBarView.BUTTON_LIST_NEW_MATCHES:
                ww2t.webService.ListNewMatches();
                break;
            case GameBarView.BUTTON_LIST_MY_APPLICATIONS:
                ww2t.webService.ListMyApplications();
                break;
            case GameBarView.BUTTON_EXIT_NETWORK:
                // The network is stopped first, then play is left the same way as with the Exit
                // Play button.
                ww2t.game.net.StopNetwork();
                ww2t.Do(ww2t.guiActor, "ExitPlay", null, false, Net.DONT_SEND_OVER_NETWORK, true);
                break;
            case GameBarView.BUTTON_EXIT_PLAY:
                ww2t.Do(ww2t.guiActor, "ExitPlay", null, false, Net.DONT_SEND_OVER_NETWORK, true);
                break;

            // *** Phases ***
            case GameBarView.BUTTON_SAVE_MATCH:
                ww2t.Do(ww2t.guiActor, "SaveMatch", null, false, Net.DONT_SEND_OVER_NETWORK, true);
                break;
            case GameBarView.BUTTON_SAVE_MATCH_AS:
                vM.ShowFileExplorer("Save Match As", "EnableSaveMatchAsMenu", Game.CONFIG[Game.CONFIG_DIR_MATCHES]);
                break;
            case GameBarView.BUTTON_READ_LOG:
                vM.ShowFileExplorer("Read Log", "EnableLogLoadMenu", Game.CONFIG[Game.CONFIG_DIR_LOGS]);
                break;
            case GameBarView.BUTTON_WRITE_LOG:
                vM.ShowFileExplorer("Write Log", "EnableLogWriteMenu", Game.CONFIG[Game.CONFIG_DIR_LOGS]);
                break;
            case GameBarView.BUTTON_STOP_LOG:
                ww2t.Do(ww2t.guiActor, "StopLogFile", null, false, Net.DONT_SEND_OVER_NETWORK, true);
                break;
            case GameBarView.BUTTON_SWITCH_PLAYER:
                // Uses the overload whose first argument is WW2T.DONT_INCREASE_COMMAND_INDEX, and
                // passes a plain false where the other calls pass Net.DONT_SEND_OVER_NETWORK.
                ww2t.Do(WW2T.DONT_INCREASE_COMMAND_INDEX, ww2t.guiActor, "SwitchPlayer", null, false, false, true);
                break;
            case GameBarView.BUTTON_RECONNECT:
                ww2t.Do(ww2t.guiActor, "Reconnect", null, false, Net.DONT_SEND_OVER_NETWORK, true);
                break;

            // *** Map editor ***
            case GameBarView.BUTTON_LOAD_MAP:
                vM.ShowFileExplorer("Load Map", "EnableMapLoadMenu", Game.CONFIG[Game.CONFIG_DIR_MAPS]);
                break;
            case GameBarView.BUTTON_NEW_MAP:
                // The dialog is stored for CreateNewMapConfirmed; Create calls it and Cancel calls
                // CancelDialog, matched by position in the two arrays.
                newMapDialog = vM.ShowNewMapDialog("New Map", new string[] { "Create", "Cancel" }, new ViewManager.DialogCallbackDelegate[] { CreateNewMapConfirmed, vM.CancelDialog });
                break;
            case GameBarView.BUTTON_CLOSE_MAP:
                // Map and scenario editor commands run as WW2T.ACTOR_ENGINE through the short Do
                // overload, not as the GUI actor.
                ww2t.Do(WW2T.ACTOR_ENGINE, "CloseMap");
                break;
            case GameBarView.BUTTON_SAVE_MAP:
                ww2t.Do(WW2T.ACTOR_ENGINE, "SaveMap");
                break;
            case GameBarView.BUTTON_SAVE_MAP_AS:
                vM.ShowFileExplorer("Save Map As", "EnableSaveMapAsMenu", Game.CONFIG[Game.CONFIG_DIR_MAPS]);
                break;
            case GameBarView.BUTTON_EXIT_MAP_EDITOR:
                ww2t.CloseMapEditor();
                break;

            // *** Scenario editor ***
            case GameBarView.BUTTON_SELECT_SCENARIO:
                vM.ShowFileExplorer("Load Scenario", "EnableScenarioLoadMenu", Game.CONFIG[Game.CONFIG_DIR_SCENARIOS]);
                break;
            case GameBarView.BUTTON_CLOSE_SCENARIO:
                ww2t.Do(WW2T.ACTOR_ENGINE, "CloseScenario");
                break;
            case GameBarView.BUTTON_SAVE_SCENARIO:
                ww2t.Do(WW2T.ACTOR_ENGINE, "SaveScenario");
                break;
            case GameBarView.BUTTON_EXIT_SCENARIO_EDITOR:
                ww2t.CloseScenarioEditor();
                break;
        }
        // Runs after every click, including ids that no case matches.
        vM.Display("HideTooltip", null);
    }

    void CreateNewMapConfirmed(int id)
    {
        // Transform.Find returns null if the dialog layout lacks this path, so the lookups below
        // would throw; the names must match the New Map dialog.
        Transform divider = newMapDialog.transform.Find("Panel/Vert Divider");
        // Width and height go on as raw input text; CreateNewMap receives them as strings.
        string width = divider.Find("Width Input").GetComponent<InputField>().text;
        string height = divider.Find("Height Input").GetComponent<InputField>().text;
        // The inputs are read before the dialog is closed.
        iM.ww2t.game.vM.CancelDialog(0);
        iM.ww2t.Do(WW2T.ACTOR_ENGINE, "CreateNewMap", new object[] { width, height });
    }
}
