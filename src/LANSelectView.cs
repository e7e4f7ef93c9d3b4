/*
 * Lets the LAN host choose to play attacker or defender, and shows the OK and Cancel navigation
 * buttons. Awake wires the two role buttons to the input object. SetLANSelectInput must come
 * before EnableScenarioLANSelectMenu because it creates the buttons dictionary. Select keeps the
 * chosen role's button non-interactable while the other role's button stays clickable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Lets the LAN host pick a team.
public class LANSelectView : AbstractView {
	public GameObject lanSelectButtonPrefab;
	private LANSelectInput lanSelectInput;
	private static string[] BUTTONS = new string[]{ "OK", "Cancel" };
	private Dictionary<string, Button> buttons;
	private InputManager inputManager;
	private Transform navigationBar;
	private Button attackerButton;
	private Button defenderButton;
	public string playerTypeSelected;
	
	public const string BUTTON_OK = "OK";
	public const string BUTTON_CANCEL = "Cancel";
	
	private void Awake() {
		const string BASE_NAME = "/Canvas/Layout/Center/Center/Spacer/LAN Role Select";
		navigationBar = GameObject.Find(BASE_NAME + "/Navigation").transform;
		attackerButton = GameObject.Find(BASE_NAME + "/LAN Role Dialog/LAN Type/Type Attacker").GetComponent<Button>();
		defenderButton = GameObject.Find(BASE_NAME + "/LAN Role Dialog/LAN Type/Type Defender").GetComponent<Button>();
		
		// The listeners read lanSelectInput only when clicked, so it has to be set before the
		// first click, not before Awake.
		attackerButton.onClick.AddListener(() => {
			lanSelectInput.SelectAttacker();
		});
		defenderButton.onClick.AddListener(() => {
			lanSelectInput.SelectDefender();
		});
	}
	
	public void SetLANSelectInput(LANSelectInput lanSelectInput_) {
		lanSelectInput = lanSelectInput_;
		buttons = new Dictionary<string, Button>();
	}

	public void EnableScenarioLANSelectMenu() {
		gameObject.SetActive(true);
		// Destroys the buttons from an earlier opening; without this, Add on the dictionary would
		// throw for the repeated "OK" key.
		Reset();
		AddButtons(BUTTONS);
		// Attacker is the default, so its button is deactivated and the defender's activated.
		attackerButton.interactable = false;
		defenderButton.interactable = true;
		playerTypeSelected = Scenario.SCENARIO_ATTACKER;
	}
	
	private void Reset() {
		RemoveButtons();
	}
		
	private void AddButtons(string[] items) {
		foreach(string s in items) {
			GameObject g = Instantiate(lanSelectButtonPrefab);
			Button b = g.GetComponent<Button>();
			// Keyed by label, so each name in items must be unique.
			buttons.Add(s, b);
			g.transform.SetParent(navigationBar, false);
			g.GetComponentInChildren<Text>().text = s;
			string item = s;
			b.onClick.AddListener(() => {
				lanSelectInput.Clicked(item);
			});
			g.GetComponent<ButtonEventHandler>().Initialize(lanSelectInput, item);
		}
	}

	private void RemoveButtons() {
		foreach(KeyValuePair<string, Button> buttonPair in buttons) {
			Destroy(buttonPair.Value.gameObject);
		}
		buttons.Clear();
	}
	
	/// <summary>
	/// Unknown names are ignored, as in EnableButton.
	/// </summary>
	public void DisableButton(string item) {
		if(buttons.ContainsKey(item)) {
			buttons[item].interactable = false;
		}
	}
	
	public void EnableButton(string item) {
		if(buttons.ContainsKey(item)) {
			buttons[item].interactable = true;
		}
	}
		
	/// <summary>
	/// Any value other than the scenario attacker is treated as the defender.
	/// </summary>
	public void Select(string playerTypeSelected_) {
		playerTypeSelected = playerTypeSelected_;
		if(playerTypeSelected==Scenario.SCENARIO_ATTACKER) {
			defenderButton.interactable = true;
			attackerButton.interactable = false;
		}
		else {
			defenderButton.interactable = false;
			attackerButton.interactable = true;
		}
	}
	
	public override void Log(string output) { }
	public override void Log(string output, int logType) { }
}
