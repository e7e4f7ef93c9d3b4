/*
 * Draws one hex map and everything shown on it with Unity sprites, colliders and a camera. SetMap
 * supplies the Map. RefreshMap then rebuilds the terrain, grid, cursors and a set of hidden
 * template objects, which later highlights are cloned from. Selections, setup areas, covered arcs,
 * target hexes and path dots are kept in dictionaries or lists keyed by what they mark, so the
 * matching Hide or Deselect call can find and destroy them. Counter changes only move counters
 * between per-hex, per-owner MapViewStack objects and queue those stacks; LateUpdate draws the
 * queued stacks once per frame. Camera methods pan, zoom, follow the opponent and flip layer bits
 * in the culling mask.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Uses Awake, LateUpdate and coroutines, so the object must live on a scene GameObject; all board
/// sprites are parented to its transform, which lets one transform move the whole board.
/// </summary>
public class MapView : AbstractView
{
	public GameObject cursorTextPrefab;
	/// <summary>
	/// Cloned once per building hex and outline path in AddBuilding. It must carry a
	/// TerrainLinecastIdentifier, because AddBuilding reads that component to set which location
	/// each clipped piece belongs to.
	/// </summary>
	public GameObject buildingLineCastIdentfier;
	/// <summary>
	/// Prefab whose PolygonCollider2D path 0 is the hex outline. RefreshMap instantiates it once,
	/// and AddBuilding moves that one copy over each building hex to use as the clipping shape.
	/// </summary>
	public GameObject hexPolygon;
	/// <summary>
	/// Cloned six times per own selected hex by CreateSelectedHexColliders, one per side, each
	/// turned to its side's direction.
	/// </summary>
	public GameObject hexSidePrefab;
	/// <summary>
	/// Cloned six times per own selected hex, one per vertex index, in the same loop as the hexside
	/// colliders.
	/// </summary>
	public GameObject hexVertexPrefab;
	public GameObject movingStackMFPrefab;
	/// <summary>
	/// The inspector value is overwritten in Awake by the first Camera found among this object's
	/// children.
	/// </summary>
	public Camera mapCamera;
	/// <summary>
	/// The three counter flags are read together by ShowHideCounters, ShowHideMovingStackOnly and
	/// ShowCounterNames to choose which culling-mask bits to flip. They must stay in step with the
	/// bits actually set, because most flips use XOR and would turn a layer on when it was meant to
	/// go off.
	/// </summary>
	public bool areAllCountersVisible;
	public bool areOnlyMovingCountersVisible;
	public bool areVictoryConditionLocationsVisible;
	public bool areCounterNamesVisible;
	/// <summary>
	/// While true, selections made by the other side pan the camera to that hex through
	/// FollowOpponent.
	/// </summary>
	public bool isWatchOpponentModeOn;

	private Map map;

	private Transform cameraAnchor;
	private Vector3 mapCenter;
	/// <summary>
	/// Base scale of the counter cursor, saved right after the cursor is created. ShowCounterCursor
	/// always multiplies this saved value, so repeated calls set the scale instead of compounding
	/// it.
	/// </summary>
	public Vector2 counterCursorScale;

	/// <summary>
	/// Every terrain and hexside sprite, keyed by terrainID. A building that covers several hexes
	/// has a single entry. Dictionary.Add throws on a repeated key, so each Add method must be
	/// preceded by RemoveTerrain when a terrain is redrawn.
	/// </summary>
	private Dictionary<int, GameObject> terrainSprites;
	/// <summary>
	/// Grid underlay sprites indexed by hex x and y. The array is sized from map.dimX and map.dimY,
	/// so every hex coordinate must fall inside those bounds.
	/// </summary>
	private GameObject[,] hexGridSprites;
	/// <summary>
	/// Per hex, one MapViewStack per owner string; engine-owned counters share the
	/// WW2T.ACTOR_ENGINE key. GetStackByHex creates entries on demand, and this class never removes
	/// them.
	/// </summary>
	private Dictionary<Hex, Dictionary<string, MapViewStack>> stacksByHex;
	/// <summary>
	/// Reverse index from counter id to the stack that currently shows it. A counter is listed at
	/// most once, because ShowHideCounter removes the old entry before it adds a new one.
	/// </summary>
	private Dictionary<int, MapViewStack> stacksByCounterID;
	/// <summary>
	/// Stacks changed since the last frame. RenderDirtyStacks shows each one and then empties the
	/// list; Contains checks before each Add keep a stack from being queued twice.
	/// </summary>
	private List<MapViewStack> dirtyStacks;
	/// <summary>
	/// Attacker and defender selections are kept apart so each side's hexes, hexsides and vertices
	/// can be drawn and removed on their own. Hexside and vertex sprites are parented under their
	/// hex's selection sprite.
	/// </summary>
	public SelectionContainerMapView selectionAttacker;
	public SelectionContainerMapView selectionDefender;

	private Transform hexCursor;
	private Transform counterCursor;
	private Transform hexSideCursor;
	private Transform hexVertexCursor;
	public TextMesh cursorText;

	/// <summary>
	/// Hidden sprite objects keyed by sprite name and cloned with Instantiate to make visible
	/// highlights. A clone copies the template's current sprite, scale and sorting order. Methods
	/// that vary the look, such as ShowSetupArea and ShowCoveredArc, therefore change the
	/// template's sprite just before cloning.
	/// </summary>
	public Dictionary<string, Transform> transformTemplates;

	/// <summary>
	/// Text object created with the moving-stack highlight; its sorting order is set one above the
	/// movement path dots.
	/// </summary>
	public TextMesh movingStackMFTemplate;	

	/// <summary>
	/// Both dictionaries hold one highlight per hex and are kept in step with Hex.isTarget:
	/// routTargetHexes by RefreshHexRoutTarget, targetHexes by RefreshTarget.
	/// </summary>
	private Dictionary<Hex, Transform> routTargetHexes;
	private Dictionary<Hex, Transform> targetHexes;
	/// <summary>
	/// Dots for the moving stack's path and for rout paths. Each list is cleared as a whole before
	/// it is redrawn, and the drawing code reads the last dot added to place the next one.
	/// </summary>
	private List<Transform> movementPathDots;
	private List<Transform> routPathDots;
	/// <summary>
	/// One shared purple marker that is moved to the moving stack and hidden by disabling its
	/// renderer instead of being destroyed.
	/// </summary>
	private Transform movingStackHighlight;

	/// <summary>
	/// One highlight per hex across all shown setup areas; a hex in two shown areas gets a single
	/// highlight.
	/// </summary>
	private Dictionary<Hex, Transform> setupAreaHexes;
	/// <summary>
	/// One covered-arc sprite per weapon. ShowCoveredArc removes any existing sprite before adding,
	/// so Add never meets a duplicate key.
	/// </summary>
	private Dictionary<Weapon, Transform> coveredArcWeapons;
	/// <summary>
	/// Setup areas currently drawn, keyed by their id; used to toggle and to avoid adding the same
	/// area twice.
	/// </summary>
	private Dictionary<int, SetupArea> setupAreasShown;

	/// <summary>
	/// Root objects of drawn lines of sight. Each root holds its coloured segments as children, so
	/// destroying the root removes the whole line.
	/// </summary>
	private List<GameObject> lineOfSights;
	/// <summary>
	/// Stairwell sprites keyed by the id of the location that has the stairwell up.
	/// </summary>
	private Dictionary<int, GameObject> stairwells;
	/// <summary>
	/// The single clipping-shape instance and its collider. Its position changes inside
	/// AddBuilding, so it holds no meaning between calls.
	/// </summary>
	private GameObject hexPolygonCollider;
	private PolygonCollider2D hexPolygonCollider2D;

	private List<Transform> victoryConditionLocations;

	/// <summary>
	/// Handle of the running camera-follow coroutine, kept so a new follow can stop the old one
	/// first.
	/// </summary>
	private Coroutine followOpponentCoroutine;

	public MapView()
	{
	}
	/// <summary>
	/// Multipliers on the scale that fits a sprite to one hex width (Map.SCALE). A value above 1
	/// makes the sprite slightly wider than a hex, so neighbours overlap; 1.025 gives terrain 2.5%
	/// extra.
	/// </summary>
	private static float OVERSIZE_SCALE = 1.025f;
	private static float OVERSIZE_SCALE_GRID = 1.0175f;
	private static float OVERSIZE_SCALE_CURSOR = 1.075f;
	private static float OVERSIZE_SCALE_HEXSIDE_TERRAIN = 1.075f;
	private static float SCALE_WA = 0.85f;
	private static float OVERSIZE_CA = 3.5f;
	public static float INFANTRY_SCALE = 0.35f;
	public static float SMOKE_GRENADE_SCALE = 0.2f;
	public static float PLACED_DC_SCALE = 0.5f;
	private static float STAIRWELL_SCALE = 0.03f;
	private static float LOS_SCALE = 0.035f;
	public static float SNIPER_SCALE = 1.25f;
	public static float RUBBLE_SCALE_GROUND_LEVEL = 2.85f;
	public static float RUBBLE_SCALE_UPPER_LEVEL = 1.5f;
	public static float ENTRENCHMENT_SCALE = 2f;
	public static float COUNTER_CURSOR_SCALE = 1.15f;
	public static float COUNTER_CURSOR_SCALE_SMALL = 0.95f;
	private static float SELECTION_COUNTER_SCALE = 0.425f;
	private static float MOVINGS_STACK_HIGHLIGHT_SCALE = 0.45f;
	private static float MOVEMENT_PATH_DOT_SCALE = 3f;
	/// <summary>
	/// Clipper works on integer points, so world coordinates are multiplied by this before clipping
	/// and divided after it. This keeps eight decimal places; for example 1.5 becomes 150000000.
	/// </summary>
	private static float CLIPPER_FLOAT_SCALE = 100000000.0f;
	/// <summary>
	/// Z depths per kind of object: the map and most highlights at 0, selected hexes at -1, sniper
	/// counters at -5 and other counters at -10.
	/// </summary>
	public static float MAPVIEW_Z_POS_MAP = 0f;
	public static float MAPVIEW_Z_POS_HEX_SELECTION = -1f;
	public static float MAPVIEW_Z_POS_COUNTERS = -10f;
	public static float MAPVIEW_Z_POS_SNIPER_COUNTERS = -5f;

    /// <summary>
    /// Keyed by the full type name from Type.ToString(). AddOpenGround and AddOffboard look up
    /// their terrain's runtime type here, so a type missing from this table throws
    /// KeyNotFoundException.
    /// </summary>
    private static Dictionary<string, int> SPRITE_HEX_TERRAIN_SORTING_ORDER = new Dictionary<string, int>()
    {
        { typeof(Offboard).ToString(), 0 },
        { typeof(OpenGround).ToString(), 1 },
    };

    /// <summary>
    /// Sorting order per sprite name; within one sorting layer a higher value is drawn above a
    /// lower one. Several entries share 19. The counter colour markers sit at 5050 and above, far
    /// above the map overlays. Every name passed to AddTransformTemplate must be present, or the
    /// indexer throws KeyNotFoundException.
    /// </summary>
    private static Dictionary<string, int> SPRITE_MAP_SORTING_ORDER = new Dictionary<string, int>()
	{
	    { SpriteManager.SPRITE_COLOR_YELLOW, 0 },
	    { SpriteManager.SPRITE_MAP_GRID , 10},
	    { SpriteManager.SPRITE_MAP2_STAIRWELL_SINGLE, 11 },
	    { SpriteManager.SPRITE_MAP_LOS, 12 },
	    { SpriteManager.SPRITE_MAP2_CA_NOT_VALID, 13 },
	    { SpriteManager.SPRITE_MAP2_CA_VALID, 14 },
	    { SpriteManager.SPRITE_MAP_SETUP_AREA, 15 },
	    { SpriteManager.SPRITE_MAP_SETUP_AREA_SELECT, 17 },
	    { SpriteManager.SPRITE_MAP_ROUT_TARGET_HEX, 18 },
	    { SpriteManager.SPRITE_MAP2_VICTORY_LOCATION, 19 },
	    { SpriteManager.SPRITE_MAP2_WA_ADV, 19 },
	    { SpriteManager.SPRITE_MAP2_CREST, 19 },
	    { SpriteManager.SPRITE_MAP2_CREST_DECL, 19 },
	    { SpriteManager.SPRITE_MAP_SELECTION_HEX_OTHER, 20 },
	    { SpriteManager.SPRITE_MAP_SELECTION_HEXVERTEX_OTHER, 21 },
        { SpriteManager.SPRITE_MAP_SELECTION_HEX, 22 },
	    { SpriteManager.SPRITE_MAP_CURSOR_HEX, 23 },
	    { SpriteManager.SPRITE_MAP_CURSOR_HEXSIDE, 24 },
	    { SpriteManager.SPRITE_MAP_SELECTION_HEXSIDE_SELF, 27 },
	    { SpriteManager.SPRITE_MAP_CURSOR_HEXVERTEX, 28 },
	    { SpriteManager.SPRITE_MAP_SELECTION_HEXVERTEX_SELF, 30 },
	    { SpriteManager.SPRITE_MAP_MOVEMENT_PATH, 31 },
	    { SpriteManager.SPRITE_MAP_ROUT_PATH, 32 },
	    { SpriteManager.SPRITE_COLOR_IS_BROKEN, 5050 },
	    { SpriteManager.SPRITE_COLOR_PURPLE, 5051 },
	    { SpriteManager.SPRITE_COLOR_CAN_ROUT, 5053 },
	    { SpriteManager.SPRITE_COLOR_MUST_ROUT, 5054 }
	};
	/// <summary>
	/// Terrain layering from bottom to top: open ground and offboard at 0–1, wood, grain, orchard,
	/// hedge and wall at 5, road and gully at 6, building and bridge at 7. The grid at 10 is drawn
	/// above all terrain.
	/// </summary>
	private static int SPRITE_BUILDING_SORTING_ORDER = 7;
	private static int SPRITE_BRIDGE_SORTING_ORDER = 7;
	private static int SPRITE_ROAD_SORTING_ORDER = 6;
	private static int SPRITE_GULLY_SORTING_ORDER = 6;
	private static int SPRITE_WOOD_SORTING_ORDER = 5;
	private static int SPRITE_GRAIN_SORTING_ORDER = 5;
	private static int SPRITE_ORCHARD_SORTING_ORDER = 5;
	private static int SPRITE_HEDGE_SORTING_ORDER = 5;
	private static int SPRITE_WALL_SORTING_ORDER = 5;
	public static int SPRITE_PARTICLE_SORTING_ORDER = 50;

	/// <summary>
	/// Requires a child transform named CameraAnchor and a Camera somewhere among the children. The
	/// display toggles start with all counters and their names visible and the other modes off.
	/// </summary>
	private void Awake()
	{
		//Get the transform for the camera
		cameraAnchor = this.transform.Find("CameraAnchor");
		mapCamera = GetComponentInChildren<Camera>();
		
		areAllCountersVisible = true;
		areOnlyMovingCountersVisible = false;
		areVictoryConditionLocationsVisible = false;
		isWatchOpponentModeOn = false;
		areCounterNamesVisible = true;
	}

	public void SetMap(Map map_)
	{
		// Must be called before RefreshMap and CenterCamera, which read the map's hexes and
		// dimensions.
		this.map = map_;
	}
	
	/////////////////////////////////////////////////////////////////////////////////////////
	//
	// Utility methods
	//
	/////////////////////////////////////////////////////////////////////////////////////////
	private void LateUpdate()
	{
		// LateUpdate runs after every Update of the frame, so all counter changes made during a
		// frame are drawn in one Show per stack.
		RenderDirtyStacks();
	}
	
	/// <summary>
	/// Rebuilds the whole board for the current map. Old terrain and grid objects are destroyed
	/// first. The cursors and the moving-stack highlight are created only when their fields are
	/// null, so they survive repeated calls. Ends by centring the camera.
	/// </summary>
	public void RefreshMap()
	{
		if(terrainSprites != null)
        {
			foreach (KeyValuePair<int, GameObject> item in terrainSprites)
			{
				Destroy(item.Value);
			}
		}

		if (hexGridSprites != null)
		{			
			foreach (GameObject obj in hexGridSprites)
			{
				Destroy(obj);
			}
		}

        // New collections drop all stack, selection and setup-area bookkeeping. The grid array is
        // sized from the current map, so a map with new dimensions works here.
        dirtyStacks = new List<MapViewStack>();
		terrainSprites = new Dictionary<int, GameObject>();  
		hexGridSprites = new GameObject[map.dimX, map.dimY];

		transformTemplates = new Dictionary<string, Transform>();
		stacksByHex = new Dictionary<Hex, Dictionary<string, MapViewStack>>();
		stacksByCounterID = new Dictionary<int, MapViewStack>();		
		setupAreasShown = new Dictionary<int, SetupArea>();
		selectionAttacker = new SelectionContainerMapView();
		selectionDefender = new SelectionContainerMapView();

        // Each clear runs before its collection is replaced, so the old victory markers and
        // stairwell sprites are destroyed and not left in the scene.
        ClearVictoryConditionLocations();
		victoryConditionLocations = new List<Transform>();

		ClearStairwells();
		stairwells = new Dictionary<int, GameObject>();		
		
		// Reset so that the first pass of the hex loop creates the clipping shape before any
		// RefreshHex call can need it.
		hexPolygonCollider = null;

        //Create sprites for every hex
		foreach (Hex h in map.hexagons)
		{	
			//Create the hex underlay
			hexGridSprites[h.x, h.y] = Instantiate(vM.game.spritePrefab, new Vector3(h.xCenter * Map.SCALE, h.yCenter * Map.SCALE, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
			// The scale fits the sprite's current width to Map.SCALE and then oversizes it. For
			// example, a sprite 2 units wide with Map.SCALE 1 gets factor 0.5 × 1.0175 = 0.50875
			// on both axes.
			SpriteRenderer spriteRenderer = hexGridSprites[h.x, h.y].GetComponent<SpriteRenderer>();
			spriteRenderer.sprite = vM.spriteManager.GetMapSprite(SpriteManager.SPRITE_MAP_GRID);
			spriteRenderer.sortingOrder = SPRITE_MAP_SORTING_ORDER[SpriteManager.SPRITE_MAP_GRID];
			hexGridSprites[h.x, h.y].transform.localScale = new Vector3((Map.SCALE / spriteRenderer.bounds.size.x) * OVERSIZE_SCALE_GRID, (Map.SCALE / spriteRenderer.bounds.size.x) * OVERSIZE_SCALE_GRID, 1);
			hexGridSprites[h.x, h.y].transform.parent = transform;
			hexGridSprites[h.x, h.y].layer = Game.LAYER_MASK_MAP_TERRAIN;
			hexGridSprites[h.x, h.y].name = "Grid "+h.x+","+h.y;

			//Add terrain layers if existing
			if(hexPolygonCollider == null)
            {
				// Created before the first RefreshHex, because AddBuilding places this collider
				// over each building hex to clip the building outline. Its scale is enlarged from
				// the prefab's by Map.HEIGHT_SCALE and a 1.10 factor.
				hexPolygonCollider = Instantiate(hexPolygon);
				hexPolygonCollider2D = hexPolygonCollider.GetComponent<PolygonCollider2D>();
				hexPolygonCollider.transform.localScale = hexPolygonCollider.transform.localScale * Map.HEIGHT_SCALE * 1.10f;
				hexPolygonCollider.transform.parent = transform;
			}
            // Location terrain is drawn first, then hedges and walls on each of the hex's sides.
            RefreshHex(h);
			foreach (HexSide hS in h.hexSides)
			{
				AddHexSide(hS, h);
			}
		}

		//Create prefabs for cursor touching the surface of the board
		if (hexCursor == null)
		{
			// The hex cursor carries a child TextMesh that shows the hovered hex's coordinates.
			// The text's position and size are derived from the cursor's own scale, so the label
			// keeps the same place relative to the cursor.
			GameObject go = Instantiate(vM.game.spritePrefab, new Vector3(0, 0, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
			SpriteRenderer spriteRenderer = go.GetComponent<SpriteRenderer>();
			spriteRenderer.sprite = vM.spriteManager.GetMapSprite(SpriteManager.SPRITE_MAP_CURSOR_HEX);
			spriteRenderer.sortingOrder = SPRITE_MAP_SORTING_ORDER[SpriteManager.SPRITE_MAP_CURSOR_HEX];
			go.layer = Game.LAYER_MASK_MAP_TERRAIN;
			hexCursor = go.transform;
			hexCursor.name = "Cursor Hex";
			hexCursor.localScale = new Vector3((Map.SCALE / spriteRenderer.bounds.size.x) * OVERSIZE_SCALE_CURSOR, (Map.SCALE / spriteRenderer.bounds.size.x) * OVERSIZE_SCALE_CURSOR, 1);
			hexCursor.parent = transform;

            GameObject textGO = Instantiate(cursorTextPrefab, new Vector3(0, 0, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
			textGO.layer = Game.LAYER_MASK_MAP_TERRAIN;
			cursorText = textGO.GetComponent<TextMesh>();
			cursorText.GetComponent<Renderer>().sortingOrder = 10;
			textGO.transform.parent = hexCursor;
			textGO.transform.localPosition = new Vector3(0, hexCursor.localScale.y * 8, 0);
			textGO.transform.localScale = new Vector3(hexCursor.localScale.y * 0.25f, hexCursor.localScale.y * 0.25f, 1);
		}

		if (hexSideCursor == null)
		{
			// The hexside and vertex cursors start hidden; ShowHexSideCursor and
			// ShowHexVertexCursor turn them on.
			GameObject go = Instantiate(vM.game.spritePrefab, new Vector3(0, 0, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
			SpriteRenderer spriteRenderer = go.GetComponent<SpriteRenderer>();
			spriteRenderer.sprite = vM.spriteManager.GetMapSprite(SpriteManager.SPRITE_MAP_CURSOR_HEXSIDE);
			spriteRenderer.sortingOrder = SPRITE_MAP_SORTING_ORDER[SpriteManager.SPRITE_MAP_CURSOR_HEXSIDE];
			go.layer = Game.LAYER_MASK_MAP_TERRAIN;
			hexSideCursor = go.transform;
			hexSideCursor.name = "Cursor HexSide";
			hexSideCursor.localScale = new Vector3((Map.SCALE / spriteRenderer.bounds.size.x) * OVERSIZE_SCALE_CURSOR, (Map.SCALE / spriteRenderer.bounds.size.x) * OVERSIZE_SCALE_CURSOR, 1);
			hexSideCursor.parent = transform;
			hexSideCursor.GetComponent<Renderer>().enabled = false;
		}

		if (hexVertexCursor == null)
		{
			GameObject go = Instantiate(vM.game.spritePrefab, new Vector3(0, 0, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
			SpriteRenderer spriteRenderer = go.GetComponent<SpriteRenderer>();
			spriteRenderer.sprite = vM.spriteManager.GetMapSprite(SpriteManager.SPRITE_MAP_CURSOR_HEXVERTEX);
			spriteRenderer.sortingOrder = SPRITE_MAP_SORTING_ORDER[SpriteManager.SPRITE_MAP_CURSOR_HEXVERTEX];
			go.layer = Game.LAYER_MASK_MAP_TERRAIN;
			hexVertexCursor = go.transform;
			hexVertexCursor.name = "Cursor HexVertex";
			hexVertexCursor.localScale = new Vector3((Map.SCALE / spriteRenderer.bounds.size.x) * OVERSIZE_SCALE_CURSOR, (Map.SCALE / spriteRenderer.bounds.size.x) * OVERSIZE_SCALE_CURSOR, 1);
			hexVertexCursor.parent = transform;
			hexVertexCursor.GetComponent<Renderer>().enabled = false;
		}

		if (counterCursor == null)
		{
			// The counter cursor is a turquoise colour sprite shrunk by SELECTION_COUNTER_SCALE;
			// its base scale is saved for ShowCounterCursor.
			GameObject go = vM.spriteManager.CreateSprite(vM.spriteManager.GetColorSprite(SpriteManager.SPRITE_COLOR_TURQUOISE), 0, Game.LAYER_MASK_MAP_TERRAIN, new Vector3(0, 0, MAPVIEW_Z_POS_MAP));
			counterCursor = go.transform;
			counterCursor.localScale *= SELECTION_COUNTER_SCALE;
			counterCursor.parent = transform;
            counterCursorScale = counterCursor.localScale;
			counterCursor.name = "Cursor Counter";
			counterCursor.GetComponent<Renderer>().enabled = false;
		}

		//Prepare the parameters of this camera map view
		AddTransformTemplate(vM.game.spritePrefab, Game.LAYER_MASK_MAP_TERRAIN, SpriteManager.SPRITE_MAP_SELECTION_HEX, OVERSIZE_SCALE_CURSOR, 0);
		// Each template name may be added only once per transformTemplates instance. Index 0 takes
		// the sprite from GetMapSprite, 1 from GetMap2Sprite. The setup-area, covered-arc and
		// target dictionaries are reset beside the templates they clone from.
		AddTransformTemplate(vM.game.spritePrefab, Game.LAYER_MASK_MAP_TERRAIN, SpriteManager.SPRITE_MAP2_VICTORY_LOCATION, OVERSIZE_SCALE_CURSOR, 1);
		AddTransformTemplate(vM.game.spritePrefab, Game.LAYER_MASK_MAP_TERRAIN, SpriteManager.SPRITE_MAP_SELECTION_HEXSIDE_SELF, OVERSIZE_SCALE_CURSOR, 0);
		AddTransformTemplate(vM.game.spritePrefab, Game.LAYER_MASK_MAP_TERRAIN, SpriteManager.SPRITE_MAP_SELECTION_HEXVERTEX_SELF, OVERSIZE_SCALE_CURSOR, 0);
		setupAreaHexes = new Dictionary<Hex, Transform>();
		AddTransformTemplate(vM.game.spritePrefab, Game.LAYER_MASK_MAP_COUNTER, SpriteManager.SPRITE_MAP_SETUP_AREA, OVERSIZE_SCALE_CURSOR, 0);
		coveredArcWeapons = new Dictionary<Weapon, Transform>();
		AddTransformTemplate(vM.game.spritePrefab, Game.LAYER_MASK_PLAYER_COUNTER, SpriteManager.SPRITE_MAP2_CA_VALID, OVERSIZE_CA, 1);

		routTargetHexes = new Dictionary<Hex, Transform>();
		targetHexes = new Dictionary<Hex, Transform>();
		AddTransformTemplate(vM.game.spritePrefab, Game.LAYER_MASK_MAP_TERRAIN, SpriteManager.SPRITE_MAP_ROUT_TARGET_HEX, OVERSIZE_SCALE_CURSOR, 0);

		if (movingStackHighlight == null)
		{
			// The purple highlight is created with a sorting order from SPRITE_MAP_SORTING_ORDER,
			// on the moving-counter layer, so hiding moving counters through the culling mask also
			// hides it.
			GameObject go = vM.spriteManager.CreateSprite(vM.spriteManager.GetColorSprite(SpriteManager.SPRITE_COLOR_PURPLE), SPRITE_MAP_SORTING_ORDER[SpriteManager.SPRITE_COLOR_PURPLE], Game.LAYER_MASK_PLAYER_COUNTER_MOVING, new Vector3(0, 0, MAPVIEW_Z_POS_MAP));
			movingStackHighlight = go.transform;
			movingStackHighlight.localScale *= MOVINGS_STACK_HIGHLIGHT_SCALE;
			movingStackHighlight.parent = transform;
			movingStackHighlight.name = "Moving Stack Highlight";
			movingStackHighlight.GetComponent<Renderer>().enabled = false;

		    GameObject obj = Instantiate(movingStackMFPrefab, new Vector3(0, 0, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
		    obj.layer = Game.LAYER_MASK_PLAYER_COUNTER_MOVING;
			movingStackMFTemplate = obj.GetComponent<TextMesh>();
            // One above the movement path dots, so the text stays visible over the path.
            movingStackMFTemplate.GetComponent<Renderer>().sortingOrder = SPRITE_MAP_SORTING_ORDER[SpriteManager.SPRITE_MAP_MOVEMENT_PATH] + 1;
            movingStackMFTemplate.name = "MovingStackMF Template";
			obj.transform.localScale = new Vector3(movingStackHighlight.localScale.y * 0.035f, movingStackHighlight.localScale.y * 0.035f, 1);
			obj.transform.parent = transform;
		}
		// This overload does not scale, so the yellow template is scaled right after it is added.
		AddTransformTemplate(vM.spriteManager.GetColorSprite(SpriteManager.SPRITE_COLOR_YELLOW), Game.LAYER_MASK_PLAYER_COUNTER, SpriteManager.SPRITE_COLOR_YELLOW);
		transformTemplates[SpriteManager.SPRITE_COLOR_YELLOW].localScale *= SELECTION_COUNTER_SCALE;
		AddTransformTemplate(vM.game.spritePrefab, Game.LAYER_MASK_MAP_COUNTER, SpriteManager.SPRITE_MAP2_WA_ADV, SCALE_WA, 1);
		AddTransformTemplate(vM.game.spritePrefab, Game.LAYER_MASK_MAP_COUNTER, SpriteManager.SPRITE_MAP2_CREST, SCALE_WA, 1);
		AddTransformTemplate(vM.game.spritePrefab, Game.LAYER_MASK_MAP_COUNTER, SpriteManager.SPRITE_MAP2_CREST_DECL, SCALE_WA, 1);
		AddTransformTemplate(vM.spriteManager.GetColorSprite(SpriteManager.SPRITE_COLOR_MUST_ROUT), Game.LAYER_MASK_PLAYER_COUNTER, SpriteManager.SPRITE_COLOR_MUST_ROUT);
		AddTransformTemplate(vM.spriteManager.GetColorSprite(SpriteManager.SPRITE_COLOR_CAN_ROUT), Game.LAYER_MASK_PLAYER_COUNTER, SpriteManager.SPRITE_COLOR_CAN_ROUT);
		AddTransformTemplate(vM.spriteManager.GetColorSprite(SpriteManager.SPRITE_COLOR_IS_BROKEN), Game.LAYER_MASK_PLAYER_COUNTER, SpriteManager.SPRITE_COLOR_IS_BROKEN);

		movementPathDots = new List<Transform>();
		routPathDots = new List<Transform>();
		AddTransformTemplate(vM.spriteManager.GetMapSprite(SpriteManager.SPRITE_MAP_MOVEMENT_PATH), Game.LAYER_MASK_PLAYER_COUNTER_MOVING, SpriteManager.SPRITE_MAP_MOVEMENT_PATH);

		if (lineOfSights == null)
		{
			lineOfSights = new List<GameObject>();
		}

		// Runs last, after the map is fully built, so the camera sits over the new board.
		CenterCamera();
	}
	
	public void SetHexCursorPosition(Hex h)
	{
		// Moves the cursor to the hex centre in world units. The label shows grid coordinates; for
		// example hex 3,7 reads "(3,7)".
		hexCursor.position = new Vector3(h.xCenter * Map.SCALE, h.yCenter * Map.SCALE, MAPVIEW_Z_POS_MAP);
		cursorText.text = "(" + h.x + "," + h.y + ")";
		hexCursor.GetComponent<Renderer>().enabled = true;
	}
	
	public void HideHexCursorPosition()
	{
		hexCursor.GetComponent<Renderer>().enabled = false;
	}

	public void ShowHexSideCursor(HexSide hS)
	{
		// Placed on the owning hex's centre and turned there. Rotation is reset before Rotate, so
		// turns do not add up across calls. Each direction step adds -60 degrees; direction 2
		// gives -120.
		hexSideCursor.position = new Vector3(hS.hex.xCenter * Map.SCALE, hS.hex.yCenter * Map.SCALE, MAPVIEW_Z_POS_MAP);
		hexSideCursor.rotation = Quaternion.identity;
		hexSideCursor.Rotate(Vector3.forward, (int)hS.direction * -60f);
		hexSideCursor.GetComponent<Renderer>().enabled = true;
	}

	public void HideHexSideCursor()
	{
		hexSideCursor.GetComponent<Renderer>().enabled = false;
	}

	public void ShowHexVertexCursor(HexVertex hV)
	{
		hexVertexCursor.position = new Vector3(hV.hex.xCenter * Map.SCALE, hV.hex.yCenter * Map.SCALE, MAPVIEW_Z_POS_MAP);
		hexVertexCursor.rotation = Quaternion.identity;
		hexVertexCursor.Rotate(Vector3.forward, (int)hV.direction * -60f);
		hexVertexCursor.GetComponent<Renderer>().enabled = true;
	}

	public void HideHexVertexCursor()
	{
		hexVertexCursor.GetComponent<Renderer>().enabled = false;
	}

	public void ShowCounterCursor(Counter c)
	{
	    // Placed at the counter's own position within its hex instead of at the hex centre, so the
	    // cursor sits under that one counter of a stack.
	    Vector2 posInHex = c.GetPositionInHex();

        counterCursor.position = new Vector3(posInHex.x * Map.SCALE, posInHex.y * Map.SCALE, MAPVIEW_Z_POS_MAP);
        Renderer renderer = counterCursor.GetComponent<Renderer>();
        renderer.enabled = true;
	    // Five below the counter's sorting order, so the cursor is drawn just beneath the counter
	    // it marks.
	    renderer.sortingOrder = c.GetSorting() - 5;

        // Snipers and guns get the larger cursor scale (1.15); all other counters get 0.95. Both
        // start from the saved base scale.
        if (c.Is(typeof(Sniper)) || c.Is(typeof(Gun))) {
            counterCursor.localScale = counterCursorScale * COUNTER_CURSOR_SCALE;
		}
		else
		{
            counterCursor.localScale = counterCursorScale * COUNTER_CURSOR_SCALE_SMALL;
		}

	}

	public void HideCounterCursor()
	{
		counterCursor.GetComponent<Renderer>().enabled = false;
	}

	public void ShowHighlightReportButton()
	{
    }

	public void HideHighlightReportButton()
	{
    }
	
	public void SelectSourceHex(Hex h, string actor)
	{
		// True only during the setup phase of a scenario.
		bool isInSetupMode = (vM.game.ww2t.ww2tmode == WW2TMode.Scenario && vM.game.ww2t.scenario.phaseName == Scenario.PHASE_NAME_SETUP) ? true : false;

		// Engine actions count as attacker selections. Each branch first checks with the selection
		// model that the hex really belongs to that side, so calls for hexes the model does not
		// hold draw nothing.
		if ((actor == WW2T.ACTOR_ENGINE || 
			actor == vM.game.ww2t.scenario.attacker) &&
			vM.game.ww2t.selection.IsAttackerHex(h))
		{
			// The mySelection flag is true when the local GUI player is the side that made the
			// selection; for attacker selections the engine counts as the local side as well.
			SelectHexInternal(h, selectionAttacker, vM.game.ww2t.guiActor == WW2T.ACTOR_ENGINE || vM.game.ww2t.guiActor == vM.game.ww2t.scenario.attacker, isInSetupMode);
		}
		else if (actor == vM.game.ww2t.scenario.defender && vM.game.ww2t.selection.IsDefenderHex(h))
		{
			SelectHexInternal(h, selectionDefender, vM.game.ww2t.guiActor == vM.game.ww2t.scenario.defender, isInSetupMode);
		}
	}

	private void SelectHexInternal(Hex h, SelectionContainerMapView selectionContainer, bool mySelection, bool isInSetupMode)
	{
		// Outside setup, both sides' selections are drawn; during setup only the local player's
		// own selections are shown.
		if (!isInSetupMode || (isInSetupMode && mySelection))
		{
			Transform tH = Instantiate<GameObject>(transformTemplates[SpriteManager.SPRITE_MAP_SELECTION_HEX].gameObject).transform;
			tH.name = "Hex Selection "+h.x+","+h.y;
			tH.GetComponent<Renderer>().enabled = true;
			SpriteRenderer spriteRenderer = tH.GetComponent<SpriteRenderer>();

			// Own selections use the normal order. The opponent's are drawn green at a lower
			// order, and the camera may follow them.
			if (mySelection) {
				spriteRenderer.sortingOrder = SPRITE_MAP_SORTING_ORDER[SpriteManager.SPRITE_MAP_SELECTION_HEX];
			} else {
				spriteRenderer.sortingOrder = SPRITE_MAP_SORTING_ORDER[SpriteManager.SPRITE_MAP_SELECTION_HEX_OTHER];				
				spriteRenderer.color = Color.green;				
	            FollowOpponent(h.worldPos);
			}

			tH.parent = transform;
			tH.localScale = transformTemplates[SpriteManager.SPRITE_MAP_SELECTION_HEX].localScale;
			tH.position = new Vector3(h.worldPos.x, h.worldPos.y, MAPVIEW_Z_POS_HEX_SELECTION);
			// Throws if this hex is already in the container, so a hex must be deselected before
			// it is selected again.
			selectionContainer.hexes.Add(h, tH);

			// Hexside and vertex colliders are built only for own selections, and only when the
			// GUI actor is the engine or the scenario's current actor. Only then can hexsides and
			// vertices of this hex be picked.
			if (mySelection) {
				if (vM.game.ww2t.guiActor == WW2T.ACTOR_ENGINE || 
					vM.game.ww2t.guiActor == vM.game.ww2t.scenario.actor)
				{
				 	CreateSelectedHexColliders(h, selectionContainer);
				}
			}
		}
	}

	/// <summary>
	/// Destroying the hex selection sprite also destroys its child colliders and any hexside or
	/// vertex sprites parented under it. Their dictionary entries stay behind until their own
	/// Deselect call.
	/// </summary>
	public void DeselectSourceHex(Hex h, string actor)
	{
        if ((actor == WW2T.ACTOR_ENGINE ||
            actor == vM.game.ww2t.scenario.attacker) &&
            selectionAttacker.hexes.ContainsKey(h))
        {
            Destroy(selectionAttacker.hexes[h].gameObject);
            selectionAttacker.hexes.Remove(h);
        }
        else if (actor == vM.game.ww2t.scenario.defender && selectionDefender.hexes.ContainsKey(h))
        {
            Destroy(selectionDefender.hexes[h].gameObject);
            selectionDefender.hexes.Remove(h);
        }
	}
	
	public void DeselectTargetHex()
	{
		transformTemplates[SpriteManager.SPRITE_MAP_ROUT_TARGET_HEX].GetComponent<Renderer>().enabled = false;
	}
	
	private void CreateSelectedHexColliders(Hex h, SelectionContainerMapView selectionContainer)
	{
		// Six passes, one per direction index 0–5. Each builds a hexside collider and a vertex
		// collider at the hex centre, turned by j × -60 degrees; for example j = 3 turns by -180.
		for (int j = 0; j < 6; j++)
		{
			GameObject terrainObject = Instantiate(hexSidePrefab, new Vector3(h.worldPos.x, h.worldPos.y, MAPVIEW_Z_POS_HEX_SELECTION), Quaternion.identity) as GameObject;
			TerrainLinecastIdentifier t = terrainObject.AddComponent<TerrainLinecastIdentifier>();
			t.Configure(h.GetLocation(), h.GetHexSideByDirection((Direction)j));
			terrainObject.transform.Rotate(Vector3.forward, j * -60);
			terrainObject.transform.parent = selectionContainer.hexes[h];
			// Unit local scale after parenting, so each collider takes the selection sprite's
			// scale.
			terrainObject.transform.localScale = Vector3.one;
			terrainObject.layer = Game.LAYER_MASK_MAP_COLLIDER;
			terrainObject.name = "HexSide Collider " + (Direction)j;

			terrainObject = Instantiate(hexVertexPrefab, new Vector3(h.worldPos.x, h.worldPos.y, MAPVIEW_Z_POS_HEX_SELECTION), Quaternion.identity) as GameObject;
			t = terrainObject.AddComponent<TerrainLinecastIdentifier>();
			t.Configure(h.GetLocation(), h.GetHexVertexByIndex(j));
			terrainObject.transform.Rotate(Vector3.forward, j * -60);
			terrainObject.transform.parent = selectionContainer.hexes[h];
			terrainObject.transform.localScale = Vector3.one;
			terrainObject.layer = Game.LAYER_MASK_MAP_COLLIDER;
			terrainObject.name = "HexVertex Collider " + (Direction)j;
		}
	}

    public void SelectHexSide(HexSide hS, string actor)
	{
		// Same routing as SelectSourceHex: engine or attacker to the attacker container, defender
		// to the defender container, each confirmed by the selection model.
		bool isInSetupMode = (vM.game.ww2t.ww2tmode == WW2TMode.Scenario && vM.game.ww2t.scenario.phaseName == Scenario.PHASE_NAME_SETUP) ? true : false;

        if ((actor == WW2T.ACTOR_ENGINE ||
            actor == vM.game.ww2t.scenario.attacker) &&
            vM.game.ww2t.selection.IsAttackerHexSide(hS))
        {
            SelectHexSideInternal(hS, selectionAttacker, vM.game.ww2t.guiActor == WW2T.ACTOR_ENGINE || vM.game.ww2t.guiActor == vM.game.ww2t.scenario.attacker, isInSetupMode);
        }
        else if (actor == vM.game.ww2t.scenario.defender && vM.game.ww2t.selection.IsDefenderHexSide(hS))
        {
            SelectHexSideInternal(hS, selectionDefender, vM.game.ww2t.guiActor == vM.game.ww2t.scenario.defender, isInSetupMode);
        }
	}

	private void SelectHexSideInternal(HexSide hS, SelectionContainerMapView selectionContainer, bool mySelection, bool isInSetupMode)
	{
		if (!isInSetupMode || (isInSetupMode && mySelection))
		{	
	        // Requires the hex to be selected in the same container already, because the sprite is
	        // parented under that hex's selection sprite; otherwise the lookup throws
	        // KeyNotFoundException.
	        Transform tHS = Instantiate<GameObject>(transformTemplates[SpriteManager.SPRITE_MAP_SELECTION_HEXSIDE_SELF].gameObject).transform;
	        tHS.name = "HexSide Selection " + hS.direction;
	        tHS.GetComponent<Renderer>().enabled = true;
			SpriteRenderer spriteRenderer = tHS.GetComponent<SpriteRenderer>();
			
	        // The opponent's hexside selections are tinted grey; own ones keep the sprite's
	        // colour.
	        if (!mySelection) {
				spriteRenderer.color = Color.grey;
	        }

			tHS.Rotate(Vector3.forward, (int)hS.direction * -60f);
	        tHS.position = new Vector3(hS.hex.worldPos.x, hS.hex.worldPos.y, MAPVIEW_Z_POS_MAP);
	        tHS.parent = selectionContainer.hexes[hS.hex];
			tHS.localScale = Vector3.one;
	        selectionContainer.hexSides.Add(hS, tHS);
	    }
	}
	
	public void DeselectHexSide(HexSide hS, string actor)
	{
        if ((actor == WW2T.ACTOR_ENGINE ||
            actor == vM.game.ww2t.scenario.attacker) &&
            selectionAttacker.hexSides.ContainsKey(hS))
        {
            // The null check is needed because deselecting the hex may already have destroyed this
            // child sprite, and Unity's == reports destroyed objects as null.
            if (selectionAttacker.hexSides[hS] != null) Destroy(selectionAttacker.hexSides[hS].gameObject);
            selectionAttacker.hexSides.Remove(hS);
	    }
        else if (actor == vM.game.ww2t.scenario.defender && selectionDefender.hexSides.ContainsKey(hS))
        {
            if (selectionDefender.hexSides[hS] != null) Destroy(selectionDefender.hexSides[hS].gameObject);
            selectionDefender.hexSides.Remove(hS);
        }
	}
	
	public void SelectHexVertex(HexVertex hV, string actor)
	{
        if ((actor == WW2T.ACTOR_ENGINE ||
            actor == vM.game.ww2t.scenario.attacker) &&
            vM.game.ww2t.selection.IsAttackerHexVertex(hV)) //Really confirm that this is selectable
        {
            SelectHexVertexInternal(hV, selectionAttacker, vM.game.ww2t.guiActor == WW2T.ACTOR_ENGINE || vM.game.ww2t.guiActor == vM.game.ww2t.scenario.attacker);
        }
        else if (actor == vM.game.ww2t.scenario.defender && vM.game.ww2t.selection.IsDefenderHexVertex(hV)) //Really confirm that this is selectable
        {
            SelectHexVertexInternal(hV, selectionDefender, vM.game.ww2t.guiActor == vM.game.ww2t.scenario.defender);
        }
	}

	private void SelectHexVertexInternal(HexVertex hV, SelectionContainerMapView selectionContainer, bool mySelection)
	{
		bool isInSetupMode = (vM.game.ww2t.ww2tmode == WW2TMode.Scenario && vM.game.ww2t.scenario.phaseName == Scenario.PHASE_NAME_SETUP) ? true : false;
		// Computes the setup state itself, unlike the hex and hexside versions, and skips the
		// opponent's vertex selections during setup.
		if (isInSetupMode && !mySelection)
		{
			return;
		}
	    Transform tHS = Instantiate<GameObject>(transformTemplates[SpriteManager.SPRITE_MAP_SELECTION_HEXVERTEX_SELF].gameObject).transform;
	    tHS.name = "HexVertex Selection " + hV.direction;
	    tHS.GetComponent<Renderer>().enabled = true;
		SpriteRenderer spriteRenderer = tHS.GetComponent<SpriteRenderer>();

	    if (!mySelection) {
			spriteRenderer.color = Color.grey;
	    }

		tHS.Rotate(Vector3.forward, (int)hV.direction * -60f);
        tHS.position = new Vector3(hV.hex.worldPos.x, hV.hex.worldPos.y, MAPVIEW_Z_POS_MAP);
        // Like hexside selections, the vertex sprite hangs under the hex's selection sprite, so
        // the hex must already be selected in this container.
        tHS.parent = selectionContainer.hexes[hV.hex];
		tHS.localScale = Vector3.one;
	    selectionContainer.hexVertices.Add(hV, tHS);
	}

	public void DeselectHexVertex(HexVertex hV, string actor)
	{
        if ((actor == WW2T.ACTOR_ENGINE ||
            actor == vM.game.ww2t.scenario.attacker) &&
            selectionAttacker.hexVertices.ContainsKey(hV))
        {
            // Null check for the same reason as with hexsides: the parent hex's deselection may
            // already have destroyed this sprite.
            if (selectionAttacker.hexVertices[hV] != null) Destroy(selectionAttacker.hexVertices[hV].gameObject);
            selectionAttacker.hexVertices.Remove(hV);
		}
        else if (actor == vM.game.ww2t.scenario.defender && selectionDefender.hexVertices.ContainsKey(hV))
        {
            if (selectionDefender.hexVertices[hV] != null) Destroy(selectionDefender.hexVertices[hV].gameObject);
            selectionDefender.hexVertices.Remove(hV);
        }
	}

	public void HideCounter(Counter c)
	{
		// HideCounter and RefreshCounter both go through ShowHideCounter; hiding still removes the
		// counter from its old stack and queues that stack for redraw.
		ShowHideCounter(c, false);
	}

	public void RefreshCounter(Counter c)
	{
		ShowHideCounter(c, true);
	}

	/// <summary>
	/// Moves a counter's entry from its old stack to the stack for its current hex and owner, then
	/// queues both stacks for the next LateUpdate. When the counter ends up hidden it is only
	/// removed, so the same method serves moves, refreshes and hides.
	/// </summary>
	public void ShowHideCounter(Counter c, bool isShown = true)
	{
		//Check is hidden counter
		if (vM.game.ww2t.scenario.GetCounterByID(c.id) == null || c.isRemoved)
		{
			// A counter unknown to the scenario, or flagged as removed, is never shown whatever
			// isShown was.
			isShown = false;
		}

		MapViewStack oldMapViewStack, newMapViewStack;
		if (c.Is(typeof(PlayerCounter)))
		{
			PlayerCounter pC = (PlayerCounter)c;
			if (c.Is(typeof(Unit)))
			{	
				Unit u = (Unit) c;
				// A hidden unit is not shown to the other player; its owner still sees it.
				if (u.owner != vM.game.ww2t.guiActor && u.IsHidden())
				{
					isShown = false;
				}
			}
			else if (c.Is(typeof(Weapon)))
			{
				Weapon w = (Weapon) c;

				// A weapon held by hidden infantry is hidden from the other player as well.
				if (w.isPossessed && w.isPossessedByInfantry != null &&
					(w.isPossessedByInfantry.owner != vM.game.ww2t.guiActor && w.isPossessedByInfantry.IsHidden()))
				{
					isShown = false;
				} 
				else if (w.HasCoveredArc() && 
					(((w.isSelectedByAttacker && vM.game.ww2t.guiActor == vM.game.ww2t.scenario.attacker) || (w.isSelectedByDefender && vM.game.ww2t.guiActor == vM.game.ww2t.scenario.defender))))
				{
					// A covered-arc weapon that the local side has selected gets its arc drawn
					// again, so the arc follows the weapon's latest state.
					ShowCoveredArc(vM.game.ww2t.guiActor, w.coveredArc);
				}
			}

			// Player counters are filed under their owner's stack, all other counters under the
			// engine stack.
			oldMapViewStack = GetStackByCounterID(pC.id);
			if (oldMapViewStack != null)
			{
				oldMapViewStack.RemoveCounter(pC);
				stacksByCounterID.Remove(pC.id);
			}
			newMapViewStack = GetStackByHex(pC.location.hex, pC.owner);
		}
		else
		{
			oldMapViewStack = GetStackByCounterID(c.id);
			if (oldMapViewStack != null)
			{
				oldMapViewStack.RemoveCounter(c);
				stacksByCounterID.Remove(c.id);
			}
			newMapViewStack = GetStackByHex(c.location.hex, WW2T.ACTOR_ENGINE);
		}

		// The old stack is queued only if it reports itself dirty after the removal.
		if (oldMapViewStack != null && oldMapViewStack.isDirty && !dirtyStacks.Contains(oldMapViewStack))
		{
			dirtyStacks.Add(oldMapViewStack);
		}

		if (isShown)
		{
			newMapViewStack.AddCounter(c);
			// Throws if the id is already listed, which cannot happen here because the old entry
			// was removed above.
			stacksByCounterID.Add(c.id, newMapViewStack);
		}

		// newMapViewStack is never null: GetStackByHex creates it when missing.
		if (newMapViewStack.isDirty && !dirtyStacks.Contains(newMapViewStack))
		{
			dirtyStacks.Add(newMapViewStack);
		}	
	}

	/// <summary>
	/// Creates the per-hex dictionary and the owner's stack on first use, so it always returns a
	/// stack; for example a new hex reached by the defender gets a dictionary holding one defender
	/// stack.
	/// </summary>
	private MapViewStack GetStackByHex(Hex h, string owner)
	{
		if (!stacksByHex.ContainsKey(h))
		{
			Dictionary<string, MapViewStack> stack = new Dictionary<string, MapViewStack>
			{
				{ owner, new MapViewStack(this, vM, owner) }
			};
			stacksByHex.Add(h, stack);
		}
		else if (!stacksByHex[h].ContainsKey(owner))
		{
			stacksByHex[h].Add(owner, new MapViewStack(this, vM, owner));
		}

		return stacksByHex[h][owner];
	}

	private MapViewStack GetStackByCounterID(int counterID)
	{
		// Returns null for a counter that is not on any stack, which callers take to mean there is
		// nothing to remove.
		MapViewStack stack = null;
		if (stacksByCounterID.ContainsKey(counterID))
		{
			stack = stacksByCounterID[counterID];
		}

		return stack;
	}

	public void SelectCounter(PlayerCounter pC, string actor)
	{
		// The stack is found from the counter's current hex and owner. If the counter was never
		// shown there, only the covered-arc part below runs.
		MapViewStack mapViewStack = GetStackByHex(pC.location.hex, pC.owner);
		if (mapViewStack.ContainsCounter(pC))
		{
			mapViewStack.SelectCounter(pC, actor);		
		}

		if (mapViewStack.isDirty && !dirtyStacks.Contains(mapViewStack))
		{
            dirtyStacks.Add(mapViewStack);
		}

		// A weapon's covered arc is shown only when the selecting side is the local GUI player.
		if (pC.Is(typeof(Weapon)))
		{
			Weapon w = (Weapon) pC;
			if (w.HasCoveredArc() && actor == vM.game.ww2t.guiActor)
			{
				ShowCoveredArc(actor, w.coveredArc);
			}
		}
	}
	
	public void DeselectCounter(PlayerCounter pC, string actor)
	{
		MapViewStack mapViewStack = GetStackByHex(pC.location.hex, pC.owner);
		if (mapViewStack.ContainsCounter(pC))
		{
			mapViewStack.DeselectCounter(pC, actor);
		}

		if (mapViewStack.isDirty && !dirtyStacks.Contains(mapViewStack))
		{
			dirtyStacks.Add(mapViewStack);
		}

		if (pC.Is(typeof(Weapon)))
		{
			Weapon w = (Weapon) pC;
			if (w.HasCoveredArc() && actor == vM.game.ww2t.guiActor)
			{
				// The last argument false means the arc is hidden only if the local side no longer
				// has the weapon selected.
				HideCoveredArc(actor, w.coveredArc, false);
			}
		}
	}

	public void SelectSetupArea(SetupArea sA, string actor)
	{
		if (actor == vM.game.ww2t.guiActor)
		{
			// An area already shown is hidden first, so it can be redrawn with the select sprite
			// and setupAreasShown.Add does not throw on the id.
			if (setupAreasShown.ContainsKey(sA.id))
			{
				HideSetupArea(sA);
			}
			ShowSetupArea(sA, true);
		}
	}

	public void DeselectSetupArea(SetupArea sA, string actor)
	{
		if (actor == vM.game.ww2t.guiActor)
		{
			HideSetupArea(sA);
		}
	}

	public void ShowHideSetupArea(int setupAreaID)
	{
		// Toggles an area between shown and hidden by id. The lookup result is cast to SetupArea,
		// and a null result is ignored by both Show and Hide.
		SetupArea sA = (SetupArea)vM.game.ww2t.scenario.GetCounterByID(setupAreaID);
		if (setupAreasShown.ContainsKey(setupAreaID))
		{
			HideSetupArea(sA);			
		}
		else
		{
			ShowSetupArea(sA);
		}
	}

	/// <summary>
	/// Marks the area's hexes by cloning the setup-area template. The template's sprite is set
	/// before cloning, so isSelect decides which sprite the new highlights get. Hexes that already
	/// have a highlight keep it.
	/// </summary>
	private void ShowSetupArea(SetupArea sA, bool isSelect = false)
	{
		if (sA != null)
		{
			// Refresh is called on the area before its id is recorded and its hexes are drawn.
			sA.Refresh();
			setupAreasShown.Add(sA.id, sA);
			if (isSelect)
			{
				transformTemplates[SpriteManager.SPRITE_MAP_SETUP_AREA].GetComponent<SpriteRenderer>().sprite = vM.spriteManager.GetMapSprite(SpriteManager.SPRITE_MAP_SETUP_AREA_SELECT);
			}
			else
			{
				transformTemplates[SpriteManager.SPRITE_MAP_SETUP_AREA].GetComponent<SpriteRenderer>().sprite = vM.spriteManager.GetMapSprite(SpriteManager.SPRITE_MAP_SETUP_AREA);
			}
			foreach (Hex h in sA.hexes)
			{
				if (!setupAreaHexes.ContainsKey(h))
				{
					setupAreaHexes.Add(h, CreateHexHighlight(h));
				}
			}
		}
	}

	private void HideSetupArea(SetupArea sA)
	{
		if (sA != null)
		{
			// HideDuringSetup is called on the area first; then every highlight on the area's
			// hexes is destroyed.
			sA.HideDuringSetup();
			setupAreasShown.Remove(sA.id);
			foreach (Hex h in sA.hexes)
			{
				if (setupAreaHexes.ContainsKey(h))
				{
					Destroy(setupAreaHexes[h].gameObject);
					setupAreaHexes.Remove(h);
				}
			}
		}
	}

	/// <summary>
	/// Draws the arc only while the weapon is selected by the side that is the local GUI player.
	/// Any existing arc sprite for the weapon is removed first. The template's sprite is set to
	/// valid or not valid before cloning.
	/// </summary>
	public void ShowCoveredArc(string actor, CoveredArc cA)
	{
		if (((cA.weapon.isSelectedByAttacker && vM.game.ww2t.guiActor == vM.game.ww2t.scenario.attacker) || (cA.weapon.isSelectedByDefender && vM.game.ww2t.guiActor == vM.game.ww2t.scenario.defender)))
		{
			if (coveredArcWeapons.ContainsKey(cA.weapon))
			{
				HideCoveredArc(actor, cA, true);
			}

			if (cA.isValid)
			{				
				transformTemplates[SpriteManager.SPRITE_MAP2_CA_VALID].GetComponent<SpriteRenderer>().sprite = vM.spriteManager.GetMap2Sprite(SpriteManager.SPRITE_MAP2_CA_VALID);			
			} 
			else 
			{
				transformTemplates[SpriteManager.SPRITE_MAP2_CA_VALID].GetComponent<SpriteRenderer>().sprite = vM.spriteManager.GetMap2Sprite(SpriteManager.SPRITE_MAP2_CA_NOT_VALID);			
            }

			coveredArcWeapons.Add(cA.weapon, CreateCoveredArc(cA));
		}
	}

	public void HideCoveredArc(string actor, CoveredArc cA, bool doHideAnyway)
	{
		// doHideAnyway forces removal. Otherwise the arc is removed only when the local side's
		// selection flag on the weapon is false.
		if (doHideAnyway || 
			(!cA.weapon.isSelectedByAttacker && vM.game.ww2t.guiActor == vM.game.ww2t.scenario.attacker) 
				|| 
			(!cA.weapon.isSelectedByDefender && vM.game.ww2t.guiActor == vM.game.ww2t.scenario.defender))
		{
			if (cA != null && coveredArcWeapons.ContainsKey(cA.weapon))
			{
				Destroy(coveredArcWeapons[cA.weapon].gameObject);
				coveredArcWeapons.Remove(cA.weapon);
			}
		}
	}

	public void HideTurnCoveredArc(string actor, CoveredArc cA)
	{
		// Removes the arc while the weapon is still selected by the local side; for example the
		// attacker's own selected weapon loses its arc.
		if (cA.weapon.isSelectedByAttacker && vM.game.ww2t.guiActor == vM.game.ww2t.scenario.attacker || 
			cA.weapon.isSelectedByDefender && vM.game.ww2t.guiActor == vM.game.ww2t.scenario.defender)
		{
			if (cA != null && coveredArcWeapons.ContainsKey(cA.weapon))
			{
				Destroy(coveredArcWeapons[cA.weapon].gameObject);
				coveredArcWeapons.Remove(cA.weapon);
			}
		}
	}

	/// <summary>
	/// Redraws every location of the hex in turn.
	/// </summary>
	public void RefreshHex(Hex h)
	{
	    foreach (Location l in h.locations)
	    {
        	RefreshLocation(l);
	    }
	}

	public void RefreshLocation(Location l)
	{
        // Each branch removes the terrain's sprite and then adds a new one, so a change such as
        // rubble is redrawn from the current state. Terrain types that match none of these
        // branches are left untouched.
        if (l.terrain.Is(typeof(OpenGround))) {
            OpenGround oG = (OpenGround)l.terrain;
            RemoveTerrain(oG);
            AddOpenGround(l, oG);
    	} else if (l.terrain.Is(typeof(Offboard))) {
            Offboard oB = (Offboard)l.terrain;
            RemoveTerrain(oB);
            AddOffboard(l, oB);
		} else if (l.terrain.Is(typeof(Bridge))) {
            Bridge b = (Bridge)l.terrain;
            RemoveTerrain(b);
            AddBridge(l, b);
        } else if (l.terrain.Is(typeof(Road))) {
            Road r = (Road)l.terrain;
            RemoveTerrain(r);
            AddRoad(l, r);
        } else if (l.terrain.Is(typeof(Gully))) {
            Gully g = (Gully)l.terrain;
            RemoveTerrain(g);
            AddGully(l, g);
        } else if (l.terrain.Is(typeof(Building))) {
            Building b = (Building)l.terrain;
            // A building is one sprite for all its hexes. When the sprite exists, stairwells on
            // all its locations are removed before the building is rebuilt, because AddBuilding
            // creates them again and stairwells.Add would throw on a repeated id.
            if (terrainSprites.ContainsKey(b.terrainID)) 
            {
                foreach (Location location in b.locations)
                {
                    RemoveStairwell(location);
                }
                RemoveTerrain(b);
                AddBuilding(l, b);
            }
            else
            {
                AddBuilding(l, b);
            }
        } else if (l.terrain.Is(typeof(Wood))) {
            Wood w = (Wood)l.terrain;
            RemoveTerrain(w);
            AddWood(l, w);
        } else if (l.terrain.Is(typeof(Orchard))) {
            Orchard o = (Orchard)l.terrain;
            RemoveTerrain(o);
            AddOrchard(l, o);
        } else if (l.terrain.Is(typeof(Grain))) {
            Grain g = (Grain)l.terrain;
            RemoveTerrain(g);
            AddGrain(l, g);
		}
	}

    public void AddHexSide(HexSide hS, Hex h)
    {
        // Hedges and walls are drawn only from the hex that contains their locationID, so a side
        // that the other hex also lists does not add a second sprite.
        if (hS.terrain.Is(typeof(Hedge))) {
            Hedge he = (Hedge)hS.terrain;
            if (h.ContainsLocation(he.locationID)) 
            {
                AddHedge(hS, he);
            }
        } else if (hS.terrain.Is(typeof(Wall))) {
            Wall w = (Wall)hS.terrain;
            if (h.ContainsLocation(w.locationID)) 
            {
                AddWall(hS, w);
            }
        }
    }

    public void RefreshHexRoutTarget(Hex h)
    {
        // Brings the rout-target highlight in line with h.isTarget: it is added when missing and
        // removed when no longer a target. Calling it again changes nothing.
        if (!h.isTarget && routTargetHexes.ContainsKey(h))
        {
            Destroy(routTargetHexes[h].gameObject);
            routTargetHexes.Remove(h);
        }
        else if (h.isTarget && !routTargetHexes.ContainsKey(h))
        {
            Transform tRTH = Instantiate<GameObject>(transformTemplates[SpriteManager.SPRITE_MAP_ROUT_TARGET_HEX].gameObject).transform;
            tRTH.name = "Target Hex " + h.x + "," + h.y;
            tRTH.GetComponent<Renderer>().enabled = true;
            tRTH.parent = transform;
            tRTH.localScale = transformTemplates[SpriteManager.SPRITE_MAP_ROUT_TARGET_HEX].localScale;
            tRTH.position = new Vector3(h.xCenter * Map.SCALE, h.yCenter * Map.SCALE, MAPVIEW_Z_POS_MAP);
            routTargetHexes.Add(h, tRTH);
        }
    }
    
    public void RefreshTarget(Hex h)
    {
        if (!h.isTarget && targetHexes.ContainsKey(h))
        {
            Destroy(targetHexes[h].gameObject);
            targetHexes.Remove(h);
        }
        else if (h.isTarget && !targetHexes.ContainsKey(h))
        {
            // Same as RefreshHexRoutTarget, but it clones the setup-area template and keeps the
            // result in targetHexes.
            Transform tRTH = Instantiate<GameObject>(transformTemplates[SpriteManager.SPRITE_MAP_SETUP_AREA].gameObject).transform;
            tRTH.name = "Target Hex " + h.x + "," + h.y;
            tRTH.GetComponent<Renderer>().enabled = true;
            tRTH.parent = transform;
            tRTH.localScale = transformTemplates[SpriteManager.SPRITE_MAP_SETUP_AREA].localScale;
            tRTH.position = new Vector3(h.xCenter * Map.SCALE, h.yCenter * Map.SCALE, MAPVIEW_Z_POS_MAP);
            targetHexes.Add(h, tRTH);
        }
    }

    public void RefreshRoutPaths(Dictionary<int, List<Location>> paths)
    {
        // Rout paths are always redrawn from scratch; each dictionary value is one path of
        // locations.
        ClearPathDots(routPathDots);
        bool isFirst;
        foreach (KeyValuePair<int, List<Location>> item in paths)
        {
            // Resetting isFirst for each path keeps the first hex of a path from being joined to
            // the last dot of the previous path.
            isFirst = true;
            foreach (Location l in item.Value)
            {
                Hex h = l.hex;
                Vector3 v3Center = new Vector3(h.worldPos.x, h.worldPos.y, MAPVIEW_Z_POS_MAP);

                if (!isFirst)
                {
                    // After the first hex, a dot is placed halfway between the previous dot and
                    // this hex's centre. For example, a path of 3 hexes gives 5 dots: centre,
                    // midpoint, centre, midpoint, centre.
                    Vector3 v3Between = Vector3.Lerp(routPathDots[routPathDots.Count-1].position, v3Center, 0.5f);
                    AddPathDot(v3Between, "Hex Side " + h.x + "," + h.y, vM.spriteManager.GetMapSprite(SpriteManager.SPRITE_MAP_ROUT_PATH), routPathDots);
                }

                AddPathDot(v3Center, h.x + "," + h.y, vM.spriteManager.GetMapSprite(SpriteManager.SPRITE_MAP_ROUT_PATH), routPathDots);

                isFirst = false;
            }
        }
    }

	public void ShowMovingStackPath(MovingStack mS)
	{
		// With no units the path is cleared instead. Otherwise the highlight is placed on the
		// first unit, and the path is redrawn from scratch.
		if (mS.GetUnits().Count > 0)
		{
            Vector2 posInHex = mS.GetUnits()[0].GetPositionInHex();

			movingStackHighlight.position = new Vector3(posInHex.x * Map.SCALE, posInHex.y * Map.SCALE, MAPVIEW_Z_POS_MAP);
			movingStackHighlight.GetComponent<Renderer>().enabled = true;
			ClearPathDots(movementPathDots);
			int i = 0;

			foreach (Location l in mS.GetPath())
			{
                // i is the index of this location in the path, used to ask for the hexsides or
                // vertex bypassed at that step.
                List<HexSide> bypassedHexSides = mS.GetBypassedHexSides(i);
                int bypassedHexVertex = mS.GetBypassedHexVertex(i);
				// Hexside bypass: the path curves around the hex near its sides instead of
				// entering the centre. This branch, like the vertex branch, reads the last dot, so
				// an earlier location must already have placed one.
				if (bypassedHexSides.Count > 0)
				{
					float deg;
					Vector3 v3BypassEnd = Vector3.zero;
					bool isFirst = true;
					foreach (HexSide hS in bypassedHexSides)
					{
						Vector3 v3Center = new Vector3(l.hex.worldPos.x, l.hex.worldPos.y, MAPVIEW_Z_POS_MAP);
						// A point 0.4 × Map.SCALE straight above the hex centre, rotated around
						// the centre to reach each side.
						Vector3 v3Additional = new Vector3(l.hex.worldPos.x, l.hex.worldPos.y + Map.SCALE * 0.4f, MAPVIEW_Z_POS_MAP);

						// Start angle is the side's -60-degree step plus 30 degrees times the
						// last-bypass direction; the end angle below uses minus 30. For example,
						// side 1 with direction 1 runs from -30 to -90 degrees, and a direction of
						// -1 reverses the sweep.
						deg = (int)hS.direction * -60f + 30f * mS.GetDirectionOfLastBypass();
						Vector3 v3BypassStart = RotatePointAroundPivot(v3Additional, v3Center, deg);

						if (isFirst)
						{
							// Only before the first bypassed side, one connecting dot is placed
							// halfway between the previous dot and the arc's start.
							Vector3 v3Between = Vector3.Lerp(movementPathDots[movementPathDots.Count - 1].position, v3BypassStart, 0.5f);
							AddPathDot(v3Between, "Connecting " + l.hex.x + "," + l.hex.y, vM.spriteManager.GetMapSprite(SpriteManager.SPRITE_MAP_MOVEMENT_PATH), movementPathDots);
							isFirst = false;
						}

						AddPathDot(v3BypassStart, "Bypass " + l.hex.x + "," + l.hex.y, vM.spriteManager.GetMapSprite(SpriteManager.SPRITE_MAP_MOVEMENT_PATH), movementPathDots);

                		deg = (int)hS.direction * -60f - 30f * mS.GetDirectionOfLastBypass();
						v3BypassEnd = RotatePointAroundPivot(v3Additional, v3Center, deg);
						AddPathDot(Vector3.Lerp(v3BypassStart, v3BypassEnd, 0.5f), "Bypass " + l.hex.x + "," + l.hex.y, vM.spriteManager.GetMapSprite(SpriteManager.SPRITE_MAP_MOVEMENT_PATH), movementPathDots);
					}
					// Ends on the last side's end point. Each side adds its start point and its
					// chord midpoint, so consecutive sides join at the following side's start.
					AddPathDot(v3BypassEnd, "Bypass " + l.hex.x + "," + l.hex.y, vM.spriteManager.GetMapSprite(SpriteManager.SPRITE_MAP_MOVEMENT_PATH), movementPathDots);					
				}
                else if (bypassedHexVertex != MovingStack.NO_VERTEX)
                {
					// Vertex bypass: three dots lead from the last dot to the vertex, then three
					// from the vertex to the hex centre; no dot is placed on the vertex or the
					// centre itself.
					Vector3 bypassedHexVertexPosition = (Vector3) l.hex.GetHexVertexByIndex(bypassedHexVertex).worldPos;
					foreach (Vector3 v3n in GetPointsInBetween(3, movementPathDots[movementPathDots.Count-1].position, bypassedHexVertexPosition))
					{
						AddPathDot(v3n, "Path "+l.hex.x+","+l.hex.y, vM.spriteManager.GetMapSprite(SpriteManager.SPRITE_MAP_MOVEMENT_PATH), movementPathDots);
					}

					Vector3 v3Center = new Vector3(l.hex.worldPos.x, l.hex.worldPos.y, MAPVIEW_Z_POS_MAP);
					foreach (Vector3 v3n in GetPointsInBetween(3, bypassedHexVertexPosition, v3Center))
					{
						AddPathDot(v3n, "Path "+l.hex.x+","+l.hex.y, vM.spriteManager.GetMapSprite(SpriteManager.SPRITE_MAP_MOVEMENT_PATH), movementPathDots);
					}
                }
				else
				{
					// Plain step: three dots lead from the last dot to this hex's centre, then a
					// dot on the centre.
					Vector3 v3Center = new Vector3(l.hex.worldPos.x, l.hex.worldPos.y, MAPVIEW_Z_POS_MAP);
					// The first location has no earlier dot, so it gets only its centre dot.
					if (movementPathDots.Count > 0)
					{
						foreach (Vector3 v3n in GetPointsInBetween(3, movementPathDots[movementPathDots.Count - 1].position, v3Center))
						{
							AddPathDot(v3n, "Path "+l.hex.x+","+l.hex.y, vM.spriteManager.GetMapSprite(SpriteManager.SPRITE_MAP_MOVEMENT_PATH), movementPathDots);
						}
					}
					
					AddPathDot(v3Center, l.hex.x + "," + l.hex.y, vM.spriteManager.GetMapSprite(SpriteManager.SPRITE_MAP_MOVEMENT_PATH), movementPathDots);
				}
			        i++;
			}
		}
		else
		{
			ClearMovingStackPath(mS);
		}
	}

	private List<Vector3> GetPointsInBetween(int numberOfPoints, Vector3 from, Vector3 to)
	{
		// Returns points evenly spaced strictly between from and to, excluding both ends. For 3
		// points the fractions are 1/4, 2/4 and 3/4; from (0,0) to (4,0) this gives (1,0), (2,0)
		// and (3,0).
		List<Vector3> v3PtsInBetween = new List<Vector3>();

		for (int i = 1; i <= numberOfPoints; i++) 
		{
			v3PtsInBetween.Add(Vector3.Lerp(from, to, (float) i / (float) (numberOfPoints+1)));
		}
		return v3PtsInBetween;
	}

	private Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, float angle)
	{
		// Rotates the offset from pivot around the Z axis and adds the pivot back. For example,
		// point (0,1) around (0,0) by -90 degrees gives (1,0).
		Vector3 dir = point - pivot;
		dir = Quaternion.Euler(new Vector3(0, 0, angle)) * dir;
		point = dir + pivot;
		return point;
	}

	public void ClearMovingStackPath(MovingStack mS)
	{
		// The mS argument is not read; the single highlight and all movement dots are cleared.
		movingStackHighlight.GetComponent<Renderer> ().enabled = false;
		ClearPathDots(movementPathDots);
	}

    private void AddPathDot(Vector3 pos, string name, Sprite sprite, List<Transform> pathDots)
	{
	    // Every dot, rout dots included, is cloned from the movement-path template; only its
	    // sprite is swapped. All dots therefore share that template's layer and sorting order.
	    Transform tMP = Instantiate<GameObject>(transformTemplates[SpriteManager.SPRITE_MAP_MOVEMENT_PATH].gameObject).transform;
		tMP.GetComponent<SpriteRenderer>().sprite = sprite;
        tMP.name = "Path Dot " + name;
        tMP.GetComponent<Renderer>().enabled = true;
        // Dots are enlarged threefold from the template's scale.
        tMP.localScale *= MOVEMENT_PATH_DOT_SCALE;
        tMP.parent = transform;
        tMP.position = pos;
        pathDots.Add(tMP);
	}

	private void ClearPathDots(List<Transform> pathDots)
	{
        // Destroys every dot and then empties the list, so the next draw starts with no last dot.
        foreach (Transform t in pathDots)
		{
            Destroy(t.gameObject);
        }
	    pathDots.Clear();
	}
	private Transform CreateHexHighlight(Hex h)
	{
        // Clones the setup-area template with whatever sprite it holds at that moment and centres
        // the clone on the hex.
        Transform tH = Instantiate<GameObject>(transformTemplates[SpriteManager.SPRITE_MAP_SETUP_AREA].gameObject).transform;
        tH.name = "Hex Highlight "+h.x+","+h.y;
        tH.GetComponent<Renderer>().enabled = true;
        tH.parent = transform;
        tH.localScale = transformTemplates[SpriteManager.SPRITE_MAP_SETUP_AREA].localScale;
        tH.position = new Vector3(h.worldPos.x, h.worldPos.y, MAPVIEW_Z_POS_MAP);

		return tH;
	}

	private Transform CreateCoveredArc(CoveredArc cA)
	{
		// The arc is drawn on the weapon's hex and turned by the arc direction in -60-degree
		// steps; for example direction 4 gives -240.
		Hex h = cA.weapon.hex;

        Transform tCA = Instantiate<GameObject>(transformTemplates[SpriteManager.SPRITE_MAP2_CA_VALID].gameObject).transform;
		tCA.name = "Covered Arc "+h.x+","+h.y;
		tCA.GetComponent<Renderer>().enabled = true;
		tCA.parent = transform;
		tCA.localScale = transformTemplates[SpriteManager.SPRITE_MAP2_CA_VALID].localScale;
		tCA.position = new Vector3(h.worldPos.x, h.worldPos.y, MAPVIEW_Z_POS_MAP);
		tCA.localRotation = Quaternion.Euler(0f, 0f, (int)cA.direction * -60f);

		return tCA;
	}
	
	/////////////////////////////////////////////////////////////////////////////////////////
	//
	// Terrain methods
	//
	/////////////////////////////////////////////////////////////////////////////////////////
	public void AddOpenGround(Location l, OpenGround og)
	{
	    Hex h = l.hex;
        // Open ground uses a prefab with its own collider. The TerrainLinecastIdentifier added
        // below ties that object to its location.
        GameObject terrainObject = Instantiate(vM.spriteManager.GetOpenGroundTerrainWithCollider(), new Vector3(h.worldPos.x, h.worldPos.y, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
        terrainSprites.Add(og.terrainID, terrainObject);
		SpriteRenderer terrainRenderer = terrainObject.GetComponent<SpriteRenderer>();
		TerrainLinecastIdentifier t = terrainObject.AddComponent<TerrainLinecastIdentifier>();
        // Only this method and AddOffboard take their order from the type-name table; the other
        // terrain types use fixed constants.
        terrainRenderer.sortingOrder = SPRITE_HEX_TERRAIN_SORTING_ORDER[og.GetType().ToString()];
        t.location = l;
        terrainObject.transform.localScale = new Vector3((Map.SCALE / terrainRenderer.bounds.size.x) * OVERSIZE_SCALE, (Map.SCALE / terrainRenderer.bounds.size.x) * OVERSIZE_SCALE, 1);
        terrainObject.transform.parent = transform;
        terrainObject.layer = Game.LAYER_MASK_MAP_TERRAIN;
        terrainObject.name = "Hex " + h.x + "," + h.y + " OpenGround";
	}

	public void AddOffboard(Location l, Offboard ob)
	{
	    Hex h = l.hex;
		// Like AddOpenGround, but the prefab is chosen per Offboard terrain.
		GameObject terrainObject = Instantiate(vM.spriteManager.GetOffboardTerrainWithCollider(ob), new Vector3(h.worldPos.x, h.worldPos.y, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
		terrainSprites.Add(ob.terrainID, terrainObject);
		SpriteRenderer terrainRenderer = terrainObject.GetComponent<SpriteRenderer>();
		TerrainLinecastIdentifier t = terrainObject.AddComponent<TerrainLinecastIdentifier>();
        terrainRenderer.sortingOrder = SPRITE_HEX_TERRAIN_SORTING_ORDER[ob.GetType().ToString()];
        t.location = l;
        terrainObject.transform.localScale = new Vector3((Map.SCALE / terrainRenderer.bounds.size.x) * OVERSIZE_SCALE, (Map.SCALE / terrainRenderer.bounds.size.x) * OVERSIZE_SCALE, 1);
        terrainObject.transform.parent = transform;
        terrainObject.layer = Game.LAYER_MASK_MAP_TERRAIN;
        terrainObject.name = "Hex " + h.x + "," + h.y + " Offboard";
	}
	
	/// <summary>
	/// Draws a building once for all its hexes and splits its outline into per-hex colliders. The
	/// building's PolygonCollider2D paths are clipped against each hex's outline with Clipper. Each
	/// non-empty result becomes a child collider tagged with that hex's location, so a line cast
	/// can tell which building hex it hit. The original collider is destroyed at the end.
	/// </summary>
	private void AddBuilding(Location l, Building b)
	{
        if (!terrainSprites.ContainsKey(b.terrainID))
        {
            Hex h = l.hex;
            // Placed at the building's own world position instead of a hex centre, since one
            // sprite spans several hexes.
            GameObject terrainObject = Instantiate(vM.spriteManager.GetBuildingTerrainWithCollider(b), new Vector3(b.worldPosX, b.worldPosY, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
            terrainSprites.Add(b.terrainID, terrainObject);
            terrainObject.layer = Game.LAYER_MASK_MAP_TERRAIN;
        
            SpriteRenderer terrainRenderer = terrainObject.GetComponent<SpriteRenderer>();
            terrainRenderer.sortingOrder = SPRITE_BUILDING_SORTING_ORDER;
            
            PolygonCollider2D t = terrainObject.GetComponent<PolygonCollider2D>();

            // Width fit to one hex, oversized and then multiplied by the building's own scale.
            // Rotating about -Z by b.rotation turns it the same way as -b.rotation about Z.
            terrainObject.transform.localScale = new Vector3((Map.SCALE / terrainRenderer.bounds.size.x) * OVERSIZE_SCALE * b.scale, (Map.SCALE / terrainRenderer.bounds.size.x) * OVERSIZE_SCALE * b.scale, 1);
            terrainObject.transform.Rotate(-Vector3.forward, b.rotation);
            terrainObject.transform.parent = transform;
            terrainObject.name = "Hex " + h.x + "," + h.y + " Building";

            foreach (Hex hB in b.hexes)
            {
				Location l2 = hB.GetLocation();
				// Each path of the building's collider is clipped separately. A multi-path
				// building can therefore give one piece per path per hex.
				for (int i=0; i<t.pathCount; i++)
				{                
		            Vector2[] poly1 = t.GetPath(i);
		            GameObject polyCol = Instantiate<GameObject>(buildingLineCastIdentfier);

					List<ClipperLib.IntPoint> poly1Converted = new List<ClipperLib.IntPoint>();

	    	        foreach(Vector2 v2 in poly1)
	        	    {
                        Vector2 v2World = V2ToWorldPos(v2, terrainObject.transform);
	            	    // Collider points are local to the building. They are moved into world
	            	    // space, so both polygons share one frame, and then scaled to Clipper
	            	    // integers.
	            	    poly1Converted.Add(new ClipperLib.IntPoint(v2World.x * CLIPPER_FLOAT_SCALE, v2World.y * CLIPPER_FLOAT_SCALE));
	        	    }

					List<ClipperLib.IntPoint> poly2Converted = new List<ClipperLib.IntPoint>();
					// The shared hex-outline collider is moved onto this hex before its path is
					// read and converted to world space.
					hexPolygonCollider.transform.position = l2.hex.worldPos;
					Vector2[] poly2 = hexPolygonCollider2D.GetPath(0);

	    	        foreach(Vector2 v2 in poly2)
	        	    {
                        Vector2 v2World = V2ToWorldPos(v2, hexPolygonCollider.transform);
	            	    poly2Converted.Add(new ClipperLib.IntPoint(v2World.x * CLIPPER_FLOAT_SCALE, v2World.y * CLIPPER_FLOAT_SCALE));
	        	    }
					
					//On ground level with rubble the whole hex is selectable
					if (l2.IsOnGroundLevel() && l2.HasRubble())
					{
						// A ground-level location with rubble takes the whole hex as its shape, so
						// the intersection below is just the hex outline.
						poly1Converted = poly2Converted;
					}

					ClipperLib.Clipper clipper = new ClipperLib.Clipper();
					clipper.AddPath(poly1Converted, ClipperLib.PolyType.ptSubject, true);
					clipper.AddPath(poly2Converted, ClipperLib.PolyType.ptClip, true);
	
					List<List<ClipperLib.IntPoint>> solution = new List<List<ClipperLib.IntPoint>>();
					// Intersection of the building outline with the hex outline, giving the part
					// of the building inside this hex.
					clipper.Execute(ClipperLib.ClipType.ctIntersection, solution);
					
					if (solution.Count > 0)
					{
						// Only the first result polygon is used. Its points are scaled back to
						// floats and moved into the building's local space, because the new
						// collider is a child with zero position, no rotation and unit scale.
						Vector2[] collisionCheckPoly = new Vector2[solution[0].Count];
						for (int j=0; j<solution[0].Count; j++)
						{
							Vector2 v2 = new Vector2((float) solution[0][j].X / CLIPPER_FLOAT_SCALE , (float) solution[0][j].Y / CLIPPER_FLOAT_SCALE);
                            Vector2 v2pos = V2ToLocalPos(v2, terrainObject.transform);
							collisionCheckPoly[j] = v2pos;
						}
	                    
						PolygonCollider2D p = polyCol.AddComponent<PolygonCollider2D>();
		                p.SetPath(0, collisionCheckPoly);
		                polyCol.GetComponent<TerrainLinecastIdentifier>().location = l2;
		                polyCol.transform.parent = terrainObject.transform;
		                polyCol.transform.localPosition = Vector3.zero;
		                polyCol.transform.localRotation = Quaternion.identity;
		                polyCol.transform.localScale = Vector3.one;
		            }
		            else
		            {
		                // No overlap with this hex: the unused identifier object is discarded.
		                Destroy(polyCol);
		            }
				}
            
		        // A stairwell sprite is added for each building hex whose location has a stairwell
		        // up. The double sprite is chosen when the location above has one too. Both use
		        // the single stairwell's sorting order and are scaled to 3% of a hex width.
		        if (l2.HasStairwellUp()) 
                {
                	Location lUp = l2.GetStairwellUpLocation();
                	string SpriteSheetName = SpriteManager.SPRITE_MAP2_STAIRWELL_SINGLE;
                	if (lUp.HasStairwellUp()) 
                	{
                    	SpriteSheetName = SpriteManager.SPRITE_MAP2_STAIRWELL_DOUBLE;
                	} 

                    GameObject stairwellObject = vM.spriteManager.CreateSprite(vM.spriteManager.GetMap2Sprite(SpriteSheetName), SPRITE_MAP_SORTING_ORDER[SpriteManager.SPRITE_MAP2_STAIRWELL_SINGLE], Game.LAYER_MASK_MAP_TERRAIN, new Vector3(hB.worldPos.x, hB.worldPos.y, MAPVIEW_Z_POS_MAP));
                	stairwellObject.name = "Stairwell "+hB.x+","+hB.y;
	                stairwellObject.transform.parent = transform;

	                float stairScale = (Map.SCALE / stairwellObject.GetComponent<Renderer>().bounds.size.x) * STAIRWELL_SCALE;
	                stairwellObject.transform.localScale = new Vector3(stairScale, stairScale, 1);
                	                
                   	stairwells.Add(l2.id, stairwellObject);
                }
	        }
	
	        // The building's own collider is removed after clipping, so only the per-hex pieces
	        // respond to line casts. Unity destroys it at the end of the frame, after all paths
	        // have been read.
	        Destroy(t);
	    }
	}

    public static Vector2 V2ToWorldPos(Vector2 localPos, Transform t)
    {
        // TransformPoint applies position, rotation and scale; the implicit Vector2 conversion
        // drops z. V2ToLocalPos below is its inverse.
        return t.TransformPoint(localPos);
    }

    public static Vector2 V2ToLocalPos(Vector2 worldPos, Transform t)
    {
        return t.InverseTransformPoint(worldPos);
    }
		
	public void AddRoad(Location l, Road r)
	{
	    Hex h = l.hex;
	    GameObject terrainObject;

        // With rubble the open-ground prefab, which has its own collider, is used, but the road
        // sprite is still set on it below.
        if (l.HasRubble()) {
            terrainObject = Instantiate(vM.spriteManager.GetOpenGroundTerrainWithCollider(), new Vector3(h.worldPos.x, h.worldPos.y, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
        }
        else {
            terrainObject = Instantiate(vM.game.spritePrefab, new Vector3(h.worldPos.x, h.worldPos.y, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
        }
        terrainSprites.Add(r.terrainID, terrainObject);
        terrainObject.layer = Game.LAYER_MASK_MAP_TERRAIN;

        SpriteRenderer terrainRenderer = terrainObject.GetComponent<SpriteRenderer>();
        terrainRenderer.sprite = vM.spriteManager.GetRoadSprite(r);
        terrainRenderer.sortingOrder = SPRITE_ROAD_SORTING_ORDER;
        // Road, bridge and gully sprites get an extra 1.05 factor on top of OVERSIZE_SCALE, about
        // 7.6% wider than a hex in total.
        terrainObject.transform.localScale = new Vector3((Map.SCALE / terrainRenderer.bounds.size.x) * OVERSIZE_SCALE * 1.05f, (Map.SCALE / terrainRenderer.bounds.size.x) * OVERSIZE_SCALE * 1.05f, 1);
        terrainObject.transform.Rotate(-Vector3.forward, r.rotation);
        terrainObject.transform.parent = transform;
        terrainObject.name = "Hex " + h.x + "," + h.y + " Road";
        
        TerrainLinecastIdentifier t = terrainObject.AddComponent<TerrainLinecastIdentifier>();
        t.location = l;
	}
	
	public void AddBridge(Location l, Bridge b)
	{
	    Hex h = l.hex;
	    GameObject terrainObject;

        // Same rubble handling as roads; the bridge sprite replaces the prefab's sprite either
        // way.
        if (l.HasRubble()) {
            terrainObject = Instantiate(vM.spriteManager.GetOpenGroundTerrainWithCollider(), new Vector3(h.worldPos.x, h.worldPos.y, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
        }
        else {
            terrainObject = Instantiate(vM.spriteManager.GetBridgeTerrainWithCollider(b), new Vector3(h.worldPos.x, h.worldPos.y, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
        }
        terrainSprites.Add(b.terrainID, terrainObject);

        terrainObject.layer = Game.LAYER_MASK_MAP_TERRAIN;

		SpriteRenderer terrainRenderer = terrainObject.GetComponent<SpriteRenderer>();
		terrainRenderer.sprite = vM.spriteManager.GetBridgeSprite(b);
		terrainRenderer.sortingOrder = SPRITE_BRIDGE_SORTING_ORDER;
		terrainObject.transform.localScale = new Vector3((Map.SCALE / terrainRenderer.bounds.size.x) * OVERSIZE_SCALE * 1.05f, (Map.SCALE / terrainRenderer.bounds.size.x) * OVERSIZE_SCALE * 1.05f, 1);
		terrainObject.transform.Rotate(-Vector3.forward, b.rotation);
		terrainObject.transform.parent = transform;
		terrainObject.name = "Hex " + h.x + "," + h.y + " Bridge";
        
        TerrainLinecastIdentifier t = terrainObject.AddComponent<TerrainLinecastIdentifier>();
        t.location = l;
	}
	
	public void AddGully(Location l, Gully g)
	{
	    Hex h = l.hex;
	    GameObject terrainObject;

        // Same rubble handling as roads, with the gully sprite set either way.
        if (l.HasRubble()) {
            terrainObject = Instantiate(vM.spriteManager.GetOpenGroundTerrainWithCollider(), new Vector3(h.worldPos.x, h.worldPos.y, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
        }
        else {
            terrainObject = Instantiate(vM.spriteManager.GetGullyTerrainWithCollider(g), new Vector3(h.worldPos.x, h.worldPos.y, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
        }
        terrainSprites.Add(g.terrainID, terrainObject);
        terrainObject.layer = Game.LAYER_MASK_MAP_TERRAIN;

		SpriteRenderer terrainRenderer = terrainObject.GetComponent<SpriteRenderer>();
		terrainRenderer.sprite = vM.spriteManager.GetGullySprite(g);
		terrainRenderer.sortingOrder = SPRITE_GULLY_SORTING_ORDER;
		terrainObject.transform.localScale = new Vector3((Map.SCALE / terrainRenderer.bounds.size.x) * OVERSIZE_SCALE * 1.05f, (Map.SCALE / terrainRenderer.bounds.size.x) * OVERSIZE_SCALE * 1.05f, 1);
		terrainObject.transform.Rotate(-Vector3.forward, g.rotation);
		terrainObject.transform.parent = transform;
		terrainObject.name = "Hex " + h.x + "," + h.y + " Gully";
        
        TerrainLinecastIdentifier t = terrainObject.AddComponent<TerrainLinecastIdentifier>();
        t.location = l;
	}

    public void AddWood(Location l, Wood w)
    {
	    Hex h = l.hex;
        GameObject terrainObject;
        
        // With rubble the open-ground prefab is used and keeps its own sprite, since no wood
        // sprite is assigned afterwards. Grain below behaves the same.
        if (l.HasRubble()) {
            terrainObject = Instantiate(vM.spriteManager.GetOpenGroundTerrainWithCollider(), new Vector3(h.worldPos.x, h.worldPos.y, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
        }
        else {
            terrainObject = Instantiate(vM.spriteManager.GetWoodTerrainWithCollider(w), new Vector3(h.worldPos.x, h.worldPos.y, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
        }
        terrainSprites.Add(w.terrainID, terrainObject);
        terrainObject.layer = Game.LAYER_MASK_MAP_TERRAIN;

		SpriteRenderer terrainRenderer = terrainObject.GetComponent<SpriteRenderer>();
		terrainRenderer.sortingOrder = SPRITE_WOOD_SORTING_ORDER;
		terrainObject.transform.localScale = new Vector3((Map.SCALE / terrainRenderer.bounds.size.x) * OVERSIZE_SCALE, (Map.SCALE / terrainRenderer.bounds.size.x) * OVERSIZE_SCALE, 1);
		terrainObject.transform.Rotate(-Vector3.forward, w.rotation);
		terrainObject.transform.parent = transform;
		terrainObject.name = "Hex " + h.x + "," + h.y + " Wood";

        TerrainLinecastIdentifier t = terrainObject.AddComponent<TerrainLinecastIdentifier>();
        t.location = l;
    }

    public void AddGrain(Location l, Grain g)
	{
	    Hex h = l.hex;
        GameObject terrainObject;

        if (l.HasRubble()) {
            terrainObject = Instantiate(vM.spriteManager.GetOpenGroundTerrainWithCollider(), new Vector3(h.worldPos.x, h.worldPos.y, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
        }
        else {
            terrainObject = Instantiate(vM.spriteManager.GetGrainTerrainWithCollider(g), new Vector3(h.worldPos.x, h.worldPos.y, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
        }
        terrainSprites.Add(g.terrainID, terrainObject);
        terrainObject.layer = Game.LAYER_MASK_MAP_TERRAIN;

		SpriteRenderer terrainRenderer = terrainObject.GetComponent<SpriteRenderer>();
		terrainRenderer.sortingOrder = SPRITE_GRAIN_SORTING_ORDER;
		terrainObject.transform.localScale = new Vector3((Map.SCALE / terrainRenderer.bounds.size.x) * OVERSIZE_SCALE, (Map.SCALE / terrainRenderer.bounds.size.x) * OVERSIZE_SCALE, 1);
		terrainObject.transform.Rotate(-Vector3.forward, g.rotation);
		terrainObject.transform.parent = transform;
		terrainObject.name = "Hex " + h.x + "," + h.y + " Grain";

        TerrainLinecastIdentifier t = terrainObject.AddComponent<TerrainLinecastIdentifier>();
        t.location = l;
	}
	
	public void AddOrchard(Location l, Orchard o)
	{
	    Hex h = l.hex;
        // Orchards have no rubble case and always use their own prefab.
        GameObject terrainObject = Instantiate(vM.spriteManager.GetOrchardTerrainWithCollider(o), new Vector3(h.worldPos.x, h.worldPos.y, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
        terrainSprites.Add(o.terrainID, terrainObject);
        terrainObject.layer = Game.LAYER_MASK_MAP_TERRAIN;

		SpriteRenderer terrainRenderer = terrainObject.GetComponent<SpriteRenderer>();
		terrainRenderer.sortingOrder = SPRITE_ORCHARD_SORTING_ORDER;
		terrainObject.transform.localScale = new Vector3((Map.SCALE / terrainRenderer.bounds.size.x) * OVERSIZE_SCALE, (Map.SCALE / terrainRenderer.bounds.size.x) * OVERSIZE_SCALE, 1);
		terrainObject.transform.Rotate(-Vector3.forward, o.rotation);
		terrainObject.transform.parent = transform;
		terrainObject.name = "Hex " + h.x + "," + h.y + " Orchard";

        TerrainLinecastIdentifier t = terrainObject.AddComponent<TerrainLinecastIdentifier>();
        t.location = l;
	}
	
	//Add a hedge on a hexSide
	public void AddHedge(HexSide hS, Hedge he)
	{
	    // Hedges and walls sit on a hexside but are centred on the owning hex and turned by the
	    // terrain's rotation. Their identifier is set up with the hex's first non-centre location
	    // and the hexside.
	    Hex h = hS.hex;
        GameObject terrainObject = Instantiate(vM.spriteManager.GetHedgeTerrainWithCollider(he), new Vector3(h.worldPos.x, h.worldPos.y, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
        terrainSprites.Add(he.terrainID, terrainObject);
        terrainObject.layer = Game.LAYER_MASK_MAP_TERRAIN;

		SpriteRenderer terrainRenderer = terrainObject.GetComponent<SpriteRenderer>();
		terrainRenderer.sortingOrder = SPRITE_HEDGE_SORTING_ORDER;
		terrainObject.transform.localScale = new Vector3((Map.SCALE / terrainRenderer.bounds.size.x) * OVERSIZE_SCALE_HEXSIDE_TERRAIN, (Map.SCALE / terrainRenderer.bounds.size.x) * OVERSIZE_SCALE_HEXSIDE_TERRAIN, 1);
		terrainObject.transform.Rotate(-Vector3.forward, he.rotation);
		terrainObject.transform.parent = transform;
		terrainObject.name = "Hex " + h.x + "," + h.y + " Hedge";
        
        TerrainLinecastIdentifier t = terrainObject.AddComponent<TerrainLinecastIdentifier>();
		t.ConfigureHexSideTerrain(h.GetFirstNonCenterLocation(), hS);
	}
	
	public void AddWall(HexSide hS, Wall wa)
	{
	    Hex h = hS.hex;
	    // Same layout as AddHedge, with the wall prefab and the wall sorting order.
	    GameObject terrainObject = Instantiate(vM.spriteManager.GetWallTerrainWithCollider(wa), new Vector3(h.worldPos.x, h.worldPos.y, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
        terrainSprites.Add(wa.terrainID, terrainObject);
        terrainObject.layer = Game.LAYER_MASK_MAP_TERRAIN;

		SpriteRenderer terrainRenderer = terrainObject.GetComponent<SpriteRenderer>();
		terrainRenderer.sortingOrder = SPRITE_WALL_SORTING_ORDER;
		terrainObject.transform.localScale = new Vector3((Map.SCALE / terrainRenderer.bounds.size.x) * OVERSIZE_SCALE_HEXSIDE_TERRAIN, (Map.SCALE / terrainRenderer.bounds.size.x) * OVERSIZE_SCALE_HEXSIDE_TERRAIN, 1);
		terrainObject.transform.Rotate(-Vector3.forward, wa.rotation);
		terrainObject.transform.parent = transform;
		terrainObject.name = "Hex " + h.x + "," + h.y + " Wall";
        
        TerrainLinecastIdentifier t = terrainObject.AddComponent<TerrainLinecastIdentifier>();
		t.ConfigureHexSideTerrain(h.GetFirstNonCenterLocation(), hS);
	}

	public void RemoveStairwell(Location l)
	{
        // Does nothing when stairwells is still null or the location has no stairwell sprite.
        if (stairwells != null && stairwells.ContainsKey(l.id))
        {
	        Destroy(stairwells[l.id]);
	        stairwells.Remove(l.id);
        }
	}
	
	public bool RemoveTerrain(Terrain2D t)
	{
	    bool isDeleted = false;
		// Returns true only when a sprite was found and destroyed, so callers can tell whether the
		// terrain had been drawn.
		if(terrainSprites.ContainsKey(t.terrainID)) {
			Destroy(terrainSprites[t.terrainID]);
			terrainSprites.Remove(t.terrainID);
			isDeleted = true;
		}		    
		return isDeleted;
	}
	
	public bool RemoveHexSide(HexSide hS)
	{
	    bool isDeleted = false;
		// Looks up the sprite by the hexside's own terrainID.
		if(terrainSprites.ContainsKey(hS.terrainID)) {
			Destroy(terrainSprites[hS.terrainID]);
			terrainSprites.Remove(hS.terrainID);
			isDeleted = true;
		}
				
		return isDeleted;
	}
	
	public void SetTerrainSprite(Terrain2D t, Sprite sprite)
	{
		// Swaps the sprite in place. The terrain must already have a sprite, or the indexer throws
		// KeyNotFoundException.
		terrainSprites[t.terrainID].GetComponent<SpriteRenderer>().sprite = sprite;
	}

	/// <summary>
	/// Draws a line of sight as coloured segments under one root. With no hindrance, a clear line
	/// is all light green. A hindrance turns the part after hindrancePoint yellow. A blocked line
	/// turns red from obstaclePoint on, and with a hindrance it runs green, yellow, red.
	/// </summary>
	public void ShowLOS(LineOfSight los)
	{
	    Vector2 from = los.fromWorldPos;
	    Vector2 to = los.toWorldPos;

		GameObject losObject = new GameObject();
		losObject.name = "LOS";

		if (los.hasLOS)
		{
			if (los.hindranceDRM > 0) //HIN
			{
				AddLOSSpriteToGameObject(losObject, from, los.hindrancePoint, SpriteManager.SPRITE_COLOR_LIGHT_GREEN);
				AddLOSSpriteToGameObject(losObject, los.hindrancePoint, to, SpriteManager.SPRITE_COLOR_YELLOW);
			}
			else
			{
				AddLOSSpriteToGameObject(losObject, from, to, SpriteManager.SPRITE_COLOR_LIGHT_GREEN);
			}
		}
		else
		{
			if (los.hindranceDRM > 0) //HIN
			{
				AddLOSSpriteToGameObject(losObject, from, los.hindrancePoint, SpriteManager.SPRITE_COLOR_LIGHT_GREEN);
				AddLOSSpriteToGameObject(losObject, los.hindrancePoint, los.obstaclePoint, SpriteManager.SPRITE_COLOR_YELLOW);
				AddLOSSpriteToGameObject(losObject, los.obstaclePoint, to, SpriteManager.SPRITE_COLOR_RED);
			}
			else
			{
				AddLOSSpriteToGameObject(losObject, from, los.obstaclePoint, SpriteManager.SPRITE_COLOR_LIGHT_GREEN);
				AddLOSSpriteToGameObject(losObject, los.obstaclePoint, to, SpriteManager.SPRITE_COLOR_RED);
			}
		}
		
		// The root is kept in lineOfSights, so ClearLineOfSights can destroy every line with its
		// segments.
		losObject.transform.parent = transform;
		lineOfSights.Add(losObject);
	}
	
	public void ClearLineOfSights()
	{
		foreach (GameObject item in lineOfSights)
		{
			Destroy(item);
		}
		lineOfSights.Clear();
	}

	private GameObject AddLOSSpriteToGameObject(GameObject parent, Vector2 from, Vector2 to, string color)
	{
		// The segment sprite is centred at the midpoint of from and to.
		GameObject losPart = vM.spriteManager.CreateSprite(vM.spriteManager.GetColorSprite(color), SPRITE_MAP_SORTING_ORDER[SpriteManager.SPRITE_MAP_LOS], Game.LAYER_MASK_MAP_TERRAIN, Vector2.Lerp(from, to, 0.5f));
		float length = (from - to).magnitude;
		SpriteRenderer r = losPart.GetComponent<SpriteRenderer>();
		// Scaled along x so the sprite spans exactly from to to, and along y to a thin band of
		// 3.5% of a hex width. For example, from (0,0) to (3,4) gives length 5 and midpoint
		// (1.5,2).
		losPart.transform.localScale = new Vector3(length/r.bounds.size.x * losPart.transform.localScale.x, (Map.SCALE / r.bounds.size.x) * LOS_SCALE * losPart.transform.localScale.x, 1);
		
		// Angle in degrees from atan2. The (3,4) example turns by about 53.13 degrees.
		float angle = Mathf.Atan2(to.y - from.y, to.x - from.x) * 180 / Mathf.PI;
		losPart.transform.Rotate(Vector3.forward, angle);
		
		losPart.transform.parent = parent.transform;

		return losPart;
	}

	public void ClearStairwells()
	{
        // Safe to call before any stairwell exists, since null is checked.
        if (stairwells != null) {
	        foreach (KeyValuePair<int, GameObject> item in stairwells) 
			{
				Destroy(item.Value);
			}
	        stairwells.Clear();
	    }
	}
	
	//------------------------------------------------------------
	//Move Camera
	public void CenterCamera()
	{
		//Move the camera to the center of the map
		mapCenter = new Vector3(Map.SCALE * ((map.dimX/2f)*MapEditor.X_DISTANCE), -Map.SCALE * ((map.dimY/2f)*MapEditor.Y_DISTANCE), 0);
		// The map centre is half the grid size times the column and row spacing. Y is negative
		// because rows run downward in world space; for example dimX 10 puts x at 5 × X_DISTANCE ×
		// Map.SCALE. The camera keeps its z, so its distance to the board does not change.
		cameraAnchor.position = new Vector3(mapCenter.x, mapCenter.y, 0);
		mapCamera.transform.position = new Vector3(mapCenter.x, mapCenter.y, mapCamera.transform.position.z);		
		mapCamera.transform.LookAt(mapCenter);
	}

	public void MoveCamera(Vector3 move)
	{
		// Moves the anchor; MoveCameraTo moves the camera itself. They act on different
		// transforms, and CenterCamera sets both.
		cameraAnchor.Translate(move);
	}

	public void MoveCameraTo(Vector2 newPos)
	{
		mapCamera.transform.position = new Vector3(newPos.x, newPos.y, mapCamera.transform.position.z);
	}
	
	public void ZoomCameraKeyboard(float zoom)
	{
		// Sets the orthographic size at once; the mouse-wheel path eases into it instead.
		mapCamera.orthographicSize = zoom;
	}
	
	public void ZoomCameraMouseWheel(float zoom)
	{
		// Starts a new 0.1-second ease on each wheel step. Earlier eases are not stopped.
		StartCoroutine(ZoomCamera(0.1f, zoom));
	}
		
	public IEnumerator ZoomCamera(float duration, float zoom)
	{
	    float startTime = Time.time;
	    float startZoom = mapCamera.orthographicSize;

		// Lerps the orthographic size from its starting value over the given duration, one step
		// per frame.
		while (Time.time <= startTime + duration)
		{
		    mapCamera.orthographicSize = Mathf.Lerp(startZoom, zoom, (Time.time - startTime)/duration);
			yield return null;
		}
	}

	/// <summary>
	/// Toggles all counters through the culling mask. For example, from the start state the
	/// else-branch below XORs off the counter, moving-counter and both name bits. The next call ORs
	/// them back on. When only moving counters are shown, the counter bit is already off, so only
	/// the moving bits are flipped.
	/// </summary>
	public void ShowHideCounters(string buttonItem)
	{
	    if (areAllCountersVisible) 
	    {
	        if (areOnlyMovingCountersVisible)
	        {
	            // Masking with 0x1F keeps the shift within 0–31, the range of Unity layer indices.
	            mapCamera.cullingMask ^= 1 << (Game.LAYER_MASK_PLAYER_COUNTER_MOVING & 0x1F);
	            areOnlyMovingCountersVisible = false;
	            vM.Display("SwitchButtonStateOff", new object[]{"Show moving units only [M]"});
	            if (areCounterNamesVisible)
	            {
	                mapCamera.cullingMask ^= 1 << (Game.LAYER_MASK_PLAYER_COUNTER_MOVING_NAMES & 0x1F);
	            }
	        }
	        else
	        {
	            mapCamera.cullingMask ^= 1 << (Game.LAYER_MASK_PLAYER_COUNTER & 0x1F);
	            mapCamera.cullingMask ^= 1 << (Game.LAYER_MASK_PLAYER_COUNTER_MOVING & 0x1F);
	            if (areCounterNamesVisible)
	            {
	                mapCamera.cullingMask ^= 1 << (Game.LAYER_MASK_COUNTER_NAMES & 0x1F);
	                mapCamera.cullingMask ^= 1 << (Game.LAYER_MASK_PLAYER_COUNTER_MOVING_NAMES & 0x1F);
	            }
	        }
	        areAllCountersVisible = false;
	        vM.Display("SwitchButtonStateOn", new object[]{buttonItem});
	    }
	    else
	    {
	        // Showing uses OR, so bits that are already set stay set.
	        mapCamera.cullingMask |= 1 << (Game.LAYER_MASK_PLAYER_COUNTER & 0x1F);
	        mapCamera.cullingMask |= 1 << (Game.LAYER_MASK_PLAYER_COUNTER_MOVING & 0x1F);
	        areAllCountersVisible = true;
	        vM.Display("SwitchButtonStateOff", new object[]{buttonItem});
	        if (areCounterNamesVisible)
	        {
	            mapCamera.cullingMask |= 1 << (Game.LAYER_MASK_COUNTER_NAMES & 0x1F);
	            mapCamera.cullingMask |= 1 << (Game.LAYER_MASK_PLAYER_COUNTER_MOVING_NAMES & 0x1F);
	        }
	    }
	}

	/// <summary>
	/// Switches between all counters and moving counters only. Turning the mode on while counters
	/// are visible clears the plain counter bits and leaves moving ones. If all counters were
	/// hidden, only the moving bits are set, and the all-visible flag becomes true again.
	/// </summary>
	public void ShowHideMovingStackOnly(string buttonItem)
	{
	    if (areOnlyMovingCountersVisible)
	    {
	        mapCamera.cullingMask |= 1 << (Game.LAYER_MASK_PLAYER_COUNTER & 0x1F);
	        areOnlyMovingCountersVisible = false;
	        vM.Display("SwitchButtonStateOff", new object[]{buttonItem});
	        if (areCounterNamesVisible)
	        {
	            mapCamera.cullingMask |= 1 << (Game.LAYER_MASK_COUNTER_NAMES & 0x1F);
	        }
	    }
	    else
	    {
	        if (areAllCountersVisible)
	        {
	            mapCamera.cullingMask ^= 1 << (Game.LAYER_MASK_PLAYER_COUNTER & 0x1F);
	            if (areCounterNamesVisible)
	            {
	                mapCamera.cullingMask ^= 1 << (Game.LAYER_MASK_COUNTER_NAMES & 0x1F);
	            }
	        }
	        else
	        {
	            areAllCountersVisible = true;
	            vM.Display("SwitchButtonStateOff", new object[]{"Show/hide counters [H]"});
	            mapCamera.cullingMask |= 1 << (Game.LAYER_MASK_PLAYER_COUNTER_MOVING & 0x1F);
	            if (areCounterNamesVisible)
	            {
	                mapCamera.cullingMask |= 1 << (Game.LAYER_MASK_PLAYER_COUNTER_MOVING_NAMES & 0x1F);
	            }
	        }
	        areOnlyMovingCountersVisible = true;
	        vM.Display("SwitchButtonStateOn", new object[]{buttonItem});
	    }
	}

	/// <summary>
	/// Flips the name layers to match the current counter mode. Only the moving names change when
	/// only moving counters are shown, both name layers change when all are shown, and no mask bit
	/// changes when counters are hidden; the flag changes in every case.
	/// </summary>
	public void ShowCounterNames(string buttonItem)
	{
	    if (areCounterNamesVisible)
	    {
	        if (areOnlyMovingCountersVisible)
	        {
	            mapCamera.cullingMask ^= 1 << (Game.LAYER_MASK_PLAYER_COUNTER_MOVING_NAMES & 0x1F);
	        }
	        else
	        {
	            if (areAllCountersVisible)
	            {
	                mapCamera.cullingMask ^= 1 << (Game.LAYER_MASK_COUNTER_NAMES & 0x1F);
	                mapCamera.cullingMask ^= 1 << (Game.LAYER_MASK_PLAYER_COUNTER_MOVING_NAMES & 0x1F);
	            }
	        }
	        areCounterNamesVisible = false;
	        vM.Display("SwitchButtonStateOn", new object[]{buttonItem});
	    }
	    else
	    {
	        if (areOnlyMovingCountersVisible)
	        {
	            mapCamera.cullingMask |= 1 << (Game.LAYER_MASK_PLAYER_COUNTER_MOVING_NAMES & 0x1F);
	        }
	        else
	        {
	            if (areAllCountersVisible)
	            {
	                mapCamera.cullingMask |= 1 << (Game.LAYER_MASK_COUNTER_NAMES & 0x1F);
	                mapCamera.cullingMask |= 1 << (Game.LAYER_MASK_PLAYER_COUNTER_MOVING_NAMES & 0x1F);
	            }
	        }
	        areCounterNamesVisible = true;
	        vM.Display("SwitchButtonStateOff", new object[]{buttonItem});
	    }
	}

	public void ShowParticle(Transform t)
	{
        // Reparents the transform under the map, so it moves with the board.
        t.parent = transform;
	}

	public void ShowHideVictoryConditions(string buttonItem)
	{
		// Works only in scenario and scenario-editor modes. Showing draws a marker on every
		// location the victory condition returns; hiding destroys them all.
		if (vM.game.ww2t.ww2tmode == WW2TMode.Scenario || vM.game.ww2t.ww2tmode == WW2TMode.ScenarioEditor) {
			if (areVictoryConditionLocationsVisible){
                ClearVictoryConditionLocations();
				areVictoryConditionLocationsVisible = false;
				vM.Display("SwitchButtonStateOff", new object[]{buttonItem});
			} else {
				AVictoryConditionBool vc = vM.game.ww2t.scenario.victoryCondition;
				foreach (Location l in vc.GetLocations(vM.game.ww2t))
				{
					ShowVictoryConditionLocation(l);
				}
				areVictoryConditionLocationsVisible = true;
				vM.Display("SwitchButtonStateOn", new object[]{buttonItem});
			}
		}
	}

	private void ShowVictoryConditionLocation(Location l)
	{
        // Cloned from the victory-location template and placed on the location's hex centre.
        Transform tVCL = Instantiate<GameObject>(transformTemplates[SpriteManager.SPRITE_MAP2_VICTORY_LOCATION].gameObject).transform;
        tVCL.name = "Victory Condition L#"+l.id;
        tVCL.GetComponent<Renderer>().enabled = true;
        tVCL.parent = transform;
        tVCL.localScale = transformTemplates[SpriteManager.SPRITE_MAP2_VICTORY_LOCATION].localScale;
        tVCL.position = new Vector3(l.hex.worldPos.x, l.hex.worldPos.y, MAPVIEW_Z_POS_MAP);
		victoryConditionLocations.Add(tVCL);
	}

    private void ClearVictoryConditionLocations()
    {
        // Tolerates a null list, because RefreshMap calls it before the list exists on the first
        // build.
        if (victoryConditionLocations != null)
		{
			foreach (Transform t in victoryConditionLocations)
			{
				Destroy(t.gameObject);
			}
			victoryConditionLocations.Clear();
		}
    }

	public void WatchOpponent(string buttonItem)
	{
	    // The toggle only acts in scenario mode with a LAN or WAN multiplayer choice; otherwise
	    // the call does nothing.
	    if (vM.game.ww2t.ww2tmode == WW2TMode.Scenario)
	    {
	        if (vM.game.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN ||
	            vM.game.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN)
	        {
	            if (isWatchOpponentModeOn)
	            {
	                isWatchOpponentModeOn = false;
	                vM.Display("SwitchButtonStateOff", new object[]{buttonItem});
	            }
	            else
	            {
	                isWatchOpponentModeOn = true;
	                vM.Display("SwitchButtonStateOn", new object[]{buttonItem});
	            }
	        }
	    }
	}

	public void WatchOpponentOff(string buttonItem)
	{
	    if (vM.game.ww2t.ww2tmode == WW2TMode.Scenario && isWatchOpponentModeOn)
	    {
	        // Reuses the toggle to switch the mode off, and only while it is on.
	        WatchOpponent(buttonItem);
	    }
	}

	public void FollowOpponent(Vector2 newPos)
	{
		// Any running follow is stopped first, so only one camera move runs at a time, always
		// toward the latest selection.
		if (isWatchOpponentModeOn)
		{
			if (followOpponentCoroutine != null)
			{
				StopCoroutine(followOpponentCoroutine);
			}
			followOpponentCoroutine = StartCoroutine(MoveCameraTowards(1, newPos));
		}
	}

	private IEnumerator MoveCameraTowards(float duration, Vector2 newPos)
	{
	    float startTime = Time.time;
	    Vector2 startPos = mapCamera.transform.position;

		// Lerps the camera from where it started to the target over one second, one step per
		// frame, keeping its z through MoveCameraTo.
		while (Time.time < startTime + duration)
		{
		    MoveCameraTo(Vector2.Lerp(startPos, newPos, (Time.time - startTime)/duration));
			yield return null;
		}
	}

	//Internal Helpers
	private void RenderDirtyStacks()
	{
		// Shows each queued stack once and empties the queue for the next frame.
		foreach (MapViewStack mVS in dirtyStacks)
		{
			mVS.Show();
		}
		dirtyStacks.Clear();
	}

    private void AddTransformTemplate(GameObject prefab, int layerMask, string spriteName, float scale, int spriteSheetIndex)
	{		
		// Builds a hidden template object: the sprite is loaded from the sheet given by the index,
		// the order comes from SPRITE_MAP_SORTING_ORDER, and the scale fits one hex width times
		// scale. Clones re-enable their renderer.
		GameObject go = Instantiate(prefab, new Vector3(0, 0, MAPVIEW_Z_POS_MAP), Quaternion.identity) as GameObject;
		go.layer = layerMask;
		SpriteRenderer spriteRenderer = go.GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = spriteSheetIndex == 0 ? vM.spriteManager.GetMapSprite(spriteName) : vM.spriteManager.GetMap2Sprite(spriteName);	
		spriteRenderer.sortingOrder = SPRITE_MAP_SORTING_ORDER[spriteName];
		Transform t = go.transform;
		t.name = "Template " + spriteName;
		t.localScale = new Vector3((Map.SCALE / spriteRenderer.bounds.size.x) * scale, (Map.SCALE / spriteRenderer.bounds.size.x) * scale, 1);
		t.parent = transform;		
		t.GetComponent<Renderer>().enabled = false;
		transformTemplates.Add(spriteName, t);
	}

	private void AddTransformTemplate(Sprite sprite, int layerMask, string spriteName)
	{
		// Uses the given sprite as is, and leaves the scale to CreateSprite and the caller. The
		// name is still needed as the sorting-order key and the dictionary key.
		GameObject go = vM.spriteManager.CreateSprite(sprite, SPRITE_MAP_SORTING_ORDER[spriteName], layerMask, new Vector3(0, 0, MAPVIEW_Z_POS_MAP));		
		Transform t = go.transform;
		t.parent = transform;
		t.name = "Template " + spriteName;
		t.GetComponent<Renderer>().enabled = false;
		transformTemplates.Add(spriteName, t);
	}

	public override void Log(string output)
    {
    }

	public override void Log(string output, int logType)
    {
    }

}
