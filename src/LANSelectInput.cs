/*
 * Handles the LAN side-selection dialog. The attacker and defender buttons mark a side in the
 * view, and every click hides the view before anything else.
 */
using UnityEngine;

public class LANSelectInput : MonoBehaviour, InputInterface {
  private InputManager iM;
	private LANSelectView lanSelectView;

  public LANSelectInput() { }
  public void SetInputManager(InputManager iM_) {
    iM = iM_;
  }

  public void OnPointerEnter(string item) { }
  public void OnPointerExit(string item) { }

  public void SetLANSelectView(LANSelectView lanSelectView_) {
    lanSelectView = lanSelectView_;
  }

  public void Clicked(string item) {
    Command c = null;
    lanSelectView.gameObject.SetActive(false);
    switch (item) {
      case "OK":
        // OK starts a LAN multiplayer game from the engine actor. The command is not logged and
        // not sent over the network. It uses the chosen master or client role, the side selected
        // in the view, and the match file name.
        iM.ww2t.Do(WW2T.ACTOR_ENGINE, "StartMultiplayerLAN", new object[] { string.Empty, iM.ww2t.scenarioPlayer.masterOrClientChoice, lanSelectView.playerTypeSelected, iM.ww2t.scenarioPlayer.matchFileNameChoice }, false, Net.DONT_SEND_OVER_NETWORK, true);

        break;
      case "Cancel":
				break;
    }

    if (c != null) {
			iM.ExecuteCommand(c);
		}
  }

  public void SelectAttacker() {
    lanSelectView.Select(Scenario.SCENARIO_ATTACKER);
  }

  public void SelectDefender() {
    lanSelectView.Select(Scenario.SCENARIO_DEFENDER);
  }
}
