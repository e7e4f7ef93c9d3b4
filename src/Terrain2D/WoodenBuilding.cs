/*
 * Wooden building covering one to three hexes, with variant lists chosen by size.
 */
using UnityEngine;
using UnityEngine.UI;
public class WoodenBuilding : Building{
	public static int[] VARIANTS_SIZE_0 = new int[]{
    	0, 1, 2, 3, 4, 5, 6, 7
    };
    public static int[] VARIANTS_SIZE_1 = new int[]{
    	0, 1, 2, 3
    };
    public static int[] VARIANTS_SIZE_2 = new int[]{
    	0, 1, 2, 3
    };
    public static string[] TYPE_NAMES = new string[]{"1 Hex", "2 Hexes", "3 Hexes"};

	public WoodenBuilding(){}

	public WoodenBuilding(int terrainID_, string type_, int sizeType_, int variantType_, float rotation_, float scale_):base(terrainID_, type_, sizeType_, variantType_, rotation_, scale_){

	}

	/// <summary>
	/// sizeType 0 gives eight variants and 1 gives four; any other value, out-of-range ones
	/// included, uses the size-2 list of four.
	/// </summary>
	public override int[] GetVariants(){
		if(sizeType == 0){
			return VARIANTS_SIZE_0;
		}
		if(sizeType == 1){
			return VARIANTS_SIZE_1;
		}
		return VARIANTS_SIZE_2;
	}

	public override string[] GetTypeNames(){
		return TYPE_NAMES;
	}
}
