/*
 * Builds the in-game toolbar. Each Enable...Menu method picks one fixed list of labels for the
 * current phase, event or editor mode, and AddButtons replaces the buttons on display with fresh
 * ones from vM.game.CreateButton, parented under this object in list order. Each button is stored
 * in the buttons dictionary under its label, and the same label is the identifier handed to
 * ToolBarInput on a click, so the constant text is both caption and command key. Most menus then
 * send a "DisableButton" request through vM.Display for the buttons they added. DisableButton,
 * EnableButton and ShowToolBarTooltip look buttons up by label and ignore any label not in the
 * current menu. SetToolBarInput must run before any menu is built, because it creates the
 * dictionary that AddButtons and RemoveButtons use.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// vM is not declared in this class, so it comes from the base class. Every menu method reaches the
/// scenario, the button factory and Display routing through it, so it must be set before any of
/// them runs.
/// </summary>
public class ToolBarView : AbstractView
{
    /// <summary>
    /// Each constant is both the caption shown on a button and the key it is stored and reported
    /// under. The exact text identifies the button, including spaces and the \n that breaks the
    /// caption onto two lines, so two constants with equal text would collide in the buttons
    /// dictionary if one menu used both.
    /// </summary>
    public const string BUTTON_PASS= "Pass";
    /// <summary>
    /// Offered only in hotseat play, where both players share one screen, so the side that is not
    /// acting can pass from the same toolbar.
    /// </summary>
    public const string BUTTON_PASS_OTHER_PLAYER = "Pass other Player";
    public const string BUTTON_END_PHASE= "End Phase";
    public const string BUTTON_CAPITULATE = "Capitulate";
    public const string BUTTON_SETUP_CREST= "Setup in\nCrest position";
    public const string BUTTON_SETUP_ENTRENCHED= "Setup \nEntrenched";
    public const string BUTTON_SETUP_HIDDEN = "(Un-)Hide Unit";
    public const string BUTTON_SETUP_UNIT = "Setup Unit";
    /// <summary>
    /// The space after the line break belongs to the key. Code that matches on this button has to
    /// use the constant, because retyping the visible caption would miss it; the same holds for the
    /// recover and transfer labels below.
    /// </summary>
    public const string BUTTON_SETUP_ASSIGN_SW = "Setup Assign\n Weapon";
    public const string BUTTON_CONCEAL_UNIT = "(Un-)Conceal\nUnit";
    public const string BUTTON_CREATE_DUMMY_UNIT = "Create\nDummy Unit";
    public const string BUTTON_REMOVE_DUMMY_UNIT= "Remove\nDummy Unit";
    public const string BUTTON_PLACE_TRENCH= "Place Trench";
    public const string BUTTON_REMOVE_TRENCH = "Remove Trench";
    public const string BUTTON_COMMIT_SETUP = "Commit Setup";
    public const string BUTTON_END_INSPECTION = "End Inspection";
    public const string BUTTON_PLACE_SNIPER = "Place Sniper";
    public const string BUTTON_COMMIT_SNIPER_PLACEMENT = "Commit Sniper";
    public const string BUTTON_CLAIM_WA = "Use\nWall Advantage";
    public const string BUTTON_FORFEIT_WA = "Give Up\nWall Advantage";
    public const string BUTTON_CHANGE_AMMO = "Change Ammo &\nTarget Type";
    public const string BUTTON_MOVE = "Move";
    public const string BUTTON_DIG_FOXHOLE = "Dig Foxhole";
    public const string BUTTON_DECLARE_ENTRENCH = "Declare\nEntrenchment Move";
    public const string BUTTON_ASSAULT_MOVE = "Declare\nAssault Move";
    public const string BUTTON_BYPASS = "Bypass";
    public const string BUTTON_DOUBLE_TIME = "Declare\nDouble Time";
    public const string BUTTON_CREST = "Declare\nCrest Move";
    public const string BUTTON_DROP_WEAPON = "Drop Weapon";
    public const string BUTTON_PLACE_DC = "Place\nDemolition Charge";
    public const string BUTTON_THROW_DC = "Throw\nDemolition Charge";
    public const string BUTTON_RECOVER_WEAPON = "Recover\n Weapon";
    public const string BUTTON_TRANSFER_WEAPON = "Transfer\n Weapon";
    public const string BUTTON_REPAIR_SW = "Repair\nSupport Weapon";
    public const string BUTTON_SEARCH = "Search";
    public const string BUTTON_PERFORM_SEARCH = "Perform Search";
    public const string BUTTON_MOP_UP = "Mop Up\nBuilding";
    public const string BUTTON_SELF_RALLY= "Self Rally";
    public const string BUTTON_DEPLOY_SQUAD= "Deploy Squad";
    public const string BUTTON_RECOMBINE_HALF_SQUAD= "Recombine\nHalf Squad";
    public const string BUTTON_RALLY= "Rally";
    public const string BUTTON_PREP_FIRE= "Prep Fire";
    public const string BUTTON_ROUT= "Rout";
    public const string BUTTON_LOW_CRAWL = "Crawl";
    public const string BUTTON_VOLUNTARY_BREAK= "Break";
    public const string BUTTON_END_ROUT = "End Rout\nof Unit";
    public const string BUTTON_ADVANCE_FIRE = "Advance Fire";
    public const string BUTTON_RESOLVE_PLACED_DC = "Resolve Placed\nDemolition Charge";
    public const string BUTTON_OPPORTUNITY_FIRE= "Opportunity Fire";
    public const string BUTTON_DEFENSIVE_FIRST_FIRE= "Defensive\nFirst Fire";
    public const string BUTTON_DEFENSIVE_FIRST_FIRE_WITH_FIRE_LANE = "Declare\nFire Lane";
    public const string BUTTON_FINAL_FIRE= "Final Fire";
    public const string BUTTON_ADVANCE= "Advance";
    public const string BUTTON_CLOSE_COMBAT= "Commit\nClose Combat";
    public const string BUTTON_LOCK_SMC = "Lock Leader";
    public const string BUTTON_WITHDRAW_FROM_MELEE = "Withdraw\nfrom Melee";
    public const string BUTTON_WITHDRAW_FROM_AMBUSH = "Withdraw\nfrom Ambush";
    public const string BUTTON_DONT_WITHDRAW_FROM_AMBUSH = "Don't Withdraw\nfrom Ambush";
    public const string BUTTON_REVEAL_UNIT = "Reveal Unit";
    public const string BUTTON_DONT_REVEAL_UNIT = "Skip Reveal";
    /// <summary>
    /// Together with the next three constants, these are the controls of the covered-arc event
    /// menu, ITEMS_EVENT_SET_SW_CA, which ends with the commit button.
    /// </summary>
    public const string BUTTON_TURN_CA_CW = "Turn CA ->";
    public const string BUTTON_TURN_CA_CCW = "Turn CA <-";
    public const string BUTTON_TURN_CA_UP = "Aim Stairwell up";
    public const string BUTTON_TURN_CA_DOWN = "Aim Stairwell down";
    public const string BUTTON_COMMIT_CA = "Commit\nCovered Arc";
    public const string BUTTON_CHANGE_CA = "Change\nCovered Arc";
    public const string BUTTON_SETUP_CHANGE_CA = "Change Gun\nCovered Arc";
    public const string BUTTON_PUSH_GUN = "Push Gun";
    public const string BUTTON_ABANDON_SW = "Abandon\nSupport Weapon";
    public const string BUTTON_PLACE_SMOKE = "Place Smoke";
    public const string BUTTON_DISASSEMBLE_SW = "Disassemble\nSupport Weapon";
    public const string BUTTON_REASSEMBLE_SW = "Reassemble\nSupport Weapon";
    public const string BUTTON_FORFEIT_SNIPER = "Forfeit & Place\nSniper";
    public const string BUTTON_TARGET_SNIPER = "Target Sniper";
    public const string BUTTON_CHECK_SNIPER= "Check Sniper";
    public const string BUTTON_DONT_CHECK_SNIPER = "Skip Check";
    public const string BUTTON_DASH = "Street Dash";
    public const string BUTTON_ACCEPT_CAPITULATION= "Accept Capitulation";
    public const string BUTTON_DONT_ACCEPT_CAPITULATION = "Don't accept Capitulation";
    public const string BUTTON_FOLLOW_TARGET = "Follow Target";
    public const string BUTTON_KEEP_TARGET= "Keep current Target";
    public const string BUTTON_NAME_UNIT = "Name Unit";
    public const string BUTTON_REMOVE_COUNTER= "Remove Counter";
    public const string BUTTON_ADD_UNIT= "Add Unit";
    public const string BUTTON_ASSIGN_SW= "Assign SW";
    public const string BUTTON_TEST_LOS = "Test LOS";
    public const string BUTTON_ADD_STONE_BUILDING = "Add Stone Building";
    public const string BUTTON_ADD_WOOD_BUILDING = "Add Wood Building";
    public const string BUTTON_ADD_FACTORY_BUILDING = "Add Factory Building";
    public const string BUTTON_ADD_ROWHOUSE_BUILDING = "Add Rowhouse Building";
    public const string BUTTON_ADD_BUILDING_STORY= "Add Building Story";
    public const string BUTTON_REMOVE_BUILDING_STORY = "Remove Building Story";
    public const string BUTTON_ADD_STAIRWELL= "Add Stairwell";
    public const string BUTTON_REMOVE_STAIRWELL = "Remove Stairwell";
    public const string BUTTON_ADD_ROAD = "Add Road";
    public const string BUTTON_ADD_BRIDGE = "Add Bridge";
    public const string BUTTON_ADD_GULLY = "Add Gully";
    public const string BUTTON_ADD_ORCHARD= "Add Orchard";
    public const string BUTTON_ADD_GRAIN = "Add Grain";
    public const string BUTTON_ADD_WOOD = "Add Wood";
    public const string BUTTON_ADD_HEDGE = "Add Hedge";
    public const string BUTTON_ADD_WALL = "Add Wall";
    public const string BUTTON_RUBBLE_LOCATION_STONE = "Rubble Location\nStone";
    public const string BUTTON_RUBBLE_LOCATION_WOOD = "Rubble Location\nWood";
    public const string BUTTON_REMOVE_TERRAIN = "Remove Terrain";
    public const string BUTTON_ADD_SETUP_AREA = "Add Setup Area";
    public const string BUTTON_REMOVE_SETUP_AREA = "Remove Setup Area";
    public const string BUTTON_ASSIGN_SETUP_CONDITION = "Assign Setup Cond";

    /// <summary>
    /// Receives every click and is handed to each button's ButtonEventHandler. The click lambdas
    /// read this field when the click happens, not when the button is created, so reassigning it
    /// redirects clicks on buttons that already exist.
    /// </summary>
    ToolBarInput toolBarInput;
    /// <summary>
    /// Found by hierarchy path in Awake. ShowToolBarTooltip turns this Image component on and moves
    /// it next to a button.
    /// </summary>
    Image tooltip;
    /// <summary>
    /// The first Text found on or under the tooltip object; ShowToolBarTooltip writes the tooltip
    /// message into it.
    /// </summary>
    Text tooltipText;

    /// <summary>
    /// Maps each label of the menu currently shown to its Button. AddButtons clears it first, so it
    /// only ever holds one menu. It stays null until SetToolBarInput runs, and any menu, remove or
    /// lookup call made before that throws.
    /// </summary>
    Dictionary<string, Button> buttons;
    InputManager inputManager;

    /// <summary>
    /// Each array is one menu, in the sibling order the buttons get under this object. In setup, as
    /// in several other phases, the attacker and defender lists are identical, so the actor check
    /// only picks between equal contents.
    /// </summary>
    static string[] ITEMS_SCENARIO_SETUP_PHASE_ATTACKER = new string[]
        {
            BUTTON_END_PHASE
        };
    static string[] ITEMS_SCENARIO_SETUP_PHASE_DEFENDER = new string[]
        {
            BUTTON_END_PHASE
        };
    /// <summary>
    /// Differs from the defender's rally list by the deploy-squad, setup-unit and
    /// setup-assign-weapon buttons. EnableScenarioRallyMenu requests a disable for every entry
    /// except Capitulate, which is left as created.
    /// </summary>
    static string[] ITEMS_SCENARIO_RALLY_PHASE_ATTACKER = new string[]
    {
            BUTTON_RECOVER_WEAPON,
            BUTTON_TRANSFER_WEAPON,
            BUTTON_REPAIR_SW,
            BUTTON_SELF_RALLY,
            BUTTON_RALLY,
            BUTTON_DEPLOY_SQUAD,
            BUTTON_RECOMBINE_HALF_SQUAD,
            BUTTON_SETUP_UNIT,
            BUTTON_SETUP_ASSIGN_SW,
            BUTTON_CLAIM_WA,
            BUTTON_FORFEIT_WA,
            BUTTON_NAME_UNIT,
            BUTTON_CAPITULATE,
            BUTTON_END_PHASE
    };
    static string[] ITEMS_SCENARIO_RALLY_PHASE_DEFENDER = new string[]
    {
            BUTTON_RECOVER_WEAPON,
            BUTTON_TRANSFER_WEAPON,
            BUTTON_REPAIR_SW,
            BUTTON_SELF_RALLY,
            BUTTON_RALLY,
            BUTTON_RECOMBINE_HALF_SQUAD,
            BUTTON_CLAIM_WA,
            BUTTON_FORFEIT_WA,
            BUTTON_NAME_UNIT,
            BUTTON_CAPITULATE,
            BUTTON_END_PHASE
    };
    /// <summary>
    /// The trailing comma after the last entry is allowed in C# and adds no element; the defensive
    /// fire list below uses it as well.
    /// </summary>
    static string[] ITEMS_SCENARIO_PREPFIRE_PHASE_ATTACKER = new string[]
    {
            BUTTON_PREP_FIRE,
            BUTTON_OPPORTUNITY_FIRE,
            BUTTON_THROW_DC,
            BUTTON_MOP_UP,
            BUTTON_DISASSEMBLE_SW,
            BUTTON_REASSEMBLE_SW,
            BUTTON_CHANGE_CA,
            BUTTON_CHANGE_AMMO,
            BUTTON_FORFEIT_WA,
            BUTTON_DIG_FOXHOLE,
            BUTTON_END_PHASE,
    };
    /// <summary>
    /// The side that is not acting in a phase usually gets only End Phase. Its menu method still
    /// sends a disable request for that button.
    /// </summary>
    static string[] ITEMS_SCENARIO_PREPFIRE_PHASE_DEFENDER = new string[]
    {
            BUTTON_END_PHASE
    };
    static string[] ITEMS_SCENARIO_MOVEMENT_PHASE_ATTACKER = new string[]
    {
            BUTTON_MOVE,
            BUTTON_BYPASS,
            BUTTON_DASH,
            BUTTON_ASSAULT_MOVE,
            BUTTON_DOUBLE_TIME,
            BUTTON_CREST,
            BUTTON_DECLARE_ENTRENCH,
            BUTTON_DROP_WEAPON,
            BUTTON_RECOVER_WEAPON,
            BUTTON_PLACE_DC,
            BUTTON_SEARCH,
            BUTTON_PLACE_SMOKE,
            BUTTON_CLAIM_WA,
            BUTTON_FORFEIT_WA,
            BUTTON_PUSH_GUN,
            BUTTON_END_PHASE
    };
    static string[] ITEMS_SCENARIO_MOVEMENT_PHASE_DEFENDER = new string[]
    {
            BUTTON_END_PHASE
    };
    static string[] ITEMS_SCENARIO_DEFENSIVE_FIRE_PHASE_ATTACKER = new string[]
    {
            BUTTON_END_PHASE
    };
    /// <summary>
    /// Defensive fire is the one scenario phase where the defender holds the long list and the
    /// attacker only End Phase.
    /// </summary>
    static string[] ITEMS_SCENARIO_DEFENSIVE_FIRE_PHASE_DEFENDER = new string[]
    {
            BUTTON_FINAL_FIRE,
            BUTTON_THROW_DC,
            BUTTON_DISASSEMBLE_SW,
            BUTTON_REASSEMBLE_SW,
            BUTTON_CHANGE_CA,
            BUTTON_CHANGE_AMMO,
            BUTTON_FORFEIT_WA,
            BUTTON_END_PHASE,
    };
    static string[] ITEMS_SCENARIO_ADVANCING_FIRE_PHASE_ATTACKER = new string[]
    {
            BUTTON_ADVANCE_FIRE,
            BUTTON_RESOLVE_PLACED_DC,
            BUTTON_THROW_DC,
            BUTTON_CHANGE_CA,
            BUTTON_CHANGE_AMMO,
            BUTTON_FORFEIT_WA,
            BUTTON_END_PHASE
    };
    static string[] ITEMS_SCENARIO_ADVANCING_FIRE_PHASE_DEFENDER = new string[]
    {
            BUTTON_END_PHASE
    };
    /// <summary>
    /// The rout phase gives both sides the same two buttons, and EnableScenarioRoutMenu handles
    /// both branches identically.
    /// </summary>
    static string[] ITEMS_SCENARIO_ROUT_PHASE_ATTACKER = new string[]
    {
            BUTTON_VOLUNTARY_BREAK,
            BUTTON_END_PHASE
    };
    static string[] ITEMS_SCENARIO_ROUT_PHASE_DEFENDER = new string[]
    {
            BUTTON_VOLUNTARY_BREAK,
            BUTTON_END_PHASE
    };
    static string[] ITEMS_SCENARIO_ADVANCE_PHASE_ATTACKER = new string[]
    {
            BUTTON_ADVANCE,
            BUTTON_TRANSFER_WEAPON,
            BUTTON_CLAIM_WA,
            BUTTON_FORFEIT_WA,
            BUTTON_CREST,
            BUTTON_END_PHASE
    };
    static string[] ITEMS_SCENARIO_ADVANCE_PHASE_DEFENDER = new string[]
    {
            BUTTON_END_PHASE
    };
    static string[] ITEMS_SCENARIO_CLOSE_COMBAT_PHASE_ATTACKER = new string[]
    {
            BUTTON_END_PHASE
    };
    static string[] ITEMS_SCENARIO_CLOSE_COMBAT_PHASE_DEFENDER = new string[]
    {
            BUTTON_END_PHASE
    };
    /// <summary>
    /// The map editor hex menu has no actor split, and EnableMapEditorSelectionHexMenu sends no
    /// disable requests, so its buttons keep the state CreateButton gives them.
    /// </summary>
    static string[] ITEMS_MAP_EDITOR_SELECTION_HEX = new string[]
    {
            BUTTON_TEST_LOS,
            BUTTON_REMOVE_TERRAIN,
            BUTTON_ADD_ROAD,
            BUTTON_ADD_BRIDGE,
            BUTTON_ADD_STONE_BUILDING,
            BUTTON_ADD_WOOD_BUILDING,
            BUTTON_ADD_FACTORY_BUILDING,
            BUTTON_ADD_ROWHOUSE_BUILDING,
            BUTTON_ADD_BUILDING_STORY,
            BUTTON_REMOVE_BUILDING_STORY,
            BUTTON_ADD_STAIRWELL,
            BUTTON_REMOVE_STAIRWELL,
            BUTTON_ADD_WOOD,
            BUTTON_ADD_ORCHARD,
            BUTTON_ADD_GRAIN,
            BUTTON_ADD_HEDGE,
            BUTTON_ADD_WALL,
            BUTTON_ADD_GULLY
    };
    /// <summary>
    /// Used by EnableScenarioEditorSelectionMenu. Like the map editor list, it is added without any
    /// disable requests.
    /// </summary>
    static string[] ITEMS_SCENARIO_EDITOR_SELECTION = new string[]
    {
            BUTTON_ADD_SETUP_AREA,
            BUTTON_REMOVE_SETUP_AREA,
            BUTTON_ADD_UNIT,
            BUTTON_REMOVE_COUNTER,
            BUTTON_ASSIGN_SW,
            BUTTON_ASSIGN_SETUP_CONDITION,
            BUTTON_RUBBLE_LOCATION_STONE,
            BUTTON_RUBBLE_LOCATION_WOOD
    };

    /// <summary>
    /// Shown only to the side for which EnableEventSniperMenu is passed true; the other side gets
    /// the empty list below.
    /// </summary>
    static string[] ITEMS_EVENT_SNIPER_OWNER = new string[]
    {
        BUTTON_FORFEIT_SNIPER,
        BUTTON_TARGET_SNIPER
    };

    /// <summary>
    /// An empty list still goes through AddButtons, which removes the previous buttons and adds
    /// none. The side that is not acting therefore sees an empty toolbar while the event runs.
    /// </summary>
    static string[] ITEMS_EVENT_SNIPER_ENEMY = new string[]
    {
    };

    static string[] ITEMS_EVENT_SNIPER_CHECK_OWNER = new string[]
    {
        BUTTON_DONT_CHECK_SNIPER,
        BUTTON_CHECK_SNIPER
    };

    static string[] ITEMS_EVENT_SNIPER_CHECK_ENEMY = new string[]
    {
    };

    /// <summary>
    /// Offered to the side reacting while the opponent spends movement factors: pass, first fire
    /// with or without a fire lane, a thrown charge or an ammo change.
    /// </summary>
    static string[] ITEMS_EVENT_MF_EXP_IN_MOVEMENT_PHASE_ACTOR = new string[]
    {
            BUTTON_PASS,
            BUTTON_DEFENSIVE_FIRST_FIRE,
            BUTTON_DEFENSIVE_FIRST_FIRE_WITH_FIRE_LANE,
            BUTTON_THROW_DC,
            BUTTON_CHANGE_AMMO
    };

    static string[] ITEMS_EVENT_MF_EXP_IN_MOVEMENT_PHASE_NON_ACTOR_HOTSEAT = new string[]
    {
            BUTTON_PASS_OTHER_PLAYER
    };

    /// <summary>
    /// Empty, so in LAN or WAN play the moving side's toolbar is cleared during this event rather
    /// than given a pass button.
    /// </summary>
    static string[] ITEMS_EVENT_MF_EXP_IN_MOVEMENT_PHASE_NON_ACTOR_LANWAN = new string[]
    {
    };

    /// <summary>
    /// The actor's setup menu. EnableEventSetupUnitsMenu requests a disable for all sixteen
    /// entries, so each one stays greyed until something enables it by label.
    /// </summary>
    static string[] ITEMS_EVENT_SETUP_UNITS = new string[]
    {
            BUTTON_SETUP_UNIT,
            BUTTON_SETUP_ASSIGN_SW,
            BUTTON_CONCEAL_UNIT,
            BUTTON_SETUP_HIDDEN,
            BUTTON_CREATE_DUMMY_UNIT,
            BUTTON_REMOVE_DUMMY_UNIT,
            BUTTON_DISASSEMBLE_SW,
            BUTTON_REASSEMBLE_SW,
            BUTTON_CLAIM_WA,
            BUTTON_FORFEIT_WA,
            BUTTON_SETUP_CREST,
            BUTTON_SETUP_ENTRENCHED,
            BUTTON_PLACE_TRENCH,
            BUTTON_REMOVE_TRENCH,
            BUTTON_SETUP_CHANGE_CA,
            BUTTON_COMMIT_SETUP
    };
    static string[] ITEMS_EVENT_SETUP_UNITS_ENEMY = new string[]
    {
    };

    static string[] ITEMS_EVENT_INSPECT_SCENARIO = new string[]
    {
        BUTTON_END_INSPECTION
    };
    static string[] ITEMS_EVENT_INSPECT_SCENARIO_ENEMY = new string[]
    {
    };

    static string[] ITEMS_EVENT_SETUP_SNIPER = new string[]
    {
        BUTTON_PLACE_SNIPER,
        BUTTON_COMMIT_SNIPER_PLACEMENT
    };
    static string[] ITEMS_EVENT_SETUP_SNIPER_ENEMY = new string[]
    {
    };

    static string[] ITEMS_EVENT_SEARCH = new string[]
    {
        BUTTON_PERFORM_SEARCH
    };
    static string[] ITEMS_EVENT_SEARCH_ENEMY = new string[]
    {
    };

    static string[] ITEMS_EVENT_REVEAL_UNIT = new string[]
    {
        BUTTON_DONT_REVEAL_UNIT,
        BUTTON_REVEAL_UNIT
    };
    static string[] ITEMS_EVENT_REVEAL_UNIT_ENEMY = new string[]
    {
    };

    static string[] ITEMS_EVENT_SET_SW_CA= new string[]
    {
        BUTTON_TURN_CA_CW,
        BUTTON_TURN_CA_CCW,
        BUTTON_TURN_CA_UP,
        BUTTON_TURN_CA_DOWN,
        BUTTON_COMMIT_CA
    };
    static string[] ITEMS_EVENT_SET_SW_CA_ENEMY = new string[]
    {
    };

    static string[] ITEMS_EVENT_ABANDON_SW= new string[]
    {
        BUTTON_ABANDON_SW
    };
    static string[] ITEMS_EVENT_ABANDON_SW_ENEMY = new string[]
    {
    };

    static string[] ITEMS_EVENT_WITHDRAW_FROM_AMBUSH = new string[]
    {
        BUTTON_DONT_WITHDRAW_FROM_AMBUSH,
        BUTTON_WITHDRAW_FROM_AMBUSH
    };
    static string[] ITEMS_EVENT_WITHDRAW_FROM_AMBUSH_ENEMY = new string[]
    {
    };

    static string[] ITEMS_EVENT_DECLARE_CC_ATTACKS = new string[]
    {
        BUTTON_WITHDRAW_FROM_MELEE,
        BUTTON_CLOSE_COMBAT
    };
    /// <summary>
    /// Unlike most _ENEMY lists, this one repeats the actor's buttons, so both sides get the close
    /// combat controls. The enemy branch sends no disable requests for them.
    /// </summary>
    static string[] ITEMS_EVENT_DECLARE_CC_ATTACKS_ENEMY = new string[]
    {
        BUTTON_WITHDRAW_FROM_MELEE,
        BUTTON_CLOSE_COMBAT
    };
    static string[] ITEMS_EVENT_ASSIGN_CC_SMC = new string[]
    {
        BUTTON_LOCK_SMC
    };
    /// <summary>
    /// Also shared with the enemy side, and also added there without disable requests.
    /// </summary>
    static string[] ITEMS_EVENT_ASSIGN_CC_SMC_ENEMY = new string[]
    {
        BUTTON_LOCK_SMC
    };
    static string[] ITEMS_EVENT_CONFIRM_CAPITULATION= new string[]
    {
        BUTTON_DONT_ACCEPT_CAPITULATION,
        BUTTON_ACCEPT_CAPITULATION
    };
    static string[] ITEMS_EVENT_CONFIRM_CAPITULATION_ENEMY = new string[]
    {
    };

    /// <summary>
    /// The actor's choices while a unit must rout: rout, crawl, or end the rout of the unit.
    /// </summary>
    static string[] ITEMS_EVENT_MUST_ROUT = new string[]
    {
        BUTTON_ROUT,
        BUTTON_LOW_CRAWL,
        BUTTON_END_ROUT
    };
    static string[] ITEMS_EVENT_MUST_ROUT_ENEMY = new string[]
    {
    };

    static string[] ITEMS_EVENT_ACQUIRE_MOVING_TARGET = new string[]
    {
        BUTTON_FOLLOW_TARGET,
        BUTTON_KEEP_TARGET
    };
    static string[] ITEMS_EVENT_ACQUIRE_MOVING_TARGET_ENEMY = new string[]
    {
    };

    /// <summary>
    /// Unity calls Awake once when the component initialises, before SetToolBarInput is likely to
    /// run, so the tooltip references exist before any tooltip is shown.
    /// </summary>
    private void Awake()
    {
        
        // GameObject.Find uses the path from the root Canvas object. If nothing is found, the
        // GetComponent call on the null result throws and the tooltip fields stay unset.
        tooltip = GameObject.Find("Canvas/Tooltip").GetComponent<Image>();
        // GetComponentInChildren also checks the tooltip object itself before its children, so a
        // Text on the tooltip object would be chosen first.
        tooltipText = tooltip.gameObject.GetComponentInChildren<Text>();
    }

    /// <summary>
    /// Must be called before any Enable...Menu, RemoveButtons or button lookup, because the
    /// dictionary those use is created here.
    /// </summary>
    public void SetToolBarInput(ToolBarInput tI)
    {
        toolBarInput = tI;
        // Starts a new empty dictionary. Any buttons tracked in a previous one are no longer
        // reachable through this view.
        buttons = new Dictionary<string, Button>();
    }
    /// <summary>
    /// Both branches currently add one End Phase button and request that it be disabled. The actor
    /// check is kept the same as in the other phase menus.
    /// </summary>
    public void EnableScenarioSetupMenu(string actor)
    {
        // Plain string equality against the scenario's attacker. Any other value, including null
        // or text that differs only in case, takes the defender branch.
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(ITEMS_SCENARIO_SETUP_PHASE_ATTACKER);
            // The disable request names a button by label, so it has to follow AddButtons.
            // DisableButton in this class ignores labels that are not yet registered, and
            // AddButtons destroys the previous buttons.
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
        else
        {
            AddButtons(ITEMS_SCENARIO_SETUP_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
    }

    /// <summary>
    /// Example: for the attacker, fourteen buttons are created and thirteen disable requests
    /// follow; Capitulate is the one that is not named.
    /// </summary>
    public void EnableScenarioRallyMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(ITEMS_SCENARIO_RALLY_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_TRANSFER_WEAPON);
            vM.Display("DisableButton", BUTTON_SELF_RALLY);
            vM.Display("DisableButton", BUTTON_RALLY);
            vM.Display("DisableButton", BUTTON_RECOVER_WEAPON);
            vM.Display("DisableButton", BUTTON_REPAIR_SW);
            vM.Display("DisableButton", BUTTON_DEPLOY_SQUAD);
            vM.Display("DisableButton", BUTTON_RECOMBINE_HALF_SQUAD);
            vM.Display("DisableButton", BUTTON_SETUP_UNIT);
            vM.Display("DisableButton", BUTTON_SETUP_ASSIGN_SW);
            vM.Display("DisableButton", BUTTON_CLAIM_WA);
            vM.Display("DisableButton", BUTTON_FORFEIT_WA);
            vM.Display("DisableButton", BUTTON_NAME_UNIT);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
        else
        {
            AddButtons(ITEMS_SCENARIO_RALLY_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_TRANSFER_WEAPON);
            vM.Display("DisableButton", BUTTON_SELF_RALLY);
            vM.Display("DisableButton", BUTTON_RALLY);
            vM.Display("DisableButton", BUTTON_RECOVER_WEAPON);
            vM.Display("DisableButton", BUTTON_REPAIR_SW);
            vM.Display("DisableButton", BUTTON_RECOMBINE_HALF_SQUAD);
            vM.Display("DisableButton", BUTTON_CLAIM_WA);
            vM.Display("DisableButton", BUTTON_FORFEIT_WA);
            vM.Display("DisableButton", BUTTON_NAME_UNIT);
            vM.Display("DisableButton", BUTTON_END_PHASE);

        }
    }
    /// <summary>
    /// The prep fire attacker list has eleven entries, and every one of them is named in a disable
    /// request.
    /// </summary>
    public void EnableScenarioPrepFireMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(ITEMS_SCENARIO_PREPFIRE_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_PREP_FIRE);
            vM.Display("DisableButton", BUTTON_OPPORTUNITY_FIRE);
            vM.Display("DisableButton", BUTTON_THROW_DC);
            vM.Display("DisableButton", BUTTON_MOP_UP);
            vM.Display("DisableButton", BUTTON_DISASSEMBLE_SW);
            vM.Display("DisableButton", BUTTON_REASSEMBLE_SW);
            vM.Display("DisableButton", BUTTON_CHANGE_CA);
            vM.Display("DisableButton", BUTTON_CHANGE_AMMO);
            vM.Display("DisableButton", BUTTON_FORFEIT_WA);
            vM.Display("DisableButton", BUTTON_DIG_FOXHOLE);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
        else
        {
            AddButtons(ITEMS_SCENARIO_PREPFIRE_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
    }
    /// <summary>
    /// Every one of the sixteen movement buttons is requested disabled. The requests run in a
    /// different order from the list, which does not matter because each one names a single label.
    /// </summary>
    public void EnableScenarioMovementMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(ITEMS_SCENARIO_MOVEMENT_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_MOVE);
            vM.Display("DisableButton", BUTTON_ASSAULT_MOVE);
            vM.Display("DisableButton", BUTTON_BYPASS);
            vM.Display("DisableButton", BUTTON_DASH);
            vM.Display("DisableButton", BUTTON_DOUBLE_TIME);
            vM.Display("DisableButton", BUTTON_DROP_WEAPON);
            vM.Display("DisableButton", BUTTON_RECOVER_WEAPON);
            vM.Display("DisableButton", BUTTON_PLACE_DC);
            vM.Display("DisableButton", BUTTON_SEARCH);
            vM.Display("DisableButton", BUTTON_PLACE_SMOKE);
            vM.Display("DisableButton", BUTTON_CLAIM_WA);
            vM.Display("DisableButton", BUTTON_FORFEIT_WA);
            vM.Display("DisableButton", BUTTON_CREST);
            vM.Display("DisableButton", BUTTON_PUSH_GUN);
            vM.Display("DisableButton", BUTTON_DECLARE_ENTRENCH);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
        else
        {
            AddButtons(ITEMS_SCENARIO_MOVEMENT_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
    }

    /// <summary>
    /// Mirrors the prep fire layout with the roles swapped: the attacker gets End Phase alone and
    /// the defender gets the fire options.
    /// </summary>
    public void EnableScenarioDefensiveFireMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(ITEMS_SCENARIO_DEFENSIVE_FIRE_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
        else
        {
            AddButtons(ITEMS_SCENARIO_DEFENSIVE_FIRE_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_FINAL_FIRE);
            vM.Display("DisableButton", BUTTON_THROW_DC);
            vM.Display("DisableButton", BUTTON_DISASSEMBLE_SW);
            vM.Display("DisableButton", BUTTON_REASSEMBLE_SW);
            vM.Display("DisableButton", BUTTON_CHANGE_CA);
            vM.Display("DisableButton", BUTTON_CHANGE_AMMO);
            vM.Display("DisableButton", BUTTON_FORFEIT_WA);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
    }
    /// <summary>
    /// Every advancing fire button added for the attacker is requested disabled.
    /// </summary>
    public void EnableScenarioAdvancingFireMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(ITEMS_SCENARIO_ADVANCING_FIRE_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_ADVANCE_FIRE);
            vM.Display("DisableButton", BUTTON_RESOLVE_PLACED_DC);
            vM.Display("DisableButton", BUTTON_THROW_DC);
            vM.Display("DisableButton", BUTTON_CHANGE_CA);
            vM.Display("DisableButton", BUTTON_CHANGE_AMMO);
            vM.Display("DisableButton", BUTTON_FORFEIT_WA);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
        else
        {
            AddButtons(ITEMS_SCENARIO_ADVANCING_FIRE_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
    }

    /// <summary>
    /// Both branches add the same two buttons and request the same two disables, so the actor value
    /// does not change the result here.
    /// </summary>
    public void EnableScenarioRoutMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(ITEMS_SCENARIO_ROUT_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_VOLUNTARY_BREAK);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
        else
        {
            AddButtons(ITEMS_SCENARIO_ROUT_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_VOLUNTARY_BREAK);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
    }

    /// <summary>
    /// The attacker gets the advance buttons, all requested disabled, and the defender only End
    /// Phase.
    /// </summary>
    public void EnableScenarioAdvanceMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(ITEMS_SCENARIO_ADVANCE_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_ADVANCE);
            vM.Display("DisableButton", BUTTON_TRANSFER_WEAPON);
            vM.Display("DisableButton", BUTTON_CLAIM_WA);
            vM.Display("DisableButton", BUTTON_FORFEIT_WA);
            vM.Display("DisableButton", BUTTON_CREST);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
        else
        {
            AddButtons(ITEMS_SCENARIO_ADVANCE_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
    }

    /// <summary>
    /// Close combat phase menus hold only End Phase on both sides; the fighting choices come from
    /// the close combat event menus further down.
    /// </summary>
    public void EnableScenarioCloseCombatMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(ITEMS_SCENARIO_CLOSE_COMBAT_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
        else
        {
            AddButtons(ITEMS_SCENARIO_CLOSE_COMBAT_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
    }

    /// <summary>
    /// Chooses by the isSniper flag instead of comparing the actor with the scenario's attacker.
    /// </summary>
    public void EnableEventSniperMenu(bool isSniper)
    {

        if (isSniper)
        {
            AddButtons(ITEMS_EVENT_SNIPER_OWNER);
            vM.Display("DisableButton", BUTTON_FORFEIT_SNIPER);
            vM.Display("DisableButton", BUTTON_TARGET_SNIPER);
        }
        else
        {
            AddButtons(ITEMS_EVENT_SNIPER_ENEMY);
            vM.Display("DisableButton", BUTTON_PASS);
        }
    }
    /// <summary>
    /// The owner gets check or skip, both requested disabled. The other side's toolbar is emptied.
    /// </summary>
    public void EnableEventSniperCheckMenu(bool isSniper)
    {

        if (isSniper)
        {
            AddButtons(ITEMS_EVENT_SNIPER_CHECK_OWNER);
            vM.Display("DisableButton", BUTTON_DONT_CHECK_SNIPER);
            vM.Display("DisableButton", BUTTON_CHECK_SNIPER);
        }
        else
        {
            AddButtons(ITEMS_EVENT_SNIPER_CHECK_ENEMY);
        }
    }
    /// <summary>
    /// The acting side gets the five reaction buttons, all requested disabled. The other side's
    /// menu depends on the multiplayer mode.
    /// </summary>
    public void EnableEventMFExpenditureInMovementPhaseMenu(bool isActor)
    {
        if (isActor)
        {
            AddButtons(ITEMS_EVENT_MF_EXP_IN_MOVEMENT_PHASE_ACTOR);
            vM.Display("DisableButton", BUTTON_PASS);
            vM.Display("DisableButton", BUTTON_DEFENSIVE_FIRST_FIRE);
            vM.Display("DisableButton", BUTTON_DEFENSIVE_FIRST_FIRE_WITH_FIRE_LANE);
            vM.Display("DisableButton", BUTTON_THROW_DC);
            vM.Display("DisableButton", BUTTON_CHANGE_AMMO);
        }
        else
        {
            // Compares the scenario player's multiplayer choice with the hotseat constant. Any
            // other mode falls through to the empty LAN/WAN list.
            if (vM.game.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT)
            {
                AddButtons(ITEMS_EVENT_MF_EXP_IN_MOVEMENT_PHASE_NON_ACTOR_HOTSEAT);
                vM.Display("DisableButton", BUTTON_PASS_OTHER_PLAYER);
            }
            else
            {
                // With an empty list this only clears the toolbar for the non-acting side.
                AddButtons(ITEMS_EVENT_MF_EXP_IN_MOVEMENT_PHASE_NON_ACTOR_LANWAN);
            }
        }
    }
    /// <summary>
    /// In this method and the event methods that follow it, isActor picks between the acting side's
    /// list and its _ENEMY counterpart, and only the acting branch sends disable requests.
    /// </summary>
    public void EnableEventInspectScenarioOBMenu(bool isActor)
    {
        if (isActor)
        {
            AddButtons(ITEMS_EVENT_INSPECT_SCENARIO);
            vM.Display("DisableButton", BUTTON_END_INSPECTION);
        }
        else
        {
            AddButtons(ITEMS_EVENT_INSPECT_SCENARIO_ENEMY);
        }
    }

    /// <summary>
    /// The setup units event: each of the sixteen added buttons is named in a disable request,
    /// matching the list one for one.
    /// </summary>
    public void EnableEventSetupUnitsMenu(bool isActor)
    {
        if (isActor)
        {
            AddButtons(ITEMS_EVENT_SETUP_UNITS);
            vM.Display("DisableButton", BUTTON_SETUP_UNIT);
            vM.Display("DisableButton", BUTTON_SETUP_ASSIGN_SW);
            vM.Display("DisableButton", BUTTON_CONCEAL_UNIT);
            vM.Display("DisableButton", BUTTON_SETUP_HIDDEN);
            vM.Display("DisableButton", BUTTON_CREATE_DUMMY_UNIT);
            vM.Display("DisableButton", BUTTON_REMOVE_DUMMY_UNIT);
            vM.Display("DisableButton", BUTTON_DISASSEMBLE_SW);
            vM.Display("DisableButton", BUTTON_REASSEMBLE_SW);
            vM.Display("DisableButton", BUTTON_CLAIM_WA);
            vM.Display("DisableButton", BUTTON_FORFEIT_WA);
            vM.Display("DisableButton", BUTTON_SETUP_CREST);
            vM.Display("DisableButton", BUTTON_SETUP_ENTRENCHED);
            vM.Display("DisableButton", BUTTON_PLACE_TRENCH);
            vM.Display("DisableButton", BUTTON_REMOVE_TRENCH);
            vM.Display("DisableButton", BUTTON_SETUP_CHANGE_CA);
            vM.Display("DisableButton", BUTTON_COMMIT_SETUP);
        }
        else
        {
            AddButtons(ITEMS_EVENT_SETUP_UNITS_ENEMY);
        }
    }

    /// <summary>
    /// The acting side gets place and commit sniper buttons, both requested disabled; the other
    /// side's toolbar is emptied.
    /// </summary>
    public void EnableEventSetupSniperMenu(bool isActor)
    {
        if (isActor)
        {
            AddButtons(ITEMS_EVENT_SETUP_SNIPER);
            vM.Display("DisableButton", BUTTON_PLACE_SNIPER);
            vM.Display("DisableButton", BUTTON_COMMIT_SNIPER_PLACEMENT);
        }
        else
        {
            AddButtons(ITEMS_EVENT_SETUP_SNIPER_ENEMY);
        }
    }

    /// <summary>
    /// Adds the single Perform Search button for the actor and requests that it be disabled.
    /// </summary>
    public void EnableEventSearchMenu(bool isActor)
    {
        if (isActor)
        {
            AddButtons(ITEMS_EVENT_SEARCH);
            vM.Display("DisableButton", BUTTON_PERFORM_SEARCH);
        }
        else
        {
            AddButtons(ITEMS_EVENT_SEARCH_ENEMY);
        }
    }

    /// <summary>
    /// Reveal and skip are both requested disabled; the list puts Skip Reveal first, so it is
    /// created first.
    /// </summary>
    public void EnableEventRevealUnit(bool isActor)
    {
        if (isActor)
        {
            AddButtons(ITEMS_EVENT_REVEAL_UNIT);
            vM.Display("DisableButton", BUTTON_DONT_REVEAL_UNIT);
            vM.Display("DisableButton", BUTTON_REVEAL_UNIT);
        }
        else
        {
            AddButtons(ITEMS_EVENT_REVEAL_UNIT_ENEMY);
        }
    }
    /// <summary>
    /// Adds the four turn or aim buttons and Commit Covered Arc, and requests a disable for each of
    /// the five.
    /// </summary>
    public void EnableEventSetSWCoveredArc(bool isActor)
    {
        if (isActor)
        {
            AddButtons(ITEMS_EVENT_SET_SW_CA);
            vM.Display("DisableButton", BUTTON_TURN_CA_CW);
            vM.Display("DisableButton", BUTTON_TURN_CA_CCW);
            vM.Display("DisableButton", BUTTON_TURN_CA_UP);
            vM.Display("DisableButton", BUTTON_TURN_CA_DOWN);
            vM.Display("DisableButton", BUTTON_COMMIT_CA);
        }
        else
        {
            AddButtons(ITEMS_EVENT_SET_SW_CA_ENEMY);
        }
    }

    /// <summary>
    /// A single Abandon Support Weapon button for the actor, requested disabled.
    /// </summary>
    public void EnableEventAbandonSW(bool isActor)
    {
        if (isActor)
        {
            AddButtons(ITEMS_EVENT_ABANDON_SW);
            vM.Display("DisableButton", BUTTON_ABANDON_SW);
        }
        else
        {
            AddButtons(ITEMS_EVENT_ABANDON_SW_ENEMY);
        }
    }

    /// <summary>
    /// Both withdraw choices are requested disabled for the actor. The other side gets an empty
    /// toolbar.
    /// </summary>
    public void EnableEventWithdrawFromAmbush(bool isActor)
    {
        if (isActor)
        {
            AddButtons(ITEMS_EVENT_WITHDRAW_FROM_AMBUSH);
            vM.Display("DisableButton", BUTTON_DONT_WITHDRAW_FROM_AMBUSH);
            vM.Display("DisableButton", BUTTON_WITHDRAW_FROM_AMBUSH);
        }
        else
        {
            AddButtons(ITEMS_EVENT_WITHDRAW_FROM_AMBUSH_ENEMY);
        }
    }

    /// <summary>
    /// The actor's two close combat buttons are requested disabled. The enemy branch adds the same
    /// two buttons and leaves them as created.
    /// </summary>
    public void EnableEventDeclareCCAttacks(bool isActor)
    {
        if (isActor)
        {
            AddButtons(ITEMS_EVENT_DECLARE_CC_ATTACKS);
            vM.Display("DisableButton", BUTTON_CLOSE_COMBAT);
            vM.Display("DisableButton", BUTTON_WITHDRAW_FROM_MELEE);
        }
        else
        {
            // ITEMS_EVENT_DECLARE_CC_ATTACKS_ENEMY is not empty, so this branch shows the withdraw
            // and commit buttons to the other side as well.
            AddButtons(ITEMS_EVENT_DECLARE_CC_ATTACKS_ENEMY);
        }
    }
    public void EnableEventAssignCCSMC(bool isActor)
    {
        if (isActor)
        {
            AddButtons(ITEMS_EVENT_ASSIGN_CC_SMC);
            vM.Display("DisableButton", BUTTON_CLOSE_COMBAT);
        }
        else
        {
            AddButtons(ITEMS_EVENT_ASSIGN_CC_SMC_ENEMY);
        }
    }

    /// <summary>
    /// Both capitulation answers are requested disabled for the deciding side. The other side's
    /// toolbar is emptied.
    /// </summary>
    public void EnableEventConfirmCapitulation(bool isActor)
    {
        if (isActor)
        {
            AddButtons(ITEMS_EVENT_CONFIRM_CAPITULATION);
            vM.Display("DisableButton", BUTTON_DONT_ACCEPT_CAPITULATION);
            vM.Display("DisableButton", BUTTON_ACCEPT_CAPITULATION);
        }
        else
        {
            AddButtons(ITEMS_EVENT_CONFIRM_CAPITULATION_ENEMY);
        }
    }
    /// <summary>
    /// Rout, crawl and end rout are all requested disabled for the actor until enabled by label.
    /// </summary>
    public void EnableEventMustRout(bool isActor)
    {
        if (isActor)
        {
            AddButtons(ITEMS_EVENT_MUST_ROUT);
            vM.Display("DisableButton", BUTTON_ROUT);
            vM.Display("DisableButton", BUTTON_LOW_CRAWL);
            vM.Display("DisableButton", BUTTON_END_ROUT);
        }
        else
        {
            AddButtons(ITEMS_EVENT_MUST_ROUT_ENEMY);
        }
    }

    /// <summary>
    /// Follow and keep target are both requested disabled for the actor. The other side gets an
    /// empty toolbar.
    /// </summary>
    public void EnableEventAcquireMovingTarget(bool isActor)
    {
        if (isActor)
        {
            AddButtons(ITEMS_EVENT_ACQUIRE_MOVING_TARGET);
            vM.Display("DisableButton", BUTTON_FOLLOW_TARGET);
            vM.Display("DisableButton", BUTTON_KEEP_TARGET);
        }
        else
        {
            AddButtons(ITEMS_EVENT_ACQUIRE_MOVING_TARGET_ENEMY);
        }
    }
    /// <summary>
    /// No actor split and no disable requests: the editor buttons keep the state CreateButton gives
    /// them.
    /// </summary>
    public void EnableScenarioEditorSelectionMenu()
    {
        AddButtons(ITEMS_SCENARIO_EDITOR_SELECTION);
    }


    /// <summary>
    /// Only clears the toolbar, so the main menu shows no toolbar buttons; the map editor menu
    /// below does the same.
    /// </summary>
    public void EnableMainMenu()
    {
        RemoveButtons();
    }

    public void EnableMapEditorSelectionHexMenu()
    {
        AddButtons(ITEMS_MAP_EDITOR_SELECTION_HEX);
    }
    public void EnableMapEditorMenu()
    {
        RemoveButtons();
    }

    /// <summary>
    /// Replaces the current menu with one button per label in items, created in array order.
    /// Example: items {"Pass", "End Phase"} leaves exactly two children, and clicking the second
    /// calls Clicked("End Phase").
    /// </summary>
    void AddButtons(string[] items)
    {
        // Clearing first makes each call replace the menu rather than append to it. It also
        // matters because Dictionary.Add below throws on a label that is already present.
        RemoveButtons();
        foreach (string b in items)
        {
            // The created object must carry a Button, a Text on itself or a child, and a
            // ButtonEventHandler. If one is missing, the matching lookup below returns null and
            // the next use of it throws partway through the loop.
            GameObject buttonGO = vM.game.CreateButton();

            Button button= buttonGO.GetComponent<Button>();
            // Throws ArgumentException if items repeats a label, which would leave the buttons
            // created so far registered and the rest missing.
            buttons.Add(b, button);
            // Passing false keeps the button's local position, rotation and scale instead of its
            // world placement, so the toolbar's own layout places it. The button becomes the last
            // child, which keeps the array order.
            buttonGO.transform.SetParent(this.transform, false);
            buttonGO.GetComponentInChildren<Text>().text = b;
            // The lambda captures this local from the current iteration, so each button reports
            // its own label rather than one shared variable's final value.
            string tmp = b;
            // The lambda reads the toolBarInput field when the click happens, so a view whose
            // input was never set throws at click time, not here.
            button.onClick.AddListener(() => toolBarInput.Clicked(tmp));
            buttonGO.GetComponent<ButtonEventHandler>().Initialize(toolBarInput,tmp);
        }
    }

    /// <summary>
    /// Object.Destroy is deferred until the end of the current frame, so the old button objects can
    /// still exist briefly. The dictionary is cleared at once, so label lookups stop finding them
    /// immediately.
    /// </summary>
    void RemoveButtons()
    {
        foreach(KeyValuePair<string, Button> kvp in buttons)
        {
            Object.Destroy(kvp.Value.gameObject);
        }
        buttons.Clear();
    }
    /// <summary>
    /// Shows the tooltip beside a button of the current menu. A label that is not in the menu
    /// leaves the tooltip unchanged.
    /// </summary>
    public void ShowToolBarTooltip(string text, string item)
    {
        if (buttons.ContainsKey(item))
        {
            Vector3[] fourCornersArray = new Vector3[4];
            // GetWorldCorners fills the array in order bottom-left, top-left, top-right,
            // bottom-right, in world space.
            buttons[item].GetComponent<RectTransform>().GetWorldCorners(fourCornersArray);
            // Index 2 is the top-right corner, so the tooltip's pivot lands on the button's
            // top-right corner. For a button whose corners span (0,0) to (120,40), the tooltip
            // moves to (120,40).
            tooltip.GetComponent<RectTransform>().transform.position = fourCornersArray[2];
            // Only the Image component is enabled here; nothing in this class turns it off again.
            tooltip.enabled = true;
            tooltipText.text = text;
        }
    }

    /// <summary>
    /// Setting interactable to false greys the button out and stops it from raising onClick. A
    /// label that is not in the current menu is ignored.
    /// </summary>
    public void DisableButton(string item)
    {
        if (buttons.ContainsKey(item))
        {
            buttons[item].interactable=false;
        }
    }
    /// <summary>
    /// The counterpart of DisableButton: it makes a button of the current menu clickable again and
    /// ignores labels that are not present.
    /// </summary>
    public void EnableButton(string item)
    {
        if (buttons.ContainsKey(item))
        {
            buttons[item].interactable = true;
        }
    }

    /// <summary>
    /// Both Log overloads discard their output, so logging through this view has no visible effect.
    /// </summary>
    public override void Log(string output){}
    public override void Log(string output, int logType) {}
}
