using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class WW2TMustOrCanRoutEvent : WW2TEvent
{
	public string actor;

	public int routingUnitID;

	public bool mustRout;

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
		nonEnterableLocations = new List<Location>();
		paths = new Dictionary<int, List<Location>>();
		lowestMF = 100f;
		ClearPaths();
		Dictionary<int, List<Location>> dictionary = new Dictionary<int, List<Location>>();
		dictionary.Add(0, new List<Location>());
		dictionary[0].Add(routingUnit.location);
		for (int i = 1; i <= 6; i++)
		{
			dictionary.Add(i, new List<Location>());
			List<HexCubeCoord> ring = HexCubeCoord.RING(routingUnit.hex.cubeCoord, i);
			foreach (HexCubeCoord item in ring)
			{
				Hex hexByCubeCoord = ww2t.map.GetHexByCubeCoord(item);
				if (hexByCubeCoord == null || hexByCubeCoord.GetTerrain().Is(typeof(Offboard)))
				{
					continue;
				}
				foreach (Location item2 in dictionary[i - 1])
				{
					if (!hexByCubeCoord.IsAdjacent(item2.hex))
					{
						continue;
					}
					foreach (Location location in hexByCubeCoord.locations)
					{
						if (location.type == Location.TYPE_CENTER && location.IsADJACENT(item2) && CanEnterLocation(u, location))
						{
							dictionary[i].Add(location);
							if ((location.terrain.Is(typeof(Building)) || location.terrain.Is(typeof(Wood))) && !location.HasRubble())
							{
								AddTargetLocation(location);
							}
						}
					}
				}
			}
			if (i == 1)
			{
				if (routingUnit.location.HasStairwellUp())
				{
					Location stairwellUpLocation = routingUnit.location.GetStairwellUpLocation();
					if (CanEnterLocation(u, stairwellUpLocation))
					{
						dictionary[i].Add(stairwellUpLocation);
						AddTargetLocation(stairwellUpLocation);
					}
				}
				if (routingUnit.location.HasStairwellDown())
				{
					Location stairwellDownLocation = routingUnit.location.GetStairwellDownLocation();
					if (CanEnterLocation(u, stairwellDownLocation))
					{
						dictionary[i].Add(stairwellDownLocation);
						AddTargetLocation(stairwellDownLocation);
					}
				}
			}
			if (targetLocations.Count > 0)
			{
				break;
			}
			if (dictionary[i].Count == 0)
			{
				if (i > 1)
				{
					foreach (Location item3 in dictionary[i - 1])
					{
						AddTargetLocation(item3);
					}
				}
				break;
			}
		}
		vM.Display("RefreshRoutPaths", new object[1] { paths });
	}

	private void AddTargetLocation(Location l)
	{
		if (targetLocations.Contains(l))
		{
			return;
		}
		List<Location> list = new List<Location>();
		float mFOfShortestPathAndAddToPath = GetMFOfShortestPathAndAddToPath(routingUnit.location, l, list);
		if (mFOfShortestPathAndAddToPath <= lowestMF)
		{
			if (mFOfShortestPathAndAddToPath < lowestMF)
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
			paths.Add(l.id, list);
			l.hex.RefreshRoutTarget();
			lowestMF = mFOfShortestPathAndAddToPath;
		}
	}

	private float GetMFOfShortestPathAndAddToPath(Location start, Location goal, List<Location> path)
	{
		float result = 0f;
		SortedList<float, Location> sortedList = new SortedList<float, Location>(new DuplicateKeyComparerLowToHigh<float>());
		sortedList.Add(0f, start);
		Dictionary<Location, Location> dictionary = new Dictionary<Location, Location>();
		dictionary.Add(start, null);
		Dictionary<Location, float> dictionary2 = new Dictionary<Location, float>();
		dictionary2.Add(start, 0f);
		int num = 0;
		Location location = null;
		while (sortedList.Count > 0 && num < 200)
		{
			num++;
			location = sortedList.Values[0];
			sortedList.RemoveAt(0);
			if (location.Equals(goal))
			{
				break;
			}
			foreach (Location item in location.GetADJACENTLocations())
			{
				if (item.type != Location.TYPE_CENTER || nonEnterableLocations.Contains(item))
				{
					continue;
				}
				item.ResetStackingLimitSimulation(actor);
				float num2 = item.SimulateStackingLimitAddCounter(actor, routingUnit);
				float num3 = dictionary2[location] + ww2t.terrainChart.GetMF(location, item, routingUnit) + num2;
				if (!dictionary2.ContainsKey(item) || num3 < dictionary2[item])
				{
					if (!dictionary2.ContainsKey(item))
					{
						dictionary2.Add(item, num3);
					}
					else
					{
						dictionary2[item] = num3;
					}
					float key = num3 + HexCubeCoord.DISTANCE(goal.hex.cubeCoord, item.hex.cubeCoord);
					sortedList.Add(key, item);
					if (dictionary.ContainsKey(item))
					{
						dictionary[item] = location;
					}
					else
					{
						dictionary.Add(item, location);
					}
				}
			}
		}
		if (location != null)
		{
			result = dictionary2[location];
			location = goal;
			path.Add(location);
			while (!location.Equals(start))
			{
				location = dictionary[location];
				path.Insert(0, location);
			}
		}
		return result;
	}

	public bool CanEnterLocation(Unit u, Location l)
	{
		bool flag = false;
		bool flag2 = false;
		string otherSide = ww2t.scenario.GetOtherSide(u.owner);
		if (l.GetUnits(otherSide).Count > 0)
		{
			flag = true;
		}
		else
		{
			foreach (Unit knownEnemyUnitsDuringRout in ww2t.scenario.GetKnownEnemyUnitsDuringRout(u))
			{
				float num = routingUnit.hex.DistanceFrom(knownEnemyUnitsDuringRout.hex);
				float num2 = l.hex.DistanceFrom(knownEnemyUnitsDuringRout.hex);
				if (num2 < num)
				{
					flag = true;
					break;
				}
				if (knownEnemyUnitsDuringRout.location.IsADJACENT(l))
				{
					flag2 = true;
					break;
				}
			}
		}
		bool flag3 = !(flag || flag2);
		if (!flag3)
		{
			nonEnterableLocations.Add(l);
		}
		return flag3;
	}

	public bool IsOnePathValid(Location location, float mfCost)
	{
		bool result = false;
		pathStep = 1;
		foreach (KeyValuePair<int, List<Location>> path in paths)
		{
			Location location2 = path.Value[pathStep];
			location2.ResetStackingLimitSimulation(actor);
			float num = location2.SimulateStackingLimitAddCounter(actor, routingUnit);
			float num2 = ww2t.terrainChart.GetMF(path.Value[pathStep - 1], location2, routingUnit) + num;
			if (!(mfCost == num2))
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
			else if (location == location2)
			{
				result = true;
				break;
			}
		}
		return result;
	}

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
