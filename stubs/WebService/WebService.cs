// Plain stand-in for the game's online account and match service (a server that can't be had), with its own screen
// (in Unity the service's UI): the login (user name and password fields) and its answers. It answers locally: one
// local account, the online matches kept in the game's matches folder. No second player ever comes: no match gets a
// guest, and there are no other players' matches to apply to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class WebService : MonoBehaviour
{
	public class Match
	{
		public string name;
		public string scenarioName;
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

	// the local account
	public const string USER_NAME = "player";
	public const string FIRST_PASSWORD = "ww2t";
	public const int ELO = 1200;

	public Match matchLoaded = new Match();

	private bool isLoggedIn;
	private Action onLogin;
	private GameObject login;
	private InputField userName;
	private InputField password;
	private InputField newPassword;
	private Text answer;

	void Awake()
	{
		login = Make("Login", transform);
		Make("Headline", login.transform).AddComponent<Text>().text = "WW2T Web Service: log in (the local account " + USER_NAME + ", first password " + FIRST_PASSWORD + ")";
		userName = Make("User Name", login.transform).AddComponent<InputField>();
		password = Make("Password", login.transform).AddComponent<InputField>();
		GameObject button = Make("Login Button", login.transform);
		button.AddComponent<Text>().text = "Login";
		button.AddComponent<Button>().onClick.AddListener(Login);
		newPassword = Make("New Password", transform).AddComponent<InputField>();
		newPassword.onEndEdit.AddListener(SetPassword);
		newPassword.gameObject.SetActive(false);
		answer = Make("Answer", transform).AddComponent<Text>();
	}

	private static GameObject Make(string name, Transform parent)
	{
		GameObject go = new GameObject();
		go.name = name;
		go.transform.SetParent(parent, false);
		return go;
	}

	// The session: onLogin_ is called once the player is logged in, at once if he is already.
	public void Session(Action onLogin_)
	{
		onLogin = onLogin_;
		if (isLoggedIn)
		{
			LoggedIn();
		}
	}

	private void Login()
	{
		if (userName.text == USER_NAME && password.text == Password())
		{
			isLoggedIn = true;
			LoggedIn();
		}
		else
		{
			answer.text = "Wrong user name or password";
		}
		password.text = string.Empty;
	}

	private void LoggedIn()
	{
		login.SetActive(false);
		answer.text = "Logged in as " + USER_NAME + " [Elo " + ELO + "]";
		if (onLogin != null)
		{
			onLogin();
		}
	}

	public void Logout()
	{
		isLoggedIn = false;
		newPassword.gameObject.SetActive(false);
		login.SetActive(true);
		answer.text = "Logged out";
	}

	public void RegisterNewUser()
	{
		answer.text = "The local service has one account only: " + USER_NAME;
	}

	public void RemindPassword()
	{
		File.Delete(PasswordFile());
		answer.text = "The local service sends no mail: the password of " + USER_NAME + " is " + FIRST_PASSWORD + " again";
	}

	public void ResendVerification()
	{
		answer.text = "The local account " + USER_NAME + " needs no verification";
	}

	public void ChangePassword()
	{
		newPassword.text = string.Empty;
		newPassword.gameObject.SetActive(true);
		answer.text = "Type the new password";
	}

	private void SetPassword(string text)
	{
		File.WriteAllText(PasswordFile(), text);
		newPassword.gameObject.SetActive(false);
		answer.text = "Password changed";
	}

	private static string PasswordFile()
	{
		return Path.Combine(Application.persistentDataPath, "WebService");
	}

	private static string Password()
	{
		return File.Exists(PasswordFile()) ? File.ReadAllText(PasswordFile()) : FIRST_PASSWORD;
	}

	// **********************************************************   Matches

	public void CreateMatch(string matchName, string scenarioName, string hostRole)
	{
		matchLoaded = new Match();
		matchLoaded.name = matchName;
		matchLoaded.scenarioName = scenarioName;
		matchLoaded.hostRole = hostRole;
		matchLoaded.hostUserName = USER_NAME;
		matchLoaded.hostElo = ELO;
		matchLoaded.guestUserName = string.Empty;
		matchLoaded.lastSave = string.Empty;
		matchLoaded.lastAutosave = string.Empty;
		Write(matchLoaded);
		answer.text = "Match " + matchName + " created, waiting for an opponent";
	}

	public void SaveMatch(string matchName, string lastSave, string lastAutosave)
	{
		matchLoaded.name = matchName;
		matchLoaded.lastSave = lastSave;
		matchLoaded.lastAutosave = lastAutosave;
		Write(matchLoaded);
	}

	public void FinishMatch(string matchName, string masterOrClient, bool attackerWon)
	{
		matchLoaded.name = matchName;
		matchLoaded.isFinished = true;
		matchLoaded.attackerWon = attackerWon;
		Write(matchLoaded);
	}

	public void ListMyMatches()
	{
		answer.text = List("My matches", Matches().FindAll(m => m.hostUserName == USER_NAME || m.guestUserName == USER_NAME));
	}

	public void ListNewMatches()
	{
		answer.text = List("Matches waiting for an opponent", Matches().FindAll(m => !m.isFinished && m.guestUserName == string.Empty));
	}

	public void ListMyApplications()
	{
		answer.text = "My applications: none (there are no other players' matches to apply to)";
	}

	private static string List(string title, List<Match> matches)
	{
		string text = title + ":" + (matches.Count == 0 ? " none" : string.Empty);
		foreach (Match m in matches)
		{
			text += "\n" + m.name + " (" + m.scenarioName + "), host " + m.hostUserName + " [Elo " + m.hostElo + "] plays " + m.hostRole
				+ (m.guestUserName == string.Empty ? ", no opponent yet" : ", guest " + m.guestUserName + " [Elo " + m.guestElo + "]")
				+ (m.isFinished ? ", finished: " + (m.attackerWon ? "attacker won" : "attacker lost") : string.Empty);
		}
		return text;
	}

	// the game's matches folder holds the hotseat matches too: the online ones have a host
	private static string Folder()
	{
		return Path.Combine(Application.persistentDataPath, "Matches");
	}

	private static List<Match> Matches()
	{
		List<Match> matches = new List<Match>();
		foreach (string file in Directory.GetFiles(Folder()))
		{
			using (StreamReader reader = new StreamReader(file))
			{
				Match m = (Match)new XmlSerializer(typeof(Match)).Deserialize(reader);
				if (m.hostUserName != null)
				{
					matches.Add(m);
				}
			}
		}
		return matches;
	}

	private static void Write(Match m)
	{
		using (StreamWriter writer = new StreamWriter(Path.Combine(Folder(), m.name)))
		{
			new XmlSerializer(typeof(Match)).Serialize(writer, m);
		}
	}
}
