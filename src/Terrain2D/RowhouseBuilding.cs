/*
 * Stone rowhouse building with six variants, each mapped by GetDirections to the hex sides it
 * joins, offset by rotation; the constructor passes every argument on to StoneBuilding.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class RowhouseBuilding : StoneBuilding{
	/// <summary>
	/// Overrides StoneBuilding's size-based lists: a rowhouse offers variants 0–5 whatever its
	/// sizeType.
	/// </summary>
	public static int[] VARIANTS = new int[]{0, 1, 2, 3, 4, 5};
    public static string[] TYPE_NAMES = new string[]{"Stone Rowhouse"};

	public RowhouseBuilding(){}

	public RowhouseBuilding(int terrainID_, string type_, int sizeType_, int variantType_, float rotation_, float scale_):base(terrainID_, type_, sizeType_, variantType_, rotation_, scale_){

	}

	public override int[] GetVariants(){
		return VARIANTS;
	}

	public override string[] GetTypeNames(){
		return TYPE_NAMES;
	}

	/// <summary>
	/// Variants 0 and 1 give a straight pair (rotation and +TURN_180), 2 and 4 give the same
	/// adjacent pair (+TURN_60), 3 gives a single side, and 5 pairs rotation with TURN_300. Any
	/// other variantType returns null.
	/// </summary>
	public override List<Direction> GetDirections(Hex h, WW2T ww2t){
		List<Direction> directions = null;
		if(variantType == 0 || variantType == 1){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_180)
			};
		}else if(variantType == 2){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_60)
			};
		}else if(variantType == 3){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation)
			};
		}else if(variantType == 4){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_60)
			};
		}else if(variantType == 5){
			directions = new List<Direction>(){
				Map.GetDirectionOfRotation(rotation),
				Map.GetDirectionOfRotation(rotation + Hex.TURN_300)
			};
		}
		return (directions);
	}
}
