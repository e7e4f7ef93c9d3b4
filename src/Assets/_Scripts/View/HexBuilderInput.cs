/*
 * Passes clicked terrain variants of the selected location to the HexBuilderView set by
 * SetInspectorView, which must come before any click; pointer events and the input manager are
 * ignored.
 */
using UnityEngine;

public class HexBuilderInput : MonoBehaviour, InputInterface {
	private HexBuilderView hexBuilderView;

	public void SetInputManager(InputManager iM_) { }

	public void SetInspectorView(HexBuilderView hexBuilderView_) {
		hexBuilderView = hexBuilderView_;
	}

	public void OnPointerEnter(string item) { }
	public void OnPointerExit(string item) { }

	// a terrain variant of the selected location was clicked
	public void Clicked(int variant) {
		hexBuilderView.SetVariant(variant);
	}
}
