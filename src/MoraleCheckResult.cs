/*
 * Holds one unit's morale check outcome: the roll, the modifier number, and finalDR as the roll's
 * sum plus number. For example, a sum of 8 with number -2 gives 6. resultingUnits starts empty and
 * grows through AddResultingUnit.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoraleCheckResult {

	public static string CR = "CR";
	public static string CR_BROKEN = "CR and Broken";
	public static string PINNED = "Pinned";
	public static string PASSED = "Passed";
	public static string BROKEN = "Broken";
	public static string BROKEN_ELR = "Broken and Substituted";
	public static string CR_BROKEN_ELR = "CR, Broken and Substituted";
	public Unit unit;
	public int number;
	public DiceRoll diceRoll;
	public int originalDR;
	public int finalDR;
	public string result;
	public List<Unit> resultingUnits;

	public MoraleCheckResult(WW2T ww2t, Unit unit_, DiceRoll diceRoll_, int number_) {
		unit = unit_;
		diceRoll = diceRoll_;
		originalDR = diceRoll.sum;
		number = number_;
		finalDR = originalDR + number;
		resultingUnits = new List<Unit>();
	}

	public void AddResultingUnit(Unit u) {
		resultingUnits.Add(u);
	}

}
