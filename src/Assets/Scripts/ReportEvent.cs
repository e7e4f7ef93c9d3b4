/*
 * Turns a reported event string of the form "ID,value,value..." into readable text. The leading
 * integer selects a format template from TEXTS, and the remaining comma-separated values fill its
 * placeholders in order. The public ID constants are the keys callers put first in the string, and
 * TEXTS must hold exactly one template per ID. A string whose first field is not a known ID is
 * returned unchanged.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Events reported on a PlayerCounter. PlayerCounter.Report keeps each as "ID,value,value...",
/// GET_EVENT_STRING turns it into the line shown in the counter's report.
/// </summary>

public class ReportEvent {

	/// <summary>
	/// These fields are not readonly, but TEXTS reads their values once when the type is
	/// initialized, so assigning an ID later would not re-key its template. Each ID must be
	/// distinct: a repeated key in the TEXTS initializer makes Dictionary.Add throw, which fails
	/// the whole type's initialization.
	/// </summary>
	public static int MC_ID = 0;
	public static int MC_PASSED_ID = 1;
	public static int CASUALTY_MC_ID = 2;
	public static int BROKEN_FAILED_MC_ID = 3;
	public static int BROKEN_ID = 4;
	public static int BROKEN_LEADER_BROKEN_ID = 5;
	public static int CR_SQUAD_ID = 6;
	public static int CR_LEADER_CASUALTY_MC_ID = 7;
	public static int KIA_ID = 8;
	public static int DM_ID = 9;
	public static int DM_KEPT_ID = 10;
	public static int DM_LOSS_ID = 11;
	public static int RALLIED_ID = 12;
	public static int RALLY_SUCCEEDED_ID = 13;
	public static int RALLY_FAILED_ID = 14;
	public static int PTC_ID = 15;
	public static int PTC_PASSED_ID = 16;
	public static int PINNED_ID = 17;
	public static int NOT_PINNED_ID = 18;
	public static int REPLACEMENT_UNIT_ID = 19;
	public static int WOUNDED_ID = 20;
	public static int WOUND_FATAL_ID = 21;
	public static int WOUND_REMAINS_ID = 22;
	public static int WOUND_BECOMES_ID = 23;
	public static int GAINS_CONCEALMENT_ID = 24;
	public static int UNCONCEALED_ID = 25;
	public static int HIDDEN_ID = 26;
	public static int UNHIDDEN_ID = 27;
	public static int BECOME_ENTRENCHED_ID = 28;
	public static int LOSES_ENTRENCHED_ID = 29;
	public static int CLAIMED_WA_ID = 30;
	public static int FORFEIT_WA_ID = 31;
	public static int CLAIMED_CREST_ID = 32;
	public static int FORFEIT_CREST_ID = 33;
	public static int INHERENT_FP_LOST_ID = 34;
	public static int FIRE_LANE_CANCELLED_ID = 35;
	public static int WEAPON_RECOVERED_ID = 36;
	public static int WEAPON_DROPPED_ID = 37;
	public static int WEAPON_TRANSFERED_ID = 38;
	public static int WEAPON_MALFUNCTIONED_ID = 39;
	public static int WEAPON_REPAIRED_ID = 40;
	public static int WEAPON_REPAIR_FAILED_ID = 41;
	public static int WEAPON_REPAIR_FAILED_AND_DESTROYED_ID = 42;
	public static int WEAPON_RESASSEMBLED_ID = 43;
	public static int FT_RAN_OUT_OF_FUEL_ID = 44;
	public static int DC_PLACING_ID = 45;
	public static int DC_OPERABLY_PLACED_ID = 46;
	public static int DC_OPERABLY_PLACED_ABORTED_ID = 47;
	public static int TARGET_ACQUIRED_ID = 48;
	public static int TARGET_ACQUIRED_INCREASED_ID = 49;
	public static int TARGET_ACQUIRED_FOLLOWED_ID = 50;
	public static int TARGET_ACQUIRED_LOST_ID = 51;
	public static int EMPLACED_ID = 52;
	public static int UNEMPLACED_ID = 53;

	// texts by ID, {0}, {1}... are the values reported with the event
	private static Dictionary<int, string> TEXTS = new Dictionary<int, string>() {
		{ MC_ID, "{0}MC: DR {1}, final DR {2}" },
		{ MC_PASSED_ID, "MC passed" },
		{ CASUALTY_MC_ID, "Casualty MC (DR 12)" },
		{ BROKEN_FAILED_MC_ID, "Failed MC while broken" },
		{ BROKEN_ID, "Broken" },
		{ BROKEN_LEADER_BROKEN_ID, "Broken leader broken again, eliminated" },
		{ CR_SQUAD_ID, "Casualty reduced to half squad" },
		{ CR_LEADER_CASUALTY_MC_ID, "Casualty reduction of leader by casualty MC" },
		{ KIA_ID, "KIA" },
		{ DM_ID, "Desperation morale" },
		{ DM_KEPT_ID, "Desperation morale kept" },
		{ DM_LOSS_ID, "Desperation morale lost" },
		{ RALLIED_ID, "Rallied" },
		{ RALLY_SUCCEEDED_ID, "Rally succeeded: DR {0}, final DR {1}" },
		{ RALLY_FAILED_ID, "Rally failed: DR {0}, final DR {1}" },
		{ PTC_ID, "PTC: DR {0}, final DR {1}" },
		{ PTC_PASSED_ID, "PTC passed" },
		{ PINNED_ID, "Pinned" },
		{ NOT_PINNED_ID, "Not pinned (broken)" },
		{ REPLACEMENT_UNIT_ID, "Unit replacement (ELR)" },
		{ WOUNDED_ID, "Wounded: dr {0}, final dr {1}" },
		{ WOUND_FATAL_ID, "Wound fatal, KIA" },
		{ WOUND_REMAINS_ID, "Wound remains" },
		{ WOUND_BECOMES_ID, "Becomes wounded" },
		{ GAINS_CONCEALMENT_ID, "Gains concealment" },
		{ UNCONCEALED_ID, "Loses concealment" },
		{ HIDDEN_ID, "Hidden" },
		{ UNHIDDEN_ID, "No longer hidden" },
		{ BECOME_ENTRENCHED_ID, "Becomes entrenched" },
		{ LOSES_ENTRENCHED_ID, "Loses entrenchment" },
		{ CLAIMED_WA_ID, "Claimed wall advantage" },
		{ FORFEIT_WA_ID, "Forfeited wall advantage" },
		{ CLAIMED_CREST_ID, "Claimed crest status" },
		{ FORFEIT_CREST_ID, "Forfeited crest status" },
		{ INHERENT_FP_LOST_ID, "Inherent FP lost" },
		{ FIRE_LANE_CANCELLED_ID, "Fire lane of weapon #{0} cancelled" },
		{ WEAPON_RECOVERED_ID, "Recovered by #{0}" },
		{ WEAPON_DROPPED_ID, "Dropped by #{0}" },
		{ WEAPON_TRANSFERED_ID, "Transferred to #{0}" },
		{ WEAPON_MALFUNCTIONED_ID, "Malfunctioned" },
		{ WEAPON_REPAIRED_ID, "Repaired" },
		{ WEAPON_REPAIR_FAILED_ID, "Repair of weapon #{0} failed: dr {1}" },
		{ WEAPON_REPAIR_FAILED_AND_DESTROYED_ID, "Repair of weapon #{0} failed: dr {1}, weapon destroyed" },
		{ WEAPON_RESASSEMBLED_ID, "Weapon #{0} reassembled" },
		{ FT_RAN_OUT_OF_FUEL_ID, "Flamethrower #{0} ran out of fuel" },
		{ DC_PLACING_ID, "Placing DC" },
		{ DC_OPERABLY_PLACED_ID, "DC operably placed" },
		{ DC_OPERABLY_PLACED_ABORTED_ID, "DC placement aborted" },
		{ TARGET_ACQUIRED_ID, "Target acquired" },
		{ TARGET_ACQUIRED_INCREASED_ID, "Target acquisition increased" },
		{ TARGET_ACQUIRED_FOLLOWED_ID, "Acquired target followed" },
		{ TARGET_ACQUIRED_LOST_ID, "Target acquisition lost" },
		{ EMPLACED_ID, "Emplaced" },
		{ UNEMPLACED_ID, "No longer emplaced" }
	};

	/// <summary>
	/// Worked example: "15,7,5" splits into ["15","7","5"]. ID 15 is PTC_ID, and the args 7 and 5
	/// give "PTC: DR 7, final DR 5"; likewise "0,1,8,9" gives "1MC: DR 8, final DR 9". A null input
	/// throws in Split, and a value containing a comma is split into separate arguments.
	/// </summary>
	public static string GET_EVENT_STRING(string reportedEvent) {
		string[] values = reportedEvent.Split(',');
		int id;
		// An empty string splits into one empty element, which fails to parse and is returned as
		// is; the same holds for any non-numeric or unknown first field.
		if (!int.TryParse(values[0], out id) || !TEXTS.ContainsKey(id)) {
			return reportedEvent;
		}
		// Split always returns at least one element, so the argument count is zero or more. A
		// template without placeholders ignores extra values, while a template with more
		// placeholders than values makes string.Format throw a FormatException.
		object[] args = new object[values.Length - 1];
		Array.Copy(values, 1, args, 0, args.Length);
		// The values stay strings, so a numeric format specifier in a template would have no
		// effect on them.
		return string.Format(TEXTS[id], args);
	}
}
