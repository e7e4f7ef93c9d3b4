/*
 * Handles the same three inspector buttons as its base class, but each one shows the KIA version
 * of the stack, report or properties screen.
 */
using UnityEngine;

public class InspectorKIAInput : InspectorCountersInput {
  public override void ClickedBackButton() {
    iM.ww2t.game.vM.Display("InspectKIACounterStack", null);
	}

  public override void ClickedReportButton() {
    iM.ww2t.game.vM.Display("ShowKIACounterReport", null);
  }

  public override void ClickedPropertiesButton() {
    iM.ww2t.game.vM.Display("ShowKIACounterProperties", null);
  }
}
