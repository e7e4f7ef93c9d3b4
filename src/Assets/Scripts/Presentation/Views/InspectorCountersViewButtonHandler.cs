/*
 * Turns pointer clicks on one counter cell of the inspector view into commands for the counter at
 * that cell, which it looks up in counterRowsColsToID by its row and column. Initialize must run
 * first. A left click sends a select command that includes whether left Shift is held, and a right
 * click opens the counter's event report.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InspectorCountersViewButtonHandler : MonoBehaviour, IEventSystemHandler, IPointerClickHandler {
	
	private InspectorCountersInput input;
	private int row;
	private int col;
	
	public void OnPointerClick(PointerEventData data) 
	{
		switch (data.button) 
		{
			case PointerEventData.InputButton.Left :
			{
				input.iM.ww2t.Do(WW2T.SELECT_COMMAND_INDEX, input.iM.ww2t.guiActor, "SelectCounter", new object[] {"" + input.inspectorView.counterRowsColsToID[new KeyPair(row, col)], "" + Input.GetKey(KeyCode.LeftShift)}, true, true, false);
				break;
			}
			case PointerEventData.InputButton.Right : 
			{
				input.iM.ww2t.game.vM.Display("ShowCounterReportForPlayerCounter", new object[] {input.inspectorView.counterRowsColsToID[new KeyPair(row, col)]});
				break;
			}
		}
	}
	
	public void Initialize(InspectorCountersInput input_, int row_, int col_) 
	{
		input = input_;
		row = row_;
		col = col_;
	}
}
