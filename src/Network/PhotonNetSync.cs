using UnityEngine;

public class PhotonNetSync : Photon.PunBehaviour, NetSync
{
	private Game game;
	private PhotonView myNetworkView;

	private bool isLogReadFromDisk;

	/// <summary>
	/// Runs on each device when the sync object arrives. It registers with Net and puts play on
	/// hold until the ready handshake.
	/// </summary>
	public override void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		base.OnPhotonInstantiate(info);
		myNetworkView = GetComponent<PhotonView>();
		// Requires a root object named "Game(Clone)" with a Game component.
		game = GameObject.Find("/Game(Clone)").GetComponent<Game>();
		game.net.SetNetSync(this);

		game.ww2t.scenarioPlayer.onHoldTillOtherPlayerIsReady = true;
		game.net.isConnectedToOtherPlayer = false;
	}

	#region NetSync implementation
	public void SendRequestStartGamePlay(bool thisPlayerWillSync, bool thisPlayerIsHost) {
		game.vM.CancelDialog();
		myNetworkView.RPC("ReceiveRequestStartGamePlay", PhotonTargets.Others, thisPlayerWillSync, thisPlayerIsHost);
	}


	[PunRPC] // This is photon network specific
	public void ReceiveRequestStartGamePlay(bool otherPlayerWillSync, bool otherPlayerIsHost) {
		// Handshake decision. If we already have a match and the peer wants to sync, we send the
		// full scenario. A host without a match either asks again or starts a match and sends it.
		// A client without a match repeats its request until the host decides.
		game.vM.CancelDialog();

		if (otherPlayerWillSync && (game.ww2t.match != null)) {
			game.ww2t.inspection.Clear();
			game.ww2t.selection.DeselectAll();
			SendStartGamePlay(GetPlayerType(), game.ww2t.match.name, game.ww2t.match.scenarioName, game.ww2t.scenarioPlayer.fromAutosaveChoice, "v0.2.05a", Scenario.GetByArray(game.ww2t.scenario));
		}
		else if (game.net.isHost && !otherPlayerIsHost) { // This callback is called on both devices: He must decide his state
			// Let the other player send his scenario - if it still does not come, tell the other player not to sync
			if (game.ww2t.match == null) {
				if (game.ww2t.scenarioPlayer.syncScenarioWithOtherPlayer && !otherPlayerWillSync) {
					SendRequestStartGamePlay(game.ww2t.scenarioPlayer.syncScenarioWithOtherPlayer, game.net.isHost); // we still want to sync, we ask again
				}
				else if (!otherPlayerWillSync) { // The other device is not syncing as well: We start a new game
					game.ww2t.scenarioPlayer.StartMatch(game.ww2t.scenarioPlayer.fromAutosaveChoice);
					// A null byte array tells the receiver to load the scenario by name and MD5
					// instead of from the transmitted content.
					SendStartGamePlay(GetPlayerType(), game.ww2t.match.name, game.ww2t.match.scenarioName, game.ww2t.scenarioPlayer.fromAutosaveChoice, "v0.2.05a", null);
				}
				else if (otherPlayerWillSync) { // The other device is syncing: We synch the data
					game.ww2t.scenarioPlayer.StartMatch(game.ww2t.scenarioPlayer.fromAutosaveChoice);
					SendStartGamePlay(GetPlayerType(), game.ww2t.match.name, game.ww2t.match.scenarioName, game.ww2t.scenarioPlayer.fromAutosaveChoice, "v0.2.05a", Scenario.GetByArray(game.ww2t.scenario));
				}
				else {
					game.vM.Log("Both players try to sync, not possible", Game.LOG_TYPE_ERROR);
				}
			}
			else {
				game.vM.Log("Other player does not sync with existing match", Game.LOG_TYPE_ERROR);
			}
		}
		else if (!game.net.isHost && otherPlayerIsHost) {
			// This device lost the connection, is synced now, and is waiting for user input in eg phaseMultiSetupScenario
			if (game.ww2t.match == null) {
				SendRequestStartGamePlay(game.ww2t.scenarioPlayer.syncScenarioWithOtherPlayer, game.net.isHost);
			}
			else {
				game.vM.Log("Other player does not sync with existing match", Game.LOG_TYPE_ERROR);
			}
		}
	}

	/// <summary>
	/// Returns the opposite of the local choice, because the value is sent to the other player.
	/// Example: local "attacker" sends "defender", and any other value sends "attacker".
	/// </summary>
	private string GetPlayerType() {
		string player = Scenario.SCENARIO_ATTACKER;
		if (game.ww2t.scenarioPlayer.attackerOrDefenderChoice == Scenario.SCENARIO_ATTACKER) {
			player = Scenario.SCENARIO_DEFENDER;
		}
		return player;
	}

	/// <summary>
	/// Before doing a new game for sychronization, we send a hash to the opponent to make sure we are both using the same scenario.
	/// </summary>
	public void SendStartGamePlay(string playerType, string matchName, string scenarioFilename, bool fromAutosave, string otherPlayersGameVersion, byte[] utf8ByteArray) {
		// The sender's current Random.seed and scenario MD5 go along with the scenario, so the
		// receiver starts its match with the same seed.
		myNetworkView.RPC("ReceiveStartGamePlay", PhotonTargets.Others, UnityEngine.Random.seed, game.ww2t.scenarioPlayer.scenarioMD5, playerType, matchName, scenarioFilename, fromAutosave, otherPlayersGameVersion, utf8ByteArray);
	}
	/// <summary>
	/// Before doing a new game for sychronization, we send a hash to the opponent to make sure we are both using the same scenario.
	/// </summary>
	/// <param name="scenarioMD5">Scenario MD5.</param>
	/// <param name="playerType">Player type.</param>
	/// <param name="matchName">Match name.</param>
	/// <param name="scenarioFilename">Scenario filename.</param>
	/// <param name="fromAutosave">If set to <c>true</c> from autosave.</param>
	/// <param name="utf8ByteArray">Utf8 byte array. NULL if the same scenario is already given</param>
	[PunRPC] // This is photon network specific
	public void ReceiveStartGamePlay(int randomSeed, string scenarioMD5, string playerType, string matchName, string scenarioFilename, bool fromAutosave, string otherPlayersGameVersion, byte[] utf8ByteArray) {
		// The receiver adopts the sender's choices. Clearing syncScenarioWithOtherPlayer stops
		// this device from requesting a sync again.
		game.ww2t.scenarioPlayer.onHoldTillOtherPlayerIsReady = true;
		game.ww2t.scenarioPlayer.fromAutosaveChoice = fromAutosave;
		game.ww2t.scenarioPlayer.matchFileNameChoice = matchName;
		game.ww2t.scenarioPlayer.scenarioFileNameChoice = scenarioFilename;
		game.ww2t.scenarioPlayer.attackerOrDefenderChoice = playerType;
		game.ww2t.scenarioPlayer.isScenarioHashInSync = true;
		// Sometimes we are just logged out from syncing ...
		game.ww2t.scenarioPlayer.syncScenarioWithOtherPlayer = false;
		game.net.isConnectedToOtherPlayer = false;

		if (utf8ByteArray == null) {
			game.vM.Log("Loading Scenario ...");
			game.ww2t.scenarioPlayer.StartMatch(randomSeed, scenarioMD5, fromAutosave, otherPlayersGameVersion);
		}
		else {
			game.vM.Log("Syncing Scenario from other player ...");

			// is WW2TMode.Scenario (Reconnecting multiplayer game)
			if (game.ww2t.ww2tmode == WW2TMode.Scenario) {
				// reset inspection and selection, otherwise there may be left stuff around
				game.ww2t.inspection.Clear();
				game.ww2t.selection.DeselectAll();
			}

			game.ww2t.scenarioPlayer.StartMatch(utf8ByteArray, randomSeed, otherPlayersGameVersion);
		}


		// Send back we are ready (if everything went right ...)
		if (game.ww2t.match != null) {
			// match is still null if StartMatch failed. Then no ready message is sent and both
			// devices stay on hold.
			SendOtherPlayerIsReady();
		}
	}

	public void SendCommand(string command) {
		myNetworkView.RPC("ReceiveCommand", PhotonTargets.Others, command);
	}
	[PunRPC] // This is photon network specific
	public void ReceiveCommand(string command) {
		game.ww2t.ParseNetworkCommandString(command);
	}

	public void SendDiceRoll(int result) {
		myNetworkView.RPC("ReceiveDiceRoll", PhotonTargets.Others, result);
	}
	[PunRPC] // This is photon network specific
	public void ReceiveDiceRoll(int result) {
		// Rolls are appended in the order they arrive.
		game.ww2t.dice.logFileRolls.Add(result);
	}

	public void SendScenarioHash() {
		myNetworkView.RPC("ReceiveScenarioHash", PhotonTargets.Others, game.ww2t.scenarioPlayer.scenarioMD5, "v0.2.05a");
	}
	[PunRPC] // This is photon network specific
	public void ReceiveScenarioHash(string scenarioMD5, string gameVersion) {
		game.ww2t.scenarioPlayer.VerifyScenarioHash(scenarioMD5, gameVersion);
	}

	public void SendOtherPlayerIsReady() {
		game.vM.Log("Both players ready to play");
		game.net.isConnectedToOtherPlayer = true;
		game.ww2t.scenarioPlayer.onHoldTillOtherPlayerIsReady = false;
		game.ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
		myNetworkView.RPC("ReceiveOtherPlayerIsReady", PhotonTargets.Others);
	}
	[PunRPC] // This is photon network specific
	public void ReceiveOtherPlayerIsReady() {
		game.vM.Log("Both players ready to play");
		game.net.isConnectedToOtherPlayer = true;
		game.ww2t.scenarioPlayer.onHoldTillOtherPlayerIsReady = false;
		game.ww2t.scenarioPlayer.GetCurrentPhase ().Refresh ();
	}

	public void SendStartReadingFromLog() {
		myNetworkView.RPC("ReceiveStartReadingFromLog", PhotonTargets.Others);
	}
	[PunRPC] // This is photon network specific
	public void ReceiveStartReadingFromLog() {
		game.ww2t.isLogReadFromDisk = true; // this would also happen on the other device eventually, but we must make sure
		game.ww2t.dice.ResetLogRolls();
	}

	public void SendStopReadingFromLog() {
		myNetworkView.RPC("ReceiveStopReadingFromLog", PhotonTargets.Others);
	}
	[PunRPC] // This is photon network specific
	public void ReceiveStopReadingFromLog() {
		game.ww2t.isLogReadFromDisk = false;
	}
	#endregion

}
