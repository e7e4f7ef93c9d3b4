/*
 * Drives a file browser panel that lists a directory's files with their last-write times, under a
 * mode-specific row of navigation buttons. Each Enable…Menu sets the mode and calls Reset to clear
 * the buttons, names and selection. It then adds its button set, and DisplayDirectory fills the
 * list and selects the first file. Row clicks reach FileExplorerInput by index and button clicks
 * by label. SelectFile fills the input field, re-enables the load and select buttons, and in match
 * or scenario modes shows a summary. SetFileExplorerInput must be called before any menu opens,
 * because it creates the buttons dictionary and the lines list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using System;

public class FileExplorerView : AbstractView {
	public GameObject fileExplorerLinePrefab;
	public GameObject fileExplorerColumnPrefab;
	private FileExplorerInput fileExplorerInput;
	private Dictionary<string, Button> buttons;
	private InputManager inputManager;
	/// <summary>
	/// These arrays name consts declared below; consts are compile-time values, so their
	/// declaration order does not matter. Each set begins with its cancel label.
	/// </summary>
	private static string[] ITEMS_LOAD_MATCH = new string[] { BUTTON_CANCEL_LOAD_MATCH, BUTTON_LOAD, BUTTON_LOAD_AUTOSAVE, BUTTON_CREATE };
	private static string[] ITEMS_LOAD_SCENARIO = new string[] { BUTTON_CANCEL_LOAD_SCENARIO, BUTTON_LOAD };
	private static string[] ITEMS_SELECT_SCENARIO_OFFLINE = new string[] { BUTTON_CANCEL_SELECT_SCENARIO_OFFLINE, BUTTON_SELECT_SCENARIO_OFFLINE };
	private static string[] ITEMS_SELECT_SCENARIO_ONLINE = new string[] { BUTTON_CANCEL_SELECT_SCENARIO_ONLINE, BUTTON_SELECT_SCENARIO_ONLINE };
	private static string[] ITEMS_LOAD_LOG = new string[] { BUTTON_CANCEL_LOAD_LOG, BUTTON_LOAD_LOG };
	private static string[] ITEMS_WRITE_LOG = new string[] { BUTTON_CANCEL_WRITE_LOG, BUTTON_WRITE_LOG };
	private static string[] ITEMS_SAVE_MATCH_AS = new string[] { BUTTON_CANCEL_SAVE_MATCH, BUTTON_SAVE_MATCH_AS };
	private static string[] ITEMS_LOAD_MAP = new string[] { BUTTON_CANCEL_LOAD_MAP, BUTTON_LOAD };
	private static string[] ITEMS_SAVE_MAP_AS = new string[] { BUTTON_CANCEL_SAVE_MAP, BUTTON_SAVE_MAP_AS };
	public const string BUTTON_LOAD = "Load";
	public const string BUTTON_LOAD_AUTOSAVE = "Load from Autosave";
	public const string BUTTON_CREATE = "Create";
	public const string BUTTON_SELECT_SCENARIO_OFFLINE = "Select Scenario";
	/// <summary>
	/// The trailing spaces make the online labels different strings from the offline ones, so the
	/// button keys and the labels passed to Clicked differ between the two select modes.
	/// </summary>
	public const string BUTTON_SELECT_SCENARIO_ONLINE = "Select Scenario ";
	public const string BUTTON_CANCEL_LOAD_MATCH = "Cancel Load Match";
	public const string BUTTON_CANCEL_LOAD_SCENARIO = "Cancel Load Scenario";
	public const string BUTTON_CANCEL_SELECT_SCENARIO_OFFLINE = "Cancel";
	public const string BUTTON_CANCEL_SELECT_SCENARIO_ONLINE = "Cancel ";
	public const string BUTTON_CANCEL_LOAD_LOG = "Cancel Load Log";
	public const string BUTTON_CANCEL_WRITE_LOG = "Cancel Write Log";
	public const string BUTTON_CANCEL_SAVE_MATCH = "Cancel Save Match";
	public const string BUTTON_CANCEL_SAVE_MAP = "Cancel Save Map";
	public const string BUTTON_CANCEL_LOAD_MAP = "Cancel Load Map";
	public const string BUTTON_LOAD_LOG = "Load Log";
	public const string BUTTON_WRITE_LOG = "Start Log";
	public const string BUTTON_SAVE_MATCH_AS = "Save Match As";
	public const string BUTTON_SAVE_MAP_AS = "Save Map As";
	private Transform navigationBar;
	private Transform scrollRect;
	private string directoryPath;
	public FileExplorerViewMode mode;
	/// <summary>
	/// Holds names only, without the directory; a row's index in this list is what its click passes
	/// to Selected.
	/// </summary>
	private List<string> filesOfDirectory;
	/// <summary>
	/// Row objects, destroyed by Reset when a menu is opened again.
	/// </summary>
	private List<GameObject> lines;
	public string fileSelected;
	public InputField inputField;
	private Text inspectText;

	// Setup everything
	void Awake() {
		navigationBar = transform.Find("File Inspector Navigation").transform;
		scrollRect = transform.Find("Divider/Left/File Inspector Background/Scroll Rect File Inspector/Scroll Rect Content").transform;
		inputField = transform.Find("Divider/Left/File Inspector Input").GetComponent<InputField>();
		inspectText = transform.Find("Divider/Right/Text").GetComponent<Text>();
	}
	
	public void SetFileExplorerInput(FileExplorerInput fileExplorerInput_, ViewManager vM_) {
		fileExplorerInput = fileExplorerInput_; 
		vM = vM_;
		// These are created here rather than in Awake, so every menu below depends on this call
		// having been made.
		buttons = new Dictionary<string, Button>();
		lines = new List<GameObject>();
	}
	
	public void EnableMapLoadMenu(string directoryPath_) {
		mode = FileExplorerViewMode.LoadMap;
		Reset();
		AddButtons(ITEMS_LOAD_MAP);
		// Load stays disabled until a file is selected. DisplayDirectory selects the first file
		// when there is one, so Load stays off only for an empty directory.
		vM.Display("DisableButton", new object[] { BUTTON_LOAD });
		directoryPath = directoryPath_;
		DisplayDirectory();
	}
	
	public void EnableMatchLoadMenu(string directoryPath_) {
		mode = FileExplorerViewMode.LoadMatch;
		Reset();
		AddButtons(ITEMS_LOAD_MATCH);
		vM.Display("DisableButton", new object[] { BUTTON_LOAD });
		// Both load buttons start off for the same reason, and SelectFile re-enables them
		// together.
		vM.Display("DisableButton", new object[] { BUTTON_LOAD_AUTOSAVE });
		directoryPath = directoryPath_;
		DisplayDirectory();
	}
	
	public void EnableLogLoadMenu(string directoryPath_) {
		mode = FileExplorerViewMode.LoadLog;
		Reset();
		AddButtons(ITEMS_LOAD_LOG);
		vM.Display("DisableButton", new object[] { BUTTON_LOAD });
		directoryPath = directoryPath_;
		DisplayDirectory();
	}
	
	public void EnableLogWriteMenu(string directoryPath_) {
		mode = FileExplorerViewMode.WriteLog;
		Reset();
		AddButtons(ITEMS_WRITE_LOG);
		directoryPath = directoryPath_;
		DisplayDirectory();
	}
	
	public void EnableSaveMatchAsMenu(string directoryPath_) {
		mode = FileExplorerViewMode.SaveMatchAs;
		Reset();
		AddButtons(ITEMS_SAVE_MATCH_AS);
		directoryPath = directoryPath_;
		DisplayDirectory();
	}

	public void EnableSaveMapAsMenu(string directoryPath_) {
		mode = FileExplorerViewMode.SaveMapAs;
		Reset();
		AddButtons(ITEMS_SAVE_MAP_AS);
		directoryPath = directoryPath_;
		DisplayDirectory();
	}

	public void EnableScenarioLoadMenu(string directoryPath_) {
		mode = FileExplorerViewMode.LoadScenario;
		Reset();
		AddButtons(ITEMS_LOAD_SCENARIO);
		directoryPath = directoryPath_;
		DisplayDirectory();
	}
	
	public void EnableScenarioSelectMenuOffline(string directoryPath_) {
		mode = FileExplorerViewMode.SelectScenarioOffline;
		Reset();
		AddButtons(ITEMS_SELECT_SCENARIO_OFFLINE);
		directoryPath = directoryPath_;
		DisplayDirectory();
	}
	
	public void EnableScenarioSelectMenuOnline(string directoryPath_) {
		mode = FileExplorerViewMode.SelectScenarioOnline;
		Reset();
		AddButtons(ITEMS_SELECT_SCENARIO_ONLINE);
		directoryPath = directoryPath_;
		DisplayDirectory();
	}
	
	private void DisplayDirectory() {
		// GetFiles lists files only, not subdirectories, and returns full paths that are cut down
		// to names below.
		string[] filesOnDisk = Directory.GetFiles(directoryPath);

		foreach (string fName in filesOnDisk) {
			Transform lineObject = Instantiate(fileExplorerLinePrefab).transform;
			lines.Add(lineObject.gameObject);
			lineObject.SetParent(scrollRect, false);
			
			Transform nameColumn = Instantiate(fileExplorerColumnPrefab).transform;
			string onlyFileName = Path.GetFileName(fName);
			filesOfDirectory.Add(onlyFileName);
			nameColumn.GetComponent<Text>().text = onlyFileName;
			nameColumn.SetParent(lineObject, false);
			
			DateTime modified = File.GetLastWriteTime(fName);
			Transform dateModifiedColumn = Instantiate(fileExplorerColumnPrefab).transform;
			// Formatted with the current culture's date and time settings.
			dateModifiedColumn.GetComponent<Text>().text = modified.ToString();
			dateModifiedColumn.SetParent(lineObject, false);

			Button btn = lineObject.GetComponent<Button>();
			// Read after the Add above, so for the third file ix is 2, matching its position in
			// filesOfDirectory; the local copy keeps each row's listener on its own index.
			int ix = filesOfDirectory.Count - 1;
			btn.onClick.AddListener(() => { fileExplorerInput.Selected(ix); } );
		}
		// An empty directory selects nothing, which leaves the field blank and the load buttons as
		// the menu set them.
		if (filesOnDisk.Length > 0) SelectFile(0);
	}
	
	private void Reset() {
		RemoveButtons();
		// A fresh list, so the indexes from DisplayDirectory start again at 0.
		filesOfDirectory = new List<string>();
		foreach (GameObject l in lines) {
			Destroy(l);
		}
		fileSelected = string.Empty;
        inputField.text = string.Empty;
	}
	
	void AddButtons(string[] items) {
		foreach (string item in items) {
			GameObject button = vM.game.CreateButton();
			Button btn = button.GetComponent<Button>();
			// Labels must be unique within one set, since Dictionary.Add throws on a repeated key;
			// RemoveButtons empties the dictionary before each set is added.
			buttons.Add(item, btn);
			button.transform.SetParent(navigationBar, false);
			button.GetComponentInChildren<Text>().text = item;
			string btnLabel = item; // New copy, because of loop and delegate
			btn.onClick.AddListener(() => { fileExplorerInput.Clicked(btnLabel); } );
			button.GetComponent<ButtonEventHandler>().Initialize(fileExplorerInput, btnLabel);
		}
	}
	
	public void SelectFile(int ix) {
		// ix must lie within filesOfDirectory, otherwise the list indexer throws.
		fileSelected = filesOfDirectory[ix];
		inputField.text = fileSelected;
		// All three labels are sent whatever the mode; EnableButton below ignores labels that are
		// not in the current bar.
		vM.Display("EnableButton", new object[] { BUTTON_LOAD });
		vM.Display("EnableButton", new object[] { BUTTON_LOAD_AUTOSAVE });
		vM.Display("EnableButton", new object[] { BUTTON_SELECT_SCENARIO_OFFLINE });

		// Only the match and scenario modes fill the inspect text; the other modes keep whatever
		// it last showed.
		if (mode == FileExplorerViewMode.LoadMatch) {
			Match m = Match.LoadMatchFile(fileSelected);
			inspectText.text = "Match: " + m.name
				+ "\nScenario: " + m.scenarioName
				+ "\nLast save: " + m.lastSave
				+ "\nLast autosave: " + m.lastAutosave
				+ "\nHost role: " + m.hostRole;
		} else if (mode == FileExplorerViewMode.SelectScenarioOffline || mode == FileExplorerViewMode.SelectScenarioOnline) {
			// The scenario is loaded with the configured scenarios directory rather than
			// directoryPath.
			Scenario s = Scenario.LoadScenarioFile(fileSelected, Game.CONFIG[Game.CONFIG_DIR_SCENARIOS]);
			inspectText.text = "Scenario: " + s.name
				+ "\nTurns: " + s.maxTurns
				+ "\nAttacker: " + s.scenarioAttacker
				+ "\nDefender: " + s.scenarioDefender
				+ "\ndd/mm/yyyy: " + s.day + "/" + s.month + "/" + s.year
				+ "\n\nDescription: " + s.description
				+ "\n\nObjectives: " + s.descriptionVictoryConditions;
		}
	}
	
	void RemoveButtons() {
		foreach(KeyValuePair<string, Button> b in buttons) {
			Destroy(b.Value.gameObject);
		}
		buttons.Clear();
	}
	
	public void DisableButton(string item) {
		// Unknown labels are ignored, which lets callers toggle buttons without checking the mode.
		if (buttons.ContainsKey(item)) buttons[item].interactable = false;
	}

	public void EnableButton(string item) {
		if (buttons.ContainsKey(item)) buttons[item].interactable = true;
	}

	public override void Log(string output) { }
	public override void Log(string output, int logType) { }
}
