using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

// This class makes sure the buttons in the counter inspection UI interact with events in counterInspector.
public class InspectorKIAViewButtonHandler : MonoBehaviour, IPointerClickHandler {
	
	private InspectorKIAInput input;
	// Remember which button was pushed.
	private int row;
	private int col;
	
	public void Initialize(InspectorKIAInput input_, int row_, int col_) {
		input = input_;
		row = row_;
		col = col_;
	}
	
	// Right-click: show report.
	public void OnPointerClick(PointerEventData data) {
		var button = data.button;
		// Only right clicks act here. The row and col of this column key counterRowsColsToID to
		// find the counter whose report is shown.
		if(button==PointerEventData.InputButton.Right) {
			input.iM.ww2t.game.vM.Display("ShowKIACounterReportForPlayerCounter", new object[]{input.inspectorView.counterRowsColsToID[new KeyPair(row, col)]});
		}
	}
}
