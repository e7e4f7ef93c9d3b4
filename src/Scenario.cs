using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Scenario
/// </summary>
public class Scenario: AbstractFact {

  #region STATIC CONSTANTS

  public static string NATIONALITY_GERMAN = "German";
  public static string NATIONALITY_RUSSIAN = "Russian";
  public static string NATIONALITY_AMERICAN = "American";
  public static string NATIONALITY_BRITISH = "British";
  public static string NATIONALITY_KMT = "Kuomintang";
  public static string NATIONALITY_ITALIAN = "Italian";

  // only two options, attacker or defender, for referencing things flexibly
  public static string SCENARIO_ATTACKER = "scenarioAttacker";
  public static string SCENARIO_DEFENDER = "scenarioDefender";
  public static string[] SCENARIO_SIDES = { SCENARIO_ATTACKER, SCENARIO_DEFENDER };

  // phases
  public static string PHASE_NAME_SETUP = "Setup";
  public static string PHASE_NAME_RALLY = "Rally";
  public static string PHASE_NAME_PREP_FIRE = "Prep Fire";
  public static string PHASE_NAME_MOVEMENT = "Movement";
  public static string PHASE_NAME_DEFENSIVE_FIRE = "Defensive Fire";
  public static string PHASE_NAME_ADVANCING_FIRE = "Advancing Fire";
  public static string PHASE_NAME_ROUT = "Rout";
  public static string PHASE_NAME_ADVANCE = "Advance";
  public static string PHASE_NAME_CLOSE_COMBAT = "Close Combat";

  /// <summary>
  /// Indices must equal positions in PHASE_NAMES; Rout, for example, is 6 in both.
  /// </summary>
  public static Dictionary<string, int> PHASES_INDICES = new Dictionary<string, int>() {
    { PHASE_NAME_SETUP, 0 },
    { PHASE_NAME_RALLY, 1 },
    { PHASE_NAME_PREP_FIRE, 2 },
    { PHASE_NAME_MOVEMENT, 3 },
    { PHASE_NAME_DEFENSIVE_FIRE, 4 },
    { PHASE_NAME_ADVANCING_FIRE, 5 },
    { PHASE_NAME_ROUT, 6 },
    { PHASE_NAME_ADVANCE, 7 },
    { PHASE_NAME_CLOSE_COMBAT, 8 }
  };
    
  public static string[] PHASE_NAMES = new string[] { PHASE_NAME_SETUP, PHASE_NAME_RALLY, PHASE_NAME_PREP_FIRE, PHASE_NAME_MOVEMENT, PHASE_NAME_DEFENSIVE_FIRE, PHASE_NAME_ADVANCING_FIRE,
    PHASE_NAME_ROUT, PHASE_NAME_ADVANCE, PHASE_NAME_CLOSE_COMBAT };
    
  // phase steps
  public static string PHASE_STEP_START = "start";
  public static string PHASE_STEP_DURING = "during";
  public static string PHASE_STEP_END = "end";

  // multiplayer types
  public static string MULTIPLAYER_TYPE_HOTSEAT = "hotseat";
  public static string MULTIPLAYER_TYPE_LAN = "lan";
  public static string MULTIPLAYER_TYPE_WAN = "wan";
  #endregion
  #region PUBLIC VARIABLES


  /// <summary>
  /// commandIndex across all players
  /// </summary>
  public int commandIndex;

  public int commandIndexAtPhaseStart;

  /// <summary>
  /// Name of the scenario
  /// </summary>
  public string name;

  /// <summary>
  /// Description of the scenario
  /// </summary>
  public string description;

  public string descriptionVictoryConditions;

  public int nextCounterID;

  /// <summary>
  /// Name of the map for this scenario
  /// </summary>
  public string mapName;

  /// <summary>
  /// Turn
  /// </summary>
  public int turn;
  public int maxTurns;

  /// <summary>
  /// Game date
  /// </summary>
  public int year;
  public int month;
  public int day;

  public bool attackerWon;
  public bool attackerHasEndedPhase;
  public bool defenderHasEndedPhase;

  /// <summary>
  /// Scenario Attacker's nationality
  /// </summary>
  public string scenarioAttacker;

  /// <summary>
  /// Scenario Defender's nationality
  /// </summary>
  public string scenarioDefender;

  /// <summary>
  /// Who sets up first
  /// </summary>
  public string setupFirst;

  /// <summary>
  /// Who moves first
  /// </summary>
  public string moveFirst;

  /// <summary>
  /// Which side is acting now
  /// </summary>
  public string actor;
    
  /// <summary>
  ///  Scenario Attacker.
  /// </summary>
  public string attacker;

  /// <summary>
  ///  Scenario Defender.
  /// </summary>
  public string defender;
    
  /// <summary>
  /// Phase name
  /// </summary>
  public string phaseName;

  /// <summary>
  /// Phase number
  /// </summary>
  public string phaseNumber;

  /// <summary>
  /// Phase step
  /// </summary>
  public string phaseStep;

  /// <summary>
  /// FP bonus of Attacker's in-play field promotion MMC (0, +1, +2 or -1)
  /// </summary>
  public int attackerFieldPromotionMMC;

  /// <summary>
  /// Scenario Attacker SAN
  /// </summary>
  public int sanAttacker;

  /// <summary>
  /// Scenario Defender SAN
  /// </summary>
  public int sanDefender;

  /// <summary>
  /// Scenario Attacker ELR
  /// </summary>
  public int elrAttacker;

  /// <summary>
  /// Scenario Defender ELR
  /// </summary>
  public int elrDefender;

  /// <summary>
  /// List of player names
  /// </summary>
  public List<string> players;

  /// <summary>
  /// Infantries attempted to rally
  /// </summary>
  public List<int> infantriesAttemptedRally;

  /// <summary>
  /// Infantries attempted to deploy
  /// </summary>
  public List<int> infantriesAttemptedDeploy;

  /// <summary>
  /// Infantries attempted to recombine
  /// </summary>
  public List<int> infantriesAttemptedRecombine;

  /// <summary>
  /// Recovery attempts of infantry units
  /// </summary>
  public List<KeyPair> infantryRecoveryAttempts;

  /// <summary>
  /// SW repair attempts of infantry units
  /// </summary>
  public List<KeyPair> infantrySWRepairAttempts;

  /// <summary>
  /// Which enemy units a unit has known about during rout
  /// </summary>
  public List<KeyPair> knownEnemyUnitIDsDuringRout;

