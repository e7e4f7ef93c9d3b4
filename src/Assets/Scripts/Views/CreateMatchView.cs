/*
 * Builds the create-match navigation bar and forwards its button clicks and the chosen scenario
 * filename to a CreateMatchInput. SetCreateMatchInput must run before EnableCreateMatchMenu. That
 * method destroys any old buttons, adds Cancel, Select Scenario and Create Match in that order,
 * and resets the input. The buttons dictionary then lets callers toggle each button by its label.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CreateMatchView : AbstractView {
	public const string BUTTON_CREATE_MATCH = "Create Match";
	public const string BUTTON_SELECT_SCENARIO = "Select Scenario";
	public const string BUTTON_CANCEL = "Cancel";
	public string playerTypeSelected;
	private CreateMatchInput createMatchInput;
	private Dictionary<string, Button> buttons;
	private InputManager inputManager;
	private static string[] BUTTONS = new string[] { BUTTON_CANCEL, BUTTON_SELECT_SCENARIO, BUTTON_CREATE_MATCH };
	private Transform navigationBar;

	// Setup everything
	void Awake() {
		navigationBar = transform.Find("Panel/Content/Navigation").transform;
		buttons = new Dictionary<string, Button>();
	}

	public void SetCreateMatchInput(CreateMatchInput createMatchInput_, ViewManager vM_) {
		createMatchInput = createMatchInput_; 
		vM = vM_;
	}

	public void EnableCreateMatchMenu() {
		Reset();
		AddButtons(BUTTONS);
		createMatchInput.ResetCreateMatchInput();
	}

	public void FileSelected(string filename) {
		createMatchInput.inputFieldCreateMatchScenario.text = filename;
	}

	void AddButtons(string[] items) {
		foreach (string item in items) {
			GameObject button = vM.game.CreateButton();
			Button btn = button.GetComponent<Button>();
			// Labels must be unique within one bar, since Dictionary.Add throws on a repeated key.
			// Reset empties the dictionary first, so opening the menu again does not collide.
			buttons.Add(item, btn);
			button.transform.SetParent(navigationBar, false);
			button.GetComponentInChildren<Text>().text = item;
			// Copied on each iteration so that every listener reports its own label instead of the
			// loop's last one.
			string btnLabel = item;
			btn.onClick.AddListener(() => { createMatchInput.Clicked(btnLabel); } );
			button.GetComponent<ButtonEventHandler>().Initialize(createMatchInput, btnLabel);
		}
	}

	void Reset() {
		RemoveButtons();
	}

	void RemoveButtons() {
		foreach(KeyValuePair<string, Button> b in buttons) {
			Destroy(b.Value.gameObject);
		}
		buttons.Clear();
	}

	public void DisableButton(string item) {
		// Labels that are not in the current bar are ignored.
		if (buttons.ContainsKey(item)) buttons[item].interactable = false;
	}

	public void EnableButton(string item) {
		if (buttons.ContainsKey(item)) buttons[item].interactable = true;
	}

	public override void Log(string output) { }
	public override void Log(string output, int logType) { }
}
