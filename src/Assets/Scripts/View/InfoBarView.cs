/*
 * Builds and refreshes the top information bar and phase strip for the game's menus and scenario
 * play. Awake creates one phase box per scenario phase. SetInfoBarInput must then run before any
 * Enable method, because every rebuild starts with Clear, which walks the labels dictionary. Each
 * Enable method and ShowActivePlayerColor tears down the bar's labels, spacer and connection
 * indicator and builds them again in display order, reading live state from vM.game.ww2t. In
 * scenario mode it also tints the background by whose turn it is and rings a bell when play passes
 * to the local side.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InfoBarView : AbstractView
{
    public const string TEXT_VERSION = "WW2T\nv0.2.05a";
    public const string TEXT_MODE = "Mode";
    public const string TEXT_MATCH = "Match";
    public const string TEXT_SCENARIO = "Scenario";
    public const string TEXT_TURN = "Turn";
    public const string TEXT_PHASE = "Phase";
    public const string TEXT_ATTACKER = "Attacker";
    public const string TEXT_DEFENDER = "Defender";
    public const string TEXT_VICTORY = "Attacker wins";
    public const string TEXT_DATE = "Date";
    public const string TEXT_WEATHER = "Weather";
    /// <summary>
    /// Background tints are translucent at alpha 0.4: green when the local side may act, red when
    /// it must wait, white outside scenario mode.
    /// </summary>
    private static Color COLOR_ACTIVE_PLAYER = new Color(Color.green.r, Color.green.g, Color.green.b, 0.4f);
    private static Color COLOR_INACTIVE_PLAYER = new Color(Color.red.r, Color.red.g, Color.red.b, 0.4f);
    private static Color COLOR_NON_SCENARIO = new Color(Color.white.r, Color.white.g, Color.white.b, 0.4f);
    private static Color COLOR_PHASE_BAR_BUTTON = new Color(0.2784314f, 0.21960784f, 1.0f, 1.0f);
    /// <summary>
    /// Keys into labels and placeholder text for each box; their order here sets left-to-right
    /// order on the bar.
    /// </summary>
    private static string[] ITEMS_MAIN = new string[] { TEXT_VERSION, TEXT_MODE, TEXT_SCENARIO, TEXT_PHASE };
    private static string[] ITEMS_SCENARIO = new string[] { TEXT_VERSION, TEXT_MODE, TEXT_MATCH, TEXT_SCENARIO, TEXT_DATE, TEXT_TURN, TEXT_PHASE, TEXT_ATTACKER, TEXT_DEFENDER, TEXT_VICTORY, TEXT_WEATHER };
    public GameObject infoBarTextPrefab;
    public GameObject uiSpacerPrefab;
    public GameObject infoBarConnectionPrefab;
    public GameObject phaseTextBoxPrefab;
    private Image backgroundImage;
    private Transform myTransform;
    private Transform phaseBar;
    private Dictionary<string, Text> labels;
    private GameObject spacer;
    private GameObject onlineStatus;
    /// <summary>
    /// Side that was acting at the previous refresh, so the bell rings only once per change of
    /// actor; it starts empty.
    /// </summary>
    private string lastActor;
    /// <summary>
    /// Parallel lists filled together in Awake, so index i of each belongs to phase i of
    /// Scenario.PHASE_NAMES.
    /// </summary>
    private List<Image> phaseBarImages;
    private List<Text> phaseBarTexts;

    void Awake()
    {
        backgroundImage = GameObject.Find("Canvas/Layout/Panel InfoBar").GetComponent<Image>();
        myTransform = transform.Find("InfoBar");
        lastActor = string.Empty;
        phaseBar = transform.Find("PhaseBar");
        phaseBarImages = new List<Image>();
        phaseBarTexts = new List<Text>();
        // One text box per phase name is built once here and reused; later refreshes only recolor
        // them.
        String[] phaseNames = Scenario.PHASE_NAMES;
        foreach ( String phaseName in phaseNames)
        {
            GameObject g = Instantiate(phaseTextBoxPrefab);
            Text t = g.GetComponentInChildren<Text>();
            t.text = phaseName;
            phaseBarTexts.Add(t);
            phaseBarImages.Add(g.GetComponent<Image>());
            g.transform.SetParent(phaseBar);
            g.transform.localScale = Vector3.one;
        }
    }

    public void SetInfoBarInput(InfoBarInput iI)
    {
        // Creates the dictionary that Clear, AddLabel and SetLabel all use, so this must run
        // before the first menu or scenario refresh.
        labels = new Dictionary<string, Text>();
    }

    #region Menus
    /// <summary>
    /// The four menu modes share one pattern: clear, add the short main label set, fill in the mode
    /// name, blank the scenario and phase boxes, and hide the phase strip. Only the main menu also
    /// switches off the web service view.
    /// </summary>
    public void EnableMainMenu()
    {
        Clear();
        vM.webService.SetActive(false);
        AddLabels(ITEMS_MAIN);
        SetLabel(TEXT_MODE, TEXT_MODE + "\nMenu", Color.white);
        SetLabel(TEXT_SCENARIO, string.Empty, Color.white);
        SetLabel(TEXT_PHASE, string.Empty, Color.white);
        AddSpacer();
        phaseBar.gameObject.SetActive(false);
    }

    public void EnableScenarioPlayerMenu()
    {
        Clear();
        AddLabels(ITEMS_MAIN);
        SetLabel(TEXT_MODE, TEXT_MODE + "\nScenario Player", Color.white);
        SetLabel(TEXT_SCENARIO, string.Empty, Color.white);
        SetLabel(TEXT_PHASE, string.Empty, Color.white);
        AddSpacer();
        phaseBar.gameObject.SetActive(false);
    }

    public void EnableScenarioEditorMenu()
    {
        Clear();
        AddLabels(ITEMS_MAIN);
        SetLabel(TEXT_MODE, TEXT_MODE + "\nScenario Editor", Color.white);
        SetLabel(TEXT_SCENARIO, string.Empty, Color.white);
        SetLabel(TEXT_PHASE, string.Empty, Color.white);
        AddSpacer();
        phaseBar.gameObject.SetActive(false);
    }

    public void EnableMapEditorMenu()
    {
        Clear();
        AddLabels(ITEMS_MAIN);
        SetLabel(TEXT_MODE, TEXT_MODE + "\nMap Editor", Color.white);
        SetLabel(TEXT_SCENARIO, string.Empty, Color.white);
        SetLabel(TEXT_PHASE, string.Empty, Color.white);
        AddSpacer();
        phaseBar.gameObject.SetActive(false);
    }
    #endregion

    #region Scenario
    /// <summary>
    /// Rebuilds the whole scenario bar from current game state; because it clears first, calling it
    /// repeatedly does not stack duplicate boxes.
    /// </summary>
    private void SetScenarioLabels()
    {
        Clear();
        Scenario s = vM.game.ww2t.scenario;
        AddLabels(ITEMS_SCENARIO);
        SetLabel(TEXT_MODE, TEXT_MODE + "\nScenario", Color.white);
        SetLabel(TEXT_MATCH, TEXT_MATCH + "\n" + vM.game.ww2t.match.name, Color.white);
        SetLabel(TEXT_SCENARIO, TEXT_SCENARIO + "\n" + s.name, Color.white);
        // The date is shown as month/day/year, for example "Date\n6/6/1944".
        SetLabel(TEXT_DATE, TEXT_DATE + "\n" + s.month + "/" + s.day + "/" + s.year, Color.white);

        // The turn is shown one-based with the side to move and the command index; for example
        // turn 0, attacker moving, maxTurns 8, commandIndex 3 gives "1/A of 8 (3)".
        SetLabel(TEXT_TURN, TEXT_TURN + "\n" + (s.turn + 1) + "/" + (s.attacker == Scenario.SCENARIO_ATTACKER ? "A" : "D") + " of " + s.maxTurns + " (" + s.commandIndex + ")", Color.white);
        SetLabel(TEXT_PHASE, TEXT_PHASE + "\n" + s.phaseName, Color.white);

        // The SAN and ELR pair follows whichever side is stored in s.attacker: if that is the
        // scenario attacker its own values are shown, otherwise the defender's. The defender label
        // mirrors this check.
        SetLabel(TEXT_ATTACKER, TEXT_ATTACKER + "\n" + s.GetNationalityBySide(s.attacker) + " {SAN " + ((s.attacker == Scenario.SCENARIO_ATTACKER) ? s.sanAttacker.ToString() + " ELR " + s.elrAttacker.ToString() : s.sanDefender.ToString() + " ELR " + s.elrDefender.ToString()) + "}", Color.white);
        SetLabel(TEXT_DEFENDER, TEXT_DEFENDER + "\n" + s.GetNationalityBySide(s.defender) + " {SAN " + ((s.defender == Scenario.SCENARIO_DEFENDER) ? s.sanDefender.ToString() + " ELR " + s.elrDefender.ToString() : s.sanAttacker.ToString() + " ELR " + s.elrAttacker.ToString()) + "}", Color.white);

        bool victoryCondition = vM.game.ww2t.scenarioPlayer.victoryConditionCached;
        SetLabel(TEXT_VICTORY, TEXT_VICTORY + "\n" + (victoryCondition ? "Yes" : "No"), Color.white);

        // Names attacker-defender
        string scenarioAttackerName = "You";
        string scenarioDefenderName = "You";
        if (vM.game.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN)
        {
            if (vM.game.ww2t.scenarioPlayer.attackerOrDefenderChoice == Scenario.SCENARIO_ATTACKER)
            {
                scenarioDefenderName = "Other player";
            }
            else
            {
                scenarioAttackerName = "Other player";
            }

        }
        else if (vM.game.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN)
        {
            if (vM.game.ww2t.webService.matchLoaded.hostRole == Scenario.SCENARIO_ATTACKER)
            {
                scenarioAttackerName = vM.game.ww2t.webService.matchLoaded.hostUserName + " [Elo " + vM.game.ww2t.webService.matchLoaded.hostElo + "]";
                scenarioDefenderName = vM.game.ww2t.webService.matchLoaded.guestUserName + " [Elo " + vM.game.ww2t.webService.matchLoaded.guestElo + "]";
            }
            else
            {
                scenarioAttackerName = vM.game.ww2t.webService.matchLoaded.guestUserName + " [Elo " + vM.game.ww2t.webService.matchLoaded.guestElo + "]";
                scenarioDefenderName = vM.game.ww2t.webService.matchLoaded.hostUserName + " [Elo " + vM.game.ww2t.webService.matchLoaded.hostElo + "]";
            }
        }



        // Extra boxes keyed by the scenario's side names are added after the fixed set, and the
        // locally controlled side is shown in yellow. Dictionary.Add throws on a key already
        // present, so these names must differ from the ITEMS_SCENARIO keys and from each other.
        if (vM.game.ww2t.guiActor == Scenario.SCENARIO_ATTACKER)
        {
            AddLabel(s.scenarioAttacker, scenarioAttackerName, Color.yellow);
            AddLabel(s.scenarioDefender, scenarioDefenderName, Color.white);
        }
        else
        {
            AddLabel(s.scenarioAttacker, scenarioAttackerName, Color.white);
            AddLabel(s.scenarioDefender, scenarioDefenderName, Color.yellow);
        }

        // A zero wind force is shown alone, for example "Clear, 0"; otherwise the direction is
        // appended, as in "Clear, 2->4".
        string windForceAndDirection = (int)s.ecConditions.windForce == 0 ? s.ecConditions.windForce.ToString() : s.ecConditions.windForce + "->" + s.ecConditions.windDirection;
        SetLabel(TEXT_WEATHER, TEXT_WEATHER + "\n" + s.ecConditions.condition + ", " + windForceAndDirection, Color.white);

        AddSpacer();
        AddOnlineStatus();

        // All phase boxes are reset to grey with black text, then only the current phase is
        // highlighted. currentPhase must be a valid index into the lists built in Awake.
        phaseBar.gameObject.SetActive(true);
        foreach (Image i in phaseBarImages)
        {
            i.color = Color.grey;
        }
        foreach (Text t in phaseBarTexts)
        {
            t.color = Color.black;
        }
        int index = vM.game.ww2t.scenarioPlayer.currentPhase;
        phaseBarImages[index].color = COLOR_PHASE_BAR_BUTTON;
        phaseBarTexts[index].color = Color.white;
    }

    /// <summary>
    /// Every phase entry point ignores actor and performs the same full rebuild.
    /// </summary>
    public void EnableScenarioSetupMenu(string actor) { SetScenarioLabels();  }

    public void EnableScenarioRallyMenu(string actor) { SetScenarioLabels(); }
    public void EnableScenarioPrepFireMenu(string actor) { SetScenarioLabels(); }
    public void EnableScenarioMovementMenu(string actor) { SetScenarioLabels(); }
    public void EnableScenarioDefensiveFireMenu(string actor) { SetScenarioLabels(); }
    public void EnableScenarioAdvancingFireMenu(string actor) { SetScenarioLabels(); }
    public void EnableScenarioRoutMenu(string actor) { SetScenarioLabels(); }
    public void EnableScenarioAdvanceMenu(string actor) { SetScenarioLabels(); }
    public void EnableScenarioCloseCombatMenu(string actor) { SetScenarioLabels(); }
    #endregion

    #region Labels
    private void AddSpacer()
    {
        // The spacer is added after the labels, so it always sits to their right; Clear destroys
        // it again.
        spacer = Instantiate(uiSpacerPrefab);
        spacer.transform.SetParent(myTransform, false);
    }

    private void AddLabels(string[] items)
    {
        foreach (string item in items)
        {
            AddLabel(item);
        }
    }

    private void AddLabel(string item, string text, Color color)
    {
        // The box first gets the bare key as its text, which SetLabel then replaces with the key,
        // a line break and the given text.
        AddLabel(item);
        SetLabel(item, item + "\n" + text, color);
    }

    private void AddLabel(string item)
    {
        GameObject g = Instantiate(infoBarTextPrefab);
        Text t1 = g.GetComponent<Text>();
        // Dictionary.Add throws if the key is already present, so each key may be added only once
        // between calls to Clear.
        this.labels.Add(item, t1);
        g.transform.SetParent(myTransform, false);
        g.GetComponent<Text>().text = item;
    }

    private void SetLabel(string item, string text, Color color)
    {
        // The item must already have been added since the last Clear, or the dictionary lookup
        // throws KeyNotFoundException.
        this.labels[item].text = text;
        this.labels[item].color = color;
    }

    private void AddOnlineStatus()
    {
        onlineStatus = Instantiate(infoBarConnectionPrefab);
        // The indicator stays grey outside scenario mode and in hotseat play. Otherwise it is red
        // when offline, yellow when online but not linked to the other player, and green when
        // connected to them.
        Color onlineColor = Color.grey;

        if (vM.game.ww2t.ww2tmode == WW2TMode.Scenario && vM.game.ww2t.scenarioPlayer.multiPlayerChoice != Scenario.MULTIPLAYER_TYPE_HOTSEAT)
        {
            onlineColor = vM.game.net.isOnline ? (vM.game.net.isConnectedToOtherPlayer ? Color.green : Color.yellow) : Color.red;
        }

        onlineStatus.GetComponentInChildren<Image>().color = onlineColor;
        onlineStatus.transform.SetParent(myTransform, false);
    }

    /// <summary>
    /// Destroys every object a rebuild creates and empties the dictionary, so the next AddLabels
    /// starts with no keys.
    /// </summary>
    private void Clear()
    {
        foreach (KeyValuePair<string, Text> kvp in this.labels)
        {
            Destroy(kvp.Value.gameObject);
        }
        this.labels.Clear();
        Destroy(spacer);
        Destroy(onlineStatus);
    }
    #endregion

    #region Player coloring and sounds
    /// <summary>
    /// Refreshes the labels first, then picks the tint. The bar is green only when the local side
    /// is the current actor and has not already ended this phase; every other case is red.
    /// </summary>
    public void ShowActivePlayerColor()
    {
        if (vM.game.ww2t.ww2tmode == WW2TMode.Scenario)
        {
            SetScenarioLabels();
            bool scenarioPhaseNotStarted = false;
            Scenario s = vM.game.ww2t.scenario;
            if (vM.game.ww2t.guiActor == s.attacker && s.attackerHasEndedPhase)
            {
                scenarioPhaseNotStarted = true;
            }
            else if (vM.game.ww2t.guiActor == s.defender && s.defenderHasEndedPhase)
            {
                scenarioPhaseNotStarted = true;
            }
            if (!scenarioPhaseNotStarted && s.actor == vM.game.ww2t.guiActor)
            {
                backgroundImage.color = COLOR_ACTIVE_PLAYER;
            }
            else {
                backgroundImage.color = COLOR_INACTIVE_PLAYER;
            }

            // Outside hotseat play the bell rings when the actor changes to the local side.
            // Because lastActor starts empty, the first refresh on which the local side acts also
            // rings it; in hotseat lastActor is never updated.
            if (vM.game.ww2t.scenarioPlayer.multiPlayerChoice != Scenario.MULTIPLAYER_TYPE_HOTSEAT)
            {
                if (s.actor == vM.game.ww2t.guiActor && lastActor != s.actor)
                {
                    vM.game.ww2t.PlaySound(Game.SOUND_BELL);
                }
                if (lastActor != s.actor)
                {
                    lastActor = s.actor;
                }
            }
        } 
        else 
        {
            backgroundImage.color = COLOR_NON_SCENARIO;
        }
    }

    #endregion

    /// <summary>
    /// Both log overrides discard their output, so this view shows no log text.
    /// </summary>
    public override void Log(string output)
    {

    }

    public override void Log(string output, int logType)
    {

    }

}
