using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Line of sight from a location to a target, traced on the hex geometry of the map:
/// blocked by an obstacle (Terrain2D.IsObstacle) that reaches the height of the LOS in a hex crossed, by a wall or hedge
/// hexside not bordering the firer's or the target's hex, or by the ground of a hex crossed that is higher than the LOS
/// (out of a depression); hindered by the hindrances (Terrain2D.IsHindrance, smoke) crossed, one DRM each.
/// The LOS height runs straight from the firer's level to the target's level.
/// </summary>
public class LineOfSight
{
    // the line is traced slightly beside itself on both sides: along a hexspine it is only blocked when both sides are
    private static float NUDGE = 0.001f;
    private static float SAMPLES_PER_HEX = 20f;

    public bool hasLOS;
    public int hindranceDRM;
    public float wallHedgeTEM; // TEM of a wall or hedge hexside of the target's hex crossed
    public Vector2 fromWorldPos;
    public Vector2 toWorldPos;
    public Vector2 hindrancePoint; // where the first hindrance is entered
    public Vector2 obstaclePoint; // where the LOS is blocked
    public Location obstacleLocation;
    public HexSide fromHexSideCrossed;
    public List<HexSide> toHexSidesCrossed;
    public List<Hex> hexesCrossed;

    private WW2T ww2t;
    private Location from;
    private Location to;
    private Unit unit;
    private bool containsUnitsInCrestPosition;
    private bool doFactoryBuildingRulesApply;
    private bool doFireLaneHindranceRulesApply;
    private bool isTargetInHex; // false when traced to a vertex or hexside: the target's hex then blocks like any other

    public LineOfSight(WW2T ww2t_, Location from_, Location to_, Unit unit_, bool containsUnitsInCrestPosition_, bool doFactoryBuildingRulesApply_, bool doFireLaneHindranceRulesApply_)
    {
        Initialize(ww2t_, from_, to_, unit_, containsUnitsInCrestPosition_, doFactoryBuildingRulesApply_, doFireLaneHindranceRulesApply_);
        // The target is the hex centre, which counts as inside the target's hex.
        Determine(to.hex.worldPos, true);
    }

    // fire lane: traced on beyond the target location up to targetPos
    public LineOfSight(WW2T ww2t_, Location from_, Location to_, Vector2 targetPos, Unit unit_, bool containsUnitsInCrestPosition_, bool doFactoryBuildingRulesApply_)
    {
        Initialize(ww2t_, from_, to_, unit_, containsUnitsInCrestPosition_, doFactoryBuildingRulesApply_, false);
        Determine(targetPos, true);
    }

    // target bypassing, aimed at the vertex it bypasses
    public LineOfSight(WW2T ww2t_, Location from_, Location to_, VertexDirection hexVertexAimedAt, List<int> bypassedHexSides, Unit unit_, bool containsUnitsInCrestPosition_)
        : this(ww2t_, from_, to_, hexVertexAimedAt, unit_, containsUnitsInCrestPosition_)
    {
    }

    // target bypassing: traced to the middle of the bypassed hexside nearest to the firer
    public LineOfSight(WW2T ww2t_, Location from_, Location to_, List<int> bypassedHexSides, Unit unit_, bool containsUnitsInCrestPosition_)
    {
        Initialize(ww2t_, from_, to_, unit_, containsUnitsInCrestPosition_, true, false);
        // An empty list leaves the target at the hex centre. Distance is measured from the firer's
        // hex centre.
        Vector2 target = to.hex.worldPos;
        float distance = float.MaxValue;
        foreach (int d in bypassedHexSides)
        {
            Vector2 middle = GetHexSideMiddle((Direction)d);
            if ((middle - from.hex.worldPos).magnitude < distance)
            {
                distance = (middle - from.hex.worldPos).magnitude;
                target = middle;
            }
        }
        Determine(target, false);
    }

    // target bypassing a rowhouse, aimed at a vertex
    public LineOfSight(WW2T ww2t_, Location from_, Location to_, VertexDirection hexVertexAimedAt, Unit unit_, bool containsUnitsInCrestPosition_)
    {
        Initialize(ww2t_, from_, to_, unit_, containsUnitsInCrestPosition_, true, false);
        Determine(to.hex.GetWorldPositionOfVertex(hexVertexAimedAt), false);
    }

    // snap shot aimed at a hexside of the target's hex
    public LineOfSight(WW2T ww2t_, Location from_, Location to_, Direction hexSideAimedAt, Unit unit_, bool containsUnitsInCrestPosition_)
    {
        Initialize(ww2t_, from_, to_, unit_, containsUnitsInCrestPosition_, true, false);
        Determine(GetHexSideMiddle(hexSideAimedAt), false);
    }

    private void Initialize(WW2T ww2t_, Location from_, Location to_, Unit unit_, bool containsUnitsInCrestPosition_, bool doFactoryBuildingRulesApply_, bool doFireLaneHindranceRulesApply_)
    {
        ww2t = ww2t_;
        from = from_;
        to = to_;
        unit = unit_;
        containsUnitsInCrestPosition = containsUnitsInCrestPosition_;
        doFactoryBuildingRulesApply = doFactoryBuildingRulesApply_;
        doFireLaneHindranceRulesApply = doFireLaneHindranceRulesApply_;
    }

