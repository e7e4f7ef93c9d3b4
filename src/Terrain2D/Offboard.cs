/*
 * Offboard terrain kind with one variant, 0, and one type name; construction tags it with
 * ID_OFFBOARD and keeps rotation at 0.
 */
using UnityEngine;
using UnityEngine.UI;
public class Offboard : Terrain2D{
	public static int[] VARIANTS = new int[1];
	public static string[] TYPE_NAMES = new string[]{"Offboard"};

	public Offboard(){}

	public Offboard(int terrainID_):base(terrainID_, ID_OFFBOARD){
	}

	public override int[] GetVariants(){
		return VARIANTS;
	}

	public override string[] GetTypeNames(){
		return TYPE_NAMES;
	}
}
