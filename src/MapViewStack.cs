/*
 * Keeps the counters that share one spot on the map and draws them as Unity objects under the map
 * view. AddCounter, RemoveCounter, SelectCounter and DeselectCounter only mark the stack dirty,
 * and Show rebuilds the sprites only while it is dirty. A stack owned by the engine actor draws
 * each counter on its own; any other owner gets ShowStacked, which folds the stack into one
 * topmost counter sprite plus an optional sniper sprite, with names, flags, highlights, selection
 * cursors, crest markers and movement-factor text. Each rebuild first calls RemoveSprites, so the
 * sprite fields only ever hold the current drawing.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

public class MapViewStack
{
    /// <summary>
    /// Set by each mutator and cleared at the end of each rebuild; being public, outside code can
    /// also set it to force a redraw.
    /// </summary>
    public bool isDirty = false; //if the stack is not dirty, do not redraw the sprites
    /// <summary>
    /// Text with the lowest remaining MF of the units counted in ShowStacked; created there,
    /// destroyed and nulled by RemoveSprites.
    /// </summary>
    public TextMesh movementFactors = null;
    /// <summary>
    /// Green MF-cost text placed at the selected hex; it follows the same create and destroy cycle
    /// as movementFactors.
    /// </summary>
    public TextMesh movementCost = null;

    MapView mapView; //for transform template
    ViewManager vM;
    /// <summary>
    /// May hold the same counter twice, because AddCounter does not check for duplicates.
    /// </summary>
    List<Counter> counters;
    /// <summary>
    /// The counter with the highest GetSorting value; in stacked mode it is the only non-sniper
    /// counter drawn.
    /// </summary>
    Counter topmostCounter;
    /// <summary>
    /// If several snipers are in the stack, the last one in the list ends up here.
    /// </summary>
    Counter sniperCounter;
    /// <summary>
    /// Union of the flags of all units and weapons in the stack, without duplicates, in order of
    /// first appearance.
    /// </summary>
    List<CounterFlag> counterFlags;
    /// <summary>
    /// Distinct above- or below-ground levels of the non-sniper player counters.
    /// </summary>
    List<int> levelFlags;
    /// <summary>
    /// Filled only once renderMySelect is true during the scan, so it reflects what the GUI actor's
    /// side has selected.
    /// </summary>
    List<HexSide> crestStatusHexSides;
    List<HexSide> crestDeclaredHexSides;
    bool renderBroken = false;
    bool renderCanDo = false;
    bool renderMustDo = false;
    bool renderMySelect = false; //my select means the actor who selected this stack
    bool renderOtherSelect = false;
    bool renderMySelectSniper = false;
    bool renderOtherSelectSniper = false;
    bool renderWallAdvantage = false;
    /// <summary>
    /// Set when any player counter has unreported events; ShowCounter passes it to
    /// CreateCounterSprite.
    /// </summary>
    bool showReportButtonChanged;
    bool showMF = false;
    bool showMFCost = false;

    /// <summary>
    /// Comma-separated unit names built in ShowStacked and drawn by ShowCounter on each non-sniper
    /// sprite.
    /// </summary>
    string counterNames;
    /// <summary>
    /// Compared with WW2T.ACTOR_ENGINE in Show to choose open or stacked drawing.
    /// </summary>
    string owner;

    /// <summary>
    /// Filled only by ShowOpen, which draws one sprite per counter.
    /// </summary>
    List<GameObject> spritesAllCounters;
    GameObject spriteTopmostCounter;
    GameObject spriteSniperCounter;
    GameObject spriteCanDoUnit;
    GameObject spriteMustDoUnit;
    GameObject spriteBrokenUnit;
    GameObject spriteMySideSelectedCounter;
    GameObject spriteOtherSideSelectedCounter;
    GameObject spriteMySideSelectedSniper;
    GameObject spriteOtherSideSelectedSniper;
    GameObject spriteWallAdvantage = null;
    List<GameObject> spritesCrestStatus;
    List<GameObject> spritesCrestDeclaredStatus;

    /// <summary>
    /// All lists are created here so that the rebuild and RemoveSprites can clear and loop over
    /// them without null checks. isDirty starts false, so Show draws nothing until a counter is
    /// added or a selection changes.
    /// </summary>
    public MapViewStack(MapView mapView_, ViewManager vM_, string owner_)
    {
        mapView = mapView_;
        vM = vM_;
        owner = owner_;

        counters = new List<Counter>();
        levelFlags = new List<int>();
        counterFlags = new List<CounterFlag>();
        crestStatusHexSides = new List<HexSide>();
        crestDeclaredHexSides = new List<HexSide>();

        spritesAllCounters = new List<GameObject>();
        spritesCrestStatus = new List<GameObject>();
        spritesCrestDeclaredStatus = new List<GameObject>();
    }

    public void AddCounter(Counter c)
    {
        counters.Add(c);
        isDirty = true;
    }

    /// <summary>
    /// List.Remove drops only the first occurrence and does nothing if the counter is absent, but
    /// the stack is still marked dirty.
    /// </summary>
    public void RemoveCounter(Counter c)
    {
        counters.Remove(c);
        isDirty = true;
    }

    public bool ContainsCounter(Counter c)
    {
        return counters.Contains(c);
    }

    public void Show()
    {
        if (owner == WW2T.ACTOR_ENGINE)
        {
            ShowOpen();
        }
        else
        {
            ShowStacked();
        }
    }

    /// <summary>
    /// Draws every counter separately. ShowCounter still reads the shared name, flag, level and
    /// crest fields, which only ShowStacked fills.
    /// </summary>
    public void ShowOpen()
    {
        if (isDirty)
        {
            // Old sprites must go first, or every rebuild would leave the previous drawing on the
            // map.
            RemoveSprites();

            foreach (Counter c in counters)
            {
                GameObject spriteCounter = ShowCounter(c);
                spritesAllCounters.Add(spriteCounter);
            }

            isDirty = false;
        }
    }

    /// <summary>
    /// Scans all counters once to collect the topmost counter, the sniper, names, flags, highlight
    /// and selection states, crest sides and MF values. It then draws from that state alone.
    /// </summary>
    public void ShowStacked()
    {
        if (isDirty)
        {
            RemoveSprites();

            // Everything collected by the previous rebuild is reset, so flags from counters that
            // have since left the stack are not drawn again.
            topmostCounter = null;
            sniperCounter = null;

            levelFlags.Clear();
            counterFlags.Clear();
            crestStatusHexSides.Clear();
            crestDeclaredHexSides.Clear();
            renderMySelect = false;
            renderOtherSelect = false;
            renderMySelectSniper = false;
            renderOtherSelectSniper = false;
            renderCanDo = false;
            renderMustDo = false;
            renderBroken = false;
            renderWallAdvantage = false;
            showReportButtonChanged = false;
            showMF = false;
            showMFCost = false;

            // 1000 is a sentinel for the running minimum. If no unit contributes, it is turned
            // into 0 after the loop. For example, units with 4 and 6 MF give 4.
            float mfAvailable = 1000f;
            float mfCostWouldBe = 0f;
            counterNames = string.Empty;
            foreach (Counter c in counters)
            {
                int sorting = c.GetSorting();
                // Only a strictly greater sorting replaces the current pick, so ties keep the
                // earlier counter. For sortings 5, 7, 7 the second counter wins.
                if (topmostCounter == null || (topmostCounter != null && sorting > topmostCounter.GetSorting()))
                {
                    topmostCounter = c;
                }

                // Sends the selection state of this counter to the sniper flags instead of the
                // stack flags.
                bool isSniper = false;
                if (c.Is(typeof(PlayerCounter)))
                {
                    PlayerCounter pc = (PlayerCounter)c;

                    if (pc.Is(typeof(Unit)))
                    {
                        Unit u = (Unit)pc;
                        // Unnamed units add nothing, and the separator is added only between
                        // entries. A named own unit "A", an unnamed one and a concealed enemy give
                        // "A, ?".
                        if (u.name != null && u.name != string.Empty)
                        {
                            if (counterNames != string.Empty)
                            {
                                counterNames += ", ";
                            }
                            // Dummies always show as "?", even to their own side; other units show
                            // as "?" only when concealed and not owned by the GUI actor.
                            if ((u.owner != vM.game.ww2t.guiActor && u.IsConcealed()) ||
                                u.Is(typeof(Dummy)))
                            {
                                counterNames += "?";
                            }
                            else
                            {
                                counterNames += u.name;
                            }
                        }
                    }

                    // The flag only goes from false to true, so one counter with unreported events
                    // is enough.
                    if (pc.HasUnreportedEvents())
                    {
                        if (!showReportButtonChanged)
                        {
                            showReportButtonChanged = true;
                        }
                    }

                    // Snipers add no level flag; all other player counters add theirs.
                    if (pc.Is(typeof(Sniper)))
                    {
                        sniperCounter = c;
                        isSniper = true;
                    }
                    else
                    {
                        int above_Or_Below_GroundLevel = pc.location.GetLevelAboveOrBelowGround();
                        if (!levelFlags.Contains(above_Or_Below_GroundLevel))
                        {
                            levelFlags.Add(above_Or_Below_GroundLevel);
                        }
                    }

                    // The engine actor sees selections as the attacker does. Because of the
                    // else-if, an attacker selection outranks a defender selection on the same
                    // counter. If the GUI actor is neither side nor the engine, no selection flag
                    // is set.
                    if (vM.game.ww2t.guiActor == vM.game.ww2t.scenario.attacker || vM.game.ww2t.guiActor == WW2T.ACTOR_ENGINE)
                    {
                        if (pc.isSelectedByAttacker)
                        {
                            if (isSniper)
                                renderMySelectSniper = true;
                            else
                                renderMySelect = true;
                        }
                        else if (pc.isSelectedByDefender)
                        {
                            if (isSniper)
                            {
                                renderOtherSelectSniper = true;
                            }
                            else
                            {
                                renderOtherSelect = true;
                            }
                        }
                    }
                    else if (vM.game.ww2t.guiActor == vM.game.ww2t.scenario.defender)
                    {
                        if (pc.isSelectedByDefender)
                        {
                            if (isSniper)
                            {
                                renderMySelectSniper = true;
                            }
                            else
                            {
                                renderMySelect = true;
                            }
                        }
                        else if (pc.isSelectedByAttacker)
                        {
                            if (isSniper)
                            {
                                renderOtherSelectSniper = true;
                            }
                            else
                            {
                                renderOtherSelect = true;
                            }
                        }
                    }

                    if (pc.Is(typeof(Unit)))
                    {
                        Unit u = (Unit)pc;
                        // For each unit, must-do outranks can-do, which outranks broken; across
                        // units the flags add up, and the drawing phase applies the same order.
                        if (u.mustCC || u.mustRout)
                        {
                            renderMustDo = true;
                        }
                        else if (u.canRout || u.canReveal)
                        {
                            renderCanDo = true;
                        }
                        else if (u.isBroken)
                        {
                            renderBroken = true;
                        }
                        if (u.hasWA)
                        {
                            renderWallAdvantage = true;
                        }
                        // renderMySelect builds up over the loop, so once any earlier counter is
                        // selected by this side, the crest sides of this and every later unit are
                        // collected, selected or not; units before that point are skipped.
                        if (renderMySelect)
                        {
                            if (u.hasCrestStatus)
                            {
                                foreach (HexSide crestHexSide in u.crestHexSides)
                                {
                                    if (!crestStatusHexSides.Contains(crestHexSide))
                                    {
                                        crestStatusHexSides.Add(crestHexSide);
                                    }
                                }
                            }
                        }
                        if (renderMySelect)
                        {
                            if (u.hasDeclaredCrestMove)
                            {
                                if (!crestDeclaredHexSides.Contains(u.declaredCrestMoveHexSide))
                                {
                                    crestDeclaredHexSides.Add(u.declaredCrestMoveHexSide);
                                }
                            }
                        }
                        //render the flags
                        List<CounterFlag> flagsOfCounter = CounterFlag.GetCounterFlags(u);
                        // Duplicates across counters are dropped by AddFlags.
                        AddFlags(flagsOfCounter);

                        //MF cost
                        if(showMF == false)
                        {
                            if (vM.game.ww2t.ww2tmode == WW2TMode.Scenario)
                            {
                                if (vM.game.ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT ||
                                    vM.game.ww2t.scenario.phaseName == Scenario.PHASE_NAME_ADVANCE ||
                                    vM.game.ww2t.scenario.phaseName == Scenario.PHASE_NAME_ROUT)
                                {
                                    if ((u.isSelectedByAttacker && (vM.game.ww2t.guiActor == vM.game.ww2t.scenario.attacker)) ||
                                        (u.isSelectedByDefender && (vM.game.ww2t.guiActor == vM.game.ww2t.scenario.defender)))
                                    {
                                        //we only show stacked info for the selected units
                                        showMF = true;
                                        // The cost text also needs the GUI actor's side to have a
                                        // hex selected, because it is placed at that hex.
                                        if ((vM.game.ww2t.selection.IsAttackerHexSelected() && (vM.game.ww2t.guiActor == vM.game.ww2t.scenario.attacker))
                                            || (vM.game.ww2t.selection.IsDefenderHexSelected() && (vM.game.ww2t.guiActor == vM.game.ww2t.scenario.defender)))
                                        {
                                            showMFCost = true;
                                        }
                                    }
                                }
                            }
                        }
                        if (showMF == true)
                        {
                            // MF takes the minimum over the units and cost takes the maximum. For
                            // units with MF 4 and 6 and costs 2 and 3, this shows "4 MF" and a
                            // cost of "3 MF".
                            mfAvailable = Mathf.Min(mfAvailable, u.GetMFWithWouldBeBonuses());
                            mfCostWouldBe = Mathf.Max(u.mfCostWouldBe, mfCostWouldBe);
                        }
                    }
                    else if (pc.Is(typeof(Weapon)))
                    {
                        Weapon w = (Weapon)pc;
                        List<CounterFlag> flagsOfCounter = CounterFlag.GetCounterFlags(w);
                        AddFlags(flagsOfCounter);
                    }
                }
            }
            // Leaves 0 rather than the sentinel when no selected unit was counted.
            if (mfAvailable == 1000f)
            {
                mfAvailable = 0f;
            }

            // Null only when the stack is empty; in that case nothing besides a possible sniper is
            // drawn.
            if (topmostCounter != null)
            {
                spriteTopmostCounter = ShowCounter(topmostCounter);

                // At most one highlight is drawn, picked in the same must, can, broken order.
                if (renderMustDo)
                {
                    spriteMustDoUnit = ShowMustDoHighlight(topmostCounter);
                }
                else if (renderCanDo)
                {
                    spriteCanDoUnit = ShowCanDoHighlight(topmostCounter);
                }
                else if (renderBroken)
                {
                    spriteBrokenUnit = ShowBrokenHighlight(topmostCounter);
                }

                if (showMF)
                {
                    // The MF text is a child of the topmost sprite, so destroying that sprite also
                    // removes it.
                    movementFactors = ShowMF(spriteTopmostCounter, mfAvailable);
                    if (showMFCost)
                    {
                        Vector2 cursorPos;
                        // Any GUI actor other than the attacker, the engine included, takes the
                        // defender's selected hex.
                        if (vM.game.ww2t.guiActor == vM.game.ww2t.scenario.attacker)
                        {
                            cursorPos = vM.game.ww2t.selection.GetAttackerHex().worldPos;
                        }
                        else
                        {
                            cursorPos = vM.game.ww2t.selection.GetDefenderHex().worldPos;
                        }
                        movementCost = ShowMFCost(spriteTopmostCounter, cursorPos, mfCostWouldBe);
                    }
                }

                // The own side's cursor outranks the opponent's; only one cursor is drawn on the
                // topmost counter.
                if (renderMySelect)
                {
                    spriteMySideSelectedCounter = ShowSelection(topmostCounter, true);
                }
                else if (renderOtherSelect)
                {
                    spriteOtherSideSelectedCounter = ShowSelection(topmostCounter, false);
                }

                if (renderWallAdvantage)
                {
                    spriteWallAdvantage = ShowWallAdvantage(topmostCounter);
                }
            }

            // The sniper gets its own sprite and its own cursor, using the sniper selection flags.
            if (sniperCounter != null)
            {
                spriteSniperCounter = ShowCounter(sniperCounter);

                if (renderMySelectSniper)
                {
                    spriteMySideSelectedSniper = ShowSelection(sniperCounter, true);
                }
                else if (renderOtherSelectSniper)
                {
                    spriteOtherSideSelectedSniper = ShowSelection(sniperCounter, false);
                }
            }

            isDirty = false;
        }
    }

    /// <summary>
    /// Uses a linear Contains check, so the flag list stays unique and keeps the order in which
    /// flags first appear.
    /// </summary>
    void AddFlags(List<CounterFlag> flagsOfCounter)
    {
        foreach (CounterFlag cf in flagsOfCounter)
        {
            if (!counterFlags.Contains(cf))
            {
                counterFlags.Add(cf);
            }
        }
    }

    /// <summary>
    /// Destroys every object the last rebuild created and nulls or clears each field, so a later
    /// call does not touch the same objects again. GameObject.Destroy takes effect at the end of
    /// the frame.
    /// </summary>
    void RemoveSprites()
    {
        if (movementFactors != null)
        {
            GameObject.Destroy(movementFactors.gameObject);
            movementFactors = null;
        }
        if (movementCost != null)
        {
            GameObject.Destroy(movementCost.gameObject);
            movementCost = null;
        }
        if (spriteTopmostCounter != null)
        {
            GameObject.Destroy(spriteTopmostCounter);
            spriteTopmostCounter = null;
        }
        if (spriteSniperCounter != null)
        {
            GameObject.Destroy(spriteSniperCounter);
            spriteSniperCounter = null;
        }
        if (spriteCanDoUnit != null)
        {
            GameObject.Destroy(spriteCanDoUnit);
            spriteCanDoUnit = null;
        }
        if (spriteMustDoUnit != null)
        {
            GameObject.Destroy(spriteMustDoUnit);
            spriteMustDoUnit = null;
        }
        if (spriteBrokenUnit != null)
        {
            GameObject.Destroy(spriteBrokenUnit);
            spriteBrokenUnit = null;
        }
        if (spriteWallAdvantage != null)
        {
            GameObject.Destroy(spriteWallAdvantage);
            spriteWallAdvantage = null;
        }
        if (spritesCrestStatus.Count > 0)
        {
            foreach (GameObject go in spritesCrestStatus)
            {
                GameObject.Destroy(go);
            }
            spritesCrestStatus.Clear();
        }
        if (spritesCrestDeclaredStatus.Count > 0)
        {
            foreach (GameObject go in spritesCrestDeclaredStatus)
            {
                GameObject.Destroy(go);
            }
            spritesCrestDeclaredStatus.Clear();
        }
        if (spriteMySideSelectedCounter != null)
        {
            GameObject.Destroy(spriteMySideSelectedCounter);
            spriteMySideSelectedCounter = null;
        }
        if (spriteOtherSideSelectedCounter != null)
        {
            GameObject.Destroy(spriteOtherSideSelectedCounter);
            spriteOtherSideSelectedCounter = null;
        }
        if (spriteMySideSelectedSniper != null)
        {
            GameObject.Destroy(spriteMySideSelectedSniper);
            spriteMySideSelectedSniper = null;
        }
        if (spriteOtherSideSelectedSniper != null)
        {
            GameObject.Destroy(spriteOtherSideSelectedSniper);
            spriteOtherSideSelectedSniper = null;
        }
        if (spritesAllCounters.Count > 0)
        {
            foreach (GameObject go in spritesAllCounters)
            {
                GameObject.Destroy(go);
            }
            spritesAllCounters.Clear();
        }
    }

    /// <summary>
    /// The arguments are ignored; the selection state is read from the counters themselves at the
    /// next rebuild.
    /// </summary>
    public void SelectCounter(PlayerCounter pC, string actor)
    {
        isDirty = true;
    }

    public void DeselectCounter(PlayerCounter pC, string actor)
    {
        isDirty = true;
    }

    /// <summary>
    /// Places the sprite at the counter's position in the hex scaled by Map.SCALE, with a separate
    /// z depth for snipers. The layer is chosen as map counter, player counter, or moving player
    /// counter when the unit is in the scenario's last moving stack.
    /// </summary>
    GameObject ShowCounter(Counter c)
    {
        Vector3 sunkenPos = c.GetPositionInHex();
        float spriteScale = MapView.INFANTRY_SCALE;
        float sniperOffset = (c.Is(typeof(Sniper)) ? MapView.MAPVIEW_Z_POS_SNIPER_COUNTERS : MapView.MAPVIEW_Z_POS_COUNTERS);
        sunkenPos = new Vector3(sunkenPos.x * Map.SCALE, sunkenPos.y * Map.SCALE, sniperOffset);

        int layerMask = Game.LAYER_MASK_MAP_COUNTER;
        int layerMaskText = Game.LAYER_MASK_COUNTER_NAMES;
        if (c.Is(typeof(PlayerCounter)))
        {
            layerMask = Game.LAYER_MASK_PLAYER_COUNTER;
            if (c.Is(typeof(Unit)))
            {
                Unit u = (Unit)c;
                if (vM.game.ww2t.ww2tmode == WW2TMode.Scenario)
                {
                    MovingStack ms = vM.game.ww2t.scenario.GetLastMovingStack();
                    if(ms != null)
                    {
                        if (ms.unitIDs.Contains(u.id))
                        {
                            layerMask = Game.LAYER_MASK_PLAYER_COUNTER_MOVING;
                            layerMaskText = Game.LAYER_MASK_PLAYER_COUNTER_MOVING_NAMES;
                        }
                    }
                }
            }
        }

        int hc_mode = 0;
        // Materials 0 and 3 are passed as the sprite and text materials; hc_mode is passed by
        // reference and then only handed to Game.DefNull.
        GameObject spriteCounter = vM.spriteManager.CreateCounterSprite(layerMask, Game.SORTING_LAYER_DEFAULT, c, sunkenPos, vM.game.spriteMaterials[0], vM.game.spriteMaterials[3], false, ref hc_mode, true, showReportButtonChanged, false, false);

        // Snipers get a bare sprite: no name, flags, level flags, crest markers or stack icon.
        if (!c.Is(typeof(Sniper)))
        {
            if (counterNames != string.Empty)
            {
                vM.spriteManager.AddCounterName(c, counterNames, layerMaskText, Game.SORTING_LAYER_DEFAULT, spriteCounter.transform, vM.game.spriteMaterials[3], Color.white);
            }

            vM.spriteManager.AddFlags(spriteCounter.transform, layerMask, Game.SORTING_LAYER_DEFAULT, vM.game.spriteMaterials[0], vM.game.spriteMaterials[3], counterFlags, c.GetSorting());
            vM.spriteManager.AddLevelFlags(spriteCounter.transform, layerMask, Game.SORTING_LAYER_DEFAULT, vM.game.spriteMaterials[0], levelFlags, c.GetSorting());

            if (crestStatusHexSides.Count > 0)
            {
                // Crest sprites are added to the lists that RemoveSprites clears, once for each
                // call.
                ShowCrestHexSides(c);
            }
            if (crestDeclaredHexSides.Count > 0)
            {
                ShowCrestDeclaredHexSides(c);
            }
            // The stack icon appears only when more than one counter shares the stack.
            if (counters.Count > 1)
            {
                vM.spriteManager.AddMultipleCountersInStackIcon(spriteCounter.transform, layerMask, vM.game.spriteMaterials[0], c.GetSorting());
            }
        }
        Game.DefNull(hc_mode);

        //sprite scale and location
        spriteCounter.transform.localScale = spriteCounter.transform.localScale * spriteScale;
        // The collider lets 2D physics queries hit the counter sprite.
        spriteCounter.AddComponent<BoxCollider2D>();
        spriteCounter.transform.parent = mapView.transform;

        if (c.Is(typeof(Sniper)) || c.Is(typeof(Gun)))
        {
            spriteCounter.transform.localScale *= MapView.SNIPER_SCALE;
        }
        else if (c.Is(typeof(Rubble)))
        {
            Rubble r = (Rubble)c;
            // Rubble is turned about the z axis by its own rotation value before it is scaled for
            // its level.
            spriteCounter.transform.Rotate(Vector3.forward, r.rotation);

            if (r.isOnGroundLevel)
            {
                spriteCounter.transform.localScale *= MapView.RUBBLE_SCALE_GROUND_LEVEL;
            }
            else
            {
                spriteCounter.transform.localScale *= MapView.RUBBLE_SCALE_UPPER_LEVEL;
            }
        }
        else if (c.Is(typeof(Entrenchment)))
        {
            spriteCounter.transform.localScale *= MapView.ENTRENCHMENT_SCALE;
        }

        return spriteCounter;
    }

    /// <summary>
    /// Clones the named template from mapView.transformTemplates, switches its renderer on and
    /// parents it to the map view. The position is set after parenting, so pos is a world position.
    /// </summary>
    GameObject InstantiateSprite(string templateName, Vector3 scale, Vector3 pos)
    {
        Transform t = (GameObject.Instantiate(mapView.transformTemplates[templateName].gameObject) as GameObject).transform;
        t.name = templateName;
        t.GetComponent<Renderer>().enabled = true;
        t.parent = mapView.transform;
        t.localScale = scale;
        t.position = pos;
        return t.gameObject;
    }

    /// <summary>
    /// The must-do, can-do and broken highlights all take their scale from the yellow template and
    /// sit at the counter's scaled in-hex position at map depth.
    /// </summary>
    GameObject ShowMustDoHighlight(Counter c)
    {
        Vector3 spritePos = c.GetPositionInHex();
        spritePos = new Vector3(spritePos.x * Map.SCALE, spritePos.y * Map.SCALE, MapView.MAPVIEW_Z_POS_MAP);
        return InstantiateSprite(SpriteManager.SPRITE_COLOR_MUST_ROUT, mapView.transformTemplates[SpriteManager.SPRITE_COLOR_YELLOW].localScale, spritePos);
    }

    GameObject ShowCanDoHighlight(Counter c)
    {
        Vector3 spritePos = c.GetPositionInHex();
        spritePos = new Vector3(spritePos.x * Map.SCALE, spritePos.y * Map.SCALE, MapView.MAPVIEW_Z_POS_MAP);
        return InstantiateSprite(SpriteManager.SPRITE_COLOR_CAN_ROUT, mapView.transformTemplates[SpriteManager.SPRITE_COLOR_YELLOW].localScale, spritePos);
    }

    GameObject ShowBrokenHighlight(Counter c)
    {
        Vector3 spritePos = c.GetPositionInHex();
        spritePos = new Vector3(spritePos.x * Map.SCALE, spritePos.y * Map.SCALE, MapView.MAPVIEW_Z_POS_MAP);
        return InstantiateSprite(SpriteManager.SPRITE_COLOR_IS_BROKEN, mapView.transformTemplates[SpriteManager.SPRITE_COLOR_YELLOW].localScale, spritePos);
    }
    /// <summary>
    /// Uses the hex's world position directly, without the Map.SCALE factor used for in-hex
    /// positions.
    /// </summary>
    GameObject ShowWallAdvantage(Counter c)
    {
        Vector3 spritePos = c.hex.worldPos;
        spritePos = new Vector3(spritePos.x, spritePos.y, MapView.MAPVIEW_Z_POS_MAP);
        return InstantiateSprite(SpriteManager.SPRITE_MAP2_WA_ADV, mapView.transformTemplates[SpriteManager.SPRITE_MAP2_WA_ADV].localScale, spritePos);
    }

    /// <summary>
    /// Adds one crest sprite per side at the hex centre, turned -60 degrees per direction step;
    /// direction 2 gives -120 degrees.
    /// </summary>
    void ShowCrestHexSides(Counter c)
    {
        foreach (HexSide h in crestStatusHexSides)
        {
            Vector3 spritePos = c.hex.worldPos;
            spritePos = new Vector3(spritePos.x, spritePos.y, MapView.MAPVIEW_Z_POS_MAP);
            Transform t = InstantiateSprite(SpriteManager.SPRITE_MAP2_CREST, mapView.transformTemplates[SpriteManager.SPRITE_MAP2_CREST].localScale, spritePos).transform;
            t.Rotate(0, 0, (int)h.direction * -60);
            spritesCrestStatus.Add(t.gameObject);
        }
    }

    void ShowCrestDeclaredHexSides(Counter c)
    {
        foreach (HexSide h in crestDeclaredHexSides)
        {
            Vector3 spritePos = c.hex.worldPos;
            spritePos = new Vector3(spritePos.x, spritePos.y, MapView.MAPVIEW_Z_POS_MAP);
            Transform t = InstantiateSprite(SpriteManager.SPRITE_MAP2_CREST_DECL, mapView.transformTemplates[SpriteManager.SPRITE_MAP2_CREST_DECL].localScale, spritePos).transform;
            t.Rotate(0, 0, (int)h.direction * -60);
            spritesCrestDeclaredStatus.Add(t.gameObject);
        }
    }

    /// <summary>
    /// The opponent's selection is tinted green, sorted one step lower than the own side's cursor
    /// (-3 against -2), and makes the map view follow the opponent's hex. Snipers and guns get the
    /// larger cursor scale.
    /// </summary>
    GameObject ShowSelection(Counter c, bool actorIsGUIActor)
    {
        Transform t = (GameObject.Instantiate(mapView.transformTemplates[SpriteManager.SPRITE_COLOR_YELLOW].gameObject) as GameObject).transform;
        t.name = "Counter Selection";
        t.GetComponent<Renderer>().enabled = true;
        SpriteRenderer sprite = t.GetComponent<SpriteRenderer>();

        sprite.sortingOrder = c.GetSorting() - 2;

        if (actorIsGUIActor)
        {
            sprite.sortingOrder = c.GetSorting() - 2;
        }
        else
        {
            sprite.color = Color.green;
            mapView.FollowOpponent(c.location.hex.worldPos);
            sprite.sortingOrder = c.GetSorting() - 3;
        }
        t.parent = mapView.transform;

        if (c.Is(typeof(Sniper)) || c.Is(typeof(Gun)))
        {
            t.localScale = mapView.counterCursorScale * MapView.COUNTER_CURSOR_SCALE;
        }
        else
        {
            t.localScale = mapView.counterCursorScale * MapView.COUNTER_CURSOR_SCALE_SMALL;
        }

        Vector2 sunkenPos = c.GetPositionInHex();
        t.position = new Vector3(sunkenPos.x * Map.SCALE, sunkenPos.y * Map.SCALE, MapView.MAPVIEW_Z_POS_MAP);

        return t.gameObject;
    }

    TextMesh ShowMF(GameObject parent, float mfRemaining)
    {
        // The world position set below is replaced right away by the local offset (5.5, -4) from
        // the counter sprite, so the text sits at a fixed spot on the counter.
        GameObject child = GameObject.Instantiate(mapView.movingStackMFTemplate.gameObject, new Vector3(0f, 0f, MapView.MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
        TextMesh textMesh = child.GetComponent<TextMesh>();
        child.transform.parent = parent.transform;
        // Uses the float's default text form, so 2.5 shows as "2.5 MF" and 4 as "4 MF".
        textMesh.text = mfRemaining + " MF";
        Vector3 cursorPos = parent.transform.position;
        child.transform.position = new Vector3(cursorPos.x * Map.SCALE, cursorPos.y * Map.SCALE, MapView.MAPVIEW_Z_POS_MAP);
        child.transform.localScale = mapView.transformTemplates[SpriteManager.SPRITE_COLOR_YELLOW].localScale * 0.3f;
        child.transform.localPosition = new Vector3(5.5f, -4f, 0f);
        return textMesh;
    }

    /// <summary>
    /// Puts the green cost text at the selected hex's world position, then moves it 4 local units
    /// down.
    /// </summary>
    TextMesh ShowMFCost(GameObject parent, Vector3 worldPos, float mfCost)
    {
        GameObject child = GameObject.Instantiate(mapView.movingStackMFTemplate.gameObject, new Vector3(0f, 0f, MapView.MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
        TextMesh textMesh = child.GetComponent<TextMesh>();
        textMesh.color = Color.green;
        child.transform.parent = parent.transform;
        textMesh.text = mfCost + " MF";
        Vector3 cursorPos = worldPos;
        child.transform.position = new Vector3(cursorPos.x, cursorPos.y, MapView.MAPVIEW_Z_POS_MAP);
        child.transform.localScale = mapView.transformTemplates[SpriteManager.SPRITE_COLOR_YELLOW].localScale * 0.3f;
        child.transform.localPosition += new Vector3(0f, -4f, 0f);
        return textMesh;
    }
}
