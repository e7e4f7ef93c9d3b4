/*
 * Builds the whole scene in code and then serves as the factory for UI made later. Awake registers
 * and creates six folders, builds inactive templates under a Prefabs holder, lays out the canvas,
 * and creates GameInput, ViewManager, WW2T, InputManager, the network and the web service. It then
 * attaches the bars, console and LAN dialog to the layout, registers selection, inspection, dice
 * and the charts with WW2T, and finally enables the main menu. Each Create method assembles a
 * named GameObject hierarchy, adds its view and input components and hands them the shared
 * templates, so BuildPrefabs and BuildScene must have run first.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the scene holds: starts the game (configuration, WW2T, the managers, the network, the scene's views and the
/// global facts) and builds every object the game hands out: its prefabs and the dialogs, inspectors and panels.
/// </summary>
public class Game : MonoBehaviour
{
    // **********************************************************   Configuration

    // folders by key; every value ends with a separator, as callers append file names
    public static Dictionary<string, string> CONFIG = new Dictionary<string, string>();
    /// <summary>
    /// Keys of CONFIG; Awake sets all six, so a lookup by any of them finds a value only after
    /// Awake has run.
    /// </summary>
    public const string CONFIG_DIR_SCENARIOS = "dirScenarios";
    public const string CONFIG_DIR_MAPS = "dirMaps";
    public const string CONFIG_DIR_CHARTS = "dirCharts";
    public const string CONFIG_DIR_MATCHES = "dirMatches";
    public const string CONFIG_DIR_AUTOSAVE = "dirAutosave";
    public const string CONFIG_DIR_LOGS = "dirLogs";

    // log types index the colors of the console and the chat
    public const int LOG_TYPE_INFO = 0;
    public const int LOG_TYPE_ERROR = 2;
    public const int LOG_TYPE_MESSAGE_MY = 3;
    public const int LOG_TYPE_MESSAGE_OTHER = 4;

    // layers (gameObject.layer); a Physics2D mask is 1 << layer
    public const int LAYER_MASK_UI = 5;
    /// <summary>
    /// For example the terrain layer 8 becomes the mask 1 &lt;&lt; 8 = 256.
    /// </summary>
    public const int LAYER_MASK_MAP_TERRAIN = 8;
    public const int LAYER_MASK_MAP_COLLIDER = 9;
    public const int LAYER_MASK_MAP_COUNTER = 10;
    public const int LAYER_MASK_PLAYER_COUNTER = 11;
    public const int LAYER_MASK_PLAYER_COUNTER_MOVING = 12;
    public const int LAYER_MASK_COUNTER_NAMES = 13;
    public const int LAYER_MASK_PLAYER_COUNTER_MOVING_NAMES = 14;

    public const string SORTING_LAYER_DEFAULT = "Default";
    public const string SORTING_LAYER_UI = "UI";
    public const string SORTING_LAYER_DIALOG_UI = "DialogUI";

    /// <summary>
    /// Opaque pale red: red channel 1, green and blue 0.6.
    /// </summary>
    public static Color EVENT_RED = new Color(1f, 0.6f, 0.6f, 1f);

    public const int SOUND_BELL = 0;

    // **********************************************************   The game

    public WW2T ww2t;
    public ViewManager vM;
    public InputManager iM;
    public Net net;
    public GameInput gameInput;

    // **********************************************************   Prefabs

    public GameObject spritePrefab;
    public GameObject mmcPrefab;
    public GameObject leaderPrefab;
    public GameObject supportWeaponPrefab;
    public GameObject gunPrefab;
    public GameObject residualFirepowerPrefab;
    public GameObject acquiredPrefab;
    public GameObject counterFlagPrefab;
    public GameObject counterNamePrefab;
    public GameObject[] terrainColliderSpriteTerrainPrefabs;
    public GameObject[] terrainColliderSpriteWoodPrefabs;
    public GameObject[] terrainColliderSpriteGullyPrefabs;
    public GameObject[] terrainColliderSpriteGrainPrefabs;
    public GameObject[] terrainColliderSpriteBuildingWoodPrefabs;
    public GameObject[] terrainColliderSpriteBuildingStonePrefabs;
    // nothing is drawn in the stand-in: the materials stay empty
    public Material[] spriteMaterials = new Material[5];

    // the templates below an inactive holder, as prefabs are outside the scene
    private Transform prefabs;
    /// <summary>
    /// Set once in BuildPrefabs and shared by reference. Several views get the same textPrefab or
    /// spacerPrefab as their template, so changing one of these objects changes what all of them
    /// instantiate.
    /// </summary>
    private GameObject textPrefab;
    private GameObject buttonPrefab;
    private GameObject spacerPrefab;
    private GameObject locationPrefab;
    private GameObject uiSpriteMaskPrefab;

    /// <summary>
    /// Created in BuildScene under Layout; ShowBackgroundImage and HideBackgroundImage only toggle
    /// its active state.
    /// </summary>
    private GameObject backgroundImage;
    /// <summary>
    /// Root of the screen UI. CreateSceneViews, CreateChatView and CreateSetupPhaseView look
    /// children up under it by name, so BuildScene must have run before them.
    /// </summary>
    private Transform canvas;

    // **********************************************************   Start

    void Awake()
    {
        // Scenarios, maps and charts live under streamingAssetsPath; matches, autosaves and logs
        // live under persistentDataPath.
        CONFIG[CONFIG_DIR_SCENARIOS] = Folder(Application.streamingAssetsPath, "Scenarios");
        CONFIG[CONFIG_DIR_MAPS] = Folder(Application.streamingAssetsPath, "Maps");
        CONFIG[CONFIG_DIR_CHARTS] = Folder(Application.streamingAssetsPath, "Charts");
        CONFIG[CONFIG_DIR_MATCHES] = Folder(Application.persistentDataPath, "Matches");
        CONFIG[CONFIG_DIR_AUTOSAVE] = Folder(Application.persistentDataPath, "Autosave");
        CONFIG[CONFIG_DIR_LOGS] = Folder(Application.persistentDataPath, "Logs");
        // the player's folders, and the shipped ones, which the editors and saved matches write into too
        foreach (string dir in CONFIG.Values)
        {
            // CreateDirectory does nothing when the folder already exists, so repeated starts do
            // not fail here.
            Directory.CreateDirectory(dir);
        }

        // Order matters here. BuildPrefabs sets textPrefab, buttonPrefab and the other templates,
        // and BuildScene sets canvas and backgroundImage. CreateSceneViews and every factory read
        // these fields.
        BuildPrefabs();
        BuildScene();

        gameInput = gameObject.AddComponent<GameInput>();
        // InputManager takes gameInput and ww2t as arguments, so both are created before it.
        vM = new ViewManager(this);
        ww2t = new WW2T(this);
        iM = new InputManager(this, gameInput, ww2t);

        // The sync template sits under the inactive Prefabs holder like the other templates, and
        // it gets its components before Initialize is called.
        net = gameObject.AddComponent<Net>();
        net.unityNetSyncPrefab = Template("UnityNetSync");
        net.unityNetSyncPrefab.AddComponent<NetworkView>();
        net.unityNetSyncPrefab.AddComponent<UnityNetSync>();
        net.Initialize(this);

        // The same object is shared: ViewManager holds the GameObject and WW2T holds the
        // WebService component on it.
        vM.webService = Make("WebService", transform);
        ww2t.webService = vM.webService.AddComponent<WebService>();

        // Runs only after vM and iM exist, since each view and input it builds is registered with
        // them.
        CreateSceneViews();

        ww2t.selection = new Selection(ww2t);
        ww2t.Add(ww2t.selection);
        ww2t.inspection = new Inspection();
        ww2t.Add(ww2t.inspection);
        ww2t.dice = new Dice();
        ww2t.Add(ww2t.dice);
        // The charts are loaded through vM, so they must come after the view manager; the main
        // menu is enabled last, once everything is registered.
        ww2t.terrainChart = TerrainChart.LoadChart(vM);
        ww2t.Add(ww2t.terrainChart);
        ww2t.nationalCapabilitiesChart = NationalCapabilitiesChart.LoadChart(vM);
        ww2t.Add(ww2t.nationalCapabilitiesChart);

        vM.Display("EnableMainMenu");
    }

    private static string Folder(string root, string name)
    {
        // For example, root /data and name Maps give /data/Maps/ on a platform whose separator is
        // '/'.
        return Path.Combine(root, name) + Path.DirectorySeparatorChar;
    }

    // The scene: cameras, the canvas and its layout, the tooltip and the background image.
    private void BuildScene()
    {
        // A culling mask of 1 << 5 = 32 limits this camera to the UI layer.
        Make("UICamera", null).AddComponent<Camera>().cullingMask = 1 << LAYER_MASK_UI;
        canvas = Make("Canvas", null).transform;
        canvas.gameObject.AddComponent<Canvas>().sortingLayerName = SORTING_LAYER_UI;
        Transform layout = Make("Layout", canvas).transform;
        layout.gameObject.AddComponent<AspectRatioFitter>();
        backgroundImage = Make("Background", layout);
        backgroundImage.AddComponent<Image>();
        Make("Panel InfoBar", layout).AddComponent<Image>();
        Make("Panel GameBar", layout);
        Transform center = Make("Center", layout).transform;
        Make("Left", center);
        // Adds a second Center below the first, so the spacer's path from Layout is
        // Center/Center/Spacer. CreateSceneViews looks up that path to host the LAN role dialog.
        MakePath(center, "Center/Spacer");
        Make("Right", center);
        Make("Panel ToolBar", layout);
        Make("Panel MapToolBar", layout);
        GameObject tooltip = Make("Tooltip", canvas);
        // The tooltip's image starts disabled, so the tooltip is hidden; its Text child starts
        // empty.
        tooltip.AddComponent<Image>().enabled = false;
        MakeText(tooltip.transform, "Text", string.Empty);
    }

    // The views and inputs the scene holds, registered with the managers.
    private void CreateSceneViews()
    {
        // Find takes a child name or a slash path relative to Layout. A name that differs from
        // BuildScene's returns null, and the following .gameObject then throws.
        Transform layout = canvas.Find("Layout");

        GameObject go = layout.Find("Panel GameBar").gameObject;
        GameBarView gameBarView = go.AddComponent<GameBarView>();
        // GameBarInput is a plain object made with new, while the toolbar inputs are components on
        // their panels; both kinds are registered with iM.
        GameBarInput gameBarInput = new GameBarInput();
        gameBarView.SetGameBarInput(gameBarInput);
        iM.AddInput(gameBarInput);
        vM.AddView(gameBarView);

        go = layout.Find("Panel ToolBar").gameObject;
        ToolBarView toolBarView = go.AddComponent<ToolBarView>();
        ToolBarInput toolBarInput = go.AddComponent<ToolBarInput>();
        toolBarView.SetToolBarInput(toolBarInput);
        // View and input refer to each other, so both setters are called before either is
        // registered.
        toolBarInput.SetToolBarView(toolBarView);
        iM.AddInput(toolBarInput);
        vM.AddView(toolBarView);

        go = layout.Find("Panel InfoBar").gameObject;
        MakePath(go.transform, "InfoBar");
        MakePath(go.transform, "PhaseBar");
        // the info bar's Awake lays out the phases with its prefab: it awakes once the prefab is set
        go.SetActive(false);
        InfoBarView infoBarView = go.AddComponent<InfoBarView>();
        infoBarView.infoBarTextPrefab = textPrefab;
        infoBarView.uiSpacerPrefab = spacerPrefab;
        infoBarView.infoBarConnectionPrefab = Template("InfoBar Connection");
        MakePath(infoBarView.infoBarConnectionPrefab.transform, "Status").AddComponent<Image>();
        infoBarView.phaseTextBoxPrefab = Template("Phase TextBox");
        infoBarView.phaseTextBoxPrefab.AddComponent<Image>();
        MakeText(infoBarView.phaseTextBoxPrefab.transform, "Text", string.Empty);
        go.SetActive(true);
        InfoBarInput infoBarInput = new InfoBarInput();
        infoBarView.SetInfoBarInput(infoBarInput);
        iM.AddInput(infoBarInput);
        vM.AddView(infoBarView);

        // Unlike the bars, the console is made directly under the canvas. Its child paths match
        // those CreateChatView builds, with Console Input in place of Chat Input.
        go = Make("Console", canvas);
        MakePath(go.transform, "Log Background/Scroll Rect Console Log/Scroll Rect Console Log Content").AddComponent<RectTransform>();
        MakePath(go.transform.Find("Log Background"), "Scrollbar Console Log").AddComponent<Scrollbar>();
        MakePath(go.transform, "Input Layout/Console Input").AddComponent<InputField>();
        GameObject showHide = MakeButton("Console ShowHide", go.transform, "Show Console");
        ConsoleViewNew consoleView = go.AddComponent<ConsoleViewNew>();
        consoleView.consoloViewLoglinePrefab = textPrefab;
        ConsoleInputNew consoleInput = go.AddComponent<ConsoleInputNew>();
        showHide.GetComponent<Button>().onClick.AddListener(consoleView.ShowHide);
        consoleView.SetConsoleInput(consoleInput, vM);
        iM.AddInput(consoleInput);
        // iM keeps the console input both in its input list and in its own consoleInput field.
        iM.consoleInput = consoleInput;
        vM.AddView(consoleView);

        go = layout.Find("Panel MapToolBar").gameObject;
        MapToolBarView mapToolBarView = go.AddComponent<MapToolBarView>();
        MapToolBarInput mapToolBarInput = go.AddComponent<MapToolBarInput>();
        mapToolBarView.SetMapToolBarInput(mapToolBarInput);
        mapToolBarInput.SetMapToolBarView(mapToolBarView);
        iM.AddInput(mapToolBarInput);
        vM.AddView(mapToolBarView);
        // vM keeps the map toolbar GameObject, which starts inactive.
        vM.mapToolBar = go;
        go.SetActive(false);

        // This is the Center/Center/Spacer that BuildScene's MakePath created.
        go = layout.Find("Center/Center/Spacer").gameObject;
        go = Make("LAN Role Select", go.transform);
        MakePath(go.transform, "Navigation");
        Transform lanType = MakePath(go.transform, "LAN Role Dialog/LAN Type").transform;
        MakeButton("Type Attacker", lanType, "Attacker");
        MakeButton("Type Defender", lanType, "Defender");
        LANSelectView lanSelectView = go.AddComponent<LANSelectView>();
        lanSelectView.lanSelectButtonPrefab = buttonPrefab;
        LANSelectInput lanSelectInput = go.AddComponent<LANSelectInput>();
        lanSelectView.SetLANSelectInput(lanSelectInput);
        lanSelectInput.SetLANSelectView(lanSelectView);
        iM.AddInput(lanSelectInput);
        vM.AddView(lanSelectView);
        // shown when the LAN host chooses its side (EnableScenarioLANSelectMenu)
        go.SetActive(false);
    }

    // **********************************************************   Prefabs

    private void BuildPrefabs()
    {
        // The holder is inactive, so templates below it neither render nor run Awake. Each
        // template keeps its own active flag on, so an Instantiate copy placed outside the holder
        // comes out active.
        prefabs = Make("Prefabs", transform).transform;
        prefabs.gameObject.SetActive(false);

        textPrefab = Template("Text");
        textPrefab.AddComponent<Text>();
        textPrefab.AddComponent<LayoutElement>();
        // The button template has an empty label.
        buttonPrefab = MakeButton("Button", prefabs, string.Empty);
        spacerPrefab = Template("Spacer");
        spacerPrefab.AddComponent<LayoutElement>();
        // A location is a button with a Masked Panel/Terrain image and a Highlight image added
        // below it.
        locationPrefab = MakeButton("Location", prefabs, string.Empty);
        MakePath(locationPrefab.transform, "Masked Panel/Terrain").AddComponent<Image>();
        MakePath(locationPrefab.transform, "Highlight").AddComponent<Image>();
        uiSpriteMaskPrefab = Template("Sprite Mask");
        uiSpriteMaskPrefab.AddComponent<SpriteRenderer>();

        spritePrefab = Template("Sprite");
        spritePrefab.AddComponent<SpriteRenderer>();
        // Each label becomes a child TextMesh with exactly that name, and the names differ in case
        // between templates: firepower here, Firepower for support weapons.
        mmcPrefab = CounterTemplate("MMC", "firepower", "range", "morale", "SprayingFire", "AssaultFire", "smoke");
        leaderPrefab = CounterTemplate("Leader", "DRM", "Morale");
        supportWeaponPrefab = CounterTemplate("Support Weapon", "Firepower", "Range", "SprayingFire");
        gunPrefab = CounterTemplate("Gun", "Caliber", "Type", "Ammo", "TargetType");
        residualFirepowerPrefab = CounterTemplate("Residual Firepower", "Label");
        acquiredPrefab = CounterTemplate("Acquired", "Label");
        counterFlagPrefab = CounterTemplate("Counter Flag", "Label");
        counterNamePrefab = Template("Counter Name");
        counterNamePrefab.AddComponent<TextMesh>();

        // Each array holds count templates named after its kind plus an index; for example, a
        // count of 13 gives Wood 0 to Wood 12.
        terrainColliderSpriteTerrainPrefabs = TerrainTemplates("Terrain", 6);
        terrainColliderSpriteWoodPrefabs = TerrainTemplates("Wood", 13);
        terrainColliderSpriteGullyPrefabs = TerrainTemplates("Gully", 12);
        terrainColliderSpriteGrainPrefabs = TerrainTemplates("Grain", 5);
        terrainColliderSpriteBuildingWoodPrefabs = TerrainTemplates("Building Wood", 16);
        terrainColliderSpriteBuildingStonePrefabs = TerrainTemplates("Building Stone", 42);
    }

    /// <summary>
    /// Make accepts a null parent, so calling this before BuildPrefabs has set prefabs would leave
    /// the object at the scene root, outside the inactive holder.
    /// </summary>
    private GameObject Template(string name)
    {
        return Make(name, prefabs);
    }

    // The templates a view instantiates are kept inactive below it, as its prefab's, and go with it.
    private static Transform Templates(GameObject owner)
    {
        // Each call makes a new holder, so a factory calls it once and parents all of its
        // templates there.
        GameObject templates = Make("Templates", owner.transform);
        templates.SetActive(false);
        return templates.transform;
    }

    // A counter sprite with its value labels.
    private GameObject CounterTemplate(string name, params string[] labels)
    {
        GameObject go = Template(name);
        go.AddComponent<SpriteRenderer>();
        foreach (string label in labels)
        {
            Make(label, go.transform).AddComponent<TextMesh>();
        }
        return go;
    }

    // Terrain sprites whose colliders are the hex they stand on.
    private GameObject[] TerrainTemplates(string name, int count)
    {
        // All templates share the same hex outline, of radius 0.5 in local units.
        GameObject[] templates = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            templates[i] = Template(name + " " + i);
            templates[i].AddComponent<SpriteRenderer>();
            templates[i].AddComponent<PolygonCollider2D>().SetPath(0, HexPath(Vector2.zero, 0.5f, 0));
        }
        return templates;
    }

    // The corners of a hex (flat top: corner 0 east) of the given radius, or of one of its sides (from corner
    // `side` to the next, as a band to the inner fraction) when inner > 0.
    private static Vector2[] HexPath(Vector2 center, float radius, float inner, int side = 0)
    {
        // A full hex has six points, and a side band has four.
        Vector2[] path = new Vector2[inner > 0 ? 4 : 6];
        for (int i = 0; i < path.Length; i++)
        {
            // A band's corners run side, side+1, side+1, side, so the quad goes out along the
            // outer edge and back along the inner edge without crossing. Side 5 gives corner 6,
            // which cosine and sine place on corner 0.
            int corner = inner > 0 ? side + (i < 2 ? i : 3 - i) : i;
            // Only the last two band points are pulled in to radius*inner. For example, radius
            // 0.5, inner 0.75 and side 1 give (0.25, 0.433), (-0.25, 0.433), (-0.1875, 0.325) and
            // (0.1875, 0.325).
            float r = inner > 0 && i >= 2 ? radius * inner : radius;
            float angle = corner * 60f * Mathf.Deg2Rad;
            path[i] = new Vector2(center.x + r * Mathf.Cos(angle), center.y + r * Mathf.Sin(angle));
        }
        return path;
    }

    // **********************************************************   Factories

    public GameObject CreateButton()
    {
        // The copy is made at the scene root with its own active flag on, so it is active even
        // though the template sits under the inactive holder.
        return Instantiate(buttonPrefab);
    }

    public GameObject CreateDialog()
    {
        GameObject dialog = MakeDialog("Dialog");
        // MakeDialog has created Panel/Vert Divider, so this Find succeeds; the factories below
        // rely on the same path.
        Transform divider = dialog.transform.Find("Panel/Vert Divider");
        MakeText(divider, "Text", string.Empty);
        MakePath(divider, "Horiz Divider");
        return dialog;
    }

    public GameObject CreateNewMapDialog()
    {
        GameObject dialog = MakeDialog("New Map Dialog");
        Transform divider = dialog.transform.Find("Panel/Vert Divider");
        MakeText(divider, "Size", "Width and height in hexes");
        // The fields start with the text 20 and 10; InputField holds strings.
        MakePath(divider, "Width Input").AddComponent<InputField>().text = "20";
        MakePath(divider, "Height Input").AddComponent<InputField>().text = "10";
        MakePath(divider, "Horiz Divider");
        return dialog;
    }

    public GameObject CreateChangeAmmoDialog()
    {
        GameObject dialog = MakeDialog("Change Ammo Dialog");
        Transform divider = dialog.transform.Find("Panel/Vert Divider");
        Transform background = MakePath(divider, "PanelVert/Ammo Background").transform;
        Dropdown ammo = MakePath(background, "Ammo Section/Ammo Dropdown").AddComponent<Dropdown>();
        Dropdown target = MakePath(background, "Target Section/Target Dropdown").AddComponent<Dropdown>();
        MakePath(divider, "Horiz Divider");
        ChangeAmmoDialogView view = dialog.AddComponent<ChangeAmmoDialogView>();
        // the prefab's dropdowns hand the chosen option to the view
        ammo.onValueChanged.AddListener(value => view.ClickedAmmoDropdown());
        // The index that onValueChanged passes is discarded, so only the notification reaches the
        // view.
        target.onValueChanged.AddListener(value => view.ClickedTargetDropdown());
        return dialog;
    }

    public GameObject CreateNameUnitDialog()
    {
        GameObject dialog = MakeDialog("Name Unit Dialog");
        Transform divider = dialog.transform.Find("Panel/Vert Divider");
        MakePath(divider, "PanelVert/Name Background/Name Section/Name Input").AddComponent<InputField>();
        MakePath(divider, "Horiz Divider");
        dialog.AddComponent<NameUnitDialogView>();
        return dialog;
    }

    public GameObject CreateFileExplorerDialog()
    {
        GameObject dialog = MakeDialog("File Explorer Dialog");
        Transform divider = MakePath(dialog.transform, "Divider").transform;
        Transform left = MakePath(divider, "Left").transform;
        MakePath(left, "File Inspector Background/Scroll Rect File Inspector/Scroll Rect Content");
        MakePath(left, "File Inspector Input").AddComponent<InputField>();
        MakeText(divider, "Right/Text", string.Empty);
        MakePath(dialog.transform, "File Inspector Navigation");
        FileExplorerView view = dialog.AddComponent<FileExplorerView>();
        // The line template is kept under the dialog's own Templates holder, while the column
        // template is the shared text template.
        view.fileExplorerLinePrefab = Make("File Line", Templates(dialog));
        view.fileExplorerLinePrefab.AddComponent<Image>();
        view.fileExplorerLinePrefab.AddComponent<Button>();
        view.fileExplorerColumnPrefab = textPrefab;
        dialog.AddComponent<FileExplorerInput>();
        return dialog;
    }

    public GameObject CreateCreateMatchDialog()
    {
        GameObject dialog = MakeDialog("Create Match Dialog");
        // Content is a new child of the Panel that MakeDialog made; Find relies on that name.
        Transform content = MakePath(dialog.transform.Find("Panel"), "Content").transform;
        MakeText(content, "Scenario Label", "Scenario");
        InputField scenario = MakePath(content, "Scenario").AddComponent<InputField>();
        // The scenario field is display-only, so the user cannot edit it.
        scenario.interactable = false;
        GameObject role = MakeButton("Role", content, string.Empty);
        MakeText(content, "Match Name Label", "Match name");
        InputField matchName = MakePath(content, "Match Name").AddComponent<InputField>();
        MakePath(content, "Navigation");
        // the input's Awake listens to the role button: it awakes once the button is set
        dialog.SetActive(false);
        CreateMatchInput input = dialog.AddComponent<CreateMatchInput>();
        input.inputFieldCreateMatchName = matchName;
        input.inputFieldCreateMatchScenario = scenario;
        input.buttonCreateMatchRole = role.GetComponent<Button>();
        dialog.AddComponent<CreateMatchView>();
        // Reactivating runs the Awake of CreateMatchInput with its three fields already set.
        // CreateMatchView was also added while the dialog was inactive, so its Awake runs here
        // too.
        dialog.SetActive(true);
        return dialog;
    }

    public GameObject CreateLogFileView()
    {
        // Made at the scene root, not under the canvas. Find("Panel") works because MakeText has
        // just created Panel on its path.
        GameObject go = Make("Log File", null);
        MakeText(go.transform, "Panel/PanelHeadline/Text", string.Empty);
        Transform buttons = MakePath(go.transform.Find("Panel"), "PanelButtons").transform;
        MakeButton("ButtonPause", buttons, string.Empty);
        MakeButton("ButtonStop", buttons, "Stop");
        MakePath(buttons, "Slider").AddComponent<Slider>();
        MakeText(buttons, "Text", string.Empty);
        return go;
    }

    public GameObject CreateChatView()
    {
        GameObject go = Make("Chat", canvas);
        MakePath(go.transform, "Log Background/Scroll Rect Console Log/Scroll Rect Console Log Content").AddComponent<RectTransform>();
        MakePath(go.transform.Find("Log Background"), "Scrollbar Console Log").AddComponent<Scrollbar>();
        MakePath(go.transform, "Input Layout/Chat Input").AddComponent<InputField>();
        GameObject showHide = MakeButton("Console ShowHide", go.transform, "Show Chat");
        ChatView view = go.AddComponent<ChatView>();
        view.consoleViewLoglinePrefab = textPrefab;
        ChatInput input = go.AddComponent<ChatInput>();
        showHide.GetComponent<Button>().onClick.AddListener(view.ShowHide);
        // The chat input reaches iM only through the chatInput field: it is not added with
        // AddInput, and no view is registered with vM here.
        iM.chatInput = input;
        return go;
    }

    public MapView CreateMapView()
    {
        GameObject go = Make("MapView", null);
        GameObject anchor = Make("CameraAnchor", go.transform);
        // The camera sits under a CameraAnchor child. Its z of -10 puts objects at z 0 in front of
        // it, as a Unity camera looks along +z.
        Camera camera = Make("MapCamera", anchor.transform).AddComponent<Camera>();
        camera.orthographicSize = 250f;
        camera.transform.position = new Vector3(0f, 0f, -10f);
        MapView mapView = go.AddComponent<MapView>();
        Transform templates = Templates(go);
        mapView.cursorTextPrefab = Make("Cursor Text", templates);
        mapView.cursorTextPrefab.AddComponent<TextMesh>();
        // Both fields refer to the same template object.
        mapView.movingStackMFPrefab = mapView.cursorTextPrefab;
        mapView.buildingLineCastIdentfier = Make("Building Linecast Identifier", templates);
        mapView.buildingLineCastIdentfier.AddComponent<TerrainLinecastIdentifier>();
        mapView.hexPolygon = Make("Hex Polygon", templates);
        mapView.hexPolygon.AddComponent<PolygonCollider2D>().SetPath(0, HexPath(Vector2.zero, 0.5f, 0));
        mapView.hexPolygon.transform.localScale = Vector3.one * (Map.SCALE / Map.HEIGHT_SCALE);
        // hex side North (corners 1 to 2) and vertex NorthWest (corner 2): the map view turns them to each direction
        mapView.hexSidePrefab = Make("HexSide Collider", templates);
        mapView.hexSidePrefab.AddComponent<PolygonCollider2D>().SetPath(0, HexPath(Vector2.zero, 0.5f, 0.75f, 1));
        mapView.hexVertexPrefab = Make("HexVertex Collider", templates);
        // HexPath(...)[2] is corner 2 of the hex of radius 0.5, at (-0.25, 0.433); a small hex of
        // radius 0.1 around that point forms the vertex collider.
        mapView.hexVertexPrefab.AddComponent<PolygonCollider2D>().SetPath(0, HexPath(HexPath(Vector2.zero, 0.5f, 0)[2], 0.1f, 0));
        return mapView;
    }

    public void DestroyMapView(MapView mapView)
    {
        // Unity's Destroy takes effect at the end of the frame, so the map view object still
        // exists for the rest of this frame.
        Destroy(mapView.gameObject);
    }

    public MapInput CreateMapInput()
    {
        return Make("MapInput", null).AddComponent<MapInput>();
    }

    public GameObject CreateStackInspector()
    {
        GameObject go = Make("Stack Inspector", null);
        MakeText(go.transform, "PanelHeadline/Text", string.Empty);
        BuildCountersInspector(go.transform);
        InspectorCountersView view = go.AddComponent<InspectorCountersView>();
        // Must run before the next line, which adds a component to the counterColPrefab that this
        // call creates.
        SetCountersInspectorPrefabs(view);
        view.counterColPrefab.AddComponent<InspectorCountersViewButtonHandler>();
        InspectorCountersInput input = go.AddComponent<InspectorCountersInput>();
        Transform headline = go.transform.Find("PanelHeadline");
        // The headline buttons call the input directly through onClick listeners.
        MakeButton("Button Back", headline, "Back").GetComponent<Button>().onClick.AddListener(input.ClickedBackButton);
        MakeButton("Button Properties", headline, "Properties").GetComponent<Button>().onClick.AddListener(input.ClickedPropertiesButton);
        MakeButton("Button Report", headline, "Report").GetComponent<Button>().onClick.AddListener(input.ClickedReportButton);
        return go;
    }

    public GameObject CreateKIAInspector()
    {
        GameObject dialog = Make("KIA Inspector", null);
        MakeText(dialog.transform, "Panel/DialogHeadline/Text", string.Empty);
        Transform divider = MakePath(dialog.transform.Find("Panel"), "Vert Divider").transform;
        // The KIA inspector builds the same counter panels as the stack inspector, but under
        // Panel/Vert Divider/PanelVert/Background.
        BuildCountersInspector(MakePath(divider, "PanelVert/Background").transform);
        MakePath(divider, "Horiz Divider");
        InspectorKIAView view = dialog.AddComponent<InspectorKIAView>();
        // InspectorKIAView is accepted where an InspectorCountersView is expected, so it gets the
        // same templates; only the button handler differs.
        SetCountersInspectorPrefabs(view);
        view.counterColPrefab.AddComponent<InspectorKIAViewButtonHandler>();
        dialog.AddComponent<InspectorKIAInput>();
        return dialog;
    }

    public GameObject CreateEventPanel()
    {
        GameObject go = Make("Event Panel", null);
        MakePath(go.transform, "Event Scroll Rect/Event Content");
        EventPanelView view = go.AddComponent<EventPanelView>();
        Transform templates = Templates(go);
        view.eventDetailPrefab = Make("Event Detail", templates);
        view.eventDetailPrefab.AddComponent<Image>();
        MakeButton("Event Detail Dismiss", view.eventDetailPrefab.transform, "Dismiss");
        MakeButton("Event Detail Show", view.eventDetailPrefab.transform, "Show");
        // Detail lines and columns reuse the shared spacer and text templates.
        view.eventDetailLinePrefab = spacerPrefab;
        view.eventDetailColumnPrefab = textPrefab;
        go.AddComponent<EventPanelInput>();
        return go;
    }

    public GameObject CreateCloseCombatInspector()
    {
        GameObject go = Make("Close Combat Inspector", null);
        Transform scrollRect = MakePath(go.transform, "Divider/Counters Background/Scroll Rect CC Inspector").transform;
        MakePath(scrollRect, "Scroll Rect Content");
        Transform toggle = MakePath(go.transform, "Toggle Buttons").transform;
        MakeButton("Button Attacker", toggle, "Attacker");
        MakeButton("Button Defender", toggle, "Defender");
        MakeText(go.transform, "Ambush Status/Ambush Status Text Attacker", string.Empty);
        MakeText(go.transform.Find("Ambush Status"), "Ambush Status Text Defender", string.Empty);
        CloseCombatAttackView view = go.AddComponent<CloseCombatAttackView>();
        Transform templates = Templates(go);
        view.counterRowPrefab = Make("CC Counter Row", templates);
        view.counterRowPrefab.AddComponent<LayoutElement>();
        // Both columns of a row are built alike, each with an image and its own row handler
        // component.
        foreach (string column in new string[] { "Column Attacker", "Column Defender" })
        {
            GameObject c = Make(column, view.counterRowPrefab.transform);
            c.AddComponent<Image>();
            c.AddComponent<CloseCombatInspectorDropDragHandlerRow>();
        }
        MakeText(view.counterRowPrefab.transform, "Column Info/Odds", string.Empty);
        MakeButton("Button", view.counterRowPrefab.transform.Find("Column Info"), string.Empty);
        view.counterColPrefab = Make("CC Counter Col", templates);
        view.counterColPrefab.AddComponent<Image>();
        view.counterColPrefab.AddComponent<CloseCombatInspectorDropDragHandlerCounter>();
        view.smcCounterColPrefab = Make("CC SMC Counter Col", templates);
        MakePath(view.smcCounterColPrefab.transform, "SMC").AddComponent<Image>();
        MakePath(view.smcCounterColPrefab.transform, "LockStatus").AddComponent<Image>();
        view.smcCounterColPrefab.AddComponent<CloseCombatInspectorDropDragHandlerCounter>();
        view.uiSpriteMaskPrefab = uiSpriteMaskPrefab;
        go.AddComponent<CloseCombatAttackInput>();
        return go;
    }

    public GameObject CreateSetupPhaseView()
    {
        // The only factory product placed inside the layout; it goes under Center/Right, from
        // BuildScene.
        GameObject go = Make("Setup Phase", canvas.Find("Layout/Center/Right"));
        MakeText(go.transform, "Panel/Text", string.Empty);
        go.AddComponent<SetupPhaseView>();
        go.AddComponent<SetupPhaseInput>();
        return go;
    }

    public GameObject CreateHexBuilder()
    {
        GameObject go = Make("Hex Builder", null);
        MakePath(go.transform, "Locations Background/Scroll Rect/Scroll Rect Content Location Inspector");
        Transform inputs = MakePath(go.transform, "PanelInputs").transform;
        Dropdown typeDropdown = MakePath(inputs, "TypeDropdown").AddComponent<Dropdown>();
        InputField rotationInput = MakePath(inputs, "RotationInput").AddComponent<InputField>();
        Slider rotationSlider = MakePath(inputs, "RotationSlider").AddComponent<Slider>();
        InputField scaleInput = MakePath(inputs, "ScaleInput").AddComponent<InputField>();
        Slider scaleSlider = MakePath(inputs, "ScaleSlider").AddComponent<Slider>();
        // A Slider's range defaults to 0 to 1; only the scale slider's top is raised to 5, and the
        // rotation slider keeps 0 to 1.
        scaleSlider.maxValue = 5f;
        InputField heightInput = MakePath(inputs, "HeightInput").AddComponent<InputField>();
        HexBuilderView view = go.AddComponent<HexBuilderView>();
        view.variantPrefab = locationPrefab;
        view.buttonPrefab = buttonPrefab;
        go.AddComponent<HexBuilderInput>();
        // The sliders and the dropdown notify on every value change, while the inputs notify only
        // through onEndEdit, once editing ends. The passed value is discarded each time.
        typeDropdown.onValueChanged.AddListener(v => view.SetType());
        rotationSlider.onValueChanged.AddListener(v => view.SetRotationSlider());
        scaleSlider.onValueChanged.AddListener(v => view.SetScaleSlider());
        rotationInput.onEndEdit.AddListener(s => view.SetRotationInput());
        scaleInput.onEndEdit.AddListener(s => view.SetScaleInput());
        heightInput.onEndEdit.AddListener(s => view.SetHeightInput());
        return go;
    }

    public GameObject CreateHexInspector()
    {
        GameObject go = Make("Hex Inspector", null);
        MakePath(go.transform, "Locations Background/Scroll Rect/Scroll Rect Content Location Inspector");
        MakePath(go.transform, "Properties Background/Hex Inspector Properties/Scroll Rect Hex Inspector Properties");
        // The button starts with an empty label; its click goes to the input's
        // ClickedShowProperties.
        GameObject showHide = MakeButton("Hex Inspector ShowHide Properties", go.transform, string.Empty);
        InspectorHexView view = go.AddComponent<InspectorHexView>();
        view.locationPrefab = locationPrefab;
        view.propertyPrefab = textPrefab;
        view.propertyRowPrefab = spacerPrefab;
        view.buttonPrefab = buttonPrefab;
        InspectorHexInput input = go.AddComponent<InspectorHexInput>();
        showHide.GetComponent<Button>().onClick.AddListener(input.ClickedShowProperties);
        return go;
    }

    // The counters and details panels of a counters inspector.
    private static void BuildCountersInspector(Transform root)
    {
        // Makes the counter scroll area with its row and counter placeholders under Counter
        // Background, and an empty PanelDetails beside it.
        Transform divider = MakePath(root, "Counter Background/Counter Divider").transform;
        MakePath(divider, "Scrollbar Counter Inspector Vertical").AddComponent<Scrollbar>();
        MakePath(divider, "Scroll Rect Counter Inspector/Scroll Rect Content Counter Inspector/InspectorViewCounterRow/InspectorViewCounter");
        MakePath(root, "PanelDetails");
    }

    // The templates of a counters inspector; its counter column gets the button handler of its kind.
    private void SetCountersInspectorPrefabs(InspectorCountersView view)
    {
        // counterRowPrefab and propertyRowPrefab are the same spacer template, and propertyPrefab
        // and reportEventLinePrefab are the same text template; only the counter column, flag and
        // hex divider are new objects.
        Transform templates = Templates(view.gameObject);
        view.counterRowPrefab = spacerPrefab;
        view.counterColPrefab = Make("Counter Col", templates);
        view.counterColPrefab.AddComponent<Image>();
        view.counterColFlagPrefab = Make("Counter Col Flag", templates);
        view.counterColFlagPrefab.AddComponent<Image>();
        view.counterHexDivider = Make("Counter Hex Divider", templates);
        MakeText(view.counterHexDivider.transform, "Text", string.Empty);
        view.propertyPrefab = textPrefab;
        view.propertyRowPrefab = spacerPrefab;
        view.uiSpriteMaskPrefab = uiSpriteMaskPrefab;
        view.reportEventLinePrefab = textPrefab;
    }

    // A dialog as ViewManager fills it: its headline, and the divider that takes its text and buttons.
    private GameObject MakeDialog(string name)
    {
        // Made at the scene root; the callers parent or place it themselves.
        GameObject dialog = Make(name, null);
        MakeText(dialog.transform, "Panel/Dialog Headline/Text", string.Empty);
        // Find("Panel") returns the Panel that MakeText has just created, so the divider sits
        // beside Dialog Headline under the same Panel.
        MakePath(dialog.transform.Find("Panel"), "Vert Divider");
        return dialog;
    }

    private static GameObject Make(string name, Transform parent)
    {
        GameObject go = new GameObject();
        go.name = name;
        if (parent != null)
        {
            // worldPositionStays false keeps the new object's default local position, rotation and
            // scale under the parent; a null parent leaves the object at the scene root.
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    // Makes the objects of path (e.g. "Panel/Dialog Headline/Text") below parent; returns the last one.
    private static GameObject MakePath(Transform parent, string path)
    {
        GameObject go = null;
        // Each segment becomes a new child of the previous one and never reuses an existing object
        // of the same name; this is how BuildScene ends up with Center/Center.
        foreach (string name in path.Split('/'))
        {
            go = Make(name, parent);
            parent = go.transform;
        }
        return go;
    }

    private static Text MakeText(Transform parent, string path, string text)
    {
        // Adds the Text to the last object of the path, so "Panel/Text" puts the text on Text, not
        // on Panel.
        Text t = MakePath(parent, path).AddComponent<Text>();
        t.text = text;
        return t;
    }

    // A button as the UI prefab holds it: its image, the button, the pointer handler and the label below.
    private static GameObject MakeButton(string name, Transform parent, string label)
    {
        GameObject go = Make(name, parent);
        go.AddComponent<Image>();
        go.AddComponent<Button>();
        // The label goes on a Text child, so the button's own object holds only the image, the
        // button and the handler.
        go.AddComponent<ButtonEventHandler>();
        MakeText(go.transform, "Text", label);
        return go;
    }

    // **********************************************************   Background and sound

    public void ShowBackgroundImage()
    {
        backgroundImage.SetActive(true);
    }

    public void HideBackgroundImage()
    {
        backgroundImage.SetActive(false);
    }

    // The stand-in has no sound: nothing is played.
    public void PlaySound(int sound)
    {
    }

    // **********************************************************   Helpers

    // Marks a value (a caught exception, a result) as deliberately unused.
    public static void DefNull(object o)
    {
    }

    public static string SerializeObject(object o, XmlSerializer xs)
    {
        // The bytes carry no byte-order mark, so the decoded string starts directly with the XML
        // declaration.
        return SerializeObject(SerializeObjectGetBytes(o, xs));
    }

    public static string SerializeObject(byte[] utf8ByteArray)
    {
        return new UTF8Encoding(false).GetString(utf8ByteArray);
    }

    public static byte[] SerializeObjectGetBytes(object o, XmlSerializer xs)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            // UTF8Encoding(false) leaves out the byte-order mark, and the other helpers here use
            // the same encoding in both directions.
            settings.Encoding = new UTF8Encoding(false);
            settings.Indent = true;
            // The inner using disposes and flushes the writer before ms.ToArray, so the writer's
            // buffered output is in the stream when it is read.
            using (XmlWriter xw = XmlWriter.Create(ms, settings))
            {
                xs.Serialize(xw, o);
            }
            return ms.ToArray();
        }
    }

    public static object DeserializeObject(string s, XmlSerializer xs)
    {
        using (StringReader reader = new StringReader(s))
        {
            return xs.Deserialize(reader);
        }
    }

    public static object DeserializeObject(byte[] utf8ByteArray, XmlSerializer xs)
    {
        using (MemoryStream ms = new MemoryStream(utf8ByteArray))
        {
            // Here the XML reader finds the encoding from the bytes themselves.
            return xs.Deserialize(ms);
        }
    }

    public static byte[] StringToUTF8ByteArray(string s)
    {
        return new UTF8Encoding(false).GetBytes(s);
    }

    public static string GetMD5(byte[] bytes)
    {
        StringBuilder sb = new StringBuilder();
        // Each hash byte becomes two lowercase hex digits, so the 16-byte MD5 gives a 32-character
        // string; for example, byte 10 becomes 0a.
        foreach (byte b in MD5.HashData(bytes))
        {
            sb.Append(b.ToString("x2"));
        }
        return sb.ToString();
    }

    // The seed of a match's dice; the master sends it to the other player.
    public static int GetRandomSeed()
    {
        // The int overload excludes its upper bound, so seeds run from 0 to int.MaxValue - 1.
        return UnityEngine.Random.Range(0, int.MaxValue);
    }

    // The size of a UI rectangle in world units.
    public static Vector2 GetRTWorldSize(RectTransform rT)
    {
        Vector3[] corners = new Vector3[4];
        rT.GetWorldCorners(corners);
        // Corners come bottom-left, top-left, top-right, bottom-right, so corners 0 and 2 are
        // opposite; Abs keeps the size positive when the rectangle is flipped.
        return new Vector2(Mathf.Abs(corners[2].x - corners[0].x), Mathf.Abs(corners[2].y - corners[0].y));
    }

    // Scales a sprite so that it fits into worldSize, times factor.
    public static void ScaleTransformToWorldSize(Transform t, Vector2 worldSize, float factor)
    {
        // t must carry a Renderer itself, since GetComponent does not search its children.
        Bounds bounds = t.GetComponent<Renderer>().bounds;
        // The smaller ratio keeps the aspect. For example, bounds of 2 by 1 fitted into 4 by 4
        // with factor 0.5 give min(2, 4) * 0.5 = 1, so the sprite stays 2 by 1. The scale
        // multiplies the current localScale, so repeated calls compound, and z is reset to 1.
        float scale = Mathf.Min(worldSize.x / bounds.size.x, worldSize.y / bounds.size.y) * factor;
        t.localScale = new Vector3(t.localScale.x * scale, t.localScale.y * scale, 1f);
    }
}
