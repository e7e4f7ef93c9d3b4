/*
 * Turns the file explorer's buttons into commands. Selected forwards a row index to the view.
 * Clicked reads the selected file name and the typed text, closes the dialog, then picks a command
 * by button and, for Load, by the view's mode. Loading a match branches on the multiplayer type:
 * for LAN, the choice is only stored and a menu shown, while any other type starts the match at
 * once.
 */
using UnityEngine;

public class FileExplorerInput : MonoBehaviour, InputInterface {
	private InputManager iM;
	private FileExplorerView fileExplorerView;

	public void SetInputManager(InputManager iM_) {
		iM = iM_;
	}

	public void SetFileExplorerView(FileExplorerView fileExplorerView_) {
		fileExplorerView = fileExplorerView_;
	}

	public void OnPointerEnter(string item) { }
	public void OnPointerExit(string item) { }

	public void Selected(int ix) {
		fileExplorerView.SelectFile(ix);
	}

	// the dialog is closed before the command runs, so that the command sees the mode from before the dialog
	public void Clicked(string item) {
		string fileSelected = fileExplorerView.fileSelected;
		string fileTyped = fileExplorerView.inputField.text;
		iM.ww2t.game.vM.CancelFileExplorerDialog();
		switch (item) {
			case FileExplorerView.BUTTON_LOAD:
				if (fileExplorerView.mode == FileExplorerViewMode.LoadMap) {
					Do("LoadMap", fileSelected);
				} else if (fileExplorerView.mode == FileExplorerViewMode.LoadScenario) {
					Do("LoadScenario", fileSelected);
				} else {
					// Any mode other than map or scenario loads a match from a regular save
					// ("false").
					LoadMatch(fileSelected, "false");
				}
				break;
			case FileExplorerView.BUTTON_LOAD_AUTOSAVE:
				LoadMatch(fileSelected, "true");
				break;
			case FileExplorerView.BUTTON_CREATE:
				iM.ww2t.game.vM.ShowCreateMatch("Create new Match");
				break;
			case FileExplorerView.BUTTON_SELECT_SCENARIO_OFFLINE:
			case FileExplorerView.BUTTON_SELECT_SCENARIO_ONLINE:
				// Both scenario buttons report the choice the same way, as a FileSelected display
				// carrying the chosen name.
				iM.ww2t.game.vM.Display("FileSelected", new object[] { fileSelected });
				break;
			case FileExplorerView.BUTTON_LOAD_LOG:
				Do("ReadLogFile", fileSelected);
				break;
			case FileExplorerView.BUTTON_WRITE_LOG:
				// Writing and saving use the typed name; loading uses the selected one.
				Do("WriteLogFile", fileTyped);
				break;
			case FileExplorerView.BUTTON_SAVE_MATCH_AS:
				Do("SaveMatchAs", fileTyped);
				break;
			case FileExplorerView.BUTTON_SAVE_MAP_AS:
				Do("SaveMapAs", fileTyped);
				break;
		}
	}

	// a match of the hotseat or, for the LAN host, of the LAN game: the host then chooses its side (LANSelectView)
	private void LoadMatch(string filename, string fromAutosave) {
		if (iM.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN) {
			iM.ww2t.scenarioPlayer.matchFileNameChoice = filename;
			// Stored as a bool here, whereas the hotseat command gets the same flag as the string
			// "true" or "false".
			iM.ww2t.scenarioPlayer.fromAutosaveChoice = fromAutosave == "true";
			iM.ww2t.game.vM.Display("EnableScenarioLANSelectMenu");
		} else {
			Do("StartMultiplayerHotseat", filename, fromAutosave);
		}
	}

	private void Do(string action, params object[] paras) {
		// Every command from this dialog runs as the GUI actor and is not sent over the network.
		iM.ww2t.Do(iM.ww2t.guiActor, action, paras, false, Net.DONT_SEND_OVER_NETWORK, true);
	}
}
