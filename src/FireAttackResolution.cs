/*
 * Applies fire table results to units and buildings and keeps running totals of units eliminated,
 * reduced, broken and pinned. The group-result constructor sends each group either to rubble
 * handling or to ComputeResult, and it rubbles at most one location, after every unit result has
 * been applied. The second constructor applies one result to a given unit list. ComputeResult
 * turns a result into kills, casualty reduction, morale or pin task checks. RubbleLocation wrecks
 * a location, then rolls for building collapse or for rubble spilling into a neighbouring hex,
 * calling itself for each hex affected.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Carries out and computes the outcome of a fire attack.
/// </summary>
public class FireAttackResolution {

    public int unitsEliminated = 0;
    public int unitsReduced = 0;
    public int unitsBroken = 0;
    public int unitsPinned = 0;

    /// <summary>
    /// Concatenation of the lists returned by each ComputeResult call, so it can hold replacement
    /// units as well as the original targets.
    /// </summary>
    public List<Unit> resultingUnits;

    private WW2T ww2t;

    public FireAttackResolution(WW2T ww2t_, List<FireAttackGroupResult> fireAttackGroupResults, FireAttack fireAttack) {

        ww2t = ww2t_;

        resultingUnits = new List<Unit>();

        Location locationToBeRubbled = null;

        // Get and read in results first
        foreach (FireAttackGroupResult fAGR in fireAttackGroupResults) {
            if (fAGR.result.causesRubble) { // Note1: Rubbling of a building location
                // If more than one location is a candidate clear the lowest
                if (locationToBeRubbled == null || locationToBeRubbled.level > fAGR.fireAttackTargetLocation.location.level) {
                    locationToBeRubbled = fAGR.fireAttackTargetLocation.location;
                }
            } else {
                // Only non-rubble groups reach ComputeResult; units in a rubbled location are
                // eliminated by RubbleLocation instead.
                List<Unit> customTargetList = new List<Unit>();
                foreach (FireAttackTargetUnit fATU in fAGR.targetUnits) {
                    customTargetList.Add(fATU.unit);
                }
                resultingUnits.AddRange(ComputeResult(fAGR.result, customTargetList, fireAttack));
            }
        }

        // Afterwards display events and make changes

        // Note1: Continue...
        if (locationToBeRubbled != null)
            RubbleLocation(locationToBeRubbled, Rubble.TYPE_UNDEFINED, true);
    }

    /// <summary>
    /// Applies one result to a caller-supplied list without a fire attack; a rubble result here
    /// only reaches the DM step of ComputeResult.
    /// </summary>
    public FireAttackResolution(WW2T ww2t_, InfantryFireTableResult iftResult, List<Unit> affectedUnits) {

        ww2t = ww2t_;

        resultingUnits = new List<Unit>();

        resultingUnits.AddRange(ComputeResult(iftResult, affectedUnits, null));
    }

    /// <summary>
    /// Eliminates the units in the given location and in every center location of its hex at or
    /// above its level. Higher locations are removed, and the location itself gets rubble.
    /// canCollapseBuilding is false in the calls made by a collapse, so those calls always fall
    /// through to the spread roll.
    /// </summary>
    private void RubbleLocation(Location locationToRubble, int rubbleType, bool canCollapseBuilding) {

        if (rubbleType == Rubble.TYPE_UNDEFINED) {
            // Stone buildings give stone rubble and all other terrain wooden; spread calls pass
            // the resolved type on to the neighbour.
            rubbleType = locationToRubble.terrain.Is(typeof(StoneBuilding)) ? Rubble.TYPE_STONE : Rubble.TYPE_WOODEN;
        }

        ViewEvent vE = new ViewEvent();
        vE.AddLine();
        vE.AddValue("Location(s) turned into rubble", Color.green);

        SortedDictionary<int, Location> locations = new SortedDictionary<int, Location>(locationToRubble.hex.GetLocationsByType(Location.TYPE_CENTER));
        List<Location> locations2 = new List<Location>();
        foreach (KeyValuePair<int, Location> kvp in locations) {
            // Inserting each at the front reverses the sorted order, so the largest key is visited
            // first.
            locations2.Insert(0, kvp.Value);
        }

        foreach (Location loc in locations2) {

            if (loc.level >= locationToRubble.level) {

                vE.AddLocation(loc);
                vE.AddLine();

                string koAndSWDestrInfo = string.Empty;
                // Walks a copy, since killing a unit may change the location's own list.
                foreach (Unit unit in loc.GetUnits().ToArray()) {
                    unit.KillInActionAndDestroyAnySW();
                    koAndSWDestrInfo += "#" + unit.id + " ";
                    unitsEliminated++;
                }

                // Only the target level gets a rubble counter, and only if it has none yet; its
                // rotation is one of the six entries at indices 0 to 5.
                if (loc.level > locationToRubble.level) {
                    vE.AddValue("Location completely destroyed #" + loc.id);
                    locationToRubble.hex.RemoveLocation(loc);
                } else if (loc.level == locationToRubble.level && !loc.HasRubble()) {
                    vE.AddValue("Location turned into rubble #" + loc.id);
                    Rubble rubbleToAdd = new Rubble(loc.id, rubbleType, Map.ROTATIONS[UnityEngine.Random.Range(0, 6)]);
                    ww2t.scenario.AddCounter(rubbleToAdd);
                    loc.hex.Refresh();
                    rubbleToAdd.ShowRubbleParticle();
                }
                if (koAndSWDestrInfo != string.Empty) {
                    vE.AddLine();
                    vE.AddValue("Units/SWs killed/destr: " + koAndSWDestrInfo);
                }
            }
        }

        ww2t.game.vM.Display("ShowEvent", new object[] { vE });

        if (locationToRubble.terrain.Is(typeof(Building))) {
            // Counts every center location of the hex minus one, however many were rubbled;
            // ground, first and second level give 2.
            int levelLocationsRubblized = locations2.Count - 1;
            DiceRoll collapseDR = ww2t.dice.Roll(1, 1, 6);
            // With 2 such locations a die of 4 or more collapses the building; a single-level hex
            // needs a 6.
            if (canCollapseBuilding && collapseDR.sum + levelLocationsRubblized >= 6) {
                ViewEvent vE2 = new ViewEvent(locationToRubble);
                vE2.AddLine();
                vE2.AddValue("Whole building collapses", Color.green);
                vE2.AddLine();
                vE2.AddValue("Terrain #" + locationToRubble.terrain.terrainID);
                vE2.AddLine();
                ww2t.game.vM.Display("ShowEvent", new object[] { vE2 });
                // Rubbles each hex of the building's terrain that has no rubble yet, with collapse
                // disabled so it is not rolled again.
                foreach (Hex loc in locationToRubble.terrain.hexes) {
                    if (!loc.GetLocation().HasRubble())
                        RubbleLocation(loc.GetLocation(), Rubble.TYPE_UNDEFINED, false);
                }
            } else {
                // Without a collapse, rubble spills if the die plus the level count reaches 7,
                // e.g. a 5 with 2.
                DiceRoll rubbleDR = ww2t.dice.Roll(1, 1, 6);
                if (rubbleDR.sum + levelLocationsRubblized >= 7) {
                    DiceRoll directionDR = ww2t.dice.Roll(1, 1, 6);
                    Direction d = (Direction)directionDR.sum;
                    Hex rubbleComingHex = ww2t.map.GetHexInDirectionOfHex(locationToRubble.hex, d);
                    Location loc = rubbleComingHex.GetLocation();
                    // The die value 1 to 6 is cast directly to a Direction; the neighbour may
                    // itself collapse or spread further.
                    if (!loc.HasRubble()) {
                        RubbleLocation(rubbleComingHex.GetLocation(), rubbleType, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the affected list, which can differ from the input: units may be dropped and
    /// replacements appended. NONE returns the input unchanged; a rubble result skips the unit
    /// effects and only reaches the DM step. fireAttack is not read here.
    /// </summary>
    private List<Unit> ComputeResult(InfantryFireTableResult iftResult, List<Unit> affectedUnits, FireAttack fireAttack) {

        if (iftResult.result == InfantryFireTableResult.NONE) {

        } else {

            if (!iftResult.causesRubble) {

                // Concealment is checked on every target before the result is applied, and a
                // reveal is requested afterwards on the list as it then stands.
                ConcealmentCheck cC = new ConcealmentCheck(ww2t);

                // A) Identify which units are not concealed / revealed
                cC.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(affectedUnits, false, false, false);

                if (iftResult.result == InfantryFireTableResult.KIA) {

                    // Draw x (number) units randomly from target list
                    SortedList<int, int> list = ww2t.dice.RandomSelection(affectedUnits.Count);
                    int priorKey = 0;
                    int killed = 0;
                    foreach (KeyValuePair<int, int> kvp in list) {
                        if (killed >= iftResult.number && kvp.Key < priorKey)
                            break;
                        priorKey = kvp.Key;

                        affectedUnits[kvp.Value].KillInAction();
                        unitsEliminated++;
                        killed++;
                    }

                    // Clean up killed units
                    affectedUnits = Unit.CleanUnits(affectedUnits);

                    // Broken units become casualty reduced or are eliminated
                    foreach (Unit unit in affectedUnits.ToArray()) {
                        // Already broken survivors are casualty reduced, and the returned unit, if
                        // any, replaces them; the others break. The copy lets the list be changed
                        // inside the loop.
                        if (unit.isBroken) {
                            Unit newUnit = unit.CasualtyReduction(false);
                            unitsReduced++;
                            if (newUnit != null)
                                affectedUnits.Add(newUnit);

                            affectedUnits.Remove(unit);

                        } else {
                            unit.Break();
                            unitsBroken++;
                        }
                    }
                } else if (iftResult.result == InfantryFireTableResult.CR) {

                    SortedList<int, int> list = ww2t.dice.RandomSelection(affectedUnits.Count);
                    int priorKey = 0;
                    List<Unit> reducedUnits = new List<Unit>();
                    int selected = 0;
                    foreach (KeyValuePair<int, int> kvp in list) {
                        if (selected >= 1 && kvp.Key < priorKey)
                            break;

                        priorKey = kvp.Key;
                        selected++;
                        if (affectedUnits[kvp.Value].Is(typeof(SMC))) {
                            SMC smc = (SMC)affectedUnits[kvp.Value];
                            smc.Wound();
                        } else {
                            // A null return counts as an elimination; a new unit counts as a
                            // reduction and is kept in reducedUnits.
                            Unit newUnit = affectedUnits[kvp.Value].CasualtyReduction(false);
                            if (newUnit != null) {
                                reducedUnits.Add(newUnit);
                                unitsReduced++;
                            } else {
                                unitsEliminated++;
                            }
                        }
                    }

                    // Clean up reduced units
                    affectedUnits = Unit.CleanUnits(affectedUnits);

                    // Add reduced units
                    affectedUnits.AddRange(reducedUnits);

                    // The remaining targets plus the reduced units take a morale check of
                    // iftResult.number; its units are appended and its counts merged.
                    MoraleCheck mC = new MoraleCheck(affectedUnits, iftResult.number, true);
                    affectedUnits.AddRange(mC.resultingUnits);
                    ReadInResultNumbers(mC);
                } else if (iftResult.result == InfantryFireTableResult.MC || iftResult.result == InfantryFireTableResult.NMC) {

                    affectedUnits = Unit.CleanUnits(affectedUnits);

                    MoraleCheck mC = new MoraleCheck(affectedUnits, iftResult.number, true);
                    affectedUnits.AddRange(mC.resultingUnits);
                    ReadInResultNumbers(mC);
                } else if (iftResult.result == InfantryFireTableResult.PTC) {

                    affectedUnits = Unit.CleanUnits(affectedUnits);

                    PinTaskCheck pTC = new PinTaskCheck(affectedUnits, iftResult.number, true);
                    unitsPinned += pTC.unitsPinned;
                }

                // B) Reveal all units (on broken units unaffected by infantry fire table result)
                cC.RequestRevealEvent(affectedUnits, ww2t.scenario.actor, ww2t.scenario.actor);
            }

            // DM some flips messages
            if (iftResult.inflictsDMOnAlreadyBrokenUnits) {
                // Broken units not yet DM become DM and are logged; this also runs for rubble
                // results.
                affectedUnits = Unit.CleanUnits(affectedUnits);
                foreach (Unit uC in affectedUnits) {
                    if (uC.isBroken && !uC.isDesperationMorale) {
                        uC.DM();
                        ww2t.game.vM.Log("Enemy Unit #" + uC.id + " became DM again");
                    }
                }
            }
        }

        return affectedUnits;
    }

    private void ReadInResultNumbers(MoraleCheck mC) {
        unitsReduced += mC.unitsReduced;
        unitsEliminated += mC.unitsEliminated;
        unitsPinned += mC.unitsPinned;
        unitsBroken += mC.unitsBroken;
    }
}
