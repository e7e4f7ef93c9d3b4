/*
 * Base type for all map terrain pieces. Each piece carries a terrainID and a kind code from the
 * ID_ constants, plus rotation and scale. Subclasses override the virtual hooks to place
 * themselves on the Map, report connecting hex sides, and expose variant and type lists. Locations
 * and hexes are runtime links and are not serialized.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Xml.Serialization;
/// <summary>
/// When a piece is stored as Terrain2D, XmlSerializer can handle only the subclasses named here or
/// in their own XmlInclude lists.
/// </summary>
[XmlInclude(typeof(Offboard))]
[XmlInclude(typeof(Gully))]
[XmlInclude(typeof(Wall))]
[XmlInclude(typeof(Hedge))]
[XmlInclude(typeof(OpenGround))]
[XmlInclude(typeof(Grain))]
[XmlInclude(typeof(Orchard))]
[XmlInclude(typeof(Wood))]
[XmlInclude(typeof(Road))]
[XmlInclude(typeof(StoneBuilding))]
[XmlInclude(typeof(WoodenBuilding))]
public class Terrain2D{
	public static int ID_FIELD = 1;
	public static int ID_BUILDING = 2;
	public static int ID_ROAD = 3;
	public static int ID_WOOD = 4;
	public static int ID_GRAIN = 5;
	public static int ID_ORCHARD = 6;
	public static int ID_HEDGE = 7;
	public static int ID_OPEN_GROUND;
	public static int ID_WALL = 8;
	public static int ID_GULLY = 9;
	public static int ID_OFFBOARD = 888;
	public static int ID_NO_TERRAIN = 9999;

	public int terrainID;
	public int id;
	public float scale;
	public float rotation;

	[XmlIgnore]
	public List<Location> locations;
	[XmlIgnore]
	public List<Hex> hexes;

	/// <summary>
	/// This is the parameterless path used by XmlSerializer; scale stays 0 unless the XML supplies
	/// it.
	/// </summary>
	public Terrain2D(){
		locations = new List<Location>();
		hexes = new List<Hex>();
	}

	public Terrain2D(int terrainID_, int id_){
		terrainID = terrainID_;
		id = id_;
		locations = new List<Location>();
		hexes = new List<Hex>();
		scale = 1f;
		rotation = 0f;
	}

	public bool Is(Type t){
		return (t.IsAssignableFrom(GetType()));
	}

	public virtual void Remove(WW2T ww2t){
		ww2t.map.RemoveTerrain(terrainID);
	}

	/// <summary>
	/// Every location is appended, but each hex is listed only once.
	/// </summary>
	public void AddLocation(Location l){
		locations.Add(l);
		if(!hexes.Contains(l.hex)){
			hexes.Add(l.hex);
		}
	}
	/// <summary>
	/// The hex is dropped only once it holds no locations of this location's type at all; this is
	/// checked on the hex, not in this piece's list.
	/// </summary>
	public virtual void RemoveLocation(Location l){
		locations.Remove(l);
		if(l.hex.GetLocationsByType(l.type).Count == 0){
			hexes.Remove(l.hex);
		}
	}

	public virtual bool IsObstacle(WW2T ww2t, bool doFactoryBuildingRulesApply, bool isOnPlane){
		return (ww2t.terrainChart.GetObstacleHeight(this) > 0);
	}

	public virtual bool IsHindrance(WW2T ww2t, bool doFactoryBuildingRulesApply, bool doFireLaneHindranceRulesApply = false){
		return ww2t.terrainChart.IsHindrance(this);
	}

	public virtual bool IsScalable(){
		return false;
	}

	public virtual int AddToMap(Map m, Hex h){
		return 0;
	}

	public virtual List<Direction> GetDirections(Hex h, WW2T ww2t){
		return (new List<Direction>());
	}

	/// <summary>
	/// Returns null by default, so callers must handle pieces that have no variant or type lists.
	/// </summary>
	public virtual int[] GetVariants(){
		return null;
	}

	public virtual int GetVariant(){
		return 0;
	}

	public virtual void SetVariant(int variantID){
	}

	public virtual int[] GetTypes(){
		return null;
	}

	public virtual string[] GetTypeNames(){
		return null;
	}

	public virtual int GetMyType(){
		return 0;
	}

	public virtual void SetType(int typeID){
	}
}
