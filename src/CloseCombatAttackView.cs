/*
 * Builds the close combat inspector panel for one CloseCombatAttack as a scrollable grid. Each row
 * pairs attacker group i with defender group i, each cell in a row holds one unit counter sprite,
 * and a side column shows that row's odds and an attack button. InspectCloseCombat finds the
 * attack at a location, InspectCloseCombatAttack clears the old grid through Reset and rebuilds it
 * from the groups as the chosen side sees them, and ShowCloseCombatOdds then fills in the odds and
 * buttons row by row. AddUnit must run for a unit before AddCounterToUI, because AddCounterToUI
 * reads the sprite and sprite flags that AddUnit stores under the unit id.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class CloseCombatAttackView : AbstractView
{

    /// <summary>
    /// The attack being shown. It is null until the first inspection, and RefreshCCView and the
    /// public InspectCloseCombat do nothing while it is null.
    /// </summary>
    public CloseCombatAttack closeCombatAttack;
    public GameObject counterRowPrefab,counterColPrefab,smcCounterColPrefab,uiSpriteMaskPrefab;
    /// <summary>
    /// Maps a (row, column) cell in the attacker half of the grid to the id of the unit drawn
    /// there, and the next map does the same for the defender half. AddCounterToUI fills both maps
    /// and Reset clears them.
    /// </summary>
    public Dictionary<KeyPair, int> attackerCounterRowsColsToID;
    public Dictionary<KeyPair, int> defenderCounterRowsColsToID;

    /// <summary>
    /// The side whose view of the groups is on display. RefreshCCView passes it back so that a
    /// redraw keeps showing the same side.
    /// </summary>
    private string currentViewSide;

    private Transform uiSpriteMask;

    private InputManager inputManager;
    private CloseCombatAttackInput closeCombatAttackInput;

    private Transform content;
    private List<Text> uiOddsRows;
    private List<Button> uiAttackButtonRows;
    /// <summary>
    /// uiCounterRows holds one whole row object per grid row, shared by both halves. The attacker
    /// and defender lists hold that row's two halves at the same index.
    /// </summary>
    private List<Transform> uiCounterRows, uiCounterRowsAttacker, uiCounterRowsDefender;
    /// <summary>
    /// For each row, the highlight images of its cells in column order, so [row][col] gives the
    /// image of one cell.
    /// </summary>
    private List<List<Image>> uiCounterColsAttacker, uiCounterColsDefender;

    /// <summary>
    /// For each unit id, the flags returned by sprite creation. AddCounterToUI uses them to size
    /// the row height.
    /// </summary>
    private  Dictionary<int, int> counterSpriteFlags;
    /// <summary>
    /// For each unit id, the counter sprite shown in the grid. It is public so the drag handlers
    /// can clone and recolour it.
    /// </summary>
    public Dictionary<int, GameObject> counterSprites;

    /// <summary>
    /// One sorted list per group, in group order. A list's position becomes the row index, and the
    /// sort order inside it becomes the column index.
    /// </summary>
    private List<SortedList<int, Unit>> countersSortedAttacker, countersSortedDefender;

    private Dictionary<int, KeyPair> attackerCounterIDToRowsCols, defenderCounterIDToRowsCols;
    private Dictionary<int, bool> attackerCounterIsSelected, defenderCounterIsSelected;

    private Button inspectAttackerButton,inspectDefenderButton;

    private Text ambushStatusAttacker, ambushStatusDefender;

    private static float INFANTRY_SCALE = 0.4f;
    /// <summary>
    /// Running column and row indices used while the grid is laid out.
    /// </summary>
    private int unitCol,unitRow;

    /// <summary>
    /// False when the side on display is not the actor's own side. A false value turns off the
    /// attack buttons and all drag and drop.
    /// </summary>
    public bool viewingMySide;

    private InspectorCloseCombatViewMode mode;

    void Awake()
    {
        // Awake looks up fixed child paths, so renaming these children breaks the view at startup.
        content = transform.Find("Divider/Counters Background/Scroll Rect CC Inspector/Scroll Rect Content").transform;

        Transform t = transform.Find("Toggle Buttons/Button Attacker").transform;
        inspectAttackerButton = t.GetComponent<Button>();
        // The listener reads closeCombatAttackInput when the button is clicked, not now, so
        // SetInput only has to run before the first click.
        inspectAttackerButton.onClick.AddListener(delegate { closeCombatAttackInput.InspectAttacker(); });

        t = transform.Find("Toggle Buttons/Button Defender").transform;
        inspectDefenderButton = t.GetComponent<Button>();
        inspectDefenderButton.onClick.AddListener(delegate { closeCombatAttackInput.InspectDefender(); });

        // Both toggles start disabled. InspectCloseCombat later enables the toggle for the side
        // that is not on display.
        inspectAttackerButton.interactable = false;
        inspectDefenderButton.interactable = false;

        ambushStatusAttacker = GameObject.Find("Ambush Status/Ambush Status Text Attacker").GetComponent<Text>();
        ambushStatusDefender = GameObject.Find("Ambush Status/Ambush Status Text Defender").GetComponent<Text>();

        // Passing false keeps the local position, rotation and scale, not the world values, when
        // the panel is moved under the Canvas.
        transform.SetParent(GameObject.Find("Canvas").transform, false);

        // Setup must run before HideCCInspector and before any inspection, because Reset and the
        // layout code expect the collections to exist.
        Setup();

        HideCCInspector();
    }

    public void SetInput(CloseCombatAttackInput aI, ViewManager vM_)
    {
        closeCombatAttackInput = aI;
        vM = vM_;
    }

    private void Setup()
    {
        uiCounterRows = new List<Transform>();

        uiOddsRows = new List<Text>();
        uiAttackButtonRows = new List<Button>();

        uiCounterRowsAttacker = new List<Transform>();
        uiCounterColsAttacker = new List<List<Image>>();

        uiCounterRowsDefender = new List<Transform>();
        uiCounterColsDefender = new List<List<Image>>();

        attackerCounterIDToRowsCols = new Dictionary<int, KeyPair>();
        attackerCounterIsSelected = new Dictionary<int, bool>();

        defenderCounterIDToRowsCols = new Dictionary<int, KeyPair>();
        defenderCounterIsSelected = new Dictionary<int, bool>();

        counterSprites = new Dictionary<int, GameObject>();
        counterSpriteFlags = new Dictionary<int, int>();

        countersSortedAttacker = new List<SortedList<int, Unit>>();
        countersSortedDefender = new List<SortedList<int, Unit>>();

        attackerCounterRowsColsToID = new Dictionary<KeyPair, int>();
        defenderCounterRowsColsToID = new Dictionary<KeyPair, int>();
    }

    /// <summary>
    /// Empties the grid before a rebuild. It destroys the row objects and counter sprites, clears
    /// every lookup, and then leaves exactly one empty row so the first counter has a row to go
    /// into.
    /// </summary>
    private void Reset()
    {
        foreach(Transform t in uiCounterRows)
        {
            Destroy(t.gameObject);
        }

        uiCounterRows.Clear();

        uiOddsRows.Clear();
        uiAttackButtonRows.Clear();

        currentViewSide = string.Empty;
        // viewingMySide is set back to true here, before the caller picks a side, so the spare row
        // built below always gets the own-side grey.
        viewingMySide = true;

        attackerCounterIDToRowsCols.Clear();
        attackerCounterIsSelected.Clear();
        attackerCounterRowsColsToID.Clear();

        uiCounterRowsAttacker.Clear();
        uiCounterColsAttacker.Clear();

        countersSortedAttacker.Clear();

        // This must be cleared before AddUnit runs again, since its Add throws on a unit id that
        // is already present.
        counterSpriteFlags.Clear();

        defenderCounterIDToRowsCols.Clear();
        defenderCounterIsSelected.Clear();
        defenderCounterRowsColsToID.Clear();

        uiCounterRowsDefender.Clear();
        uiCounterColsDefender.Clear();

        countersSortedDefender.Clear();

        AddUICounterRow();

        inspectAttackerButton.interactable = false;
        inspectDefenderButton.interactable = false;

        foreach (KeyValuePair<int, GameObject> kV in counterSprites)
        {
            Destroy(kV.Value);
        }

        counterSprites.Clear();

        // The mask is built only once and is kept across rebuilds.
        if (uiSpriteMask == null)
        {
            SetupSpriteMask();
        }
    }

    /// <summary>
    /// Sizes a sprite mask to the world size of the scroll rect by dividing the rect size by the
    /// mask's current bounds on each axis. For example, a 4 by 3 rect with 2 by 1 bounds gives a
    /// scale of (2, 3, 1).
    /// </summary>
    private void SetupSpriteMask()
    {
        Transform t = transform.Find("Divider/Counters Background/Scroll Rect CC Inspector").transform;
        RectTransform rT = t.GetComponent<RectTransform>();
        Vector2 vector2 = Game.GetRTWorldSize(rT);

        uiSpriteMask = Instantiate(uiSpriteMaskPrefab).transform;

        uiSpriteMask.localScale = new Vector3(vector2.x / uiSpriteMask.GetComponent<Renderer>().bounds.size.x, vector2.y / uiSpriteMask.GetComponent<Renderer>().bounds.size.y, 1.0f);

        // Setting parent keeps the world position, so localPosition is set to zero afterwards to
        // put the mask on the scroll rect's origin.
        uiSpriteMask.parent = t;
        uiSpriteMask.GetComponent<SpriteRenderer>().sortingLayerName = Game.SORTING_LAYER_UI;

        uiSpriteMask.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Only Off moves the panel. Turning the mode On leaves the position as it is, and
    /// InspectCloseCombatAttack moves the panel back to the origin.
    /// </summary>
    private void SetMode(InspectorCloseCombatViewMode mode_)
    {
        mode = mode_;

        if (mode == InspectorCloseCombatViewMode.Off)
        {
            // Hiding moves the panel to x = 500 instead of deactivating it, so its objects and
            // listeners stay alive.
            transform.position = new Vector3(500.0f, 0.0f, 0.0f);
        }
    }

    public void RefreshCCView(Location l)
    {
        // Redraws only when this location's attack is already on display and the inspector is on.
        // Any other location is ignored.
        if ((closeCombatAttack == null) || (closeCombatAttack.location != l) || (mode == InspectorCloseCombatViewMode.Off))
        {
            return;
        }

        InspectCloseCombat(l, vM.game.ww2t.guiActor, currentViewSide);
    }

    public void SelectLocation(Location l, string actor)
    {
        // Reacts only during the close combat phase of a scenario, and only to the actor at the
        // GUI. The view then shows that actor's own side.
        if ((vM.game.ww2t.ww2tmode == WW2TMode.Scenario) && (vM.game.ww2t.scenario.phaseName == Scenario.PHASE_NAME_CLOSE_COMBAT) && (actor == vM.game.ww2t.guiActor))
        {
            InspectCloseCombat(l, actor, actor);
        }
    }

    public void DeselectLocation(Location l, string actor)
    {
        if ((vM.game.ww2t.ww2tmode == WW2TMode.Scenario) && (vM.game.ww2t.scenario.phaseName == Scenario.PHASE_NAME_CLOSE_COMBAT) && (actor == vM.game.ww2t.guiActor))
        {
            UninspectCloseCombat(l, actor);
        }
    }

    public void SwitchPlayer()
    {
        // Any change of player during close combat hides the inspector until the next inspection.
        if (vM.game.ww2t.scenario.phaseName == Scenario.PHASE_NAME_CLOSE_COMBAT)
        {
            HideCCInspector();
        }
    }

    private void UninspectCloseCombat(Location l, string actor)
    {
        if (vM.game.ww2t.scenario.IsCloseCombatAttackLocation(l))
        {
            HideCCInspector();
        }
    }

    /// <summary>
    /// Changes the side shown for the attack already on display. It does nothing before the first
    /// inspection.
    /// </summary>
    public void InspectCloseCombat(string actor, string viewSide)
    {
        if (closeCombatAttack != null)
        {
            InspectCloseCombat(closeCombatAttack.location, actor, viewSide);
        }
    }

    public void ShowCCInspector()
    {
        SetMode(InspectorCloseCombatViewMode.On);
    }

    public void HideCCInspector()
    {
        SetMode(InspectorCloseCombatViewMode.Off);
    }

    /// <summary>
    /// Does nothing unless the location holds a close combat attack. After the rebuild, the toggle
    /// for the side on display is disabled and the other one enabled, so a click on an enabled
    /// toggle always switches sides.
    /// </summary>
    private void InspectCloseCombat(Location l, string actor, string viewSide)
    {
        if (vM.game.ww2t.scenario.IsCloseCombatAttackLocation(l))
        {
            CloseCombatAttack cCA = vM.game.ww2t.scenario.GetCloseCombatAttack(l);

            InspectCloseCombatAttack(cCA, actor, viewSide);

            if (viewSide == vM.game.ww2t.scenario.attacker)
            {
                inspectAttackerButton.interactable = false;
                inspectDefenderButton.interactable = true;
            }
            else
            {
                inspectAttackerButton.interactable = true;
                inspectDefenderButton.interactable = false;
            }

            // The odds use the shown side's columns and group lists, which are the same lists the
            // rows were built from.
            if (viewSide == vM.game.ww2t.scenario.attacker)
            {
                ShowCloseCombatOdds(cCA.attackerCCTColumns,cCA.attackerGroupsOfAttacker, cCA.defenderGroupsOfAttacker);
            }
            else
            {
                ShowCloseCombatOdds(cCA.defenderCCTColumns,cCA.defenderGroupsOfDefender, cCA.attackerGroupsOfDefender);
            }
        }
    }

    private void InspectCloseCombatAttack(CloseCombatAttack closeCombatAttack_,string actor, string viewSide)
    {
        // The attack is stored first because AddUnit reads each unit's sort key from it.
        closeCombatAttack = closeCombatAttack_;
        ShowCCInspector();

        Reset();

        transform.position = new Vector3(0.0f, 0.0f, 0.0f);

        // An empty view side falls back to the actor's own side.
        if (viewSide == string.Empty)
        {
            viewSide = actor;
        }

        // Showing the other side turns viewingMySide off. Reset has just turned it on.
        if (actor != viewSide)
        {
            viewingMySide = false;
        }

        currentViewSide = viewSide;

        ambushStatusAttacker.text = "No Ambush";
        ambushStatusDefender.text = "No Ambush";

        // Only one label changes. If sideWithAmbushStatus matches neither side, both labels read
        // "No Ambush".
        if (closeCombatAttack.sideWithAmbushStatus == vM.game.ww2t.scenario.attacker)
        {
            ambushStatusAttacker.text = "Has Ambush status";
        }
        else if(closeCombatAttack.sideWithAmbushStatus == vM.game.ww2t.scenario.defender)
        {
            ambushStatusDefender.text = "Has Ambush status";  
        }

        List<CloseCombatAttackGroup> cAGroups,dAGroups;

        // The attack keeps separate group lists for each viewing side, so the grid shows the
        // groups as the shown side sees them.
        if (viewSide == vM.game.ww2t.scenario.attacker)
        {
            cAGroups = closeCombatAttack.attackerGroupsOfAttacker;
            dAGroups = closeCombatAttack.defenderGroupsOfAttacker;
        }
        else
        {
            cAGroups = closeCombatAttack.attackerGroupsOfDefender;
            dAGroups = closeCombatAttack.defenderGroupsOfDefender;
        }

        foreach (CloseCombatAttackGroup cAG in cAGroups)
        {
            // Each group gets a list even when it has no units, so row indices stay equal to group
            // indices.
            countersSortedAttacker.Add(new SortedList<int, Unit>(new DuplicateKeyComparerHighToLow<int>()));

            foreach (Unit un in cAG.units)
            {
                AddUnit(un, countersSortedAttacker[countersSortedAttacker.Count - 1]);
            }
        }

        // Attacker counters are placed first. Defender counters reuse the rows already made and
        // add a row only when they reach the last row.
        InspectCloseCombatAttack(countersSortedAttacker, uiCounterRowsAttacker, uiCounterColsAttacker, attackerCounterIDToRowsCols, attackerCounterRowsColsToID, content);

        foreach (CloseCombatAttackGroup cAG in dAGroups)
        {
            countersSortedDefender.Add(new SortedList<int, Unit>(new DuplicateKeyComparerHighToLow<int>()));

            foreach (Unit unit in cAG.units)
            {
                AddUnit(unit, countersSortedDefender[countersSortedDefender.Count - 1]);
            }
        }

        InspectCloseCombatAttack(countersSortedDefender, uiCounterRowsDefender, uiCounterColsDefender, defenderCounterIDToRowsCols, defenderCounterRowsColsToID, content);
    }

    /// <summary>
    /// Row i pairs attacker group i with defender group i. An attacking group shows its odds name
    /// and a "Don't attack" button. Otherwise the row is greyed, and it offers "Attack" only when
    /// defender group i exists and has units. Either button can be clicked only on one's own side
    /// and only when the group canAttack.
    /// </summary>
    private void ShowCloseCombatOdds(List<int> cctColumns, List<CloseCombatAttackGroup> attackerGroups,List<CloseCombatAttackGroup>defenderGroups)
    {
        for (int i=0;i<attackerGroups.Count;i++)
        {
            if (attackerGroups[i].isAttacking)
            {
                // cctColumns[i] indexes the table of odds names, so cctColumns needs an entry for
                // each attacking group.
                uiOddsRows[i].text = CloseCombatRule.ODDS_NAMES[cctColumns[i]];

                if ((viewingMySide == true) && (attackerGroups[i].canAttack))
                {
                    uiAttackButtonRows[i].interactable = true;
                }
                else
                {
                    uiAttackButtonRows[i].interactable = false;
                }

                uiAttackButtonRows[i].GetComponentInChildren<Text>().text = "Don't attack";

                uiCounterRowsAttacker[i].GetComponent<Image>().color = UnityEngine.Color.white;
                uiCounterRowsDefender[i].GetComponent<Image>().color = UnityEngine.Color.white;
            }
            else
            {
                uiOddsRows[i].text = "-";

                uiCounterRowsAttacker[i].GetComponent<Image>().color = UnityEngine.Color.grey;
                uiCounterRowsDefender[i].GetComponent<Image>().color = UnityEngine.Color.grey;

                // The count is checked first because defenderGroups can be shorter than
                // attackerGroups.
                if ((i < defenderGroups.Count) && (defenderGroups[i].units.Count > 0))
                {
                    if ((viewingMySide == true) && (attackerGroups[i].canAttack))
                    {
                        uiAttackButtonRows[i].interactable = true;
                    }
                    else
                    {
                        uiAttackButtonRows[i].interactable = false;
                    }

                    uiAttackButtonRows[i].GetComponentInChildren<Text>().text = "Attack";
                }
                else
                {
                    uiAttackButtonRows[i].interactable = false;

                    uiAttackButtonRows[i].GetComponentInChildren<Text>().text = "-";
                }
            }

        }
    }

    private void AddUnit(Unit u, SortedList<int, Unit> countersSorted)
    {
        float scale = CloseCombatAttackView.INFANTRY_SCALE;

        // The key from GetSorting decides the unit's column within its group.
        countersSorted.Add(closeCombatAttack.GetSorting(u),u);
        int spriteFlags = 0;

        // Sprite creation returns spriteFlags by ref, and the value is stored for sizing the row.
        GameObject go = vM.spriteManager.CreateCounterSprite(Game.LAYER_MASK_UI,Game.SORTING_LAYER_UI,u,Vector3.zero, vM.game.spriteMaterials[1], vM.game.spriteMaterials[4], true, ref spriteFlags, false, false,true,true);

        counterSpriteFlags.Add(u.id,spriteFlags);

        if (u.IsInPlay() == false)
        {
            SpriteRenderer spriteRenderer = go.GetComponent<SpriteRenderer>();
            spriteRenderer.color = Color.red;
        }

        // Counters are drawn at 0.4 of their created size.
        go.transform.localScale *= scale;

        // The sprite stays under the view until AddCounterToUI moves it under its cell.
        go.transform.parent = gameObject.transform;

        // Add throws if the same unit id appears twice in one rebuild, including once on each
        // side.
        counterSprites.Add(u.id, go);
    }

    /// <summary>
    /// Shows or hides an attacker cell's highlight by changing only the alpha. The unit must be in
    /// both attacker dictionaries, or the lookups throw.
    /// </summary>
    private void SetHighlightImage(Counter c)
    {
        Image image = uiCounterColsAttacker[attackerCounterIDToRowsCols[c.id].x][attackerCounterIDToRowsCols[c.id].y];

        Color oldColor = image.color;

        if (attackerCounterIsSelected[c.id] == true)
        {
            image.color = new Color(oldColor.r, oldColor.g, oldColor.b, 1.0f);
        }
        else
        {
            image.color = new Color(oldColor.r, oldColor.g, oldColor.b, 0.0f);
        }
    }

    private void AddCounterToUI(Unit u, int row, int col, List<Transform> uiCounterRowsPlayer, List<List<Image>> uiCounterCols, Dictionary<int, KeyPair> counterIDToRowsCols, Dictionary<KeyPair, int> counterRowsColsToID, Transform content)
    {
        KeyPair kP = new KeyPair(row, col);

        // When a counter lands in the last row, a new empty row is added, so one spare row always
        // follows the last filled row. For example, after Reset only row 0 exists. The first
        // counter goes there and row 1 is added. A defender counter in row 0 then adds nothing,
        // since the last row is now row 1.
        if (uiCounterRows.Count - 1 == row)
        {
            AddUICounterRow();
        }

        //This sets to size of the the UI part of the row that has the counters - so that the size is appropiate for the height of the counter sprite
        float height = 80f + counterSpriteFlags[u.id] * 18f;

        LayoutElement le = uiCounterRows[row].GetComponent<LayoutElement>();

        // The height only ever grows, so the row fits its tallest counter. For example, flags of 2
        // give 80 + 2 * 18 = 116.
        if (le.preferredHeight < height)
        {
            le.preferredHeight = height;
        }

        // The new cell is added at the end of the row, so the column index matches its list
        // position only while counters are added left to right, as InspectCloseCombatAttack adds
        // them.
        AddUICounterCol(kP, uiCounterRowsPlayer, uiCounterCols, u);

        counterSprites[u.id].transform.parent = uiCounterCols[row][col].transform;
        counterSprites[u.id].transform.localPosition = Vector3.zero;

        //Add counter ids to col/row dictionary
        counterRowsColsToID.Add(kP, u.id);
        // Add on the cell map throws if a cell is filled twice, while the id map simply
        // overwrites.
        counterIDToRowsCols[u.id] = kP;
    }

    private void AddUICounterRow()
    {
        GameObject go = Instantiate(counterRowPrefab);

        uiCounterRows.Add(go.transform);

        go.transform.SetParent(content, false);

        Transform t = go.transform.FindChild("Column Attacker");

        CloseCombatInspectorDropDragHandlerRow dD = t.GetComponent<CloseCombatInspectorDropDragHandlerRow>();
        // The handler gets the row index before this half is added, so the index equals this row's
        // index.
        dD.Initialize(vM.game.ww2t, this, uiCounterRowsAttacker.Count);

        uiCounterRowsAttacker.Add(t);
        uiCounterColsAttacker.Add(new List<Image>());

        // Rows on one's own side are grey, and rows on the other side are black.
        if (viewingMySide)
        {
            t.GetComponent<Image>().color = UnityEngine.Color.grey;
        }
        else
        {
            t.GetComponent<Image>().color = UnityEngine.Color.black;
        }

        t = go.transform.FindChild("Column Defender");

        dD = t.GetComponent<CloseCombatInspectorDropDragHandlerRow>();
        dD.Initialize(vM.game.ww2t, this, uiCounterRowsDefender.Count);

        uiCounterRowsDefender.Add(t);
        uiCounterColsDefender.Add(new List<Image>());

        if (viewingMySide)
        {
            t.GetComponent<Image>().color = UnityEngine.Color.grey;
        }
        else
        {
            t.GetComponent<Image>().color = UnityEngine.Color.black;
        }

        Text text = go.transform.FindChild("Column Info/Odds").GetComponent<Text>();
        text.text = "-";
        uiOddsRows.Add(text);

        Button b = go.transform.FindChild("Column Info/Button").GetComponent<Button>();
        // The index is copied into a local so each listener reports its own row, not the row count
        // at the time of the click.
        int ix = uiCounterRows.Count - 1;
        b.onClick.AddListener(delegate { closeCombatAttackInput.AttackButtonClicked(ix);});
        b.interactable = false;
        b.GetComponentInChildren<Text>().text = "-";
        uiAttackButtonRows.Add(b);
    }

    private void AddUICounterCol(KeyPair rowCol, List<Transform> uiCounterRowsPlayer,List<List<Image>> uiCounterCols,Unit u)
    {
        GameObject go;

        Image highLight;

        if (u.Is(typeof(SMC)))
        {
            SMC smc = (SMC)u;

            go = Instantiate(smcCounterColPrefab);

            highLight = go.transform.FindChild("SMC").GetComponent<Image>();

            // Shows the lock icon when smcToMMC holds an MMC for this SMC. The indexer throws if
            // the SMC is missing from the map.
            if (closeCombatAttack.smcToMMC[smc] != null)
            {
                //This is the lock state of the SMC that is in the same col/row of a MMC: displaying the lock
                Image lockStatus = go.transform.FindChild("LockStatus").GetComponent<Image>();

                lockStatus.sprite = vM.spriteManager.uiSprites[SpriteManager.UI_SMC_LOCKED];
            }

            // The highlight is opaque red when the owner's side has its SMCs locked, and
            // transparent otherwise.
            if (((u.owner == vM.game.ww2t.scenario.attacker) && (closeCombatAttack.attackerSMCLocked)) || ((u.owner == vM.game.ww2t.scenario.defender) && (closeCombatAttack.defenderSMCLocked)))
            {
                Color c = Color.red;

                highLight.color = new Color(c.r, c.g, c.b, 1.0f);
            }
            else
            {
                Color c = highLight.color;

                highLight.color = new Color(c.r, c.g, c.b, 0.0f);
            }

        }
        else
        {
            go = Instantiate(counterColPrefab);

            highLight = go.GetComponent<Image>();

            Color c = highLight.color;
            highLight.color = new Color(c.r, c.g, c.b, 0.0f);
        }

        CloseCombatInspectorDropDragHandlerCounter dDH = go.GetComponentInChildren<CloseCombatInspectorDropDragHandlerCounter>();
        dDH.Initialize(vM, this, u);

        RectTransform rt = go.GetComponent<RectTransform>();

        // Passing false lets the row's layout place the cell, instead of keeping its world
        // position.
        rt.SetParent(uiCounterRowsPlayer[rowCol.x], false);

        uiCounterCols[rowCol.x].Add(highLight);
    }

    /// <summary>
    /// Starting unitRow at -1 gives the first group row 0. Each group gets one row, and its units
    /// fill columns 0, 1, 2 and on in sorted order.
    /// </summary>
    private void InspectCloseCombatAttack(List<SortedList<int, Unit>> countersSorted, List<Transform> uiCounterRowsPlayer, List<List<Image>> uiCounterCols,Dictionary<int,KeyPair> counterIDToRowsCols,Dictionary<KeyPair,int> counterRowsColsToID, Transform content)
    {
        unitRow = -1;

        foreach (SortedList<int, Unit> kV in countersSorted)
        {
            unitCol = -1;

            unitRow += 1;

            foreach (KeyValuePair<int, Unit> kV2 in kV)
            {
                Unit u = kV2.Value;

                unitCol += 1;

                AddCounterToUI(u, unitRow, unitCol, uiCounterRowsPlayer, uiCounterCols, counterIDToRowsCols, counterRowsColsToID, content);
            }
        }
    }

    /// <summary>
    /// This view discards all log output.
    /// </summary>
    override public void Log(string output)
    {
    }

    override public void Log(string output, int logType)
    {
    }
}
