/*
 * Road terrain with a surface type (dirt or paved) and a junction shape. GetDirections turns
 * junctionType plus rotation into the hex sides the road leaves by, passing each offset through
 * Map.GetDirectionOfRotation. The generic variant accessors read and write junctionType, and the
 * type accessors read and write type.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Xml.Serialization;
/// <summary>
/// Lets XmlSerializer write and read Bridge objects held in Road-typed fields.
/// </summary>
[XmlInclude(typeof(Bridge))]
public class Road : Terrain2D{
	public static int TYPE_DIRT = 0;
	public static int TYPE_PAVED = 1;
	public static string TYPE_NAME_DIRT = "dirt";
	public static string TYPE_NAME_PAVED = "paved";

	public static int JUNCTION_TYPE_I = 0;
	public static int JUNCTION_TYPE_L = 1;
	public static int JUNCTION_TYPE_R = 2;
	public static int JUNCTION_TYPE_Y = 3;
	public static int JUNCTION_TYPE_W = 4;
	public static int JUNCTION_TYPE_COMMA = 5;
	public static int JUNCTION_TYPE_R_MIRROR = 6;
	public static int JUNCTION_TYPE_WY = 7;
	public static int JUNCTION_TYPE_END = 8;
	public static int JUNCTION_TYPE_60 = 9;
	public static int JUNCTION_TYPE_TRI = 10;
	public static int JUNCTION_TYPE_X = 11;

	/// <summary>
	/// Listed in value order, so each junction constant equals its index here.
	/// </summary>
	public static int[] VARIANTS = new int[]{
		JUNCTION_TYPE_I,
		JUNCTION_TYPE_L,
		JUNCTION_TYPE_R,
		JUNCTION_TYPE_Y,
		JUNCTION_TYPE_W,
		JUNCTION_TYPE_COMMA,
		JUNCTION_TYPE_R_MIRROR,
		JUNCTION_TYPE_WY,
		JUNCTION_TYPE_END,
		JUNCTION_TYPE_60,
		JUNCTION_TYPE_TRI,
		JUNCTION_TYPE_X
	};

	/// <summary>
	/// TYPE_IDS and TYPE_NAMES are parallel: index 0 is dirt and index 1 is paved;
	/// TYPE_NAMES_TO_IDS maps the other way.
	/// </summary>
	public static int[] TYPE_IDS = new int[]{TYPE_DIRT, TYPE_PAVED};
	public static string[] TYPE_NAMES = new string[]{TYPE_NAME_DIRT, TYPE_NAME_PAVED};

	public static Dictionary<string, int> TYPE_NAMES_TO_IDS = new Dictionary<string, int>(){
		{TYPE_NAME_DIRT, TYPE_DIRT},
		{TYPE_NAME_PAVED, TYPE_PAVED}
	};

	public int type;
	public int junctionType;

	public Road(){}

	public Road(int terrainID_, int type_, int junctionType_, float rotation_):base(terrainID_, ID_ROAD){
		type = type_;
		junctionType = junctionType_;
		rotation = rotation_;
	}

    public override int AddToMap(Map map, Hex h){
    	return map.AddRoad(h, this);
    }

	public override List<Direction> GetDirections(Hex h, WW2T ww2t){
		List<Direction> directions = null;
		// These are separate ifs rather than else-if; the constants are distinct, so at most one
		// branch assigns.
		if(junctionType == JUNCTION_TYPE_I){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_180)
			};
		}
		// L and COMMA mirror each other: one side at TURN_300 or TURN_60, plus the back side at
		// TURN_180.
		if(junctionType == JUNCTION_TYPE_L){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation + Hex.TURN_300),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_180)
			};
		}
		if(junctionType == JUNCTION_TYPE_COMMA){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation + Hex.TURN_60),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_180)
			};
		}
		if(junctionType == JUNCTION_TYPE_R){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_60),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_180)
			};
		}
		// Mirror of R: the TURN_60 side is swapped for TURN_300.
		if(junctionType == JUNCTION_TYPE_R_MIRROR){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_300),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_180)
			};
		}
		if(junctionType == JUNCTION_TYPE_Y){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation + Hex.TURN_60),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_300),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_180)
			};
		}
		if(junctionType == JUNCTION_TYPE_W){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_60),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_300),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_180)
			};
		}
		if(junctionType == JUNCTION_TYPE_WY){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_240),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_300),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_180)
			};
		}
		if(junctionType == JUNCTION_TYPE_END){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation)
			};
		}
		// 60, TRI and END are the only shapes without the TURN_180 side.
		if(junctionType == JUNCTION_TYPE_60){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_60)
			};
		}
		if(junctionType == JUNCTION_TYPE_TRI){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_60),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_300),
			};
		}
		// X uses TURN_240 where W uses TURN_300.
		if(junctionType == JUNCTION_TYPE_X){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_60),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_240),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_180),
			};
		}
		return (directions);
	}

	public override int[] GetVariants(){
		return VARIANTS;
	}

	public override int GetVariant(){
		return junctionType;
	}

	/// <summary>
	/// Stored unchecked; a value outside VARIANTS makes GetDirections return null.
	/// </summary>
	public override void SetVariant(int junctionType_){
		junctionType = junctionType_;
	}

	public override int[] GetTypes(){
		return TYPE_IDS;
	}

	public override string[] GetTypeNames(){
		return TYPE_NAMES;
	}

	public override int GetMyType(){
		return type;
	}

	/// <summary>
	/// Stored unchecked; only 0 and 1 appear in TYPE_IDS.
	/// </summary>
	public override void SetType(int type_){
		type = type_;
	}
}
