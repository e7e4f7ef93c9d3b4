/// <summary>
/// A named dice roll modifier, built by the static factories below and summed by DRM. The name is
/// what DRM works by: SetModifier removes every modifier of the same name before adding,
/// AddModifier keeps duplicates, and GetModifier totals all values under one name. Factories with a
/// value parameter take a computed amount. Factories without one copy one of the static default
/// values, so each kind of modifier gets a fixed name and, where there is no parameter, a default
/// value.
/// </summary>
public class DRModifier {

	/// <summary>
	/// DRM adds this to its result, so negative values lower DRM.result and positive values raise
	/// it.
	/// </summary>
	public float value;
	public string name;

	/// <summary>
	/// Default values for the parameterless factories: for example, CX() gives +1 named CX, so two
	/// CX units added through DRM.AddModifier make GetModifier("CX") return 2.
	/// </summary>
	public static float CX_VALUE = 1;
	public static float FFMO_VALUE = -1;
	public static float FFNAM_VALUE = -1;
	public static float GUN_SHIELD_VALUE = 2;
	public static float THROWN_DC_AFPH_VALUE = 1;
	public static float TO_HIT_INTENSIVE_FIRE_VALUE = 2;
	public static float TO_HIT_CONCEALED_VALUE = 2;
	public static float TO_HIT_CAPTURED_USE_VALUE = 2;
	public static float TO_HIT_NON_QUALIFIED_USE_VALUE = 2;
	/// <summary>
	/// This default is negative, like FFMO, FFNAM and two of the field promotion values; every
	/// other default here is +1 or +2.
	/// </summary>
	public static float PUSH_GUN_CROSSING_ROAD_HEXSIDE_VALUE = -1;
	public static float FIELD_PROMOTION_NATIONALITY_US_GE_UK_VALUE = -1;
	/// <summary>
	/// This is positive, against the -1 on the line above, and both are used under the same
	/// Nationality name.
	/// </summary>
	public static float FIELD_PROMOTION_NATIONALITY_KMT_RU_IT_VALUE = 1;
	public static float FIELD_PROMOTION_MORALE_GREATER_EQUAL_8_VALUE = -1;
	public static float FIELD_PROMOTION_MORALE_LESS_EQUAL_6_VALUE = 1;
	public static float FIELD_PROMOTION_WAS_BROKEN_VALUE = 1;

	/// <summary>
	/// These names identify modifiers inside a DRM: SetModifier with a new TEM removes the old TEM
	/// but leaves TEM Crest and TEM Wall Advantage in place.
	/// </summary>
	public static string TEM_NAME = "TEM";
	public static string TEM_WA_NAME = "TEM Wall Advantage";
	public static string TEM_CREST_NAME = "TEM Crest";
	public static string TEM_ENTRENCHED_NAME = "TEM Entrenched";
	public static string TEM_FACTORY_NAME = "TEM Factory";
	public static string LEADERSHIP_NAME = "Leadership";
	public static string CX_NAME = "CX";
	public static string FFMO_NAME = "FFMO";
	public static string FFNAM_NAME = "FFNAM";
	public static string HINDRANCE_NAME = "Hindrance";
	public static string FT_VULNERABILITY_NAME = "FT Vulnerability";
	public static string GUN_SHIELD_NAME = "Gun Shield";
	public static string PINNED_NAME = "Pinned";
	public static string BROKEN_NAME = "Broken";
	public static string THROWN_DC_NAME = "Thrown DC";
	public static string THROWN_DC_AFPH_NAME = "Thrown DC in AFPh";
	public static string TARGET_ACQUIRED_NAME = "Target Acquired";
	public static string TO_HIT_POINT_BLANK_FIRE_NAME = "Point Blank Fire";
	public static string TO_HIT_AFPH_NORMAL_NAME = "Advancing Fire";
	public static string TO_HIT_CA_CHANGE_NAME = "CA Change";
	public static string TO_HIT_FIRE_WITHIN_HEX_NAME = "Fire within Hex";
	public static string TO_HIT_INTENSIVE_FIRE_NAME = "Intensive Fire";
	public static string TO_HIT_CONCEALED_NAME = "Concealed Target";
	public static string TO_HIT_CAPTURED_USE_NAME = "Captured Use";
	public static string TO_HIT_NON_QUALIFIED_USE_NAME = "Non-qualified Use";
	public static string PUSH_GUN_TEM_NAME = "Push Gun TEM";
	public static string PUSH_GUN_MF_COST_NAME = "Push Gun MF Cost";
	public static string PUSH_GUN_CROSSING_ROAD_HEXSIDE_NAME = "Push Gun along Road";
	public static string PUSH_GUN_MANPOWER_NAME = "Push Gun Manpower";
	public static string PUSH_GUN_LABOR_NAME = "Push Gun Labor";
	/// <summary>
	/// The field promotion names are shared: both nationality factories use Nationality, and both
	/// morale factories use Morale, each pair with opposite signs.
	/// </summary>
	public static string FIELD_PROMOTION_NATIONALITY_NAME = "Nationality";
	public static string FIELD_PROMOTION_MORALE_NAME = "Morale";
	public static string FIELD_PROMOTION_WAS_BROKEN_NAME = "Was Broken";
	public static string FIELD_PROMOTION_CC_ATTACK_RATIO_NAME = "CC Attack Ratio";