  /// <summary>
  /// List of moving stacks in this movement phase
  /// </summary>
  /// <value>The moving stacks.</value>
  public List<MovingStack> movingStacks;

  /// <summary>
  /// List of fire groups in this defensive fire phase
  /// </summary>
  /// <value>The fire groups.</value>
  public List<FireGroup> fireGroups;

  public List<CloseCombatAttack> closeCombatAttacks;

  /// <summary>
  /// Victory Condition for the scenario
  /// </summary>
  /// <value>The victory condition.</value>
  public AVictoryConditionBool victoryCondition;

  /// <summary>
  /// counters for the scenario
  /// </summary>
  public List<Counter> counters;

  /// <summary>
  /// units KIA
  /// </summary>
  public List<Unit> unitsKIA;

  /// <summary>
  /// Enemy units controlled by offboard movement rule, removed from map (but still alive)
  /// </summary>
  public List<PlayerCounter> playerCountersMovedOffboard;
    
  /// <summary>
  /// weaponsDestroyed
  /// </summary>
  public List<Weapon> weaponsDestroyed;

  /// <summary>
  /// Location control
  /// </summary>
  public List<LocControl> locationControl;

  public List<WW2TEvent> eventQueue;

  /// <summary>
  /// hexIDs with mopped-up buildings in this scenario
  /// </summary>
  public List<int> buildingsMoppedUp;

  public EnvironmentalConditions ecConditions;

  /// <summary>
  /// List of the scenario special rules classes
  /// </summary>
  /// <value>The scenario special rules.</value>
  public List<ScenarioSpecialRule> scenarioSpecialRules;

  #endregion PUBLIC VARIABLES

  #region PRIVATE VARIABLES

  /// <summary>
  /// nationalities by attacker or defender Dictionary
  /// </summary>
  private Dictionary<string, string> nationalityBySide;

  /// <summary>
  /// Units KIA by their ID Dict.
  /// </summary>
  private Dictionary<int, Unit> unitsKIAByID;

  /// <summary>
  /// Counters by their ID in this game.
  /// </summary>
  private Dictionary<int, Counter> countersByID;

  /// <summary>
  /// Units by side
  /// </summary>
  /// <value>The units by owner.</value>
  private Dictionary<string, List<Unit>> unitsByOwner;

  private Dictionary<int, CloseCombatAttack> closeCombatAttacksByLocation;

  private Dictionary<int, LocControl> locationControlByLocationID;

  private Dictionary<string, Sniper> sniperByOwner;

  private Dictionary<Unit, List<LOSUnit>> losBetweenUnits;

  /// <summary>
  /// known enemy units during a rout Dict
  /// </summary>
  private Dictionary<Unit, List<Unit>> knownEnemyUnitsDuringRout;

  /// <summary>
  /// scenario special rules by their base clazz
  /// </summary>
  private Dictionary<string, ScenarioSpecialRule> specialRulesByClazz;
    
  private bool gatherLOSBetweenUnits;
    
  #endregion PRIVATE VARIABLES

  #region CONSTRUCTOR

  /// <summary>
  /// Initializes a new instance of the <see cref="Scenario"/> class.
  /// </summary>
  public Scenario() {
    // is not initialized if loaded via file scenario, so do standard initializations
    if (counters == null) {
      // The private dictionaries are not serialized, so this is their only creation. IsInitialized
      // depends on countersByID and unitsByOwner existing.
      counters = new List<Counter>();
      countersByID = new Dictionary<int, Counter>();
      unitsByOwner = new Dictionary<string, List<Unit>>();
      unitsKIA = new List<Unit>();
      playerCountersMovedOffboard = new List<PlayerCounter>();
      weaponsDestroyed = new List<Weapon>();
      locationControl = new List<LocControl>();
        
      infantriesAttemptedRally = new List<int>();
      infantriesAttemptedDeploy = new List<int>();
      infantriesAttemptedRecombine = new List<int>();
      infantryRecoveryAttempts = new List<KeyPair>();
      infantrySWRepairAttempts = new List<KeyPair>();
      knownEnemyUnitIDsDuringRout = new List<KeyPair>();

      scenarioSpecialRules = new List<ScenarioSpecialRule>();
    
      buildingsMoppedUp = new List<int>();

      attackerFieldPromotionMMC = Counter.NONE;

      ecConditions = new EnvironmentalConditions(ECCondition.Moderate, Direction.North, WindForce.NoWind);

      nextCounterID = 0;

      commandIndex = 0;
    }
  }

  #endregion CONSTRUCTOR

  #region FACT METHODS