    private Vector2 GetHexSideMiddle(Direction d)
    {
        // Hexside d lies between vertices d and d+1, wrapping 5 to 0. This relies on Direction and
        // VertexDirection sharing their numbering.
        return Vector2.Lerp(to.hex.GetWorldPositionOfVertex((VertexDirection)d), to.hex.GetWorldPositionOfVertex((VertexDirection)(((int)d + 1) % 6)), 0.5f);
    }

    private void Determine(Vector2 targetPos, bool isTargetInHex_)
    {
        isTargetInHex = isTargetInHex_;
        fromWorldPos = from.hex.worldPos;
        toWorldPos = targetPos;

        List<Hex> hexesLeft = new List<Hex>();
        List<float> entriesLeft = new List<float>();
        Trace(NUDGE, hexesLeft, entriesLeft);
        List<Hex> hexesRight = new List<Hex>();
        List<float> entriesRight = new List<float>();
        Trace(-NUDGE, hexesRight, entriesRight);

        // keep the better side: with LOS before without, then the lower hindrance
        int scoreLeft = Evaluate(hexesLeft, entriesLeft);
        // Evaluate overwrites the public results, so whichever side ran last is kept. That is the
        // right side, unless the left side scored lower, in which case it is evaluated again. Ties
        // keep the right side.
        if (Evaluate(hexesRight, entriesRight) > scoreLeft)
        {
            Evaluate(hexesLeft, entriesLeft);
        }
    }

    // the hexes along the line in their order, each with the fraction of the line where it is entered
    private void Trace(float nudge, List<Hex> hexes, List<float> entries)
    {
        Vector2 line = toWorldPos - fromWorldPos;
        // The perpendicular offset is nudge × SCALE long for lines of length 1 or more. The Max
        // avoids dividing by zero when firer and target share a point.
        Vector2 side = new Vector2(-line.y, line.x) * (nudge * Map.SCALE / Mathf.Max(line.magnitude, 1f));
        int samples = Mathf.Max(1, (int)Mathf.Ceil(line.magnitude / Map.SCALE * SAMPLES_PER_HEX));
        // a vertex or hexside target only counts its hex as crossed when the line runs through it
        int lastSample = isTargetInHex ? samples : samples - 1;
        for (int i = 0; i <= lastSample; i++)
        {
            // t runs from 0 at the firer to 1 at the target.
            float t = (float)i / samples;
            Hex h = GetHexAt(fromWorldPos + line * t + side);
            // Consecutive samples in the same hex add it once. Points off the map return null and
            // are skipped.
            if (h != null && (hexes.Count == 0 || hexes[hexes.Count - 1] != h))
            {
                hexes.Add(h);
                entries.Add(t);
            }
        }
    }

    private Hex GetHexAt(Vector2 worldPos)
    {
        // axial coordinates of flat topped hexes, odd columns shifted down (MapEditor.CalculateYCenter), rounded as cube coordinates
        float x = worldPos.x / Map.SCALE;
        float y = -worldPos.y / Map.SCALE;
        float q = 2f * x / (3f * MapEditor.Radius7);
        float r = (y * MapEditor.Y_DISTANCE / MapEditor.Radius7 - x) / (3f * MapEditor.Radius7);
        float s = -q - r;
        float rq = Mathf.Round(q);
        float rr = Mathf.Round(r);
        float rs = Mathf.Round(s);
        // The component with the largest rounding error is recomputed from the other two, so that
        // q + r + s stays 0.
        if (Mathf.Abs(rq - q) > Mathf.Abs(rr - r) && Mathf.Abs(rq - q) > Mathf.Abs(rs - s))
        {
            rq = -rr - rs;
        }
        else if (Mathf.Abs(rr - r) > Mathf.Abs(rs - s))
        {
            rr = -rq - rs;
        }
        return ww2t.map.GetHexByCubeCoord((int)rq, (int)(-rq - rr), (int)rr);
    }

