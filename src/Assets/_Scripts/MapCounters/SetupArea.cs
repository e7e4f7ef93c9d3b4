/*
 * Setup area spanning several locations. It keeps their ids for serialization, and on
 * initialization it resolves them, registers itself with each location and collects the distinct
 * hexes. For each side it tracks concealment, HIP and trench point totals plus the locations
 * holding concealed units. An actor equal to SCENARIO_ATTACKER selects the attacker's fields, and
 * any other value, null included, selects the defender's. Refresh sends the totals to the setup
 * view only during a scenario's setup phase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

public class SetupArea : MapCounter
{
    /// <summary>
    /// Serialized ids of the covered locations; the first entry also becomes the counter's own
    /// locationID.
    /// </summary>
    public List<int> locationIDs;

    public int concealmentPointsScenarioAttacker;
    public int concealmentPointsScenarioDefender;

    public int hipPointsScenarioAttacker;
    public int hipPointsScenarioDefender;

    public int trenchPointsScenarioAttacker;
    public int trenchPointsScenarioDefender;

    public List<int> locationsWithConcealedUnitsScenarioAttacker;
    public List<int> locationsWithConcealedUnitsScenarioDefender;

    /// <summary>
    /// Not serialized; rebuilt on each initialization from locationIDs.
    /// </summary>
    [XmlIgnore]
    public List<Hex> hexes;

    public SetupArea() : base()
    {

    }

    /// <summary>
    /// The list is copied, so later changes to the caller's list do not reach the area; an empty
    /// list throws at locationIDs[0].
    /// </summary>
    public SetupArea(List<int> locationIDs_) : base()
    {
        locationIDs = new List<int>(locationIDs_);
        locationID = locationIDs[0];
    }

    /// <summary>
    /// An empty locations list leaves locationIDs empty, and reading its first entry throws.
    /// </summary>
    public SetupArea(List<Location> locations_) : base()
    {
        locationIDs = new List<int>();
        foreach(Location l in locations_)
        {
            locationIDs.Add(l.id);
        }
        locationID = locationIDs[0];
    }

    public override void IsInitialized()
    {
        base.IsInitialized();

        hexes = new List<Hex>();
        foreach(int id in locationIDs)
        {
            Location l = ww2t.map.GetLocationByID(id);
            // Ids that resolve to no location are logged and skipped. A hex is added only once,
            // even when several locations share it.
            if (l == null)
            {
                Debug.Log("id "+id);
                continue;
            }
            l.AddSetupArea(this);
            if (!hexes.Contains(l.hex))
            {
                hexes.Add(l.hex);
            }
        }

        // Neither constructor creates these lists and loaded data may lack them, so they are
        // created empty here for the add, remove and get methods.
        if (locationsWithConcealedUnitsScenarioAttacker == null)
        {
            locationsWithConcealedUnitsScenarioAttacker = new List<int>();
        }
        if (locationsWithConcealedUnitsScenarioDefender == null)
        {
            locationsWithConcealedUnitsScenarioDefender = new List<int>();
        }
    }

	public override void Refresh()
    {
        // Outside scenario mode or outside the setup phase, Refresh does nothing.
        if (ww2t.ww2tmode == WW2TMode.Scenario && ww2t.scenario.phaseName == Scenario.PHASE_NAME_SETUP)
        {
            vM.Display("UpdateSetupPhaseView", concealmentPointsScenarioAttacker, hipPointsScenarioAttacker, trenchPointsScenarioAttacker,
                                              concealmentPointsScenarioDefender, hipPointsScenarioDefender, trenchPointsScenarioDefender);
        }
    }

    public override void HideDuringSetup()
    {
        vM.Display("HideCounter", this);
    }

    public override void Remove()
    {
        // Ids that no longer resolve are skipped, so removal continues for the rest.
        foreach(int id in locationIDs)
        {
            Location l = ww2t.map.GetLocationByID(id);
            if (l != null)
            {
                l.RemoveSetupArea(this);
            }
        }

        base.Remove();
    }

    /// <summary>
    /// Only the first matching id is dropped from the list; hexes, locationID and the location's
    /// own link to this area are not changed here.
    /// </summary>
    public void RemoveLocation(Location l)
    {
        locationIDs.Remove(l.id);
    }

    public int GetHipPoints(string actor)
    {
        if (actor == Scenario.SCENARIO_ATTACKER)
        {
            return hipPointsScenarioAttacker;
        }

        return hipPointsScenarioDefender;
    }

    /// <summary>
    /// A negative byValue lowers the total, and nothing keeps the total from going below zero; the
    /// trench and concealment adders behave the same way.
    /// </summary>
    public void AddHipPoints(string actor, int byValue)
    {
        if (actor == Scenario.SCENARIO_ATTACKER)
        {
            hipPointsScenarioAttacker += byValue;
            return;
        }
        hipPointsScenarioDefender += byValue;
    }

    public int GetConcealmentPoints(string actor)
    {
        if (actor == Scenario.SCENARIO_ATTACKER)
        {
            return concealmentPointsScenarioAttacker;
        }
        return concealmentPointsScenarioDefender;
    }

    public void AddConcealmentPoints(string actor, int byValue)
    {
        if (actor == Scenario.SCENARIO_ATTACKER)
        {
            concealmentPointsScenarioAttacker += byValue;
            return;
        }
        concealmentPointsScenarioDefender += byValue;
    }

    /// <summary>
    /// Duplicate ids are allowed, and RemoveConcealmentLocation drops only one occurrence.
    /// </summary>
    public void AddConcealmentLocation(string actor, Location l)
    {
        if (actor == Scenario.SCENARIO_ATTACKER)
        {
            locationsWithConcealedUnitsScenarioAttacker.Add(l.id);
        }
        else
        {
            locationsWithConcealedUnitsScenarioDefender.Add(l.id);
        }
    }

    public void RemoveConcealmentLocation(string actor, Location l)
    {
        if (actor == Scenario.SCENARIO_ATTACKER)
        {
            locationsWithConcealedUnitsScenarioAttacker.Remove(l.id);
        }
        else
        {
            locationsWithConcealedUnitsScenarioDefender.Remove(l.id);
        }
    }

    /// <summary>
    /// Returns the stored list itself, so a caller that changes it changes this area's state.
    /// </summary>
    public List<int> GetConcealmentLocations(string actor)
    {
        if (actor == Scenario.SCENARIO_ATTACKER)
        {
            return locationsWithConcealedUnitsScenarioAttacker;
        }
        return locationsWithConcealedUnitsScenarioDefender;
    }

    public int GetTrenchPoints(string actor)
    {
        if (actor == Scenario.SCENARIO_ATTACKER)
        {
            return trenchPointsScenarioAttacker;
        }
        return trenchPointsScenarioDefender;
    }

    public void AddTrenchPoints(string actor, int byValue)
    {
        if (actor == Scenario.SCENARIO_ATTACKER)
        {
            trenchPointsScenarioAttacker += byValue;
            return;
        }
        trenchPointsScenarioDefender += byValue;
    }

    public void Select(string actor)
    {
        vM.Display("SelectSetupArea", this, actor);
    }

    public void Deselect(string actor)
    {
        vM.Display("DeselectSetupArea", this, actor);
    }

}