  /// <summary>
  /// Order matters here. The map must load before location control is applied. Counters are
  /// registered in three passes: map counters, then units and snipers, then the rest. LOS is
  /// gathered only after every unit is in unitsByOwner. Known-enemy pairs are rebuilt only after
  /// unitsKIAByID exists. A duplicate counter ID throws at countersByID.Add.
  /// </summary>
  public override void IsInitialized() {
    base.IsInitialized();

    // initialize hashtables
    specialRulesByClazz = new Dictionary<string, ScenarioSpecialRule>();

    foreach(ScenarioSpecialRule scsr in scenarioSpecialRules) {
      specialRulesByClazz.Add(scsr.baseClazz, scsr);
    }

    // create map
    SetMap(mapName);

    // create hash of nationalities, so it can be easily queried
    nationalityBySide = new Dictionary<string, string>();
    nationalityBySide.Add(SCENARIO_ATTACKER, scenarioAttacker);
    nationalityBySide.Add(SCENARIO_DEFENDER, scenarioDefender);

    sniperByOwner = new Dictionary<string, Sniper>();
    // unitsByOwner is created only in the constructor, so calling IsInitialized twice on one
    // instance throws here on the duplicate key.
    unitsByOwner.Add(Scenario.SCENARIO_ATTACKER, new List<Unit>());
    unitsByOwner.Add(Scenario.SCENARIO_DEFENDER, new List<Unit>());

    // gather LOS between counters
    losBetweenUnits = new Dictionary<Unit, List<LOSUnit>>();
    // Keeps UpdateLOSUnit a no-op while units are still being registered, so no LOS is computed
    // against a half-filled unit list.
    gatherLOSBetweenUnits = false;

    // add locations to location control
    locationControlByLocationID = new Dictionary<int, LocControl>();
    foreach (LocControl lC in locationControl) {

      locationControlByLocationID.Add(lC.loc, lC);
      Location l = ww2t.map.GetLocationByID(lC.loc);

      // A saved control entry whose location is missing from the map stays indexed but is only
      // logged.
      if (l == null) {

        UnityEngine.Debug.Log("control.loc " + lC.loc);
      } else {

        ww2t.map.GetLocationByID(lC.loc).SetControl(lC.side, lC.byDummyUnit);
      }
    }
    
    if (counters.Count > 0) {

      foreach (Counter c in counters) {

        if (c.Is(typeof(MapCounter)) && !c.Is(typeof(FireLaneResidualFirepower)) && !c.Is(typeof(SmokeDrifted)) && !c.Is(typeof(Acquired))) {

          countersByID.Add(c.id, c);

          ww2t.Add(c);

          // cleanup for bugs in db files where location no longer exist
          if (c.Is(typeof(Rubble))) {

            Rubble r = (Rubble)c;

            r.RemoveInvalidLocationFromMap();
          }
        }
      }

      foreach (Counter c in counters) {

        if (c.Is(typeof(Unit))) {

          Unit u = (Unit)c;

          // The owner must be one of the two side keys added above; any other owner throws
          // KeyNotFoundException.
          unitsByOwner[u.owner].Add(u);
          countersByID.Add(c.id, c);

          AddLOSUnit(u);

          ww2t.Add(c);
        } else if (c.Is(typeof(Sniper))) {

          Sniper s = (Sniper)c;

          sniperByOwner.Add(s.owner, s);

          countersByID.Add(c.id, c);

          ww2t.Add(c);
        }
      }

      foreach (Counter c in counters) {

        // Takes exactly the counters the first two passes skipped. A counter matching two passes
        // would hit a duplicate key in countersByID.
        if ((!c.Is(typeof(Unit)) && !c.Is(typeof(Sniper)) && !c.Is(typeof(MapCounter))) ||
          (c.Is(typeof(FireLaneResidualFirepower)) || c.Is(typeof(SmokeDrifted)) || c.Is(typeof(Acquired)))) {

          countersByID.Add(c.id, c);

          ww2t.Add(c);
        }
      }
    }
      
    gatherLOSBetweenUnits = true;

    GatherLOSBetweenUnits(Scenario.SCENARIO_ATTACKER);
    GatherLOSBetweenUnits(Scenario.SCENARIO_DEFENDER);


    // units KIA
    unitsKIAByID = new Dictionary<int, Unit>();
    foreach (Unit u in unitsKIA) {

      unitsKIAByID.Add(u.id, u);
    }

    // known enemy units during rout
    knownEnemyUnitsDuringRout = new Dictionary<Unit, List<Unit>>();
    foreach (KeyPair kP in knownEnemyUnitIDsDuringRout) {

      // Resolves both IDs against live and KIA units, so pairs that point at units killed since
      // the save still resolve.
      AddKnownEnemyUnitDuringRout(GetUnitKIAOrNotByID(kP.x), GetUnitKIAOrNotByID(kP.y));
    }
      
    // moving stacks
    foreach (MovingStack mS in movingStacks) {

      ww2t.Add(mS);

      mS.Refresh();
    }

    closeCombatAttacksByLocation = new Dictionary<int, CloseCombatAttack>();
    foreach (CloseCombatAttack cC in closeCombatAttacks) {

      closeCombatAttacksByLocation.Add(cC.locationID, cC);

      ww2t.Add(cC);
    }

    ww2t.selection.IsInitialized();

    // A loaded scenario without saved fire groups gets an empty list.
    if (fireGroups == null) {
      ResetFireGroups();
    }

    ww2t.Add(ecConditions);

    // The queue can be null in a loaded scenario.
    if (eventQueue != null) {
      foreach(WW2TEvent ev in eventQueue) {
        ww2t.Add(ev);
      }
    }
  }

  #endregion FACT METHODS

  #region PUBLIC METHODS

  /// <summary>
  /// Removes a location from the location control
  /// </summary>
  public void RemoveLocationFromLocationControl(Location l) {

    if (locationControlByLocationID.ContainsKey(l.id)) {

      LocControl lC = locationControlByLocationID[l.id];

      if (lC != null) {

        locationControl.Remove(lC);

        locationControlByLocationID.Remove(l.id);
      }
    }
  }

  /// <summary>
  /// Removes all ww2t fact references (called from FactController when scenario is removed)
  /// </summary>
  public override void Remove() {

    // Removal runs over snapshots, so the loops are unaffected when a removal edits the list.
    foreach (Counter c in counters.ToArray()) {

      ww2t.Remove(c);
    }

    foreach (MovingStack mS in movingStacks.ToArray()) {

      ww2t.Remove(mS);
    }

    foreach (CloseCombatAttack cC in closeCombatAttacks.ToArray()) {

      ww2t.Remove(cC);
    }

    foreach (WW2TEvent ev in GetEventQueue().ToArray()) {

      RemoveEvent(ev);
    }

    if (ww2t.map != null) ww2t.Remove(ww2t.map);

    ww2t.Remove(ecConditions);
  }

  /// <summary>
  /// Pass player's turn to the other player
  /// </summary>
  /// <param name="actor">Actor.</param>
  public void PassToOtherPlayer(string actor) {

    // switch actors
    if (ww2t.scenario.actor == WW2T.ACTOR_ATTACKER) {

      ww2t.scenario.actor = WW2T.ACTOR_DEFENDER;
    } else {

      ww2t.scenario.actor = WW2T.ACTOR_ATTACKER;
    }

    // refresh current phase
    ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
  }

  /// <summary>
  /// Gets the nationality by side.
  /// </summary>
  /// <returns>The nationality by side.</returns>
  /// <param name="attackerOrDefender">Attacker or defender.</param>
  public string GetNationalityBySide(string attackerOrDefender) {

    return nationalityBySide[attackerOrDefender];
  }

  public string GetOtherSide(string side) {

    // Any side other than the attacker maps to the attacker.
    return (side == ww2t.scenario.attacker ? ww2t.scenario.defender : ww2t.scenario.attacker);
  }

  /// <summary>
  /// Gets counter by ID.
  /// </summary>
  /// <returns>The counter by ID.</returns>
  /// <param name="id">ID.</param>
  public Counter GetCounterByID(int id) {

    // Returns null for an unknown ID instead of throwing.
    Counter c = null;

    try {

      c = countersByID[id];
    } catch (System.Exception e) {

      Game.DefNull(e);
    }

    return c;
  }

