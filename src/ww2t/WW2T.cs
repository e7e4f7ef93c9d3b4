/*
 * Each added fact's public Command_ methods are registered per action in dispatcher lists sorted
 * by priority. Do turns a call into a command line and invokes every registered method whose
 * parameter count equals the actor plus the parameters, stopping early when a fact sets
 * stopExecution. Only when some fact returns true is the line written to the log file, sent to the
 * other player and counted in scenario.commandIndex. Log replay runs as a coroutine: DiceRoll
 * lines queue their rolls in dice, and the command line after them consumes those rolls through
 * Do. The Close methods remove the mode's fact and clear map, selection and inspection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

// **********************************************************   WW2T
// Holds the game's state and executes every command: Do(actor, action, params) calls the public method
// Command_<action>(actor, params) of every added fact in ascending priority (see FactDispatcher).
// A command line (log file, network, console) is "index actor action isLogged doSendOverNetwork isShownInLog params...", see Command.
public class WW2T
{
    public static string ACTOR_ATTACKER = Scenario.SCENARIO_ATTACKER;
    public static string ACTOR_DEFENDER = Scenario.SCENARIO_DEFENDER;
    /// <summary>
    /// Default guiActor, and the actor written on every DiceRoll log line.
    /// </summary>
    public static string ACTOR_ENGINE = "engine";

    // indices of commands that are not counted in scenario.commandIndex
    public static int SELECT_COMMAND_INDEX = -1;
    /// <summary>
    /// Either value is written as the line's index in place of scenario.commandIndex, so a replayed
    /// line carrying it is again not counted.
    /// </summary>
    public static int DONT_INCREASE_COMMAND_INDEX = -2;

    /// <summary>
    /// Add and Remove take the text after this prefix as the action key, e.g. Command_Move
    /// registers under "Move".
    /// </summary>
    private static string COMMAND_PREFIX = "Command_";
    // a log file line "index engine DiceRoll False False False <roll>" holds a roll made during the command that follows it
    private static string DICE_ROLL = "DiceRoll";

    public Game game;
    public WW2TMode ww2tmode;
    public string guiActor;

    /// <summary>
    /// Null while no match is loaded; Do and LogDiceRoll then use index 0.
    /// </summary>
    public Scenario scenario;
    public ScenarioPlayer scenarioPlayer;
    public Match match;
    public Map map;
    public MapEditor mapEditor;
    public Selection selection;
    public Inspection inspection;
    /// <summary>
    /// ReadLogFile clears its pending rolls and refills them from DiceRoll lines.
    /// </summary>
    public Dice dice;
    public TerrainChart terrainChart;
    public NationalCapabilitiesChart nationalCapabilitiesChart;
    public InfantryFireTable infantryFireTable;
    public WebService webService;

    // set by a fact to stop the dispatching of the current command to facts of higher priority
    public bool stopExecution;

    public bool isLogReadFromDisk;
    /// <summary>
    /// True only between WriteLogFile and StopLogFile; it gates every write to logFileWriter.
    /// </summary>
    public bool isLogWrittenToDisk;
    /// <summary>
    /// ReadLogFile waits while Paused and quits at Stopped; RemoveMatch sets Stopped to end a
    /// replay.
    /// </summary>
    public LogFileMode logFileMode;
    /// <summary>
    /// Seconds waited after each replayed command, not after roll lines.
    /// </summary>
    public float logFileReadSpead;

    private ScenarioEditor scenarioEditor;
    private StreamWriter logFileWriter;
    /// <summary>
    /// Action name to its dispatchers, in ascending priority of their facts.
    /// </summary>
    private Dictionary<string, List<FactDispatcher>> dispatchers;

    // **********************************************************   Constructor

    public WW2T(Game game_)
    {
        game = game_;
        ww2tmode = WW2TMode.Undetermined;
        guiActor = ACTOR_ENGINE;
        logFileMode = LogFileMode.Stopped;
        logFileReadSpead = 1f;
        dispatchers = new Dictionary<string, List<FactDispatcher>>();
    }

    // **********************************************************   Facts

    public void Add(Fact fact)
    {
        if (fact == null)
        {
            return;
        }

        // Every fact passed here must be an AbstractFact, or the cast throws.
        AbstractFact f = (AbstractFact)fact;
        f.ww2t = this;
        f.vM = game.vM;
        f.iM = game.iM;
        // Runs before any dispatcher of this fact is registered, so a command issued during
        // initialization does not reach it.
        f.IsInitialized();

        foreach (MethodInfo m in fact.GetType().GetMethods())
        {
            if (m.Name.StartsWith(COMMAND_PREFIX))
            {
                string action = m.Name.Substring(COMMAND_PREFIX.Length);
                List<FactDispatcher> ll;
                if (!dispatchers.TryGetValue(action, out ll))
                {
                    ll = new List<FactDispatcher>();
                    dispatchers.Add(action, ll);
                }

                // keep ascending priority, facts of the same priority in the order they were added
                int i = ll.Count;
                // Example: priorities 0, 5, 5, 10 and a new fact of priority 5: i goes from 4 to 3
                // and stops at the 5, so it is inserted after both 5s and before the 10.
                while (i > 0 && ((AbstractFact)ll[i - 1].GetFactInterface()).priority > f.priority)
                {
                    i--;
                }
                // Overloads of one Command_ name each get a dispatcher; Do picks among them by
                // parameter count.
                ll.Insert(i, new FactDispatcher(fact, m));
            }
        }
    }

    public void Remove(Fact fact)
    {
        if (fact == null)
        {
            return;
        }

        // All of this fact's dispatchers are dropped before its Remove hook runs; emptied lists
        // stay in the dictionary.
        foreach (MethodInfo m in fact.GetType().GetMethods())
        {
            List<FactDispatcher> ll;
            if (m.Name.StartsWith(COMMAND_PREFIX) && dispatchers.TryGetValue(m.Name.Substring(COMMAND_PREFIX.Length), out ll))
            {
                ll.RemoveAll(d => d.GetFactInterface() == fact);
            }
        }

        ((AbstractFact)fact).Remove();
    }

    public Counter GetCounterByID(int id)
    {
        return scenario.GetCounterByID(id);
    }

    // **********************************************************   Commands

    public bool Do(string actor, string action, params object[] paras)
    {
        // Logged, sent to the other player and shown in the log view.
        return Do(actor, action, paras, true, true, true);
    }

    public bool Do(string actor, string action, object[] paras, bool isLogged, bool doSendOverNetwork, bool isShownInLog)
    {
        return Do(scenario != null ? scenario.commandIndex : 0, actor, action, paras, isLogged, doSendOverNetwork, isShownInLog);
    }

    /// <summary>
    /// Executes a command. It is logged (log file, scenario.commandIndex) and sent to the other player only if a fact did it.
    /// </summary>
    public bool Do(int index, string actor, string action, object[] paras, bool isLogged, bool doSendOverNetwork, bool isShownInLog)
    {
        // When counted, the line carries the current scenario.commandIndex instead of the passed
        // index, e.g. a replayed line "12 ..." is written as 15 if the counter stands at 15.
        bool isCounted = match != null && scenario != null && index != SELECT_COMMAND_INDEX && index != DONT_INCREASE_COMMAND_INDEX;
        string commandLine = (isCounted ? scenario.commandIndex : index) + " " + actor + " " + action + " " + isLogged + " " + doSendOverNetwork + " " + isShownInLog;
        // The actor goes first, then paras: with paras {3, 7} the array is {actor, 3, 7} and the
        // line ends with " 3 7"; null paras pass only the actor.
        object[] commandParas = new object[paras == null ? 1 : paras.Length + 1];
        commandParas[0] = actor;
        for (int i = 1; i < commandParas.Length; ++i)
        {
            commandParas[i] = paras[i - 1];
            commandLine += " " + paras[i - 1];
        }

        if (isShownInLog)
        {
            // Shown before execution, so failing and unknown commands appear too.
            game.vM.Log(commandLine);
        }

        bool isHandled = false;
        bool result = false;
        List<FactDispatcher> ll;
        if (dispatchers.TryGetValue(action, out ll))
        {
            // Saved and restored so that a nested Do from inside a fact does not clear the outer
            // command's stop request.
            bool stopExecutionBefore = stopExecution;
            stopExecution = false;
            try
            {
                // facts added while executing don't get this command, facts removed while executing don't get it anymore
                foreach (FactDispatcher d in ll.ToArray())
                {
                    // Only methods taking the actor plus exactly these parameters are called;
                    // ll.Contains skips facts removed by an earlier call of this command.
                    if (d.GetMethodInfo().GetParameters().Length == commandParas.Length && ll.Contains(d))
                    {
                        isHandled = true;
                        // One fact returning true is enough to log, send and count the command.
                        result |= d.Call(commandParas);
                        if (stopExecution)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // When the exception wraps another, the inner one is reported.
                Exception cause = e.InnerException != null ? e.InnerException : e;
                Debug.Log(cause);
                game.vM.Log("Command " + action + " failed: " + cause.Message, Game.LOG_TYPE_ERROR);
                // An exception anywhere fails the whole command, even after an earlier fact
                // succeeded, and the remaining facts are skipped, so nothing is logged, sent or
                // counted.
                result = false;
            }
            stopExecution = stopExecutionBefore;
        }

        // Also reached when no registered method has a matching parameter count.
        if (!isHandled)
        {
            game.vM.Log("Unknown command " + action + " with " + (commandParas.Length - 1) + " parameters", Game.LOG_TYPE_ERROR);
            return false;
        }

        if (result)
        {
            if (isLogged && isLogWrittenToDisk)
            {
                // Rolls made during execution were already written by LogDiceRoll, so they precede
                // this line in the file, as replay expects.
                logFileWriter.WriteLine(commandLine);
            }
            if (doSendOverNetwork && game.net.netSync != null)
            {
                game.net.netSync.SendCommand(commandLine);
            }
            // Incremented after the line was built, so the line keeps the index it ran under.
            if (isLogged && isCounted && scenario != null)
            {
                scenario.commandIndex++;
            }
        }

        return result;
    }

    // a command line from the other player, executed but not sent back
    public void ParseNetworkCommandString(string command)
    {
        // Split on single spaces, so no parameter can contain a space.
        Command c = new Command(command.Trim().Split(' '));
        if (!c.hasParsingError)
        {
            // Executed locally only, so the command is not echoed back.
            Do(c.index, c.actor, c.action, c.methodParametersOnly, c.isLogged, Net.DONT_SEND_OVER_NETWORK, c.isShownInLog);
        }
    }

    // **********************************************************   Log file

    public void WriteLogFile(string actor, string logFileName)
    {
        // Only a bare file name is accepted: "a/b.log" differs from its file name "b.log" and is
        // rejected.
        if (logFileName == null || logFileName != Path.GetFileName(logFileName))
        {
            game.vM.Log("Invalid log file name " + logFileName, Game.LOG_TYPE_ERROR);
            return;
        }
        logFileWriter = new StreamWriter(Game.CONFIG[Game.CONFIG_DIR_LOGS] + logFileName);
        // Each line reaches the file as soon as it is written.
        logFileWriter.AutoFlush = true;
        isLogWrittenToDisk = true;
    }

    public void StopLogFile(string actor)
    {
        if (logFileWriter != null)
        {
            logFileWriter.Close();
            logFileWriter = null;
        }
        isLogWrittenToDisk = false;
    }

    // called by Dice for every roll, so that reading the log file replays the same rolls
    public void LogDiceRoll(int roll)
    {
        if (isLogWrittenToDisk)
        {
            // Same shape as a command line with all three flags False; the index is the one of the
            // command that makes the roll.
            logFileWriter.WriteLine((scenario != null ? scenario.commandIndex : 0) + " " + ACTOR_ENGINE + " " + DICE_ROLL + " False False False " + roll);
        }
    }

    /// <summary>
    /// Executes the command lines of a log file one by one, deltaTime_ seconds apart
    /// </summary>
    public void ReadLogFileTimed(string actor, string logFileName, string deltaTime_)
    {
        string path = Game.CONFIG[Game.CONFIG_DIR_LOGS] + logFileName;
        if (!File.Exists(path))
        {
            game.vM.Log("Log file " + logFileName + " not found", Game.LOG_TYPE_ERROR);
            return;
        }

        // Parsed with the invariant culture, so "0.5" means half a second in every locale.
        logFileReadSpead = float.Parse(deltaTime_, CultureInfo.InvariantCulture);
        logFileMode = LogFileMode.Running;
        game.vM.ShowLogFileView();
        game.StartCoroutine(ReadLogFile(File.ReadAllLines(path)));
    }

    private IEnumerator ReadLogFile(string[] lines)
    {
        isLogReadFromDisk = true;
        // Leftover rolls from an earlier read must not leak into this replay.
        dice.ResetLogRolls();
        if (game.net.netSync != null)
        {
            game.net.netSync.SendStartReadingFromLog();
        }

        foreach (string line in lines)
        {
            // Polls once per frame until resumed or stopped.
            while (logFileMode == LogFileMode.Paused)
            {
                yield return null;
            }
            if (logFileMode == LogFileMode.Stopped)
            {
                break;
            }

            if (line.Trim() == string.Empty)
            {
                continue;
            }

            Command c = new Command(line.Trim().Split(' '));
            if (c.hasParsingError)
            {
                game.vM.Log("Could not read log file line: " + line, Game.LOG_TYPE_ERROR);
            }
            else if (c.action == DICE_ROLL)
            {
                // The roll is only queued; Dice.Roll uses it in the next command.
                dice.logFileRolls.Add(int.Parse(c.methodParametersOnly[0]));
            }
            else
            {
                // Replayed with the line's own flags, so a line marked for sending goes to the
                // other player again.
                Do(c.index, c.actor, c.action, c.methodParametersOnly, c.isLogged, c.doSendOverNetwork, c.isShownInLog);
                yield return new WaitForSeconds(logFileReadSpead);
            }
        }

        isLogReadFromDisk = false;
        if (game.net.netSync != null)
        {
            game.net.netSync.SendStopReadingFromLog();
        }
        game.vM.Log("Log file read");
    }

    // **********************************************************   Modes (main menu)

    public void OpenScenarioPlayer()
    {
        ww2tmode = WW2TMode.ScenarioPlayer;
        scenarioPlayer = new ScenarioPlayer(this);
        Add(scenarioPlayer);
    }

    // ends the match being played, but keeps the scenario player and its choices (e.g. to reconnect)
    public void StopScenarioPlayer()
    {
        RemoveMatch();
        ww2tmode = WW2TMode.ScenarioPlayer;
        // Removing and adding again reruns IsInitialized and re-registers its dispatchers, behind
        // facts of equal priority.
        Remove(scenarioPlayer);
        Add(scenarioPlayer);
    }

    public void CloseScenarioPlayer()
    {
        if (game.net.isOnline)
        {
            // The network stops before the match is dropped.
            game.net.StopNetwork();
        }
        RemoveMatch();
        Remove(scenarioPlayer);
        scenarioPlayer = null;
        game.vM.webService.SetActive(false);
        ww2tmode = WW2TMode.Undetermined;
        game.vM.Display("EnableMainMenu");
    }

    private void RemoveMatch()
    {
        // Ends a running replay at its next line.
        logFileMode = LogFileMode.Stopped;
        StopLogFile(guiActor);
        // Does nothing when no match is loaded, since Remove ignores null.
        Remove(match);
        match = null;
        scenario = null;
        map = null;
        // selection and inspection must be set before any Close or Stop method runs.
        selection.Clear();
        inspection.Clear();
    }

    public void OpenMapEditor()
    {
        ww2tmode = WW2TMode.MapEditor;
        mapEditor = new MapEditor(this);
        Add(mapEditor);
    }

    public void CloseMapEditor()
    {
        // The editor's dispatchers go before the map it worked on is dropped.
        Remove(mapEditor);
        mapEditor = null;
        map = null;
        selection.Clear();
        inspection.Clear();
        ww2tmode = WW2TMode.Undetermined;
        game.vM.Display("EnableMainMenu");
    }

    public void OpenScenarioEditor()
    {
        ww2tmode = WW2TMode.ScenarioEditor;
        scenarioEditor = new ScenarioEditor(this);
        Add(scenarioEditor);
    }

    public void CloseScenarioEditor()
    {
        // As with the map editor, the fact is removed before map, selection and inspection are
        // reset.
        Remove(scenarioEditor);
        scenarioEditor = null;
        map = null;
        selection.Clear();
        inspection.Clear();
        ww2tmode = WW2TMode.Undetermined;
        game.vM.Display("EnableMainMenu");
    }

    public void PlaySound(int sound)
    {
        // Passes the sound number through to Game unchanged.
        game.PlaySound(sound);
    }
}
