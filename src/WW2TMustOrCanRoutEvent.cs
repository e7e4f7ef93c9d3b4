/*
 * Drives the rout of one unit. Display marks the unit must-rout (with desperation morale if it
 * lacks it) or can-rout. Block adds rout, low-crawl and end-rout rules, makes the routing side the
 * actor and computes the allowed rout destinations. DetermineTargetLocations searches outward ring
 * by ring over enterable locations, collects building or wood destinations and keeps only those
 * whose cheapest path costs the least MF. The chosen paths go to the view and to IsOnePathValid,
 * which checks moves against them, and Free or FreeDueToLostUnit tears the rules and highlights
 * down.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class WW2TMustOrCanRoutEvent : WW2TEvent
{
	public string actor;

	public int routingUnitID;

	public bool mustRout;

	/// <summary>
	/// Targets, paths and the routing unit are not serialized; IsInitialized restores the unit from
	/// routingUnitID and Block rebuilds the rest.
	/// </summary>
	[XmlIgnore]
	public List<Location> targetLocations;

	[XmlIgnore]
	public Dictionary<int, List<Location>> paths;

	[XmlIgnore]
	public int pathStep;

	[XmlIgnore]
	public float lowestMF;

	[XmlIgnore]
	public Unit routingUnit;

	private List<Location> nonEnterableLocations;

	private RoutRule routRule;

	private LowCrawlRule lowCrawRule;

	private EndRoutRule endRoutRule;

	private bool haveRulesBeenAdded;

	public WW2TMustOrCanRoutEvent()
	{
	}

	public WW2TMustOrCanRoutEvent(bool isBlocking_, string actor_, Unit routingUnit_, bool mustRout_)
		: base(isBlocking_, actor_)
	{
		actor = actor_;
		routingUnit = routingUnit_;
		routingUnitID = routingUnit.id;
		mustRout = mustRout_;
	}

	public override void IsInitialized()
	{
		base.IsInitialized();
		if (routingUnit == null)
		{
			routingUnit = (Unit)ww2t.scenario.GetCounterByID(routingUnitID);
		}
	}

	public override void Block()
	{
		if (isBlocking)
		{
			if (!haveRulesBeenAdded)
			{
				AddRules();
			}
			ww2t.scenario.actor = actor;
			vM.Display("EnableEventMustRout", new object[1] { actor == ww2t.guiActor });
			vM.Display("ShowActivePlayerColor", null);
			DetermineTargetLocations(routingUnit);
		}
		// A unit no longer in play ends the event at once, even when the event is not blocking.
		if (!routingUnit.IsInPlay())
		{
			Free();
		}
	}

	private void AddRules()
	{
		routRule = new RoutRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(routRule);
		lowCrawRule = new LowCrawlRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(lowCrawRule);
		endRoutRule = new EndRoutRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(endRoutRule);
		haveRulesBeenAdded = true;
	}

	public override void Free()
	{
		ClearPaths();
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(routRule);
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(lowCrawRule);
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(endRoutRule);
		ww2t.scenarioPlayer.UnblockEvent(this);
		ww2t.scenario.actor = previousActor;
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	}

	/// <summary>
	/// Performs the same teardown as Free except that the phase is not refreshed.
	/// </summary>
	public void FreeDueToLostUnit()
	{
		ClearPaths();
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(routRule);
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(lowCrawRule);
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(endRoutRule);
		ww2t.scenarioPlayer.UnblockEvent(this);
		ww2t.scenario.actor = previousActor;
	}

	public override void Display()
	{
		ViewEvent viewEvent = new ViewEvent(routingUnit.location);
		viewEvent.AddLine();
		if (mustRout)
		{
			viewEvent.AddValue("Must Rout", Color.white);
		}
		else
		{
			viewEvent.AddValue("Can Rout", Color.white);
		}
		viewEvent.AddValue(routingUnit.nationality, Color.blue);
		viewEvent.AddLine();
		viewEvent.AddValue("Unit #" + routingUnit.id + " in Hex " + routingUnit.hex.x + "," + routingUnit.hex.y + " Loc #" + routingUnit.location.id, Color.white);
		viewEvent.AddLine();
		viewEvent.AddValue("You can voluntarily rout a leader with it");
		ww2t.game.vM.Display("ShowEventColored", new object[2] { viewEvent, Game.EVENT_RED });
		if (mustRout)
		{
			routingUnit.mustRout = true;
			if (!routingUnit.isDesperationMorale)
			{
				routingUnit.DM();
			}
		}
		else
		{
			routingUnit.canRout = true;
		}
		routingUnit.Refresh();
		hasBeenDisplayed = true;
	}

	public void DetermineTargetLocations(Unit u)
	{
		// Each run starts from fresh lists and a 100 MF ceiling, so the first real path cost
		// replaces it in AddTargetLocation.
		nonEnterableLocations = new List<Location>();
		paths = new Dictionary<int, List<Location>>();
		lowestMF = 100f;
		ClearPaths();
		// Ring 0 is the unit's own location. Ring i holds enterable center locations in hexes at
		// distance i that are adjacent to a location reached in ring i-1, so reachability spreads
		// outward one hex per ring.
		Dictionary<int, List<Location>> reachableLocationsByRing = new Dictionary<int, List<Location>>();
		reachableLocationsByRing.Add(0, new List<Location>());
		reachableLocationsByRing[0].Add(routingUnit.location);
		// Rings go up to 6. The search stops at the first ring that yields a target. If a ring
		// reaches nothing, the locations of the previous ring become targets, unless that ring is
		// the starting location.
		for (int i = 1; i <= 6; i++)
		{
			reachableLocationsByRing.Add(i, new List<Location>());
			List<HexCubeCoord> ring = HexCubeCoord.RING(routingUnit.hex.cubeCoord, i);
			foreach (HexCubeCoord cubeCoord in ring)
			{
				Hex hexByCubeCoord = ww2t.map.GetHexByCubeCoord(cubeCoord);
				if (hexByCubeCoord == null || hexByCubeCoord.GetTerrain().Is(typeof(Offboard)))
				{
					continue;
				}
				foreach (Location previousRingLocation in reachableLocationsByRing[i - 1])
				{
					if (!hexByCubeCoord.IsAdjacent(previousRingLocation.hex))
					{
						continue;
					}
					foreach (Location location in hexByCubeCoord.locations)
					{
						if (location.type == Location.TYPE_CENTER && location.IsADJACENT(previousRingLocation) && CanEnterLocation(u, location))
						{
							reachableLocationsByRing[i].Add(location);
							// Only buildings and woods without rubble qualify as destinations,
							// though any enterable center still extends the search.
							if ((location.terrain.Is(typeof(Building)) || location.terrain.Is(typeof(Wood))) && !location.HasRubble())
							{
								AddTargetLocation(location);
							}
						}
					}
				}
			}
			// Stairwell locations in the unit's own hex count as ring 1 and are offered directly
			// as targets.
			if (i == 1)
			{
				if (routingUnit.location.HasStairwellUp())
				{
					Location stairwellUpLocation = routingUnit.location.GetStairwellUpLocation();
					if (CanEnterLocation(u, stairwellUpLocation))
					{
						reachableLocationsByRing[i].Add(stairwellUpLocation);
						AddTargetLocation(stairwellUpLocation);
					}
				}
				if (routingUnit.location.HasStairwellDown())
				{
					Location stairwellDownLocation = routingUnit.location.GetStairwellDownLocation();
					if (CanEnterLocation(u, stairwellDownLocation))
					{
						reachableLocationsByRing[i].Add(stairwellDownLocation);
						AddTargetLocation(stairwellDownLocation);
					}
				}
			}
			if (targetLocations.Count > 0)
			{
				break;
			}
			if (reachableLocationsByRing[i].Count == 0)
			{
				if (i > 1)
				{
					foreach (Location lastRingLocation in reachableLocationsByRing[i - 1])
					{
						AddTargetLocation(lastRingLocation);
					}
				}
				break;
			}
		}
		vM.Display("RefreshRoutPaths", new object[1] { paths });
	}

	/// <summary>
	/// Keeps every target tied at the lowest cost. With targets at 3 MF, a 2 MF path clears them
	/// and becomes the only target, a 3 MF path is added beside them, and a 4 MF path is ignored.
	/// </summary>
	private void AddTargetLocation(Location l)
	{
		if (targetLocations.Contains(l))
		{
			return;
		}
		List<Location> path = new List<Location>();
		float mfOfShortestPath = GetMFOfShortestPathAndAddToPath(routingUnit.location, l, path);
		if (mfOfShortestPath <= lowestMF)
		{
			if (mfOfShortestPath < lowestMF)
			{
				foreach (Location targetLocation in targetLocations)
				{
					targetLocation.hex.isTarget = false;
					targetLocation.hex.RefreshRoutTarget();
				}
				targetLocations.Clear();
				paths.Clear();
			}
			l.hex.isTarget = true;
			targetLocations.Add(l);
			paths.Add(l.id, path);
			l.hex.RefreshRoutTarget();
			lowestMF = mfOfShortestPath;
		}
	}

	/// <summary>
	/// Best-first search from start that orders open locations by MF so far plus hex distance to
	/// goal. A location is queued again whenever a cheaper MF to it is found, and the loop stops on
	/// reaching the goal or after 200 pops.
	/// </summary>
	private float GetMFOfShortestPathAndAddToPath(Location start, Location goal, List<Location> path)
	{
		float result = 0f;
		SortedList<float, Location> openLocations = new SortedList<float, Location>(new DuplicateKeyComparerLowToHigh<float>());
		openLocations.Add(0f, start);
		Dictionary<Location, Location> cameFrom = new Dictionary<Location, Location>();
		cameFrom.Add(start, null);
		Dictionary<Location, float> mfTo = new Dictionary<Location, float>();
		mfTo.Add(start, 0f);
		int steps = 0;
		Location location = null;
		while (openLocations.Count > 0 && steps < 200)
		{
			steps++;
			// Values[0] holds the lowest key, so removing index 0 takes the cheapest estimate
			// first.
			location = openLocations.Values[0];
			openLocations.RemoveAt(0);
			if (location.Equals(goal))
			{
				break;
			}
			foreach (Location adjacentLocation in location.GetADJACENTLocations())
			{
				if (adjacentLocation.type != Location.TYPE_CENTER || nonEnterableLocations.Contains(adjacentLocation))
				{
					continue;
				}
				// Step cost is the terrain MF from the current location plus any MF that the
				// stacking-limit simulation adds for the routing unit entering.
				adjacentLocation.ResetStackingLimitSimulation(actor);
				float stackingMF = adjacentLocation.SimulateStackingLimitAddCounter(actor, routingUnit);
				float mf = mfTo[location] + ww2t.terrainChart.GetMF(location, adjacentLocation, routingUnit) + stackingMF;
				if (!mfTo.ContainsKey(adjacentLocation) || mf < mfTo[adjacentLocation])
				{
					if (!mfTo.ContainsKey(adjacentLocation))
					{
						mfTo.Add(adjacentLocation, mf);
					}
					else
					{
						mfTo[adjacentLocation] = mf;
					}
					float estimatedMF = mf + HexCubeCoord.DISTANCE(goal.hex.cubeCoord, adjacentLocation.hex.cubeCoord);
					openLocations.Add(estimatedMF, adjacentLocation);
					if (cameFrom.ContainsKey(adjacentLocation))
					{
						cameFrom[adjacentLocation] = location;
					}
					else
					{
						cameFrom.Add(adjacentLocation, location);
					}
				}
			}
		}
		// The reported MF belongs to the last location taken from the queue, which is the goal
		// when the loop ended on it. The path is rebuilt backwards through cameFrom, each step
		// inserted at the front, so it runs from start to goal.
		if (location != null)
		{
			result = mfTo[location];
			location = goal;
			path.Add(location);
			while (!location.Equals(start))
			{
				location = cameFrom[location];
				path.Insert(0, location);
			}
		}
		return result;
	}

	/// <summary>
	/// A location is barred if enemy units occupy it, if it is closer than the routing unit to a
	/// known enemy, or if it is adjacent to one. Barred locations are recorded so the path search
	/// skips them.
	/// </summary>
	public bool CanEnterLocation(Unit u, Location l)
	{
		bool isEnemyOccupiedOrNearerToEnemy = false;
		bool isADJACENTToKnownEnemy = false;
		string otherSide = ww2t.scenario.GetOtherSide(u.owner);
		if (l.GetUnits(otherSide).Count > 0)
		{
			isEnemyOccupiedOrNearerToEnemy = true;
		}
		else
		{
			foreach (Unit knownEnemyUnit in ww2t.scenario.GetKnownEnemyUnitsDuringRout(u))
			{
				float routingUnitDistance = routingUnit.hex.DistanceFrom(knownEnemyUnit.hex);
				float locationDistance = l.hex.DistanceFrom(knownEnemyUnit.hex);
				if (locationDistance < routingUnitDistance)
				{
					isEnemyOccupiedOrNearerToEnemy = true;
					break;
				}
				if (knownEnemyUnit.location.IsADJACENT(l))
				{
					isADJACENTToKnownEnemy = true;
					break;
				}
			}
		}
		bool canEnter = !(isEnemyOccupiedOrNearerToEnemy || isADJACENTToKnownEnemy);
		if (!canEnter)
		{
			nonEnterableLocations.Add(l);
		}
		return canEnter;
	}

	/// <summary>
	/// Accepts a move if some stored path has a first step costing exactly mfCost, and location is
	/// adjacent to that path's second step or, for a one-step path, is the step itself. pathStep is
	/// reset to 1 on each call.
	/// </summary>
	public bool IsOnePathValid(Location location, float mfCost)
	{
		bool result = false;
		pathStep = 1;
		foreach (KeyValuePair<int, List<Location>> path in paths)
		{
			Location pathLocation = path.Value[pathStep];
			pathLocation.ResetStackingLimitSimulation(actor);
			float stackingMF = pathLocation.SimulateStackingLimitAddCounter(actor, routingUnit);
			float mf = ww2t.terrainChart.GetMF(path.Value[pathStep - 1], pathLocation, routingUnit) + stackingMF;
			if (!(mfCost == mf))
			{
				continue;
			}
			if (path.Value.Count > pathStep + 1)
			{
				if (location.IsADJACENT(path.Value[pathStep + 1]))
				{
					result = true;
					break;
				}
			}
			else if (location == pathLocation)
			{
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Also creates targetLocations when it is still null, which DetermineTargetLocations relies on
	/// through its own call here.
	/// </summary>
	public void ClearPaths()
	{
		if (targetLocations == null)
		{
			targetLocations = new List<Location>();
		}
		else
		{
			foreach (Location targetLocation in targetLocations)
			{
				targetLocation.hex.isTarget = false;
				targetLocation.hex.RefreshRoutTarget();
			}
			targetLocations.Clear();
		}
		if (nonEnterableLocations != null)
		{
			nonEnterableLocations.Clear();
		}
		if (paths != null)
		{
			paths.Clear();
			vM.Display("RefreshRoutPaths", new object[1] { paths });
		}
	}
}