  /// <summary>
  /// Live counters are tried first, then KIA units. An ID that belongs to a non-Unit counter fails
  /// the cast and yields null.
  /// </summary>
  public Unit GetUnitKIAOrNotByID(int id) {

    Unit u = null;

    try {

      u = (Unit)GetCounterByID(id);

      if (u == null) {

        u = unitsKIAByID[id];
      }
    } catch (System.Exception e) {

      Game.DefNull(e);
    }

    return u;
  }
  public Unit GetUnitKIAByID(int id) {

    Unit u = null;

    try {

      u = unitsKIAByID[id];
    } catch (System.Exception e) {

      Game.DefNull(e);
    }

    return u;
  }

  public List<Unit> GetUnits(string owner) {

    return unitsByOwner[owner];
  }

  public Sniper GetSniper(string owner) {

    return sniperByOwner[owner];
  }

  public void ResetFireGroups() {

    fireGroups = new List<FireGroup>();
  }

  public void AddFireGroup(FireGroup fG) {

    fireGroups.Add(fG);
  }

  /// <summary>
  /// Only the first existing fire group sharing any leader with nFG is compared. If none shares a
  /// leader, nFG is marked new and the result is true. Otherwise the result is true only if every
  /// unit and SW of nFG is already in that group. For example, old units {1,2,3} with new {1,2}
  /// gives true, and new {1,4} gives false.
  /// </summary>
  public bool IsLeaderDirectingSameOrNewFireGroup(FireGroup nFG) {

    bool b = true;

    // find every leader in new FG in old FGs
    FireGroup fGWithLeader = null;
    foreach (FireGroup fG in fireGroups) {

      foreach(int lCID in nFG.leaderIDs) {

        if (fG.leaderIDs.Contains(lCID)) {

          fGWithLeader = fG;

          break;
        }
      }

      if (fGWithLeader != null) {
        break;
      }
    }

    // leader(s) are not in any fire group yet
    if (fGWithLeader == null) {

      nFG.isNewFireGroup = true;
    } else {
        
      // new fire group has all new units in old fire group
      foreach (int uID in nFG.unitIDs) {

        if (!fGWithLeader.unitIDs.Contains(uID)) {

          b = false;

          break;
        }
      }
        
      // new fire group has all new SWs in old fire group
      if (b) {

        foreach (int swID in nFG.swIDs) {

          if (!fGWithLeader.swIDs.Contains(swID)) {

            b = false;

            break;
          }
        }
      }
    }

    return b;
  }

  /// <summary>
  /// Resets the moving stacks.
  /// </summary>
  public void ResetMovingStacks() {

    if (movingStacks != null) {
      foreach (MovingStack mS in movingStacks) {

        ww2t.Remove(mS);
        mS.Clear();
      }
    }

    movingStacks = new List<MovingStack>();
  }

  /// <summary>
  /// Gets the type of the movement via MovingStackQuery.
  /// </summary>
  /// <returns>The movement type.</returns>
  public MovingStack GetMovingStack(MovingStackQuery movingStackQuery, List<Unit> movingUnits, Location originLocationMove) {

    // Branch order matters. A group made only of new units first closes every open stack. A strict
    // subset splits off. Mixed new and old units join the stack only if it has spent non-movement
    // MF alone. Anything else continues with the queried stack.
    MovingStack mS;

    // all movingUnits are new in new stack
    if (movingStackQuery.containsNewUnit && !movingStackQuery.containsOldUnit) {

      // end all moves of all previous moving stacks
      ww2t.scenario.EndMovesOfAllPreviousMovingStacks();

      mS = ww2t.scenario.CreateNewMovingStack(movingUnits, originLocationMove);
    }
    // all moveable old units of existing moving stack have been split off
    else if (movingStackQuery.isSubStack) {

      mS = ww2t.scenario.SplitMovingStack(movingStackQuery.movingStack, movingUnits, originLocationMove);
    }
    // non moved yet units stay into last moving stack
    else if (movingStackQuery.containsNewUnit && movingStackQuery.containsOldUnit && movingStackQuery.hasSpentNonMovementMFOnly) {

      // add new units to movingStack
      foreach (Unit nU in movingUnits) {

        if (!movingStackQuery.movingStack.GetUnits().Contains(nU)) {

          movingStackQuery.movingStack.AddUnit(nU);
        }
      }

      mS = movingStackQuery.movingStack;
    }
    // all moveable old units of existing moving stack move together on
    else {

      mS = movingStackQuery.movingStack;
    }

    return mS;
  }

  /// <summary>
  /// Queries a moving stack.
  /// </summary>
  /// <returns>The query to find out about the type of moving stack for this command</returns>
  /// <param name="unitsMoving">Units moving.</param>
  public MovingStackQuery QueryMovingStack(List<Unit> unitsMoving) {

    // Walks stacks from newest to oldest and stops at the first stack whose move has ended. For
    // each open stack it checks whether the moving units equal that stack (isSameStack), are a
    // strict subset of it (isSubStack), or include units outside it. For example, with stack
    // [A,B], moving [A] gives isSubStack and moving [A,B] gives isSameStack. Moving [A,C] matches
    // neither, so the walk goes on to older stacks. With no stacks at all, movingStack stays null
    // and containsNewUnit stays true.
    MovingStackQuery movingStackQuery = new MovingStackQuery();

    // assume new moving stack
    movingStackQuery.containsNewUnit = true;
    for (int i = movingStacks.Count; i > 0; --i) {

      // find movingStack to join to by querying specialities of moving units
      MovingStack mS = movingStacks[i - 1];

      movingStackQuery.hasSpentNonMovementMFOnly = mS.HasSpentNonMovementMFOnly();

      // exit loop if move of this movingStack has ended
      if (mS.hasMoveEnded) {

        movingStackQuery.movingStack = mS;
        break;
      }

      // assume not a new unit (false) for below lookup
      movingStackQuery.containsNewUnit = false;

      // new units?
      List<Unit> movingStackUnits = mS.GetUnits();
      foreach (Unit u in unitsMoving) {

        if (!movingStackUnits.Contains(u)) {

          movingStackQuery.containsNewUnit = true;
        } else {

          // containsOldUnit is never reset between stacks, so once any stack holds one of the
          // moving units it stays true for the rest of the walk.
          movingStackQuery.containsOldUnit = true;
        }
      }

      // no new Units? has sub stack obviously, need to go through all units to make sure that all are contained in sub stack
      if (!movingStackQuery.containsNewUnit) {

        foreach (Unit mSU in movingStackUnits) {

          // found some units which are incapable of movement
          movingStackQuery.isSubStackButOnlyWithoutUnitsIncapableOfMovement = true;
          // isSubStackButOnlyWithoutUnitsIncapableOfMovement ends true only if every unit left
          // behind is pinned, broken or out of play. A left-behind unit that could still move
          // clears it.
          if (!unitsMoving.Contains(mSU)) {

            movingStackQuery.isSubStack = true;

            if (!mSU.isPinned && !mSU.isBroken && mSU.IsInPlay()) {

              // breaks on purpose, is no sub stack, but still new stack after
              movingStackQuery.isSubStackButOnlyWithoutUnitsIncapableOfMovement = false;
              break;
            }
          }
        }
      }

      if (!movingStackQuery.isSubStack && !movingStackQuery.containsNewUnit) {

        movingStackQuery.isSameStack = true;
      }

      // is sub stack and no new moveable unit, stop for loop now and return current moving stack
      if (movingStackQuery.isSubStack && !movingStackQuery.containsNewUnit) {

        movingStackQuery.movingStack = mS;
        break;
      }
      // is same stack, stop loop and return current moving stack
      else if (movingStackQuery.isSameStack) {

        movingStackQuery.movingStack = mS;
        break;
      }

      // no match = still new moving stack
      movingStackQuery.containsNewUnit = true;
      
      movingStackQuery.movingStack = mS;
    }

    return movingStackQuery;
  }