    // fills the results for the hexes crossed, returns the hindrance DRM or int.MaxValue when blocked
    private int Evaluate(List<Hex> hexes, List<float> entries)
    {
        hasLOS = true;
        hindranceDRM = 0;
        wallHedgeTEM = 0f;
        hindrancePoint = toWorldPos;
        obstaclePoint = toWorldPos;
        obstacleLocation = null;
        fromHexSideCrossed = null;
        toHexSidesCrossed = new List<HexSide>();
        hexesCrossed = hexes;
        // The firer's hexside is the first one the line leaves across. Every entry into the
        // target's hex from an adjacent hex is recorded.
        for (int i = 1; i < hexes.Count; i++)
        {
            if (hexes[i - 1] == from.hex && fromHexSideCrossed == null)
            {
                fromHexSideCrossed = Map.GetHexSideTowardsAdjacentHex(from.hex, hexes[i]);
            }
            if (hexes[i] == to.hex && Map.GetHexSideTowardsAdjacentHex(to.hex, hexes[i - 1]) != null)
            {
                toHexSidesCrossed.Add(Map.GetHexSideTowardsAdjacentHex(to.hex, hexes[i - 1]));
            }
        }

        // Crest levels need the hexsides found above, so this step must follow that loop.
        float fromLevel = from.level;
        if (unit != null && unit.hasCrestStatus)
        {
            fromLevel = unit.crestHexSides.Contains(fromHexSideCrossed) ? from.hex.GetFirstNonCenterLocation().level : from.hex.GetLocation().level;
        }
        float toLevel = to.level;
        if (containsUnitsInCrestPosition)
        {
            toLevel = IsAcrossCrestHexSide() ? to.hex.GetFirstNonCenterLocation().level : to.hex.GetLocation().level;
        }
        bool isOnPlane = fromLevel == toLevel;
        // Factory rules apply only when firer and target are in the same FactoryBuilding terrain.
        bool factoryRules = doFactoryBuildingRulesApply && from.terrain.Is(typeof(FactoryBuilding)) && from.terrain == to.terrain;

        for (int i = 0; i < hexes.Count && hasLOS; i++)
        {
            Hex h = hexes[i];
            float entry = entries[i];
            // The LOS height is taken at the middle of the line's stretch inside the hex, with the
            // last hex running to 1. From level 0 to 2, a hex entered at 0.4 and left at 0.6 has
            // its LOS at level 1.
            float losLevel = Mathf.Lerp(fromLevel, toLevel, (entry + (i + 1 < hexes.Count ? entries[i + 1] : 1f)) / 2f);
            bool isFrom = h == from.hex;
            bool isTo = h == to.hex && isTargetInHex;
            Vector2 entryPoint = Vector2.Lerp(fromWorldPos, toWorldPos, entry);

            HexSide hexSide = i > 0 ? Map.GetHexSideTowardsAdjacentHex(h, hexes[i - 1]) : null;
            // A wall or hedge of the target's hex adds its TEM instead of blocking. One entered
            // from the firer's hex never blocks. Height is compared at the entry point.
            if (hexSide != null && hexSide.IsWallOrHedge())
            {
                if (h == to.hex)
                {
                    wallHedgeTEM = Mathf.Max(wallHedgeTEM, ww2t.terrainChart.GetTEM(hexSide.terrain.GetType().ToString()));
                }
                else if (hexes[i - 1] != from.hex && hexSide.terrain.IsObstacle(ww2t, factoryRules, isOnPlane)
                    && h.GetLocation().level + ww2t.terrainChart.GetObstacleHeight(hexSide.terrain) >= Mathf.Lerp(fromLevel, toLevel, entry))
                {
                    Block(h.GetLocation(), entryPoint);
                }
            }
            // The firer's hex never blocks. The target's hex blocks only when the target is a
            // vertex or hexside.
            if (hasLOS && !isFrom && !isTo)
            {
                foreach (Location l in h.locations)
                {
                    if (l.terrain.IsObstacle(ww2t, factoryRules, isOnPlane) && l.GetObstacleHeight() >= losLevel)
                    {
                        Block(l, entryPoint);
                        break;
                    }
                }
                if (hasLOS && h.GetLocation().level > losLevel)
                {
                    Block(h.GetLocation(), entryPoint);
                }
            }
            if (hasLOS)
            {
                // The firer's and the target's own locations give their hindrance. Any other hex
                // uses its base location.
                Location l = isFrom ? from : (isTo ? to : h.GetLocation());
                int strength = 0;
                if (l.IsInherentTerrainHindrance(factoryRules, doFireLaneHindranceRulesApply) && l.GetObstacleHeight() >= losLevel)
                {
                    strength += (int)l.GetInherentTerrainHindranceStrength(factoryRules, isFrom, isTo);
                }
                // In the firer's or target's hex this hindrance counts whatever its height.
                if (l.HasOtherHindrance(doFireLaneHindranceRulesApply) && (isFrom || isTo || l.GetOtherTerrainHindranceLevel() >= losLevel))
                {
                    strength += (int)l.GetOtherTerrainHindranceStrength(isFrom);
                }
                // This keeps the entry point of the first hex with any hindrance.
                if (strength > 0 && hindranceDRM == 0)
                {
                    hindrancePoint = entryPoint;
                }
                hindranceDRM += strength;
            }
        }
        // int.MaxValue makes a blocked side score worse than any hindrance.
        return hasLOS ? hindranceDRM : int.MaxValue;
    }

    private void Block(Location l, Vector2 point)
    {
        hasLOS = false;
        obstacleLocation = l;
        obstaclePoint = point;
    }

    // whether the LOS enters the target's hex across a crest hexside of a unit in crest status there
    private bool IsAcrossCrestHexSide()
    {
        // toHexSidesCrossed must already be filled when this runs.
        foreach (Unit u in to.hex.GetUnits())
        {
            if (u.hasCrestStatus)
            {
                foreach (HexSide hexSide in toHexSidesCrossed)
                {
                    if (u.crestHexSides.Contains(hexSide))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
