/*
 * Button handlers for the counter inspector. Each handler asks the view manager to show a named
 * screen with no arguments. The handlers are virtual so that a subclass can send the same buttons
 * to other screens.
 */
using UnityEngine;

public class InspectorCountersInput : MonoBehaviour, InputInterface {
	public InputManager iM;
  public InspectorCountersView inspectorView;

	public virtual void ClickedBackButton() {
    iM.ww2t.game.vM.Display("InspectCounterStack", null);
	}

  public virtual void ClickedReportButton() {
    iM.ww2t.game.vM.Display("ShowCounterReport", null);
  }

  public virtual void ClickedPropertiesButton() {
    iM.ww2t.game.vM.Display("ShowCounterProperties", null);
  }

  public void SetInputManager(InputManager iM_) {
		iM = iM_;
	}

  public virtual void SetInspectorView(InspectorCountersView iV) {
    inspectorView = iV;
  }
	
	public void OnPointerEnter(string item) { }
	public void OnPointerExit(string item) { }
}
