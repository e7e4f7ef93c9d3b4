// Plain stand-in for the game's online account and match service (a server that can't be had): it answers
// locally and keeps what it is told about the player's online matches in memory. No second player ever comes.
using UnityEngine;

public class WebService : MonoBehaviour
{
	public class Match
	{
		public string name;
		public string hostRole;
		public string hostUserName;
		public int hostElo;
		public string guestUserName;
		public int guestElo;
		public string lastSave;
		public string lastAutosave;
		public bool isFinished;
		public bool attackerWon;
	}

	public Match matchLoaded = new Match();

	public void SaveMatch(string matchName, string lastSave, string lastAutosave)
	{
		matchLoaded.name = matchName;
		matchLoaded.lastSave = lastSave;
		matchLoaded.lastAutosave = lastAutosave;
	}

	public void FinishMatch(string matchName, string masterOrClient, bool attackerWon)
	{
		matchLoaded.name = matchName;
		matchLoaded.isFinished = true;
		matchLoaded.attackerWon = attackerWon;
	}
}