	/// <summary>
	/// The parameterless constructor leaves name null and value 0 until the public fields are set.
	/// </summary>
	public DRModifier() {
	}

	public DRModifier(float value_, string name_) {
		value = value_;
		name = name_;
	}

	/// <summary>
	/// For example, TEM(1) gives +1 named TEM; a later TEM(2) passed through DRM.SetModifier
	/// replaces it, so the DRM result goes from 1 to 2 rather than 3.
	/// </summary>
	public static DRModifier TEM(float value) { return new DRModifier(value, TEM_NAME); }
	public static DRModifier TEM_WA(float value) { return new DRModifier(value, TEM_WA_NAME); }
	public static DRModifier TEM_CREST(float value) { return new DRModifier(value, TEM_CREST_NAME); }
	public static DRModifier TEM_ENTRENCHED(float value) { return new DRModifier(value, TEM_ENTRENCHED_NAME); }
	public static DRModifier TEM_FACTORY(float value) { return new DRModifier(value, TEM_FACTORY_NAME); }
	public static DRModifier LEADERSHIP(float value) { return new DRModifier(value, LEADERSHIP_NAME); }
	/// <summary>
	/// These factories read the current static default, so CX() gives CX_VALUE and FFMO() gives
	/// FFMO_VALUE under their fixed names.
	/// </summary>
	public static DRModifier CX() { return new DRModifier(CX_VALUE, CX_NAME); }
	public static DRModifier FFMO() { return new DRModifier(FFMO_VALUE, FFMO_NAME); }
	public static DRModifier FFNAM() { return new DRModifier(FFNAM_VALUE, FFNAM_NAME); }
	public static DRModifier HINDRANCE(float value) { return new DRModifier(value, HINDRANCE_NAME); }
	public static DRModifier FT_VULNERABILITY(float value) { return new DRModifier(value, FT_VULNERABILITY_NAME); }
	public static DRModifier GUN_SHIELD() { return new DRModifier(GUN_SHIELD_VALUE, GUN_SHIELD_NAME); }
	public static DRModifier PINNED(float value) { return new DRModifier(value, PINNED_NAME); }
	public static DRModifier BROKEN(float value) { return new DRModifier(value, BROKEN_NAME); }
	public static DRModifier THROWN_DC(float value) { return new DRModifier(value, THROWN_DC_NAME); }
	public static DRModifier THROWN_DC_AFPH() { return new DRModifier(THROWN_DC_AFPH_VALUE, THROWN_DC_AFPH_NAME); }
	public static DRModifier TARGET_ACQUIRED(float value) { return new DRModifier(value, TARGET_ACQUIRED_NAME); }
	public static DRModifier TO_HIT_POINT_BLANK_FIRE(float value) { return new DRModifier(value, TO_HIT_POINT_BLANK_FIRE_NAME); }
	public static DRModifier TO_HIT_AFPH_NORMAL(float value) { return new DRModifier(value, TO_HIT_AFPH_NORMAL_NAME); }
	public static DRModifier TO_HIT_CA_CHANGE(float value) { return new DRModifier(value, TO_HIT_CA_CHANGE_NAME); }
	public static DRModifier TO_HIT_FIRE_WITHIN_HEX(float value) { return new DRModifier(value, TO_HIT_FIRE_WITHIN_HEX_NAME); }
	public static DRModifier TO_HIT_INTENSIVE_FIRE() { return new DRModifier(TO_HIT_INTENSIVE_FIRE_VALUE, TO_HIT_INTENSIVE_FIRE_NAME); }
	public static DRModifier TO_HIT_CONCEALED() { return new DRModifier(TO_HIT_CONCEALED_VALUE, TO_HIT_CONCEALED_NAME); }
	public static DRModifier TO_HIT_CAPTURED_USE(float value) { return new DRModifier(value, TO_HIT_CAPTURED_USE_NAME); }
	public static DRModifier TO_HIT_NON_QUALIFIED_USE(float value) { return new DRModifier(value, TO_HIT_NON_QUALIFIED_USE_NAME); }
	public static DRModifier PUSH_GUN_TEM(float value) { return new DRModifier(value, PUSH_GUN_TEM_NAME); }
	public static DRModifier PUSH_GUN_MF_COST(float value) { return new DRModifier(value, PUSH_GUN_MF_COST_NAME); }
	public static DRModifier PUSH_GUN_CROSSING_ROAD_HEXSIDE() { return new DRModifier(PUSH_GUN_CROSSING_ROAD_HEXSIDE_VALUE, PUSH_GUN_CROSSING_ROAD_HEXSIDE_NAME); }
	public static DRModifier PUSH_GUN_MANPOWER(float value) { return new DRModifier(value, PUSH_GUN_MANPOWER_NAME); }
	public static DRModifier PUSH_GUN_LABOR(float value) { return new DRModifier(value, PUSH_GUN_LABOR_NAME); }
	/// <summary>
	/// Because these share names pairwise, SetModifier with the KMT_RU_IT modifier replaces an
	/// earlier US_GE_UK one, taking the Nationality total from -1 to +1.
	/// </summary>
	public static DRModifier FIELD_PROMOTION_NATIONALITY_US_GE_UK() { return new DRModifier(FIELD_PROMOTION_NATIONALITY_US_GE_UK_VALUE, FIELD_PROMOTION_NATIONALITY_NAME); }
	public static DRModifier FIELD_PROMOTION_NATIONALITY_KMT_RU_IT() { return new DRModifier(FIELD_PROMOTION_NATIONALITY_KMT_RU_IT_VALUE, FIELD_PROMOTION_NATIONALITY_NAME); }
	public static DRModifier FIELD_PROMOTION_MORALE_GREATER_EQUAL_8() { return new DRModifier(FIELD_PROMOTION_MORALE_GREATER_EQUAL_8_VALUE, FIELD_PROMOTION_MORALE_NAME); }
	public static DRModifier FIELD_PROMOTION_MORALE_LESS_EQUAL_6() { return new DRModifier(FIELD_PROMOTION_MORALE_LESS_EQUAL_6_VALUE, FIELD_PROMOTION_MORALE_NAME); }
	public static DRModifier FIELD_PROMOTION_WAS_BROKEN() { return new DRModifier(FIELD_PROMOTION_WAS_BROKEN_VALUE, FIELD_PROMOTION_WAS_BROKEN_NAME); }
	/// <summary>
	/// This is the only field promotion factory that takes a computed value.
	/// </summary>
	public static DRModifier FIELD_PROMOTION_CC_ATTACK_RATIO(float value) { return new DRModifier(value, FIELD_PROMOTION_CC_ATTACK_RATIO_NAME); }
}
