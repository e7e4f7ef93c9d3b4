using UnityEngine;

/// <summary>
/// Touch / mouse state read by the inputs every frame: index 0 is the pointer (first touch, left mouse button),
/// index 1 the dragging one (second touch, right mouse button). Commands come as typed lines here, so the pointer
/// rests in the middle of the screen and no touch is down.
/// </summary>
public class GameInput : MonoBehaviour {
	public Vector3[] touchPosition = new Vector3[] { new Vector3(Screen.width / 2, Screen.height / 2, 0f), new Vector3(Screen.width / 2, Screen.height / 2, 0f) };
	public Vector2[] touchPositionDelta = new Vector2[] { Vector2.zero, Vector2.zero };
	public bool[] isTouchDown = new bool[2];
	public bool[] wasTouchDown = new bool[2];
}
