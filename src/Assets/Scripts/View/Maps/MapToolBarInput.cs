/*
 * Connects the map toolbar's hotkeys and button labels to named view-manager displays and two
 * dialogs, and shows or hides the toolbar tooltip on hover. Update reads hotkeys only when the
 * pointer is not over UI and no dialog is open. Clicks arrive as the button's label text, which is
 * also passed on to the display.
 */
using UnityEngine;

public class MapToolBarInput : MonoBehaviour, InputInterface {
  private InputManager iM;
  private MapToolBarView mV;

  public MapToolBarInput() { }

	public void SetInputManager(InputManager iM_) {
    iM = iM_;
  }

  public void SetMapToolBarView(MapToolBarView mV_) {
    mV = mV_;
  }

  void Update() {
    if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) {
    }
    else if (iM.ww2t.ww2tmode != WW2TMode.Dialog) { // No dialog open...
      // Each hotkey passes the same label string as its matching button, so a key and a click
      // reach the display with the same arguments. Only the first pressed key in this chain is
      // handled each frame.
      if (Input.GetKeyDown(KeyCode.H)) {
        iM.ww2t.game.vM.Display("ShowHideCounters", new object[] { "Show/hide counters [H]" });
      }
      else if (Input.GetKeyDown(KeyCode.V)) {
        iM.ww2t.game.vM.Display("ShowHideVictoryConditions", new object[] { "Show/hide objectives [V]" });
      }
      else if (Input.GetKeyDown(KeyCode.F)) {
        iM.ww2t.game.vM.Display("WatchOpponent", new object[] { "Follow and watch opponent [F]" });
      }
      else if (Input.GetKeyDown(KeyCode.M)) {
        iM.ww2t.game.vM.Display("ShowHideMovingStackOnly", new object[] { "Show moving units only [M]" });
      }
      else if (Input.GetKeyDown(KeyCode.J)) {
        iM.ww2t.game.vM.Display("LocateTopMostEvent", null);
      }
    }
  }

	public void Clicked(string item) {
    Command c = null;
		// Each case matches the exact label text. An unknown label matches nothing and only hides
		// the tooltip.
		switch (item) {
      case "Show/hide counters [H]":
        iM.ww2t.game.vM.Display("ShowHideCounters", new object[] { item });
				break;
      case "Show moving units only [M]":
        iM.ww2t.game.vM.Display("ShowHideMovingStackOnly", new object[] { item });
        break;
      case "Show/hide counter names":
        iM.ww2t.game.vM.Display("ShowCounterNames", new object[] { item });
        break;
      case "Show/hide objectives [V]":
        iM.ww2t.game.vM.Display("ShowHideVictoryConditions", new object[] { item });
        break;
			case "Follow and watch opponent [F]":
        iM.ww2t.game.vM.Display("WatchOpponent", new object[] { item });
				break;
      case "Jump to location of last event [J]":
        iM.ww2t.game.vM.Display("LocateTopMostEvent", null);
        break;
      case "Show KIA units and destroyed weapons":
        iM.ww2t.game.vM.ShowKIAInspectorDialog("KIA units and destroyed weapons", new string[] { "OK" }, new ViewManager.DialogCallbackDelegate[] { iM.ww2t.game.vM.CancelKIAInspectorDialog });
        break;
      case "Show scenario description":
        // The scenario description and victory conditions are joined with a blank line and shown
        // top-left at size 14, with a single OK button.
        iM.ww2t.game.vM.ShowDialog("Scenario Description", iM.ww2t.scenario.description + "\n\n" + iM.ww2t.scenario.descriptionVictoryConditions, new string[] { "OK" }, new ViewManager.DialogCallbackDelegate[] { iM.ww2t.game.vM.CancelDialog }, 14, TextAnchor.UpperLeft);
        break;
    }

    if (c != null) {
      iM.ExecuteCommand(c);
    }

    // The tooltip is hidden after every click, whatever the label.
    iM.ww2t.game.vM.Display("HideTooltip", null);
	}

  public void OnPointerEnter(string item) {
    mV.ShowMapToolBarTooltip(item);
  }

  public void OnPointerExit(string item) {
    iM.ww2t.game.vM.Display("HideTooltip", null);
  }
}