  /// <summary>
  /// Marks all previous not yet finished moving stacks as finished = move ended
  /// </summary>
  public void EndMovesOfAllPreviousMovingStacks() {

    // Ends stacks from newest back to the first one already ended; everything older than that
    // counts as ended already.
    for (int i = movingStacks.Count; i > 0; --i) {

      // find last not yet finished movingStack
      MovingStack mS = movingStacks[i - 1];
      if (mS.hasMoveEnded) {

        break;
      }

      mS.EndMove();
    }
  }

  /// <summary>
  /// Gets the last moving stack.
  /// </summary>
  /// <returns>The last moving stack.</returns>
  public MovingStack GetLastMovingStack() {

    MovingStack mS = null;
    if (movingStacks.Count > 0) {
      mS = movingStacks[movingStacks.Count - 1];
    }

    return mS;
  }

  /// <summary>
  /// Creates the new moving stack.
  /// </summary>
  public MovingStack CreateNewMovingStack(List<Unit> unitsMoving, Location originLocation) {

    // create new movingStack
    MovingStack mS = new MovingStack(originLocation);
    movingStacks.Add(mS);

    ww2t.Add(mS);

    foreach (Unit u in unitsMoving) {

      mS.AddUnit(u);
    }

    return mS;
  }

  /// <summary>
  /// Splits the moving stack.
  /// </summary>
  /// <returns>The moving stack.</returns>
  /// <param name="splitMovingStack">Split moving stack.</param>
  /// <param name="unitsMoving">Units moving.</param>
  public MovingStack SplitMovingStack(MovingStack splitMovingStack, List<Unit> unitsMoving, Location originLocation) {
      
    MovingStack mS = new MovingStack(originLocation);

    // The split-off stack starts with the parent's spent MF and dash and bypass state, so it
    // carries on from where the group stood.
    mS.dashLocations = splitMovingStack.dashLocations;
    mS.bypassDirections = splitMovingStack.bypassDirections;
    mS.bypassedHexSides = splitMovingStack.bypassedHexSides;
    mS.mfSpent = splitMovingStack.mfSpent;
    mS.smokePlacedMF = splitMovingStack.smokePlacedMF;
    mS.nonMovementMF = splitMovingStack.nonMovementMF;

    movingStacks.Add(mS);

    ww2t.Add(mS);

    //remove from old moving stack
    foreach (Unit mSU in splitMovingStack.GetUnits().ToArray()) {

      if (unitsMoving.Contains(mSU)) {

        mS.AddUnit(mSU);

        splitMovingStack.RemoveUnit(mSU);
      }
    }

    return mS;
  }

  /// <summary>
  /// Only stacks newer than the last ended one are searched. Returns the newest that bypassed and
  /// still has moveable units, or null.
  /// </summary>
  public MovingStack GetLastUnfinishedBypassStack() {

    MovingStack mS = null;
    for (int i = movingStacks.Count; i > 0; --i) {

      // find last not yet finished movingStack
      MovingStack test = movingStacks[i - 1];

      if (test.hasMoveEnded) {

        break;
      }

      if (test.HasBypassedDuringLastMove() && test.ContainsMoveableUnits()) {

        mS = test;
        break;
      }
    }

    return mS;
  }

  /// <summary>
  /// Same search as the bypass version, but for dashing.
  /// </summary>
  public MovingStack GetLastUnfinishedDashStack() {

    MovingStack mS = null;
    for (int i = movingStacks.Count; i > 0; --i) {

      // find last not yet finished movingStack
      MovingStack test = movingStacks[i - 1];

      if (test.hasMoveEnded) {

        break;
      }

      if (test.HasDashedDuringLastMove() && test.ContainsMoveableUnits()) {

        mS = test;
        break;
      }
    }

    return mS;
  }

  /// <summary>
  /// Gets the last moving stack at location.
  /// </summary>
  /// <returns>The last moving stack at location.</returns>
  /// <param name="l">L.</param>
  public MovingStack GetLastMovingStackAtLocation(Location l) {

    MovingStack mS = null;
    if (movingStacks != null) {

      for (int i = movingStacks.Count; i > 0; --i) {

        MovingStack test = movingStacks[i - 1];

        if (test.GetLastLocation() == l) {

          mS = test;
          break;
        }
      }
    }

    return mS;
  }

  /// <summary>
  /// Gets the last moving stack at hex.
  /// </summary>
  /// <returns>The last moving stack at hex.</returns>
  /// <param name="h">H.</param>
  public MovingStack GetLastMovingStackAtHex(Hex h) {

    MovingStack mS = null;
    if (movingStacks != null) {

      for (int i = movingStacks.Count; i > 0; --i) {

        MovingStack test = movingStacks[i - 1];

        if (test.GetLastLocation().hex == h) {

          mS = test;
          break;
        }
      }
    }

    return mS;
  }

