using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// wrapper class for the SSR to be able to manipulate the data for a scenario file, if applicable
/// </summary>
public class ScenarioSpecialRule {

	public string baseClazz;
	public string ssRClazz;
	public List<object> data;

	public ScenarioSpecialRule() { }

	/// <summary>
	/// An index past the end gives null. The data list must already be set, because the constructor
	/// leaves it null.
	/// </summary>
	public object GetData(int ix) {
		object o = null;
		if (data.Count > ix) {
			o = data[ix];
		}
		return o;
	}

	public void SetData(int ix, object value) {
		// Gaps are filled with 0, not null. With one entry, SetData(3, x) leaves 0 at indices 1
		// and 2.
		while (data.Count <= ix) {
			data.Add(0);
		}
		data[ix] = value;
	}

}
