/*
 * Shows event cards in the right-hand column, one detail prefab per ViewEvent, with each entry
 * line built from column prefabs and echoed to the log. Each card is stored in a sorted dictionary
 * under a key from a counter that only grows, so the lowest key is the oldest card still shown.
 * The dismiss and show buttons call back into EventPanelInput with that key, which RemoveEvent and
 * LocateEvent then use. SetEventPanelInput must run before any event is shown, since ShowEvent
 * uses both the input and vM.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class EventPanelView : AbstractView {
	public GameObject eventDetailPrefab;
	public GameObject eventDetailLinePrefab;
	public GameObject eventDetailColumnPrefab;
	private Transform eventPanelContent;
	private EventPanelInput eventPanelInput;
	private InputManager inputManager;

	private SortedDictionary<int, ViewEvent> viewEvents;
	/// <summary>
	/// Key for the next card; it is never reset, not even by ResetEvents, so keys are not reused.
	/// </summary>
	private int last;
	private int frameOfLastEventSound;

	// Setup
	void Awake () {
		eventPanelContent = transform.Find("Event Scroll Rect/Event Content").transform;
		transform.SetParent(GameObject.Find("Canvas/Layout/Center/Right").transform, false);
		transform.SetAsFirstSibling();

		viewEvents = new SortedDictionary<int, ViewEvent>();
		last = 0;
		frameOfLastEventSound = 0;
	}

    public void SetEventPanelInput(EventPanelInput eventPanelInput_, ViewManager vM_) {
		eventPanelInput = eventPanelInput_; 
        vM = vM_;
	}

	public void ShowEventColored(ViewEvent vE, Color color) {
		ShowEvent(vE, color);
	}

	public void ShowEvent(ViewEvent vE) {
		ShowEvent(vE, Color.white);
	}

	private void ShowEvent(ViewEvent vE, Color color) {
		vE.eventTransform = Instantiate(eventDetailPrefab).transform;
		vE.eventTransform.GetComponent<Image>().color = color;

		# region Connections to owner
		Button btn = vE.eventTransform.FindChild("Event Detail Dismiss").gameObject.GetComponent<Button>();
		// The current key is copied into a local so that each closure keeps this card's key after
		// last is incremented below.
		int ix = last;
		btn.onClick.AddListener(() => { eventPanelInput.Dismissed(ix); } );

		btn = vE.eventTransform.FindChild("Event Detail Show").gameObject.GetComponent<Button>();
		if (vE.locations.Count > 0) {
			int i2 = last;
			btn.onClick.AddListener(() => { eventPanelInput.Showed(i2); } );
		} else {
			// With no locations there is nothing to move the camera to, so the show button's
			// component is disabled.
			btn.enabled = false;
		}
		#endregion

		foreach (List<DisplayEventValue> line in vE.entries) {
			GameObject lineObject = Instantiate(eventDetailLinePrefab);
            string txt = string.Empty;
			foreach (DisplayEventValue value in line) {
				GameObject columnObject = Instantiate(eventDetailColumnPrefab);
				Text columnText = columnObject.GetComponent<Text>();
				columnText.text = value.value;
                // Collects the line's values separated by spaces; a line with no values leaves txt
                // empty and is not logged.
                txt += value.value + " ";
				columnText.color = value.color;
				columnObject.transform.SetParent(lineObject.transform, false);
			}
			lineObject.transform.SetParent(vE.eventTransform, false);

            if (txt != string.Empty) {
                vM.Log(txt);
            }
		}
		vE.eventTransform.SetParent(eventPanelContent, false);

		viewEvents.Add(last, vE);
		last++; // Prepare for next entry

		// Beep only once per frame
		if (Time.frameCount > frameOfLastEventSound) {
			vM.game.PlaySound(1);
			frameOfLastEventSound = Time.frameCount;
		}
	}

	public void ResetEvents() {
		if (viewEvents != null) {
			foreach (KeyValuePair<int, ViewEvent> kv in viewEvents) {
				Destroy(kv.Value.eventTransform.gameObject);
			}
			viewEvents.Clear();
		}
	}

	public void RemoveEvent(int ix) {
		// ix must still be present, because the dictionary indexer throws for a removed key.
		Destroy(viewEvents[ix].eventTransform.gameObject);
		viewEvents.Remove(ix);
	}

	public void RemoveTopMostEvent() {
		// Keys grow with each card, so the first entry enumerated is the oldest remaining card; an
		// empty panel does nothing.
		SortedDictionary<int, ViewEvent>.Enumerator e = viewEvents.GetEnumerator();
		if (e.MoveNext()) {
			Destroy(e.Current.Value.eventTransform.gameObject);
			viewEvents.Remove(e.Current.Key);
		}
	}

	public void LocateTopMostEvent() {
		SortedDictionary<int, ViewEvent>.Enumerator e = viewEvents.GetEnumerator();
		if (e.MoveNext()) {
			LocateEvent(e.Current.Key);
		}
	}

	public void LocateEvent(int ix) {
		// Builds a bounding box of the hex centres, and the camera target is its midpoint scaled
		// by Map.SCALE. For example, centres at x 2 and 6 give x 4 * SCALE. With no locations the
		// opposite sentinels cancel and the target is the origin.
		Vector2 min = new Vector2(10000000, 10000000);
		Vector2 max = new Vector2(-10000000, -10000000);
		foreach (Location loc in viewEvents[ix].locations) {
			if (loc.hex.xCenter < min.x) min.x = loc.hex.xCenter;
			if (loc.hex.xCenter > max.x) max.x = loc.hex.xCenter;
			if (loc.hex.yCenter < min.y) min.y = loc.hex.yCenter;
			if (loc.hex.yCenter > max.y) max.y = loc.hex.yCenter;
		}
        vM.Display("MoveCameraTo", new object[] { Vector2.Lerp(min * Map.SCALE, max * Map.SCALE, 0.5f)});
	}

	public override void Log(string output) { }
	public override void Log(string output, int logType) { }

}
