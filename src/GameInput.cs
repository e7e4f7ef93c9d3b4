using UnityEngine;

/// <summary>
/// Touch / mouse state read by the inputs every frame: index 0 is the pointer (first touch, left mouse button),
/// index 1 the dragging one (second touch, right mouse button). Taken from the mouse before the other inputs update.
/// </summary>
public class GameInput : MonoBehaviour {
	public Vector3[] touchPosition = new Vector3[2];
	public Vector2[] touchPositionDelta = new Vector2[] { Vector2.zero, Vector2.zero };
	public bool[] isTouchDown = new bool[2];
	public bool[] wasTouchDown = new bool[2];

	/// <summary>
	/// Both entries follow the same mouse position, so only the button index differs. The delta is
	/// the movement since the previous frame.
	/// </summary>
	void Update() {
		for (int i = 0; i < 2; i++) {
			touchPositionDelta[i] = Input.mousePosition - touchPosition[i];
			touchPosition[i] = Input.mousePosition;
			isTouchDown[i] = Input.GetMouseButtonDown(i);
			wasTouchDown[i] = Input.GetMouseButton(i);
		}
	}
}
