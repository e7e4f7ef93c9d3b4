/*
 * Wood terrain whose connectionType, together with rotation, decides which hex sides join
 * neighbouring wood. GetDirections maps each of the thirteen connection codes to offsets from
 * rotation, and AddToMap hands placement to Map.AddWood. connectionType is also what the variant
 * accessors read and write.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class Wood : Terrain2D{

	/// <summary>
	/// The numeral counts the joined sides; the lettered forms are other layouts with the same
	/// count. CONNECTION_TYPE_0 is 9, not 0.
	/// </summary>
	public static int CONNECTION_TYPE_1 = 0;
	public static int CONNECTION_TYPE_2 = 1;
	public static int CONNECTION_TYPE_3 = 2;
	public static int CONNECTION_TYPE_4 = 3;
	public static int CONNECTION_TYPE_5 = 4;
	public static int CONNECTION_TYPE_6 = 5;
	public static int CONNECTION_TYPE_2_A = 6;
	public static int CONNECTION_TYPE_2_B = 7;
	public static int CONNECTION_TYPE_2_C = 8;
	public static int CONNECTION_TYPE_0 = 9;
	public static int CONNECTION_TYPE_3_B = 10;
	public static int CONNECTION_TYPE_3_C = 11;
	public static int CONNECTION_TYPE_3_D = 12;

	/// <summary>
	/// Listed in value order, so each constant equals its index; position 9 holds
	/// CONNECTION_TYPE_0.
	/// </summary>
	public static int[] VARIANTS = new int[]{
		CONNECTION_TYPE_1,
		CONNECTION_TYPE_2,
		CONNECTION_TYPE_3,
		CONNECTION_TYPE_4,
		CONNECTION_TYPE_5,
		CONNECTION_TYPE_6,
		CONNECTION_TYPE_2_A,
		CONNECTION_TYPE_2_B,
		CONNECTION_TYPE_2_C,
		CONNECTION_TYPE_0,
		CONNECTION_TYPE_3_B,
		CONNECTION_TYPE_3_C,
		CONNECTION_TYPE_3_D
	};

    public static string[] TYPE_NAMES = new string[]{"Wood"};

	public int connectionType;

	public Wood(){}

	public Wood(int terrainID_, int connectionType_, float rotation_):base(terrainID_, ID_WOOD){
		connectionType = connectionType_;
		rotation = rotation_;
        scale = 1f;
	}

	/// <summary>
	/// Example: type 2 at rotation r yields the sides for r+TURN_240 and r+TURN_300. The numbered
	/// types grow from TURN_300 downward: 3 adds TURN_180, 4 adds TURN_120, 5 adds TURN_60, and 6
	/// adds rotation itself, giving six sides. Only the lettered types include rotation with fewer
	/// than six sides.
	/// </summary>
	public override List<Direction> GetDirections(Hex h, WW2T ww2t){
		List<Direction> directions = null;
		// This is an else-if chain, so the first matching code wins; the codes are distinct, so
		// branch order does not change the result.
		if(connectionType == CONNECTION_TYPE_1){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation + Hex.TURN_300)
			};
		}else
		if(connectionType == CONNECTION_TYPE_2){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation + Hex.TURN_240),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_300)
			};
		}else
		if(connectionType == CONNECTION_TYPE_2_A){
			// 2_A is a straight pair across the hex; 2_B and 2_C join rotation to a side two steps
			// away (TURN_240 or TURN_120).
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_180)
			};
		}else
		if(connectionType == CONNECTION_TYPE_2_B){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_240)
			};
		}else
		if(connectionType == CONNECTION_TYPE_2_C){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_120)
			};
		}else
		if(connectionType == CONNECTION_TYPE_3){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation + Hex.TURN_300),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_240),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_180)
			};
		}else
		if(connectionType == CONNECTION_TYPE_4){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation + Hex.TURN_300),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_240),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_180),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_120)
			};
		}else
		if(connectionType == CONNECTION_TYPE_5){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation + Hex.TURN_300),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_240),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_180),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_120),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_60)
			};
		}else
		if(connectionType == CONNECTION_TYPE_6){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation + Hex.TURN_300),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_240),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_180),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_120),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_60),
				Map.GetDirectionOfRotation(rotation)
			};
		}else
		if(connectionType == CONNECTION_TYPE_0){
			// No connections gives an empty list, which differs from the null returned for any
			// unknown code.
			directions = new List<Direction>();
		}else
		if(connectionType == CONNECTION_TYPE_3_B){
			// 3_B, 3_C and 3_D each join rotation to two of the sides at TURN_120, TURN_180 and
			// TURN_240.
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_240),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_180)
			};
		}else
		if(connectionType == CONNECTION_TYPE_3_C){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_120),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_180)
			};
		}else
		if(connectionType == CONNECTION_TYPE_3_D){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_240),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_120)
			};
		}
		return (directions);
	}

    public override int AddToMap(Map map, Hex h){
        return map.AddWood(h, this);
    }

    public override int GetVariant(){
        return connectionType;
    }

    /// <summary>
    /// Stored unchecked; a value outside 0–12 makes GetDirections return null.
    /// </summary>
    public override void SetVariant(int connectionType_){
        connectionType = connectionType_;
    }

	public override int[] GetVariants(){
		return VARIANTS;
	}

	public override string[] GetTypeNames(){
		return TYPE_NAMES;
	}
}