  public void RemoveCloseCombatAttack(CloseCombatAttack ccA) {

    closeCombatAttacks.Remove(ccA);
    closeCombatAttacksByLocation.Remove(ccA.location.id);

    ww2t.Remove(ccA);
  }

  public void ResetCloseCombatAttacks() {

    foreach (CloseCombatAttack ccA in closeCombatAttacks) {

      ww2t.Remove(ccA);
    }

    closeCombatAttacks = new List<CloseCombatAttack>();
    closeCombatAttacksByLocation = new Dictionary<int, CloseCombatAttack>();
  }

  /// <summary>
  /// Get-or-create: this always returns an attack and registers a new one for an empty location.
  /// IsCloseCombatAttackLocation tests without creating.
  /// </summary>
  public CloseCombatAttack GetCloseCombatAttack(Location l) {

    CloseCombatAttack ccA = null;

    if (closeCombatAttacksByLocation.ContainsKey(l.id)) {

      ccA = closeCombatAttacksByLocation[l.id];
    } else {

      ccA = new CloseCombatAttack(l);
      closeCombatAttacks.Add(ccA);
      closeCombatAttacksByLocation.Add(l.id, ccA);

      ww2t.Add(ccA);
    }

    return ccA;
  }

  public bool IsCloseCombatAttackLocation(Location l) {

    if (closeCombatAttacksByLocation.ContainsKey(l.id)) {
      return true;
    }

    return false;
  }

  /// <summary>
  /// Adds the player.
  /// </summary>
  /// <param name="player">Player.</param>
  public void AddPlayer(string player) {

    if (players == null) {

      players = new List<string>();
    }
      
    players.Add(player);
  }
    
  /// <summary>
  /// Adds the sniper.
  /// </summary>
  /// <param name="s">S.</param>
  public void AddSniper(Sniper s) {

    // One sniper per owner; a second one throws on Add.
    sniperByOwner.Add(s.owner, s);
      
    AddCounter(s);
  }
    
  /// <summary>
  /// Adds a counter.
  /// </summary>
  ///<param name="c">Counter.</param>
  public void AddCounter(Counter c) {

    // Overwrites any ID already on c. nextCounterID is a public field saved with the scenario, so
    // IDs stay unique after a reload.
    c.id = nextCounterID;
    ++nextCounterID;

    counters.Add(c);
    countersByID.Add(c.id, c);

    // added unit? also to unit list
    if (c.Is(typeof(Unit))) {

      Unit u = (Unit)c;

      unitsByOwner[u.owner].Add(u);
        
      AddLOSUnit(u);
    }
      
    ww2t.Add(c);
  }

  public void RemoveCounterDueToOffboardMove(PlayerCounter pC) {

    playerCountersMovedOffboard.Add(pC);

    RemoveCounter(pC);
  }

  /// <summary>
  /// Removes a counter.
  /// </summary>
  /// <param name="c">C.</param>
  public void RemoveCounter(Counter c) {

    // Does nothing when c.isRemoved is already set.
    if (!c.isRemoved) {

      // remove from hex
      c.hex.RemoveCounter(c);

      // remove from counters here
      counters.Remove(c);
      countersByID.Remove(c.id);

      // added unit? also to unit list
      if (c.Is(typeof(Unit))) {

        Unit u = (Unit)c;

        unitsByOwner[u.owner].Remove(u);

        RemoveLOSUnit(u, false);
          
        // Drops rout records in both directions before the unit leaves.
        RemoveKnownEnemyUnitDuringRout(u);

        // control of a location necessary since unit is leaving 
        //    - if enemy is the last remaining unit without DU (that is not a gun), deactivate control of unit leaving
        string enemyAgainstControlDropLoc = ww2t.scenario.GetOtherSide(u.owner);
        // For the enemy units left in the location, in GetUnits order: a Dummy sets control
        // flagged as by dummy, and a good-order MMC sets it unflagged and stops. For example,
        // [Dummy, MMC] ends unflagged, while [Dummy] alone ends flagged.
        if(u.location.ContainsEnemyUnit(enemyAgainstControlDropLoc)) {
        
          foreach(Unit eU in u.location.GetUnits(enemyAgainstControlDropLoc)) {

            if(eU.Is(typeof(MMC))) {

              MMC enemyMMC = (MMC)eU;
        
              if(enemyMMC.IsInGoodOrder()) {
      
                // another good MMC found, has no DU, no need to deactivate
                u.location.SetControl(enemyAgainstControlDropLoc, false);

                break;
              }
            } else if (eU.Is(typeof(Dummy))) {

                u.location.SetControl(enemyAgainstControlDropLoc, true);
            }
          }
        }
      }

      ww2t.Remove(c);
    }
  }

  /// <summary>
  /// Adds a unit to KIA.
  /// </summary>
  /// <param name="u">U.</param>
  public void AddUnitToKIA(Unit u) {

    unitsKIA.Add(u);
  }

  /// <summary>
  /// Tracks the destroyed weapon in Scenario.
  /// </summary>
  /// <param name="sw">Sw.</param>
  public void TrackDestroyedWeapon(Weapon sw) {

    weaponsDestroyed.Add(sw);
  }

  /// <summary>
  /// Sets the map.
  /// </summary>
  public void SetMap(string filename) {

    mapName = filename;
    ww2t.map = Map.LoadMap(filename, vM);
    ww2t.Add(ww2t.map);
  }
    
  public static byte[] GetByArray (Scenario scenario_) {
    return Game.SerializeObjectGetBytes(scenario_, new XmlSerializer(typeof(Scenario)));
  }
    
  /// <summary>
  /// The MD5 is taken from the normalized string. StreamWriter writes UTF-8 by default, so the hash
  /// matches the bytes LoadScenario will read back.
  /// </summary>
  public static void SaveScenario(Scenario scenario_, string path, string filename, ViewManager vM, ref string scenarioMD5) {

    vM.Log("Saving scenario...");

    //... now as xml
    byte[] scenarioByteArray = Game.SerializeObjectGetBytes(scenario_, new XmlSerializer(typeof(Scenario)));

    //... now as string
    string scenarioString = Game.SerializeObject(scenarioByteArray); 
    
    // normalize line endings
    scenarioString = scenarioString.Replace(System.Environment.NewLine, "\n");

    using (System.IO.StreamWriter file = new System.IO.StreamWriter(System.IO.Path.Combine(path, filename))) {

      file.Write(scenarioString);
    }

    // calculate MD5 to compare across clients
    scenarioMD5 = Game.GetMD5(Game.StringToUTF8ByteArray(scenarioString));

    vM.Log("Scenario saved with Hash " + scenarioMD5);
  }

