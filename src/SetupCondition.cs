/*
 * Pairs a turn and phase with a setup area id. setupArea is marked XmlIgnore, so XML serialization
 * keeps only the id. DEFAULT gives turn 0, phase 0 and NO_SETUP_AREA_DEFINED.
 */
using UnityEngine;
using System.Xml.Serialization;

public class SetupCondition {

	public static int NO_SETUP_AREA_DEFINED = -1;

	public int turn;
	public int phase;
	public int setupAreaID;
	[XmlIgnore]
	public SetupArea setupArea;

	public SetupCondition() { /* unity */ }

	public SetupCondition(int turn_, int phase_, int setupAreaID_) {
		turn = turn_;
		phase = phase_;
		setupAreaID = setupAreaID_;
	}

	public static SetupCondition DEFAULT() {
		return new SetupCondition(0, 0, NO_SETUP_AREA_DEFINED);
	}

}
