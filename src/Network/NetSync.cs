/// <summary>
/// The connection to the other player, over UnityNetworking (UnityNetSync) or Photon (PhotonNetSync)
/// </summary>
public interface NetSync
{
	void SendRequestStartGamePlay(bool thisPlayerWillSync, bool thisPlayerIsHost);

	void SendCommand(string command);

	void SendDiceRoll(int result);

	void SendScenarioHash();

	void SendStartReadingFromLog();

	void SendStopReadingFromLog();
}
