/*
 * Runs a scenario session from the player's side: registers the session-wide rules, fire table,
 * concealment helper and chat view, then starts a match from a saved file, a scenario file or
 * scenario bytes received from the other player. StartMatchInternal compares scenario hash and
 * game version before installing the match, and StartGamePlay builds the phase objects and resumes
 * at the phase the scenario records. NextPhase moves through the phases, swaps sides after the
 * last one, advances turns and ends the scenario. During LAN and WAN play every save exchanges
 * scenario hashes so both sides can detect a state mismatch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScenarioPlayer : AbstractFact
{
	/// <summary>
	/// Filled by reference whenever a match or scenario is loaded, created or saved, so it always
	/// holds the hash of the last scenario read or written.
	/// </summary>
	public string scenarioMD5;
	public string matchFileNameChoice;
	public string scenarioFileNameChoice;
	public string wanMatchLastSave;
	public string wanMatchLastAutoSave;
	public string attackerOrDefenderChoice;
	public string multiPlayerChoice;
	public string masterOrClientChoice;
	public bool syncScenarioWithOtherPlayer;
	public bool fromAutosaveChoice;

	public bool onHoldTillOtherPlayerIsReady;
	public bool isScenarioHashInSync;

	public InfantryFireTable ift;
	public ConcealmentLossGain concealmentLossGain;

	public SetupPhase setupPhase;
	public RallyPhase rallyPhase;
	public PrepFirePhase prepFirePhase;
	public MovementPhase movementPhase;
	public DefensiveFirePhase defensiveFirePhase;
	public AdvancingFirePhase advancingFirePhase;
	public RoutPhase routPhase;
	public AdvancePhase advancePhase;
	public CloseCombatPhase closeCombatPhase;

	/// <summary>
	/// Index into phases; it must follow the same order as Scenario.PHASE_NAMES and
	/// Scenario.PHASES_INDICES, because StartPhase and StartGamePlay translate between names and
	/// this index.
	/// </summary>
	public int currentPhase;
	public bool victoryConditionCached;

	private ChatView chatView;
	private ChatInput chatInput;
	private List<Phase> phases;

	/// <summary>
	/// The event that CheckEventQueue last found blocking; cleared again by UnblockEvent.
	/// </summary>
	private WW2TEvent blockingEvent;
	private List<Rule> rules;
	/// <summary>
	/// An empty string in either of these two fields means that side's hash has not arrived yet,
	/// and the comparison in VerifyScenarioHash waits until both are set.
	/// </summary>
	private string myScenarioMD5ToVerify;
    private string otherScenarioMD5ToVerify;

	public ScenarioPlayer (WW2T ww2t_)
	{
		ww2t = ww2t_;
		priority = 200;
	}

	public static string MULTIPLAYER_ROLE_MASTER = "master";
	public static string MULTIPLAYER_ROLE_CLIENT = "client";

	/// <summary>
	/// Registers each rule, the fire table and the concealment helper with ww2t, wires the chat
	/// view and its input to each other, and then enables the scenario player menu; Remove undoes
	/// these registrations.
	/// </summary>
	public override void IsInitialized ()
	{
		base.IsInitialized ();
		attackerOrDefenderChoice = String.Empty;
		matchFileNameChoice = String.Empty;

		//Create rules
		rules = new List<Rule>();
		rules.Add(new ExitPlayRule());
		rules.Add(new SwitchPlayerRule());
		rules.Add(new ReadLogFileRule());
		rules.Add(new WriteLogFileRule());
		rules.Add(new StopLogFileRule());
		rules.Add(new SaveMatchRule());
		rules.Add (new SaveMatchAsRule ());
		rules.Add(new SendMessageRule());
		rules.Add(new ReconnectRule());
		rules.Add(new VoidCommandRule());
		foreach(Rule r in rules)
		{
			ww2t.Add(r);
		}

		ift = InfantryFireTable.LoadChart(vM);
		ww2t.Add(ift);
		concealmentLossGain = new ConcealmentLossGain();
		ww2t.Add(concealmentLossGain);


		phases = new List<Phase>();
		GameObject chatViewGO = iM.ww2t.game.CreateChatView ();
		chatView = chatViewGO.GetComponent<ChatView>();
		chatInput = chatViewGO.GetComponent<ChatInput>();
		chatInput.SetChatView (chatView);
		chatView.SetChatInput (chatInput, vM);
		iM.AddInput (chatInput);
		vM.AddView (chatView);

		Test();
		vM.Display("EnableScenarioPlayerMenu",null);
	}

	public override void Remove ()
	{
		// Phases exist only after StartGamePlay has run; before that this list is empty.
		foreach (Phase p in phases) {
			ww2t.Remove (p);
		}

		foreach (Rule r in rules) {
			ww2t.Remove (r);
		}

		ww2t.Remove (ift);
		ww2t.Remove (concealmentLossGain);
		ift.UnloadChart ();

		if (chatView != null) {
			chatView.StopAllCoroutines ();
			vM.RemoveView (chatView);
			GameObject.Destroy (chatView.gameObject);
		}
	}

	/// <summary>
	/// Lets each registered rule update its UI for the current GUI actor; it runs again at the end
	/// of StartGamePlay, after the actor has changed.
	/// </summary>
	public void Test()
	{
		foreach(Rule r in rules)
		{
			r.Test_UI(ww2t.guiActor);
		}
	}
		
	/// <summary>
	/// Handles at most the first queued event per call, because the loop body always ends in break;
	/// later events are reached on later calls as earlier ones are removed.
	/// </summary>
	public void CheckEventQueue()
	{
		WW2TEvent[] eventQueue = ww2t.scenario.GetEventQueue ().ToArray(); //copy currentEventQueue so it cannot changed while performing CheckEventQueue
		for(int c = 0; c<eventQueue.Length; c++)
		{
			WW2TEvent e = eventQueue[c];
			//if event has not been displayed, display it
			if(!e.hasBeenDisplayed) 
			{
				e.Display();
			}
			//if event conditions are already done, block the game play,
			//or mark the event for deletion if it does not block game play
			if(e.isBlocking)
			{
				blockingEvent = e;
				e.Block();
			}
			else
			{
				ww2t.scenario.RemoveEvent(e);
				e.Free();
			}
			break;
		}
	}

	/// <summary>
	/// Removes the event from the queue without calling Free on it.
	/// </summary>
	public void UnblockEvent(WW2TEvent e)
	{
		blockingEvent = null;
		ww2t.scenario.RemoveEvent(e);
	}

	public WW2TEvent GetBlockingEvent()
	{
		return blockingEvent;
	}

	/// <summary>
	/// Path for WAN and locally loaded matches: the player's own hash and the literal game version
	/// are passed as the other player's values, so the sync checks in StartMatchInternal always
	/// pass.
	/// </summary>
	public void StartMatch (bool fromAutosave)
	{
		Match match;
		if (multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) {
			match = new Match (matchFileNameChoice, scenarioFileNameChoice, attackerOrDefenderChoice, false);
			match.lastSave = wanMatchLastSave;
			match.lastAutosave = wanMatchLastAutoSave;
			// With fromAutosave set, the scenario is read from the autosave directory instead of
			// the scenarios directory.
			match.scenario = Scenario.LoadScenario (scenarioFileNameChoice, vM, ref scenarioMD5, fromAutosave?Game.CONFIG[Game.CONFIG_DIR_AUTOSAVE]:Game.CONFIG[Game.CONFIG_DIR_SCENARIOS]);
		} else {
			match = Match.Load (vM, matchFileNameChoice, ref scenarioMD5, fromAutosave);
		}
		StartMatchInternal (Game.GetRandomSeed(), match, scenarioMD5, "v0.2.05a");
	}

	/// <summary>
	/// Path used when the other player's seed, hash and version are known: hotseat and the LAN
	/// master load the saved match, while other roles build a new Match and load the scenario file.
	/// </summary>
	public void StartMatch (int randomSeed, string otherPlayersScenarioMD5, bool fromAutosave, string otherPlayersGameVersion)
	{
		Match match;
		if (multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT) {
			match = Match.Load (vM, matchFileNameChoice, ref scenarioMD5, fromAutosave);
		} else {
			// is LAN game type
			if (masterOrClientChoice == MULTIPLAYER_ROLE_MASTER) {
				match = Match.Load (vM, matchFileNameChoice, ref scenarioMD5, fromAutosave);
			} else {
				match = new Match (matchFileNameChoice, scenarioFileNameChoice, attackerOrDefenderChoice, true);
				match.scenario = Scenario.LoadScenario (scenarioFileNameChoice, vM, ref scenarioMD5, fromAutosave?Game.CONFIG[Game.CONFIG_DIR_AUTOSAVE]:Game.CONFIG[Game.CONFIG_DIR_SCENARIOS]);
				if (multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) {
					match.lastSave = wanMatchLastSave;
					match.lastAutosave = wanMatchLastAutoSave;
				}
			}
		}
		StartMatchInternal (randomSeed, match, otherPlayersScenarioMD5, otherPlayersGameVersion);
	}

	/// <summary>
	/// Builds the scenario from bytes sent by the other player, so the hash compared afterwards is
	/// the one computed from those bytes.
	/// </summary>
	public void StartMatch (byte[] utf8ByteArray, int randomSeed, string otherPlayersGameVersion)
	{
		Match match = new Match (matchFileNameChoice, scenarioFileNameChoice, attackerOrDefenderChoice, true);
		match.scenario = Scenario.CreateScenario (utf8ByteArray, vM, ref scenarioMD5);
		if (multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) {
			match.lastSave = wanMatchLastSave;
			match.lastAutosave = wanMatchLastAutoSave;
		}
		StartMatchInternal (randomSeed, match, scenarioMD5, otherPlayersGameVersion);
	}

	/// <summary>
	/// On a hash or version mismatch it logs an error and installs nothing; when the scenario
	/// failed to load, nothing happens at all.
	/// </summary>
	private void StartMatchInternal(int randomSeed, Match match, string otherPlayersScenarioMD5, string otherPlayersGameVersion)
	{
		isScenarioHashInSync = true;
		if ((scenarioMD5 != otherPlayersScenarioMD5)) {
			Debug.Log (scenarioMD5 + " - " + otherPlayersScenarioMD5);
			isScenarioHashInSync = false;
			vM.Log ("Scenarios not the same, check that both players have loaded the same Scenario", Game.LOG_TYPE_ERROR);
		} else if (otherPlayersGameVersion != "v0.2.05a") {
			Debug.Log("Game version: v0.2.05a != " + otherPlayersGameVersion);
			isScenarioHashInSync = false;
			vM.Log ("Game version not the same, check that both players are running the same game version", Game.LOG_TYPE_ERROR);
		} else {
			if (match.scenario != null) {
				// Seeding with the shared value keeps random results the same on both machines.
				UnityEngine.Random.seed = randomSeed;
				ww2t.match = match;
				ww2t.Add (match);

				// Hotseat always shows the GUI as the scenario attacker; the LAN master takes the
				// match's host role; any other role keeps its earlier choice.
				if (multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT) {
					attackerOrDefenderChoice = Scenario.SCENARIO_ATTACKER;
					onHoldTillOtherPlayerIsReady = false;
				} else if (masterOrClientChoice == MULTIPLAYER_ROLE_MASTER) {
					attackerOrDefenderChoice = match.hostRole;
				}

				StartGamePlay ();
				// Both pending hashes are reset so the first save after the start begins a fresh
				// exchange.
				otherScenarioMD5ToVerify = String.Empty;
				myScenarioMD5ToVerify = String.Empty;
			}
		}
	}
		
	public void Command_PlayHotseat (string actor)
	{
		if (ww2t.ww2tmode == WW2TMode.ScenarioPlayer) {
			multiPlayerChoice = Scenario.MULTIPLAYER_TYPE_HOTSEAT;
			vM.ShowFileExplorer ("Load match / Create new match", "EnableMatchLoadMenu", Game.CONFIG[Game.CONFIG_DIR_MATCHES]);
		}
	}

	public void Command_PlayOnline (string actor)
	{
		if (ww2t.ww2tmode == WW2TMode.ScenarioPlayer) {
			multiPlayerChoice = Scenario.MULTIPLAYER_TYPE_WAN;
			vM.webService.SetActive(true);
			vM.Display("EnableWebServiceLoginMenu", new object[]{ "" });
			ww2t.Do (WW2T.ACTOR_ENGINE, "WSSession", (object[])null, false, Net.DONT_SEND_OVER_NETWORK, true);
		}
	}

	public void Command_WSSession (string actor)
	{
		ww2t.webService.Session (() => vM.Display ("EnableWebServiceLoggedInMenu", new object[]{ "" }));
	}

	public void Command_CreateMatch (string actor, string matchName, string scenarioName, string role)
	{
		Match match = new Match (matchName, scenarioName, role);
		Match.SaveAs (match, match.name, vM, ref scenarioMD5);
	}

	/// <summary>
	/// Any value other than the exact string "true" is taken as false.
	/// </summary>
	public void Command_Play (string actor, string filename, string fromAutosave)
	{
		matchFileNameChoice = filename; 
		StartMatch (fromAutosave == "true" ? true : false);
	}

	public void Command_StartMultiplayerHotseat(string actor, string filename, string fromAutosave)
	{
		matchFileNameChoice = filename;
		StartMatch (fromAutosave == "true" ? true : false);
	}
		
	public void Command_PlayLANMaster (string actor)
	{
		if (ww2t.ww2tmode == WW2TMode.ScenarioPlayer) {
			masterOrClientChoice = MULTIPLAYER_ROLE_MASTER;
			multiPlayerChoice = Scenario.MULTIPLAYER_TYPE_LAN;
			vM.ShowFileExplorer ("Select match", "EnableMatchLoadMenu", Game.CONFIG[Game.CONFIG_DIR_MATCHES]);
		}
	}

	// sent by the LAN host once it has chosen its side (LANSelectInput); the match's host role is the side it plays
	public void Command_StartMultiplayerLAN (string actor, string password, string masterOrClient, string playerType, string filename)
	{
		Command_PlayLANClientOrMaster (actor, password, masterOrClient, filename, fromAutosaveChoice ? "true" : "false", "false");
	}

	/// <summary>
	/// The master starts broadcasting its IP and remembers the autosave choice only when the server
	/// starts successfully. The client records whether to sync the scenario and listens for the
	/// master. In every case, including an invalid role, the filename is stored and the network
	/// menu is shown.
	/// </summary>
	public void Command_PlayLANClientOrMaster (string actor, string password, string masterOrClient, string filename, string fromAutosave, string syncScenarioWithMaster_)
	{
		multiPlayerChoice = Scenario.MULTIPLAYER_TYPE_LAN;

		if (masterOrClient == MULTIPLAYER_ROLE_MASTER) {
			if (ww2t.game.net.StartServer (password)) {
				ww2t.game.net.StartBroadcastingIP ();
				fromAutosaveChoice = fromAutosave == "true" ? true : false;
			}
		} else if (masterOrClient == MULTIPLAYER_ROLE_CLIENT) {
			syncScenarioWithOtherPlayer = syncScenarioWithMaster_ == "true" ? true : false;
			ww2t.game.net.StartReceivingIP (password);
		} else {
			vM.Log ("Choose master or client",Game.LOG_TYPE_ERROR);
		}

		matchFileNameChoice = filename;
		vM.Display ("EnableScenarioPlayerNetworkMenu", null);
	}

	/// <summary>
	/// Builds a fresh phase object for each phase and resumes at the phase stored in the scenario;
	/// StartPhase is called only when the saved step is the start step, so a saved game resumes
	/// mid-phase without repeating phase setup.
	/// </summary>
	public void StartGamePlay ()
	{
		vM.webService.SetActive(false);
		ww2t.ww2tmode = WW2TMode.Scenario;
		ww2t.guiActor = attackerOrDefenderChoice;

		//Add phases
		setupPhase = new SetupPhase();
		ww2t.Add(setupPhase);
		phases.Add(setupPhase);

		// The rally phase is created through LoadClassDynamically so that a scenario special rule
		// can supply its own class instead.
		rallyPhase = (RallyPhase) LoadClassDynamically(typeof(RallyPhase).ToString(), new object[]{ });
		ww2t.Add(rallyPhase);
		phases.Add(rallyPhase);

		prepFirePhase = new PrepFirePhase();
		ww2t.Add(prepFirePhase);
		phases.Add(prepFirePhase);

		movementPhase = new MovementPhase();
		ww2t.Add(movementPhase);
		phases.Add(movementPhase);
		
		defensiveFirePhase = new DefensiveFirePhase();
		ww2t.Add(defensiveFirePhase);
		phases.Add(defensiveFirePhase);
		
		advancingFirePhase = new AdvancingFirePhase();
		ww2t.Add(advancingFirePhase);
		phases.Add(advancingFirePhase);
		
		routPhase = new RoutPhase();
		ww2t.Add(routPhase);
		phases.Add(routPhase);
		
		advancePhase = new AdvancePhase();
		ww2t.Add(advancePhase);
		phases.Add(advancePhase);
		
		closeCombatPhase = new CloseCombatPhase();
		ww2t.Add(closeCombatPhase);
		phases.Add(closeCombatPhase);


		currentPhase = Scenario.PHASES_INDICES[ww2t.scenario.phaseName];
		if (ww2t.scenario.phaseStep == Scenario.PHASE_STEP_START) {
			phases[currentPhase].StartPhase();
		}

		if (ww2t.scenario.phaseName == Scenario.PHASE_NAME_SETUP) {
			vM.Display ("ShowSetupPhaseView", null);
		} else {
			vM.Display ("HideSetupPhaseView", null);
		}

		phases[currentPhase].Refresh();

		// Counters are refreshed after the phase so their display reflects the phase's state.
		foreach (Counter c in ww2t.scenario.counters) {
			c.Refresh ();
		}

		vM.Display ("ShowActivePlayerColor",null);
		Test();
	}

	/// <summary>
	/// Returns null when currentPhase is outside phases, for example before StartGamePlay has
	/// filled the list; the exception is passed to Game.DefNull and not rethrown.
	/// </summary>
	public Phase GetCurrentPhase ()
	{
		Phase phase = null;
		try {
			phase = phases [currentPhase];
		} catch(Exception e) {
			Game.DefNull (e);
		}
		return phase;
	}

	/// <summary>
	/// The victory condition is tested on every phase change and kept in victoryConditionCached.
	/// </summary>
	public void NextPhase ()
	{
		ww2t.scenario.attackerHasEndedPhase = false;
		ww2t.scenario.defenderHasEndedPhase = false;

		vM.Display("ResetEvents",null);

		victoryConditionCached = ww2t.scenario.victoryCondition.Test(ww2t);

		// At the last phase the sides swap. If the scenario attacker was attacking, the defender
		// now takes its half of the turn. Otherwise the turn is complete: with maxTurns 5 and turn
		// 4 the scenario ends, and with turn 3 it becomes 4.
		if (currentPhase == Scenario.PHASES_INDICES.Count - 1 /*Close combat*/) {

			if (ww2t.scenario.attacker == Scenario.SCENARIO_ATTACKER) {
				ww2t.scenario.attacker = Scenario.SCENARIO_DEFENDER;
				ww2t.scenario.defender = Scenario.SCENARIO_ATTACKER;
				EndLastPhase ();
				StartPhase ();
			} else {
				ww2t.scenario.attacker = Scenario.SCENARIO_ATTACKER;
				ww2t.scenario.defender = Scenario.SCENARIO_DEFENDER;
				if (ww2t.scenario.turn == ww2t.scenario.maxTurns - 1) {
					EndScenario ();
				} else {
					EndLastPhase ();
					EndTurn ();
					StartPhase ();
				}
			}
		} else {
			currentPhase++;
			StartPhase ();
		}
	}

	/// <summary>
	/// Writes the phase name and start step into the scenario, starts the phase, then autosaves
	/// unless a log is being replayed from disk.
	/// </summary>
	private void StartPhase ()
	{
		ww2t.scenario.phaseName = Scenario.PHASE_NAMES[currentPhase];
		ww2t.scenario.phaseStep = Scenario.PHASE_STEP_START;

		phases [currentPhase].StartPhase ();
		phases [currentPhase].Refresh ();

		if (!ww2t.isLogReadFromDisk) {

			// The autosave is written with commandIndex one higher than the live value, and the
			// live value is restored right after.
			ww2t.scenario.commandIndex++;

			AutoSaveMatch (WW2T.ACTOR_ENGINE);

			ww2t.scenario.commandIndex--;
		}

		// Recorded after the autosave, so it holds the restored command index.
		ww2t.scenario.commandIndexAtPhaseStart = ww2t.scenario.commandIndex;
	}

	/// <summary>
	/// Play restarts at the rally phase, not setup, so the setup phase runs only at the start of a
	/// scenario.
	/// </summary>
	private void EndLastPhase ()
	{
		currentPhase = Scenario.PHASES_INDICES[Scenario.PHASE_NAME_RALLY];
	}

	private void EndTurn ()
	{
		ww2t.scenario.turn++;
	}

	/// <summary>
	/// Removes dummy counters from both sides and any location control held by dummies, then
	/// decides the winner by testing the victory condition once more.
	/// </summary>
	private void EndScenario ()
	{
		// The unit lists are copied with ToArray, so removing counters does not change the
		// collection being enumerated.
		foreach(Unit u in ww2t.scenario.GetUnits(ww2t.scenario.attacker).ToArray())
		{
			if(u.Is(typeof(Dummy)))
			{
				vM.Log("Dummy Counter #"+u.id + ", Loc #" + u.location.id + " removed from Play");
				ww2t.scenario.RemoveCounter(u);
			}
		}
		foreach(Unit u in ww2t.scenario.GetUnits(ww2t.scenario.defender).ToArray())
		{
			if(u.Is(typeof(Dummy)))
			{
				vM.Log("Dummy Counter #"+u.id + ", Loc #" + u.location.id + "  removed from Play");
				ww2t.scenario.RemoveCounter(u);
			}
		}
		//Remove leftover dummy controls
		foreach(KeyValuePair<int, LocControl> locControl in ww2t.scenario.GetLocationControlList ())
		{
			if(locControl.Value.byDummyUnit)
			{
				locControl.Value.RemoveDummyControl(ww2t);
			}
		}

		ww2t.scenario.attackerWon = ww2t.scenario.victoryCondition.Test (ww2t);

		EndMatch (); 
	}

	public void EndMatch ()
	{
		string msg = "Match ended, Scenario Attacker (" + ww2t.scenario.scenarioAttacker + ") player " + (ww2t.scenario.attackerWon?"won.":"lost.") + " Thank you for playing WW2T!";
		vM.Log (msg);

		ww2t.scenario.actor = WW2T.ACTOR_ENGINE;
		// WAN results go to the web service; every other mode shows a local dialog.
		if(ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) {
			vM.Log ("Result is submitted to WW2T Web Service...");
			ww2t.webService.FinishMatch (ww2t.match.name, masterOrClientChoice, ww2t.scenario.attackerWon);
		}
		else
		{
			ww2t.game.StartCoroutine (ShowMatchEndedDialog (msg));
		}
		ww2t.scenarioPlayer.GetCurrentPhase ().Refresh ();
	}

	/// <summary>
	/// Waits one frame before opening the dialog.
	/// </summary>
	IEnumerator ShowMatchEndedDialog(string text)
	{
		yield return null;
		vM.ShowDialog ("Match ended", text, new string[]{ "Ok" }, new ViewManager.DialogCallbackDelegate[]{ vM.CancelDialog },25,TextAnchor.MiddleCenter);
	}

	public void SaveMatch ()
	{
		Match.Save (ww2t.match, vM, ref scenarioMD5, false);
		VerifyScenarioHash();
	}

	public void SaveMatchAs (string filename)
	{
		Match.SaveAs (ww2t.match, filename, vM, ref scenarioMD5);
		VerifyScenarioHash ();
	}

	private void AutoSaveMatch (string actor)
	{
		Match.Save (ww2t.match, vM, ref scenarioMD5, true);
		VerifyScenarioHash();
	}

	/// <summary>
	/// Only during LAN or WAN play in scenario mode: stores this side's hash, compares it with any
	/// hash already received from the other side, then sends this side's hash.
	/// </summary>
	private void VerifyScenarioHash()
	{
		if (ww2t.ww2tmode == WW2TMode.Scenario) {
			if (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) {
				myScenarioMD5ToVerify = scenarioMD5;
				VerifyScenarioHash (otherScenarioMD5ToVerify, "v0.2.05a");
				ww2t.game.net.netSync.SendScenarioHash ();
			}
		}
	}

	/// <summary>
	/// Each side calls this when it has a hash, so whichever hash arrives second triggers the
	/// comparison. Both pending hashes are then cleared for the next save. The version check runs
	/// on every call, whether or not a comparison was made.
	/// </summary>
	public void VerifyScenarioHash (string otherScenarioMD5ToVerify_, string otherPlayersGameVersion)
	{
		otherScenarioMD5ToVerify = otherScenarioMD5ToVerify_;
		if (myScenarioMD5ToVerify != String.Empty && otherScenarioMD5ToVerify != String.Empty) {
			if (myScenarioMD5ToVerify == otherScenarioMD5ToVerify) {
				isScenarioHashInSync = true;
				vM.Log ("Scenario hash verified");
			} else {
				isScenarioHashInSync = false;
				GetCurrentPhase().Refresh();


				Debug.Log(myScenarioMD5ToVerify + "!=" + otherScenarioMD5ToVerify);

				vM.Log ("Scenario hash is not the same!", Game.LOG_TYPE_ERROR);
			}

			otherScenarioMD5ToVerify = String.Empty;
			myScenarioMD5ToVerify = String.Empty;
		}
		if (otherPlayersGameVersion != "v0.2.05a") {
			isScenarioHashInSync = false;
			GetCurrentPhase().Refresh();
			vM.Log ("Both player do not use the same Game Version!", Game.LOG_TYPE_ERROR);
		}
	}

	public void Log(string output)
	{
		vM.Log (output);
	}

	/// <summary>
	/// When the scenario has a special rule for the given class name, the rule's class is created
	/// instead and the rule is added as the last constructor argument. For RallyPhase with no rule,
	/// this is a parameterless RallyPhase; with a rule, a constructor taking just that rule is
	/// needed. Type.GetType throws when a class name cannot be resolved.
	/// </summary>
	public object LoadClassDynamically(string baseClazz, object[] paras)
	{
		ScenarioSpecialRule s = ww2t.scenario.GetScenarioSpecialRule (baseClazz);
		
		List<object> finalList = new List<object> (paras);
		
		Type clazz;
		if (s == null) {
			clazz = Type.GetType (baseClazz, true);
		} else {
			clazz = Type.GetType (s.ssRClazz, true);
			finalList.Add (s);
		}


		object ret = Activator.CreateInstance (clazz, finalList.ToArray());
		
		return ret;
	}
}
