/*
 * Builds a leader from capability data or from explicit values and gives it a leadership modifier
 * that worsens when wounded and is 0 when pinned. Outside the close combat and rout phases, being
 * killed or broken also queues a non-blocking event about this leader. Breaking an already broken
 * leader kills it. A casualty reduction from a casualty check kills it, and any other casualty
 * reduction wounds it. Replacement changes its stats in place instead of swapping counters.
 */
using UnityEngine;
using System.Collections.Generic;

public class Leader : SMC {

	public int leadershipDRM;

	public Leader() {
	}

	public Leader(string nationality_, string owner_, SMCCapability cap, int locationID_) {
		setupCondition = SetupCondition.DEFAULT();
		nationality = nationality_;
		owner = owner_;
		morale = cap.morale;
		brokenMorale = cap.brokenMorale;
		leadershipDRM = cap.leadershipDRM;
		canSelfRally = true;
		locationID = locationID_;
	}

	/// <summary>
	/// brokenMorale is set equal to morale because this constructor takes no separate broken value.
	/// </summary>
	public Leader(string nationality_, string owner_, int morale_, int leadershipDRM_, int locationID_, SetupCondition setupCondition_) {
		setupCondition = setupCondition_;
		nationality = nationality_;
		owner = owner_;
		morale = morale_;
		brokenMorale = morale;
		leadershipDRM = leadershipDRM_;
		canSelfRally = true;
		locationID = locationID_;
	}
	
	override public void IsInitialized() {
		base.IsInitialized();
	}

	override public void KillInAction() {
		if (ww2t.scenario.phaseName != Scenario.PHASE_NAME_CLOSE_COMBAT && ww2t.scenario.phaseName != Scenario.PHASE_NAME_ROUT) {
			ww2t.scenario.QueueEvent(new WW2TLLMCEvent(WW2TEvent.NON_BLOCKING, string.Empty, this));
		}
		base.KillInAction();
	}
	
	override public Unit CasualtyReduction(bool fromCasualtyMC = false) {
		if (fromCasualtyMC) {
			Report(new object[] { ReportEvent.CR_LEADER_CASUALTY_MC_ID });
			KillInAction();
			return null;
		}
		else {
			return Wound();
		}
	}
	
	public int GetLeadershipDRM() {
		// A wounded leader gets leadershipDRM plus one even when pinned, since this test comes
		// first; for example, -1 becomes 0.
		if (isWounded) {
			return leadershipDRM + 1;
		}
		if (isPinned) {
			return 0;
		}
		return leadershipDRM;
	}

	override public void Break() {
		if (isBroken) {
			Report(new object[] { ReportEvent.BROKEN_LEADER_BROKEN_ID });
			KillInAction();
		}
		else {
			if (ww2t.scenario.phaseName != Scenario.PHASE_NAME_CLOSE_COMBAT && ww2t.scenario.phaseName != Scenario.PHASE_NAME_ROUT) {
				ww2t.scenario.QueueEvent(new WW2TLLTCEvent(WW2TEvent.NON_BLOCKING, string.Empty, this));
			}
			base.Break();
		}
	}

	override public List<Unit> ReplaceUnit() {
		List<Unit> returnedUnits = new List<Unit>();
		Report(new object[] {ReportEvent.REPLACEMENT_UNIT_ID});
		string newMorale = ww2t.nationalCapabilitiesChart.GetSMCReplacementMorale(nationality, typeof(Leader).ToString(), morale.ToString(), leadershipDRM.ToString());
		// The SMC lookup result is compared with the MMC NA marker; on a match the leader is
		// returned unchanged.
		if (newMorale == MMCCapability.REPLACEMENT_CLAZZ_NA) {
			returnedUnits.Add(this);
		}
		else {
			Debug.Log("normal replacement");
			string newLeadershipDRM = ww2t.nationalCapabilitiesChart.GetSMCReplacementLeadershipDRM(nationality, typeof(Leader).ToString(), morale.ToString(), leadershipDRM.ToString());
			SMCCapability cap = ww2t.nationalCapabilitiesChart.GetSMCCapability(nationality, typeof(Leader).ToString(), newMorale, newLeadershipDRM);
			// The same Leader object is updated and returned, so callers get this counter back in
			// both branches.
			morale = cap.morale;
			brokenMorale = cap.brokenMorale;
			leadershipDRM = cap.leadershipDRM;
			returnedUnits.Add(this);
		}
		return returnedUnits;
	}

}
