/*
 * Models one cell of a hex-grid map: a stack of terrain locations, its hexsides and vertices, and
 * the counters standing on it. Locations are held in three views that must stay in step: the
 * ordered `locations` list, a per-type index sorted by level, and an id index. `AddLocation` and
 * `RemoveLocation` shift existing locations between the center, external and base types as layers
 * are added or taken away. After each change they recompute obstacle height and base level and
 * push terrain onto the hexsides. After deserialization, `IsInitialized` rebuilds the indexes,
 * world position, hexside lookup and vertices from the serialized fields, and sets `map`, which
 * `ReferenceHexSpines` and `DistanceFrom` rely on.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;


public class Hex : AbstractFact
{

    // class guide:
    // scalar variables ID, coordinates x, y, xCentre, yCentre  are read directly from JSON
    // then worldPos and CubeCoord are calculated on IsInitialised()

    public Hex()
    {

    }
    /// <summary>
    /// Builds a new hex from map data. Each direction in Map.ALL_DIRECTIONS gets one hexside
    /// carrying the passed terrain, the terrain is registered with the map, and then the first
    /// location is added as a center. Because the type index is still empty, neither shifting
    /// branch of `AddLocation` runs for that first location. This constructor does not set `map`,
    /// `worldPos`, `counters` or `hexVertices`; those are only set in `IsInitialized`.
    /// </summary>
    public Hex(int id_, int x_, int y_, int level_, float height_,
               float xCenter_, float yCenter_, WW2T ww2t_, Terrain2D terrain_)
    {
        ww2t = ww2t_;
        vM = ww2t.game.vM;
        id = id_;
        x = x_;
        y = y_;
        cubeCoord = new HexCubeCoord(x, y);
        xCenter = xCenter_;
        yCenter = yCenter_;
        locations = new List<Location>();
        locationsByType = new Dictionary<string, SortedDictionary<int, Location>>();
        locationsByID = new Dictionary<int, Location>();
        hexSides = new List<HexSide>();
        hexSidesByDirection = new Dictionary<Direction, HexSide>();
        // `hexSidesByDirection` must be filled before `AddLocation` below, because
        // `SetHexSideToTerrain` indexes it directly and would throw for any missing direction.
        foreach (Direction d in Map.ALL_DIRECTIONS)
        {
            HexSide hs = new HexSide(this, d, terrain_);
            hexSides.Add(hs);
            hexSidesByDirection.Add(d, hs);
        }
        ww2t.map.RegisterTerrain(this, terrain_);

        AddLocation(Location.TYPE_CENTER, level_, height_, terrain_);
    }

    // Landscape Guide: define angle lookups by direction
    public static float TURN_0;
    public static float TURN_60 = 60f;
    public static float TURN_120 = 120f;
    public static float TURN_180 = 180f;
    public static float TURN_240 = 240f;
    public static float TURN_300 = 300f;

    /// <summary>
    /// Rebuilds the non-serialized state after loading. The order matters: the type and id indexes
    /// are filled first, because `GetFirstNonCenterLocation` in the hexside loop reads them. `map`
    /// is assigned before that loop because `terrainByID` is read through it.
    /// `RecalculateObstacleHeight` runs last, over the restored locations.
    /// </summary>
    public override void IsInitialized()
    {
        base.IsInitialized();
        // These dictionaries are private fields, which XmlSerializer does not write, so they are
        // rebuilt from the public `locations` list.
        locationsByType = new Dictionary<string, SortedDictionary<int, Location>>();
        locationsByID = new Dictionary<int, Location>();
        foreach (Location l in locations)
        {
            AddLocationType(l);
            // Dictionary.Add throws if two locations share an id.
            locationsByID.Add(l.id, l);
            l.hex = this;
            ww2t.Add(l);
        }
        map = ww2t.map;
        worldPos = new Vector2(
            xCenter * Map.SCALE, yCenter * Map.SCALE);
        // Counters are not kept across serialization, so the list starts empty here, keyed by
        // counter id.
        counters = new SortedList<int, Counter>(new IntComparer());
        cubeCoord = new HexCubeCoord(x, y);
        hexSidesByDirection = new Dictionary<Direction, HexSide>();
        foreach (HexSide h in hexSides)
        {
            hexSidesByDirection.Add(h.direction, h);
            // Each hexside stores only a terrain id, so `terrainByID` must already contain every
            // id used by a hexside, or the lookup throws.
            h.SetTerrain(map.terrainByID[h.terrainID]);
            // Wall/Hedge terrain must always be added to location,
            // as the hexside does not know the terrain's location
            if (h.IsWallOrHedge())
            {
                // The location used is the first base location if any, else the first external,
                // else the first center.
                h.terrain.AddLocation(GetFirstNonCenterLocation());
            }
            h.hex = this;
        }
        hexVertices = new List<HexVertex>();
        foreach (VertexDirection d in Map.VERTEX_DIRECTIONS)
        {
            hexVertices.Add(new HexVertex(this, d));
        }

        RecalculateObstacleHeight();
    }
    /// <summary>
    /// Collects spine hexsides for each hexside of this hex. It finds the matching side across the
    /// edge on the neighbour h2, turns one direction counter-clockwise to pick another side of h2,
    /// and adds that side. It also adds the side facing it, when one exists. Hexsides on the map
    /// edge with no opposite side add nothing. This needs `map` (set in `IsInitialized`) and the
    /// neighbours' direction lookups to be ready.
    /// </summary>
    public void ReferenceHexSpines()
    {
        hexSpines = new List<HexSide>();
        foreach (HexSide h1 in hexSides)
        {
            HexSide oppositeHexSide = map.GetOppositeHexSide(h1);
            if (oppositeHexSide != null)
            {
                Hex h2 = oppositeHexSide.hex;
                Direction d = Map.TurnDirectionCCW(oppositeHexSide.direction);
                HexSide spine1 = h2.GetHexSideByDirection(d);
                hexSpines.Add(spine1);
                HexSide oppositeHexSpine = map.GetOppositeHexSide(spine1);
                if (oppositeHexSpine != null)
                {
                    hexSpines.Add(oppositeHexSpine);
                }
            }
        }
    }

    /// <summary>
    /// Creates the per-type bucket on first use. The bucket is keyed by level, so
    /// SortedDictionary.Add throws if a second location of the same type has the same level.
    /// </summary>
    private void AddLocationType(Location l)
    {
        SortedDictionary<int, Location> locationsOfSameType;
        if (locationsByType.ContainsKey(l.type))
        {
            locationsOfSameType = locationsByType[l.type];
        }
        else
        {
            locationsOfSameType = new SortedDictionary<int, Location>();
            locationsByType.Add(l.type, locationsOfSameType);
        }
        locationsOfSameType.Add(l.level, l);
    }

    /// <summary>
    /// Looks the bucket up by the location's current type, so callers must call this before
    /// changing `l.type` and call `AddLocationType` after. An emptied bucket is dropped so that
    /// `ContainsLocation(type)` turns false, and the shifting logic in `AddLocation` and
    /// `RemoveLocation` depends on that. The indexer throws if the type has no bucket.
    /// </summary>
    private void RemoveLocationType(Location l)
    {
        locationsByType[l.type].Remove(l.level);
        if (locationsByType[l.type].Count == 0)
        {
            locationsByType.Remove(l.type);
        }
    }

    public override void Remove()
    {
        // Iterates over an array snapshot, so the loop still completes if removing a location
        // changes the list.
        foreach (Location l in locations.ToArray())
        {
            ww2t.Remove(l);
        }
    }

    public void Deselect(string actor)
    {
        vM.Display("DeselectSourceHex", new object[] { this, actor });
    }

    public void Select(string actor)
    {
        vM.Display("SelectSourceHex", new object[] { this, actor });
    }

    /// <summary>
    /// Returns the counter's position in the id-ordered list times 5. For example, the third
    /// counter (index 2) gives 10, and a counter not in this hex gives IndexOfValue's -1, so -5.
    /// </summary>
    public int GetCounterSorting(Counter c)
    {
        return counters.IndexOfValue(c) * 5;
    }

    public void SetCubeCoord()
    {
        cubeCoord = new HexCubeCoord(x, y);
    }

    /// <summary>
    /// Resolves the other hex through `map`, so this needs `IsInitialized` to have run.
    /// </summary>
    public float DistanceFrom(int x, int y)
    {
        HexCubeCoord otherHexCube = map.GetHex(x, y).cubeCoord;
        return HexCubeCoord.DISTANCE(cubeCoord, otherHexCube);
    }

    public float DistanceFrom(Hex otherHex)
    {
        return HexCubeCoord.DISTANCE(cubeCoord, otherHex.cubeCoord);
    }

    /// <summary>
    /// True only when `DISTANCE` returns exactly 1f.
    /// </summary>
    public bool IsAdjacent(Hex h)
    {
        bool isAdjacent = false;
        if (DistanceFrom(h.x, h.y) == 1f)
        {
            isAdjacent = true;
        }
        return isAdjacent;
    }

    public Vector2 GetWorldPositionOfVertex(VertexDirection vertexDirection)
    {

        // The enum value is used as an array index, so VertexDirection order must match the order
        // of VERTEX_WORLD_POSITIONS; the unit offset is scaled by Map.SCALE like `worldPos`.
        return HexVertex.VERTEX_WORLD_POSITIONS[(int)vertexDirection] * Map.SCALE + worldPos;
    }

    public HexSide GetHexSideByDirection(Direction d)
    {
        // A missing direction yields null instead of throwing.
        HexSide h = null;
        if (hexSidesByDirection.ContainsKey(d))
        {
            h = hexSidesByDirection[d];
        }

        return h;

    }

    public HexVertex GetHexVertexByIndex(int ix)
    {
        HexVertex v = null;
        // Any index outside the list yields null.
        if (ix >= 0 && ix <= hexVertices.Count - 1)
        {
            v = hexVertices[ix];
        }
        return v;
    }

    /// <summary>
    /// Picks a vertex of a hexside: `direction` == 1 takes the vertex after the side's own index,
    /// and any other value keeps the side's index. The index wraps over 0..5. For example, side
    /// index 5 with `direction` 1 becomes 6, which wraps to vertex 0.
    /// </summary>
    public HexVertex GetHexVertexOfHexSideInDirection(Direction hSDirection, int direction)
    {
        int index = (int)hSDirection;
        if (direction == 1)
        {
            index++;
        }
        if (index < 0)
        {
            index = 5;
        }
        else if (index > 5)
        {
            index = 0;
        }
        return GetHexVertexByIndex(index);
    }

    public List<HexVertex> GetHexVertices()
    {
        return hexVertices;
    }

    /// <summary>
    /// The hex must contain a location of this type; otherwise the null from
    /// `GetFirstLocationByType` is dereferenced.
    /// </summary>
    public Terrain2D GetTerrain(string locationType)
    {
        return GetFirstLocationByType(locationType).terrain;
    }

    public Terrain2D GetTerrain()
    {
        return GetFirstLocationByType(Location.TYPE_CENTER).terrain;
    }

    /// <summary>
    /// Fallback terrain for hexsides, preferring the base layer, then external, then center.
    /// </summary>
    public Terrain2D GetFirstNonCenterTerrain()
    {
        Terrain2D t = null;
        if (ContainsLocation(Location.TYPE_BASE))
        {
            t = GetFirstLocationByType(Location.TYPE_BASE).terrain;
        }
        else if (ContainsLocation(Location.TYPE_EXTERNAL))
        {
            t = GetFirstLocationByType(Location.TYPE_EXTERNAL).terrain;
        }
        else
        {
            t = GetFirstLocationByType(Location.TYPE_CENTER).terrain; // must be 'road' !
        }
        return t;
    }

    public Location GetFirstNonCenterLocation()
    {
        Location l = null;
        if (ContainsLocation(Location.TYPE_BASE))
        {
            l = GetFirstLocationByType(Location.TYPE_BASE);
        }
        else if (ContainsLocation(Location.TYPE_EXTERNAL))
        {
            l = GetFirstLocationByType(Location.TYPE_EXTERNAL);
        }
        else
        {
            l = GetFirstLocationByType(Location.TYPE_CENTER); // must be 'road' !
        }
        return l;
    }

    public bool ContainsLocation(string locationType)
    {
        return locationsByType.ContainsKey(locationType);
    }

    public bool ContainsLocation(int locationID)
    {
        return locationsByID.ContainsKey(locationID);
    }

    public Location GetLocation()
    {
        return GetLocation(Location.TYPE_CENTER);
    }

    /// <summary>
    /// Returns the lowest-level location of the matched location's type, which may not be the
    /// matched location itself when several share that type. Returns null when no terrain matches.
    /// </summary>
    public Location GetLocation(Type terrainType)
    {
        Location targetLocation = null;
        // iterate through locations prefering those locations closest to ground as fortifications
        // are much more significant defense mechanisms than trees, walls and the like
        // This also means that building terrain is always chosen before wood,orchard and grain
        // therefore the type, which are all mutually exclusive
        foreach (Location l in locations)
        {
            if (l.terrain.Is(terrainType))
            {
                targetLocation = GetFirstLocationByType(l.type);
                break;
            }
        }
        return targetLocation;
    }

    public Location GetLocation(string locationType)
    {
        return GetFirstLocationByType(locationType);
    }

    /// <summary>
    /// SortedDictionary enumerates in ascending key order, so this returns the lowest level. For
    /// example, center locations at levels 0 and 1 give the level-0 one.
    /// </summary>
    private Location GetFirstLocationByType(string locationType)
    {
        Location l = null;
        if (locationsByType.ContainsKey(locationType) && locationsByType[locationType].Count > 0)
        {
            SortedDictionary<int, Location>.Enumerator enumerator = locationsByType[locationType].GetEnumerator();
            enumerator.MoveNext();
            l = enumerator.Current.Value;
        }
        return l;
    }

    public Location GetLocationByTypeAndLevel(string locationType, int level)
    {
        Location l = null;
        if (locationsByType.ContainsKey(locationType) && locationsByType[locationType].ContainsKey(level))
        {
            l = locationsByType[locationType][level];
        }
        return l;
    }

    public SortedDictionary<int, Location> GetLocationsByType(string locationType)
    {
        SortedDictionary<int, Location> l = null;
        if (locationsByType.ContainsKey(locationType))
        {
            l = locationsByType[locationType];
        }
        return l;
    }

    /// <summary>
    /// A missing id throws KeyNotFoundException, which is passed to Game.DefNull, and null is
    /// returned.
    /// </summary>
    public Location GetLocation(int locationID)
    {
        Location l = null;
        try
        {
            l = locationsByID[locationID];
        }
        catch (Exception e)
        {
            Game.DefNull(e);
        }
        return l;
    }

    /// <summary>
    /// The test depends on the deepest layer present. With a base layer, the base must be open
    /// ground, the external a gully and the center a bridge. With only an external layer, the
    /// external must be open ground and the center a road or gully. Otherwise the center alone must
    /// be open ground.
    /// </summary>
    public bool IsOpenGroundForMovement()
    {
        bool isOpenGroundForMovement = false;
        if (ContainsLocation(Location.TYPE_BASE))
        {
            if (GetTerrain(Location.TYPE_BASE).Is(typeof(OpenGround))
                && GetTerrain(Location.TYPE_EXTERNAL).Is(typeof(Gully))
                && GetTerrain(Location.TYPE_CENTER).Is(typeof(Bridge)))
            {
                isOpenGroundForMovement = true;
            }
        }
        else if (ContainsLocation(Location.TYPE_EXTERNAL))
        {
            if (GetTerrain(Location.TYPE_EXTERNAL).Is(typeof(OpenGround)))
            {
                if (GetTerrain(Location.TYPE_CENTER).Is(typeof(Road)) || GetTerrain(Location.TYPE_CENTER).Is(typeof(Gully)))
                {
                    isOpenGroundForMovement = true;
                }
            }
        }
        else if (GetTerrain(Location.TYPE_CENTER).Is(typeof(OpenGround)))
        {
            isOpenGroundForMovement = true;
        }

        return isOpenGroundForMovement;
    }

    /// <summary>
    /// This and the following Is* checks test the lowest-level center location only.
    /// </summary>
    public bool IsBuilding()
    {
        return GetLocation(Location.TYPE_CENTER).terrain.Is(typeof(Building));
    }

    public bool IsWood()
    {
        return GetLocation(Location.TYPE_CENTER).terrain.Is(typeof(Wood));
    }

    public bool IsOrchard()
    {
        return GetLocation(Location.TYPE_CENTER).terrain.Is(typeof(Orchard));
    }

    public bool IsGrain()
    {
        return GetLocation(Location.TYPE_CENTER).terrain.Is(typeof(Grain));
    }

    public bool IsBridge()
    {
        return GetLocation(Location.TYPE_CENTER).terrain.Is(typeof(Bridge));
    }
    public bool IsOffboard()
    {
        return GetLocation(Location.TYPE_CENTER).terrain.Is(typeof(Offboard));
    }

    /// <summary>
    /// Excludes terrain that is a Bridge, even when it also counts as a Road.
    /// </summary>
    public bool IsRoad()
    {
        return GetLocation(Location.TYPE_CENTER).terrain.Is(typeof(Road))
                && GetLocation(Location.TYPE_CENTER).terrain.Is(typeof(Bridge)) == false;
    }

    /// <summary>
    /// Adds a location and returns its new id. When the same Building terrain is already the first
    /// location of this type, nothing is shifted. When a center is added to a hex that already has
    /// one, the first external becomes base and the first center becomes external. For example,
    /// with center Wood, adding center Building turns Wood into external; adding center Road after
    /// that turns Wood into base and Building into external. In every case the new location is then
    /// indexed, registered and applied to hexsides.
    /// </summary>
    public int AddLocation(string type, int level, float height, Terrain2D terrain)
    {
        if (terrain.Is(typeof(Building)) && GetLocation(type) != null && GetLocation(type).terrain == terrain)
        {
            // same building already present: existing locations keep their type
        }
        // add base level to hex if it's not present yet
        else if (ContainsLocation(type) && type == Location.TYPE_CENTER)
        {
            // move external to base level
            if (ContainsLocation(Location.TYPE_EXTERNAL))
            {
                Location oldExternal = GetFirstLocationByType(Location.TYPE_EXTERNAL);
                RemoveLocationType(oldExternal);
                oldExternal.type = Location.TYPE_BASE;
                AddLocationType(oldExternal);
            }
            // move current to external level
            Location oldCenter = GetFirstLocationByType(Location.TYPE_CENTER);
            RemoveLocationType(oldCenter);
            oldCenter.type = Location.TYPE_EXTERNAL;
            AddLocationType(oldCenter);
        }

        // register for mouse detection
        Location l = new Location(ww2t.map.GetNextLocationID(), type, level, height, terrain);
        // have to register on ww2t only AFTER level and height are assigned
        ww2t.map.RegisterLocation(this, l);

        l.hex = this;
        locations.Add(l);
        AddLocationType(l);
        locationsByID.Add(l.id, l);
        ww2t.Add(l);

        // Obstacle height is recomputed before the hexsides are updated.
        RecalculateObstacleHeight();

        // Only hexsides that are still OpenGround take the new terrain; walls and other existing
        // terrain are kept.
        SetHexSideToTerrain(terrain);

        return l.id;
    }

    /// <summary>
    /// Removes a location in one of three ways. If several centers exist, the location is simply
    /// dropped. If it is the ground-level center and an external exists, the external becomes
    /// center and any base becomes external. If it is an external, it is dropped with no promotion.
    /// Any other case is logged and returns.
    /// </summary>
    public void RemoveLocation(Location l)
    {
        // 0. Reset hexsides before removing location from them
        if (l.IsOnGroundLevel())
        {
            SetHexSidesOfLocationTerrainToOpenGround(l);
        }

        // 1. remove when there is more than one center
        if (l.type == Location.TYPE_CENTER && locationsByType[Location.TYPE_CENTER].Count > 1)
        {
            locations.Remove(l);
            RemoveLocationType(l);
            locationsByID.Remove(l.id);
        }
        // 2. delete external to ground level as external is getting new ground state
        else if (l.IsOnGroundLevel() && l.type == Location.TYPE_CENTER && ContainsLocation(Location.TYPE_EXTERNAL))
        {
            locations.Remove(l);
            RemoveLocationType(l);
            locationsByID.Remove(l.id);
            // set external to ground level
            Location externalLocation = GetFirstLocationByType(Location.TYPE_EXTERNAL);
            RemoveLocationType(externalLocation);
            externalLocation.type = Location.TYPE_CENTER;
            AddLocationType(externalLocation);

            if (ContainsLocation(Location.TYPE_BASE))
            {
                // set base to external level
                Location baseLocation = GetFirstLocationByType(Location.TYPE_BASE);
                RemoveLocationType(baseLocation);
                baseLocation.type = Location.TYPE_EXTERNAL;
                AddLocationType(baseLocation);
            }
        }
        // 3. remove external
        else if (l.type == Location.TYPE_EXTERNAL && ContainsLocation(Location.TYPE_EXTERNAL))
        {
            locations.Remove(l);
            RemoveLocationType(l);
            locationsByID.Remove(l.id);
        }
        else
        {
            vM.Log("Cannot remove Center location if there is no external location");
            return;
        }

        // unreference this terrain from this location
        l.terrain.RemoveLocation(l);

        ww2t.Remove(l);

        // The height is recomputed after the index changes, then the view is asked to redraw the
        // hex.
        RecalculateObstacleHeight();

        Refresh();
    }

    /// <summary>
    /// Every hexside in the terrain's direction list takes that terrain, and every other hexside is
    /// overwritten with the fallback from `GetFirstNonCenterTerrain`, whatever it held.
    /// </summary>
    public void RefreshHexSidesOfTerrain(Terrain2D terrain)
    {
        List<Direction> directions = terrain.GetDirections(this, ww2t);
        foreach (HexSide h in hexSides.ToArray())
        {
            if (directions.Contains(h.direction))
            {
                h.SetTerrain(terrain);
            }
            else
            {
                h.SetTerrain(GetFirstNonCenterTerrain());
            }
        }
    }

    /// <summary>
    /// Sides that carry this location's terrain take `GetFirstNonCenterTerrain` (base, else
    /// external, else center). That fallback is read while `l` is still indexed, because callers
    /// run this before removing the location.
    /// </summary>
    public void SetHexSidesOfLocationTerrainToOpenGround(Location l)
    {
        foreach (HexSide hexside in hexSides)
        {
            if (hexside.terrain == l.terrain)
            {
                hexside.SetTerrain(GetFirstNonCenterTerrain());
            }
        }
    }
    /// <summary>
    /// Only sides that are OpenGround are changed. Indexing `hexSidesByDirection` throws if the
    /// terrain reports a direction that has no hexside.
    /// </summary>
    private void SetHexSideToTerrain(Terrain2D t)
    {
        List<Direction> directions = t.GetDirections(this, ww2t);
        foreach (Direction d in directions)
        {
            HexSide hexside = hexSidesByDirection[d];
            if (hexside.terrain.Is(typeof(OpenGround)))
            {
                hexside.SetTerrain(t);
            }
        }
    }

    /// <summary>
    /// SortedList.Add throws on a duplicate counter id. `c.location` must already be set, since the
    /// stacking limit is updated through it.
    /// </summary>
    public void AddCounter(Counter c)
    {
        counters.Add(c.id, c);
        c.location.AddCounterToStackingLimit(c);
    }

    /// <summary>
    /// Does nothing when the id is absent, so the stacking count is never reduced twice for one
    /// counter.
    /// </summary>
    public void RemoveCounter(Counter c)
    {
        if (counters.Keys.Contains(c.id) == true)
        {
            counters.Remove(c.id);
            c.location.RemoveCounterFromStackingLimit(c);
        }
    }

    public IList<Counter> GetCounters()
    {
        // SortedList.Values is a live, read-only view, so later counter changes show through it.
        return counters.Values;
    }

    /// <summary>
    /// Matches on the counter's `locationID` field, while the overloads below compare the location
    /// reference or `location.id`.
    /// </summary>
    public List<PlayerCounter> GetPlayerCounters(int locationID)
    {
        List<PlayerCounter> l = new List<PlayerCounter>();
        foreach (Counter c in counters.Values)
        {
            if (c.Is(typeof(PlayerCounter)) && c.locationID == locationID)
            {
                l.Add((PlayerCounter)c);
            }
        }
        return l;
    }

    public List<PlayerCounter> GetPlayerCounters(Location location)
    {
        List<PlayerCounter> l = new List<PlayerCounter>();
        foreach (Counter c in counters.Values)
        {
            if (c.Is(typeof(PlayerCounter)) && c.location == location)
            {
                l.Add((PlayerCounter)c);
            }
        }
        return l;
    }

    public List<PlayerCounter> GetPlayerCounters(int locationID, string owner)
    {
        List<PlayerCounter> l = new List<PlayerCounter>();
        foreach (Counter c in counters.Values)
        {
            if (c.Is(typeof(PlayerCounter)))
            {
                PlayerCounter pc = (PlayerCounter)c;
                if (pc.owner == owner && c.location.id == locationID)
                {
                    l.Add(pc);
                }
            }
        }
        return l;
    }

    public List<PlayerCounter> GetPlayerCounters(string owner)
    {
        List<PlayerCounter> l = new List<PlayerCounter>();
        foreach (Counter c in counters.Values)
        {
            if (c.Is(typeof(PlayerCounter)))
            {
                PlayerCounter pc = (PlayerCounter)c;
                if (pc.owner == owner)
                {
                    l.Add(pc);
                }
            }
        }
        return l;
    }

    /// <summary>
    /// The cast assumes every Unit or Sniper is a PlayerCounter; only those with a matching owner
    /// are kept.
    /// </summary>
    public List<PlayerCounter> GetUnitsOrSnipers(string owner)
    {
        List<PlayerCounter> l = new List<PlayerCounter>();
        foreach (Counter c in counters.Values)
        {
            // Note: this gets all other sniper counters as well!
            if (c.Is(typeof(Unit)) || c.Is(typeof(Sniper)))
            {
                PlayerCounter pc = (PlayerCounter)c;
                if (pc.owner == owner)
                {
                    l.Add(pc);
                }
            }
        }
        return l;
    }

    public List<PlayerCounter> GetUnitsOrSnipers(string owner, Location l)
    {
        List<PlayerCounter> l2 = new List<PlayerCounter>();
        foreach (Counter c in counters.Values)
        {
            // Note: this gets all other sniper counters as well!
            if (c.Is(typeof(Unit)) || c.Is(typeof(Sniper)))
            {
                PlayerCounter pc = (PlayerCounter)c;
                if (pc.owner == owner && pc.location == l)
                {
                    l2.Add(pc);
                }
            }
        }
        return l2;
    }

    public List<PlayerCounter> GetUnitsOrSnipers()
    {
        List<PlayerCounter> l = new List<PlayerCounter>();
        foreach (Counter c in counters.Values)
        {
            // Note: this gets all other sniper counters as well!
            if (c.Is(typeof(Unit)) || c.Is(typeof(Sniper)))
            {
                PlayerCounter pc = (PlayerCounter)c;
                l.Add(pc);
            }
        }
        return l;
    }

    public List<PlayerCounter> GetPlayerCounters(string locationType, string owner)
    {
        List<PlayerCounter> l = new List<PlayerCounter>();
        foreach (Counter c in counters.Values)
        {
            if (c.Is(typeof(PlayerCounter)))
            {
                PlayerCounter pc = (PlayerCounter)c;
                if (pc.owner == owner && c.location.type == locationType)
                {
                    l.Add(pc);
                }
            }
        }
        return l;
    }

    public List<PlayerCounter> GetPlayerCounters()
    {
        List<PlayerCounter> l = new List<PlayerCounter>();
        foreach (Counter c in counters.Values)
        {
            if (c.Is(typeof(PlayerCounter)))
            {
                l.Add((PlayerCounter)c);
            }
        }
        return l;
    }

    public List<PlayerCounter> GetPlayerCountersWithoutSniperOfOwner(string owner)
    {
        List<PlayerCounter> l = new List<PlayerCounter>();
        foreach (Counter c in counters.Values)
        {
            if (c.Is(typeof(PlayerCounter)) && !c.Is(typeof(Sniper)))
            {
                PlayerCounter pc = (PlayerCounter)c;
                if (pc.owner == owner)
                {
                    l.Add(pc);
                }
            }
        }
        return l;
    }

    public List<Unit> GetUnits(string owner, Location l)
    {
        List<Unit> l2 = new List<Unit>();
        foreach (Counter c in counters.Values)
        {
            if (c.Is(typeof(Unit)))
            {
                Unit u = (Unit)c;
                if (u.owner == owner && u.location == l)
                {
                    l2.Add(u);
                }
            }
        }
        return l2;
    }

    // hack to combine units and snipers
    public List<PlayerCounter> GetUnitsAsPlayerCounters(string owner, Location l)
    {
        List<PlayerCounter> l2 = new List<PlayerCounter>();
        foreach (Counter c in counters.Values)
        {
            if (c.Is(typeof(Unit)))
            {
                Unit u = (Unit)c;
                if (u.owner == owner && u.location == l)
                {
                    l2.Add(u);
                }
            }
        }
        return l2;
    }

    /// <summary>
    /// Both the location type and the level must match.
    /// </summary>
    public List<Unit> GetUnits(string locationType, int level, string owner)
    {
        List<Unit> l = new List<Unit>();
        foreach (Counter c in counters.Values)
        {
            if (c.Is(typeof(Unit)))
            {
                Unit u = (Unit)c;
                if (u.owner == owner && u.location.type == locationType && u.location.level == level)
                {
                    l.Add(u);
                }
            }
        }
        return l;
    }

    public List<Unit> GetUnits()
    {
        List<Unit> l = new List<Unit>();
        foreach (Counter c in counters.Values)
        {
            if (c.Is(typeof(Unit)))
            {
                Unit u = (Unit)c;
                l.Add(u);
            }
        }
        return l;
    }

    public List<Unit> GetUnits(string locationType, int level)
    {
        List<Unit> l = new List<Unit>();
        foreach (Counter c in counters.Values)
        {
            if (c.Is(typeof(Unit)))
            {
                Unit u = (Unit)c;
                if (u.location.type == locationType && u.location.level == level)
                {
                    l.Add(u);
                }
            }
        }
        return l;
    }

    public List<Unit> GetUnits(string owner)
    {
        List<Unit> l = new List<Unit>();
        foreach (Counter c in counters.Values)
        {
            if (c.Is(typeof(Unit)))
            {
                Unit u = (Unit)c;
                if (u.owner == owner)
                {
                    l.Add(u);
                }
            }
        }
        return l;
    }

    public List<Unit> GetEntrenchedUnits(string owner)
    {
        List<Unit> l = new List<Unit>();
        foreach (Counter c in counters.Values)
        {
            if (c.Is(typeof(Unit)))
            {
                Unit u = (Unit)c;
                if (u.owner == owner && u.isEntrenched)
                {
                    l.Add(u);
                }
            }
        }
        return l;
    }

    /// <summary>
    /// `obstacleHeight` is the maximum over the locations, floored at 0. `baseLevel` is the minimum
    /// level, capped at 0 because it starts at 0. For example, levels 0 and 1 give `baseLevel` 0,
    /// while levels -1 and 0 give -1. With no locations, both are 0.
    /// </summary>
    public void RecalculateObstacleHeight()
    {
        obstacleHeight = 0f;
        baseLevel = 0f;
        foreach (Location l in locations)
        {
            obstacleHeight = Mathf.Max(l.GetObstacleHeight(), obstacleHeight);
            baseLevel = Mathf.Min(baseLevel, l.level);
        }
    }

    public float GetObstacleHeight()
    {
        return obstacleHeight;
    }

    /// <summary>
    /// Checks the lowest center location's inherent hindrance first; only if there is none, it
    /// scans the locations in list order for any other hindrance and stops at the first hit.
    /// </summary>
    public bool HasHindrance(bool doFactoryBuildingRulesApply)
    {
        bool hasHindrance = GetLocation().IsInherentTerrainHindrance(doFactoryBuildingRulesApply, false);

        if (!hasHindrance)
        {
            foreach (Location l in locations)
            {
                if (l.HasOtherHindrance(false))
                {
                    hasHindrance = true;
                    break;
                }
            }
        }

        return hasHindrance;
    }

    public bool HasInherentTerrainHindrance(bool doFactoryBuildingRulesApply)
    {
        return GetLocation().IsInherentTerrainHindrance(doFactoryBuildingRulesApply, false);
    }

    public bool HasOtherTerrainHindrance(bool doFactoryBuildingRulesApply)
    {
        bool hasHindrance = false;

        foreach (Location l in locations)
        {
            if (l.HasOtherHindrance(false))
            {
                hasHindrance = true;
                break;
            }
        }

        return hasHindrance;
    }

    public float GetInherentTerrainHindranceLevel(bool doFactoryBuildingRulesApply)
    {
        return GetLocation().GetInherentTerrainHindranceLevel(doFactoryBuildingRulesApply);
    }

    public float GetInherentTerrainHindranceStrength(bool doFactoryBuildingRulesApply, bool isOriginHex, bool isTargetLocation)
    {
        return GetLocation().GetInherentTerrainHindranceStrength(doFactoryBuildingRulesApply, isOriginHex, isTargetLocation);
    }

    public void Refresh()
    {
        vM.Display("RefreshHex", new object[] { this });
    }

    public void RefreshRoutTarget()
    {
        vM.Display("RefreshHexRoutTarget", new object[] { this });
    }

    public void RefreshTarget()
    {
        vM.Display("RefreshTarget", new object[] { this });
    }

    public WW2T GetWW2T()
    {
        return ww2t;
    }

    // Hex is only build up with Building terrain hexsides
    public bool HasOnlyBuildingHexSides()
    {
        bool hasOnlyBuildingHexSide = true;
        foreach (HexSide h in hexSides)
        {
            if (h.terrain.Is(typeof(Building)) == false)
            {
                hasOnlyBuildingHexSide = false;
                break;
            }
        }
        return hasOnlyBuildingHexSide;
    }

    /// <summary>
    /// True when the center terrain is a Building and every hexside is Building as well.
    /// </summary>
    public bool IsInteriorBuildingHex()
    {
        bool isInteriorBuildingHex = false;
        if (IsBuilding() && HasOnlyBuildingHexSides())
        {
            isInteriorBuildingHex = true;
        }
        return isInteriorBuildingHex;
    }

    public void SetControl(string side)
    {
        foreach (Location l in locations)
        {
            l.SetControl(side, false);
        }
    }

    /// <summary>
    /// Walks the center locations from the lowest level up. Any one not controlled by the side
    /// returns false at once. A controlled ground-level one sets the result true, and controlled
    /// upper levels leave it as it is. So the result is true only when every center is controlled
    /// and at least one is on ground level. For example, controlled centers at levels 0 and 1 give
    /// true, but an uncontrolled level 1 gives false. The indexer throws if there is no center
    /// bucket.
    /// </summary>
    public bool IsControlledBy(string side)
    {
        bool isControlledBy = false;
        foreach (KeyValuePair<int, Location> l in locationsByType[Location.TYPE_CENTER])
        {
            if (l.Value.IsOnGroundLevel() && l.Value.IsControlledBy(side))
            {
                isControlledBy = true;
            }
            else if (!l.Value.IsControlledBy(side))
            {
                isControlledBy = false;
                break;
            }
        }

        return isControlledBy;
    }

    public bool HasWallHedgeHexside()
    {
        bool hasWallOrHedgeHexside = false;
        foreach (HexSide h in hexSides)
        {
            if (h.IsWallOrHedge())
            {
                hasWallOrHedgeHexside = true;
                break;
            }
        }
        return hasWallOrHedgeHexside;
    }

    /// <summary>
    /// Cube-coordinate neighbours that fall off the map give null and are skipped, so edge hexes
    /// return fewer hexes.
    /// </summary>
    public List<Hex> GetADJACENTHexes()
    {
        List<Hex> hexes = new List<Hex>();
        foreach (HexCubeCoord hcc in HexCubeCoord.NEIGHBOURS(cubeCoord))
        {
            Hex h = ww2t.map.GetHexByCubeCoord(hcc);
            if (h != null)
            {
                hexes.Add(h);
            }
        }
        return hexes;
    }

    public int id, x, y;
    public float xCenter, yCenter;
    /// <summary>
    /// Serialized list that the indexes are rebuilt from; its order decides `GetLocation(Type)` and
    /// the hindrance scans.
    /// </summary>
    public List<Location> locations;
    /// <summary>
    /// Serialized; each hexside's terrain is resolved from its stored terrain id in
    /// `IsInitialized`.
    /// </summary>
    public List<HexSide> hexSides;
    [XmlIgnore]
    public bool isTarget;
    [XmlIgnore]
    public Vector2 worldPos;

    [XmlIgnore]
    public HexCubeCoord cubeCoord;

    [XmlIgnore]
    public float baseLevel; // informing units about lowest level possible
    SortedList<int, Counter> counters; // order by second element ID

    /// <summary>
    /// Maps location type to its locations keyed by level; a bucket is removed when it becomes
    /// empty.
    /// </summary>
    private Dictionary<string, SortedDictionary<int, Location>> locationsByType;
    // for direct reference from JSON
    private Dictionary<int, Location> locationsByID;
    /// <summary>
    /// Set only in `IsInitialized`; the constructor and `AddLocation` use `ww2t.map` instead.
    /// </summary>
    private Map map;

    [XmlIgnore]
    public List<HexVertex> hexVertices;
    /// <summary>
    /// Filled only by `ReferenceHexSpines`.
    /// </summary>
    [XmlIgnore]
    public List<HexSide> hexSpines;
    [XmlIgnore]
    public Dictionary<Direction, HexSide> hexSidesByDirection;

    /// <summary>
    /// Cached maximum obstacle height, refreshed by `RecalculateObstacleHeight` after each location
    /// change.
    /// </summary>
    private float obstacleHeight;
}