  /// <summary>
  /// Returns null on any read or parse failure; the error is only logged.
  /// </summary>
  public static Scenario LoadScenario(string filename, ViewManager vM, ref string scenarioMD5, string path) {

    Scenario scen = null;

    try {
      
      vM.Log("Loading scenario...");

      // read file
      string text;
      using (System.IO.StreamReader file = new System.IO.StreamReader(System.IO.Path.Combine(path, filename))) {

          text = file.ReadToEnd();
      }

      // normalize line endings
      text = text.Replace(System.Environment.NewLine, "\n");
      text = text.Replace("\r\n", "\n");

      byte[] utf8ByteArray = Game.StringToUTF8ByteArray(text);
      scen = (Scenario)Game.DeserializeObject(utf8ByteArray, new XmlSerializer(typeof(Scenario)));

      // calculate MD5 to compare across clients
      scenarioMD5 = Game.GetMD5(utf8ByteArray);

      vM.Log("Scenario loaded with Hash " + scenarioMD5);
    } catch (System.Exception e) {

      UnityEngine.Debug.Log("e " + e);
      Game.DefNull(e);
      vM.Log("Could not find/load scenario " + filename + " " + path);
    }

    return scen;
  }

  /// <summary>
  /// Same read and normalization as LoadScenario, but with no hash and no view logging.
  /// </summary>
  public static Scenario LoadScenarioFile(string filename, string path) {

    Scenario scen = null;

    try {

      // read file
      string text;
      using (System.IO.StreamReader file = new System.IO.StreamReader(System.IO.Path.Combine(path, filename))) {

          text = file.ReadToEnd();
      }

      // normalize line endings
      text = text.Replace(System.Environment.NewLine, "\n");
      text = text.Replace("\r\n", "\n");

      byte[] utf8ByteArray = Game.StringToUTF8ByteArray(text);
      scen = (Scenario)Game.DeserializeObject(utf8ByteArray, new XmlSerializer(typeof(Scenario)));
    } catch (System.Exception e) {

      UnityEngine.Debug.Log("e " + e);
      Game.DefNull(e);
    }

    return scen;
  }

  /// <summary>
  /// Creates a scenario by byte array (loaded from server)
  /// </summary>
  /// <param name="utf8ByteArrayNew">Byte array.</param>
  /// <param name="vM">V m.</param>
  /// <param name="scenarioMD5">Scenario M d5.</param>
  public static Scenario CreateScenario(byte[] utf8ByteArrayNew, ViewManager vM, ref string scenarioMD5) {

    Scenario scen = null;

    try {

      vM.Log("Loading synced scenario from Master...");
      // The received bytes are hashed unchanged. The hash agrees with a file load only if the
      // sender's bytes were already LF-normalized UTF-8.
      scen = (Scenario)Game.DeserializeObject(utf8ByteArrayNew, new XmlSerializer(typeof(Scenario)));

      // calculate MD5 to compare across clients
      scenarioMD5 = Game.GetMD5(utf8ByteArrayNew);

      vM.Log("Scenario loaded with Hash " + scenarioMD5);
    } catch (System.Exception e) {

      UnityEngine.Debug.Log("e " + e);
      Game.DefNull(e);
      vM.Log("Could not load synced scenario from Master!");
    }

    return scen;
  }

  /// <summary>
  /// Sets the location control
  /// </summary>
  /// <param name="locationID">Location ID.</param>
  /// <param name="side">Side.</param>
  /// <param name="byDummyUnit">If set to <c>true</c> control is because of a Dummy unit.</param>
  public void SetLocationControl(int locationID, string side, bool byDummyUnit) {

    // Does nothing until IsInitialized has built the index.
    if (locationControlByLocationID != null) {

      if (locationControlByLocationID.ContainsKey(locationID)) {

        locationControlByLocationID[locationID].SetControl(side, byDummyUnit);
      } else {

        LocControl lC = new LocControl(locationID, side);
        locationControl.Add(lC);
        locationControlByLocationID.Add(locationID, lC);
      }
    }
  }

  /// <summary>
  /// Appends at the end and creates the queue on first use, since a loaded scenario may have none.
  /// </summary>
  public void QueueEvent(WW2TEvent e) {

    if (eventQueue == null) {
      eventQueue = new List<WW2TEvent>();
    }

    eventQueue.Add(e);

    ww2t.Add(e);
  }

  public void QueueEventAfter(WW2TEvent e, WW2TEvent afterEvent) {

    if (eventQueue == null) {
      eventQueue = new List<WW2TEvent>();
    }

    // If afterEvent is not queued, IndexOf gives -1, so e is inserted at the front.
    eventQueue.Insert(eventQueue.IndexOf(afterEvent) + 1, e);

    ww2t.Add(e);
  }

  public void QueueEventFirst(WW2TEvent e) {

    if (eventQueue == null) {
      eventQueue = new List<WW2TEvent>();
    }

    eventQueue.Insert(0, e);

    ww2t.Add(e);
  }

  public void RemoveEvent(WW2TEvent e) {

    eventQueue.Remove(e);

    ww2t.Remove(e);
  }

  public List<WW2TEvent> GetEventQueue() {

    if (eventQueue == null) {
      eventQueue = new List<WW2TEvent>();
    }

    return eventQueue;
  }

  #endregion PUBLIC METHODS

  #region PRIVATE METHODS

  private void GatherLOSBetweenUnits(string side) {

    List<Unit> units = unitsByOwner[side];
    foreach(Unit u in units) {
      
      UpdateLOSUnit(u);
    }
  }

  private void AddLOSUnit(Unit unit) {

    losBetweenUnits.Add(unit, new List<LOSUnit>());
  }

