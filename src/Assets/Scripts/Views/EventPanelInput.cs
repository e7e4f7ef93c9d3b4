using UnityEngine;

public class EventPanelInput : MonoBehaviour, InputInterface {
	private EventPanelView eventPanelView;

	public void SetInputManager(InputManager iM_) { }

	public void OnPointerEnter(string item) { }
	public void OnPointerExit(string item) { }

	public void SetEventPanelView(EventPanelView eventPanelView_) {
		eventPanelView = eventPanelView_;
	}

	// "Event Detail Dismiss" button of event ix
	public void Dismissed(int ix) {
		eventPanelView.RemoveEvent(ix);
	}

	// "Event Detail Show" button of event ix: the camera goes to its locations
	public void Showed(int ix) {
		eventPanelView.LocateEvent(ix);
	}
}
