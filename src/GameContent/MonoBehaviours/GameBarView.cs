/*
 * Builds a toolbar of UI buttons from fixed arrays of label strings and reports clicks by label.
 * SetGameBarInput must run first, because it stores the click receiver and creates the
 * label-to-Button dictionary that every other method reads. Each Enable...Menu method picks one
 * label array and passes it to AddButtons. AddButtons destroys the current buttons, then creates
 * one button per label, wiring its click and its ButtonEventHandler to gameBarInput with that
 * label. DisableButton, EnableButton and ShowToolBarTooltip look buttons up by label, and the
 * tooltip found in Awake is moved beside whichever button is named.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class GameBarView : AbstractView
{
    /// <summary>
    /// Receives every click reason and is handed to each button's ButtonEventHandler; it is set by
    /// SetGameBarInput and read inside the click lambdas, so a later reassignment also affects
    /// buttons already created.
    /// </summary>
    private GameBarInput gameBarInput;
    public GameObject uiSpacerPrefab;
    /// <summary>
    /// Each label string is used three ways: as the button's visible text, as its key in buttons,
    /// and as the reason passed to gameBarInput.Clicked and ButtonEventHandler.Initialize. Editing
    /// a value changes all three at once.
    /// </summary>
    public const string BUTTON_SWITCH_PLAYER = "Switch Player";
    public const string BUTTON_EXIT_PLAY = "Exit Play";
    public const string BUTTON_EXIT_NETWORK = "Exit Network Match";
    public const string BUTTON_READ_LOG = "Read Log...";
    public const string BUTTON_WRITE_LOG = "Write Log...";
    public const string BUTTON_STOP_LOG = "Stop Log";
    public const string BUTTON_SAVE_MATCH = "Save Match";
    public const string BUTTON_SAVE_MATCH_AS = "Save Match As...";
    public const string BUTTON_RECONNECT = "Reconnect";
    public const string BUTTON_EXIT_GAME = "Exit Game";
    public const string BUTTON_PLAY_GAME = "Play Match";
    public const string BUTTON_ABOUT = "About";
    public const string BUTTON_PLAY_HOTSEAT = "Hotseat";
    public const string BUTTON_PLAY_LAN_MASTER = "LAN (Host)";
    public const string BUTTON_PLAY_LAN_CLIENT = "LAN (Client)";
    public const string BUTTON_PLAY_LAN_CLIENT_SYNC_WITH_MASTER = "LAN (Client sync w/Master)";
    public const string BUTTON_PLAY_ONLINE = "Online";
    public const string BUTTON_EDIT_MAP = "Edit Map";
    public const string BUTTON_EDIT_SCENARIO = "Edit Scenario";
    public const string BUTTON_EXIT_SCENARIO_EDITOR = "Exit Scenario Editor";
    public const string BUTTON_CLOSE_SCENARIO = "Close Scenario";
    public const string BUTTON_SELECT_SCENARIO = "Load Scenario";
    public const string BUTTON_SAVE_SCENARIO = "Save Scenario";
    /// <summary>
    /// The embedded "\n" makes the Text wrap onto two lines, and it is also part of the dictionary
    /// key, so lookups must use the constant rather than a single-line spelling.
    /// </summary>
    public const string BUTTON_REGISTER_NEW_USER = "Register\nNew User";
    public const string BUTTON_REMIND_PASSWORD = "Send me\nnew password";
    public const string BUTTON_RESEND_VERIFICATION = "Resend\nverification link";
    public const string BUTTON_CHANGE_PASSWORD = "Change password";
    public const string BUTTON_LOGOUT = "Logout";
    public const string BUTTON_CREATE_MATCH = "Create new Match";
    public const string BUTTON_LIST_MY_APPLICATIONS = "Show\nmy Applications";
    public const string BUTTON_LIST_NEW_MATCHES = "Show\nall Matches";
    public const string BUTTON_LIST_MY_MATCHES = "Show\nmy Matches";
    public const string BUTTON_EXIT_MAP_EDITOR = "Exit Map Editor";
    public const string BUTTON_LOAD_MAP = "Load Map";
    public const string BUTTON_CLOSE_MAP = "Close Map";
    public const string BUTTON_SAVE_MAP = "Save Map";
    public const string BUTTON_SAVE_MAP_AS = "Save Map As";
    public const string BUTTON_NEW_MAP = "New Map";
    /// <summary>
    /// Array order is creation order. Each button is appended as the last child of this transform,
    /// so the sibling order matches the order listed here.
    /// </summary>
    private static string[] ITEMS_MAIN = new string[]
    {
        BUTTON_EXIT_GAME,
        BUTTON_PLAY_GAME,
        BUTTON_EDIT_MAP,
        BUTTON_EDIT_SCENARIO,
        BUTTON_ABOUT
    };
    /// <summary>
    /// Labels must be distinct within any one array, because AddButtons uses Dictionary.Add, which
    /// throws on a duplicate key after the earlier buttons in the array have already been created.
    /// </summary>
    private static string[] ITEMS_SCENARIO_PLAYER = new string[]
    {
        BUTTON_EXIT_PLAY,
        BUTTON_PLAY_HOTSEAT,
        BUTTON_PLAY_LAN_MASTER,
        BUTTON_PLAY_LAN_CLIENT,
        BUTTON_PLAY_LAN_CLIENT_SYNC_WITH_MASTER,
        BUTTON_PLAY_ONLINE
    };

    /// <summary>
    /// Holds a single label, so the toolbar built from it shows only the network exit button.
    /// </summary>
    private static string[] ITEMS_SCENARIO_PLAYER_NETWORK = new string[]
    {
        BUTTON_EXIT_NETWORK
    };
    /// <summary>
    /// This array is used before a scenario is loaded. ITEMS_SCENARIO_EDITOR_LOADED below replaces
    /// it once a scenario is loaded.
    /// </summary>
    private static string[] ITEMS_SCENARIO_EDITOR = new string[]
    {
        BUTTON_EXIT_SCENARIO_EDITOR,
        BUTTON_SELECT_SCENARIO
    };
    private static string[] ITEMS_SCENARIO_EDITOR_LOADED = new string[]
    {
        BUTTON_CLOSE_SCENARIO,
        BUTTON_SAVE_SCENARIO
    };
    /// <summary>
    /// This array is chosen by EnableScenarioEditorSelectionMenu.
    /// </summary>
    private static string[] ITEMS_SCENARIO_EDITOR_SELECTION = new string[]
    {
        BUTTON_EXIT_SCENARIO_EDITOR,
        BUTTON_SAVE_SCENARIO
    };
    /// <summary>
    /// This array is shown by EnableWebServiceLoginMenu. ITEMS_WEB_SERVICE_LOGGED_IN below is shown
    /// by EnableWebServiceLoggedInMenu.
    /// </summary>
    private static string[] ITEMS_WEB_SERVICE_LOGIN = new string[]
    {
        BUTTON_EXIT_PLAY,
        BUTTON_REGISTER_NEW_USER,
        BUTTON_REMIND_PASSWORD,
        BUTTON_RESEND_VERIFICATION
    };
    private static string[] ITEMS_WEB_SERVICE_LOGGED_IN = new string[]
    {
        BUTTON_EXIT_PLAY,
        BUTTON_LOGOUT,
        BUTTON_CHANGE_PASSWORD,
        BUTTON_CREATE_MATCH,
        BUTTON_LIST_MY_MATCHES,
        BUTTON_LIST_NEW_MATCHES,
        BUTTON_LIST_MY_APPLICATIONS
    };
    /// <summary>
    /// This array is used when no map is loaded. EnableMapEditorLoadedMenu switches to
    /// ITEMS_MAP_EDITOR_LOADED.
    /// </summary>
    private static string[] ITEMS_MAP_EDITOR = new string[]
    {
        BUTTON_EXIT_MAP_EDITOR,
        BUTTON_LOAD_MAP,
        BUTTON_NEW_MAP
    };
    private static string[] ITEMS_MAP_EDITOR_LOADED = new string[]
    {
        BUTTON_EXIT_MAP_EDITOR,
        BUTTON_CLOSE_MAP,
        BUTTON_SAVE_MAP,
        BUTTON_SAVE_MAP_AS
    };
    /// <summary>
    /// The phase arrays come in attacker/defender pairs, and the matching Enable...Menu method
    /// picks one by comparing its actor argument with the scenario's attacker. Each currently lists
    /// the same eight in-match labels, so the attacker and defender variants can be edited
    /// independently.
    /// </summary>
    private static string[] BUTTONS_PHASE_SETUP_ATTACKER = new string[]
    {
        BUTTON_EXIT_PLAY,
        BUTTON_SAVE_MATCH,
        BUTTON_SAVE_MATCH_AS,
        BUTTON_READ_LOG,
        BUTTON_WRITE_LOG,
        BUTTON_STOP_LOG,
        BUTTON_SWITCH_PLAYER,
        BUTTON_RECONNECT
    };
    private static string[] BUTTONS_PHASE_SETUP_DEFENDER = new string[]
    {
        BUTTON_EXIT_PLAY,
        BUTTON_SAVE_MATCH,
        BUTTON_SAVE_MATCH_AS,
        BUTTON_READ_LOG,
        BUTTON_WRITE_LOG,
        BUTTON_STOP_LOG,
        BUTTON_SWITCH_PLAYER,
        BUTTON_RECONNECT
    };
    private static string[] BUTTONS_PHASE_RALLY_ATTACKER = new string[]
    {
        BUTTON_EXIT_PLAY,
        BUTTON_SAVE_MATCH,
        BUTTON_SAVE_MATCH_AS,
        BUTTON_READ_LOG,
        BUTTON_WRITE_LOG,
        BUTTON_STOP_LOG,
        BUTTON_SWITCH_PLAYER,
        BUTTON_RECONNECT
    };
    private static string[] BUTTONS_PHASE_RALLY_DEFENDER = new string[]
    {
        BUTTON_EXIT_PLAY,
        BUTTON_SAVE_MATCH,
        BUTTON_SAVE_MATCH_AS,
        BUTTON_READ_LOG,
        BUTTON_WRITE_LOG,
        BUTTON_STOP_LOG,
        BUTTON_SWITCH_PLAYER,
        BUTTON_RECONNECT
    };
    private static string[] BUTTONS_PHASE_PREP_FIRE_ATTACKER = new string[]
    {
        BUTTON_EXIT_PLAY,
        BUTTON_SAVE_MATCH,
        BUTTON_SAVE_MATCH_AS,
        BUTTON_READ_LOG,
        BUTTON_WRITE_LOG,
        BUTTON_STOP_LOG,
        BUTTON_SWITCH_PLAYER,
        BUTTON_RECONNECT
    };
    private static string[] BUTTONS_PHASE_PREP_FIRE_DEFENDER = new string[]
    {
        BUTTON_EXIT_PLAY,
        BUTTON_SAVE_MATCH,
        BUTTON_SAVE_MATCH_AS,
        BUTTON_READ_LOG,
        BUTTON_WRITE_LOG,
        BUTTON_STOP_LOG,
        BUTTON_SWITCH_PLAYER,
        BUTTON_RECONNECT
    };
    private static string[] BUTTONS_PHASE_MOVEMENT_ATTACKER = new string[]
    {
        BUTTON_EXIT_PLAY,
        BUTTON_SAVE_MATCH,
        BUTTON_SAVE_MATCH_AS,
        BUTTON_READ_LOG,
        BUTTON_WRITE_LOG,
        BUTTON_STOP_LOG,
        BUTTON_SWITCH_PLAYER,
        BUTTON_RECONNECT
    };
    private static string[] BUTTONS_PHASE_MOVEMENT_DEFENDER = new string[]
    {
        BUTTON_EXIT_PLAY,
        BUTTON_SAVE_MATCH,
        BUTTON_SAVE_MATCH_AS,
        BUTTON_READ_LOG,
        BUTTON_WRITE_LOG,
        BUTTON_STOP_LOG,
        BUTTON_SWITCH_PLAYER,
        BUTTON_RECONNECT
    };
    private static string[] BUTTONS_PHASE_DEFENSIVE_FIRE_ATTACKER = new string[]
    {
        BUTTON_EXIT_PLAY,
        BUTTON_SAVE_MATCH,
        BUTTON_SAVE_MATCH_AS,
        BUTTON_READ_LOG,
        BUTTON_WRITE_LOG,
        BUTTON_STOP_LOG,
        BUTTON_SWITCH_PLAYER,
        BUTTON_RECONNECT
    };
    private static string[] BUTTONS_PHASE_DEFENSIVE_FIRE_DEFENDER = new string[]
    {
        BUTTON_EXIT_PLAY,
        BUTTON_SAVE_MATCH,
        BUTTON_SAVE_MATCH_AS,
        BUTTON_READ_LOG,
        BUTTON_WRITE_LOG,
        BUTTON_STOP_LOG,
        BUTTON_SWITCH_PLAYER,
        BUTTON_RECONNECT
    };
    private static string[] BUTTONS_PHASE_ADVANCING_FIRE_ATTACKER = new string[]
    {
        BUTTON_EXIT_PLAY,
        BUTTON_SAVE_MATCH,
        BUTTON_SAVE_MATCH_AS,
        BUTTON_READ_LOG,
        BUTTON_WRITE_LOG,
        BUTTON_STOP_LOG,
        BUTTON_SWITCH_PLAYER,
        BUTTON_RECONNECT
    };
    private static string[] BUTTONS_PHASE_ADVANCING_FIRE_DEFENDER = new string[]
    {
        BUTTON_EXIT_PLAY,
        BUTTON_SAVE_MATCH,
        BUTTON_SAVE_MATCH_AS,
        BUTTON_READ_LOG,
        BUTTON_WRITE_LOG,
        BUTTON_STOP_LOG,
        BUTTON_SWITCH_PLAYER,
        BUTTON_RECONNECT
    };
    private static string[] BUTTONS_PHASE_ROUT_ATTACKER = new string[]
    {
        BUTTON_EXIT_PLAY,
        BUTTON_SAVE_MATCH,
        BUTTON_SAVE_MATCH_AS,
        BUTTON_READ_LOG,
        BUTTON_WRITE_LOG,
        BUTTON_STOP_LOG,
        BUTTON_SWITCH_PLAYER,
        BUTTON_RECONNECT
    };
    private static string[] BUTTONS_PHASE_ROUT_DEFENDER = new string[]
    {
        BUTTON_EXIT_PLAY,
        BUTTON_SAVE_MATCH,
        BUTTON_SAVE_MATCH_AS,
        BUTTON_READ_LOG,
        BUTTON_WRITE_LOG,
        BUTTON_STOP_LOG,
        BUTTON_SWITCH_PLAYER,
        BUTTON_RECONNECT
    };
    private static string[] BUTTONS_PHASE_ADVANCE_ATTACKER = new string[]
    {
        BUTTON_EXIT_PLAY,
        BUTTON_SAVE_MATCH,
        BUTTON_SAVE_MATCH_AS,
        BUTTON_READ_LOG,
        BUTTON_WRITE_LOG,
        BUTTON_STOP_LOG,
        BUTTON_SWITCH_PLAYER,
        BUTTON_RECONNECT
    };
    private static string[] BUTTONS_PHASE_ADVANCE_DEFENDER = new string[]
    {
        BUTTON_EXIT_PLAY,
        BUTTON_SAVE_MATCH,
        BUTTON_SAVE_MATCH_AS,
        BUTTON_READ_LOG,
        BUTTON_WRITE_LOG,
        BUTTON_STOP_LOG,
        BUTTON_SWITCH_PLAYER,
        BUTTON_RECONNECT
    };

    /// <summary>
    /// The close-combat pair is selected by EnableScenarioCloseCombatMenu, the same way as the
    /// other phases.
    /// </summary>
    private static string[] BUTTONS_PHASE_CLOSE_COMBAT_ATTACKER = new string[]
    {
        BUTTON_EXIT_PLAY,
        BUTTON_SAVE_MATCH,
        BUTTON_SAVE_MATCH_AS,
        BUTTON_READ_LOG,
        BUTTON_WRITE_LOG,
        BUTTON_STOP_LOG,
        BUTTON_SWITCH_PLAYER,
        BUTTON_RECONNECT
    };

    private static string[] BUTTONS_PHASE_CLOSE_COMBAT_DEFENDER = new string[]
    {
        BUTTON_EXIT_PLAY,
        BUTTON_SAVE_MATCH,
        BUTTON_SAVE_MATCH_AS,
        BUTTON_READ_LOG,
        BUTTON_WRITE_LOG,
        BUTTON_STOP_LOG,
        BUTTON_SWITCH_PLAYER,
        BUTTON_RECONNECT
    };
    /// <summary>
    /// The tooltip Image and its Text are looked up once in Awake and reused by every tooltip call.
    /// </summary>
    private Image tooltip;
    private Text tooltipText;
    private Image backgroundImage;
    private GameObject spacer;
    /// <summary>
    /// Maps each label to its live Button. It holds only the buttons from the latest AddButtons
    /// call, and it stays null until SetGameBarInput runs.
    /// </summary>
    private Dictionary<string, Button> buttons;

    #region MonoBehaviour Methods

    /// <summary>
    /// GameObject.Find resolves the path from the root and only finds active objects. If
    /// "Canvas/Tooltip" is missing or inactive, the GetComponent call throws.
    /// GetComponentInChildren checks the tooltip object itself before its children.
    /// </summary>
    private void Awake()
    {
        tooltip = GameObject.Find("Canvas/Tooltip").GetComponent<Image>();
        tooltipText = tooltip.gameObject.GetComponentInChildren<Text>();
    }

    #endregion

    /// <summary>
    /// Call this once before any Enable...Menu. A later call replaces the dictionary with an empty
    /// one, so buttons made earlier stay in the scene but are no longer tracked or removed by
    /// RemoveButtons.
    /// </summary>
    public void SetGameBarInput(GameBarInput gI)
    {
        gameBarInput = gI;
        buttons = new Dictionary<string, Button>();
    }

    public void EnableMainMenu()
    {
        AddButtons(ITEMS_MAIN);
    }

    public void EnableScenarioPlayerMenu()
    {
        AddButtons(ITEMS_SCENARIO_PLAYER);
    }

    /// <summary>
    /// Shows the login labels. AddButtons replaces any toolbar already present.
    /// </summary>
    public void EnableWebServiceLoginMenu(string confirmation)
    {
        AddButtons(ITEMS_WEB_SERVICE_LOGIN);
    }

    public void EnableWebServiceLoggedInMenu(string confirmation)
    {
        AddButtons(ITEMS_WEB_SERVICE_LOGGED_IN);
    }

    public void EnableScenarioEditorMenu()
    {
        AddButtons(ITEMS_SCENARIO_EDITOR);
    }

    public void EnableScenarioEditorLoadedMenu()
    {
        AddButtons(ITEMS_SCENARIO_EDITOR_LOADED);
    }

    public void EnableScenarioPlayerNetworkMenu()
    {
        AddButtons(ITEMS_SCENARIO_PLAYER_NETWORK);
    }

    /// <summary>
    /// The actor test uses C# string equality, which compares values. Any actor that does not match
    /// the attacker, including null, takes the defender branch. In both branches AddButtons runs
    /// first, so the dictionary already holds the new buttons when the eight labels are sent to
    /// vM.Display with the "DisableButton" request.
    /// </summary>
    public void EnableScenarioSetupMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(BUTTONS_PHASE_SETUP_ATTACKER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
            vM.Display("DisableButton", BUTTON_READ_LOG);
            vM.Display("DisableButton", BUTTON_WRITE_LOG);
            vM.Display("DisableButton", BUTTON_STOP_LOG);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH_AS);
            vM.Display("DisableButton", BUTTON_RECONNECT);
        }
        else
        {
            AddButtons(BUTTONS_PHASE_SETUP_DEFENDER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
            vM.Display("DisableButton", BUTTON_READ_LOG);
            vM.Display("DisableButton", BUTTON_WRITE_LOG);
            vM.Display("DisableButton", BUTTON_STOP_LOG);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH_AS);
            vM.Display("DisableButton", BUTTON_RECONNECT);
        }
    }

    /// <summary>
    /// This method tests the actor and sends the eight "DisableButton" requests the same way as the
    /// setup phase, choosing between the rally attacker and defender arrays.
    /// </summary>
    public void EnableScenarioRallyMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(BUTTONS_PHASE_RALLY_ATTACKER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
            vM.Display("DisableButton", BUTTON_READ_LOG);
            vM.Display("DisableButton", BUTTON_WRITE_LOG);
            vM.Display("DisableButton", BUTTON_STOP_LOG);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH_AS);
            vM.Display("DisableButton", BUTTON_RECONNECT);
        }
        else
        {
            AddButtons(BUTTONS_PHASE_RALLY_DEFENDER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
            vM.Display("DisableButton", BUTTON_READ_LOG);
            vM.Display("DisableButton", BUTTON_WRITE_LOG);
            vM.Display("DisableButton", BUTTON_STOP_LOG);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH_AS);
            vM.Display("DisableButton", BUTTON_RECONNECT);
        }
    }

    /// <summary>
    /// The prep fire phase follows the same pattern. Adding a label to one of its arrays without a
    /// matching Display call leaves that button outside the request list.
    /// </summary>
    public void EnableScenarioPrepFireMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(BUTTONS_PHASE_PREP_FIRE_ATTACKER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
            vM.Display("DisableButton", BUTTON_READ_LOG);
            vM.Display("DisableButton", BUTTON_WRITE_LOG);
            vM.Display("DisableButton", BUTTON_STOP_LOG);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH_AS);
            vM.Display("DisableButton", BUTTON_RECONNECT);
        }
        else
        {
            AddButtons(BUTTONS_PHASE_PREP_FIRE_DEFENDER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
            vM.Display("DisableButton", BUTTON_READ_LOG);
            vM.Display("DisableButton", BUTTON_WRITE_LOG);
            vM.Display("DisableButton", BUTTON_STOP_LOG);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH_AS);
            vM.Display("DisableButton", BUTTON_RECONNECT);
        }
    }

    /// <summary>
    /// The movement phase uses the same attacker comparison and the same order: build first, then
    /// send the eight requests.
    /// </summary>
    public void EnableScenarioMovementMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(BUTTONS_PHASE_MOVEMENT_ATTACKER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
            vM.Display("DisableButton", BUTTON_READ_LOG);
            vM.Display("DisableButton", BUTTON_WRITE_LOG);
            vM.Display("DisableButton", BUTTON_STOP_LOG);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH_AS);
            vM.Display("DisableButton", BUTTON_RECONNECT);
        }
        else
        {
            AddButtons(BUTTONS_PHASE_MOVEMENT_DEFENDER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
            vM.Display("DisableButton", BUTTON_READ_LOG);
            vM.Display("DisableButton", BUTTON_WRITE_LOG);
            vM.Display("DisableButton", BUTTON_STOP_LOG);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH_AS);
            vM.Display("DisableButton", BUTTON_RECONNECT);
        }
    }

    /// <summary>
    /// For the defensive fire phase, the attacker and defender arrays are chosen by actor, and the
    /// eight Display requests are the same in both branches.
    /// </summary>
    public void EnableScenarioDefensiveFireMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(BUTTONS_PHASE_DEFENSIVE_FIRE_ATTACKER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
            vM.Display("DisableButton", BUTTON_READ_LOG);
            vM.Display("DisableButton", BUTTON_WRITE_LOG);
            vM.Display("DisableButton", BUTTON_STOP_LOG);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH_AS);
            vM.Display("DisableButton", BUTTON_RECONNECT);
        }
        else
        {
            AddButtons(BUTTONS_PHASE_DEFENSIVE_FIRE_DEFENDER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
            vM.Display("DisableButton", BUTTON_READ_LOG);
            vM.Display("DisableButton", BUTTON_WRITE_LOG);
            vM.Display("DisableButton", BUTTON_STOP_LOG);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH_AS);
            vM.Display("DisableButton", BUTTON_RECONNECT);
        }
    }

    /// <summary>
    /// The advancing fire phase uses the same actor test and the same request sequence as the setup
    /// phase.
    /// </summary>
    public void EnableScenarioAdvancingFireMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(BUTTONS_PHASE_ADVANCING_FIRE_ATTACKER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
            vM.Display("DisableButton", BUTTON_READ_LOG);
            vM.Display("DisableButton", BUTTON_WRITE_LOG);
            vM.Display("DisableButton", BUTTON_STOP_LOG);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH_AS);
            vM.Display("DisableButton", BUTTON_RECONNECT);
        }
        else
        {
            AddButtons(BUTTONS_PHASE_ADVANCING_FIRE_DEFENDER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
            vM.Display("DisableButton", BUTTON_READ_LOG);
            vM.Display("DisableButton", BUTTON_WRITE_LOG);
            vM.Display("DisableButton", BUTTON_STOP_LOG);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH_AS);
            vM.Display("DisableButton", BUTTON_RECONNECT);
        }
    }

    /// <summary>
    /// The rout phase follows the same pattern. A null actor falls to the defender branch.
    /// </summary>
    public void EnableScenarioRoutMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(BUTTONS_PHASE_ROUT_ATTACKER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
            vM.Display("DisableButton", BUTTON_READ_LOG);
            vM.Display("DisableButton", BUTTON_WRITE_LOG);
            vM.Display("DisableButton", BUTTON_STOP_LOG);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH_AS);
            vM.Display("DisableButton", BUTTON_RECONNECT);
        }
        else
        {
            AddButtons(BUTTONS_PHASE_ROUT_DEFENDER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
            vM.Display("DisableButton", BUTTON_READ_LOG);
            vM.Display("DisableButton", BUTTON_WRITE_LOG);
            vM.Display("DisableButton", BUTTON_STOP_LOG);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH_AS);
            vM.Display("DisableButton", BUTTON_RECONNECT);
        }
    }

    /// <summary>
    /// The advance phase builds its chosen array, then sends the eight "DisableButton" requests.
    /// </summary>
    public void EnableScenarioAdvanceMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(BUTTONS_PHASE_ADVANCE_ATTACKER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
            vM.Display("DisableButton", BUTTON_READ_LOG);
            vM.Display("DisableButton", BUTTON_WRITE_LOG);
            vM.Display("DisableButton", BUTTON_STOP_LOG);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH_AS);
            vM.Display("DisableButton", BUTTON_RECONNECT);
        }
        else
        {
            AddButtons(BUTTONS_PHASE_ADVANCE_DEFENDER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
            vM.Display("DisableButton", BUTTON_READ_LOG);
            vM.Display("DisableButton", BUTTON_WRITE_LOG);
            vM.Display("DisableButton", BUTTON_STOP_LOG);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH_AS);
            vM.Display("DisableButton", BUTTON_RECONNECT);
        }
    }

    /// <summary>
    /// The close combat phase repeats the same actor comparison, then builds its array and sends
    /// the same eight requests.
    /// </summary>
    public void EnableScenarioCloseCombatMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(BUTTONS_PHASE_CLOSE_COMBAT_ATTACKER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
            vM.Display("DisableButton", BUTTON_READ_LOG);
            vM.Display("DisableButton", BUTTON_WRITE_LOG);
            vM.Display("DisableButton", BUTTON_STOP_LOG);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH_AS);
            vM.Display("DisableButton", BUTTON_RECONNECT);
        }
        else
        {
            AddButtons(BUTTONS_PHASE_CLOSE_COMBAT_DEFENDER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
            vM.Display("DisableButton", BUTTON_READ_LOG);
            vM.Display("DisableButton", BUTTON_WRITE_LOG);
            vM.Display("DisableButton", BUTTON_STOP_LOG);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH);
            vM.Display("DisableButton", BUTTON_SAVE_MATCH_AS);
            vM.Display("DisableButton", BUTTON_RECONNECT);
        }
    }

    public void EnableScenarioEditorSelectionMenu()
    {
        AddButtons(ITEMS_SCENARIO_EDITOR_SELECTION);
    }

    public void EnableMapEditorMenu()
    {
        AddButtons(ITEMS_MAP_EDITOR);
    }

    /// <summary>
    /// The Save Map label is sent with "DisableButton" only when fileNameMapLoaded equals
    /// string.Empty. Save Map As stays enabled either way. A null file name does not equal
    /// string.Empty, so it skips this branch.
    /// </summary>
    public void EnableMapEditorLoadedMenu()
    {
        AddButtons(ITEMS_MAP_EDITOR_LOADED);
        if (vM.game.ww2t.mapEditor.fileNameMapLoaded == string.Empty)
        {
            vM.Display("DisableButton", GameBarView.BUTTON_SAVE_MAP);
        }
    }

    /// <summary>
    /// This method gets the toolbar by clearing the old buttons first, then building one button per
    /// label in array order. For example, ITEMS_SCENARIO_EDITOR yields two buttons keyed "Exit
    /// Scenario Editor" and "Load Scenario".
    /// </summary>
    private void AddButtons(string[] items)
    {
        RemoveButtons();

        foreach (string item in items)
        {
            // The object returned here must carry a Button, a child Text and a ButtonEventHandler.
            // Otherwise one of the GetComponent calls below returns null and the next member
            // access throws.
            GameObject button = vM.game.CreateButton();
            Button b = button.GetComponent<Button>();
            // The button is registered before it is parented or labeled. A duplicate label throws
            // here, leaving that new object unparented and the earlier ones in place.
            buttons.Add(item, b);
            // Passing false keeps the button's local position, rotation and scale instead of
            // preserving its world placement, so it sits in this bar the way it was authored.
            button.transform.SetParent(this.transform, false);
            button.GetComponentInChildren<Text>().text = item;
            // Each lambda captures its own copy of the label, so clicking any button reports that
            // button's text rather than the last one in the loop.
            string clickReason = item;
            b.onClick.AddListener(() => { gameBarInput.Clicked(clickReason); });
            // The handler is given the same receiver and label as the click listener, so both
            // paths report the same label string.
            button.GetComponent<ButtonEventHandler>().Initialize(gameBarInput, item);
        }
    }

    /// <summary>
    /// This throws if SetGameBarInput has not created the dictionary yet.
    /// </summary>
    private void RemoveButtons()
    {
        foreach (KeyValuePair<string, Button> entry in buttons)
        {
            // Unity's Destroy is deferred until the end of the current frame, so the old buttons
            // can still appear for that frame. The dictionary is cleared right away, so later
            // lookups see only the new set.
            Destroy(entry.Value.gameObject);
        }

        // Clearing happens after the loop because changing a Dictionary while enumerating it
        // throws.
        buttons.Clear();
    }

    /// <summary>
    /// An unknown label is ignored. Setting interactable to false greys the button and stops its
    /// onClick from firing.
    /// </summary>
    public void DisableButton(string item)
    {
        if (buttons.ContainsKey(item))
        {
            buttons[item].interactable = false;
        }
    }

    /// <summary>
    /// Like DisableButton, an unknown label is ignored. Re-enabling restores clicks, and the
    /// listener added in AddButtons is still attached.
    /// </summary>
    public void EnableButton(string item)
    {
        if (buttons.ContainsKey(item))
        {
            buttons[item].interactable = true;
        }
    }

    /// <summary>
    /// For an unknown label nothing changes, including the tooltip's current visibility and text.
    /// </summary>
    public void ShowToolBarTooltip(string text, string item)
    {
        if (buttons.ContainsKey(item))
        {
            // GetWorldCorners fills the array as bottom-left, top-left, top-right, bottom-right.
            // Index 2 is therefore the button's top-right corner, and the tooltip's own pivot
            // decides how it sits against that point.
            Vector3[] toolBarItemCorners = new Vector3[4];
            buttons[item].GetComponent<RectTransform>().GetWorldCorners(toolBarItemCorners);
            tooltip.GetComponent<RectTransform>().position = toolBarItemCorners[2];
            // Only the Image component is enabled. The tooltip GameObject is assumed to be active
            // already, as it had to be for Find in Awake.
            tooltip.enabled = true;
            tooltipText.text = text;
        }
    }

    /// <summary>
    /// This hides the Image and empties the Text, so no stray text stays visible while the tooltip
    /// object remains active.
    /// </summary>
    public void HideTooltip()
    {
        tooltip.enabled = false;
        tooltipText.text = string.Empty;
    }

    /// <summary>
    /// This overload can run only as a coroutine started with StartCoroutine. WaitForSeconds uses
    /// scaled time, so a timeScale of zero holds the tooltip on screen.
    /// </summary>
    private IEnumerator HideTooltip(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        tooltip.enabled = false;
        tooltipText.text = string.Empty;
    }

    private void AddSpacer()
    {
    }

    /// <summary>
    /// These overrides give AbstractView's Log empty bodies, so anything logged to this view is
    /// dropped.
    /// </summary>
    public override void Log(string output)
    {
    }

    public override void Log(string output, int logType)
    {
    }
}
