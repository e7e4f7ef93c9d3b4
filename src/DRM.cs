using System.Collections.Generic;

// dice roll modifiers: a list of named modifiers whose values add up to the result
public class DRM {

	public List<DRModifier> modifiers;
	public float result;

	public DRM() {
		modifiers = new List<DRModifier>();
		result = 0;
	}

	// replaces the modifier of the same name
	public void SetModifier(DRModifier drModifier) {
		// The total is recomputed after the swap. For example, with CX +1 present, replacing TEM
		// +1 by TEM +2 moves result from 2 to 3.
		modifiers.RemoveAll(m => m.name == drModifier.name);
		modifiers.Add(drModifier);
		result = 0;
		foreach (DRModifier m in modifiers) {
			result += m.value;
		}
	}

	// adds the modifier, also when one of the same name is there (e.g. one per CX unit)
	public void AddModifier(DRModifier drModifier) {
		modifiers.Add(drModifier);
		result += drModifier.value;
	}

	public float GetModifier(string name) {
		float value = 0;
		foreach (DRModifier drModifier in modifiers) {
			if (drModifier.name == name) {
				// Sums every entry of that name, so two CX entries give 2. An absent name gives 0.
				value += drModifier.value;
			}
		}
		return value;
	}

	public string GetDebug() {
		string debug = string.Empty;
		foreach (DRModifier drModifier in modifiers) {
			// Negative values print their own minus sign, and zero prints as "+0".
			debug += drModifier.name + " " + (drModifier.value < 0 ? string.Empty : "+") + drModifier.value + "; ";
		}
		return debug;
	}

	public void Reset() {
		modifiers.Clear();
		result = 0;
	}
}
