/*
 * Stone building whose available variants depend on its size. GetVariants picks the variant array
 * for sizeType, and TYPE_NAMES labels sizes from one to six hexes. XmlInclude lets the factory and
 * rowhouse subclasses serialize through this type.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
[XmlInclude(typeof(FactoryBuilding))]
[XmlInclude(typeof(RowhouseBuilding))]
public class StoneBuilding : Building{
    /// <summary>
    /// Size codes are one below the hex count: SIZE_TYPE_1 is 0 and SIZE_TYPE_5 is 4.
    /// </summary>
    public static int SIZE_TYPE_1 = 0;
    public static int SIZE_TYPE_2 = 1;
    public static int SIZE_TYPE_3 = 2;
    public static int SIZE_TYPE_4 = 3;
    public static int SIZE_TYPE_5 = 4;

    public static int[] VARIANTS_SIZE_0 = new int[]{
    	0, 1, 2, 3, 4, 5, 6, 7
    };
    public static int[] VARIANTS_SIZE_1 = new int[]{
    	0, 1, 2, 3
    };
    public static int[] VARIANTS_SIZE_2 = new int[]{
    	0, 1, 2, 3
    };
    public static int[] VARIANTS_SIZE_3 = new int[]{
    	0, 1, 2, 3, 4, 5
    };
    public static int[] VARIANTS_SIZE_4 = new int[]{
    	0, 1, 2
    };
    public static int[] VARIANTS_SIZE_5 = new int[]{
    	0, 1, 2
    };
    public static string[] TYPE_NAMES = new string[]{"1 Hex", "2 Hexes", "3 Hexes", "4 Hexes", "5 Hexes", "6 Hexes"};

	public StoneBuilding(){}

	public StoneBuilding(int terrainID_, string type_, int sizeType_, int variantType_, float rotation_, float scale_):base(terrainID_, type_, sizeType_, variantType_, rotation_, scale_){

	}

	/// <summary>
	/// sizeType 0–5 selects the matching array; any other value, such as -1 or 6, falls back to the
	/// eight size-0 variants.
	/// </summary>
	public override int[] GetVariants(){
		if(sizeType == 0){
			return VARIANTS_SIZE_0;
		}
		if(sizeType == 1){
			return VARIANTS_SIZE_1;
		}
		if(sizeType == 2){
			return VARIANTS_SIZE_2;
		}
		if(sizeType == 3){
			return VARIANTS_SIZE_3;
		}
		if(sizeType == 4){
			return VARIANTS_SIZE_4;
		}
		if(sizeType == 5){
			return VARIANTS_SIZE_5;
		}
		return VARIANTS_SIZE_0;
	}

	public override string[] GetTypeNames(){
		return TYPE_NAMES;
	}
}
