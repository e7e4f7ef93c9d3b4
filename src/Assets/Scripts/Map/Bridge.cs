/*
 * Bridge is a Road limited to the straight junction variant that registers itself through
 * map.AddBridge. It runs along one axis, so its two directions are its rotation and the opposite
 * one.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bridge : Road {

	public static int[] VARIANTS = new int[] {Road.JUNCTION_TYPE_I};

	public Bridge() {
	}

	public Bridge(int terrainID_, int type_, int junctionType_, float rotation_) : base(terrainID_, type_, junctionType_, rotation_) {
	}

	public override int AddToMap(Map map, Hex h) {
		return map.AddBridge(h, this);
	}

	public override List<Direction> GetDirections(Hex h, WW2T ww2t) {
		List<Direction> directions = null;
		List<Direction> bridgeDirections = new List<Direction>();
		bridgeDirections.Add(Map.GetDirectionOfRotation(rotation));
		bridgeDirections.Add(Map.GetDirectionOfRotation(rotation+ Hex.TURN_180));
		directions = bridgeDirections;

		return directions;
	}

	/// <summary>
	/// A bridge counts as a hindrance except when fire-lane rules apply, and it is never an
	/// obstacle.
	/// </summary>
	public override bool IsHindrance(WW2T ww2t, bool doFactoryBuildingRulesApply, bool doFireLaneHindranceRulesApply = false) {
		return !doFireLaneHindranceRulesApply;
	}

	public override bool IsObstacle(WW2T ww2t, bool doFactoryBuildingRulesApply, bool isOnPlane) {
		return false;
	}


}
