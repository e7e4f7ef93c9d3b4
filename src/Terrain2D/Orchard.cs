/*
 * Orchard terrain that places itself through Map.AddOrchard, counts as an obstacle except on a
 * plane, and connects on every side.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class Orchard : Terrain2D{
    public static int[] VARIANTS = new int[1];
    public static string[] TYPE_NAMES = new string[]{"Orchard"};

	public Orchard(){}

	public Orchard(int terrainID_, float rotation_):base(terrainID_, ID_ORCHARD){
		rotation = rotation_;
		scale = 1f;
	}

    public override int AddToMap(Map map, Hex h){
    	return map.AddOrchard(h, this);
    }

    /// <summary>
    /// Ignores the terrain chart: it is an obstacle whenever isOnPlane is false.
    /// </summary>
    public override bool IsObstacle(WW2T ww2t, bool doFactoryBuildingRulesApply, bool isOnPlane){
    	return (!isOnPlane);
    }

	/// <summary>
	/// Returns the shared static list itself, so changing the result changes it for every caller.
	/// </summary>
	public override List<Direction> GetDirections(Hex h, WW2T ww2t){
		return (Map.ALL_DIRECTIONS_LIST);
	}

	public override int GetVariant(){
		return 0;
	}

	public override int[] GetVariants(){
		return VARIANTS;
	}

	public override string[] GetTypeNames(){
		return TYPE_NAMES;
	}
}
