/*
 * Holds a hex map of dimX columns by dimY rows, the terrains and locations placed on it, and the
 * geometry used to step between hexes and hex sides. Hexes, terrains and the ID counters are
 * public fields that SaveMap and LoadMap write and read as XML. The lookup dictionaries are
 * skipped by the serializer and rebuilt in IsInitialized, so that method must run on a loaded map
 * before any lookup works. IsInitialized also builds the map view and input and, depending on the
 * ww2t mode, a set of panels, which Remove tears down again. Editing methods put terrain on a
 * hex's center location or on a pair of facing hex sides and then ask the view manager to redraw.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

/// <summary>
/// Only public fields reach the XML file, so the private panel references and isCreated are not
/// saved, and a deserialized map starts with isCreated false.
/// </summary>
public class Map : AbstractFact
{
	/// <summary>
	/// Number of columns; valid x values run from 0 to dimX - 1.
	/// </summary>
	public int dimX;
	/// <summary>
	/// Number of hexes in each column; valid y values run from 0 to dimY - 1.
	/// </summary>
	public int dimY;
	/// <summary>
	/// Flat, column-major array: the hex at (x, y) sits at index x * dimY + y, as read by GetHex.
	/// </summary>
	public Hex[] hexagons;
	public List<Terrain2D> terrains; // will contain all terrains/locations added to this map, including the center
    /// <summary>
    /// Both counters are serialized, so IDs handed out after a reload carry on from the saved
    /// values and don't restart at zero.
    /// </summary>
    public int nextTerrainID;
    public int nextLocationID;
	/// <summary>
	/// The three dictionaries below are derived indexes over hexagons and terrains. They are
	/// rebuilt on load and must be kept in step by every add and remove method.
	/// </summary>
	[XmlIgnore]
	public Dictionary<HexCubeCoord, Hex> hexesByCubeCoord;
	[XmlIgnore]
	public Dictionary<int, Terrain2D> terrainByID;
	[XmlIgnore]
	public Dictionary<int, Location> locationByID;

	/// <summary>
	/// True only when the sizing constructor ran. IsInitialized reads it to decide whether the
	/// derived indexes still have to be rebuilt.
	/// </summary>
	private bool isCreated;

    private InspectorCountersView inspectorCountersView;
    private InspectorCountersInput inspectorCountersInput;

    private CloseCombatAttackView closeCombatAttackView;
    private CloseCombatAttackInput closeCombatAttackInput;

    private InspectorHexView inspectorHexView;
    private InspectorHexInput inspectorHexInput;

    private SetupPhaseView setupPhaseView;
    private SetupPhaseInput setupPhaseInput;

    private EventPanelView eventPanelView;
    private EventPanelInput eventPanelInput;

    private HexBuilderView hexBuilderView;
    private HexBuilderInput hexBuilderInput;

    public static string TAG = "Map";

    /** this amount multiplies with the terrain heights to get the actual height */
    public static float HEIGHT_SCALE = 7.5f;

    /** this amount multiplies with the hex coordinates to get the actual position on the map */
    public static float SCALE = 40;

    /// <summary>
    /// Height of one terrain level in map units: 7.5 / 40 = 0.1875.
    /// </summary>
    public static float HEIGHT_LEVEL = Map.HEIGHT_SCALE / Map.SCALE;

    /// <summary>
    /// The same order is used by ROTATIONS and GetDirectionOfRotation: index i pairs with a
    /// rotation of i * 60 degrees.
    /// </summary>
    public static Direction[] ALL_DIRECTIONS = 
            new Direction[]{ Direction.North, 
                             Direction.NorthEast, 
                             Direction.SouthEast, 
                             Direction.South, 
                             Direction.SouthWest, 
                             Direction.NorthWest };

    public static List<Direction> ALL_DIRECTIONS_LIST = new List<Direction>()
                             {
            Direction.North,
            Direction.NorthEast,
            Direction.SouthEast,
            Direction.South,
            Direction.SouthWest,
            Direction.NorthWest };

    /// <summary>
    /// The six corner directions of a hex, starting at the north-west corner and going round
    /// through east.
    /// </summary>
    public static VertexDirection[] VERTEX_DIRECTIONS = 
                new VertexDirection[]{ VertexDirection.NorthWest, 
                                       VertexDirection.NorthEast, 
                                       VertexDirection.East, 
                                       VertexDirection.SouthEast, 
                                       VertexDirection.SouthWest, 
                                       VertexDirection.West };

    /// <summary>
    /// Rotation in degrees for each entry of ALL_DIRECTIONS at the same index;
    /// GetDirectionOfRotation maps these values back to directions.
    /// </summary>
    public static float[] ROTATIONS = new float[]{ 0, 60, 120, 180, 240, 300 };

    // we add 90 degrees to incorporate hex direction to Unity object rotation
    public static float[] ROTATIONS_RAD_CONV = new float[]{ 90, 30, 330, 270, 210, 150 };

        
	/// <summary>
	/// XmlSerializer needs a public parameterless constructor; leaving isCreated false makes
	/// IsInitialized rebuild the dictionaries, which are still null at this point.
	/// </summary>
	public Map()
	{
		this.isCreated = false;
	}

	/// <summary>
	/// Used for a new map: it starts with empty indexes and counters at 0, and the hexes are
	/// supplied later through SetHexagons.
	/// </summary>
	public Map(int dimX_, int dimY_, WW2T ww2t_)
	{
        this.ww2t = ww2t_;
        this.dimX = dimX_;
        this.dimY = dimY_;
        this.terrains = new List<Terrain2D>();
        this.nextTerrainID = 0;
        this.nextLocationID = 0;
        this.terrainByID = new Dictionary<int, Terrain2D>();
        this.hexesByCubeCoord = new Dictionary<HexCubeCoord, Hex>();
        this.locationByID = new Dictionary<int, Location>();

        this.isCreated = true;
	}
	
	/// <summary>
	/// Call order matters: the indexes are rebuilt first, then the map view and input are created
	/// and refreshed, then the mode-specific panels are added, and last the always-present hex
	/// inspector.
	/// </summary>
	public override void IsInitialized()
    {
        if(!this.isCreated)
        {
            // Dictionary.Add throws on a duplicate key, so a saved file with repeated terrain, hex
            // or location IDs fails here.
            this.terrainByID = new Dictionary<int, Terrain2D>();
            this.hexesByCubeCoord = new Dictionary<HexCubeCoord, Hex>();
            this.locationByID = new Dictionary<int, Location>();
            foreach(Terrain2D t in this.terrains)
            {
                this.terrainByID.Add(t.terrainID, t);
            }
            foreach(Hex h in this.hexagons)
            {
                this.ww2t.Add(h);
                // The key is built from the stored x and y, not from the hex's cubeCoord field as
                // SetHexagons does.
                HexCubeCoord hexCubeCoord = new HexCubeCoord(h.x, h.y);
                this.hexesByCubeCoord.Add(hexCubeCoord, h);

                foreach(Location loc in h.locations)
                {
                    this.locationByID.Add(loc.id, loc);
                }               
            }
            // A second pass so that ReferenceHexSpines runs only once every hex has been
            // registered and indexed.
            foreach(Hex h in this.hexagons)
            {
                h.ReferenceHexSpines();
            }
        }
        // The view must exist and hold the map before the input is bound to both.
        MapView mv = this.vM.CreateMapView();
        mv.SetMap(this);
        MapInput mi = this.iM.CreateMapInput();
        mi.SetMapAndView(this, mv);

        // Refresh sends "RefreshMap" to the view manager, so the view created above is drawn from
        // the current hex data.
        this.Refresh();

        // stackInspector
        if(ww2t.ww2tmode == WW2TMode.ScenarioPlayer || ww2t.ww2tmode == WW2TMode.Scenario)
        {
            // For each panel, input and view get references to each other before they are
            // registered with the input and view managers.
            GameObject go = this.iM.ww2t.game.CreateStackInspector();

            this.inspectorCountersView = go.GetComponent<InspectorCountersView>();
            this.inspectorCountersInput = go.GetComponent<InspectorCountersInput>();

            this.inspectorCountersInput.SetInspectorView(this.inspectorCountersView);
            this.inspectorCountersView.SetInspectorInput(this.inspectorCountersInput, this.vM);

            this.iM.AddInput(this.inspectorCountersInput);
            this.vM.AddView(this.inspectorCountersView);

            // event panel
            go = this.iM.ww2t.game.CreateEventPanel();
            this.eventPanelView = go.GetComponent<EventPanelView>();
            this.eventPanelInput = go.GetComponent<EventPanelInput>();

            this.eventPanelInput.SetEventPanelView(this.eventPanelView);
            this.eventPanelView.SetEventPanelInput(this.eventPanelInput, this.vM);

            this.iM.AddInput(this.eventPanelInput);
            this.vM.AddView(this.eventPanelView);

            // close combat dialog
            go = this.iM.ww2t.game.CreateCloseCombatInspector();
            this.closeCombatAttackView = go.GetComponent<CloseCombatAttackView>();
            this.closeCombatAttackInput = go.GetComponent<CloseCombatAttackInput>();

            this.closeCombatAttackInput.SetView(this.closeCombatAttackView);
            this.closeCombatAttackView.SetInput(this.closeCombatAttackInput, this.vM);

            this.iM.AddInput(this.closeCombatAttackInput);
            this.vM.AddView(this.closeCombatAttackView);

            // setup phase
            this.setupPhaseView = this.iM.ww2t.game.CreateSetupPhaseView().GetComponent<SetupPhaseView>();
            this.setupPhaseInput = this.setupPhaseView.GetComponent<SetupPhaseInput>();

            this.setupPhaseInput.SetView(this.setupPhaseView);
            this.setupPhaseView.SetInput(this.setupPhaseInput, this.vM);

            this.iM.AddInput(this.setupPhaseInput);
            this.vM.AddView(this.setupPhaseView);

        } 
        // hexBuilder
        else if(ww2t.ww2tmode == WW2TMode.MapEditor)
        {
            // The map editor gets only the hex builder and the hex inspector, and no stack
            // inspector.
            GameObject go = this.iM.ww2t.game.CreateHexBuilder();

            this.hexBuilderView = go.GetComponent<HexBuilderView>();
            this.hexBuilderInput = go.GetComponent<HexBuilderInput>();

            this.hexBuilderInput.SetInspectorView(this.hexBuilderView);
            this.hexBuilderView.SetInspectorInput(this.hexBuilderInput, this.vM);

            this.iM.AddInput(this.hexBuilderInput);
            this.vM.AddView(this.hexBuilderView);
        } 
        // scenarioEditor
        else if(ww2t.ww2tmode == WW2TMode.ScenarioEditor)
        {
            // stackInspector
            GameObject go = this.iM.ww2t.game.CreateStackInspector();

            this.inspectorCountersView = go.GetComponent<InspectorCountersView>();
            this.inspectorCountersInput = go.GetComponent<InspectorCountersInput>();

            this.inspectorCountersInput.SetInspectorView(this.inspectorCountersView);
            this.inspectorCountersView.SetInspectorInput(this.inspectorCountersInput, this.vM);

            this.iM.AddInput(this.inspectorCountersInput);
            this.vM.AddView(this.inspectorCountersView);
        }

        // Created in every mode, after the mode-specific panels.
        GameObject go2 = this.iM.ww2t.game.CreateHexInspector();

        this.inspectorHexView = go2.GetComponent<InspectorHexView>();
        this.inspectorHexInput = go2.GetComponent<InspectorHexInput>();

        this.inspectorHexInput.SetInspectorView(this.inspectorHexView);
        this.inspectorHexView.SetInspectorInput(this.inspectorHexInput, this.vM);

        this.iM.AddInput(this.inspectorHexInput);
        this.vM.AddView(this.inspectorHexView);

        // hide background GUI image
        this.vM.game.HideBackgroundImage();
	}
	
	/// <summary>
	/// Reverses IsInitialized. The null checks are needed because each mode creates only some of
	/// the panels, and the fields of the panels a mode skipped stay null.
	/// </summary>
	public override void Remove()
	{
        foreach(Hex h in this.hexagons)
        {
            ww2t.Remove(h);
        }

        if(this.inspectorCountersView != null)
        {
            this.vM.RemoveView(this.inspectorCountersView);
            GameObject.Destroy(this.inspectorCountersView.gameObject);
        }

        if(this.inspectorHexView != null)
        {
            this.vM.RemoveView(this.inspectorHexView);
            GameObject.Destroy(this.inspectorHexView.gameObject);
        }

        if(this.closeCombatAttackView != null)
        {
            this.vM.RemoveView(this.closeCombatAttackView);
            GameObject.Destroy(this.closeCombatAttackView.gameObject);
        }

        if(this.eventPanelView != null)
        {
            this.vM.RemoveView(this.eventPanelView);
            GameObject.Destroy(this.eventPanelView.gameObject);
        }

        if(this.hexBuilderView != null)
        {
            this.vM.RemoveView(this.hexBuilderView);
            GameObject.Destroy(this.hexBuilderView.gameObject);
        }

        if(this.setupPhaseView != null)
        {
            this.vM.RemoveView(this.setupPhaseView);
            GameObject.Destroy(this.setupPhaseView.gameObject);
        }

        // The map view and input are destroyed after the panels, and the background image comes
        // back once the map is gone.
        this.vM.DestroyMapView();
        this.iM.DestroyMapInput();

        this.vM.game.ShowBackgroundImage();
	}
	
    public void Save(string filename)
    {
        this.vM.Log("Saving map...");
        Map.SaveMap(this, filename);
        this.vM.Log("Map saved");
    }

    /// <summary>
    /// The file goes into the configured maps directory, and an existing file with the same name is
    /// overwritten.
    /// </summary>
    public static void SaveMap(Map map_, string filename)
    {
        // serialize data
        string s = Game.SerializeObject(map_, new XmlSerializer(typeof(Map)));

        // write it to file
        using(StreamWriter w = new StreamWriter(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_MAPS], filename)))
        {
            w.Write(s);
        }
    }

    /// <summary>
    /// The returned map has null lookup dictionaries and no view; IsInitialized has to be called on
    /// it before use.
    /// </summary>
    public static Map LoadMap(string filename, ViewManager vM)
    {
        vM.Log("Loading map...");

        // read data from file
        string s;
        using(StreamReader r = new StreamReader(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_MAPS], filename)))
        {
            s = r.ReadToEnd();
        }

        // deserialize data
        Map m = (Map)Game.DeserializeObject(s, new XmlSerializer(typeof(Map)));

        vM.Log("Map loaded");

        return m;
    }

    /// <summary>
    /// Needs a map built with the sizing constructor, because hexesByCubeCoord must already exist;
    /// a duplicate cubeCoord throws.
    /// </summary>
    public void SetHexagons(Hex[] hexagons_)
    {
        this.hexagons = hexagons_;
        foreach(Hex h in this.hexagons)
        {
            this.hexesByCubeCoord.Add(h.cubeCoord, h);
        }
        // Spines are linked only after all hexes are in the dictionary.
        foreach(Hex h in this.hexagons)
        {
            h.ReferenceHexSpines();
        }
    }

    public void Refresh()
    {
        this.vM.Display("RefreshMap", null);
    }

    public Hex[] GetHexagons()
    {
        return this.hexagons;
    }

     /// <summary>
     /// Returns null instead of throwing when no hex has these cube coordinates.
     /// </summary>
     public Hex GetHexByCubeCoord(int x, int y, int z)
    {
        Hex ret = null;
        try
        {
            HexCubeCoord coord = new HexCubeCoord(x, y, z);
            ret = this.hexesByCubeCoord[coord];
        }
        catch (KeyNotFoundException ex)
        {
            Game.DefNull(ex);
        }
        return ret;
    }

     /// <summary>
     /// Same null-on-miss behaviour as the overload above, for a ready-made coordinate.
     /// </summary>
     public Hex GetHexByCubeCoord(HexCubeCoord hexCubeCoord)
     {
         Hex ret = null;
         try
         {
             ret = this.hexesByCubeCoord[hexCubeCoord];
         }
         catch (KeyNotFoundException ex)
         {
             Game.DefNull(ex);
         }
         return ret;
     }

    // ===============================
    // HEX SPINES
    // ===============================

     public static Direction TurnDirectionCW(Direction direction)
     {
         // Turns one step by adding 1 to the underlying enum value and wrapping 6 back to 0, so
         // Direction's values must run 0 to 5 in turning order.
         int index = (int)direction;
         index++;
         if(index == 6)
         {
             index = 0;
         }
         return (Direction)index;
     }

     public static Direction TurnDirectionCCW(Direction direction)
     {
         // The reverse of TurnDirectionCW: subtracting 1 from 0 gives -1, which wraps to 5.
         int index = (int)direction;
         index--;
         if(index == -1)
         {
             index = 5;
         }
         return (Direction)index;
     }

     /// <summary>
     /// Wraps only once, so the result stays in 0..5 only while index + steps lies between -6 and
     /// 11. Example: value 5 plus 2 gives 7, which becomes -1 + (7 - 5) = 1.
     /// </summary>
     public static Direction TurnDirectionBy(Direction direction, int steps)
     {
         int index = (int)direction;
         index += steps;
         if(index < 0)
         {
             index = 6 + index;
         }
         else if(index > 5)
         {
             index = -1 + (index - 5);
         }
         return (Direction) index;
     }

     /// <summary>
     /// The rotation has to be one of the exact ROTATIONS values to get its matching direction; any
     /// other value falls through to NorthWest.
     /// </summary>
     public Hex GetHexInDirectionOfRotation(int x, int y, float rotation)
     {
         return this.GetHexInDirectionOfHex(x, y, GetDirectionOfRotation(rotation));
     }

     public static Direction GetDirectionFromHexToHex(Hex h1, Hex h2)
     {
         return Map.GetDirectionFromHexToHex(h1.x, h1.y, h2.x, h2.y);
     }

     /// <summary>
     /// Meant for neighbouring hexes in offset columns. When x1 is even, a hex in the next column
     /// with a smaller y lies to the north; when x1 is odd, a hex with the same y does. Example:
     /// (2,3) to (3,2) gives NorthEast, and (3,3) to (4,3) also gives NorthEast. The same hex
     /// returns North.
     /// </summary>
     public static Direction GetDirectionFromHexToHex(int x1, int y1, int x2, int y2)
     {
         Direction ret = Direction.North;

         bool isWestEven = x1 % 2 == 0 ? true : false;

         // North or South
         if(x2 == x1)
         {
             if(y2 < y1)
             {
                 ret = Direction.North;
             }
             else if(y2 > y1)
             {
                 ret = Direction.South;
             }
         }
         // West or East
         else if(x2 > x1)
         {
             // Any other row difference counts as south-east, so for hexes that are not neighbours
             // the result is only a rough direction.
             if(isWestEven && y2 < y1 || !isWestEven && y2 == y1)
             {
                 ret = Direction.NorthEast;
             }
             else
             {
                 ret = Direction.SouthEast;
             }
         }
         else if(x2 < x1)
         {
             if(isWestEven && y2 < y1 || !isWestEven && y2 == y1)
             {
                 ret = Direction.NorthWest;
             }
             else
             {
                 ret = Direction.SouthWest;
             }
         }

         return ret;
     }

     /// <summary>
     /// The comparisons after normalising use exact float equality. For example, -60 becomes 300
     /// and gives NorthWest, and 30 also gives NorthWest because no branch matches it.
     /// </summary>
     public static Direction GetDirectionOfRotation(float rotation)
     {
         // first get rotation between 0 and 359 degrees 
         while (rotation >= 360)
         {
             rotation -= 360;
         }

         while (rotation < 0)
         {
             rotation += 360;
         }

         Direction ret;
         if(rotation == 0)
         {
             ret = Direction.North;
         }
         else if (rotation == 60)
         {
             ret = Direction.NorthEast;
         }
         else if (rotation == 120)
         {
             ret = Direction.SouthEast;
         }
         else if (rotation == 180)
         {
             ret = Direction.South;
         }
         else if (rotation == 240)
         {
             ret = Direction.SouthWest;
         }
         else
         {
             ret = Direction.NorthWest;
         }

         return ret;
     }

     /// <summary>
     /// gets the hex in the direction of the specified hex
     /// </summary>
     /// <param name="hexFrom"></param>
     /// <param name="d"></param>
     /// <returns></returns>
     public Hex GetHexInDirectionOfHex(Hex hexFrom, Direction d)
     {
         return this.GetHexInDirectionOfHex(hexFrom.x, hexFrom.y, d);
     }

     /// <summary>
     /// gets the hex in the direction of the specified hex
     /// </summary>
     /// <param name="x"></param>
     /// <param name="y"></param>
     /// <param name="d"></param>
     /// <returns></returns>
     public Hex GetHexInDirectionOfHex(int x, int y, Direction d)
     {
         Hex h = null;

         // hexagon left or right from before, influences the y axis offset, because of the alien offset 
         int yOffset = 0;
         
         // hexagon above or under, influences the x axis offset, don't need offset for y since this is our rows
         int xOffset = 0;

         switch (d)
         {
             case Direction.NorthEast:
                 xOffset = 1; // right
                                 if(x % 2 == 0) // x is even
                                 {
                                     yOffset = -1; // up
                                 }
                 break;
             case Direction.North:
                 yOffset = -1; // up
                 break;
             case Direction.NorthWest:
                 xOffset = -1; // left
                                 if(x % 2 == 0) // x is even
                                 {
                                     yOffset = -1; // up
                                 }
                 break;
             case Direction.SouthWest:
                 xOffset = -1; // left
                                 if(x % 2 != 0) // x is odd
                                 {
                                     yOffset = 1; // down
                                 }
                 break;
             case Direction.South:
                 yOffset = 1; // down
                 break;
             case Direction.SouthEast:
                 xOffset = 1; // right
                                 if(x % 2 != 0) // x is odd
                                 {
                                     yOffset = 1; // down
                                 }
                 break;
             // A direction with no case leaves both offsets at 0, so the starting hex itself is
             // returned.
             default:
                 break;
         }
        
         x = x + xOffset;
         y = y + yOffset;

         // only within x and y bounds
         if (x >= 0 && x < this.dimX && y >= 0 && y < this.dimY)
         {
             h = this.GetHex(x, y);
         }

         return h;
     }

     /// <summary>
     /// Any value not matched above, which means NorthWest, maps to SouthEast.
     /// </summary>
     public Direction GetOppositeDirection(Direction d)
     {
         if(d == Direction.North) return Direction.South;
         if(d == Direction.NorthEast) return Direction.SouthWest;
         if(d == Direction.SouthEast) return Direction.NorthWest;
         if(d == Direction.South) return Direction.North;
         if(d == Direction.SouthWest) return Direction.NorthEast;
         return Direction.SouthEast;
     }

     /// <summary>
     /// Finds the neighbour across this side and returns that neighbour's side facing back. At the
     /// map edge there is no neighbour and the result is null.
     /// </summary>
     public HexSide GetOppositeHexSide(HexSide hS)
     {
         HexSide oHS = null;
         Hex oH = this.GetHexInDirectionOfHex(hS.hex, hS.direction);

         if(oH != null)
         {
             oHS = oH.GetHexSideByDirection(GetOppositeDirection(hS.direction));
         }

         return oHS;
     }

     /// <summary>
     /// Stays on the same hex and returns the side one turn further on. The CCW version below does
     /// the same in the other direction.
     /// </summary>
     public HexSide GetHexSideCW(HexSide fromHS)
     {
         return fromHS.hex.GetHexSideByDirection(Map.TurnDirectionCW(fromHS.direction));
     }

     public HexSide GetHexSideCCW(HexSide fromHS)
     {
         return fromHS.hex.GetHexSideByDirection(Map.TurnDirectionCCW(fromHS.direction));
     }

    // ===============================
    // TERRAINS
    // ===============================

    public int GetNextTerrainID()
    {
        // Post-increment: the first call on a new map returns 0, and the next map save then stores
        // 1.
        int terrainID = this.nextTerrainID;
        this.nextTerrainID++;
        return terrainID;
    }

    /// <summary>
    /// The terrain's ID must be unused, because Dictionary.Add throws on duplicates. The returned
    /// value is whatever terrain.AddToMap gives back.
    /// </summary>
    public int RegisterTerrain(Hex h, Terrain2D terrain)
    {
        this.terrains.Add(terrain);
        this.terrainByID.Add(terrain.terrainID, terrain);
        return terrain.AddToMap(this, h);
    }

    // ===============================
    // LOCATIONS
    // ===============================

    public Location GetLocationByID(int locationID)
    {
        // Returns null for an unknown ID, which makes GetHexByLocationID below return null as
        // well.
        Location loc = null;
        if (this.locationByID.ContainsKey(locationID))
        {
            loc = this.locationByID[locationID];
        }
        return loc;
    }

    public Hex GetHexByLocationID(int locationID)
    {
        Hex h = null;
        Location l = this.GetLocationByID(locationID);
        if (l != null)
        {
            h = l.hex;
        }
        return h;
    }

    public int GetNextLocationID()
    {
        int locationID = this.nextLocationID;
        this.nextLocationID++;
        return locationID;
    }

    /// <summary>
    /// A location ID that is already registered makes Add throw.
    /// </summary>
    public void RegisterLocation(Hex h, Location l)
    {
        this.locationByID.Add(l.id, l);
    }

    /// <summary>
    /// No bounds check: callers must pass 0 &lt;= x &lt; dimX and 0 &lt;= y &lt; dimY. Example:
    /// with dimY = 10, (3,4) reads index 34.
    /// </summary>
    public Hex GetHex(int x, int y)
     {
         return this.hexagons[(x * this.dimY) + y];
     }

    /// <summary>
    /// Non-numeric text or coordinates outside the array are caught and give null.
    /// </summary>
    public Hex GetHex(string x, string y)
     {
         Hex h = null;
         try
         {
             h = this.GetHex(int.Parse(x), int.Parse(y));
         }
         catch (Exception ex)
         {
             Game.DefNull(ex);
         }
         return h;
     }

    /// <summary>
    /// Every Add method for center terrain follows the same pattern: add a center location on the
    /// hex, redraw that hex, and return the new location ID. Only the second argument and the
    /// obstacle height differ.
    /// </summary>
    public int AddBuilding(Hex h, Building b)
    {
        int locationID = h.AddLocation(Location.TYPE_CENTER, 0, 1, b);
        h.Refresh();
        return locationID;
    }

    public int AddRoad(Hex h, Road r)
    {
        int locationID = h.AddLocation(Location.TYPE_CENTER, 0, ww2t.terrainChart.GetObstacleHeight(r), r);
        h.Refresh();
        return locationID;
    }

    public int AddBridge(Hex h, Bridge b)
    {
        int locationID = h.AddLocation(Location.TYPE_CENTER, 0, ww2t.terrainChart.GetObstacleHeight(b), b);
        h.Refresh();
        return locationID;
    }

    public int AddGully(Hex h, Gully g)
    {
        // The gully is the only terrain whose second argument is the hex's base level minus one;
        // the others pass 0.
        int locationID = h.AddLocation(Location.TYPE_CENTER, (int)h.baseLevel - 1, ww2t.terrainChart.GetObstacleHeight(g), g);
        h.Refresh();
        return locationID;
    }       

    public int AddWood(Hex h, Wood w)
    {
        int locationID = h.AddLocation(Location.TYPE_CENTER, 0, ww2t.terrainChart.GetObstacleHeight(w), w);
        h.Refresh();
        return locationID;
    }

    public int AddGrain(Hex h, Grain g)
    {
        int locationID = h.AddLocation(Location.TYPE_CENTER, 0, ww2t.terrainChart.GetObstacleHeight(g), g);
        h.Refresh();
        return locationID;
    }

    public int AddOrchard(Hex h, Orchard o)
    {
        int locationID = h.AddLocation(Location.TYPE_CENTER, 0, ww2t.terrainChart.GetObstacleHeight(o), o);
        h.Refresh();
        return locationID;
    }

    /// <summary>
    /// The hedge's rotation picks the hex side. That side and the neighbour's facing side both get
    /// the hedge, and the hedge records a location in each hex. On the map edge only one side is
    /// set.
    /// </summary>
    public int AddHedge(Hex h, Hedge he)
    {
        HexSide hS = h.GetHexSideByDirection(GetDirectionOfRotation(he.rotation));
        hS.SetTerrain(he);
        he.AddLocation(h.GetFirstNonCenterLocation());
        this.vM.Display("AddHexSide", new object[] { hS, h });

        // set this also for the opposite hexside
        HexSide oHS = this.GetOppositeHexSide(hS);
        if(oHS != null)
        {
            oHS.SetTerrain(he);
            he.AddLocation(oHS.hex.GetFirstNonCenterLocation());
        }
        Debug.Log("adding locs " + he.hexes.Count);
        // Callers get -1, not a location ID, for terrain placed on hex sides.
        return -1; // return types differ
    }

    /// <summary>
    /// The location ID must be registered: an unknown ID gives a null location, and reading its hex
    /// throws. Both sides fall back to their own hex's first non-center terrain.
    /// </summary>
    public void RemoveHedge(int locationID, Hedge he)
    {
        Location loc = this.GetLocationByID(locationID);
        HexSide hS = loc.hex.GetHexSideByDirection(GetDirectionOfRotation(he.rotation));
        // The view is told to drop the side while it still holds the hedge, before its terrain is
        // reset.
        this.vM.Display("RemoveHexSide", new object[] { hS });
        hS.SetTerrain(loc.hex.GetFirstNonCenterTerrain());

        HexSide oHS = this.GetOppositeHexSide(hS);
        if (oHS != null)
        {
            oHS.SetTerrain(oHS.hex.GetFirstNonCenterTerrain());
        }
    }

    /// <summary>
    /// Like AddHedge, but the wall records only this hex's location, even though the opposite side
    /// also gets the wall as its terrain.
    /// </summary>
    public int AddWall(Hex h, Wall wa)
    {
        HexSide hS = h.GetHexSideByDirection(GetDirectionOfRotation(wa.rotation));
        hS.SetTerrain(wa);
        wa.AddLocation(h.GetLocation());
        this.vM.Display("AddHexSide", new object[] { hS, h });

        // set this also for the opposite hexside
        HexSide oHS = this.GetOppositeHexSide(hS);
        if(oHS != null)
        {
            oHS.SetTerrain(wa);
        }
        
        return -1; // return types differ
    }

    /// <summary>
    /// Same steps as RemoveHedge: tell the view first, then reset both facing sides to each hex's
    /// first non-center terrain.
    /// </summary>
    public void RemoveWall(int locationID, Wall wa)
    {
        Location loc = this.GetLocationByID(locationID);
        HexSide hS = loc.hex.GetHexSideByDirection(GetDirectionOfRotation(wa.rotation));
        this.vM.Display("RemoveHexSide", new object[] { hS });
        hS.SetTerrain(loc.hex.GetFirstNonCenterTerrain());

        HexSide oHS = this.GetOppositeHexSide(hS);
        if (oHS != null)
        {
            oHS.SetTerrain(oHS.hex.GetFirstNonCenterTerrain());
        }
    }

    /// <summary>
    /// this removes the terrain from the main registry
    /// </summary>
    /// <param name="terrainID"></param>
    public void RemoveTerrain(int terrainID)
    {
        // The indexer throws KeyNotFoundException for an unknown ID. The terrain's hex sides and
        // locations are not touched here.
        Terrain2D t = this.terrainByID[terrainID];
        this.terrains.Remove(t);
        this.terrainByID.Remove(terrainID);
        this.vM.Display("RemoveTerrain", new object[] { t });
    }


    public int AddOffboard(Hex h, Offboard ob)
    {
        int locationID = h.AddLocation(Location.TYPE_CENTER, 0, ww2t.terrainChart.GetObstacleHeight(ob), ob);
        h.Refresh();
        return locationID;
    }

    /// <summary>
    /// Drops the hex's terrains and locations from the indexes, and the hex from the cube lookup.
    /// The hexagons array is unchanged, so GetHex(x, y) still reaches it.
    /// </summary>
    public void RemoveHex(Hex h)
    {
        foreach (Location l in h.locations)
        {
            this.terrainByID.Remove(l.terrain.terrainID);
            this.terrains.Remove(l.terrain);
            this.locationByID.Remove(l.id);
        }

        this.hexesByCubeCoord.Remove(h.cubeCoord);
    }

    /// <summary>
    /// Removes the location only from the ID lookup; its hex and terrain are left as they are.
    /// </summary>
    public void RemoveLocation(Location l)
    {
        this.locationByID.Remove(l.id);
    }

    /// <summary>
    /// Columns are spaced X_DISTANCE * SCALE apart, and rows run downward along negative world y.
    /// Odd columns sit half a row lower, so half a row is added before rounding. With row height R,
    /// a hit at y = -2.4R in an odd column becomes -1.9R and rounds to row 2. Both results are
    /// clamped to the map, so clicks outside it land on an edge hex.
    /// </summary>
    public static Hex GetHexFromWorldPoint(Map m, Vector3 hitPoint)
    {
        // retrieve the "middle" hexagon we clicked on
        int x = Mathf.Clamp(
                        (int)Mathf.Round(Mathf.Abs(hitPoint.x) / (MapEditor.X_DISTANCE * Map.SCALE)), 0, m.dimX - 1);

        // adjust the value of the point we clicked on by adding back the scale factor
        hitPoint.x = x * MapEditor.X_DISTANCE * Map.SCALE;

        int y;
        if (x % 2 == 0)
        {
            y = Mathf.Clamp(
                        (int)Mathf.Round(Mathf.Abs(hitPoint.y) / (MapEditor.Y_DISTANCE * Map.SCALE)), 0, m.dimY - 1);

            hitPoint.y = -y * MapEditor.Y_DISTANCE * Map.SCALE;
        }
        else
        {
            hitPoint.y = hitPoint.y + ((MapEditor.Y_DISTANCE / 2f) * Map.SCALE); // HANDLE ALIEN OFFSET
            y = Mathf.Clamp(
                            (int)Mathf.Round(Mathf.Abs(hitPoint.y) / (MapEditor.Y_DISTANCE * Map.SCALE)), 0, m.dimY - 1);
            hitPoint.y = (-y * MapEditor.Y_DISTANCE * Map.SCALE) - ((MapEditor.Y_DISTANCE / 2f) * Map.SCALE);
        }

        return m.GetHex(x, y);
    }

    /// <summary>
    /// Returns null unless the two hexes are adjacent. The cube-coordinate difference then picks
    /// the direction of the side on h that faces the other hex.
    /// </summary>
    public static HexSide GetHexSideTowardsAdjacentHex(Hex h, Hex adjacentHex)
    {
        HexSide ret = null;
        if (h.IsAdjacent(adjacentHex))
        {
            HexCubeCoord diff = HexCubeCoord.SUBTRACT(adjacentHex.cubeCoord, h.cubeCoord);
            Direction d = HexCubeCoord.DIRECTIONS[diff];
            ret = h.hexSidesByDirection[d];
        }

        return ret;
    }

}
