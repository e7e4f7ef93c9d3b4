/*
 * Records one unit's pin task check: the roll, the modifier number, and finalDR as the roll's sum
 * plus number, for example 9 + 1 = 10.
 */
using UnityEngine;

public class PinTaskCheckResult {

	public static string PINNED = "Pinned";
	public static string PASSED = "Passed";

	public Unit unit;
	public int number;
	public DiceRoll diceRoll;
	public int originalDR;
	public int finalDR;
	public string result;

	public PinTaskCheckResult(WW2T ww2t, Unit unit_, DiceRoll diceRoll_, int number_) {
		unit = unit_;
		diceRoll = diceRoll_;
		originalDR = diceRoll.sum;
		number = number_;
		finalDR = originalDR + number;
	}

}
