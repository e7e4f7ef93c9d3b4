/*
 * Loads every sprite atlas the game draws from and turns game objects into Unity sprite
 * GameObjects. The constructor fills the public sprite arrays from Resources. The static string
 * and int constants and the index dictionaries translate a sprite kind, counter type or terrain
 * variant into a position inside one of those arrays, or inside the collider prefab arrays held by
 * Game. CreateCounterSprite builds a counter in two passes: it first instantiates the prefab for
 * the counter's kind and fills its text fields, then assigns the atlas sprite and attaches name,
 * flags, overlays and report button as children before fitting the root's size and sorting. The
 * terrain getters dispatch on the terrain's type and read the same arrays, so every table here
 * must agree with the sprite order inside its atlas.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sprite arrays are instance fields filled once in the constructor, while all lookup tables
/// and constants are static and shared by every instance.
/// </summary>
public class SpriteManager
{
		/// <summary>
		/// Source of the prefabs (spritePrefab, mmcPrefab, counterFlagPrefab and others), of the
		/// collider prefab arrays and of the GUI actor used to decide concealment; set once in the
		/// constructor.
		/// </summary>
		private Game game;

		/// <summary>
		/// Indexed by the SPRITE_TERRAIN_* constants below, e.g. SPRITE_TERRAIN_WALL reads element
		/// 4.
		/// </summary>
		public Sprite[] terrainSprites;
		/// <summary>
		/// Indexed by a wooden building's variant; GetBuildingSprite reads this array for sizeType
		/// 0, the size-2 array for sizeType 1 and the size-3 array for any other sizeType.
		/// </summary>
		public Sprite[] buildingWoodSize1Sprites;
		public Sprite[] buildingWoodSize2Sprites;
		public Sprite[] buildingWoodSize3Sprites;
		/// <summary>
		/// Also holds rowhouse sprites: rowhouse variants are read at an offset of 8, so rowhouse
		/// variant 0 lands on element 8.
		/// </summary>
		public Sprite[] buildingStoneSize1Sprites;
		public Sprite[] buildingStoneSize2Sprites;
		public Sprite[] buildingStoneSize3Sprites;
		/// <summary>
		/// Filled with the size4 atlas followed by the size4b atlas, so an index past the last
		/// size4 sprite reaches into the size4b sprites.
		/// </summary>
		public Sprite[] buildingStoneSize4Sprites;
		public Sprite[] buildingStoneSize4bSprites;
		public Sprite[] buildingStoneSize5Sprites;
		public Sprite[] buildingStoneSize6Sprites;
		/// <summary>
		/// Read only for FactoryBuilding: sizeType 0 uses this array, every other sizeType the
		/// size-11 array.
		/// </summary>
		public Sprite[] buildingStoneSize9Sprites;
		public Sprite[] buildingStoneSize11Sprites;
		/// <summary>
		/// Indexed directly by a road's junction type; Road.TYPE_DIRT selects the dirt array and
		/// any other type the paved one.
		/// </summary>
		public Sprite[] roadPavedSprites;
		public Sprite[] roadDirtSprites;
		/// <summary>
		/// Indexed by a wood's connection type, the same value that keys
		/// TERRAIN_COLLIDER_SPRITES_WOOD.
		/// </summary>
		public Sprite[] woodSprites;
		public Sprite[] grainSprites;
		/// <summary>
		/// Read through SPRITE_MAP_INDICES by GetMapSprite, which maps the SPRITE_MAP_* names to
		/// element positions.
		/// </summary>
		public Sprite[] mapSprites;
		/// <summary>
		/// Read through SPRITE_MAP2_INDICES, and directly by AddLevelFlag at 12 plus the level,
		/// which lines up with SPRITE_MAP2_LEVEL_0 to LEVEL_3 at 12 to 15.
		/// </summary>
		public Sprite[] map2Sprites;
		/// <summary>
		/// Every infantry array is indexed through SPRITE_INFANTRY_INDICES, so the same position
		/// (e.g. 2 for Leader) must hold the matching picture in each nationality's atlas, broken
		/// or not.
		/// </summary>
		public Sprite[] infantrySpritesGerman;
		public Sprite[] infantrySpritesGermanBroken;
		public Sprite[] infantrySpritesRussian;
		public Sprite[] infantrySpritesRussianBroken;
		public Sprite[] infantrySpritesAmerican;
		public Sprite[] infantrySpritesAmericanBroken;

		/// <summary>
		/// Indexed through SPRITE_SW_INDICES; the weapon's nationality, or its possessor's when
		/// concealed, picks which of these arrays is read.
		/// </summary>
		public Sprite[] supportWeaponSpritesGerman; 
		public Sprite[] supportWeaponSpritesRussian;
		public Sprite[] supportWeaponSpritesAmerican;

		/// <summary>
		/// Indexed through SPRITE_GUN_INDICES; CreateCounterSprite reads this array for every
		/// nationality it handles.
		/// </summary>
		public Sprite[] gunSpritesRussian;

		/// <summary>
		/// Indexed by CounterFlag.SPRITE_ATLAS_INDICES, the same index that picks the label colour
		/// from COUNTER_FLAG_LABEL_COLORS.
		/// </summary>
		public Sprite[] counterFlagSprites;

		/// <summary>
		/// Indexed through SPRITE_SPECIAL_COUNTERS_INDICES; also the source of the dismantled and
		/// malfunctioned overlays and of the rubble variants.
		/// </summary>
		public Sprite[] specialCountersSprites;

		/// <summary>
		/// Read through SPRITE_COLOR_INDICES by GetColorSprite.
		/// </summary>
		public Sprite[] colorSprites;

		/// <summary>
		/// Indexed directly by the UI_* constants through GetUISprite.
		/// </summary>
		public Sprite[] uiSprites;

		/// <summary>
		/// Jagged array whose outer index is a SPRITE_PARTICLE_ATLAS_* constant: 0 smoke, 1
		/// explosion, 2 small arms. Its elements are the same array objects as the three fields
		/// below, not copies.
		/// </summary>
		public Sprite[][] particleSprites;
		public Sprite[] particleSpritesSmoke;
		public Sprite[] particleSpritesExplosion0;
		public Sprite[] particleSpritesSmallArms;

		/// <summary>
		/// Indexed by a gully's junction type, the same value that keys
		/// TERRAIN_COLLIDER_SPRITES_GULLY.
		/// </summary>
		public Sprite[] gullySprites;





		/// <summary>
		/// Loads every atlas with Resources.LoadAll&lt;Sprite&gt;, so each path is relative to a
		/// Resources folder. Every index constant and table below assumes the sprites come back in
		/// the order those tables expect; if an atlas is rearranged, the tables must change with
		/// it. The game reference is stored first because the creation methods read prefabs from
		/// it.
		/// </summary>
		public SpriteManager (Game game_)
		{
				game = game_;

				colorSprites = Resources.LoadAll<Sprite> ("atlas_colors");

				uiSprites = Resources.LoadAll<Sprite> ("atlas_ui");

				terrainSprites = Resources.LoadAll<Sprite> ("terrain/atlas_terrain_sprites");
				buildingWoodSize1Sprites = Resources.LoadAll<Sprite> ("terrain/atlas_building_wood_size1_sprites");
				buildingWoodSize2Sprites = Resources.LoadAll<Sprite> ("terrain/atlas_building_wood_size2_sprites");
				buildingWoodSize3Sprites = Resources.LoadAll<Sprite> ("terrain/atlas_building_wood_size3_sprites");
				buildingStoneSize1Sprites = Resources.LoadAll<Sprite> ("terrain/atlas_building_stone_size1_sprites");
				buildingStoneSize2Sprites = Resources.LoadAll<Sprite> ("terrain/atlas_building_stone_size2_sprites");
				buildingStoneSize3Sprites = Resources.LoadAll<Sprite> ("terrain/atlas_building_stone_size3_sprites");
				// The size4 and size4b atlases are concatenated so one array serves stone sizeType
				// 3; e.g. if size4 held 4 sprites, index 4 would read the first size4b sprite.
				List<Sprite> s4Sprites = new List<Sprite> (Resources.LoadAll<Sprite> ("terrain/atlas_building_stone_size4_sprites"));
				s4Sprites.AddRange (Resources.LoadAll<Sprite> ("terrain/atlas_building_stone_size4b_sprites"));
				buildingStoneSize4Sprites = s4Sprites.ToArray ();
				buildingStoneSize5Sprites = Resources.LoadAll<Sprite> ("terrain/atlas_building_stone_size5_sprites");
				buildingStoneSize6Sprites = Resources.LoadAll<Sprite> ("terrain/atlas_building_stone_size6_sprites");
				buildingStoneSize9Sprites = Resources.LoadAll<Sprite> ("terrain/atlas_building_stone_size9_sprites");
				buildingStoneSize11Sprites = Resources.LoadAll<Sprite> ("terrain/atlas_building_stone_size11_sprites");
				roadPavedSprites = Resources.LoadAll<Sprite> ("terrain/atlas_road_paved_sprites");
				roadDirtSprites = Resources.LoadAll<Sprite> ("terrain/atlas_road_dirt_sprites");
				woodSprites = Resources.LoadAll<Sprite> ("terrain/atlas_woods_sprites");
				grainSprites = Resources.LoadAll<Sprite> ("terrain/atlas_grain_sprites");
				mapSprites = Resources.LoadAll<Sprite> ("terrain/atlas_map_sprites");
				map2Sprites = Resources.LoadAll<Sprite> ("terrain/atlas_map2_sprites");

				infantrySpritesGerman = Resources.LoadAll<Sprite> ("infantry/atlas_infantry_german_0");
				infantrySpritesGermanBroken = Resources.LoadAll<Sprite> ("infantry/atlas_infantry_german_broken_0");
				infantrySpritesRussian = Resources.LoadAll<Sprite> ("infantry/atlas_infantry_russian_0");
				infantrySpritesRussianBroken = Resources.LoadAll<Sprite> ("infantry/atlas_infantry_russian_broken_0");
				infantrySpritesAmerican = Resources.LoadAll<Sprite> ("infantry/atlas_infantry_american_0");
				infantrySpritesAmericanBroken = Resources.LoadAll<Sprite> ("infantry/atlas_infantry_american_broken_0");

				supportWeaponSpritesGerman = Resources.LoadAll<Sprite> ("sw/atlas_sw_german_0");
				supportWeaponSpritesRussian = Resources.LoadAll<Sprite> ("sw/atlas_sw_russian_0");
				supportWeaponSpritesAmerican = Resources.LoadAll<Sprite> ("sw/atlas_sw_american_0");

				gunSpritesRussian = Resources.LoadAll<Sprite> ("gun/atlas_gun_russian_0");

				counterFlagSprites = Resources.LoadAll<Sprite> ("status/atlas_status_counters_0");
				specialCountersSprites = Resources.LoadAll<Sprite> ("special counters/special_counters_0");

				gullySprites = Resources.LoadAll<Sprite> ("terrain/atlas_gully_sprites");

				particleSpritesSmoke = Resources.LoadAll<Sprite> ("particles/atlas_particle_sprites_0");
				particleSpritesExplosion0 = Resources.LoadAll<Sprite> ("particles/explosion_0");
				particleSpritesSmallArms = Resources.LoadAll<Sprite> ("particles/atlas_particle_sprites_1");

				// Built after the three particle arrays are loaded, since it stores their
				// references; filling it earlier would capture nulls.
				particleSprites = new Sprite[3][];
				particleSprites [0] = particleSpritesSmoke;
				particleSprites [1] = particleSpritesExplosion0;
				particleSprites [2] = particleSpritesSmallArms;




		}


		/// <summary>
		/// Positions in terrainSprites and, for the collider getters, in
		/// game.terrainColliderSpriteTerrainPrefabs; both arrays are read with the same constant.
		/// </summary>
		public static int SPRITE_TERRAIN_OPEN_GROUND = 0;
		public static int SPRITE_TERRAIN_ORCHARD = 1;
		public static int SPRITE_TERRAIN_OFFBOARD = 2;
		public static int SPRITE_TERRAIN_HEDGE = 3;
		public static int SPRITE_TERRAIN_WALL = 4;
		public static int SPRITE_TERRAIN_BRIDGE_PAVED = 5;

		/// <summary>
		/// Outer index into particleSprites, matching the order in which the constructor fills it.
		/// </summary>
		public static int SPRITE_PARTICLE_ATLAS_SMOKE = 0;
		public static int SPRITE_PARTICLE_ATLAS_EXPLOSION = 1;
		public static int SPRITE_PARTICLE_ATLAS_SMALL_ARMS = 2;

		/// <summary>
		/// Sprite indices within a particle atlas, passed as spriteIx to GetParticleSprite or
		/// CreateParticleSprite.
		/// </summary>
		public static int SPRITE_PARTICLE_SMOKE_ORIGINAL = 0;
		public static int SPRITE_PARTICLE_SMOKE_DISPERSED = 1;
		public static int SPRITE_PARTICLE_SMOKE_GRENADE = 2;
		public static int SPRITE_PARTICLE_PLACED_DC = 3;


		/// <summary>
		/// Keys for SPRITE_MAP_INDICES; only names listed in that dictionary can be passed to
		/// GetMapSprite.
		/// </summary>
		public static string SPRITE_MAP_LOS = "los";
		public static string SPRITE_MAP_SELECTION_HEX = "selectionhex";
		public static string SPRITE_MAP_SELECTION_HEX_OTHER = "selectionhexother";
		public static string SPRITE_MAP_SELECTION_HEXSIDE_SELF = "selectionhexsideself";
		public static string SPRITE_MAP_SELECTION_HEXVERTEX_SELF = "selectionhexvertexself";
		public static string SPRITE_MAP_SELECTION_HEXVERTEX_OTHER = "selectionhexvertexother";
		public static string SPRITE_MAP_GRID = "grid";
		public static string SPRITE_MAP_CURSOR_HEX = "cursorhex";
		public static string SPRITE_MAP_CURSOR_HEXSIDE = "cursorhexside";
		public static string SPRITE_MAP_CURSOR_HEXVERTEX = "cursorhexvertex";
		public static string SPRITE_MAP_ROUT_TARGET_HEX = "routtarget";
		public static string SPRITE_MAP_SETUP_AREA = "setuparea";
		public static string SPRITE_MAP_MULTIPLE_COUNTER_STACK = "multiplecounterstack";
		public static string SPRITE_MAP_SETUP_AREA_SELECT = "setupareaselect";
		public static string SPRITE_MAP_MOVEMENT_PATH = "movementpath";
		public static string SPRITE_MAP_ROUT_PATH = "routpath";

		/// <summary>
		/// Keys for SPRITE_MAP2_INDICES, read by GetMap2Sprite.
		/// </summary>
		public static string SPRITE_MAP2_STAIRWELL_SINGLE = "stairwellsingle";
		public static string SPRITE_MAP2_STAIRWELL_DOUBLE = "stairwelldouble";
		public static string SPRITE_MAP2_LEVEL_0 = "level0";
		public static string SPRITE_MAP2_LEVEL_1 = "level1";
		public static string SPRITE_MAP2_LEVEL_2 = "level2";
		public static string SPRITE_MAP2_LEVEL_3 = "level3";
		public static string SPRITE_MAP2_VICTORY_LOCATION = "victorylocation";
		public static string SPRITE_MAP2_CA_NOT_VALID = "coveredarcnotvalid";
		public static string SPRITE_MAP2_CA_VALID = "coveredarcvalid";
		public static string SPRITE_MAP2_WA_ADV = "walladv";
		public static string SPRITE_MAP2_CREST = "creststatus";
		public static string SPRITE_MAP2_CREST_DECL = "creststatusdeclared";


		/// <summary>
		/// Keys for SPRITE_COLOR_INDICES, read by GetColorSprite.
		/// </summary>
		public static string SPRITE_COLOR_YELLOW = "yellow";
		public static string SPRITE_COLOR_PURPLE = "purple";
		public static string SPRITE_COLOR_TURQUOISE = "turquoise";
		public static string SPRITE_COLOR_ORANGE_DARK = "orangedark";
		public static string SPRITE_COLOR_ORANGE_LIGHT = "orangelight";
		public static string SPRITE_COLOR_RED = "red";
		public static string SPRITE_COLOR_IS_BROKEN = "isbroken";
		public static string SPRITE_COLOR_BLUE_DARK = "bluedark";
		public static string SPRITE_COLOR_GREEN = "green";
		public static string SPRITE_COLOR_LIGHT_GREEN = "lightgreen";
		public static string SPRITE_COLOR_MUST_ROUT = "mustrout";
		public static string SPRITE_COLOR_CAN_ROUT = "canrout";

		/// <summary>
		/// Extra keys in SPRITE_SPECIAL_COUNTERS_INDICES for overlays that are not counter types of
		/// their own.
		/// </summary>
		public static string SPRITE_DISMANTLED_SW = "dismantledsw";
		public static string SPRITE_MALFUNCTIONED_SW = "malfunctionedsw";

		/// <summary>
		/// Local scales applied to child objects after they are parented to a counter, so each is
		/// relative to the counter's own scale.
		/// </summary>
		private static float LEVEL_FLAG_SCALE = 0.24f;
		private static float REPORT_BUTTON_SCALE = 0.6f;
		private static float COUNTER_NAME_SCALE = 0.1f;
		private static float REPORT_MULTIPLE_COUNTERS_ICON_SCALE = 0.3f;
		private static float DISMANTLED_OVERLAY_SCALE = 0.4f;

		/// <summary>
		/// Text colour for counter names: each channel at a quarter of full intensity.
		/// </summary>
		private static Color COLOR_COUNTER_NAME_GREY = new Color (0.25f, 0.25f, 0.25f);

		/// <summary>
		/// Maps map-sprite names to positions in mapSprites. SPRITE_MAP_SETUP_AREA and
		/// SPRITE_MAP_SETUP_AREA_SELECT both resolve to 10 and so return the same sprite. A name
		/// with no entry here, such as SPRITE_MAP_LOS or SPRITE_MAP_SELECTION_HEXVERTEX_OTHER,
		/// makes the dictionary indexer throw KeyNotFoundException.
		/// </summary>
		private static Dictionary<string, int> SPRITE_MAP_INDICES = new Dictionary<string, int> () {
				{ SPRITE_MAP_SELECTION_HEX, 0 },
				{ SPRITE_MAP_GRID, 1 },
				{ SPRITE_MAP_CURSOR_HEX, 2 },
				{ SPRITE_MAP_CURSOR_HEXSIDE, 3 },
				{ SPRITE_MAP_ROUT_TARGET_HEX, 6 },
				{ SPRITE_MAP_SELECTION_HEX_OTHER, 7 },
				{ SPRITE_MAP_SELECTION_HEXSIDE_SELF, 8 },
				{ SPRITE_MAP_MULTIPLE_COUNTER_STACK, 9 },
				{ SPRITE_MAP_SETUP_AREA, 10 },
				{ SPRITE_MAP_MOVEMENT_PATH, 11 },
				{ SPRITE_MAP_SELECTION_HEXVERTEX_SELF, 12 },
				{ SPRITE_MAP_SETUP_AREA_SELECT, 10 },
				{ SPRITE_MAP_CURSOR_HEXVERTEX, 14 },
				{ SPRITE_MAP_ROUT_PATH, 15 }
		};

		/// <summary>
		/// Maps map2 names to positions in map2Sprites. The four level entries sit at 12 to 15, the
		/// same positions AddLevelFlag reaches by adding the level to 12.
		/// </summary>
		private static Dictionary<string, int> SPRITE_MAP2_INDICES = new Dictionary<string, int> () {
				{ SPRITE_MAP2_STAIRWELL_SINGLE, 0 },
				{ SPRITE_MAP2_STAIRWELL_DOUBLE, 1 },
				{ SPRITE_MAP2_LEVEL_0, 12 },
				{ SPRITE_MAP2_LEVEL_1, 13 },
				{ SPRITE_MAP2_LEVEL_2, 14 },
				{ SPRITE_MAP2_LEVEL_3, 15 },
				{ SPRITE_MAP2_VICTORY_LOCATION, 4 },
				{ SPRITE_MAP2_CA_NOT_VALID, 5 },
				{ SPRITE_MAP2_CA_VALID, 6 },
				{ SPRITE_MAP2_WA_ADV, 7 },
				{ SPRITE_MAP2_CREST, 8 },
				{ SPRITE_MAP2_CREST_DECL, 9 }
		};

		/// <summary>
		/// Maps colour names to positions in colorSprites; SPRITE_COLOR_IS_BROKEN shares 5 with
		/// SPRITE_COLOR_RED, so both return the same sprite.
		/// </summary>
		private static Dictionary<string, int> SPRITE_COLOR_INDICES = new Dictionary<string, int> () {
				{ SPRITE_COLOR_YELLOW, 0 },
				{ SPRITE_COLOR_PURPLE, 1 },
				{ SPRITE_COLOR_TURQUOISE, 2 },
				{ SPRITE_COLOR_ORANGE_DARK, 3 },
				{ SPRITE_COLOR_ORANGE_LIGHT, 4 },
				{ SPRITE_COLOR_RED, 5 },
				{ SPRITE_COLOR_BLUE_DARK, 6 },
				{ SPRITE_COLOR_GREEN, 7 },
				{ SPRITE_COLOR_LIGHT_GREEN, 8 },
				{ SPRITE_COLOR_MUST_ROUT, 9 },
				{ SPRITE_COLOR_CAN_ROUT, 10 },
				{ SPRITE_COLOR_IS_BROKEN, 5 }
		};

		/// <summary>
		/// Keyed by Type.ToString(), which is the full type name, so a lookup must use
		/// GetType().ToString() of the exact runtime class; a subclass without its own entry throws
		/// KeyNotFoundException. Crew shares 1 with HalfSquad, and "Concealed" is the index used
		/// for any concealed unit, including every Dummy.
		/// </summary>
		private static Dictionary<string, int> SPRITE_INFANTRY_INDICES = new Dictionary<string, int> () {
				{ typeof(Squad).ToString (), 0 },
				{ typeof(HalfSquad).ToString (), 1 },
				{ typeof(Leader).ToString (), 2 },
				{ typeof(Sniper).ToString (), 3 },
				{ "Concealed", 4 },
				{ typeof(Crew).ToString (), 1 }
		};

		/// <summary>
		/// Keyed the same way as SPRITE_INFANTRY_INDICES; "Concealed" at 5 is used when the
		/// possessing infantry is concealed from the viewer.
		/// </summary>
		private static Dictionary<string, int> SPRITE_SW_INDICES = new Dictionary<string, int> () {
				{ typeof(LightMachineGun).ToString (), 0 },
				{ typeof(MediumMachineGun).ToString (), 1 },
				{ typeof(HeavyMachineGun).ToString (), 2 },
				{ typeof(Flamethrower).ToString (), 3 },
				{ typeof(DemolitionCharge).ToString (), 4 },
				{ "Concealed", 5 }
		};

		/// <summary>
		/// "Concealed" is 0 here, so, unlike the infantry and support weapon atlases, the concealed
		/// picture comes first in the gun atlas.
		/// </summary>
		private static Dictionary<string, int> SPRITE_GUN_INDICES = new Dictionary<string, int> () {
				{ "Concealed", 0 },
				{ typeof(InfantryHowitzer).ToString (), 1 }
		};

		/// <summary>
		/// Positions in specialCountersSprites. Rubble's 6 is a base: CreateCounterSprite adds the
		/// rubble type plus 2 for ground level, so type 1 on ground level reads 6 + 1 + 2 = 9, just
		/// below Trench at 10.
		/// </summary>
		private static Dictionary<string, int> SPRITE_SPECIAL_COUNTERS_INDICES = new Dictionary<string, int> () {
				{ typeof(ResidualFirepower).ToString (), 0 },
				{ typeof(PlacedDC).ToString (), 1 },
				{ typeof(Acquired).ToString (), 2 },
				{ SPRITE_DISMANTLED_SW, 3 },
				{ SPRITE_MALFUNCTIONED_SW, 4 },
				{ typeof(FireLaneResidualFirepower).ToString (), 5 },
				{ typeof(Rubble).ToString (), 6 },
				{ typeof(Trench).ToString (), 10 },
				{ typeof(Foxhole).ToString (), 11 }
		};

		/// <summary>
		/// Collider tables map a terrain's connection, junction or variant value to an index into
		/// one of Game's collider prefab arrays. Grain values 0 to 4 map to themselves; any other
		/// value throws KeyNotFoundException in GetGrainTerrainWithCollider.
		/// </summary>
		private static Dictionary<int, int> TERRAIN_COLLIDER_SPRITES_GRAIN = new Dictionary<int, int> () {
				{ 0, 0 },
				{ 1, 1 },
				{ 2, 2 },
				{ 3, 3 },
				{ 4, 4 }
		};

		/// <summary>
		/// The wooden building tables share game.terrainColliderSpriteBuildingWoodPrefabs: size 1
		/// takes prefabs 0 to 7, size 2 takes 8 to 11 and size 3 takes 12 to 15, so each table
		/// offsets its variant into its own run.
		/// </summary>
		private static Dictionary<int, int> TERRAIN_COLLIDER_SPRITES_BUILDING_WOOD_SIZE_1 = new Dictionary<int, int> () {
				{ 0, 0 },
				{ 1, 1 },
				{ 2, 2 },
				{ 3, 3 },
				{ 4, 4 },
				{ 5, 5 },
				{ 6, 6 },
				{ 7, 7 }
		};

		/// <summary>
		/// Variant v of a size-2 wooden building uses prefab 8 + v, e.g. variant 2 uses 10.
		/// </summary>
		private static Dictionary<int, int> TERRAIN_COLLIDER_SPRITES_BUILDING_WOOD_SIZE_2 = new Dictionary<int, int> () {
				{ 0, 8 },
				{ 1, 9 },
				{ 2, 10 },
				{ 3, 11 }
		};

		/// <summary>
		/// Variant v of a size-3 wooden building uses prefab 12 + v.
		/// </summary>
		private static Dictionary<int, int> TERRAIN_COLLIDER_SPRITES_BUILDING_WOOD_SIZE_3 = new Dictionary<int, int> () {
				{ 0, 12 },
				{ 1, 13 },
				{ 2, 14 },
				{ 3, 15 }
		};

		/// <summary>
		/// Keys 0 to 13 map to themselves in the stone prefab array. Rowhouses also use this table
		/// with their variant shifted by 8, so only rowhouse variants 0 to 5 have an entry.
		/// </summary>
		private static Dictionary<int, int> TERRAIN_COLLIDER_SPRITES_BUILDING_STONE_SIZE_1 = new Dictionary<int, int> () {
				{ 0, 0 },
				{ 1, 1 },
				{ 2, 2 },
				{ 3, 3 },
				{ 4, 4 },
				{ 5, 5 },
				{ 6, 6 },
				{ 7, 7 },
				{ 8, 8 },
				{ 9, 9 },
				{ 10, 10 },
				{ 11, 11 },
				{ 12, 12 },
				{ 13, 13 }
		};

		/// <summary>
		/// Variant v uses stone prefab 16 + v, for v from 0 to 7.
		/// </summary>
		private static Dictionary<int, int> TERRAIN_COLLIDER_SPRITES_BUILDING_STONE_SIZE_2 = new Dictionary<int, int> () {
				{ 0, 16 },
				{ 1, 17 },
				{ 2, 18 },
				{ 3, 19 },
				{ 4, 20 },
				{ 5, 21 },
				{ 6, 22 },
				{ 7, 23 }
		};

		/// <summary>
		/// Variant v uses stone prefab 24 + v.
		/// </summary>
		private static Dictionary<int, int> TERRAIN_COLLIDER_SPRITES_BUILDING_STONE_SIZE_3 = new Dictionary<int, int> () {
				{ 0, 24 },
				{ 1, 25 },
				{ 2, 26 },
				{ 3, 27 }
		};

		/// <summary>
		/// Variants 0 to 3 use prefabs 28 to 31, while variants 4 and 5 jump to 40 and 41, past the
		/// prefabs claimed by the size-5, size-6, size-9 and size-11 tables.
		/// </summary>
		private static Dictionary<int, int> TERRAIN_COLLIDER_SPRITES_BUILDING_STONE_SIZE_4 = new Dictionary<int, int> () {
				{ 0, 28 },
				{ 1, 29 },
				{ 2, 30 },
				{ 3, 31 },
				{ 4, 40 },
				{ 5, 41 }
		};

		/// <summary>
		/// Variant v uses stone prefab 32 + v.
		/// </summary>
		private static Dictionary<int, int> TERRAIN_COLLIDER_SPRITES_BUILDING_STONE_SIZE_5 = new Dictionary<int, int> () {
				{ 0, 32 },
				{ 1, 33 },
				{ 2, 34 },
				{ 3, 35 }
		};

		/// <summary>
		/// Variants 0 to 2 use prefabs 35, 36 and 39; prefabs 37 and 38 are taken by the factory
		/// tables.
		/// </summary>
		private static Dictionary<int, int> TERRAIN_COLLIDER_SPRITES_BUILDING_STONE_SIZE_6 = new Dictionary<int, int> () {
				{ 0, 35 },
				{ 1, 36 },
				{ 2, 39 }
		};

		/// <summary>
		/// Factory sizeType 0 lists a single variant, using stone prefab 37.
		/// </summary>
		private static Dictionary<int, int> TERRAIN_COLLIDER_SPRITES_BUILDING_STONE_SIZE_9 = new Dictionary<int, int> () {
				{ 0, 37 }
		};

		/// <summary>
		/// Every factory sizeType other than 0 comes here; only variant 0 is listed, using stone
		/// prefab 38.
		/// </summary>
		private static Dictionary<int, int> TERRAIN_COLLIDER_SPRITES_BUILDING_STONE_SIZE_11 = new Dictionary<int, int> () {
				{ 0, 38 }
		};

		/// <summary>
		/// Wood connection types 0 to 12 map to the same index in
		/// game.terrainColliderSpriteWoodPrefabs.
		/// </summary>
		private static Dictionary<int, int> TERRAIN_COLLIDER_SPRITES_WOOD = new Dictionary<int, int> () {
				{ 0, 0 },
				{ 1, 1 },
				{ 2, 2 },
				{ 3, 3 },
				{ 4, 4 },
				{ 5, 5 },
				{ 6, 6 },
				{ 7, 7 },
				{ 8, 8 },
				{ 9, 9 },
				{ 10, 10 },
				{ 11, 11 },
				{ 12, 12 },
		};

		/// <summary>
		/// Gully junction types 0 to 11 map to the same index in
		/// game.terrainColliderSpriteGullyPrefabs.
		/// </summary>
		private static Dictionary<int, int> TERRAIN_COLLIDER_SPRITES_GULLY = new Dictionary<int, int> () {
				{ 0, 0 },
				{ 1, 1 },
				{ 2, 2 },
				{ 3, 3 },
				{ 4, 4 },
				{ 5, 5 },
				{ 6, 6 },
				{ 7, 7 },
				{ 8, 8 },
				{ 9, 9 },
				{ 10, 10 },
				{ 11, 11 }
		};




		/// <summary>
		/// Positions in uiSprites read through GetUISprite; 2 and 3 have no constant here.
		/// </summary>
		public static int UI_SMC_NOT_LOCKED = 0;
		public static int UI_SMC_LOCKED = 1;
		public static int UI_SHOW = 4;
		public static int UI_VICTORY_OBJECTIVES = 5;
		public static int UI_SCENARIO_DESCRIPTION = 6;
		public static int UI_SHOW_HIDE_COUNTERS = 7;
		public static int UI_FOLLOW_MODE = 8;
		public static int UI_SELECT = 9;
		public static int UI_REPORT = 10;
		public static int UI_SHOW_HIDE_MOVING_COUNTERS_ONLY = 11;
		public static int UI_SHOW_COUNTER_NAMES = 12;
		public static int UI_SHOW_KIA = 13;

		/// <summary>
		/// Label text colours for counter flags, indexed by the same
		/// CounterFlag.SPRITE_ATLAS_INDICES value as counterFlagSprites, so this array needs an
		/// entry for each flag atlas index in use. Each channel is written as a 0 to 255 value
		/// divided by 255 to give Unity's 0 to 1 range.
		/// </summary>
		private static Color[] COUNTER_FLAG_LABEL_COLORS = new Color[] {
				new Color (54.0f / 255.0f, 123.0f / 255.0f, 248.0f / 255.0f), //	"bluedark",
				new Color (227.0f / 255.0f, 133.0f / 255.0f, 2.0f / 255.0f), //    "orangedark",
				new Color (209.0f / 255.0f, 20.0f / 255.0f, 20.0f / 255.0f), //    "red",
				new Color (189.0f / 255.0f, 43.0f / 255.0f, 242.0f / 255.0f), //    "purple",
				new Color (170.0f / 255.0f, 204.0f / 255.0f, 0.0f / 255.0f), //    "lightgreen",
				new Color (0.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f), //    "black",
     new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f),  //    "white",
     new Color(0.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f),  //    "black",
     new Color(0.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f),  //    "black",
     new Color(0.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f),  //    "black",
     new Color(0.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f),  //    "black",
     new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f)  //    "white"
};



		/**********
        COUNTERS
        ***********/

		public GameObject CreateSprite (Sprite sprite, int sortingOrder, int layer, Vector3 pos)
		{
				// Instantiates game.spritePrefab at pos, which must carry a SpriteRenderer, and
				// sizes it so its rendered width equals Map.SCALE. The same factor is used for x
				// and y, which keeps the sprite's aspect ratio; e.g. for a prefab at unit scale, a
				// sprite 2 units wide under a Map.SCALE of 1 gets a local scale of 0.5.
				GameObject spriteCounter = Object.Instantiate (game.spritePrefab, pos, Quaternion.identity) as GameObject;
				spriteCounter.layer = layer;

				SpriteRenderer spriteRenderer = spriteCounter.GetComponent<SpriteRenderer> ();
				spriteRenderer.sprite = sprite; 
				spriteRenderer.sortingOrder = sortingOrder;
				// The bounds come from the sprite assigned just above, which is why the scale is
				// computed only after the sprite is set.
				spriteCounter.transform.localScale = new Vector3 (Map.SCALE / spriteRenderer.bounds.size.x, Map.SCALE / spriteRenderer.bounds.size.x, 1.0f);

				return spriteCounter;
		}

		/// <summary>
		/// Creates a sprite from particleSprites[atlasIx][spriteIx] on the map-counter layer at the
		/// particle sorting order, then multiplies the width-fitted scale by scale, so 0.5 draws it
		/// at half the Map.SCALE width. The object is named "Particle" and its transform is passed
		/// to game.vM.Display under "ShowParticle" before it is returned.
		/// </summary>
		public GameObject CreateParticleSprite (Vector3 pos, int atlasIx, int spriteIx, float scale)
		{

				Sprite spr = GetParticleSprite (atlasIx, spriteIx);
				GameObject sprObject = CreateSprite (spr, MapView.SPRITE_PARTICLE_SORTING_ORDER, Game.LAYER_MASK_MAP_COUNTER, pos);
				sprObject.name = "Particle";
				sprObject.transform.localScale *= scale;

				game.vM.Display ("ShowParticle", new object[]{ sprObject.transform });

				return sprObject; 
		}

		/// <summary>
		/// Builds the GameObject for one counter. The first pass picks a prefab from the counter's
		/// kind and concealment and fills its TextMesh children; the second assigns the atlas
		/// sprite and adds name, flags, overlays, level flag and report button as children; the
		/// last step fits the width to Map.SCALE, applies sorting layer and order and tags the
		/// object with c.id. numberOfFlagsRendered is written only when addFlag is set for a unit
		/// or weapon.
		/// </summary>
		public GameObject CreateCounterSprite (int layer, string sortingLayer, Counter c, Vector3 pos,
		                                       Material spriteMaterial, Material fontMaterial, bool addFlag, ref int numberOfFlagsRendered,
		                                       bool addReportButton = false, bool showReportButtonChanged = false, bool ccConcealedWithStrength = false,
		                                       bool addCounterName = true)
		{
				// Each branch below assigns this; the shared steps after the branches need one of
				// them to have run.
				GameObject spriteCounter = null;

				// Set when the viewer must not see the counter's identity; it later selects the
				// "Concealed" sprite index and the "?" name.
				bool isConcealed = false;

				if (c.Is (typeof(PlayerCounter))) {
						PlayerCounter pc = (PlayerCounter)c;

						if (pc.Is (typeof(Unit))) {
								Unit unit = (Unit)pc;

								// && binds tighter than ||, so a Dummy counts as concealed whoever
								// owns it, while any other unit is concealed only when it belongs
								// to someone other than game.ww2t.guiActor and IsConcealed() is
								// true.
								if (unit.owner != game.ww2t.guiActor && unit.IsConcealed () || unit.Is (typeof(Dummy))) {
										isConcealed = true;
								} else {
										// Clearing the flag for visible units means the
										// masked-strength display applies only to concealed
										// counters; a visible unit always shows its real values.
										ccConcealedWithStrength = false;
								}

								// A concealed unit drawn without the strength request gets the
								// bare sprite prefab, with no text children to fill.
								if (isConcealed && !ccConcealedWithStrength) {
										spriteCounter = Object.Instantiate (game.spritePrefab, pos, Quaternion.identity) as GameObject;
										spriteCounter.name = "Concealed Unit";
								} else if (c.Is (typeof(MMC))) {
										MMC mmc = (MMC)c;

										spriteCounter = Object.Instantiate (game.mmcPrefab, pos, Quaternion.identity) as GameObject;

										// Firepower label: in the concealed-strength view a broken
										// MMC shows 0 rather than blank; outside it a broken MMC
										// shows nothing. An unbroken MMC shows its fp in both
										// cases.
										TextMesh text = spriteCounter.transform.FindChild ("firepower").GetComponent<TextMesh> (); 
										if (ccConcealedWithStrength) {
												if (mmc.isBroken) {
														text.text = "0";
												} else {
														text.text = mmc.fp.ToString ();
												}
										} else {
												if (mmc.isBroken) {
														text.text = string.Empty;
												} else {
														text.text = mmc.fp.ToString ();
												}
										}
										// Labels sit one sorting step above the counter sprite,
										// which receives c.GetSorting() at the end of this method,
										// so the text is drawn on top of it.
										text.GetComponent<Renderer> ().material = fontMaterial;
										text.GetComponent<Renderer> ().sortingLayerName = sortingLayer;
										text.GetComponent<Renderer> ().sortingOrder = c.GetSorting () + 1;
										text.gameObject.layer = layer;

										text = spriteCounter.transform.FindChild ("range").GetComponent<TextMesh> (); 
										// Range is hidden both for a broken MMC and in the
										// concealed-strength view.
										if (mmc.isBroken || ccConcealedWithStrength) {
												text.text = string.Empty;
										} else {
												text.text = mmc.range.ToString ();
										}
										text.GetComponent<Renderer> ().material = fontMaterial;
										text.GetComponent<Renderer> ().sortingLayerName = sortingLayer;
										text.GetComponent<Renderer> ().sortingOrder = c.GetSorting () + 1;
										text.gameObject.layer = layer;

										// Morale is blank in the concealed-strength view; a broken
										// MMC shows brokenMorale with a trailing asterisk when
										// canSelfRally is set, e.g. 7*; otherwise GetMorale() is
										// shown.
										text = spriteCounter.transform.FindChild ("morale").GetComponent<TextMesh> (); 
										if (ccConcealedWithStrength) {
												text.text = string.Empty;
										} else if (mmc.isBroken) {
												text.text = mmc.brokenMorale.ToString ();
												if (mmc.canSelfRally) {
														text.text += "*";
												}
										} else {
												text.text = mmc.GetMorale ().ToString ();
										}
										text.GetComponent<Renderer> ().material = fontMaterial;
										text.GetComponent<Renderer> ().sortingLayerName = sortingLayer;
										text.GetComponent<Renderer> ().sortingOrder = c.GetSorting () + 1;
										text.gameObject.layer = layer;

										// The spraying-fire and assault-fire marks are an
										// underscore, shown only when the capability is set and
										// the MMC is neither broken nor drawn in the
										// concealed-strength view.
										text = spriteCounter.transform.FindChild ("SprayingFire").GetComponent<TextMesh> (); 
										if (mmc.sprayingFire) {
												if (mmc.isBroken || ccConcealedWithStrength) {
														text.text = string.Empty;
												} else {
														text.text = "_";
												}
										} else {
												text.text = string.Empty;
										}
										text.GetComponent<Renderer> ().material = fontMaterial;
										text.GetComponent<Renderer> ().sortingLayerName = sortingLayer;
										text.GetComponent<Renderer> ().sortingOrder = c.GetSorting () + 1;
										text.gameObject.layer = layer;

										text = spriteCounter.transform.FindChild ("AssaultFire").GetComponent<TextMesh> (); 
										if (mmc.assaultFire) {
												if (mmc.isBroken || ccConcealedWithStrength) {
														text.text = string.Empty;
												} else {
														text.text = "_";
												}
										} else {
												text.text = string.Empty;
										}
										text.GetComponent<Renderer> ().material = fontMaterial;
										text.GetComponent<Renderer> ().sortingLayerName = sortingLayer;
										text.GetComponent<Renderer> ().sortingOrder = c.GetSorting () + 1;
										text.gameObject.layer = layer;

										// The smoke exponent appears only when it is above zero
										// and the same hiding conditions do not apply; zero or a
										// negative value leaves the field empty.
										text = spriteCounter.transform.FindChild ("smoke").GetComponent<TextMesh> (); 
										if (mmc.smokePlacementExponent > 0) {
												if (mmc.isBroken || ccConcealedWithStrength) {
														text.text = string.Empty;
												} else {
														text.text = mmc.smokePlacementExponent.ToString ();
												}
										} else {
												text.text = string.Empty;
										}
										text.GetComponent<Renderer> ().material = fontMaterial;
										text.GetComponent<Renderer> ().sortingLayerName = sortingLayer;
										text.GetComponent<Renderer> ().sortingOrder = c.GetSorting () + 1;
										text.gameObject.layer = layer;
								} else if (c.Is (typeof(Leader))) {
										Leader leader = (Leader)c;

										spriteCounter = Object.Instantiate (game.leaderPrefab, pos, Quaternion.identity) as GameObject;

										TextMesh text = spriteCounter.transform.FindChild ("DRM").GetComponent<TextMesh> (); 
										// A plus sign is prefixed only for zero or positive DRMs,
										// since a negative number already prints its minus; e.g. 0
										// shows +0 and -1 shows -1.
										string plus = leader.GetLeadershipDRM () >= 0 ? "+" : string.Empty;
										if (ccConcealedWithStrength) {
												text.text = string.Empty;
										} else {
												text.text = plus + leader.GetLeadershipDRM ();
										}
										text.GetComponent<Renderer> ().material = fontMaterial;
										text.GetComponent<Renderer> ().sortingLayerName = sortingLayer;
										text.GetComponent<Renderer> ().sortingOrder = c.GetSorting () + 1;
										text.gameObject.layer = layer;

										// In the concealed-strength view the leader's morale shows
										// the fixed text 1 and the DRM is blanked.
										text = spriteCounter.transform.FindChild ("Morale").GetComponent<TextMesh> (); 
										if (ccConcealedWithStrength) {
												text.text = "1";
										} else {
												text.text = leader.GetMorale ().ToString ();
										}
										text.GetComponent<Renderer> ().material = fontMaterial;
										text.GetComponent<Renderer> ().sortingLayerName = sortingLayer;
										text.GetComponent<Renderer> ().sortingOrder = c.GetSorting () + 1;
										text.gameObject.layer = layer;
								}
						} else if (c.Is (typeof(SupportWeapon))) {
								SupportWeapon sw = (SupportWeapon)c;

								// A support weapon is drawn concealed only when it is possessed by
								// infantry that belongs to someone other than the GUI actor and is
								// concealed; an unpossessed weapon is always drawn openly.
								if (sw.isPossessed && sw.isPossessedByInfantry != null && sw.isPossessedByInfantry.owner != game.ww2t.guiActor && sw.isPossessedByInfantry.IsConcealed ()) {
										isConcealed = true;
										spriteCounter = Object.Instantiate (game.spritePrefab, pos, Quaternion.identity) as GameObject;
										spriteCounter.name = "Concealed SW";
								} else {
										spriteCounter = Object.Instantiate (game.supportWeaponPrefab, pos, Quaternion.identity) as GameObject;
										// Weapons for which HasFirepower() is false get the prefab
										// with its text fields left as the prefab sets them.
										if (sw.HasFirepower ()) {
												TextMesh text = spriteCounter.transform.FindChild ("Firepower").GetComponent<TextMesh> (); 
												// A malfunctioned weapon blanks its firepower, range
												// and spraying-fire mark.
												if (sw.isMalfunctioned) {
														text.text = string.Empty;
												} else {
														text.text = sw.GetFP ().ToString ();
												}
												text.GetComponent<Renderer> ().material = fontMaterial;
												text.GetComponent<Renderer> ().sortingLayerName = sortingLayer;
												text.GetComponent<Renderer> ().sortingOrder = c.GetSorting () + 1;
												text.gameObject.layer = layer;

												text = spriteCounter.transform.FindChild ("Range").GetComponent<TextMesh> (); 
												if (sw.isMalfunctioned) {
														text.text = string.Empty;
												} else {
														text.text = sw.GetRange ().ToString ();
												}
												text.GetComponent<Renderer> ().material = fontMaterial;
												text.GetComponent<Renderer> ().sortingLayerName = sortingLayer;
												text.GetComponent<Renderer> ().sortingOrder = c.GetSorting () + 1;
												text.gameObject.layer = layer;

												text = spriteCounter.transform.FindChild ("SprayingFire").GetComponent<TextMesh> (); 
												if (sw.sprayingFire) {
														if (sw.isMalfunctioned) {
																text.text = string.Empty;
														} else {
																text.text = "_";
														}
												} else {
														text.text = string.Empty;
												}
												text.GetComponent<Renderer> ().material = fontMaterial;
												text.GetComponent<Renderer> ().sortingLayerName = sortingLayer;
												text.GetComponent<Renderer> ().sortingOrder = c.GetSorting () + 1;
												text.gameObject.layer = layer;
										}
								}
						} else if (c.Is (typeof(Gun))) {
								Gun gun = (Gun)c;

								// Same concealment rule as for support weapons, applied to the
								// gun's possessing infantry.
								if (gun.isPossessed && gun.isPossessedByInfantry != null && gun.isPossessedByInfantry.owner != game.ww2t.guiActor && gun.isPossessedByInfantry.IsConcealed ()) {
										isConcealed = true;
										spriteCounter = Object.Instantiate (game.spritePrefab, pos, Quaternion.identity) as GameObject;
										spriteCounter.name = "Concealed Gun/Vehicle";
								} else {
										spriteCounter = Object.Instantiate (game.gunPrefab, pos, Quaternion.identity) as GameObject;

										TextMesh text = spriteCounter.transform.FindChild ("Caliber").GetComponent<TextMesh> (); 
										if (gun.isMalfunctioned) {
												text.text = string.Empty;
										} else {
												text.text = gun.GetCaliber ().ToString ();
										}
										text.GetComponent<Renderer> ().material = fontMaterial;
										text.GetComponent<Renderer> ().sortingLayerName = sortingLayer;
										text.GetComponent<Renderer> ().sortingOrder = c.GetSorting () + 1;
										text.gameObject.layer = layer;

										text = spriteCounter.transform.FindChild ("Type").GetComponent<TextMesh> (); 
										// The type text is looked up by the gun's runtime type
										// name, and ammo and target type by wouldBeAmmo and
										// wouldBeTargetType; unlike the calibre, these stay
										// visible when the gun is malfunctioned.
										text.text = Gun.GUN_TYPES [gun.GetType ().ToString ()];
										text.GetComponent<Renderer> ().material = fontMaterial;
										text.GetComponent<Renderer> ().sortingLayerName = sortingLayer;
										text.GetComponent<Renderer> ().sortingOrder = c.GetSorting () + 1;
										text.gameObject.layer = layer;

										text = spriteCounter.transform.FindChild ("Ammo").GetComponent<TextMesh> (); 
										text.text = Gun.AMMO_TYPES [gun.wouldBeAmmo];
										text.GetComponent<Renderer> ().material = fontMaterial;
										text.GetComponent<Renderer> ().sortingLayerName = sortingLayer;
										text.GetComponent<Renderer> ().sortingOrder = c.GetSorting () + 1;
										text.gameObject.layer = layer;

										text = spriteCounter.transform.FindChild ("TargetType").GetComponent<TextMesh> (); 
										text.text = Gun.TARGET_TYPES [gun.wouldBeTargetType];
										text.GetComponent<Renderer> ().material = fontMaterial;
										text.GetComponent<Renderer> ().sortingLayerName = sortingLayer;
										text.GetComponent<Renderer> ().sortingOrder = c.GetSorting () + 1;
										text.gameObject.layer = layer;
								}
						} else if (c.Is (typeof(Sniper))) {
								// Sniper counters get the bare sprite prefab; their picture is
								// chosen in the second pass.
								spriteCounter = Object.Instantiate (game.spritePrefab, pos, Quaternion.identity) as GameObject;
								spriteCounter.name = "Sniper Counter";
						}
				} else if (c.Is (typeof(MapCounter))) {
						if (c.Is (typeof(ResidualFirepower))) {
								ResidualFirepower rfc = (ResidualFirepower)c;

								spriteCounter = Object.Instantiate (game.residualFirepowerPrefab, pos, Quaternion.identity) as GameObject;

								TextMesh text = spriteCounter.transform.FindChild ("Label").GetComponent<TextMesh> (); 
								// Adding string.Empty turns the firepower value into its text.
								text.text = rfc.fp + string.Empty;
								text.GetComponent<Renderer> ().material = fontMaterial;
								text.GetComponent<Renderer> ().sortingOrder = c.GetSorting () + 1;
								text.gameObject.layer = layer;

								// Map counters are named after their hex coordinates, e.g.
								// "Residual Firepower 3,7" for a hex at x 3, y 7.
								spriteCounter.name = "Residual Firepower " + c.hex.x + "," + c.hex.y;
						} else if (c.Is (typeof(FireLaneResidualFirepower))) {
								FireLaneResidualFirepower flrfc = (FireLaneResidualFirepower)c;

								spriteCounter = Object.Instantiate (game.residualFirepowerPrefab, pos, Quaternion.identity) as GameObject;

								TextMesh text = spriteCounter.transform.FindChild ("Label").GetComponent<TextMesh> (); 
								text.text = flrfc.fp + string.Empty;
								text.GetComponent<Renderer> ().material = fontMaterial;
								text.GetComponent<Renderer> ().sortingOrder = c.GetSorting () + 1;
								text.gameObject.layer = layer;
								spriteCounter.transform.localScale *= 1.5f;

								spriteCounter.name = "Fire Lane Residual Firepower " + c.hex.x + "," + c.hex.y;
						} else if (c.Is (typeof(Rubble))) {
								spriteCounter = Object.Instantiate (game.spritePrefab, pos, Quaternion.identity) as GameObject;
								// Rubble, foxhole and trench use the plain sprite prefab; the
								// sprite itself comes from specialCountersSprites in the second
								// pass.
								spriteCounter.GetComponent<Renderer> ().sortingOrder = c.GetSorting ();
								spriteCounter.name = "Rubble " + c.hex.x + "," + c.hex.y;
						} else if (c.Is (typeof(Foxhole))) {
								spriteCounter = Object.Instantiate (game.spritePrefab, pos, Quaternion.identity) as GameObject;
								spriteCounter.GetComponent<Renderer> ().sortingOrder = c.GetSorting ();
								spriteCounter.name = "Foxhole " + c.hex.x + "," + c.hex.y;
						} else if (c.Is (typeof(Trench))) {
								spriteCounter = Object.Instantiate (game.spritePrefab, pos, Quaternion.identity) as GameObject;
								spriteCounter.GetComponent<Renderer> ().sortingOrder = c.GetSorting ();
								spriteCounter.name = "Trench " + c.hex.x + "," + c.hex.y;
						} else if (c.Is (typeof(Acquired))) {
								Acquired acq = (Acquired)c;

								spriteCounter = Object.Instantiate (game.acquiredPrefab, pos, Quaternion.identity) as GameObject;

								TextMesh text = spriteCounter.transform.FindChild ("Label").GetComponent<TextMesh> (); 
								// Shows the acquisition DRM as the label text.
								text.text = acq.drm + string.Empty;
								text.GetComponent<Renderer> ().material = fontMaterial;
								text.GetComponent<Renderer> ().sortingOrder = c.GetSorting () + 1;
								text.gameObject.layer = layer;

								spriteCounter.name = "Acquired " + c.hex.x + "," + c.hex.y;
						}
				}

				// Shared steps for every counter kind: the layer and sprite material are applied
				// to the root here, while each child object sets its own.
				spriteCounter.layer = layer;

				SpriteRenderer spriteRenderer = spriteCounter.GetComponent<SpriteRenderer> ();
				spriteRenderer.material = spriteMaterial;

				if (c.Is (typeof(PlayerCounter))) {
						PlayerCounter pc = (PlayerCounter)c;

						if (addCounterName) {
								// Concealed counters are named ?, so the label gives nothing away;
								// addCounterName lets callers leave the name off entirely.
								AddCounterName (c, isConcealed ? "?" : pc.name, layer, sortingLayer, spriteCounter.transform, fontMaterial, COLOR_COUNTER_NAME_GREY);
						}

						if (pc.Is (typeof(Unit))) {
								Unit unit = (Unit)pc;

								// A concealed unit uses the "Concealed" index whatever its type,
								// which is how a Dummy is drawn without a table entry of its own.
								int spriteIx = isConcealed ? SPRITE_INFANTRY_INDICES ["Concealed"] : SPRITE_INFANTRY_INDICES [unit.GetType ().ToString ()];

								if (c.Is (typeof(Infantry))) {
										Infantry inf = (Infantry)c;
										// Broken infantry reads the broken atlas of its
										// nationality at the same index; a nationality other than
										// the three handled leaves the prefab's sprite in place.
										if (inf.isBroken) {
												if (inf.nationality == Scenario.NATIONALITY_GERMAN) {
														spriteRenderer.sprite = infantrySpritesGermanBroken [spriteIx];
												} else if (inf.nationality == Scenario.NATIONALITY_RUSSIAN) {
														spriteRenderer.sprite = infantrySpritesRussianBroken [spriteIx];
												} else if (inf.nationality == Scenario.NATIONALITY_AMERICAN) {
														spriteRenderer.sprite = infantrySpritesAmericanBroken [spriteIx];
												}
										} else {
												if (inf.nationality == Scenario.NATIONALITY_GERMAN) {
														spriteRenderer.sprite = infantrySpritesGerman [spriteIx];
												} else if (inf.nationality == Scenario.NATIONALITY_RUSSIAN) {
														spriteRenderer.sprite = infantrySpritesRussian [spriteIx];
												} else if (inf.nationality == Scenario.NATIONALITY_AMERICAN) {
														spriteRenderer.sprite = infantrySpritesAmerican [spriteIx];
												}
										}
								} else if (c.Is (typeof(Dummy))) {
										// Dummies always read the unbroken atlas, and since a
										// Dummy is always concealed, spriteIx is the "Concealed"
										// index here.
										if (unit.nationality == Scenario.NATIONALITY_GERMAN) {
												spriteRenderer.sprite = infantrySpritesGerman [spriteIx];
										} else if (unit.nationality == Scenario.NATIONALITY_RUSSIAN) {
												spriteRenderer.sprite = infantrySpritesRussian [spriteIx];
										} else if (unit.nationality == Scenario.NATIONALITY_AMERICAN) {
												spriteRenderer.sprite = infantrySpritesAmerican [spriteIx];
										}
								}

								// Unit flags come from CounterFlag.GetCounterFlags; AddFlags also
								// stores how many were placed in numberOfFlagsRendered.
								if (addFlag) {
										AddFlags (unit, spriteCounter.transform, layer, sortingLayer, spriteMaterial, fontMaterial, ref numberOfFlagsRendered);
								}
								// The object name joins the nationality and the full type name
								// with a space.
								spriteCounter.name = unit.nationality + " " + unit.GetType ().ToString ();
						} else if (c.Is (typeof(Weapon))) {
								Weapon weapon = (Weapon)pc;

								if (weapon.Is (typeof(SupportWeapon))) {
										SupportWeapon sw = (SupportWeapon)c;

										int spriteIx = isConcealed ? SPRITE_SW_INDICES ["Concealed"] : SPRITE_SW_INDICES [sw.GetType ().ToString ()];

										// A concealed weapon uses its possessor's nationality,
										// which is non-null here because isConcealed is set only
										// when isPossessedByInfantry exists.
										string nationality =  isConcealed ? sw.isPossessedByInfantry.nationality : weapon.nationality;
										if (nationality == Scenario.NATIONALITY_GERMAN) {
												spriteRenderer.sprite = supportWeaponSpritesGerman [spriteIx];
										} else if (nationality == Scenario.NATIONALITY_RUSSIAN) {
												spriteRenderer.sprite = supportWeaponSpritesRussian [spriteIx];
										} else if (nationality == Scenario.NATIONALITY_AMERICAN) {
												spriteRenderer.sprite = supportWeaponSpritesAmerican [spriteIx];
										}

										// The dismantled overlay is withheld for concealed weapons
										// so their state does not show.
										if (sw.isDismantled && !isConcealed) {
												AddDismantledOverlay (spriteCounter.transform, layer, sortingLayer, spriteMaterial, c.GetSorting ());
										}
								} else {
										// Every Weapon that is not a SupportWeapon is cast to Gun
										// here, so any other Weapon subclass reaching this branch
										// throws InvalidCastException.
										Gun gun = (Gun)c;

										int spriteIx = isConcealed ? SPRITE_GUN_INDICES ["Concealed"] : SPRITE_GUN_INDICES [weapon.GetType ().ToString ()];

										string nationality =  isConcealed ? weapon.isPossessedByInfantry.nationality : weapon.nationality;
										if (nationality == Scenario.NATIONALITY_GERMAN) {
												spriteRenderer.sprite = gunSpritesRussian [spriteIx];
										} else if (nationality == Scenario.NATIONALITY_RUSSIAN) {
												spriteRenderer.sprite = gunSpritesRussian [spriteIx];
										} else if (nationality == Scenario.NATIONALITY_AMERICAN) {
												spriteRenderer.sprite = gunSpritesRussian [spriteIx];
										}

										// A limbered gun reuses the dismantled overlay.
										if (gun.isLimbered && !isConcealed) {
												AddDismantledOverlay (spriteCounter.transform, layer, sortingLayer, spriteMaterial, c.GetSorting ());
										}
								}

								// The malfunction overlay is likewise withheld for concealed
								// weapons.
								if (weapon.isMalfunctioned && !isConcealed) {
										AddMalfunctionedOverlay (spriteCounter.transform, layer, sortingLayer, spriteMaterial, c.GetSorting ());
								}

								if (addFlag) {
										// os is the next free flag slot; each AddCounterFlag call
										// takes the current value and then increments it, so flags
										// stack upward in call order and os ends as their count.
										int os = 0;
										// At most one fire-phase flag is added, tested in this
										// order: prep fire, bounding fire, final fire, first fire.
										if (weapon.hasPrepFired) {
												AddCounterFlag (spriteCounter.transform, CounterFlag.TYPE_PREP_FIRE, CounterFlag.TEXT [CounterFlag.TYPE_PREP_FIRE], layer, sortingLayer, spriteMaterial, fontMaterial, c.GetSorting (), os++);
										} else if (weapon.isBoundingFire) {
												AddCounterFlag (spriteCounter.transform, CounterFlag.TYPE_BOUNDING_FIRE, CounterFlag.TEXT [CounterFlag.TYPE_BOUNDING_FIRE], layer, sortingLayer, spriteMaterial, fontMaterial, c.GetSorting (), os++);
										} else if (weapon.hasFinalFired) {
												AddCounterFlag (spriteCounter.transform, CounterFlag.TYPE_FINAL_FIRE, CounterFlag.TEXT [CounterFlag.TYPE_FINAL_FIRE], layer, sortingLayer, spriteMaterial, fontMaterial, c.GetSorting (), os++);
										} else if (weapon.hasFirstFired) {
												AddCounterFlag (spriteCounter.transform, CounterFlag.TYPE_FIRST_FIRE, CounterFlag.TEXT [CounterFlag.TYPE_FIRST_FIRE], layer, sortingLayer, spriteMaterial, fontMaterial, c.GetSorting (), os++);
										}
										// These checks read isPossessedByInfantry whenever
										// isPossessed is true, so a possessed weapon must have its
										// possessor set; the concealed and hidden flags follow the
										// possessor's state regardless of who is viewing.
										if (weapon.isPossessed && weapon.isPossessedByInfantry.IsConcealed ()) {
												AddCounterFlag (spriteCounter.transform, CounterFlag.TYPE_CONCEALED, CounterFlag.TEXT [CounterFlag.TYPE_CONCEALED], layer, sortingLayer, spriteMaterial, fontMaterial, c.GetSorting (), os++);
										}
										if (weapon.isPossessed && weapon.isPossessedByInfantry.isHidden) {
												AddCounterFlag (spriteCounter.transform, CounterFlag.TYPE_HIDDEN, CounterFlag.TEXT [CounterFlag.TYPE_HIDDEN], layer, sortingLayer, spriteMaterial, fontMaterial, c.GetSorting (), os++);
										}
										if (weapon.Is (typeof(SupportWeapon))) {
												SupportWeapon sw = (SupportWeapon)weapon;

												// An established fire lane shows the plain label; a
												// fire lane that is only declared shows the same
												// label wrapped in asterisks, e.g. *X* for a label
												// X.
												if (sw.hasFireLane) {
														AddCounterFlag (spriteCounter.transform, CounterFlag.TYPE_FIRE_LANE, CounterFlag.TEXT [CounterFlag.TYPE_FIRE_LANE], layer, sortingLayer, spriteMaterial, fontMaterial, c.GetSorting (), os++);
												} else if (sw.hasDeclaredFireLane) {
														AddCounterFlag (spriteCounter.transform, CounterFlag.TYPE_FIRE_LANE, "*" + CounterFlag.TEXT [CounterFlag.TYPE_FIRE_LANE] + "*", layer, sortingLayer, spriteMaterial, fontMaterial, c.GetSorting (), os++);
										
												}
										} else if (weapon.Is (typeof(Gun))) {
												Gun gun = (Gun)weapon;

												// The gun flags are independent, so one gun can
												// carry intensive fire, changed covered arc and
												// emplaced flags at once.
												if (gun.hasIntensiveFired) {
														AddCounterFlag (spriteCounter.transform, CounterFlag.TYPE_INTENSIVE_FIRE, CounterFlag.TEXT [CounterFlag.TYPE_INTENSIVE_FIRE], layer, sortingLayer, spriteMaterial, fontMaterial, c.GetSorting (), os++);
												}
												if (gun.hasChangedCA) {
														AddCounterFlag (spriteCounter.transform, CounterFlag.TYPE_CA_CHANGED, CounterFlag.TEXT [CounterFlag.TYPE_CA_CHANGED], layer, sortingLayer, spriteMaterial, fontMaterial, c.GetSorting (), os++);
												}
												if (gun.IsEmplaced ()) {
														AddCounterFlag (spriteCounter.transform, CounterFlag.TYPE_EMPLACED, CounterFlag.TEXT [CounterFlag.TYPE_EMPLACED], layer, sortingLayer, spriteMaterial, fontMaterial, c.GetSorting (), os++);
												}
										}

										// Reports the slots used, which is 0 when the weapon has
										// none of the flagged states.
										numberOfFlagsRendered = os;
								}	

								spriteCounter.name = weapon.nationality + " " + weapon.GetType ().ToString ();
						} else if (c.Is (typeof(Sniper))) {
								// Snipers always use their own infantry index, 3, and never the
								// concealed picture.
								Sniper sniper = (Sniper)c;
								if (sniper.nationality == Scenario.NATIONALITY_GERMAN) {
										spriteRenderer.sprite = infantrySpritesGerman [SPRITE_INFANTRY_INDICES [sniper.GetType ().ToString ()]];
								} else if (sniper.nationality == Scenario.NATIONALITY_RUSSIAN) {
										spriteRenderer.sprite = infantrySpritesRussian [SPRITE_INFANTRY_INDICES [sniper.GetType ().ToString ()]];
								} else if (sniper.nationality == Scenario.NATIONALITY_AMERICAN) {
										spriteRenderer.sprite = infantrySpritesAmerican [SPRITE_INFANTRY_INDICES [sniper.GetType ().ToString ()]];
								}
						}

						// The level flag shows the counter's level above or below ground taken
						// from its location; snipers get neither a level flag nor a report button.
						if (addFlag && !pc.Is (typeof(Sniper))) {
								AddLevelFlag (spriteCounter.transform, layer, sortingLayer, spriteMaterial, pc.location.GetLevelAboveOrBelowGround (), c.GetSorting ());
						}

						if (addReportButton && !pc.Is (typeof(Sniper))) {
								// pc and c are the same counter, so pc.GetSorting() is the same
								// base sorting used by the other children.
								AddReportButton (pc, spriteCounter.transform, layer, sortingLayer, spriteMaterial, pc.GetSorting (), showReportButtonChanged);
						}
				} else if (c.Is (typeof(MapCounter))) {

						if (c.Is (typeof(Rubble))) {
								Rubble r = (Rubble)c;
								// Rubble adds its type and 2 for ground level to the base index 6,
								// e.g. type 0 not on ground level reads element 6.
								spriteRenderer.sprite = specialCountersSprites [SPRITE_SPECIAL_COUNTERS_INDICES [c.GetType ().ToString ()] + r.type + ((r.isOnGroundLevel) ? 2 : 0)];
						} else {
								// Other map counters read their type's entry directly; a map
								// counter type without an entry throws KeyNotFoundException.
								spriteRenderer.sprite = specialCountersSprites [SPRITE_SPECIAL_COUNTERS_INDICES [c.GetType ().ToString ()]];
						}
				}

				// The width fit runs after the sprite is assigned because the bounds depend on the
				// sprite; children keep their local scales and so grow or shrink with the counter.
				spriteCounter.transform.localScale = new Vector3 (Map.SCALE / spriteRenderer.bounds.size.x, Map.SCALE / spriteRenderer.bounds.size.x, 1.0f);

				spriteRenderer.sortingLayerName = sortingLayer;
				// The root sprite takes c.GetSorting(); labels use +1, overlays +5 and +10, flags
				// +5002 and +5003, flag text +10003 and report or stack icons +10005, which fixes
				// the drawing order from bottom to top.
				spriteRenderer.sortingOrder = c.GetSorting ();

				// Stores the counter's id on the object, so a hit on this object can be traced
				// back to its counter.
				CounterRaycastIdentifier cri = spriteCounter.AddComponent<CounterRaycastIdentifier> (); 
				cri.counterID = c.id;

				return spriteCounter;
		}

		/// <summary>
		/// Places the given flags as children in list order, slot 0 lowest; each label is the flag
		/// type's CounterFlag.TEXT entry, so no custom text can be passed this way. An empty list
		/// adds nothing.
		/// </summary>
		public void AddFlags (Transform parentTransform, int layer, string sortingLayer, Material spriteMaterial, Material fontMaterial, List<CounterFlag> flags, int baseSorting)
		{
				int os = 0;
				foreach (CounterFlag cf in flags) {
						AddCounterFlag (parentTransform, cf.type, CounterFlag.TEXT [cf.type], layer, sortingLayer, spriteMaterial, fontMaterial, baseSorting, os);	
						os++;
				}
		}

		/// <summary>
		/// Gets the unit's flags, places them at the unit's own sorting and reports how many were
		/// placed; an empty list adds nothing and reports 0.
		/// </summary>
		public void AddFlags (Unit u, Transform parentTransform, int layer, string sortingLayer, Material spriteMaterial, Material fontMaterial, ref int numberOfFlagsRendered)
		{
				List<CounterFlag> flags = CounterFlag.GetCounterFlags (u);

				AddFlags (parentTransform, layer, sortingLayer, spriteMaterial, fontMaterial, flags, u.GetSorting ());

				numberOfFlagsRendered = flags.Count;
		}

		/// <summary>
		/// Creates one flag with a label and parents it to the counter. The label colour and the
		/// flag sprite both come from the flag's atlas index, so the two stay matched. The text is
		/// sorted at baseSorting + 10003, well above the flag sprite at + 5002, so labels stay
		/// readable over other flags of the same counter.
		/// </summary>
		private void AddCounterFlag (Transform parentTransform, int flagIndex, string label, int layer, string sortingLayer, Material spriteMaterial, Material fontMaterial, int baseSorting, int renderIndex)
		{
				GameObject counterFlag = Object.Instantiate (game.counterFlagPrefab, Vector3.zero, Quaternion.identity) as GameObject;
				counterFlag.transform.name = "CounterFlag " + label;
				counterFlag.layer = layer;

				TextMesh text = counterFlag.transform.FindChild ("Label").GetComponent<TextMesh> (); 
				text.GetComponent<Renderer> ().material = fontMaterial;
				text.GetComponent<Renderer> ().sortingLayerName = sortingLayer;
				text.GetComponent<Renderer> ().sortingOrder = baseSorting + 10003;
				text.gameObject.layer = layer;
				text.text = label;
				text.color = COUNTER_FLAG_LABEL_COLORS [CounterFlag.SPRITE_ATLAS_INDICES [flagIndex]];

				SpriteRenderer spriteRenderer = counterFlag.GetComponent<SpriteRenderer> ();
				spriteRenderer.material = spriteMaterial;
				spriteRenderer.sprite = counterFlagSprites [CounterFlag.SPRITE_ATLAS_INDICES [flagIndex]];
				spriteRenderer.sortingLayerName = sortingLayer;
				spriteRenderer.sortingOrder = baseSorting + 5002;

				// Parenting before setting local scale and position makes both relative to the
				// counter; slot n sits at height 3.7 + 1.2n, e.g. slot 2 at 6.1.
				counterFlag.transform.parent = parentTransform;
				counterFlag.transform.localScale = new Vector3 (1f, 1f, 1f);
				counterFlag.transform.localPosition = new Vector3 (0f, 3.7f + (renderIndex * 1.2f), 0f);
		}

		/// <summary>
		/// Adds one level flag per entry; entries with the same level land at the same position.
		/// </summary>
		public void AddLevelFlags (Transform parentTransform, int layer, string sortingLayer, Material spriteMaterial, List<int> levelFlags, int baseSorting)
		{
				foreach (int lf in levelFlags) {
						AddLevelFlag (parentTransform, layer, sortingLayer, spriteMaterial, lf, baseSorting);
				}
		}

		/// <summary>
		/// Draws a level marker from map2Sprites at 12 plus the level, so levels 0 to 3 read the
		/// SPRITE_MAP2_LEVEL_* sprites. It sits to the left of the counter and rises 1.3 per level:
		/// level 0 at y = -1.8, level 2 at y = 0.8.
		/// </summary>
		private void AddLevelFlag (Transform parentTransform, int layer, string sortingLayer, Material spriteMaterial, int levelAboveOrBelowGround, int baseSorting)
		{
				GameObject counterFlag = CreateSprite (map2Sprites [12 + levelAboveOrBelowGround],
					baseSorting + 5003, 
					layer, 
					Vector3.zero);
				counterFlag.transform.name = "Level Flag " + levelAboveOrBelowGround;

				SpriteRenderer spriteRenderer = counterFlag.GetComponent<SpriteRenderer> (); 
				spriteRenderer.sortingLayerName = sortingLayer;
				spriteRenderer.material = spriteMaterial;

				counterFlag.transform.parent = parentTransform;
				// CreateSprite's width fit is replaced by a fixed local scale once the flag is
				// parented.
				counterFlag.transform.localScale = Vector3.one * LEVEL_FLAG_SCALE;
				counterFlag.transform.localPosition = new Vector3 (-3f, -1.8f + 1.3f * levelAboveOrBelowGround, 0f);
		}


		/// <summary>
		/// Adds the report icon at the top right, tinted yellow when the counter has unreported
		/// events or when showReportButtonChanged forces it, and white otherwise.
		/// </summary>
		private void AddReportButton (PlayerCounter pC, Transform parentTransform, int layer, string sortingLayer, Material spriteMaterial, int baseSorting, bool showReportButtonChanged = false)
		{
				GameObject reportButton = CreateSprite (GetUISprite (UI_REPORT),
					baseSorting + 10005, 
					layer, 
					Vector3.zero);
				reportButton.transform.name = "Report Button " + pC.id;

				SpriteRenderer spriteRenderer = reportButton.GetComponent<SpriteRenderer> (); 
				spriteRenderer.sortingLayerName = sortingLayer;
				spriteRenderer.material = spriteMaterial;
				spriteRenderer.color = (pC.HasUnreportedEvents () || showReportButtonChanged) ? Color.yellow : Color.white;

				reportButton.transform.parent = parentTransform;
				reportButton.transform.localScale = Vector3.one * REPORT_BUTTON_SCALE;
				reportButton.transform.localPosition = new Vector3 (2.5f, 2.5f, 5f);
		}

		/// <summary>
		/// Adds a text label below the counter at y = -3.3, scaled to 0.1 of the counter and sorted
		/// one step above it so it is not hidden; name and colour are whatever the caller passes.
		/// </summary>
		public void AddCounterName (Counter c, string name, int layer, string sortingLayer, Transform parentTransform, Material fontMaterial, Color color)
		{
				GameObject go = Object.Instantiate (game.counterNamePrefab, Vector3.zero, Quaternion.identity) as GameObject;

				TextMesh tm = go.transform.GetComponent<TextMesh> ();
				tm.text = name;
				Renderer renderer = tm.GetComponent<Renderer> ();
				renderer.material = fontMaterial;
				tm.color = color;
				renderer.sortingLayerName = sortingLayer;
				renderer.sortingOrder = c.GetSorting () + 1;
				tm.gameObject.layer = layer;
				go.transform.name = "Counter Name";

				go.transform.parent = parentTransform;
				go.transform.localScale = Vector3.one * COUNTER_NAME_SCALE;
				go.transform.localPosition = new Vector3 (0f, -3.3f, 0f);
		}

		/// <summary>
		/// Puts the stack icon at the top left, mirroring the report button's top-right spot, with
		/// the same +10005 sorting.
		/// </summary>
		public void AddMultipleCountersInStackIcon (Transform parentTransform, int layer, Material spriteMaterial, int baseSorting)
		{
				GameObject multipleCounters = CreateSprite (GetMapSprite (SPRITE_MAP_MULTIPLE_COUNTER_STACK),
					baseSorting + 10005, 
					layer, 
					Vector3.zero);
				multipleCounters.transform.name = "Multiple Counters";

				SpriteRenderer spriteRenderer = multipleCounters.GetComponent<SpriteRenderer> (); 
				spriteRenderer.material = spriteMaterial;

				multipleCounters.transform.parent = parentTransform;
				multipleCounters.transform.localScale = Vector3.one * REPORT_MULTIPLE_COUNTERS_ICON_SCALE;
				multipleCounters.transform.localPosition = new Vector3 (-2.5f, 2.5f, 5f);
		}

		/// <summary>
		/// Covers the whole counter at full local scale and sits 5 above its base sorting, below
		/// the dismantled overlay at +10.
		/// </summary>
		private void AddMalfunctionedOverlay (Transform parentTransform, int layer, string sortingLayer, Material spriteMaterial, int baseSorting)
		{
				GameObject malfunctionedOverlay = CreateSprite (specialCountersSprites [SPRITE_SPECIAL_COUNTERS_INDICES [SPRITE_MALFUNCTIONED_SW]],
					baseSorting + 5, 
					layer, 
					Vector3.zero);
				malfunctionedOverlay.transform.name = "Malfunctioned overlay";

				SpriteRenderer spriteRenderer = malfunctionedOverlay.GetComponent<SpriteRenderer> (); 
				spriteRenderer.sortingLayerName = sortingLayer;
				spriteRenderer.material = spriteMaterial;

				malfunctionedOverlay.transform.parent = parentTransform;
				malfunctionedOverlay.transform.localScale = Vector3.one;
				malfunctionedOverlay.transform.localPosition = Vector3.zero;
		}

		/// <summary>
		/// A small marker at 0.4 scale toward the lower right, drawn 10 above the counter; used for
		/// dismantled support weapons and limbered guns.
		/// </summary>
		private void AddDismantledOverlay (Transform parentTransform, int layer, string sortingLayer, Material spriteMaterial, int baseSorting)
		{
				GameObject dismantledOverlay = CreateSprite (specialCountersSprites [SPRITE_SPECIAL_COUNTERS_INDICES [SPRITE_DISMANTLED_SW]],
					baseSorting + 10, 
					layer, 
					Vector3.zero);
				dismantledOverlay.transform.name = "Dismantled overlay";

				SpriteRenderer spriteRenderer = dismantledOverlay.GetComponent<SpriteRenderer> (); 
				spriteRenderer.sortingLayerName = sortingLayer;
				spriteRenderer.material = spriteMaterial;

				dismantledOverlay.transform.parent = parentTransform;
				dismantledOverlay.transform.localScale = Vector3.one * DISMANTLED_OVERLAY_SCALE;
				dismantledOverlay.transform.localPosition = new Vector3 (1.5f, -1.3f, 0f);
		}


		/**********
        MAP SPRITES
        ***********/

		public Sprite GetMapSprite (string type)
		{
				// Throws KeyNotFoundException for a name not in SPRITE_MAP_INDICES.
				return mapSprites [SPRITE_MAP_INDICES [type]];
		}

		public Sprite GetMap2Sprite (string type)
		{
				// Looks the name up in SPRITE_MAP2_INDICES and reads map2Sprites at that position.
				return map2Sprites [SPRITE_MAP2_INDICES [type]];
		}

		public Sprite GetUISprite (int ix)
		{
				// ix is used as given; the UI_* constants are the values meant for it.
				return uiSprites [ix];
		}

		public Sprite GetParticleSprite (int atlasIx, int spriteIx)
		{
				// atlasIx picks the atlas by SPRITE_PARTICLE_ATLAS_* and spriteIx the frame inside
				// it; either out of range throws IndexOutOfRangeException.
				return particleSprites [atlasIx] [spriteIx];
		}

		public Sprite GetParticleSpriteAtlas (int ix)
		{
				// Reads a frame of the explosion atlas by index.
				return particleSpritesExplosion0 [ix];
		}

		public Sprite GetColorSprite (string type)
		{
				// Throws KeyNotFoundException for a name not in SPRITE_COLOR_INDICES.
				return colorSprites [SPRITE_COLOR_INDICES [type]];
		}

		/// <summary>
		/// Tests the terrain's type in a fixed order and returns on the first match, so Bridge is
		/// tested before Road and wins if both match. variantID is passed through as the junction,
		/// connection or building variant for types that have variants; orchard, offboard, hedge
		/// and wall ignore it, and anything unmatched draws open ground.
		/// </summary>
		public Sprite GetTerrainSprite (Terrain2D terrain, int variantID)
		{
				if (terrain.Is (typeof(Bridge))) {
						return GetBridgeSprite ((Bridge)terrain, variantID);
				}			
				if (terrain.Is (typeof(Road))) {
						return GetRoadSprite ((Road)terrain, variantID);
				}	
				if (terrain.Is (typeof(Gully))) {
						return GetGullySprite ((Gully)terrain, variantID);
				}	
				if (terrain.Is (typeof(Building))) {
						return GetBuildingSprite ((Building)terrain, variantID);
				}	
				if (terrain.Is (typeof(Wood))) {
						return GetWoodSprite ((Wood)terrain, variantID);
				}	
				if (terrain.Is (typeof(Grain))) {
						return GetGrainSprite ((Grain)terrain, variantID);
				}	
				if (terrain.Is (typeof(Orchard))) {
						return terrainSprites [SPRITE_TERRAIN_ORCHARD];
				}	
				if (terrain.Is (typeof(Offboard))) {
						return terrainSprites [SPRITE_TERRAIN_OFFBOARD];
				}	
				if (terrain.Is (typeof(Hedge))) {
						return terrainSprites [SPRITE_TERRAIN_HEDGE];
				}	
				if (terrain.Is (typeof(Wall))) {
						return terrainSprites [SPRITE_TERRAIN_WALL];
				}		
				return terrainSprites [SPRITE_TERRAIN_OPEN_GROUND];
		}

		/// <summary>
		/// Same dispatch without a variant: each helper reads the value stored on the terrain
		/// itself, such as junctionType or connectionType. The single-sprite types are tested in a
		/// different order than in the overload above, which matters only for a terrain matching
		/// more than one of them.
		/// </summary>
		public Sprite GetTerrainSprite (Terrain2D terrain)
		{
				if (terrain.Is (typeof(Bridge))) {
						return GetBridgeSprite ((Bridge)terrain);
				}			
				if (terrain.Is (typeof(Road))) {
						return GetRoadSprite ((Road)terrain);
				}			
				if (terrain.Is (typeof(Gully))) {
						return GetGullySprite ((Gully)terrain);
				}	
				if (terrain.Is (typeof(Building))) {
						return GetBuildingSprite ((Building)terrain);
				}	
				if (terrain.Is (typeof(Wood))) {
						return GetWoodSprite ((Wood)terrain);
				}	
				if (terrain.Is (typeof(Grain))) {
						return GetGrainSprite ((Grain)terrain);
				}	
				if (terrain.Is (typeof(Orchard))) {
						return terrainSprites [SPRITE_TERRAIN_ORCHARD];
				}		
				if (terrain.Is (typeof(Hedge))) {
						return terrainSprites [SPRITE_TERRAIN_HEDGE];
				}	
				if (terrain.Is (typeof(Wall))) {
						return terrainSprites [SPRITE_TERRAIN_WALL];
				}	
				if (terrain.Is (typeof(Offboard))) {
						return terrainSprites [SPRITE_TERRAIN_OFFBOARD];
				}		
				return terrainSprites [SPRITE_TERRAIN_OPEN_GROUND];
		}

		public Sprite GetRoadSprite (Road r)
		{
				// Uses the road's own junction type.
				return GetRoadSprite (r, r.junctionType);
		}

		public Sprite GetRoadSprite (Road r, int junctionType)
		{
				// Only Road.TYPE_DIRT selects the dirt array; every other type reads the paved one
				// at the same junction index.
				if (r.type == Road.TYPE_DIRT) {
						return roadDirtSprites [junctionType];
				}

				return roadPavedSprites [junctionType];
		}

		public Sprite GetBridgeSprite (Bridge r)
		{
				// Uses the bridge's own junction type.
				return GetBridgeSprite (r, r.junctionType);
		}

		public Sprite GetBridgeSprite (Bridge r, int junctionType)
		{
				if (r.type == Road.TYPE_DIRT) {
					return terrainSprites [SPRITE_TERRAIN_BRIDGE_PAVED];
				}

				return terrainSprites [SPRITE_TERRAIN_BRIDGE_PAVED];
		}

		public GameObject GetBridgeTerrainWithCollider (Bridge o)
		{
				// Returns the prefab array element itself; no instance is created here.
				return game.terrainColliderSpriteTerrainPrefabs [SPRITE_TERRAIN_BRIDGE_PAVED];
		}

		public Sprite GetGullySprite (Gully g)
		{
				// Uses the gully's own junction type.
				return GetGullySprite (g, g.junctionType);
		}

		public Sprite GetGullySprite (Gully g, int junctionType)
		{
				return gullySprites [junctionType];
		}

		public Sprite GetWoodSprite (Wood w)
		{
				// Reads the connection type stored on the wood; the overload below takes it from
				// the caller instead.
				return woodSprites [w.connectionType];
		}

		public Sprite GetWoodSprite (Wood w, int connectionType)
		{
				return woodSprites [connectionType];
		}

		public GameObject GetWoodTerrainWithCollider (Wood w)
		{
				// Maps the connection type through TERRAIN_COLLIDER_SPRITES_WOOD, which throws for
				// values outside 0 to 12, and returns the prefab without instantiating it.
				return game.terrainColliderSpriteWoodPrefabs [TERRAIN_COLLIDER_SPRITES_WOOD [w.connectionType]];
		}

		public GameObject GetGullyTerrainWithCollider (Gully g)
		{
				// Maps the junction type through TERRAIN_COLLIDER_SPRITES_GULLY, which throws for
				// values outside 0 to 11.
				return game.terrainColliderSpriteGullyPrefabs [TERRAIN_COLLIDER_SPRITES_GULLY [g.junctionType]];
		}

		public Sprite GetGrainSprite (Grain g, int connectionType)
		{
				// Uses the caller's connection type; the grain argument is not read.
				return grainSprites [connectionType];
		}

		public Sprite GetGrainSprite (Grain g)
		{
				return grainSprites [g.connectionType];
		}

		public GameObject GetGrainTerrainWithCollider (Grain g)
		{
				// Maps the connection type through TERRAIN_COLLIDER_SPRITES_GRAIN, which throws
				// for values outside 0 to 4.
				return game.terrainColliderSpriteGrainPrefabs [TERRAIN_COLLIDER_SPRITES_GRAIN [g.connectionType]];
		}

		public Sprite GetOrchardSprite (Orchard o)
		{
				return terrainSprites [SPRITE_TERRAIN_ORCHARD];
		}

		public GameObject GetOrchardTerrainWithCollider (Orchard o)
		{
				// Terrain types with a single picture share
				// game.terrainColliderSpriteTerrainPrefabs, read with the same SPRITE_TERRAIN_*
				// constant as terrainSprites.
				return game.terrainColliderSpriteTerrainPrefabs [SPRITE_TERRAIN_ORCHARD];
		}

		public Sprite GetHedgeSprite (Hedge he)
		{
				return terrainSprites [SPRITE_TERRAIN_HEDGE];
		}

		public GameObject GetHedgeTerrainWithCollider (Hedge he)
		{
				return game.terrainColliderSpriteTerrainPrefabs [SPRITE_TERRAIN_HEDGE];
		}

		public Sprite GetWallSprite (Wall wa)
		{
				return terrainSprites [SPRITE_TERRAIN_WALL];
		}

		public GameObject GetWallTerrainWithCollider (Wall wa)
		{
				return game.terrainColliderSpriteTerrainPrefabs [SPRITE_TERRAIN_WALL];
		}

		public Sprite GetOpenGroundSprite (OpenGround og)
		{
				return terrainSprites [SPRITE_TERRAIN_OPEN_GROUND];
		}

		public GameObject GetOpenGroundTerrainWithCollider ()
		{
				// Takes no terrain argument because open ground has a single prefab.
				return game.terrainColliderSpriteTerrainPrefabs [SPRITE_TERRAIN_OPEN_GROUND];
		}

		public Sprite GetOffboardSprite (Offboard ob)
		{
				return terrainSprites [SPRITE_TERRAIN_OFFBOARD];
		}

		public GameObject GetOffboardTerrainWithCollider (Offboard ob)
		{
				return game.terrainColliderSpriteTerrainPrefabs [SPRITE_TERRAIN_OFFBOARD];
		}

		/// <summary>
		/// Chooses the atlas from the building class and sizeType and indexes it with
		/// b.variantType. Wooden buildings use size arrays 1 to 3 for sizeType 0, 1 and anything
		/// else; rowhouses read stone size 1 shifted by 8, e.g. variant 2 gives element 10;
		/// factories use size 9 for sizeType 0 and size 11 otherwise. Other buildings map sizeType
		/// 0 to 5 onto stone sizes 1, 2, 3, 4, 5 and 6, and any other sizeType falls back to stone
		/// size 1.
		/// </summary>
		public Sprite GetBuildingSprite (Building b)
		{
				if (b.Is (typeof(WoodenBuilding))) {
						if (b.sizeType == 0) {
								return buildingWoodSize1Sprites [b.variantType];
						}
						if (b.sizeType == 1) {
								return buildingWoodSize2Sprites [b.variantType];
						}
						return buildingWoodSize3Sprites [b.variantType];
				}

				if (b.Is (typeof(RowhouseBuilding))) {
						// Rowhouse sprites follow the first eight stone size-1 sprites in the same
						// atlas.
						return buildingStoneSize1Sprites [8 + b.variantType]; 
				}
				if (b.Is (typeof(FactoryBuilding))) {
						if (b.sizeType == 0) {
								return buildingStoneSize9Sprites [b.variantType];
						}
						return buildingStoneSize11Sprites [b.variantType];
				}

				if (b.sizeType == 0) {
						return buildingStoneSize1Sprites [b.variantType];
				}
				if (b.sizeType == 1) {
						return buildingStoneSize2Sprites [b.variantType];
				}
				if (b.sizeType == 2) {
						return buildingStoneSize3Sprites [b.variantType];
				}
				if (b.sizeType == 3) {
						// sizeType 3 reads the merged size4 and size4b array.
						return buildingStoneSize4Sprites [b.variantType];
				}
				if (b.sizeType == 4) {
						return buildingStoneSize5Sprites [b.variantType];
				}
				if (b.sizeType == 5) {
						return buildingStoneSize6Sprites [b.variantType];
				}
				return buildingStoneSize1Sprites [b.variantType];
		}

		/// <summary>
		/// Same selection as the overload above, but the index comes from variantID instead of
		/// b.variantType, letting the caller pick a variant other than the stored one.
		/// </summary>
		public Sprite GetBuildingSprite (Building b, int variantID)
		{
				if (b.Is (typeof(WoodenBuilding))) {
						if (b.sizeType == 0) {
								return buildingWoodSize1Sprites [variantID];
						}
						if (b.sizeType == 1) {
								return buildingWoodSize2Sprites [variantID];
						}
						return buildingWoodSize3Sprites [variantID];
				}	

				if (b.Is (typeof(RowhouseBuilding))) {
						return buildingStoneSize1Sprites [8 + variantID];
				}
				if (b.Is (typeof(FactoryBuilding))) {
						if (b.sizeType == 0) {
								return buildingStoneSize9Sprites [variantID];
						}
						return buildingStoneSize11Sprites [variantID];
				}
			
				if (b.sizeType == 0) {
						return buildingStoneSize1Sprites [variantID];
				}
				if (b.sizeType == 1) {
						return buildingStoneSize2Sprites [variantID];
				}
				if (b.sizeType == 2) {
						return buildingStoneSize3Sprites [variantID];
				}
				if (b.sizeType == 3) {
						return buildingStoneSize4Sprites [variantID];
				}
				if (b.sizeType == 4) {
						return buildingStoneSize5Sprites [variantID];
				}
				if (b.sizeType == 5) {
						return buildingStoneSize6Sprites [variantID];
				}
				return buildingStoneSize1Sprites [variantID];
		}

		/// <summary>
		/// Mirrors GetBuildingSprite's class and sizeType branches but maps b.variantType through
		/// the collider tables into Game's wooden or stone prefab arrays, e.g. a stone sizeType 1
		/// building with variant 3 returns stone prefab 19. A variant missing from the chosen table
		/// throws KeyNotFoundException. The prefab is returned, not an instance.
		/// </summary>
		public GameObject GetBuildingTerrainWithCollider (Building b)
		{
				if (b.Is (typeof(WoodenBuilding))) {
						if (b.sizeType == 0) {
								return game.terrainColliderSpriteBuildingWoodPrefabs [TERRAIN_COLLIDER_SPRITES_BUILDING_WOOD_SIZE_1 [b.variantType]];
						}
						if (b.sizeType == 1) {
								return game.terrainColliderSpriteBuildingWoodPrefabs [TERRAIN_COLLIDER_SPRITES_BUILDING_WOOD_SIZE_2 [b.variantType]];
						}
						return game.terrainColliderSpriteBuildingWoodPrefabs [TERRAIN_COLLIDER_SPRITES_BUILDING_WOOD_SIZE_3 [b.variantType]];
				}	

				if (b.Is (typeof(RowhouseBuilding))) {
						// The rowhouse offset of 8 is applied before the lookup, so variant 5
						// reads key 13, the last key in the size-1 table.
						return game.terrainColliderSpriteBuildingStonePrefabs [TERRAIN_COLLIDER_SPRITES_BUILDING_STONE_SIZE_1 [8 + b.variantType]];
				}
				if (b.Is (typeof(FactoryBuilding))) {
						if (b.sizeType == 0) {
								return game.terrainColliderSpriteBuildingStonePrefabs [TERRAIN_COLLIDER_SPRITES_BUILDING_STONE_SIZE_9 [b.variantType]];
						}
						return game.terrainColliderSpriteBuildingStonePrefabs [TERRAIN_COLLIDER_SPRITES_BUILDING_STONE_SIZE_11 [b.variantType]];
				}
			
				if (b.sizeType == 0) {
						return game.terrainColliderSpriteBuildingStonePrefabs [TERRAIN_COLLIDER_SPRITES_BUILDING_STONE_SIZE_1 [b.variantType]];
				}
				if (b.sizeType == 1) {
						return game.terrainColliderSpriteBuildingStonePrefabs [TERRAIN_COLLIDER_SPRITES_BUILDING_STONE_SIZE_2 [b.variantType]];
				}
				if (b.sizeType == 2) {
						return game.terrainColliderSpriteBuildingStonePrefabs [TERRAIN_COLLIDER_SPRITES_BUILDING_STONE_SIZE_3 [b.variantType]];
				}
				if (b.sizeType == 3) {
						// For sizeType 3, variants 4 and 5 reach prefabs 40 and 41.
						return game.terrainColliderSpriteBuildingStonePrefabs [TERRAIN_COLLIDER_SPRITES_BUILDING_STONE_SIZE_4 [b.variantType]];
				}
				if (b.sizeType == 4) {
						return game.terrainColliderSpriteBuildingStonePrefabs [TERRAIN_COLLIDER_SPRITES_BUILDING_STONE_SIZE_5 [b.variantType]];
				}
				if (b.sizeType == 5) {
						return game.terrainColliderSpriteBuildingStonePrefabs [TERRAIN_COLLIDER_SPRITES_BUILDING_STONE_SIZE_6 [b.variantType]];
				}
				// Any other sizeType falls back to the stone size-1 table, matching the sprite
				// fallback in GetBuildingSprite.
				return game.terrainColliderSpriteBuildingStonePrefabs [TERRAIN_COLLIDER_SPRITES_BUILDING_STONE_SIZE_1 [b.variantType]];
		}
}
