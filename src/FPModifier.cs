/*
 * Defines firepower modifiers as pairs of a factor and a display label. Each static factory builds
 * a new FPModifier from one of the public value constants and its matching name constant. Most
 * factors are 0.5, TPB_FIRE uses 3, PB_FIRE uses 2, and NO_LOS uses NULL_VALUE, which is 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPModifier {

	/// <summary>
	/// Copied from a value constant when a factory runs, so later changes to the static fields do
	/// not reach modifiers that were already built.
	/// </summary>
	public float value;
	public string name;

	/// <summary>
	/// These constants are static but not readonly, so assigning one at run time changes every
	/// modifier its factory creates afterwards.
	/// </summary>
	public static float CONCEALED_VALUE = 0.5f;
	public static float DASH_VALUE = 0.5f;
	public static float SPRAYING_FIRE_VALUE = 0.5f;
	public static float SNAP_SHOT_FIRE_VALUE = 0.5f;
	public static float LONG_RANGE_FIRE_VALUE = 0.5f;
	public static float SPRAYING_FIRE_AGAINST_EMPTY_LOCATION_VALUE = 0.5f;
	public static float FP_FIRE_VALUE = 0.5f;
	public static float TPB_FIRE_VALUE = 3;
	public static float PB_FIRE_VALUE = 2;
	public static float PINNED_FIRE_VALUE = 0.5f;
	public static float SMC_FIRE_VALUE = 0.5f;
	public static float FT_HEIGHT_VALUE = 0.5f;
	public static float ADVANCING_FIRE_VALUE = 0.5f;
	public static float SUBSEQUENT_FIRST_FIRE_VALUE = 0.5f;
	public static float FIRE_NOT_ACROSS_CREST_HEX_SIDE_VALUE = 0.5f;

	public static float NULL_VALUE = 0f;


	/// <summary>
	/// NO_LOS_NAME has no value constant of its own; the NO_LOS factory pairs it with NULL_VALUE.
	/// </summary>
	public static string NO_LOS_NAME = "No LOS";
	/// <summary>
	/// DASH_NAME and CONCEALED_NAME hold the same text, and their values are both 0.5, so a DASH
	/// modifier and a CONCEALED modifier look alike once created.
	/// </summary>
	public static string DASH_NAME = "Area Fire";
	public static string CONCEALED_NAME = "Area Fire";
	public static string SPRAYING_FIRE_NAME = "Spraying Fire";
	public static string SNAP_SHOT_FIRE_NAME = "Snap Shot";
	public static string LONG_RANGE_FIRE_NAME = "Long Range Fire";
	public static string FP_FIRE_NAME = "FP Fire";
	public static string TPB_FIRE_NAME = "TPB Fire";
	public static string PB_FIRE_NAME = "PB Fire";
	public static string PINNED_FIRE_NAME = "Pinned Firer";
	public static string SMC_FIRE_NAME = "SMC Fire";
	public static string FT_HEIGHT_NAME = "FT Height Disadvantage";
	public static string ADVANCING_FIRE_NAME = "Advancing Fire";
	public static string SUBSEQUENT_FIRST_FIRE_NAME = "Subsequent First Fire";
	public static string SPRAYING_FIRE_AGAINST_EMPTY_LOCATION_NAME = "Spraying Fire vs empty location";
	public static string FIRE_NOT_ACROSS_CREST_HEX_SIDE_NAME = "Fire across no-crest hexside";

	/// <summary>
	/// Stores both arguments as given, with no checks, so any factor or label is accepted,
	/// including a null name.
	/// </summary>
	public FPModifier(float value_, string name_) {
		value = value_;
		name = name_;
	}

	/// <summary>
	/// Each call returns a fresh instance, so a caller may change its value or name without
	/// touching other modifiers.
	/// </summary>
	public static FPModifier SNAP_SHOT_FIRE() { return new FPModifier(SNAP_SHOT_FIRE_VALUE, SNAP_SHOT_FIRE_NAME); }
	public static FPModifier SPRAYING_FIRE() { return new FPModifier(SPRAYING_FIRE_VALUE, SPRAYING_FIRE_NAME); }
	public static FPModifier LONG_RANGE_FIRE() { return new FPModifier(LONG_RANGE_FIRE_VALUE, LONG_RANGE_FIRE_NAME); }
	public static FPModifier FP_FIRE() { return new FPModifier(FP_FIRE_VALUE, FP_FIRE_NAME); }
	public static FPModifier TPB_FIRE() { return new FPModifier(TPB_FIRE_VALUE, TPB_FIRE_NAME); }
	public static FPModifier PB_FIRE() { return new FPModifier(PB_FIRE_VALUE, PB_FIRE_NAME); }
	public static FPModifier PINNED_FIRE() { return new FPModifier(PINNED_FIRE_VALUE, PINNED_FIRE_NAME); }
	public static FPModifier SMC_FIRE() { return new FPModifier(SMC_FIRE_VALUE, SMC_FIRE_NAME); }
	public static FPModifier FT_HEIGHT() { return new FPModifier(FT_HEIGHT_VALUE, FT_HEIGHT_NAME); }
	public static FPModifier SUBSEQUENT_FIRST_FIRE() { return new FPModifier(SUBSEQUENT_FIRST_FIRE_VALUE, SUBSEQUENT_FIRST_FIRE_NAME); }
	public static FPModifier ADVANCING_FIRE() { return new FPModifier(ADVANCING_FIRE_VALUE, ADVANCING_FIRE_NAME); }
	public static FPModifier CONCEALED() { return new FPModifier(CONCEALED_VALUE, CONCEALED_NAME); }
	public static FPModifier DASH() { return new FPModifier(DASH_VALUE, DASH_NAME); }
	public static FPModifier NO_LOS() { return new FPModifier(NULL_VALUE, NO_LOS_NAME); }
	public static FPModifier SPRAYING_FIRE_AGAINST_EMPTY_LOCATION() { return new FPModifier(SPRAYING_FIRE_AGAINST_EMPTY_LOCATION_VALUE, SPRAYING_FIRE_AGAINST_EMPTY_LOCATION_NAME); }
	public static FPModifier FIRE_NOT_ACROSS_CREST_HEX_SIDE() { return new FPModifier(FIRE_NOT_ACROSS_CREST_HEX_SIDE_VALUE, FIRE_NOT_ACROSS_CREST_HEX_SIDE_NAME); }
}
