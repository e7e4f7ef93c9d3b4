/*
 * Represents one location within a hex, identified by its type and level. It holds the counters
 * placed on it (smoke, residual firepower, fire-lane residual firepower, acquired, entrenchment,
 * rubble), its setup areas and one stacking limit per side. The saved fields are filled through
 * the parameterless constructor, and IsInitialized must run next: it creates every collection and
 * resolves terrain from terrainID, so the list-based methods fail before it. Remove undoes this by
 * taking every counter out of the scenario and detaching the location from its setup areas, the
 * map and location control. The adjacency, height, hindrance and TEM queries combine level, hex,
 * terrain and the counters present.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

public class Location : AbstractFact
{
	public static string TYPE_CENTER = "center";
	public static string TYPE_EXTERNAL = "external";
	public static string TYPE_BASE = "base";

	// actually saved in scenario file
	public int id;
	public string type;
	public int level;
	public float height;
	public int terrainID;

	/// <summary>
	/// Not saved; both limits are created fresh in IsInitialized.
	/// </summary>
	[XmlIgnore]
	public StackingLimit stackingLimitScenarioAttacker;
	[XmlIgnore]
	public StackingLimit stackingLimitScenarioDefender;

	/// <summary>
	/// Not assigned in this class, but GetUnits, adjacency and the ground-level checks dereference
	/// it, so it must be set before they are called.
	/// </summary>
	[XmlIgnore]
	public Hex hex;
	[XmlIgnore]
	public Terrain2D terrain;

	/// <summary>
	/// Only Remove and the hindrance methods read this list.
	/// </summary>
	private List<Smoke> smokes;

	private ResidualFirepower residualFirepower; // only one residualFirepower per location can exist
	private List<FireLaneResidualFirepower> fireLaneResidualFirepowers; // any number possible
	private List<Acquired> acquireds; // only one acquired per player possible - hence maximum two acquireds per location at any point in time

	private string controlledBy; // planned to be deprecated, but still used to make a distinction between attacker and defender as above storages are not initialized for tablets or virtual units during set up.

	private Dictionary<int, SetupArea> setupAreasByID; // planned to be deprecated: currently used to ease setup area initialization from files
	/// <summary>
	/// Kept in step with setupAreasByID, whose id keys supply the duplicate check in AddSetupArea
	/// and RemoveSetupArea.
	/// </summary>
	private List<SetupArea> setupAreas;

	private Rubble rubble;
	private Entrenchment entrenchment;

	public Location()
	{
	} //needed for serialization

	/// <summary>
	/// Copies the terrain's id so IsInitialized can look the terrain up again after loading;
	/// terrain_ must not be null.
	/// </summary>
	public Location(int id_, string type_, int level_, float height_, Terrain2D terrain_)
	{
		id = id_;
		type = type_;
		level = level_;
		height = height_;
		terrain = terrain_;
		terrainID = terrain_.terrainID;
	}

	/// <summary>
	/// Replaces every counter storage and setup-area list, so anything attached before this call is
	/// dropped.
	/// </summary>
	public override void IsInitialized()
	{
		base.IsInitialized();

		stackingLimitScenarioAttacker = new StackingLimit(vM);
		stackingLimitScenarioDefender = new StackingLimit(vM);

		residualFirepower = null;
		fireLaneResidualFirepowers = new List<FireLaneResidualFirepower>();
		acquireds = new List<Acquired>();
		smokes = new List<Smoke>();

		setupAreasByID = new Dictionary<int, SetupArea>();
		setupAreas = new List<SetupArea>();

		// The check only logs; the lookup below still runs with the same id.
		if (!ww2t.map.terrainByID.ContainsKey(terrainID))
		{
			Debug.Log("terrain not contained "+terrainID);
		}
		terrain = ww2t.map.terrainByID[terrainID];
		// Registers this location with its terrain so the terrain knows which locations use it.
		terrain.AddLocation(this);

		// Orchard locations get height 1 whatever height was saved.
		if (terrain.Is(typeof(Orchard)))
		{
			height = 1f;
		}
	}

	/// <summary>
	/// Each counter is removed from the scenario first, then the location leaves its setup areas
	/// and the map. Location control is cleared only in the two scenario modes, and base.Remove
	/// runs last.
	/// </summary>
	public override void Remove()
	{
		if (HasSmoke())
		{
			foreach (Smoke smoke in smokes)
			{

				ww2t.scenario.RemoveCounter(smoke);
			}
		}
		if (HasResidualFirepower())
		{
			ww2t.scenario.RemoveCounter(residualFirepower);
		}
		if (HasFireLaneResidualFirepower())
		{
			foreach (FireLaneResidualFirepower item in fireLaneResidualFirepowers)
			{
				ww2t.scenario.RemoveCounter(item);
			}
		}
		if (HasAcquired())
		{
			foreach (Acquired acquired in acquireds)
			{
				ww2t.scenario.RemoveCounter(acquired);
			}
		}
		if (HasEntrenchment())
		{
			ww2t.scenario.RemoveCounter(entrenchment);
		}
		if (HasRubble())
		{
			ww2t.scenario.RemoveCounter(rubble);
		}
		foreach (SetupArea sA in setupAreas)
		{
			sA.RemoveLocation(this);
		}
		ww2t.map.RemoveLocation(this);
		if (ww2t.ww2tmode == WW2TMode.Scenario || ww2t.ww2tmode == WW2TMode.ScenarioPlayer)
		{
			ww2t.scenario.RemoveLocationFromLocationControl(this);
		}
		base.Remove();
	}

	public List<Unit> GetUnits()
	{
		// Filters by this location's type and level, so units in other locations of the same hex
		// are left out.
		return hex.GetUnits(type, level);
	}

	public List<Unit> GetUnits(string owner)
	{
		return hex.GetUnits(type, level, owner);
	} 

	public List<PlayerCounter> GetPlayerCounters()
	{
		return hex.GetPlayerCounters(this);
	}

	public List<PlayerCounter> GetPlayerCounters(string owner)
	{
		// Filters by id, while the overload without owner passes the location itself.
		return hex.GetPlayerCounters(id, owner);
	}

	public void Select(string actor)
	{
		// Selection and refresh are forwarded to vM as a named display request together with its
		// arguments.
		vM.Display("SelectLocation", new object[] { this, actor });
	}

	public void Deselect(string actor)
	{
		vM.Display("DeselectLocation", new object[] { this, actor });
	}

	public void Refresh()
	{
		vM.Display("RefreshLocation", new object[] { this });
	}

	public bool IsOnContinuousSlope(Location otherLocation)
	{
		// Compares levels only; the hexes are not checked.
		return level == otherLocation.level;
	}

	// Locations regardless of levels
	public bool IsADJACENT(Location otherLocation)
	{
		// Levels more than one apart are never adjacent. In the same hex, a location one level
		// higher (relativeLevel 1) is adjacent only if this one has a stairwell down, and one
		// level lower needs a stairwell up. Across neighbouring hexes, either both are at ground
		// level or both share the same level of the same building terrain.
		bool adjacent = false;

		int relativeLevel = level - otherLocation.level;
		if (Mathf.Abs(relativeLevel) <= 1)
		{
			if (hex == otherLocation.hex)
			{
				// && binds tighter than ||, so these are three separate cases; the third excludes
				// the location itself.
				if (relativeLevel == 1 && HasStairwellDown() || relativeLevel == -1 && HasStairwellUp() || (relativeLevel == 0 && this != otherLocation))
				{
					adjacent = true;
				}
			}
			else if (hex.IsAdjacent(otherLocation.hex))
			{
				if (IsOnGroundLevel() && otherLocation.IsOnGroundLevel())
				{
					adjacent = true;
				}
				else if (relativeLevel == 0 && terrain.Is(typeof(Building)) && terrain == otherLocation.terrain)
				{
					adjacent = true;
				}
			}
		}
		return adjacent;
	}

	public bool IsAdjacentRowhouseLocation(Location otherLocation)
	{
		return hex.IsAdjacent(otherLocation.hex) && terrain.Is(typeof(RowhouseBuilding)) && otherLocation.terrain.Is(typeof(RowhouseBuilding)) && IsOnGroundLevel() && otherLocation.IsOnGroundLevel() && !(HasRubble()||otherLocation.HasRubble());
	}

	public List<Location> GetADJACENTLocations()
	{
		List<Location> adjacentLocations = new List<Location>();
		// Each neighbour is asked IsADJACENT with this location as the argument; stairwell
		// locations in the same hex are added afterwards because this loop only visits other
		// hexes.
		foreach (HexCubeCoord coord in HexCubeCoord.NEIGHBOURS(hex.cubeCoord))
		{
			Hex neighbourHex = ww2t.map.GetHexByCubeCoord(coord);
			if (neighbourHex != null)
			{
				foreach (Location otherLocation in neighbourHex.locations)
				{
					if (otherLocation.IsADJACENT(this))
					{
						adjacentLocations.Add(otherLocation);
					}
				}
			}
		}
		if (HasStairwellUp())
		{
			adjacentLocations.Add(GetStairwellUpLocation());
		}
		if (HasStairwellDown())
		{
			adjacentLocations.Add(GetStairwellDownLocation());
		}
		return adjacentLocations;
	}

	public LocationDirection GetLocationDirectionTo(Location l)
	{
		// Same is also returned within one hex when the levels are equal or differ by more than
		// one.
		LocationDirection direction = LocationDirection.Same;
		if (l.hex == hex)
		{
			if (level - l.level == 1)
			{
				direction = LocationDirection.Down;
			}
			else if (level - l.level == -1)
			{
				direction = LocationDirection.Up;
			}
		}
		else
		{
			Direction dir = Map.GetDirectionFromHexToHex(hex.x, hex.y, l.hex.x, l.hex.y);
			// The cast maps Direction to LocationDirection by numeric value.
			direction = (LocationDirection)dir;
		}
		return direction;
	}

	public Location GetStairwellUpLocation()
	{
		// Looks up the location of the same type one level up, whether or not a stairwell exists.
		return hex.GetLocationByTypeAndLevel(type, level + 1);
	}

	public Location GetStairwellDownLocation()
	{
		return hex.GetLocationByTypeAndLevel(type, level - 1);
	}

	public bool IsOnGroundLevel()
	{
		// Ground level means the level of the location the hex returns for this type.
		return hex.GetLocation(type).level == level ? true : false;
	}

	public int GetLevelAboveOrBelowGround()
	{
		return level;
	}

	/// <summary>
	/// Rubble replaces the obstacle height; otherwise buildings use the stored height and other
	/// terrain uses the chart. For example, a building at level 1 with height 0.5 gives 1.5.
	/// </summary>
	public float GetObstacleHeight()
	{
		if (terrain.Is(typeof(Building)))
		{
			if (HasRubble())
			{
				return level + Rubble.OBSTACLE_HEIGHT;
			}
			else
			{
				return level + height;
			}
		}
		if (HasRubble())
		{
			return level + Rubble.OBSTACLE_HEIGHT;
		}
		return level + ww2t.terrainChart.GetObstacleHeight(terrain);
	}

	public bool HasStairwellUp()
	{
		bool res = false;
		// Only buildings can have stairwells; all other terrain returns false.
		if (terrain.Is(typeof(Building)))
		{
			Building building = (Building)terrain;
			res = building.HasStairwellUp(this);
		}
		return res;
	}

	public bool HasStairwellDown()
	{
		bool res = false;
		if (terrain.Is(typeof(Building)))
		{
			Building building = (Building)terrain;
			res = building.HasStairwellDown(this);
		}
		return res;
	}

	/// <summary>
	/// This overload also records control in the scenario, while the one-argument overload only
	/// sets the local field.
	/// </summary>
	public void SetControl(string side, bool byDummyUnit)
	{
		controlledBy = side;
		ww2t.scenario.SetLocationControl(id, side, byDummyUnit);
	}

	public void SetControl(string side)
	{
		controlledBy = side;
	}

	public string GetControllingNation()
	{
		// When no side has been set, the result is "-".
		if (controlledBy != null)
			return ww2t.scenario.GetNationalityBySide(controlledBy);
		return "-";
	}

	public bool IsControlledBy(string side)
	{
		return controlledBy == side;
	}

	public bool ContainsEnemyUnit(string enemySide)
	{
		return GetUnits(enemySide).Count > 0;
	}

	public void AddResidualFirepower(ResidualFirepower residualFirepower_)
	{
		// A single slot: a new counter replaces the reference without removing the old one from
		// the scenario.
		residualFirepower = residualFirepower_;
	}

	public void RemoveResidualFirepower()
	{
		residualFirepower = null;
	}

	public bool HasResidualFirepower()
	{
		return residualFirepower != null;
	}

	public ResidualFirepower GetResidualFirepower()
	{
		return residualFirepower;
	}

	public void AddFireLaneResidualFirepower(FireLaneResidualFirepower fireLaneResidualFirepower_)
	{
		// The list accepts duplicates, Remove drops only the first match, and IndexOf returns -1
		// when absent.
		fireLaneResidualFirepowers.Add(fireLaneResidualFirepower_);
	}

	public void RemoveFireLaneResidualFirepower(FireLaneResidualFirepower fireLaneResidualFirepower_)
	{
		fireLaneResidualFirepowers.Remove(fireLaneResidualFirepower_);
	}

	public bool HasFireLaneResidualFirepower()
	{
		return fireLaneResidualFirepowers.Count > 0;
	}

	public int GetFireLaneResidualFirepowerIndex(FireLaneResidualFirepower fireLaneResidualFirepower_)
	{
		return fireLaneResidualFirepowers.IndexOf(fireLaneResidualFirepower_);
	}

	public List<FireLaneResidualFirepower> GetFireLaneResidualFirepowers()
	{
		// Returns the live list, so changes made by callers affect this location.
		return fireLaneResidualFirepowers;
	}

	public void AddAcquired(Acquired acquired_)
	{
		// Appends without checking the count or the owner.
		acquireds.Add(acquired_);
	}

	public void RemoveAcquired(Acquired acquired_)
	{
		acquireds.Remove(acquired_);
	}

	public bool HasAcquired()
	{
		return acquireds.Count > 0;
	}

	public List<Acquired> GetAcquireds()
	{
		return acquireds;
	}

	public void RemoveEntrenchment()
	{
		entrenchment = null;
	}

	public void AddEntrenchment(Entrenchment entrenchment_)
	{
		entrenchment = entrenchment_;
	}

	public bool HasEntrenchment()
	{
		return entrenchment != null;
	}

	public Entrenchment GetEntrenchment()
	{
		return entrenchment;
	}

	public void RemoveRubble()
	{
		rubble = null;
	}

	/// <summary>
	/// Besides storing the counter, this triggers a hex recalculation and then overwrites height
	/// with the rubble height; RemoveRubble does not restore the earlier height.
	/// </summary>
	public void AddRubble(Rubble rubble_)
	{
		rubble = rubble_;
		hex.RecalculateObstacleHeight();
		height = Rubble.OBSTACLE_HEIGHT;
	}

	public bool HasRubble()
	{
		return rubble != null;
	}

	// planned to be deprecated and replaced by fireLaneResidualFirepowers
	public void RemoveSmoke(Smoke smoke)
	{
		smokes.Remove(smoke);
	}

	// planned to be deprecated and replaced by fireLaneResidualFirepowers
	public void AddSmoke(Smoke smoke)
	{
		smokes.Add(smoke);
	}

	// planned to be deprecated and replaced by fireLaneResidualFirepowers
	public bool HasSmoke()
	{
		return smokes.Count > 0;
	}

	/// <summary>
	/// Gives strength 1 only for locations between origin and target whose terrain is a hindrance;
	/// the origin and target themselves give 0.
	/// </summary>
	public float GetInherentTerrainHindranceStrength(bool doFactoryBuildingRulesApply, bool isOriginLocation, bool isTargetLocation)
	{
		float tLevel = 0f;
		if (!isOriginLocation && !isTargetLocation && terrain.IsHindrance(ww2t, doFactoryBuildingRulesApply, false))
		{
			tLevel += 1f;
		}
		return tLevel;
	}

	/// <summary>
	/// Returns the obstacle height when the terrain is a hindrance, otherwise 0.
	/// </summary>
	public float GetInherentTerrainHindranceLevel(bool doFactoryBuildingRulesApply)
	{
		float tLevel = 0f;
		if (terrain.IsHindrance(ww2t, doFactoryBuildingRulesApply, false))
		{
			tLevel += GetObstacleHeight();
		}
		return tLevel;
	}

	public bool IsInherentTerrainHindrance(bool doFactoryBuildingRulesApply, bool doFireLaneHindranceRulesApply = false)
	{
		return terrain.IsHindrance(ww2t, doFactoryBuildingRulesApply, doFireLaneHindranceRulesApply);
	}

	public bool HasOtherHindrance(bool doFireLaneHindranceRulesApply = false)
	{
		bool res = false;
		// Any smoke counts as another hindrance unless fire-lane rules apply.
		if (smokes.Count > 0 && !doFireLaneHindranceRulesApply)
		{
			res = true;
		}
		return res;
	}

	/// <summary>
	/// Applies only in Scenario mode without heavy winds and takes the highest level plus smoke
	/// height. For example, level 1 with smoke heights 0.5 and 2 gives 3.
	/// </summary>
	public float GetOtherTerrainHindranceLevel()
	{
		float tLevel = 0f;

		if (ww2t.ww2tmode == WW2TMode.Scenario && ww2t.scenario.ecConditions.windForce != WindForce.HeavyWinds)
		{
			foreach (Smoke smoke in smokes)
			{
				tLevel = Mathf.Max(level + smoke.height, tLevel);
			}
		}
		return tLevel;
	}

	/// <summary>
	/// Sums the smoke strengths, caps them at 3 and adds 1 for the outgoing location when the sum
	/// is nonzero. For example, 2 + 2 = 4, capped to 3, becomes 4 when outgoing.
	/// </summary>
	public float GetOtherTerrainHindranceStrength(bool isOutgoingLocation)
	{
		float tLevel = 0f;

		if (ww2t.ww2tmode == WW2TMode.Scenario && ww2t.scenario.ecConditions.windForce != WindForce.HeavyWinds)
		{
			foreach (Smoke smoke in smokes)
			{
				tLevel += smoke.strength;
			}

			tLevel = Mathf.Min(tLevel, 3f);
			if (tLevel != 0f && isOutgoingLocation)
			{
				tLevel += 1f;
			}
		}
		return tLevel;
	}

	public void AddSetupArea(SetupArea sA)
	{
		// Ids already present are ignored, even if they belong to a different SetupArea object.
		if (!setupAreasByID.ContainsKey(sA.id))
		{
			setupAreas.Add(sA);
			setupAreasByID.Add(sA.id, sA);
		}
	}

	public void RemoveSetupArea(SetupArea sA)
	{
		// Membership is checked by id, but the list removal matches the object reference.
		if (setupAreasByID.ContainsKey(sA.id))
		{
			setupAreas.Remove(sA);
			setupAreasByID.Remove(sA.id);
		}
	}

	public List<SetupArea> GetSetupAreas()
	{
		return setupAreas;
	}

	public float GetTEM()
	{
		return GetTEM(false);
	}

	/// <summary>
	/// Rubble wins over the factory rule: any rubble type other than stone takes the wooden
	/// building TEM. Without rubble, the factory rule or the location's own chart entry decides.
	/// </summary>
	public float GetTEM(bool factoryBuildingRuleApplies)
	{
		if (HasRubble())
		{
			if (rubble.type == Rubble.TYPE_STONE)
			{
				return ww2t.terrainChart.GetTEM(typeof(StoneBuilding).ToString());
			}
			else
			{
				return ww2t.terrainChart.GetTEM(typeof(WoodenBuilding).ToString());
			}
		}
		else if (factoryBuildingRuleApplies)
		{
			return ww2t.terrainChart.GetTEM(typeof(FactoryBuilding).ToString());
		}
		else
		{
			return ww2t.terrainChart.GetTEM(this);
		}
	}

	// as used after venit checks
	public bool CanUnitMoveInto()
	{
		bool value = true;
		// Only non-center locations on open ground are refused; every other location returns true.
		if (type != Location.TYPE_CENTER && terrain.Is(typeof(OpenGround)))
		{
			value = false;
		}
		return value;
	}

	public void ResetStackingLimitSimulation(string side)
	{
		// Any side other than the defender constant is treated as the attacker, here and in the
		// other stacking methods.
		if (side == Scenario.SCENARIO_DEFENDER)
		{
			stackingLimitScenarioDefender.ResetSimulation();
		}
		else
		{
			stackingLimitScenarioAttacker.ResetSimulation();
		}
	}

	public float SimulateStackingLimitAddCounter(string side, Counter c)
	{
		if (side == Scenario.SCENARIO_DEFENDER)
		{
			return stackingLimitScenarioDefender.SimulateAddCounter(c);
		}
		return stackingLimitScenarioAttacker.SimulateAddCounter(c);
	}


	public void AddCounterToStackingLimit(Counter c)
	{
		// Counters that are not units are ignored; the owner chooses which side's limit is
		// updated.
		if (c.Is(typeof(Unit)))
		{
			Unit unit = (Unit)c;
			if (unit.owner == Scenario.SCENARIO_DEFENDER)
			{
				stackingLimitScenarioDefender.AddCounter(unit);
			}
			else
			{
				stackingLimitScenarioAttacker.AddCounter(unit);
			}
		}
	}

	public void RemoveCounterFromStackingLimit(Counter c)
	{
		if (c.Is(typeof(Unit)))
		{
			Unit unit = (Unit)c;
			if (unit.owner == Scenario.SCENARIO_DEFENDER)
			{
				stackingLimitScenarioDefender.RemoveCounter(unit);
			}
			else
			{
				stackingLimitScenarioAttacker.RemoveCounter(unit);
			}
		}
	}

	/// <summary>
	/// Returns the live limit object, not a copy.
	/// </summary>
	public StackingLimit GetStackingLimit(string side)
	{
		if (side == Scenario.SCENARIO_DEFENDER)
		{
			return stackingLimitScenarioDefender;
		}
		return stackingLimitScenarioAttacker;
	}
}
