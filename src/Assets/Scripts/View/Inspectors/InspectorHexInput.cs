/*
 * Handles clicks in the hex inspector. A click on a location row becomes a selection command for
 * the GUI actor. A setup-area button either shows or hides that area, or selects it. The inspector
 * view must be set before any row click, because row indices are turned into location IDs through
 * it.
 */
using UnityEngine;

public class InspectorHexInput : MonoBehaviour, InputInterface {
	private InputManager iM;
	private InspectorHexView inspectorView;

  /// <summary>
  /// Holding left Shift adds the clicked location to the current selection instead of replacing it.
  /// </summary>
  public void Clicked(int col) {
    if (Input.GetKey(KeyCode.LeftShift)) {
      iM.ww2t.Do(iM.ww2t.guiActor, "SelectLocationAdd", new object[] { inspectorView.locationColsToID[col].ToString() }, true, true, false);
    }
    else {
      iM.ww2t.Do(iM.ww2t.guiActor, "SelectLocation", new object[] { inspectorView.locationColsToID[col].ToString() }, true, true, false);
    }
  }

  public void ClickedSetupAreaShow(int setupAreaID) {
    SetupArea setupArea = (SetupArea) iM.ww2t.scenario.GetCounterByID(setupAreaID);
    // If the setup area is already selected, it gets the select command again instead of being
    // shown or hidden.
    if (iM.ww2t.selection.IsSetupAreaSelected(setupArea, iM.ww2t.guiActor)) {
      iM.ww2t.Do(iM.ww2t.guiActor, "SelectSetupArea", new object[] { setupAreaID.ToString() }, true, true, false);
    }
    else {
      iM.ww2t.game.vM.Display("ShowHideSetupArea", new object[] { setupAreaID });
    }
  }

  public void ClickedSetupAreaSelect(int setupAreaID) {
    iM.ww2t.Do(iM.ww2t.guiActor, "SelectSetupArea", new object[] { setupAreaID.ToString() }, true, true, false);
  }

  public void ClickedShowProperties() {
    inspectorView.ShowProperties();
  }

  public void SetInputManager(InputManager iM_) {
		iM = iM_;
	}

	public void SetInspectorView(InspectorHexView iV) {
		inspectorView = iV;
	}
	
	public void OnPointerEnter(string item) { }
	public void OnPointerExit(string item) { }
}
