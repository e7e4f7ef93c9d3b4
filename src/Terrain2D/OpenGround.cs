/*
 * Open ground terrain kind with a single variant, 0, and one type name; its constructor also takes
 * the rotation.
 */
using UnityEngine;
using UnityEngine.UI;
public class OpenGround : Terrain2D{
    public static int[] VARIANTS = new int[1];
    public static string[] TYPE_NAMES = new string[]{"Open ground"};

	public OpenGround(){}

	public OpenGround(int terrainID_, float rotation_):base(terrainID_, ID_OPEN_GROUND){
		rotation = rotation_;
	}

	public override int[] GetVariants(){
		return VARIANTS;
	}

	public override string[] GetTypeNames(){
		return TYPE_NAMES;
	}
}
