/*
 * Looks up terrain effects by terrain type name: infantry movement cost, TEM, obstacle height,
 * hindrance and concealment. The entries list is written to and read from XML in the charts config
 * directory. IsInitialized then builds the name index that the entry lookups read. GetMF starts
 * from the destination's entry and adjusts it for buildings, rubble, entrenchment, crest moves,
 * climbing, smoke and wall or hedge hexsides.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class TerrainChart : AbstractFact
{
    public static string NAME = "TerrainChart";

    public List<TerrainChartEntry> entries;
    /// <summary>
    /// Private, so XmlSerializer leaves it out; SetEntriesByName rebuilds it from entries.
    /// </summary>
    Dictionary<string, TerrainChartEntry> entriesByName;

    // --- constructor ---

    public TerrainChart()
    {
    }

    // --- AbstractFact ---

    public override void IsInitialized()
    {
        this.SetEntriesByName();

        this.vM.Log("TerrainChart created");
    }

    // --- public ---

    public void UnloadChart()
    {
        this.vM.Log("TerrainChart unloaded");
    }

    /// <summary>
    /// Builds a new dictionary each time, so repeat calls are fine, but two entries with the same
    /// name make Add throw.
    /// </summary>
    public void SetEntriesByName()
    {
        this.entriesByName = new Dictionary<string, TerrainChartEntry>();
        foreach (TerrainChartEntry terrainChartEntry in this.entries)
        {
            this.entriesByName.Add(terrainChartEntry.name, terrainChartEntry);
        }
    }

    /// <summary>
    /// u may be null, in which case the crest and entrenchment rules are skipped. Smoke and wall or
    /// hedge costs are added after any doubling for climbing, so they are never doubled.
    /// </summary>
    public float GetMF(Location from, Location to, Unit u = null)
    {
        float  mf = 0;
        bool declaredCrestMove = false;
        bool isCrestMove = false;
        bool declaredEntrenchMove = false;

        if (u != null)
        {
            // A declared crest move applies when u enters `to` across the declared hexside, that
            // is, the side of `to` facing `from`, and the two hexes differ. Otherwise a unit with
            // crest status makes a crest move when it leaves `from` across one of its crest
            // hexsides. The two flags are never both set.
            if (u.hasDeclaredCrestMove && u.declaredCrestMoveHexSide == Map.GetHexSideTowardsAdjacentHex(to.hex, from.hex) && from.hex != to.hex)
            {
                declaredCrestMove = true;
            }
            else if (u.hasCrestStatus)
            {
                HexSide hexSide = Map.GetHexSideTowardsAdjacentHex(from.hex, to.hex);
                if (hexSide != null)
                {
                    if (u.IsCrestHexSide(hexSide))
                    {
                        isCrestMove = true;
                    }
                }
            }
            // Applies only when the destination is the unit's own location; it matters only
            // outside buildings and rubble.
            if (to == u.location)
            {
                if (u.hasDeclaredEntrenchMove || u.isEntrenched)
                {
                    declaredEntrenchMove = true;
                }
            }
        }

        if (to.terrain.Is(typeof(Building)))
        {
            // A stairwell move between linked locations costs 1, or 3 if either end has rubble.
            // Movement inside the same factory building uses the FactoryBuilding entry. Any other
            // building entry uses the wooden or stone entry, plus 1 between rowhouses.
            if (to.GetStairwellDownLocation() == from || to.GetStairwellUpLocation() == from)
            {
                if (from.HasRubble() || to.HasRubble())
                {
                    mf = 3f;
                }
                else
                {
                    mf = 1f;
                }
            }
            else if (to.HasRubble())
            {
                mf = 3f;
            }
            else if (to.terrain.Is(typeof(FactoryBuilding)) && from.terrain == to.terrain)
            {
                mf = this.entriesByName[typeof(FactoryBuilding).ToString()].mfInfantry;
            }
            else
            {
                if (to.terrain.Is(typeof(WoodenBuilding)))
                {
                    mf = this.entriesByName[typeof(WoodenBuilding).ToString()].mfInfantry;
                }
                else
                {
                    mf = this.entriesByName[typeof(StoneBuilding).ToString()].mfInfantry;
                }
                if (from.terrain.Is(typeof(RowhouseBuilding)) && to.terrain.Is(typeof(RowhouseBuilding)))
                {
                    mf += 1;
                }
            }

            if (isCrestMove) 
            {
                mf += 1;
            }
            // Entering a different building terrain at a higher level doubles the cost unless it
            // is a crest move. An entry of 2 entered one level up gives 4.
            if (to.terrain != from.terrain && to.level > from.level && !isCrestMove)
            {
                mf = mf * 2;
            }
        }
        else if (to.HasRubble())
        {
            mf = 3;
        }
        else
        {
            if (declaredEntrenchMove)
            {
                mf = 1f;
            }
            else if (u != null && u.isEntrenched && from.HasEntrenchment() && from.GetEntrenchment().Is(typeof(Trench)) && to != from && to.HasEntrenchment() && to.GetEntrenchment().Is(typeof(Trench)))
            {
                mf = 1f;
            }
            else
            {
                mf = this.entriesByName[to.terrain.GetType().ToString()].mfInfantry;
            }
            
            // The declared crest change is applied before doubling. An entry of 2 with a declared
            // crest move uphill gives (2 - 1) * 2 = 2.
            if (declaredCrestMove)
            {
                mf--;
            }
            else if (isCrestMove)
            {
                mf = mf + 1;
            }
            if (to.level > from.level && !isCrestMove)
            {
                mf = mf * 2;
            }
        }
        // Staying in the same location never pays the smoke cost.
        if (from != to && to.HasOtherHindrance(false) && to.HasSmoke())
        {
            mf++;
        }

        // Skipped when no hexside is returned for the pair of hexes.
        HexSide hexSide2 = Map.GetHexSideTowardsAdjacentHex(from.hex, to.hex);
        if (hexSide2 != null) 
        {
            if (hexSide2.IsWallOrHedge()) 
            {
                mf = mf + 1;
            }
        }
        
        
        return mf;
    }

    /// <summary>
    /// All entry lookups use the full type name of the terrain. A type with no entry throws
    /// KeyNotFoundException, and calling any of them before SetEntriesByName fails because the
    /// index is not built yet.
    /// </summary>
    public float GetTEM(Location l)
    {
        return this.entriesByName[l.terrain.GetType().ToString()].tem;
    }

    public float GetTEM(string terrainType)
    {
        return this.entriesByName[terrainType].tem;
    }

    public float GetObstacleHeight(Terrain2D terrain)
    {
        return this.entriesByName[terrain.GetType().ToString()].obstacleLevel;
    }

    public float GetObstacleHeight(string terrainType)
    {
        return this.entriesByName[terrainType].obstacleLevel;
    }

    public bool IsHindrance(Location location)
    {
        return this.entriesByName[location.terrain.GetType().ToString()].isHindrance;
    }

    public bool IsHindrance(Terrain2D terrain)
    {
        return this.entriesByName[terrain.GetType().ToString()].isHindrance;
    }

    public bool IsConcealment(Location location)
    {
        return this.entriesByName[location.terrain.GetType().ToString()].isConcealment;
    }

    /// <summary>
    /// Does not use the chart. The result is -1 for open ground, road or gully with neither smoke
    /// nor rubble, and 0 otherwise.
    /// </summary>
    public float GetFFMO(Location location)
    {
        float ffmo = 0;
        if ((location.terrain.Is(typeof(OpenGround)) || location.terrain.Is(typeof(Road)) || location.terrain.Is(typeof(Gully))) && !location.HasSmoke() && !location.HasRubble())
        {
            ffmo = -1;
        }

        return ffmo;
    }

    /// <summary>
    /// The path is the charts directory value joined directly to NAME, so that value must end with
    /// a separator. The StreamWriter replaces any existing file.
    /// </summary>
    public static void SaveChart(TerrainChart terrainChart, ViewManager vM)
    {
        vM.Log("Saving TerrainChart...");
        string save = Game.SerializeObject(terrainChart, new XmlSerializer(typeof(TerrainChart)));
        using (StreamWriter stream = new StreamWriter(Game.CONFIG[Game.CONFIG_DIR_CHARTS] + TerrainChart.NAME))
        {
            stream.Write(save);
        }
        vM.Log("TerrainChart saved");
    }

    /// <summary>
    /// Returns the chart without building its name index; IsInitialized or SetEntriesByName must
    /// run before the lookups are used.
    /// </summary>
    public static TerrainChart LoadChart(ViewManager vM)
    {
        vM.Log("Loading TerrainChart...");
        string load = "";
        using (StreamReader stream = new StreamReader(Game.CONFIG[Game.CONFIG_DIR_CHARTS] + TerrainChart.NAME))
        {
            load = stream.ReadToEnd();
        }
        TerrainChart terrainChart = (TerrainChart)Game.DeserializeObject(load, new XmlSerializer(typeof(TerrainChart)));
        vM.Log("TerrainChart loaded");
        
        return terrainChart;
    }
}
