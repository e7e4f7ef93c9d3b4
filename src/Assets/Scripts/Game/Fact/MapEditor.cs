/*
 * Implements the map editor's commands. Command methods parse their string arguments, change
 * ww2t.map and its hexes, locations and terrain, then refresh the inspection view or tell vM which
 * menu to show. A map comes from CreateNewMap, which builds a grid with an Offboard border, or
 * from LoadMap, and CloseMap removes it. Hexes are stored column by column at index col*dimY+row,
 * and the static helpers turn a column and row into a world centre on a staggered grid where odd
 * columns sit half a row lower. Static XML helpers turn a Map into UTF-8 text and back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Globalization;

using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

public class MapEditor : AbstractFact {

	public MapEditor(WW2T ww2t_) {
		ww2t = ww2t_;
		priority = 20;
	}

	public static float Radius7 = 0.5f;
	/// <summary>
	/// Hex spacing for radius 0.5: rows are 2·0.5·sin60° ≈ 0.866 apart and columns 0.5 + 0.25 =
	/// 0.75 apart, because neighbouring columns interlock by a quarter of a hex width.
	/// </summary>
	public static float Y_DISTANCE = Radius7 * Mathf.Sin(Mathf.PI/3f) * 2f;
	public static float X_DISTANCE = Radius7 + Radius7/2f;

	/// <summary>
	/// Name used by Command_SaveMap. It is set by LoadMap and SaveMapAs and is emptied by
	/// CreateNewMap, and DeselectAll checks it to choose a menu.
	/// </summary>
	public string fileNameMapLoaded;

	/// <summary>
	/// Switches the GUI actor to the engine and shows the menu for the state with no map loaded.
	/// </summary>
	public override void IsInitialized () {
		base.IsInitialized ();
		ww2t.guiActor =  WW2T.ACTOR_ENGINE;
		vM.Display("EnableMapEditorMenu", null);
	}
	
	/// <summary>
	/// Takes the current map out of the game state; the ww2t.map reference itself is left as it is.
	/// </summary>
	public override void Remove () {
		ww2t.Remove(ww2t.map);
	}
		
	/// <summary>
	/// The map gets two extra columns and rows so that CreateHexes can ring the playable area with
	/// Offboard hexes. For example, a 10×8 request gives a 12×10 grid whose outer ring is offboard.
	/// int.Parse throws on non-numeric input.
	/// </summary>
	public void Command_CreateNewMap(string actor, string width_, string height_) {
		int width = int.Parse(width_);
		int height = int.Parse(height_);
		ww2t.map = new Map(width+2, height+2, ww2t);
		// Emptied so that DeselectAll treats the new map as not yet saved and shows the plain
		// editor menu.
		fileNameMapLoaded = string.Empty;
		CreateHexes();	
		ww2t.Add(ww2t.map);
		vM.Log("Map created with width/height: "+width+"/"+height);
		vM.Display("EnableMapEditorLoadedMenu", null);
	}
	

	public void Command_LoadMap(string actor, string filename) {
		fileNameMapLoaded = filename;
		ww2t.map = Map.LoadMap(filename, vM);
		ww2t.Add(ww2t.map);
		// Clears the inspection panel so it starts empty for the loaded map.
		ww2t.inspection.Clear();
		vM.Display("EnableMapEditorLoadedMenu", null);
	}


	/// <summary>
	/// The map is removed from the state before its reference is dropped, and the selection is
	/// cleared so that nothing points into the closed map.
	/// </summary>
	public void Command_CloseMap(string actor) {
		ww2t.Remove(ww2t.map);
		ww2t.map = null;
		ww2t.selection.Clear();
		vM.Display("EnableMapEditorMenu", null);
	}

	/// <summary>
	/// Writes to the name from the last load or SaveAs. For a map made by CreateNewMap, this is the
	/// empty string until SaveAs is used.
	/// </summary>
	public void Command_SaveMap(string actor) {
		ww2t.map.Save(fileNameMapLoaded);
	}

	public void Command_SaveMapAs(string actor, string filename) {
		fileNameMapLoaded = filename;
		ww2t.map.Save(filename);
		vM.Display("EnableMapEditorLoadedMenu", null);
	}

	/// <summary>
	/// Clears earlier lines and computes line of sight between two locations given by ID, with no
	/// unit attached. It then logs whether sight exists and the hindrance modifier, and draws the
	/// result. The three trailing flags are passed to LineOfSight as they stand.
	/// </summary>
	public void Command_TestLOS(string actor, string locationFromID, string locationToID) {
		vM.Display("ClearLineOfSights", null);

		Location from = ww2t.map.GetLocationByID(int.Parse(locationFromID));
		Location to = ww2t.map.GetLocationByID(int.Parse(locationToID));
		LineOfSight losNew = new LineOfSight(ww2t, from, to, (Unit)null, false, true, false);
		UnityEngine.Debug.Log("hasLOS "+losNew.hasLOS+" hindrance "+losNew.hindranceDRM);
		vM.Display("ShowLOS", new object[]{losNew});
	}

	public void Command_ClearLOS(string actor) {
		vM.Display("ClearLineOfSights", null);
	}

	/// <summary>
	/// Builds the full grid for a new map with its offboard border, adds every hex to the game
	/// state, and installs the array on the map.
	/// </summary>
	private void CreateHexes() {
		List<Hex> newHexagons = new List<Hex>();
		CreateHexes(newHexagons, ww2t.map.dimX, ww2t.map.dimY, true, true);
		ww2t.map.SetHexagons(newHexagons.ToArray());
	}

	/// <summary>
	/// Appends hexes column by column, so a hex's position in newHexagons equals col*dimY+row, the
	/// same number CreateHex2D uses as its ID; the resize commands rely on this layout.
	/// withOffboard gives the outer ring Offboard terrain and every other hex OpenGround with
	/// rotation 0. addToState decides whether hexes are added to ww2t, and the resize commands pass
	/// false.
	/// </summary>
	private void CreateHexes(List<Hex> newHexagons, int dimX, int dimY, bool withOffboard, bool addToState) {
		for (int x = 0; x < dimX; x++) {
			float xCenter = CalculateXCenter(x);
			float yCenterOffset = CalculateYCenterOffset(x);
			for (int y = 0; y < dimY; y++) {

				float yCenter = CalculateYCenter(y, yCenterOffset);

				Terrain2D terrain;
				if(withOffboard && (x == 0 || x == dimX-1 || y == 0 || y == dimY-1)) {
					terrain = new Offboard(ww2t.map.GetNextTerrainID());
				} else {
					terrain = new OpenGround(ww2t.map.GetNextTerrainID(), 0f);
				}

				Hex h = CreateHex2D(x, y, 0, 0, xCenter, yCenter, terrain);
				if(addToState) {
					ww2t.Add(h);
				}
				newHexagons.Add(h);
			}
		}
	}

	/// <summary>
	/// The coordinates are not used. The menu depends only on whether the selection holds an
	/// attacker hex.
	/// </summary>
	public void Command_SelectHex(string actor, string x_, string y_) {
		if(ww2t.selection.IsAttackerHexSelected()) {
			vM.Display("EnableMapEditorSelectionHexMenu", null);
		} else {
			vM.Display("EnableMapEditorMenu", null);
		}
	}
	
	/// <summary>
	/// The loaded-map menu appears only when a map exists and has a file name. A freshly created
	/// map that has not been saved therefore gets the plain editor menu.
	/// </summary>
	public void Command_DeselectAll(string actor) {
		if(ww2t.map == null || string.IsNullOrEmpty(fileNameMapLoaded)) {
			vM.Display("EnableMapEditorMenu", null);
		} else {
			vM.Display("EnableMapEditorLoadedMenu", null);
		}
	}

	/// <summary>
	/// The hex ID is col*dimY+row. For example, with dimY 10 the hex at column 3, row 4 gets ID 34,
	/// which is also its index in column order.
	/// </summary>
	private Hex CreateHex2D(int col, int row, int level, float height, float xCenter, float yCenter, Terrain2D terrain) {		
		return new Hex(col*ww2t.map.dimY+row, col, row, level, height, xCenter, yCenter, ww2t, terrain);
	}

	/// <summary>
	/// For each hex, takes the first terrain that isn't the centre terrain. It gives that terrain
	/// to every hex side still holding a different OpenGround, unregistering the replaced terrain
	/// from the map first. Sides with other terrain types are left alone, and hexes without such a
	/// terrain are only logged.
	/// </summary>
	public void Command_FixHexSides(string actor) {
		foreach(Hex hex in ww2t.map.hexagons) {
			Terrain2D t = hex.GetFirstNonCenterTerrain();
			if(t != null) {
				foreach(HexSide hexSide in hex.hexSides) {
					if(hexSide.terrain.Is(typeof(OpenGround))) {
						if(hexSide.terrain != t) {
							ww2t.map.RemoveTerrain(hexSide.terrain.terrainID);
							hexSide.SetTerrain(t);
						}
					}
				}
			} else {
				UnityEngine.Debug.Log("No open ground "+hex.x+","+hex.y);
			}
		}
	}

	/// <summary>
	/// Creates the building with the next terrain ID, parsing rotation and scale with the invariant
	/// culture so that "1.5" reads the same on any locale. It attaches the building to the hex of
	/// the given location, refreshes the inspection view and issues SelectLocation. The road,
	/// bridge, gully, orchard, open-ground, grain and wood commands below follow the same steps.
	/// </summary>
	public void Command_AddStoneBuilding(string actor, string locationID_, string sizeType, string variantType, string rotation, string scale) {
		Building terrain = new StoneBuilding(ww2t.map.GetNextTerrainID(), typeof(StoneBuilding).ToString(), int.Parse(sizeType), int.Parse(variantType), float.Parse(rotation, CultureInfo.InvariantCulture), float.Parse(scale, CultureInfo.InvariantCulture));

		Location location = ww2t.map.GetLocationByID(int.Parse(locationID_));
		Hex hex = location.hex;
		// The ID returned by RegisterTerrain, not the one given to the constructor, is the one
		// passed to SelectLocation.
		int terrainID = ww2t.map.RegisterTerrain(hex, terrain);
		ww2t.inspection.Refresh();
		iM.ww2t.Do(iM.ww2t.guiActor, "SelectLocation", new object[]{terrainID+""}, false, false, false);
	}

	public void Command_AddFactoryBuilding(string actor, string locationID_, string sizeType, string variantType, string rotation, string scale) {
		Building terrain = new FactoryBuilding(ww2t.map.GetNextTerrainID(), typeof(FactoryBuilding).ToString(), int.Parse(sizeType), int.Parse(variantType), float.Parse(rotation, CultureInfo.InvariantCulture), float.Parse(scale, CultureInfo.InvariantCulture));
		
		Location location = ww2t.map.GetLocationByID(int.Parse(locationID_));
		Hex hex = location.hex;
		int terrainID = ww2t.map.RegisterTerrain(hex, terrain);
		ww2t.inspection.Refresh();
		iM.ww2t.Do(iM.ww2t.guiActor, "SelectLocation", new object[]{terrainID+""}, false, false, false);
	}

	public void Command_AddRowhouseBuilding(string actor, string locationID_, string sizeType, string variantType, string rotation, string scale) {
		Building terrain = new RowhouseBuilding(ww2t.map.GetNextTerrainID(), typeof(RowhouseBuilding).ToString(), int.Parse(sizeType), int.Parse(variantType), float.Parse(rotation, CultureInfo.InvariantCulture), float.Parse(scale, CultureInfo.InvariantCulture));
		
		Location location = ww2t.map.GetLocationByID(int.Parse(locationID_));
		Hex hex = location.hex;
		int terrainID = ww2t.map.RegisterTerrain(hex, terrain);
		ww2t.inspection.Refresh();
		iM.ww2t.Do(iM.ww2t.guiActor, "SelectLocation", new object[]{terrainID+""}, false, false, false);
	}

	public void Command_AddWoodBuilding(string actor, string locationID_, string sizeType, string variantType, string rotation, string scale) {
		Building terrain = new WoodenBuilding(ww2t.map.GetNextTerrainID(), typeof(WoodenBuilding).ToString(), int.Parse(sizeType), int.Parse(variantType), float.Parse(rotation, CultureInfo.InvariantCulture), float.Parse(scale, CultureInfo.InvariantCulture));
		
		Location location = ww2t.map.GetLocationByID(int.Parse(locationID_));
		Hex hex = location.hex;
		int terrainID = ww2t.map.RegisterTerrain(hex, terrain);
		ww2t.inspection.Refresh();
		iM.ww2t.Do(iM.ww2t.guiActor, "SelectLocation", new object[]{terrainID+""}, false, false, false);
	}
	
	public void Command_AddRoad(string actor, string locationID_, string type, string junctionType, string rotation) {
		Road terrain = new Road(ww2t.map.GetNextTerrainID(), int.Parse(type), int.Parse(junctionType), float.Parse(rotation, CultureInfo.InvariantCulture));
		
		Location location = ww2t.map.GetLocationByID(int.Parse(locationID_));
		Hex hex = location.hex;
		int terrainID = ww2t.map.RegisterTerrain(hex, terrain);
		ww2t.inspection.Refresh();
		iM.ww2t.Do(iM.ww2t.guiActor, "SelectLocation", new object[]{terrainID+""}, false, false, false);
	}

	public void Command_AddBridge(string actor, string locationID_, string type, string junctionType, string rotation) {
		Bridge terrain = new Bridge(ww2t.map.GetNextTerrainID(), int.Parse(type), int.Parse(junctionType), float.Parse(rotation, CultureInfo.InvariantCulture));
		
		Location location = ww2t.map.GetLocationByID(int.Parse(locationID_));
		Hex hex = location.hex;
		int terrainID = ww2t.map.RegisterTerrain(hex, terrain);
		ww2t.inspection.Refresh();
		iM.ww2t.Do(iM.ww2t.guiActor, "SelectLocation", new object[]{terrainID+""}, false, false, false);
	}

	public void Command_AddGully(string actor, string locationID_, string junctionType, string rotation) {
		Gully terrain = new Gully(ww2t.map.GetNextTerrainID(), int.Parse(junctionType), float.Parse(rotation, CultureInfo.InvariantCulture));
		
		Location location = ww2t.map.GetLocationByID(int.Parse(locationID_));
		Hex hex = location.hex;
		int terrainID = ww2t.map.RegisterTerrain(hex, terrain);
		ww2t.inspection.Refresh();
		iM.ww2t.Do(iM.ww2t.guiActor, "SelectLocation", new object[]{terrainID+""}, false, false, false);
	}

	public void Command_AddOrchard(string actor, string locationID_, string rotation) {
		Orchard terrain = new Orchard(ww2t.map.GetNextTerrainID(), float.Parse(rotation, CultureInfo.InvariantCulture));
		
		Location location = ww2t.map.GetLocationByID(int.Parse(locationID_));
		Hex hex = location.hex;
		int terrainID = ww2t.map.RegisterTerrain(hex, terrain);
		ww2t.inspection.Refresh();
		iM.ww2t.Do(iM.ww2t.guiActor, "SelectLocation", new object[]{terrainID+""}, false, false, false);
	}
	
	/// <summary>
	/// Hedges and walls sit on a hex side. The direction string is cast to Direction by its integer
	/// value, and the owning location ID is stored in the terrain. Unlike most Add commands,
	/// nothing is selected afterwards.
	/// </summary>
	public void Command_AddHedge(string actor, string locationID_, string direction) {
		int locationID = int.Parse(locationID_);
		Hex hex = ww2t.map.GetLocationByID(locationID).hex;
		Hedge terrain = new Hedge(ww2t.map.GetNextTerrainID(), (Direction)int.Parse(direction), locationID);
		ww2t.map.RegisterTerrain(hex, terrain);
		ww2t.inspection.Refresh();
	}
	
	public void Command_AddWall(string actor, string locationID_, string direction) {
		int locationID = int.Parse(locationID_);
		Hex hex = ww2t.map.GetLocationByID(locationID).hex;
		Wall terrain = new Wall(ww2t.map.GetNextTerrainID(), (Direction)int.Parse(direction), locationID);
		ww2t.map.RegisterTerrain(hex, terrain);
		ww2t.inspection.Refresh();
	}
	
	public void Command_AddOpenGround(string actor, string locationID_, string rotation) {
		OpenGround terrain = new OpenGround(ww2t.map.GetNextTerrainID(), float.Parse(rotation, CultureInfo.InvariantCulture));
		
		Location location = ww2t.map.GetLocationByID(int.Parse(locationID_));
		Hex hex = location.hex;
		int terrainID = ww2t.map.RegisterTerrain(hex, terrain);
		ww2t.inspection.Refresh();
		iM.ww2t.Do(iM.ww2t.guiActor, "SelectLocation", new object[]{terrainID+""}, false, false, false);
	}
	
	public void Command_AddGrain(string actor, string locationID_, string connectionType, string rotation) {
		Grain terrain = new Grain(ww2t.map.GetNextTerrainID(), int.Parse(connectionType), float.Parse(rotation, CultureInfo.InvariantCulture));
		
		Location location = ww2t.map.GetLocationByID(int.Parse(locationID_));
		Hex hex = location.hex;
		int terrainID = ww2t.map.RegisterTerrain(hex, terrain);
		ww2t.inspection.Refresh();
		iM.ww2t.Do(iM.ww2t.guiActor, "SelectLocation", new object[]{terrainID+""}, false, false, false);
	}
	
	public void Command_AddWood(string actor, string locationID_, string connectionType, string rotation) {
		Wood terrain = new Wood(ww2t.map.GetNextTerrainID(), int.Parse(connectionType), float.Parse(rotation, CultureInfo.InvariantCulture));
		
		Location location = ww2t.map.GetLocationByID(int.Parse(locationID_));
		Hex hex = location.hex;
		int terrainID = ww2t.map.RegisterTerrain(hex, terrain);
		ww2t.inspection.Refresh();
		iM.ww2t.Do(iM.ww2t.guiActor, "SelectLocation", new object[]{terrainID+""}, false, false, false);
	}

	/// <summary>
	/// Registers a new Offboard terrain on the hex of each selected location, then refreshes the
	/// view and clears the location selection.
	/// </summary>
	public void Command_SetOffboard(string actor) {
		foreach(Location l in ww2t.selection.GetLocations(actor)) {
			Offboard terrain = new Offboard(ww2t.map.GetNextTerrainID());
			ww2t.map.RegisterTerrain(l.hex, terrain);	
		}
		ww2t.inspection.Refresh();
		ww2t.selection.DeselectAllLocations(actor);
	}
	
	/// <summary>
	/// Runs only while an attacker location is selected. The height is written to the location
	/// given by ID, and its hex recomputes its obstacle height from it.
	/// </summary>
	public void Command_SetHeight(string actor, string locationID_, string height_) {
		if(ww2t.selection.GetAttackerLocation() != null) {
			float height = float.Parse(height_, CultureInfo.InvariantCulture);
		
			Location location = ww2t.map.GetLocationByID(int.Parse(locationID_));
			location.height =  height;
			location.hex.RecalculateObstacleHeight();

			ww2t.inspection.Refresh();
		}
	}

	/// <summary>
	/// A stairwell joins two locations of the same Building terrain on neighbouring levels. Levels
	/// 1 and 2 pass, while levels 1 and 3, or two different buildings, log the adjacency error.
	/// Only location1 is refreshed after the change.
	/// </summary>
	public void Command_AddStairwell(string actor, string locationID1_, string locationID2_) {
		Location location1 = ww2t.map.GetLocationByID(int.Parse(locationID1_));
		Location location2 = ww2t.map.GetLocationByID(int.Parse(locationID2_));

		if(!location1.terrain.Is(typeof(Building)) || !location2.terrain.Is(typeof(Building)) || location1.terrain != location2.terrain) {
			vM.Log(Tooltip.TOOLTIP_MAP_EDITOR_STAIRWELL_ADJACENT, Game.LOG_TYPE_ERROR);
		} else if(Mathf.Abs(location1.level - location2.level) != 1) {
			vM.Log(Tooltip.TOOLTIP_MAP_EDITOR_STAIRWELL_ADJACENT, Game.LOG_TYPE_ERROR);
		} else {
			Building b = (Building)location1.terrain;

			b.AddStairwell(location1, location2);
			location1.Refresh();
			ww2t.inspection.Refresh();
		}
	}
	/// <summary>
	/// Makes the same checks as AddStairwell and also logs an error when the pair has no stairwell
	/// between them.
	/// </summary>
	public void Command_RemoveStairwell(string actor, string locationID1_, string locationID2_) {
		Location location1 = ww2t.map.GetLocationByID(int.Parse(locationID1_));
		Location location2 = ww2t.map.GetLocationByID(int.Parse(locationID2_));
		
		if(!location1.terrain.Is(typeof(Building)) || !location2.terrain.Is(typeof(Building)) || location1.terrain != location2.terrain) {
			vM.Log(Tooltip.TOOLTIP_MAP_EDITOR_STAIRWELL_ADJACENT, Game.LOG_TYPE_ERROR);
		} else if(Mathf.Abs(location1.level - location2.level) != 1) {
			vM.Log(Tooltip.TOOLTIP_MAP_EDITOR_STAIRWELL_ADJACENT, Game.LOG_TYPE_ERROR);
		} else {
			Building b = (Building)location1.terrain;
			if(b.HasStairwell(location1, location2)) {
				b.RemoveStairwell(location1, location2);
				location1.Refresh();
				ww2t.inspection.Refresh();
			} else {
				vM.Log(Tooltip.TOOLTIP_MAP_EDITOR_STAIRWELL_NONE, Game.LOG_TYPE_ERROR);
			}
		}
	}


	/// <summary>
	/// Adds a location of the given type, level and height to the hex of an existing location,
	/// sharing that location's terrain. It then selects the new location by the ID the hex returns.
	/// </summary>
	public void Command_AddLocation(string actor, string locationID_, string type, string level_, string height_) {
		int level = int.Parse(level_);
		float height = float.Parse(height_, CultureInfo.InvariantCulture);

		Location location = ww2t.map.GetLocationByID(int.Parse(locationID_));
		
		int locationID = location.hex.AddLocation(type, level, height, location.terrain);
		ww2t.inspection.Refresh();
		iM.ww2t.Do(iM.ww2t.guiActor, "SelectLocation", new object[]{locationID+""}, false, false, false);
	}
	
	public void Command_RemoveLocation(string actor, string locationID_) {
		Location l = ww2t.map.GetLocationByID(int.Parse(locationID_));
		l.hex.RemoveLocation(l);
		ww2t.inspection.Refresh();
		// Deselecting after removal keeps the selection from holding the removed location.
		ww2t.selection.DeselectAllLocations(actor);
	}

	/// <summary>
	/// If any hex sides are selected, only the first is used, and its terrain is removed only when
	/// it is a Hedge or Wall. Otherwise the attacker location's terrain is removed. For a building,
	/// every stairwell goes first and then every location of the building; for other terrain, only
	/// the attacker location leaves its hex. Both branches end by refreshing the attacker's hex, so
	/// an attacker location has to be selected.
	/// </summary>
	public void Command_RemoveTerrain(string actor) {
		Location attacker = iM.ww2t.selection.GetAttackerLocation();

		if(ww2t.selection.GetHexSides(actor).Count > 0) {
			HexSide hs = ww2t.selection.GetHexSides(actor)[0];
			if(hs.terrain.Is(typeof(Hedge)) || hs.terrain.Is(typeof(Wall))) {
				ww2t.map.RemoveTerrain(hs.terrain.terrainID);
				hs.terrain.Remove(ww2t);
			}
		} else {
			if(attacker.terrain.Is(typeof(Building))) {
				Building b = (Building)attacker.terrain;

				// Loops over a snapshot so the loop is not disturbed if RemoveStairwell changes
				// b.locations.
				Location[] locations = b.locations.ToArray();
				foreach(Location al in locations) {
					if(al.HasStairwellUp()) {
						b.RemoveStairwell(al, al.GetStairwellUpLocation());
					}
				}
				// A second snapshot is taken once the stairwells are gone. Each location is taken
				// off its hex and out of the game state.
				Location[] locations2 = b.locations.ToArray();
				foreach(Location l in locations2) {
					l.hex.RemoveLocation(l);
					ww2t.Remove(l);
				}
			} else {
				attacker.hex.RemoveLocation(attacker);
				// If the hex still holds the location, the removal did not happen. The terrain is
				// then kept, and the method returns without refreshing.
				if(attacker.hex.locations.Contains(attacker)) {
					return;
				}
			}

			attacker.terrain.Remove(ww2t);
		}
		attacker.hex.Refresh();
		ww2t.inspection.Refresh();
	}
	
	/// <summary>
	/// Sets rotation on the shared terrain object, so other locations holding the same terrain see
	/// the new value; only this location is refreshed.
	/// </summary>
	public void Command_RotateTerrain(string actor, string locationID, string rotation_) {
		float rotation = float.Parse(rotation_, CultureInfo.InvariantCulture);
		
		Location l = ww2t.map.GetLocationByID(int.Parse(locationID));
		l.terrain.rotation = rotation;
		l.Refresh();
	}


	public void Command_ScaleTerrain(string actor, string locationID, string scale_) {
		float scale = float.Parse(scale_, CultureInfo.InvariantCulture);
		
		Location l = ww2t.map.GetLocationByID(int.Parse(locationID));
		l.terrain.scale = scale;
		l.Refresh();
	}

	/// <summary>
	/// Rebuilds the hex array without the given column and reduces dimX by one. The removed hexes
	/// leave both the map and the game state, while the hexes after them keep their existing
	/// objects.
	/// </summary>
	public void Command_RemoveHexColumn(string actor, string colToRemove_) {
		int colToRemove = int.Parse(colToRemove_);
	
		List<Hex> newHexagons = new List<Hex>();

		for (int x = 0; x < ww2t.map.dimX; x++) {
			for (int y = 0; y < ww2t.map.dimY; y++) {
				Hex h = ww2t.map.GetHex(x, y);

				if(x == colToRemove) {
					ww2t.map.RemoveHex(h);
					ww2t.Remove(h);
				} else {
					newHexagons.Add(h);
				}
			}
		}
		ww2t.map.hexagons = newHexagons.ToArray();
		ww2t.map.dimX--;
		ww2t.map.Refresh();

		vM.Log("Hex column removed, please save, reload and check xml file for errors");
	}

	/// <summary>
	/// Inserts an empty column at the left edge. To keep the staggered layout, all content moves
	/// one column right and half a row down. A new odd column x takes old column x-1 at the same
	/// row, and a new even column x takes old column x-1 one row up. For example, new (1,4) gets
	/// old (0,4), and new (2,5) gets old (1,4).
	/// </summary>
	public void Command_AddHexColumnLeft(string actor) {
		List<Hex> newHexagons = new List<Hex>();
		List<Hex> oldHexagons = new List<Hex>(ww2t.map.hexagons);

		int newDimX = ww2t.map.dimX + 1;
		int newDimY = ww2t.map.dimY;

		CreateHexes(newHexagons, newDimX, newDimY, false, false);

		for (int x = 1; x < newDimX; x+=2) {
			for (int y = 0; y < newDimY; y++) {
				// Old indexes also use newDimY, which holds because adding a column leaves dimY
				// unchanged.
				newHexagons[x*newDimY+y].locations = oldHexagons[(x-1)*newDimY+y].locations;
				newHexagons[x*newDimY+y].hexSides = oldHexagons[(x-1)*newDimY+y].hexSides;
			}
		}
		// Column 0 and row 0 of the even columns keep the new OpenGround content.
		for (int x = 2; x < newDimX; x+=2) {
			for (int y = 1; y < newDimY; y++) {
				newHexagons[x*newDimY+y].locations = oldHexagons[(x-1)*newDimY+(y-1)].locations;
				newHexagons[x*newDimY+y].hexSides = oldHexagons[(x-1)*newDimY+(y-1)].hexSides;
			}
		}
		// Buildings carry their own world position, so they are shifted by the same one column
		// right and half row down, scaled by Map.SCALE.
		for (int x = 0; x < newDimX; x++) {		
			for (int y = 0; y < newDimY; y++) {
				foreach(Location l in newHexagons[x*newDimY+y].locations) {
					if(l.terrain.Is(typeof(Building))) {
						Building b = (Building)l.terrain;
						b.worldPosX += X_DISTANCE * Map.SCALE;
						b.worldPosY -= Y_DISTANCE/2 * Map.SCALE;
					}
				}
			}
		}
		ww2t.map.dimX = newDimX;
		ww2t.map.dimY = newDimY;
		ww2t.map.hexagons = newHexagons.ToArray();
		ww2t.map.Refresh();

		vM.Log("Hex column added, please save, reload and check xml file for errors");
	}

	/// <summary>
	/// Appends an empty column on the right. With dimY unchanged, each existing hex's content stays
	/// at the same index, and no shift is needed because the existing columns keep their parity.
	/// </summary>
	public void Command_AddHexColumnRight(string actor) {
		List<Hex> newHexagons = new List<Hex>();
		List<Hex> oldHexagons = new List<Hex>(ww2t.map.hexagons);
		

		int newDimX = ww2t.map.dimX + 1;
		int newDimY = ww2t.map.dimY;
		
		CreateHexes(newHexagons, newDimX, newDimY, false, false);
		
		for (int x = 0; x < newDimX-1; x++) {		
			for (int y = 0; y < newDimY; y++) {
				newHexagons[x*newDimY+y].locations = oldHexagons[x*newDimY+y].locations;
				newHexagons[x*newDimY+y].hexSides = oldHexagons[x*newDimY+y].hexSides;
			}
		}
		ww2t.map.dimX = newDimX;
		ww2t.map.dimY = newDimY;
		ww2t.map.hexagons = newHexagons.ToArray();
		ww2t.map.Refresh();
		
		vM.Log("Hex column added, please save, reload and check xml file for errors");
	}

	/// <summary>
	/// Appends a row at the bottom of every column. The column stride grows, so old index
	/// x*(dimY-1)+y maps to x*dimY+y. For example, with an old dimY of 4, column 2 row 3 moves from
	/// index 11 to 13. The new bottom row keeps new hexes.
	/// </summary>
	public void Command_AddHexRowBottom(string actor) {
		List<Hex> newHexagons = new List<Hex>();
		List<Hex> oldHexagons = new List<Hex>(ww2t.map.hexagons);
		
		
		int newDimX = ww2t.map.dimX;
		int newDimY = ww2t.map.dimY + 1;
		
		CreateHexes(newHexagons, newDimX, newDimY, false, false);
		
		for (int x = 0; x < newDimX; x++) {		
			for (int y = 0; y < newDimY-1; y++) {
				newHexagons[x*newDimY+y].locations = oldHexagons[x*(newDimY-1)+y].locations;
				newHexagons[x*newDimY+y].hexSides = oldHexagons[x*(newDimY-1)+y].hexSides;
			}
		}
		ww2t.map.dimX = newDimX;
		ww2t.map.dimY = newDimY;
		ww2t.map.hexagons = newHexagons.ToArray();
		ww2t.map.Refresh();
		
		vM.Log("Hex column added, please save, reload and check xml file for errors");
	}



	/// <summary>
	/// Gives the world centre of a hex, with y growing negative downward. For example, column 1,
	/// row 2 gives x = 0.75 and y = -2·0.866 - 0.433 ≈ -2.165.
	/// </summary>
	public static Vector2 GetWorldPos(int col, int row) {
		return new Vector2(CalculateXCenter(col), CalculateYCenterWithOffset(col, row));
	}

	public static float CalculateXCenter(int col) {
		return col * X_DISTANCE;
	}

	/// <summary>
	/// Takes the column offset from the caller, so CreateHexes works it out once per column.
	/// </summary>
	public static float CalculateYCenter(int row, float yCenterOffset) {
		return -row * Y_DISTANCE - yCenterOffset;
	}

	public static float CalculateYCenterWithOffset(int col, int row) {
		return -row * Y_DISTANCE - CalculateYCenterOffset(col);
	}

	/// <summary>
	/// Odd columns sit half a row, about 0.433, lower than even columns, which have no offset.
	/// </summary>
	public static float CalculateYCenterOffset(int col) {
		float yCenterOffset;
		if(col % 2 == 0) {
			yCenterOffset = 0;
		} else {
			yCenterOffset = Y_DISTANCE/2f;
		}
		return yCenterOffset;
	}

	// Converts the byte array to a UTF8 encoded string
	public static String UTF8ByteArrayToString(Byte[] characters){
		UTF8Encoding encoding = new UTF8Encoding();
		String constructedString = encoding.GetString(characters);
		return (constructedString);
	}

	// Converts a string to an UTF8 encoded byte array
	public static Byte[] StringToUTF8ByteArray(String pXmlString){
		UTF8Encoding encoding = new UTF8Encoding();
		Byte[] byteArray = encoding.GetBytes(pXmlString);
		return byteArray;
	}

	// Serialize an object into an UTF8 encoded XML string
	public static String SerializeObject(System.Object pObject) {
		String XmlizedString = null;
		MemoryStream memoryStream = new MemoryStream();
		XmlSerializer xs = new XmlSerializer(typeof(Map));
		XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);

		xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
		xs.Serialize(xmlTextWriter, pObject);
		memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
		XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
		return XmlizedString;
	}

	// Reconstruct an object from an UTF8 XML encoded string
	public static System.Object DeserializeObject(String pXmlizedString) {
		XmlSerializer xs = new XmlSerializer(typeof(Map));
		MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
		XmlReaderSettings settings = new XmlReaderSettings();
		settings.XmlResolver = null;
		return xs.Deserialize(XmlReader.Create(memoryStream, settings));
	}




}
