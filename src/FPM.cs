using System.Collections.Generic;

// firepower modifiers: a list of named modifiers whose values multiply to the result
public class FPM {

	public float result;

	List<FPModifier> modifiers;

	public FPM() {
		modifiers = new List<FPModifier>();
		// 1 is the neutral product when there are no modifiers.
		result = 1;
	}

	// replaces the modifier of the same name (e.g. Area Fire halves only once)
	public void SetModifier(FPModifier fpModifier) {
		RemoveModifier(fpModifier.name);
		AddModifier(fpModifier);
	}

	/// <summary>
	/// Unlike SetModifier, this does not replace an existing modifier of the same name, so the
	/// values stack. For example, 0.5 added twice gives 0.25.
	/// </summary>
	public void AddModifier(FPModifier fpModifier) {
		modifiers.Add(fpModifier);
		result *= fpModifier.value;
	}

	public void RemoveModifier(string name) {
		// Removes every modifier with that name, including stacked duplicates.
		modifiers.RemoveAll(m => m.name == name);
		// The product is rebuilt from the remaining modifiers instead of being divided, so
		// removing a zero-valued modifier still works.
		result = 1;
		foreach (FPModifier fpModifier in modifiers) {
			result *= fpModifier.value;
		}
	}

	public bool HasModifier(string name) {
		return modifiers.Exists(m => m.name == name);
	}

	public string GetDebug() {
		string debug = string.Empty;
		foreach (FPModifier fpModifier in modifiers) {
			debug += fpModifier.name + " x" + fpModifier.value + "; ";
		}
		return debug;
	}

	public void Reset() {
		modifiers.Clear();
		result = 1;
	}
}
