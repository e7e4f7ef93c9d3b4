/*
 * Bundles a MovingStack reference with six flags about it. The constructor starts the reference at
 * null and every flag at false, so only flags a caller sets read true.
 */
using UnityEngine;

public class MovingStackQuery {

	public MovingStack movingStack;

	public bool containsNewUnit;
	public bool containsOldUnit;
	public bool isSameStack;
	public bool isSubStack;
	public bool isSubStackButOnlyWithoutUnitsIncapableOfMovement;
	public bool hasSpentNonMovementMFOnly;

	public MovingStackQuery() {
		movingStack = null;
		containsNewUnit = false;
		containsOldUnit = false;
		isSameStack = false;
		isSubStack = false;
		isSubStackButOnlyWithoutUnitsIncapableOfMovement = false;
		hasSpentNonMovementMFOnly = false;
	}
}
