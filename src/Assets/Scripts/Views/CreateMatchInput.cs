/*
 * Drives the create-match dialog: two text fields and a button that toggles which side the host
 * plays. role is set only by ResetCreateMatchInput or by the role button. Clicked branches on the
 * button pressed: cancel closes the dialog, scenario selection opens the file explorer, and create
 * first checks both fields, then for a WAN game registers the match with the web service and
 * connects to Photon, and otherwise runs a local CreateMatch command.
 */
using UnityEngine;
using UnityEngine.UI;

// The create match dialog's input: a match is named, given a scenario and the role of its host, then created.
public class CreateMatchInput : MonoBehaviour, InputInterface
{
    public InputField inputFieldCreateMatchName;
    public InputField inputFieldCreateMatchScenario;
    public Button buttonCreateMatchRole;
    private InputManager iM;
    private string role;

    void Awake()
    {
        // The role button is wired in Awake, so it toggles even before ResetCreateMatchInput has
        // run.
        buttonCreateMatchRole.onClick.AddListener(SwitchRole);
    }

    public void SetInputManager(InputManager iM_)
    {
        iM = iM_;
    }

    public void SetCreateMatchView(CreateMatchView createMatchView_)
    {
    }

    public void ResetCreateMatchInput()
    {
        inputFieldCreateMatchName.text = string.Empty;
        inputFieldCreateMatchScenario.text = string.Empty;
        SetRole(Scenario.SCENARIO_ATTACKER);
    }

    public void Clicked(string item)
    {
        ViewManager vM = iM.ww2t.game.vM;
        switch (item)
        {
            case CreateMatchView.BUTTON_CANCEL:
                vM.CancelCreateMatchDialog();
                break;
            case CreateMatchView.BUTTON_SELECT_SCENARIO:
                // The file explorer's menu depends on the multiplayer type: WAN opens the online
                // scenario menu, every other type the offline one. In both cases files are listed
                // from the configured scenarios directory.
                vM.ShowFileExplorer("Select Scenario", iM.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN ? "EnableScenarioSelectMenuOnline" : "EnableScenarioSelectMenuOffline", Game.CONFIG[Game.CONFIG_DIR_SCENARIOS]);
                break;
            case CreateMatchView.BUTTON_CREATE_MATCH:
                string matchName = inputFieldCreateMatchName.text.Trim();
                // The name is trimmed, so a name made only of spaces counts as empty; the scenario
                // text is checked untrimmed.
                if (matchName == string.Empty || inputFieldCreateMatchScenario.text == string.Empty)
                {
                    vM.Log("Name the match and select its scenario", Game.LOG_TYPE_ERROR);
                }
                else if (iM.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN)
                {
                    // the web service keeps the online match; its host waits in the match's room for the other player
                    vM.CancelCreateMatchDialog();
                    iM.ww2t.webService.CreateMatch(matchName, inputFieldCreateMatchScenario.text, role);
                    // The scenario player is set up as host (master) of this match with no saves
                    // yet, before connecting to Photon under the match name and showing the
                    // network menu.
                    ScenarioPlayer scenarioPlayer = iM.ww2t.scenarioPlayer;
                    scenarioPlayer.masterOrClientChoice = ScenarioPlayer.MULTIPLAYER_ROLE_MASTER;
                    scenarioPlayer.matchFileNameChoice = matchName;
                    scenarioPlayer.scenarioFileNameChoice = inputFieldCreateMatchScenario.text;
                    scenarioPlayer.attackerOrDefenderChoice = role;
                    scenarioPlayer.wanMatchLastSave = string.Empty;
                    scenarioPlayer.wanMatchLastAutoSave = string.Empty;
                    iM.ww2t.game.net.ConnectToPhoton(matchName, true);
                    vM.Display("EnableScenarioPlayerNetworkMenu", null);
                }
                else
                {
                    vM.CancelCreateMatchDialog();
                    // Offline, the match is created by a local command run as the GUI actor, with
                    // Net.DONT_SEND_OVER_NETWORK.
                    iM.ww2t.Do(iM.ww2t.guiActor, "CreateMatch", new object[] { matchName, inputFieldCreateMatchScenario.text, role }, false, Net.DONT_SEND_OVER_NETWORK, true);
                }
                break;
        }
    }

    private void SwitchRole()
    {
        // Toggles between the two sides; any other value, including none yet, becomes attacker.
        SetRole(role == Scenario.SCENARIO_ATTACKER ? Scenario.SCENARIO_DEFENDER : Scenario.SCENARIO_ATTACKER);
    }

    private void SetRole(string role_)
    {
        role = role_;
        // The label always shows the current role, e.g. "Host plays Defender".
        buttonCreateMatchRole.GetComponentInChildren<Text>().text = "Host plays " + (role == Scenario.SCENARIO_ATTACKER ? "Attacker" : "Defender");
    }

    public void OnPointerEnter(string item)
    {
    }

    public void OnPointerExit(string item)
    {
    }
}