  /// <summary>
  /// Lookups with a throwaway LOSUnit(unit, false) only find entries stored with a hindrance flag
  /// of true if LOSUnit equality compares the unit alone.
  /// </summary>
  private void RemoveLOSUnit(Unit unit, bool fromLOSOnly) {

    // remove LOS from the enemy units back to the old LOS of that unit
    LOSUnit losUnit = new LOSUnit(unit, false);
    // Iterates a snapshot of the unit's list while editing the enemies' lists.
    foreach (LOSUnit eLOSU in losBetweenUnits[unit].ToArray()) {

      // erase
      try {

        // remove old LOS of new unit from unit's LOS on other side
        losBetweenUnits[eLOSU.unit].Remove(losUnit);
      } catch (System.Collections.Generic.KeyNotFoundException e) {

        Game.DefNull(e);
        UnityEngine.Debug.Log("KNF exc enemyUnit " + eLOSU.unit.id + " unit " + unit.id);
      }
    }

    // fromLOSOnly keeps the key so UpdateLOSUnit can refill the list. Otherwise the key is
    // dropped, and a later GetListOfUnitsInLOSOf for this unit throws.
    if (fromLOSOnly) {

      // clear LOS of this unit to enemies without removing unit
      losBetweenUnits[unit].Clear();
    } else {

      // erase
      losBetweenUnits.Remove(unit);
    }
  }

  /// <summary>
  /// Keeps LOS symmetric. Each unit–enemy pair is stored in both units' lists with the same
  /// hindrance flag, and the unit's own list is rebuilt from scratch. A unit that is not onboard
  /// keeps an empty list, and enemies that are not onboard are skipped. Each call builds one
  /// LineOfSight per onboard enemy.
  /// </summary>
  public void UpdateLOSUnit(Unit unit) {

    // could be fired before gathering is complete, then wait
    if (gatherLOSBetweenUnits) {

      // first remove previous LOS for this unit
      RemoveLOSUnit(unit, true);

      // only update if still on map
      if (unit.IsOnboard()) { 

        // now calc whole LOS again
        List<LOSUnit> losBetweenUnitsPerUnitList = new List<LOSUnit>();
        foreach (Unit enemyUnit in unitsByOwner[GetOtherSide(unit.owner)]) {

          if (enemyUnit.IsOnboard()) {

            LineOfSight lOS = new LineOfSight(ww2t, unit.location, enemyUnit.location, unit, false, true, false);

            // has enemy units?
            if (lOS.hasLOS) {

              losBetweenUnitsPerUnitList.Add(new LOSUnit(enemyUnit, (lOS.hindranceDRM > 0)));

              // add units now
              losBetweenUnits[enemyUnit].Add(new LOSUnit(unit, (lOS.hindranceDRM > 0)));
            }
          }
        }

        // add LOS for new unit
        losBetweenUnits[unit] = losBetweenUnitsPerUnitList;
      }
    }
  }

  /// <summary>
  /// Throws for a unit that was never added.
  /// </summary>
  public List<LOSUnit> GetListOfUnitsInLOSOf(Unit u) {

    return losBetweenUnits[u];
  }

  public bool IsLOSBetweenUnitsWithHindrance(Unit a, Unit b) {

    // if either unit does not have los at all to the enemy, no hindrance exists
    bool hasHindrance = false;
    if (losBetweenUnits.ContainsKey(a)) {

      LOSUnit losU = new LOSUnit(b, false);
      int indexOfLOS = losBetweenUnits[a].IndexOf(losU);
      if (indexOfLOS != -1) {

        hasHindrance = losBetweenUnits[a][indexOfLOS].isLOSWithHindrance;
      }
    }

    return hasHindrance;
  }

  public bool HasUnitLOSToUnit(Unit a, Unit b) {

    bool hasLOS = false;
    if (losBetweenUnits.ContainsKey(a)) {

      hasLOS = losBetweenUnits[a].Contains(new LOSUnit(b, false));
    }

    return hasLOS;
  }

  public Dictionary<int, LocControl> GetLocationControlList() {

    return locationControlByLocationID;
  }

  /// <summary>
  /// Clears both collections together so the saved ID pairs and the live map stay in step.
  /// </summary>
  public void ClearKnownEnemyUnitsDuringRout() {

    knownEnemyUnitIDsDuringRout.Clear();
    knownEnemyUnitsDuringRout.Clear();
  }

  /// <summary>
  /// Records the pair in the serialized ID list and the live map. The private overload below fills
  /// only the live map, for rebuilding after load.
  /// </summary>
  public void AddKnownEnemyDuringRout(Unit u, Unit knownEnemy) {

    knownEnemyUnitIDsDuringRout.Add(new KeyPair(u.id, knownEnemy.id));

    AddKnownEnemyUnitDuringRout(u, knownEnemy);
  }

  private void AddKnownEnemyUnitDuringRout(Unit u, Unit knownEnemy) {

    if (!knownEnemyUnitsDuringRout.ContainsKey(u)) {

      knownEnemyUnitsDuringRout.Add(u, new List<Unit>());
    }

    knownEnemyUnitsDuringRout[u].Add(knownEnemy);
  }

  public bool IsOrWasKnownEnemyDuringRout(Unit u, Unit enemy) {

    bool isKnown = false;
    if (knownEnemyUnitsDuringRout.ContainsKey(u)) {

      isKnown = knownEnemyUnitsDuringRout[u].Contains(enemy);
    }

    return isKnown;
  }

  public List<Unit> GetKnownEnemyUnitsDuringRout(Unit u) {

    if (knownEnemyUnitsDuringRout.ContainsKey(u)) {

      return knownEnemyUnitsDuringRout[u];
    }

    return new List<Unit>();
  }

  /// <summary>
  /// Pairs where u is the known enemy are also removed from the knower's list, which requires that
  /// knower's ID to still resolve via GetCounterByID.
  /// </summary>
  private void RemoveKnownEnemyUnitDuringRout(Unit u) {

    foreach (KeyPair kP in knownEnemyUnitIDsDuringRout.ToArray()) {

      if (kP.y == u.id) {

        knownEnemyUnitIDsDuringRout.Remove(kP);

        // was known by that enemy, but is now removed?
        knownEnemyUnitsDuringRout[(Unit)GetCounterByID(kP.x)].Remove(u);
      } else if (kP.x == u.id) {

        knownEnemyUnitIDsDuringRout.Remove(kP);
      }
    }

    // this unit has known units, but is now removed from play?
    if (knownEnemyUnitsDuringRout.ContainsKey(u)) {

      knownEnemyUnitsDuringRout.Remove(u);
    }
  }

  public ScenarioSpecialRule GetScenarioSpecialRule(string baseClazz) {

    if (specialRulesByClazz.ContainsKey(baseClazz)) {
      return specialRulesByClazz[baseClazz];
    }

    return null;
  }

  #endregion
}
