/*
 * Wall terrain placed on one side of a hex: the side is stored as rotation, and the owning
 * location as locationID, which removal uses.
 */
using UnityEngine;
using UnityEngine.UI;
public class Wall : Terrain2D{
	public int locationID;

    public static int[] VARIANTS = new int[1];
    public static string[] TYPE_NAMES = new string[]{"Wall"};

	public Wall(){}

	public Wall(int terrainID_, Direction direction, int locationID_):base(terrainID_, ID_WALL){
		// Sixty degrees per side step: a direction whose enum value is 2 gives rotation 120.
		rotation = ((int)direction) * 60;
		scale = 1;
		locationID = locationID_;
	}

	public override void Remove(WW2T ww2t){
		ww2t.map.RemoveWall(locationID, this);
	}

    public override int AddToMap(Map map, Hex h){
        return map.AddWall(h, this);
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
