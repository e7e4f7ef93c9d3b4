/// <summary>
/// Holds the English messages that tell the player why a game command, menu action or selection is
/// refused, with one public static string field for each reason. The class has no methods,
/// constructor or instance state; every member is a static field set to a literal, so all texts
/// exist once the type is first used and are read by field name. Fields are mostly grouped by game
/// activity (setup, rally, movement, fire attacks, rout, close combat and others) under short
/// section comments, and each name joins the TOOLTIP_ prefix to the activity and the reason.
/// Because the fields are static and not const, other assemblies read the current field value at
/// run time instead of a copy compiled into them, and nothing in the class prevents code from
/// assigning a different text.
/// </summary>
public class Tooltip {
	/// <summary>
	/// Generic text that names no phase; later sections have their own variants, such as
	/// TOOLTIP_RALLY_PHASE or TOOLTIP_MOVEMENT_PHASE, that name the phase the action needs.
	/// Changing this text leaves those variants as they are.
	/// </summary>
	public static string TOOLTIP_PHASE = "Not the right phase";
	public static string TOOLTIP_OFFBOARD = "Not possible with Offboard Unit";
	/// <summary>
	/// Worded from the player's own side ("my"), while most texts in this class address the player
	/// as "you". Keep that in mind when rewording texts so they read alike.
	/// </summary>
	public static string TOOLTIP_OWN_UNITS = "Cannot attack my own units";
	/// <summary>
	/// Almost the same wording as TOOLTIP_ACTING_PLAYER in the movement section, but the two are
	/// separate fields. Editing one does not change the other, so change both if they are meant to
	/// stay alike.
	/// </summary>
	public static string TOOLTIP_ACTIVE_PLAYER = "You are currently not the active player";
	/// <summary>
	/// This text and the next describe two different waits. Here the second player has not yet
	/// joined. TOOLTIP_CONNECTION_TO_OTHER_PLAYER_LOST covers a link that existed and dropped, and
	/// tells the player to wait for a reconnect.
	/// </summary>
	public static string TOOLTIP_ON_HOLD_TILL_OTHER_PLAYER_JOINS = "The game is on hold until other player joins";
	public static string TOOLTIP_CONNECTION_TO_OTHER_PLAYER_LOST = "The network connection to the other player was lost, wait for reconnect";
	/// <summary>
	/// General form of the event block. TOOLTIP_PASS_EVENT_BLOCKING and
	/// TOOLTIP_END_PHASE_EVENT_BLOCKING in the menu section say the same thing for passing and for
	/// ending the phase.
	/// </summary>
	public static string TOOLTIP_EVENT_BLOCKING = "You cannot issue this command because an Event requires action";
	/// <summary>
	/// Unlike the on-hold and lost-connection texts, this one says the match cannot continue at
	/// all, so its wording offers no wait or retry.
	/// </summary>
	public static string TOOLTIP_SCENARIO_HASH_NOT_IN_SYNC = "The scenario hash is no longer the same, match cannot continue";
	/// <summary>
	/// The text names exactly two cases where passing for the other player is allowed: a Hotseat
	/// scenario, or while a log is read. TOOLTIP_PASS_IS_HOTSEAT below covers the opposite case,
	/// where hotseat is the reason for refusal.
	/// </summary>
	public static string TOOLTIP_PASS_OTHER_PLAYER = "You can only Pass for the other Player in a Hotseat scenario or when log is read";
	public static string TOOLTIP_PHASE_ENDED = "Phase ended already for that player";
	/// <summary>
	/// Ties Support Weapon fire to the state of the Infantry that possesses it. A weapon held by
	/// broken Infantry cannot fire, even though the weapon itself is not broken.
	/// </summary>
	public static string TOOLTIP_FIRE_ATTACK_SW_INFANTRY_BROKEN = "You cannot fire a SW that is possessed by broken Infantry";
	public static string TOOLTIP_NOT_HOTSEAT = "Not a hotseat Scenario";
	public static string TOOLTIP_NOT_IN_SCENARIO_MODE = "Not in Scenario mode";
	public static string TOOLTIP_IS_CONNECTED = "You are currently connected";
	/// <summary>
	/// The text makes reconnecting something only a client does; the host is named as the side that
	/// cannot do it.
	/// </summary>
	public static string TOOLTIP_RECONNECT_CLIENT = "Host cannot reconnect.";
	/// <summary>
	/// This text and TOOLTIP_LOG_IS_NOT_WRITTEN state opposite conditions: one refuses while a log
	/// is being written and asks the player to stop it first, the other refuses because no log is
	/// being written.
	/// </summary>
	public static string TOOLTIP_LOG_IS_WRITTEN = "A log is currently written to disk, stop it first";
	public static string TOOLTIP_LOG_IS_NOT_WRITTEN = "No log file is currently written";
	/// <summary>
	/// This text and the next split saving by role and mode: plain Save is kept for the Host, and
	/// Save As is refused for any online match.
	/// </summary>
	public static string TOOLTIP_SAVE_MATCH_HOST = "Only Host can Save Match";
	public static string TOOLTIP_SAVE_AS_MATCH_ONLINE = "Cannot Save As an online match";
	public static string TOOLTIP_SELECT_ATTACKING_UNITS = "Select one or more Attacker Units";
	/// <summary>
	/// This text and TOOLTIP_SELECT_ONE_GUN are the two sides of one rule, exactly one gun: the
	/// first asks for a gun when none is selected, the second asks to remove extra guns.
	/// </summary>
	public static string TOOLTIP_SELECT_GUN = "Select a Gun";
	public static string TOOLTIP_SELECT_ONE_GUN = "Select only one Gun";
	// menu
	public static string TOOLTIP_PASS_IS_HOTSEAT = "Not possible in hotseat Scenario";
	public static string TOOLTIP_PASS_IS_NOT_ACTOR = "You are not the actor";
	/// <summary>
	/// Points the player to End Phase as the other command to use, instead of only refusing the
	/// pass.
	/// </summary>
	public static string TOOLTIP_PASS_END_PHASE_INSTEAD = "You cannot pass to the other Player, End Phase instead";
	public static string TOOLTIP_PASS_EVENT_BLOCKING = "You cannot pass because an Event requires action";
	public static string TOOLTIP_END_PHASE_EVENT_BLOCKING = "You cannot end the phase because an Event requires action";
	/// <summary>
	/// Asks for exactly one unit, and only among the units marked as able to reveal.
	/// TOOLTIP_REVEAL_UNIT_DUMMY covers a Dummy chosen among them.
	/// </summary>
	public static string TOOLTIP_REVEAL_UNIT_SELECTION = "Select only 1 of the applicable Units marked to reveal";
	public static string TOOLTIP_REVEAL_UNIT_DUMMY = "You can't reveal a Dummy Unit";
// setup
	public static string TOOLTIP_SETUP_PHASE = "Setup only possible in Setup Phase";
	public static string TOOLTIP_SELECT_COUNTERS_TO_SETUP = "Select Units to Setup";
	public static string TOOLTIP_SELECT_LOCATION_TO_SETUP = "Select a Location to setup Units in";
	/// <summary>
	/// Lists the terrain in which a trench cannot be placed: building, rubble, paved road and
	/// bridge. TOOLTIP_DIG_FOXHOLE_TERRAIN gives a similar list for foxholes that also includes
	/// gully, so the two lists are not the same.
	/// </summary>
	public static string TOOLTIP_SELECT_LOCATION_TO_PLACE_TRENCH = "Select a Location without building, rubble, paved road or bridge";
	/// <summary>
	/// This text and the next two cover removing, doubling and paying for trenches: removal needs a
	/// trench in the location, placing fails when entrenchment is already there, and placing fails
	/// when no trench points are left.
	/// </summary>
	public static string TOOLTIP_SELECT_LOCATION_REMOVE_TRENCH = "Select a Location with a trench";
	public static string TOOLTIP_PLACE_TRENCH_ALREADY = "Selected location has entrenchment already";
	public static string TOOLTIP_PLACE_TRENCH_POINTS = "No trench points left";
	/// <summary>
	/// Asks for the Setup Area within the chosen Location.
	/// TOOLTIP_SELECT_LOCATION_IN_VALID_SETUP_AREA is stricter: the Location must lie in the
	/// specific Setup Area the unit is assigned to.
	/// </summary>
	public static string TOOLTIP_SELECT_LOCATION_IN_SETUP_AREA = "Select the Setup Area in that Location";
	public static string TOOLTIP_SELECT_LOCATION_IN_VALID_SETUP_AREA = "Select a Location inside of Setup Area this Unit is assigned to";
	/// <summary>
	/// Assigning a Support Weapon needs one or more SW and exactly one Infantry Unit as the
	/// receiver. The next text asks the player to narrow the selection to that one unit, and the
	/// one after limits the SW to the same Setup Area.
	/// </summary>
	public static string TOOLTIP_SETUP_SELECT_ASSIGN_SW = "Select one or more SW and an Infantry Unit to assign to";
	public static string TOOLTIP_SETUP_ASSIGN_SW_ONE_INFANTRY = "Select only the Infantry Unit the SW(s) should be assigned to";
	public static string TOOLTIP_SETUP_ASSIGN_SW_SETUP_AREA = "SW(s) can only setup in same Setup Area";
	/// <summary>
	/// Once a unit is onboard its setup is fixed; this text refuses changes to it.
	/// </summary>
	public static string TOOLTIP_SETUP_ONBOARD = "Onboard unit cannot change setup";
	/// <summary>
	/// Splitting concealed units costs Concealment Points. TOOLTIP_SETUP_CONCEAL_POINTS is the
	/// general shortage text for concealing.
	/// </summary>
	public static string TOOLTIP_SETUP_SPLIT_CONCEALED = "Not enough Concealment Points to split Units";
	/// <summary>
	/// The limit of 34 persons is part of the literal only. This class computes nothing, so the
	/// figure does not change when any limit defined elsewhere changes, and it must be edited by
	/// hand.
	/// </summary>
	public static string TOOLTIP_SETUP_OVERSTACKED = "Setup overstacked not allowed, max 34 persons";
	public static string TOOLTIP_SETUP_CONCEAL_SELECT_UNITS = "Select Units to (Un-)Conceal";
	/// <summary>
	/// This text and the next state the terrain rule from two sides: a unit can only be concealed
	/// in Concealment Terrain, and a unit already concealed can only be set up in Concealment
	/// Terrain.
	/// </summary>
	public static string TOOLTIP_SETUP_CONCEAL_TERRAIN = "Unit is not in Concealment Terrain";
	public static string TOOLTIP_SETUP_CONCEAL_MOVE = "Concealed unit can only be setup in Concealment Terrain";
	public static string TOOLTIP_SETUP_CONCEAL_SETUP_AREA = "Select Units from one Setup Area only";
	/// <summary>
	/// Dummy Units are kept out of all three states: concealed, unconcealed and hidden.
	/// TOOLTIP_WA_DUMMY and TOOLTIP_FIRE_UNIT_DUMMY exclude Dummies from other actions in the same
	/// way.
	/// </summary>
	public static string TOOLTIP_SETUP_CONCEAL_NO_DUMMY = "Dummy Units cannot be (un)concealed or hidden";
	/// <summary>
	/// Together with TOOLTIP_SETUP_HIDE_NO_CONCEALED this shows the order the texts describe.
	/// Hidden units count as concealed, so they cannot be concealed again, and a concealed unit
	/// must be unconcealed before it can be hidden.
	/// </summary>
	public static string TOOLTIP_SETUP_CONCEAL_NO_HIDDEN = "Hidden unit(s) are concealed as well";
	public static string TOOLTIP_SETUP_HIDE_NO_CONCEALED = "Unconceal unit(s) first";
	/// <summary>
	/// Concealment and HIP use separate point pools, so each has its own shortage text.
	/// </summary>
	public static string TOOLTIP_SETUP_CONCEAL_POINTS = "Not enough Concealment Points left";
	public static string TOOLTIP_SETUP_HIP_POINTS = "Not enough HIP Points left";
	public static string TOOLTIP_SETUP_DUMMY_LOCATION = "Select a location to place the Dummy Unit into";
	public static string TOOLTIP_SETUP_DUMMY_AREA = "Select a Setup Area";
	public static string TOOLTIP_SETUP_DUMMY_SELECT = "Select Dummy Unit to remove";
	// rally
	public static string TOOLTIP_RALLY_PHASE = "Rally only possible in Rally Phase";
	/// <summary>
	/// A rally selection is one or more broken Units plus a Good Order leader to assist. The next
	/// four texts each refuse one part of it: more than one leader, a unit that is not broken, a
	/// second attempt, or units in a different location.
	/// </summary>
	public static string TOOLTIP_RALLY_SELECT = "Select one more more broken Units to rally and a Good Order leader to assist";
	public static string TOOLTIP_RALLY_ONLY_ONE_LEADER = "Select only one Good Order leader to assist";
	public static string TOOLTIP_RALLY_ONLY_BROKEN = "Select only broken infantry units";
	public static string TOOLTIP_RALLY_ONLY_ONCE = "One or more units already attempted to Rally";
	public static string TOOLTIP_RALLY_SAME_LOCATION = "Leader and units must be in same Location";
	/// <summary>
	/// Almost the same as TOOLTIP_DEPLOY_SQUAD_LEADER_GOOD_ORDER and
	/// TOOLTIP_RECOMBINE_HALF_SQUAD_LEADER_GOOD_ORDER; each action has its own field, so rewording
	/// one does not reword the others.
	/// </summary>
	public static string TOOLTIP_RALLY_LEADER_GOOD_ORDER = "Leader must be in Good Order to Rally other Units";
	// deploy
	public static string TOOLTIP_DEPLOY_SQUAD_PLAYER = "Only Attacker can Deploy a Squad";
	/// <summary>
	/// Deploy turns exactly one Squad into 2 Half Squads and needs a Good Order leader to assist.
	/// TOOLTIP_DEPLOY_SQUAD_ONLY_ONE_SQUAD covers a selection with more squads.
	/// </summary>
	public static string TOOLTIP_DEPLOY_SQUAD_SELECT = "Select a Squad to deploy into 2 Half Squads and a Good Order leader to assist";
	public static string TOOLTIP_DEPLOY_SQUAD_LEADER_GOOD_ORDER = "Leader must be in Good Order to Deploy";
	public static string TOOLTIP_DEPLOY_SQUAD_SQUAD_GOOD_ORDER = "Squad must be in Good Order";
	/// <summary>
	/// The once-only rule covers both roles: a unit that attempted Deploy and a unit that assisted
	/// in one are both refused.
	/// </summary>
	public static string TOOLTIP_DEPLOY_SQUAD_ONLY_ONCE = "One of the selected Units already attempted Deploy or assisted in it";
	public static string TOOLTIP_DEPLOY_SQUAD_ONLY_ONE_SQUAD = "Select only one Squad to Deploy";
	public static string TOOLTIP_DEPLOY_SQUAD_LOCATION = "Squad and Leader must be in same Location";
	/// <summary>
	/// Two limits for offboard squads: Russian offboard squads cannot deploy before entering the
	/// game, and the next text limits offboard deploy to the Setup Turn.
	/// </summary>
	public static string TOOLTIP_DEPLOY_OFFBOARD_SQUAD_RUSSIAN = "Russian Offboard Squads may not deploy before entering game";
	public static string TOOLTIP_DEPLOY_OFFBOARD_SQUAD_TURN = "Only possible in Setup Turn";
	// recombine half squad
	public static string TOOLTIP_RECOMBINE_HALF_SQUAD_SELECT = "Select 2 Half Squads of same class and FP and a Good Order leader to assist";
	public static string TOOLTIP_RECOMBINE_HALF_SQUAD_LEADER_GOOD_ORDER = "Leader must be in Good Order to Recombine";
	/// <summary>
	/// The same once-only rule as Deploy: attempting and assisting both count as use.
	/// </summary>
	public static string TOOLTIP_RECOMBINE_HALF_SQUAD_ONLY_ONCE = "One of the selected Units already attempted to Recombine or assisted in it";
	public static string TOOLTIP_RECOMBINE_HALF_SQUAD_SQUAD_GOOD_ORDER = "Half Squads must be in Good Order to Recombine";
	public static string TOOLTIP_RECOMBINE_HALF_SQUAD_LOCATION = "Half Squads and Leader must be in same Location";
	public static string TOOLTIP_RECOMBINE_HALF_SQUAD_CLAZZ = "Half Squads must be of same class and FP";
	// self rally
	public static string TOOLTIP_SELF_RALLY_PHASE = "Self Rally only possible in Rally Phase";
	public static string TOOLTIP_SELF_RALLY_NOT_BROKEN = "Select a broken unit to Self Rally";
	public static string TOOLTIP_SELF_RALLY_SELECT_ONE = "Select one unit to Self Rally";
	/// <summary>
	/// Self Rally is described as the fallback when no Good Order Leader is in the same location;
	/// with such a leader present, the normal leader-assisted Rally applies instead.
	/// </summary>
	public static string TOOLTIP_SELF_RALLY_LEADER_PRESENT = "Cannot Self Rally with Good Order Leader present in same location";
	/// <summary>
	/// Field Promotion is limited to the ATTACKER. TOOLTIP_SELF_RALLY_ALREADY_FIELD_PROMOTION
	/// covers an MMC without Self Rally capability that has already used it.
	/// </summary>
	public static string TOOLTIP_SELF_RALLY_FIELD_PROMOTION_ATTACKER = "Field Promotion is available only to ATTACKER";
	public static string TOOLTIP_SELF_RALLY_NO_INFANTRY = "Selected unit is not an Infantry unit";
	public static string TOOLTIP_SELF_RALLY_ALREADY_FIELD_PROMOTION = "Self Rally for MMC without Self Rally capability (Field Promotion) already used";
	// opportunity fire
	public static string TOOLTIP_OPPORTUNITY_FIRE_PHASE = "Prep Fire only possible in Prep Fire Phase";
	public static string TOOLTIP_OPPORTUNITY_FIRE_PLAYER = "Only Attacker can Opportunity Fire";
	public static string TOOLTIP_OPPORTUNITY_FIRE_SELECT = "Select Attacker to mark as Opportunity Fire";
	/// <summary>
	/// Marking for Opportunity Fire is once only, for units and Support Weapons alike.
	/// </summary>
	public static string TOOLTIP_ATTACKER_UNIT_IS_BOUNDING = "One or more Attacker Units/SW is marked as Opportunity Firer already";
	// prep fire
	public static string TOOLTIP_PREP_FIRE_PHASE = "Prep Fire only possible in Prep Fire Phase";
	public static string TOOLTIP_PREP_FIRE_PLAYER = "Only Attacker can Prep Fire";
	/// <summary>
	/// Has the same text as TOOLTIP_ADV_FIRE_ATTACKER_UNIT_HAS_PREP_FIRED in the advancing fire
	/// section; the two fields are separate.
	/// </summary>
	public static string TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED = "One ore more Attacker Units/Support Weapons has Prep Fired already";
	// fire attack
	public static string TOOLTIP_GUN_HAS_INTENSIVE_FIRED = "Gun has used Intensive Fire already";
	public static string TOOLTIP_GUN_HAS_FIRED = "Gun has fired already";
	public static string TOOLTIP_GUN_HAS_CHANGED_CA = "Gun has turned already";
	public static string TOOLTIP_FIRE_UNIT_TI = "Immobilized Infantry cannot act";
	public static string TOOLTIP_FIRE_UNIT_DUMMY = "Dummy Units cannot participate in Fire Attack";
	/// <summary>
	/// A machine gun with a Fire Lane also limits its operator, who cannot take part in Subsequent
	/// First Fire.
	/// </summary>
	public static string TOOLTIP_FIRE_OPERATOR_FIRE_LANE_FIRST_FIRE = "Operator of Machine Gun with Fire Lane cannot Subsequent First Fire";
	/// <summary>
	/// Only two unit types may fire a Gun, a Crew or an MMC.
	/// </summary>
	public static string TOOLTIP_FIRE_GUN_MANNING = "Only Crew or MMC can fire a Gun";
	/// <summary>
	/// A Half Squad that uses a weapon is kept out of the rest of the attack, and the text covers
	/// both a weapon it is shooting now and one it has already shot.
	/// </summary>
	public static string TOOLTIP_FIRE_UNIT_HS_WEAPON_USED = "Half Squad cannot participate in attack if it shoots/has shot a weapon";
// dig foxhole
	public static string TOOLTIP_DIG_FOXHOLE_SELECT = "Select a squad/half quad/crew and optionally 1 leader";
	public static string TOOLTIP_DIG_FOXHOLE_PLAYER = "Only Attacker can dig a foxhole in this phase";
	/// <summary>
	/// Lists the terrain in which a foxhole cannot be dug: building, rubble, paved road, gully and
	/// bridge. Compare the trench list in TOOLTIP_SELECT_LOCATION_TO_PLACE_TRENCH.
	/// </summary>
	public static string TOOLTIP_DIG_FOXHOLE_TERRAIN = "Not possible in building, rubble, paved road, gully or bridge location";
	/// <summary>
	/// This text and the next give two separate reasons an existing foxhole cannot be extended: its
	/// capacity cannot grow at all, or the larger foxhole would be overstacked.
	/// </summary>
	public static string TOOLTIP_DIG_FOXHOLE_EXTEND = "Foxhole capacity cannot be increased";
	public static string TOOLTIP_DIG_FOXHOLE_EXTEND_2 = "Foxhole would be overstacked after extension";
	public static string TOOLTIP_DIG_FOXHOLE_TRENCH = "Foxhole cannot be digged where a trench is";
	public static string TOOLTIP_DIG_FOXHOLE_GUN = "Not possible with Gun in possession";
	// change covered arc
	public static string TOOLTIP_CA_SELECT = "Select the specific Support Weapon for that Event";
	public static string TOOLTIP_CA_NOT_VALID = "Turn the CA unit it becomes valid";
	// change Gun Ammo & target type
	public static string TOOLTIP_CA_CHANGE_SELECT = "Select a gun to change its Covered Arc";
	/// <summary>
	/// Close to TOOLTIP_GUN_HAS_FIRED in meaning but not in wording; the two fields are separate.
	/// </summary>
	public static string TOOLTIP_CA_CHANGE_FIRED = "Gun has already fired";
	public static string TOOLTIP_CHANGE_AMMO = "Select a gun to change ammo & target type";
	/// <summary>
	/// The text calls a unit's name its signature, and limits the change to the player's own units.
	/// </summary>
	public static string TOOLTIP_CHANGE_UNIT_NAME = "Select one of your units to change its signature";
	// abandon SW
	public static string TOOLTIP_ABANDON_SW_SELECT = "Select one or more SWs of the Infantry that must abandon SWs before Rout";
	/// <summary>
	/// The message asks for more SWs, so freeing enough PP depends on how many weapons are chosen.
	/// </summary>
	public static string TOOLTIP_ABANDON_SW_PP = "Not enough PP. Select more SWs";
	// push gun
	public static string TOOLTIP_PUSH_GUN_UNPOSSESSED = "Gun needs to be possessed by crew in order to push it";
	public static string TOOLTIP_PUSH_GUN_PP = "Unit cannot push gun while carrying PP";
	public static string TOOLTIP_PUSH_GUN_NO_ASSAULT = "Cannot push gun while making assault move";
	public static string TOOLTIP_PUSH_GUN_OPERATOR = "Gun operator crew must participate in push attempt";
	/// <summary>
	/// Turning and firing each rule out a push. TOOLTIP_PUSH_GUN_HAS_FIRED also covers a gun that
	/// is only marked to fire.
	/// </summary>
	public static string TOOLTIP_PUSH_GUN_CA_CHANGED = "Gun has changed Covered Arc and cannot be pushed";
	public static string TOOLTIP_PUSH_GUN_HAS_FIRED = "Gun has fired already and cannot be pushed. Or marked to fire.";
	public static string TOOLTIP_PUSH_GUN_SELECT = "Select at least the gun to push and its crew";
	/// <summary>
	/// Units helping the push may not hold a gun of their own; only the pushed gun is allowed in
	/// the group.
	/// </summary>
	public static string TOOLTIP_PUSH_GUN_OTHER_UNITS_GUNS = "Supporting units cannot possess a gun while pushing";
	/// <summary>
	/// A gun can be pushed in two cases: it is limbered, or it is of QSU type.
	/// </summary>
	public static string TOOLTIP_PUSH_GUN_LIMBERED = "Gun must be limbered or of QSU type to be pushed";
	// movement
	public static string TOOLTIP_MOVEMENT_PHASE = "Movement only possible in Movement Phase";
	public static string TOOLTIP_ACTING_PLAYER = "You are not the active player";
	/// <summary>
	/// Non-center open ground locations are closed to both moving and acting.
	/// TOOLTIP_PLACE_SMOKE_NON_ENTERABLE_LOC asks for the center location for the same reason.
	/// </summary>
	public static string TOOLTIP_MOVEMENT_NON_ENTERABLE_LOC = "Can't move/act in/into non-center open ground location";
	public static string TOOLTIP_MOVEMENT_SELECT_HEX_AND_STACK = "Select stack to move and a Location to move to";
	/// <summary>
	/// Sends the player to Bypass when a hexside is selected, because hexsides belong to the Bypass
	/// command and not to a normal move.
	/// </summary>
	public static string TOOLTIP_MOVEMENT_SELECT_NO_HEXSIDE = "Don't select a hexside for normal move. Use Bypass instead";
	public static string TOOLTIP_MOVEMENT_SELECT_UNITS_FROM_ONE_LOCATION = "Select only units in same Location to move together";
	public static string TOOLTIP_MOVEMENT_SELECT_MOVEABLE_UNIT = "Select at least one moveable Unit in stack";
	/// <summary>
	/// Rowhouse bypass is chosen by a vertex of the shared hex side, not by a hexside or a hex.
	/// </summary>
	public static string TOOLTIP_MOVEMENT_ROWHOUSE_SELECT_VERTEX = "Select a vertex of the hex side between the to hexes to bypass at";
	public static string TOOLTIP_MOVEMENT_SELECT_LOC_ADJACENT = "Select Location adjacent to moving Units";
	public static string TOOLTIP_MOVEMENT_SELECT_CREST_LOC = "Select Location of units in depression of depression location adjacent";
	public static string TOOLTIP_MOVEMENT_SELECT_HEX_ADJACENT_OR_SAME = "Select Location adjacent to moving Units or current Location";
	public static string TOOLTIP_MOVEMENT_DESELECT_UNPOSSESSED_SUPPORT_WEAPON = "Deselect any unpossessed support weapons from stack";
	/// <summary>
	/// Several movement texts say "one or more" or "all", so a single unit in the stack that fails
	/// the rule is enough for the message.
	/// </summary>
	public static string TOOLTIP_MOVEMENT_NOT_ENOUGH_MF = "One or more units don't provide enough MF";
	public static string TOOLTIP_MOVEMENT_SW_UNPOSSESSED = "Selected Support Weapon is unpossessed";
	public static string TOOLTIP_MOVEMENT_UNIT_ALREADY_SPENT_MF = "One ore more Units already spent MF";
	public static string TOOLTIP_MOVEMENT_UNIT_MOVE_ENDED = "One ore more Units already ended their move";
	public static string TOOLTIP_MOVEMENT_UNIT_NEEDS_ONE_MF = "All Units need at least 1 MF";
	/// <summary>
	/// Blocks only Locations with Known enemy Units. TOOLTIP_BYPASS_ENEMY_UNITS_IN_LOCATION says
	/// "enemy Units" without "Known", so the two texts are worded differently.
	/// </summary>
	public static string TOOLTIP_MOVEMENT_ENEMY_UNITS_IN_LOCATION = "Not allowed to move into Location that contains Known enemy Units";
	public static string TOOLTIP_MOVEMENT_UNIT_PINNED = "Pinned Units cannot move";
	public static string TOOLTIP_MOVEMENT_UNIT_BROKEN = "Broken Units cannot move";
	public static string TOOLTIP_MOVEMENT_UNIT_MELEE = "Units in Melee cannot move";
	public static string TOOLTIP_MOVEMENT_UNIT_TI = "Immobilized Infantry cannot move";
	public static string TOOLTIP_MOVEMENT_UNIT_SW_USED = "Unit has used a Support Weapon and cannot move";
	public static string TOOLTIP_MOVEMENT_UNIT_PREP_FIRED = "Units that have Prep Fired cannot move";
	/// <summary>
	/// Prep Fire and Opportunity Fire marking both keep a unit from moving, each with its own text.
	/// </summary>
	public static string TOOLTIP_MOVEMENT_UNIT_BOUNDING_FIRE = "Units that are marked for Opportunity Fire cannot move";
	/// <summary>
	/// Offboard units move only in their own player's ATTACKER turn; TOOLTIP_ASSAULT_OFFBOARD
	/// states the same turn limit for Assault Movement.
	/// </summary>
	public static string TOOLTIP_MOVEMENT_OFFBOARD = "Offboard Units can only move in their player's ATTACKER turn";
	/// <summary>
	/// The Double Time texts here list its conditions: declared by the Attacker, on selected units
	/// that are not Exhausted, not in Assault Movement, in Good Order, with no wounded SMC, and not
	/// Exhausted when the Movement Phase began.
	/// </summary>
	public static string TOOLTIP_MOVEMENT_DOUBLE_TIME_PLAYER = "Only Attacker can Declare Double Time";
	public static string TOOLTIP_MOVEMENT_DOUBLE_TIME_SELECTION = "Select Units to Declare Double Time";
	public static string TOOLTIP_MOVEMENT_DOUBLE_TIME_EXHAUSTED = "One or more Units is already Exhausted";
	public static string TOOLTIP_MOVEMENT_DOUBLE_TIME_ASSAULTING = "One or more Units is already using Assault Movement";
	public static string TOOLTIP_MOVEMENT_GOOD_ORDER = "One or more Units is not in Good Order";
	public static string TOOLTIP_MOVEMENT_DOUBLE_TIME_WOUNDED = "One or more SMC is wounded";
	public static string TOOLTIP_MOVEMENT_DOUBLE_WAS_EXHAUSTED = "One or more Units were Exhausted at the start of the Movement Phase";
	/// <summary>
	/// Bypass and Dash are described as moves that must be finished first: bypassing units must go
	/// on into a hex, and dashing units into the Dash target location, before other movement goes
	/// on.
	/// </summary>
	public static string TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED = "You first have to end all Bypass moves by moving the Units into a hex";
	public static string TOOLTIP_MOVEMENT_DASH_NOT_ENDED = "You first have to end all Dash moves by moving the Units into the Dash target location";
	public static string TOOLTIP_MOVEMENT_BYPASS_ENTERABLE_HEXES = "Bypassing Units can only continue their move to one of the connecting hexes";
	public static string TOOLTIP_MOVEMENT_DASH_ENTERABLE_LOC = "Dashing Units can only continue their move to the Dash target Location";
	/// <summary>
	/// One stack cannot mix units that have already moved with units that have not.
	/// </summary>
	public static string TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW = "Stack cannot contain new Units and those that have moved already";
	// movement - bypass
	public static string TOOLTIP_BYPASS_PHASE = "Bypass movement only possible in Movement Phase";
	public static string TOOLTIP_BYPASS_SELECT_STACK = "Select units for Bypass move and the hexsides of the obstacle hex";
	public static string TOOLTIP_BYPASS_ENEMY_UNITS_IN_LOCATION = "Not allowed to bypass Location that contains enemy Units";
	/// <summary>
	/// Only two obstacle types can be bypassed, Wood and Building.
	/// </summary>
	public static string TOOLTIP_BYPASS_TERRAIN = "Only Wood and Building obstacles can by Bypassed";
	/// <summary>
	/// The limit of 3 Open Ground hexsides is part of the literal only; this class does not count
	/// hexsides.
	/// </summary>
	public static string TOOLTIP_BYPASS_HEXSIDES = "Select up to 3 Open Ground hexsides around the obstacle";
	public static string TOOLTIP_BYPASS_MF_AFTER = "Not enough MF left to enter adjacent hex after Bypass";
	public static string TOOLTIP_BYPASS_STACK_SPLIT = "All bypassing Units must continue their move together";
	public static string TOOLTIP_BYPASS_NO_ASSAULT = "Assaulting Units cannot Bypass";
	/// <summary>
	/// Sits in the bypass section but refuses Minimum Move for Assaulting Units; it sits beside
	/// TOOLTIP_BYPASS_NO_ASSAULT.
	/// </summary>
	public static string TOOLTIP_MINIMUM_MOVE_NO_ASSAULT = "Assaulting Units cannot use Minimum Move";
	public static string TOOLTIP_BYPASS_CENTER_LOC = "Select the Center location to bypass";
// movement crest
	public static string TOOLTIP_CREST_SAME_LOC = "Select units from one location only";
	public static string TOOLTIP_CREST_SELECT_DEPRESSION_LOC = "Select depression location of units or adjacent to them";
	public static string TOOLTIP_CREST_OFFBOARD = "Offboard units cannot declare Crest move";
	public static string TOOLTIP_CREST_DEPRESSION = "Select depression location (Gully)";
	public static string TOOLTIP_CREST_ALREADY = "One or more units has declared Crest move already or is in Crest position";
	/// <summary>
	/// A Crest position has one hex side as its center. The next texts limit that side to the
	/// depression hex and to sides that are not part of the depression terrain themselves.
	/// </summary>
	public static string TOOLTIP_CREST_HEX_SIDE = "Select only one hex side as the center of the Crest position";
	public static string TOOLTIP_CREST_LOC = "Select one or more units in a depression location";
	public static string TOOLTIP_CREST_HEX_SIDE_LOC = "Select a hex side of the depression hex";
	public static string TOOLTIP_CREST_HEX_SIDE_GULLY = "Select a hex side that is not part of the depression terrain";
	public static string TOOLTIP_CREST_UNITS = "Select units in or adjacent to depression terrain";
	/// <summary>
	/// There are two ways out of a Crest position: into the adjacent hex across the crest hex side,
	/// or back down into the depression.
	/// </summary>
	public static string TOOLTIP_CREST_OUT = "To leave Crest position enter adjacent hex across crest hex side or go back into depression";
	public static string TOOLTIP_CREST_BRIDGE = "Can't go into Crest position beneath a bridge";
// movement - declare entrenchment
	public static string TOOLTIP_DECLARE_ENTRENCH_LOC = "Select location with entrenchment";
	public static string TOOLTIP_DECLARE_ENTRENCH_UNITS_LOC = "Select units from one location only";
	public static string TOOLTIP_DECLARE_ENTRENCH_UNITS = "Select one or more units to declare move into entrenchment";
	public static string TOOLTIP_DECLARE_ENTRENCH_ALREADY = "One or more units has declared move into entrenchment already or is entrenched";
	public static string TOOLTIP_DECLARE_ENTRENCH_NO_ENTRENCHMENT = "No entrenchment available in this location";
	/// <summary>
	/// Entering an entrenchment takes capacity for all the selected units; the text does not offer
	/// a partial move.
	/// </summary>
	public static string TOOLTIP_DECLARE_ENTRENCH_CAPACITY = "Entrenchment does not provide enough capacity for all units";
	public static string TOOLTIP_ENTRENCH_OUT = "Leave entrenchment by moving into ground location";
// crest position in setup mode
	public static string TOOLTIP_SETUP_CREST_DEPRESSION = "Select units IN depression location";
// wall Advantage (wa)
	public static string TOOLTIP_WA_SELECT = "Select Units in hex with wall/hedge";
	/// <summary>
	/// Opposite texts for taking and giving up Wall Advantage: one refuses a unit that already has
	/// it, the other a unit that lacks it.
	/// </summary>
	public static string TOOLTIP_WA_ALREADY = "Unit has Wall Advantage already";
	public static string TOOLTIP_WA_NOT = "Unit has no Wall Advantage";
	public static string TOOLTIP_WA_LOC = "Select Units from one location only";
	public static string TOOLTIP_WA_DUMMY = "Dummy units cannot get Wall Advantage";
	/// <summary>
	/// Giving up Wall Advantage is refused where the location's TEM is below 1.
	/// </summary>
	public static string TOOLTIP_WA_TEM = "Cannot give up Wall Advantage in location with TEM < 1";
	public static string TOOLTIP_WA_OFFBOARD = "Offboard Units cannot use Wall Advantage";
	public static string TOOLTIP_WA_BROKEN = "Broken Units cannot use Wall Advantage";
	public static string TOOLTIP_WA_PINNED = "Pinned Units cannot use Wall Advantage";
	public static string TOOLTIP_WA_TI = "Immobilized Units cannot use Wall Advantage";
	/// <summary>
	/// The list of Wall Advantage conditions continues here: ground level, armed, in a hex with a
	/// wall or hedge hex side, no enemy units in the same location, and no adjacent enemy units
	/// that have Wall Advantage.
	/// </summary>
	public static string TOOLTIP_WA_GROUND = "Units must be on ground level to use Wall Advantage";
	public static string TOOLTIP_WA_ARMED = "Units must be armed to use Wall Advantage";
	public static string TOOLTIP_WA_TERRAIN = "Units must be in hex with wall/hedge hex side";
	public static string TOOLTIP_WA_ENEMY = "Units cannot use Wall Advantage while in same location as enemy units";
	public static string TOOLTIP_WA_ENEMY_WA = "Units cannot use Wall Advantage due to enemy units adjacent with Wall Advantage";
	// movement - assault
	public static string TOOLTIP_ASSAULT_OFFBOARD = "Offboard Units can only be declared using Assault Movement in their Attacker turn";
	public static string TOOLTIP_ASSAULT_MF_SPENT = "One or more Units already spent MF";
	public static string TOOLTIP_ASSAULT_SELECT = "Select Units to declare using Assault Movement";
	public static string TOOLTIP_ASSAULT_CX = "Units cannot be Exhausted already";
	public static string TOOLTIP_ASSAULT_ALREADY = "One or more Units already uses Assault Movement";
	/// <summary>
	/// Two limits on Assault Movement: some MF must remain unspent, and the units move no more than
	/// one Location.
	/// </summary>
	public static string TOOLTIP_ASSAULT_MF_REMAINING = "Assaulting Units cannot spent all their MF";
	public static string TOOLTIP_ASSAULT_ONE_LOCATION = "Assaulting Units cannot move more than one Location";
// Movement - dash
	public static string TOOLTIP_DASH_ROAD_LOCATION = "Adjacent Locations must be a Road";
	/// <summary>
	/// Dash needs a pair of Locations: one Road Location adjacent to the moving units and a Dash
	/// target Location across the street.
	/// </summary>
	public static string TOOLTIP_DASH_ROAD_LOCATION_SELECT = "Select one Road Location ADJACENT to moving Units and a Dash target Location across the street";
	public static string TOOLTIP_DASH_NOT_ENOUGH_MF = "All Units must provide sufficient MF to reach the Dash target Location";
	/// <summary>
	/// Before a Dash, the only MF spending the text allows is for placing Smoke Grenades.
	/// </summary>
	public static string TOOLTIP_DASH_MF_SPENT = "No MF expenditure except for placing Smoke Grenades allowed before Dash move";
	public static string TOOLTIP_DASH_STACK_SPLIT = "All dashing Units must continue their move together";
	public static string TOOLTIP_DASH_ASSAULTING = "Assaulting Units cannot use Dash";
	public static string TOOLTIP_DASH_ENEMY_UNITS_IN_LOCATION = "Not allowed to Dash into a target Location that contains Known Enemies";
	// movement - place dc
	public static string TOOLTIP_PLACE_DC = "Only Attacker can Place DC during his Movement Phase";
	public static string TOOLTIP_PLACE_DC_SELECT_HEX_AND_LOCATION = "Select an Infantry unit and its DC to place as well as an ADJACENT location";
	public static string TOOLTIP_PLACE_DC_OFFBOARD = "Selected SW is offboard";
	public static string TOOLTIP_PLACE_DC_UNPOSSESSED = "DC is unpossessed";
	public static string TOOLTIP_PLACE_DC_ALREADY = "DC has been Placed already";
	public static string TOOLTIP_PLACE_DC_ADJACENT = "DC can only be placed in ADJACENT location";
	public static string TOOLTIP_PLACE_DC_UNIT_GOOD_ORDER = "Unit must be in Good Order";
	// movement - throw DC
	public static string TOOLTIP_THROW_DC_PHASE = "DC can be Thrown only in your own friendly fire phase or as First Fire";
	public static string TOOLTIP_THROW_DC_SELECT_HEX_AND_LOCATION = "Select ONLY a DC to Throw and an adjacent Location at same/lower level";
	public static string TOOLTIP_THROW_DC_GOOD_ORDER = "Possessing Unit is not in Good Order";
	public static string TOOLTIP_THROW_DC_PINNED = "Possessing Unit is Pinned";
	public static string TOOLTIP_THROW_DC_FF_LOCATION = "Select Location the Moving Stack is in";
	public static string TOOLTIP_THROW_DC_OFFBOARD = "DC is offboard";
	public static string TOOLTIP_THROW_DC_ADJACENT = "DC can only be thrown into adjacent Location";
	public static string TOOLTIP_THROW_DC_LEVEL = "DC can only be thrown at same/lower level Location";
	/// <summary>
	/// A building target needs either a Staircase or an Open Ground level of a non-interior
	/// building hex.
	/// </summary>
	public static string TOOLTIP_THROW_DC_BUILDING = "Staircase required or an Open Ground level of non-interior building hex";
	// defensive phase
	public static string TOOLTIP_FIRST_FIRE_PLAYER = "Only Defender can Defensive First Fire";
	/// <summary>
	/// If the moving stack is bypassing, the player selects the external Location or the specific
	/// vertex or hexside instead of the stack's own Location.
	/// </summary>
	public static string TOOLTIP_FIRST_FIRE_SELECT_LOC_2 = "Select Location of last Moving Stack in, if in Bypass select the external Location or specific Vertex/Hexside";
	public static string TOOLTIP_FIRST_FIRE_SELECT_UNITS = "Select DEFENDER units to First Fire and have not First Fired yet";
	public static string TOOLTIP_FIRST_FIRE_ROWHOUSE_BYPASS_VERTEX = "Select the vertex used in bypass to shoot at moving units";
	public static string TOOLTIP_FIRST_FIRE_SELECT_LOC = "Select Location with Moving Stack to fire at";
	public static string TOOLTIP_FIRST_FIRE_OFFBOARD = "You cannot fire at Offboard Units";
	public static string TOOLTIP_FIRST_FIRE_NO_UNITS_LEFT = "No more Units to attack";
	/// <summary>
	/// The number of Defensive First Fire attacks into a location is limited to the MF the ATTACKER
	/// spent there.
	/// </summary>
	public static string TOOLTIP_DEFENSIVE_FIRST_FIRE_NOT_ENOUGH_MF = "Defensive First Fire is not allowed more often than MF spent in that location by ATTACKER";
	/// <summary>
	/// A Snap Shot form of Defensive First Fire is limited to one use.
	/// </summary>
	public static string TOOLTIP_DEFENSIVE_FIRST_FIRE_NOT_ENOUGH_MF_SNAPSHOT = "Defensive First Fire as Snap Shot is only possible once";
	// Transfer SW
	public static string TOOLTIP_TRANSFER_SW_SELECT = "Select 2 units and one SW to be transfered between them";
	public static string TOOLTIP_TRANSFER_SW_TWO_UNITS = "Select only 2 units and one SW to be transfered between them";
	public static string TOOLTIP_TRANSFER_SW_SAME_LOCATION = "Units must be in same location";
	public static string TOOLTIP_TRANSFER_SW_GOOD_ORDER = "Units must be in Good Order and unpinned";
	// Disassemble SW
	public static string TOOLTIP_DISASSEMBLE_SW_SELECT = "Select 1 unit and 1 of its Support Weapons to re/disassemble";
	public static string TOOLTIP_DISASSEMBLE_SW_GOOD_ORDER = "Unit must be in Good Order";
	/// <summary>
	/// Only MMG and HMG can be disassembled, and TOOLTIP_DISASSEMBLE_SW_NATIONALITY rules out
	/// Russian MGs.
	/// </summary>
	public static string TOOLTIP_DISASSEMBLE_SW_TYPE = "Only MMG or HMG can be disassembled";
	public static string TOOLTIP_DISASSEMBLE_SW_NATIONALITY = "Russian MGs cannot be disassembled";
	public static string TOOLTIP_DISASSEMBLE_POSESSION = "Support Weapon must be possessed by Unit";
	/// <summary>
	/// This text and TOOLTIP_ASSEMBLE_ALREADY are opposites, because one command both re-assembles
	/// and disassembles.
	/// </summary>
	public static string TOOLTIP_DISASSEMBLE_ALREADY = "Support Weapon is already disassembled";
	public static string TOOLTIP_ASSEMBLE_ALREADY = "Support Weapon is already assembled";
	public static string TOOLTIP_DISASSEMBLE_USAGE_COUNT = "Infantry has already used too many Support Weapons";

	// recover SW
	public static string TOOLTIP_RECOVER_SW_PLAYER = "Only Attacker can Recover a weapon";
	public static string TOOLTIP_RECOVER_SW_SELECT_INFANTRY_UNIT_AND_SW = "Select 1 infantry unit and 1 weapon to recover";
	public static string TOOLTIP_RECOVER_SW_MUST_BE_UNPOSSESSED = "Select a weapon that is unpossessed";
	/// <summary>
	/// Each infantry unit gets one recovery attempt per weapon.
	/// </summary>
	public static string TOOLTIP_RECOVER_SW_SELECT_UNUSED_INFANTRY = "Infantry has already tried to recover this weapon. Only allowed once.";
	/// <summary>
	/// States the cost of a recovery, 1 MF, in the text itself.
	/// </summary>
	public static string TOOLTIP_RECOVER_SW_MF = "Not enough MF left, costs 1 MF";
	public static string TOOLTIP_RECOVER_SW_LOCATION = "Recovered weapon not in same location as Unit";
	public static string TOOLTIP_RECOVER_SW_NOT_OWN_UNIT = "Not your Unit";
	public static string TOOLTIP_RECOVER_SW_GOOD_ORDER = "Infantry must be in Good Order and unpinned";
	// drop SW
	public static string TOOLTIP_DROP_SW_SELECT_ATTACKER_UNIT = "Select an one of your units in possession of a SW";
	public static string TOOLTIP_DROP_SW_SELECT_UNIT_IN_POSSESSION_OF_SW = "Select one unit in possession of a SW";
	/// <summary>
	/// The drop texts differ in how many units they allow: this one asks for only one unit with a
	/// SW, the one before asks for one such unit, and the next asks for the SW together with the
	/// unit that possesses it.
	/// </summary>
	public static string TOOLTIP_DROP_SW_SELECT_ONLY_UNITS_IN_POSSESSION_OF_SW = "Select only one unit in possession of a SW";
	public static string TOOLTIP_DROP_SW_SELECT_A_SW_AND_ITS_POSSESSING_UNIT = "Select a SW and its possessing unit";
	// repair weapon
	public static string TOOLTIP_REPAIR_WEAPON_SELECT_MALFUNCTIONED_SW = "Select a Weapon that has malfunctioned";
	/// <summary>
	/// This text and the next give two repair limits: a total repair capacity for each Infantry
	/// unit, and one attempt for each unit and weapon.
	/// </summary>
	public static string TOOLTIP_REPAIR_WEAPON_TOO_MANY_REPAIR_ATTEMPTS = "This Infantry unit has exhausted its repair capacity";
	public static string TOOLTIP_REPAIR_WEAPON_ALREADY_TRIED = "This Infantry unit has tried to repair this Weapon already";
	// ATTACKER advance move
	public static string TOOLTIP_ADVANCE_PLAYER = "Only Attacker can Advance";
	public static string TOOLTIP_ADVANCE_SELECT_HEX_AND_STACK = "Select stack to move and hex to move to";
	public static string TOOLTIP_ADVANCE_SELECT_UNITS_FROM_ONE_LOCATION = "Select units from same Location to move together";
	public static string TOOLTIP_ADVANCE_SELECT_MOVEABLE_UNIT = "Select at least one moveable Unit in stack";
	public static string TOOLTIP_ADVANCE_SELECT_HEX_ADJACENT = "Select hex adjacent to stack";
	public static string TOOLTIP_ADVANCE_SW_UNPOSSESSED = "Selected Support Weapon is unpossessed";
	public static string TOOLTIP_ADVANCE_UNIT_PINNED = "One ore more Units are pinned";
	/// <summary>
	/// An Exhausted unit is refused only when it advances into Difficult Terrain.
	/// </summary>
	public static string TOOLTIP_ADVANCE_UNIT_CX = "Exhausted Unit cannot advance in Difficult Terrain";
	public static string TOOLTIP_ADVANCE_UNIT_BROKEN = "Unit is broken and cannot Advance";
	public static string TOOLTIP_ADVANCE_UNIT_MELEE = "Unit is in Melee and cannot Advance";
	public static string TOOLTIP_ADVANCE_UNIT_ALREADY_ADVANCED = "At least 1 Unit already Advanced";
	/// <summary>
	/// Has the same text as TOOLTIP_MOVEMENT_UNIT_TI; the fields are separate.
	/// </summary>
	public static string TOOLTIP_ADVANCE_UNIT_TI = "Immobilized Infantry cannot move";
	public static string TOOLTIP_ADVANCE_MF = "Onr or more Units do not provide enough MF";
	// defender final fire
	public static string TOOLTIP_FINAL_FIRE_PLAYER = "Only Defender can Defensive Fire";
	public static string TOOLTIP_FINAL_FIRE_ATTACKING_UNITS_AND_UNITS_TO_ATTACK = "Select one or more attacking and defending units";
	public static string TOOLTIP_FINAL_FIRE_SELECT_DEFENDER_UNITS = "Select one or more Defender units";
	public static string TOOLTIP_FINAL_FIRE_DEFENDER_UNIT_HAS_FINAL_FIRED = "Unit(s) have Final Fired already";
	public static string TOOLTIP_FINAL_FIRE_SW_MALFUNCTIONED = "A participating SW is malfunctioned";
	public static string TOOLTIP_FINAL_FIRE_ATTACKING_UNIT_NOT_IN_GOOD_ORDER = "One or more Unit(s) are not in Good Order";
	// rout
	public static string TOOLTIP_ROUT_SELECT_UNIT_TO_BREAK = "Select a unit to Voluntary Break";
	public static string TOOLTIP_ROUT_SELECT_UNBROKEN_UNITS = "Select only one unbroken Unit";
	public static string TOOLTIP_ROUT_SELECT_UNIT = "Select the unit mentioned in the event that MUST rout";
	public static string TOOLTIP_ROUT_SELECT_UNITS_TO_ROUT = "Select a Unit that CAN or MUST rout";
	/// <summary>
	/// A broken unit may rout with a leader from the same location, and that leader must be
	/// unbroken and unpinned.
	/// </summary>
	public static string TOOLTIP_ROUT_SELECT_LEADER = "Select an unbroken/unpinned leader in same location to rout with broken unit";
	public static string TOOLTIP_ROUT_SELECT_UNIT_MUST_ROUT = "Select the unit that MUST rout, optionally an unbroken leader as well.";
	public static string TOOLTIP_ROUT_SELECT_HEX = "Select a Location to rout to that is on the way to a target hex";
	public static string TOOLTIP_ROUT_NO_ROUT_PATH = "No valid Rout path possible";
	/// <summary>
	/// A Location is also accepted when it lies on another route whose MF cost is the same as the
	/// valid path.
	/// </summary>
	public static string TOOLTIP_ROUT_SELECT_VALID_HEX_IN_PATH = "Select a Location that is part of a valid path or on an alternative route with equal MF cost";
	public static string TOOLTIP_ROUT_NOT_ENOUGH_MF = "The selected Unit does not have enough MF";
	/// <summary>
	/// Routing units cannot move toward a Known enemy or into a location ADJACENT to one.
	/// </summary>
	public static string TOOLTIP_ROUT_CLOSER_TO_ENEMY = "Unit can't move towards a Know enemy or ADJACENT to it";
	/// <summary>
	/// Routing goes to an ADJACENT Location, except from a crest position, where the depression
	/// location is used.
	/// </summary>
	public static string TOOLTIP_ROUT_NOT_ADJACENT = "Location must be ADJACENT or in case of crest position the depression location";
	public static string TOOLTIP_ROUT_MF_SPENT = "Unit has spent all MF";
	public static string TOOLTIP_ROUT_IS_PINNED = "Unit has was pinned in Interdiction and cannot continue to Rout";
	/// <summary>
	/// Asks the player to wait while rout requirements are still being worked out, not to change
	/// the selection.
	/// </summary>
	public static string TOOLTIP_ROUT_TEST_RUNNING = "Processing Rout requirements, please wait";
	// close combat
	public static string TOOLTIP_CLOSE_COMBAT_PHASE = "Close Combat only possible in Close Combat Phase";
	public static string TOOLTIP_CLOSE_COMBAT_SETUP = "Wait while Close Combat locations are determined";
	public static string TOOLTIP_CLOSE_COMBAT_SMC_ALREADY_LOCKED = "SMC already locked";
	/// <summary>
	/// Both players must lock their SMC before Close Combat;
	/// TOOLTIP_CLOSE_COMBAT_CANT_CHANCE_BEFORE_SMC_LOCKED puts the same condition on changing group
	/// assignments.
	/// </summary>
	public static string TOOLTIP_CLOSE_COMBAT_LOCK_SMC_FIRST = "Both player have to lock their SMC first before Close Combat";
	public static string TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED = "Close Combat attack has been submitted already";
	public static string TOOLTIP_CLOSE_COMBAT_ALREADY_RESOLVED = "Close Combat attack has been resolved already";
	/// <summary>
	/// The Attacker submits a Close Combat attack first, then the Defender.
	/// </summary>
	public static string TOOLTIP_CLOSE_COMBAT_WAIT_FOR_ATTACKER = "Wait for Attacker to submit Close Combat attack first";
	public static string TOOLTIP_CLOSE_COMBAT_BROKEN_MUST_WITHDRAW = "Withdraw all broken Units in Melee to ADJCENT location void of Known enemies";
	public static string TOOLTIP_CLOSE_COMBAT_INVALID_HEX = "Invalid Hex";
	public static string TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION = "Select a CC location";
	public static string TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION_DEFENDER = "Select the CC location mentioned in the event";
	public static string TOOLTIP_CLOSE_COMBAT_CANT_CHANCE_BEFORE_SMC_LOCKED = "You cannot change group assignments before not both players have locked their SMC";
	/// <summary>
	/// This text, TOOLTIP_CLOSE_COMBAT_ROW_NOT_EXISTS and TOOLTIP_CLOSE_COMBAT_NO_VALID_UNIT_IDS
	/// speak of row indexes and unit IDs, not game terms.
	/// </summary>
	public static string TOOLTIP_CLOSE_COMBAT_NO_VALID_ROW_UNIT = "No valid row index or unit ID";
	/// <summary>
	/// A group whose FP adds up to 0 cannot attack.
	/// </summary>
	public static string TOOLTIP_CLOSE_CANT_ATTACK_WITH_NO_FP = "Can't attack with group that has 0 FP";
	public static string TOOLTIP_CLOSE_COMBAT_UNIT_NOT_PART_OF_CC = "Unit is not part of CC in this location";
	public static string TOOLTIP_CLOSE_COMBAT_ROW_NOT_EXISTS = "Row to be assigned to does not exist";
	public static string TOOLTIP_CLOSE_COMBAT_NO_VALID_UNIT_IDS = "No valid unit ID(s)";
	public static string TOOLTIP_CLOSE_COMBAT_CLOSE_COMBAT_NOT_RESOLVED = "You must resolve all Close Combat Attacks first before ending the phase";
	public static string TOOLTIP_CLOSE_COMBAT_NOT_YOUR_UNITS = "Not your units";
	/// <summary>
	/// An SMC may join an MMC only when both have the same concealment status.
	/// </summary>
	public static string TOOLTIP_CLOSE_COMBAT_SMC_ASSIGN_CONCEALED = "SMC can only be assignd to MMC with same concealment status";
	// close combat - withdrawel
	public static string TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_AMBUSH = "You don't have Ambush status in this CC location";
	public static string TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_ADJACENT = "Target location is not ADJACENT to CC location";
	public static string TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_PINNED = "One or more Units are pinned";
	public static string TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_ENEMY = "Cannot withdraw into location containing Known enemy Unit";
	/// <summary>
	/// The three selection texts give three timings for leaving melee: from Ambush before attacks
	/// are executed, after all attacks are resolved, and straight away.
	/// </summary>
	public static string TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_SELECTION = "Select one or more Units to withdraw from Ambush before attacks are executed";
	public static string TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_SELECTION = "Select one or more Units to withdraw from Melee after all attacks have been resolved";
	public static string TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_SELECTION_AMBUSH = "Select one or more Units to withdraw immediately";
	public static string TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_ONE_LOCATION = "Select only Units from one Melee location";
	public static string TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_NOT_IN_MELEE = "At least one Unit is not in Melee";
	public static string TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_LOCATION_ADJACENT = "Select ADJACENT location to withdraw to";
	public static string TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_ALREADY = "One or more Units already marked for Withdrawal";
	/// <summary>
	/// An SMC and the MMC it is assigned to withdraw together; withdrawing only one of them is
	/// refused.
	/// </summary>
	public static string TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_SMC_ASSIGNED = "To withdraw a SMC assigned to MMC (and vice versa) withdraw both";

	// fire attack
	public static string TOOLTIP_SELECT_ATTACKED_UNITS = "Select a Location (or 2 for Spraying Fire) to shoot at";
	/// <summary>
	/// Support Weapon limits for each Fire Attack by unit type: 1 for an SMC, 1 for a Half Squad, 2
	/// for a Squad. The numbers are part of each literal.
	/// </summary>
	public static string TOOLTIP_SMC_SW_USAGE_COUNT = "SMC may not use more than 1 Support Weapon in Fire Attack";
	public static string TOOLTIP_HALFSQUAD_SW_USAGE_COUNT = "Half Squad may not use more than 1 Support Weapon in Fire Attack";
	public static string TOOLTIP_SQUAD_SW_USAGE_COUNT = "Squad may not use more than 2 Support Weapons in Fire Attack";
	public static string TOOLTIP_WEAPON_UNPOSSESSED = "One or more selected Weapons is unpossessed";
	public static string TOOLTIP_WEAPON_MALFUNCTIONED = "One or more selected Weapons are malfunctioned";
	public static string TOOLTIP_SW_FIRE_LANE = "Support Weapon has laid Fire Lane and cannot participate in First Fire attacks";
	public static string TOOLTIP_SW_AFPH_LIMIT = "No MMG or HMG that has moved may fire in this phase";
	public static string TOOLTIP_ATTACKING_UNIT_NOT_IN_GOOD_ORDER = "One or more attacking Units are not in Good Order";
	public static string TOOLTIP_DEFENDER_UNIT_HAS_FIRST_FIRED = "One or more Defender Units/Support Weapons have First Fired already";
	public static string TOOLTIP_DEFENDER_UNIT_HAS_FINAL_FIRED = "One or more Defender Units/Support Weapons have Final Fired already";
	/// <summary>
	/// A Defender unit that has already First Fired may then attack only adjacent or same-hex
	/// Attackers, and only as Area Fire.
	/// </summary>
	public static string TOOLTIP_FINAL_FIRE_RANGE = "Defender Units that already have First Fired can only attack against adjacent or same hex Attacker as Area Fire";
	/// <summary>
	/// Sets an order: a unit must First Fire before Subsequent First Fire.
	/// TOOLTIP_DEFENDER_UNIT_HAS_NOT_FINAL_FIRED sets the same order for Final Fire and Final
	/// Protective Fire.
	/// </summary>
	public static string TOOLTIP_DEFENDER_UNIT_HAS_NOT_FIRST_FIRED = "Defender Unit that has not First Fired yet cannot Subsquent First Fire";
	/// <summary>
	/// Two range limits: Subsequent First Fire stays within normal range, and any target more than
	/// twice the range is out of reach.
	/// </summary>
	public static string TOOLTIP_SUBSEQUENT_FIRST_FIRE_RANGE = "Subsequent First Fire is limited to a Units' normal range";
	public static string TOOLTIP_RANGE_OUT_OF_REACH = "Target is at distance more than twice the range, not possible";
	public static string TOOLTIP_SUBSEQUENT_FIRST_FIRE_KNOWN_ENEMY = "Subsequent First Fire must be directed at closest Known enemy Unit";
	public static string TOOLTIP_SUBSEQUENT_FIRST_FIRE_FIRE_LANE = "Subsequent First Fire not possible with machine gun that has laid a Fire Lane";
	public static string TOOLTIP_DEFENDER_UNIT_HAS_NOT_FINAL_FIRED = "Defender Unit that has not Final Fired yet cannot Final Protective Fire";
	public static string TOOLTIP_FINAL_PROTECTIVE_FIRE_RANGE = "Final Protective Fire is limited to same hex or ADJACENT ATTACKER units";
	/// <summary>
	/// Flamethrower attacks are refused when the level difference is greater than 2.
	/// </summary>
	public static string TOOLTIP_FLAMETHROWER_LEVELS = "Flamethrower can not attack against locations > 2 level difference";
	public static string TOOLTIP_DC_FIRE_ATTACK = "DC cannot be used in Fire Attack, use Throw DC";
	// fire Attack - Fire Lane intensive fire
	public static string TOOLTIP_FIRE_LANE_MG = "Only Machine Guns can declare a Fire Lane";
	/// <summary>
	/// A Fire Lane needs a machine gun and operators that have not First Fired, an unpinned
	/// operator, a range within the gun's normal range, and a target on the same level.
	/// </summary>
	public static string TOOLTIP_FIRE_LANE_FIRST_FIRE = "Machine Guns & Operators must not have First Fired yet";
	public static string TOOLTIP_FIRE_LANE_OPERATOR_PINNED = "Operator may not be Pinned";
	public static string TOOLTIP_FIRE_LANE_RANGE = "Range cannot exceed normal range of Machine Gun";
	public static string TOOLTIP_FIRE_LANE_ALREADY = "Machine Gun already declared Fire Lane";
	public static string TOOLTIP_FIRE_LANE_SELECT_LOC = "Select Location with enemy Moving Stack";
	public static string TOOLTIP_FIRE_LANE_SELECT_UNITS = "Select DEFENDER Machine Guns to declare Fire Lane";
	public static string TOOLTIP_FIRE_LANE_LEVEL = "Machine Gun and target Location must be on same level";
	// fire attack - ordnance
	public static string TOOLTIP_FIRE_ORDNANCE_LOCATIONS = "Without Area fire a gun cannot fire at more than one Location";
	public static string TOOLTIP_FIRE_ORDNANCE_AREA_LOCATIONS = "Select all locations of a hex in order to use Area fire";
	public static string TOOLTIP_FIRE_ORDNANCE_SMOKE_WIND = "Smoke shells cannot be fired in heavy winds";
	/// <summary>
	/// Smoke shells are limited by wind, by earlier use of other ammunition, and by the gun's own
	/// hex.
	/// </summary>
	public static string TOOLTIP_FIRE_ORDNANCE_SMOKE_AMMO = "Smoke shells cannot be fired after using any other ammunition";
	public static string TOOLTIP_FIRE_ORDNANCE_SMOKE_HEX = "Smoke shells cannot be fired into own hex";
	// fire attack - fire group
	public static string TOOLTIP_FIRE_GROUP_LOCATIONS_ADJACENT = "All Locations of a Fire Group must be ADJACENT";
	/// <summary>
	/// A Fire Group may span several Locations only when they are ADJACENT and each has a Leader.
	/// </summary>
	public static string TOOLTIP_FIRE_GROUP_LEADER_IN_EVERY_LOCATION = "In multi Location Fire Groups a Leader must be present in each Location";
	public static string TOOLTIP_FIRE_GROUP_LEADER_DIRECTING_DIFFERENT_FG = "One ore more leader directs different Fire Group than before";
	public static string TOOLTIP_FIRE_GROUP_FLAMETHROWER_OR_DC = "Flamethrower or Demolition Charge cannot be part of a Fire Group";
	public static string TOOLTIP_FIRE_GROUP_CA = "One or more SW cannot shoot at Locations outside of their CA";
	/// <summary>
	/// A gun is never part of a Fire Group; the text asks for either a single Gun or Infantry
	/// without a gun.
	/// </summary>
	public static string TOOLTIP_FIRE_GROUP_GUN = "A gun cannot be part of a Fire Group, select only one Gun or Infantry without a gun";
	public static string TOOLTIP_FIRE_GROUP_SNAPSHOT = "A gun cannot do a Snap Shot";
	/// <summary>
	/// A gun's range must be greater than the elevation difference to the target.
	/// </summary>
	public static string TOOLTIP_FIRE_GROUP_GUN_ELEVATION = "Range needs to be greater than elevation difference between gun and target";
	public static string TOOLTIP_FIRE_GROUP_CREST_MG = "Units in crest position cannot use their Medium or Heavy Machine Guns";
	public static string TOOLTIP_FIRE_GROUP_DC_SNAPSHOT = "A Demolition Charge cannot be applied as Snap Shot";
	// spraying fire
	public static string TOOLTIP_SPRAYING_FIRE = "Not all selected Units capable of Spraying Fire, select only 1 Location";
	public static string TOOLTIP_SPRAYING_FIRE_SW = "Not all selected SWs capable of Spraying Fire, select only 1 Location";
	/// <summary>
	/// Spraying Fire is limited to 2 Locations that must be ADJACENT, and a Squad may spray up to 3
	/// hexes away.
	/// </summary>
	public static string TOOLTIP_SPRAYING_FIRE_TOO_MANY_LOCATIONS = "Select only 2 Locations for Spraying Fire";
	public static string TOOLTIP_SPRAYING_LOCATIONS_ADJACENT = "Locations for Spraying Fire must be ADJACENT";
	public static string TOOLTIP_SPRAYING_DISTANCE_MMC = "Squads can use Spraying Fire up to distance of 3 Hexes";
	public static string TOOLTIP_SPRAYING_FIRE_LANE = "You cannot use Spraying Fire while using MGs for which a Fire Lane is declared";
	/// <summary>
	/// Spraying Fire cannot be combined with a Snap Shot or with MGs that have declared a Fire
	/// Lane.
	/// </summary>
	public static string TOOLTIP_SPRAYING_FIRE_SNAPSHOT = "You cannot use Spraying Fire together with a Snap Shot";
	// advancing fire
	public static string TOOLTIP_ADV_FIRE_PLAYER = "Only Attacker can Advancing Fire";
	public static string TOOLTIP_ADV_FIRE_ATTACKING_UNITS_AND_UNITS_TO_ATTACK = "Select one or more Attacker and Defender Units";
	public static string TOOLTIP_ADV_FIRE_SELECT_ATTACKER_UNITS = "Select Attacker units";
	public static string TOOLTIP_ADV_FIRE_ATTACKER_UNIT_HAS_PREP_FIRED = "One ore more Attacker Units/Support Weapons has Prep Fired already";
	public static string TOOLTIP_ADV_FIRE_ATTACKER_UNIT_NOT_IN_GOOD_ORDER = "One or more Attacker Units are not in Good Order";
	/// <summary>
	/// Advancing Fire with a DC needs one that is Operably Placed, and all such DCs must be
	/// resolved before the phase ends.
	/// </summary>
	public static string TOOLTIP_ADV_FIRE_DC_SELECT = "Select an Operably Placed DC";
	public static string TOOLTIP_ADV_FIRE_DC_NOT_OPERABLY_PLACED = "DC is not operably Placed";
	public static string TOOLTIP_ADV_RESOLVE_PLACED_DC_BEFORE_END_PHASE = "Resolve all DC operably Placed first";

	// map editor
	public static string TOOLTIP_MAP_EDITOR_STAIRWELL_ADJACENT = "Select 2 vertically adjacent locations of the same building";
	public static string TOOLTIP_MAP_EDITOR_STAIRWELL_NONE = "No stairwell between selected locations";

	// Sniper
	public static string TOOLTIP_SETUP_SELECT_SNIPER = "Select your Sniper and a location to place it to";
	public static string TOOLTIP_SETUP_SNIPER_LOCATION = "Select a valid hex (highlighted in blue) to place Sniper to";
	/// <summary>
	/// Sniper placement must be done before commit, in a valid hex that is highlighted.
	/// </summary>
	public static string TOOLTIP_SETUP_SNIPER_MUST_PLACE = "Sniper must be placed before commit";

	// Search

	public static string TOOLTIP_SEARCH_ACTOR = "Only ATTACKER can perform Search";
	/// <summary>
	/// The search texts list its conditions: ATTACKER only, MMC units that are onboard, unpinned
	/// and in Good Order, with MF left, not fired or marked to fire, and not Assaulting.
	/// </summary>
	public static string TOOLTIP_SEARCH_SELECT = "Select MMC Unit(s) to perform Search";
	public static string TOOLTIP_SEARCH_OFFBOARD =  "Offboard Unit(s) cannot Search";
	public static string TOOLTIP_SEARCH_PINNED =  "Pinned Unit(s) cannot Search";
	public static string TOOLTIP_SEARCH_GOOD_ORDER =  "Unit(s) must be in Good Order for Search";
	public static string TOOLTIP_SEARCH_MF =  "Unit(s) move has ended already or no MF left";
	public static string TOOLTIP_SEARCH_FIRE =  "Unit(s) have fired or marked to be fired";
	public static string TOOLTIP_SEARCH_ASSAULTING =  "Assaulting Units cannot Search";
	/// <summary>
	/// Ends with a colon and a trailing space, so any text added after it reads as the limit;
	/// TOOLTIP_PERFORM_SEARCH_HEX_COUNT ends the same way.
	/// </summary>
	public static string TOOLTIP_PERFORM_SEARCH_HEXES = "Select one or more surrounding Hexes up to: ";
	public static string TOOLTIP_PERFORM_SEARCH_HEX_ADJACENT = "Selected Hexes must be adjacent";
	public static string TOOLTIP_PERFORM_SEARCH_HEX_COUNT = "Select only number of Hexes up to: ";

	// Smoke
	public static string TOOLTIP_PLACE_SMOKE_ACTOR = "Only ATTACKER can place smoke grenade during his Movement Phase";
	/// <summary>
	/// Smoke grenade placement needs exactly one MMC and exactly one target Location.
	/// </summary>
	public static string TOOLTIP_PLACE_SMOKE_SELECT = "Select 1 MMC to place smoke grenade";
	public static string TOOLTIP_PLACE_SMOKE_SELECT_LOC = "Select 1 Location to place smoke grenade into";
	public static string TOOLTIP_PLACE_SMOKE_CAPABILITY = "Selected Unit does not have smoke placement capability";
	public static string TOOLTIP_PLACE_SMOKE_OFFBOARD =  "Offboard Unit(s) cannot Place Smoke";
	public static string TOOLTIP_PLACE_SMOKE_PINNED =  "Pinned Unit(s) cannot Place Smoke";
	public static string TOOLTIP_PLACE_SMOKE_GOOD_ORDER =  "Unit(s) must be in Good Order for Place Smoke";
	public static string TOOLTIP_PLACE_SMOKE_MF =  "Unit(s) move has ended already";
	/// <summary>
	/// Has the same text as TOOLTIP_SEARCH_FIRE and TOOLTIP_MOPUP_FIRE; the three fields are
	/// separate and can be changed on their own.
	/// </summary>
	public static string TOOLTIP_PLACE_SMOKE_FIRE =  "Unit(s) have fired or marked to be fired";
	public static string TOOLTIP_PLACE_SMOKE_LOC =  "Location must be the Units location or ADJACENT to it";
	/// <summary>
	/// Wind limits smoke grenades in two ways: no throw upwind, and no placement at all in heavy
	/// winds.
	/// </summary>
	public static string TOOLTIP_PLACE_SMOKE_WIND_DIRECTION = "Smoke grenades cannot be thrown upwind";
	public static string TOOLTIP_PLACE_SMOKE_NON_ENTERABLE_LOC = "Select center location to throw into";
	public static string TOOLTIP_PLACE_SMOKE_WIND_HEAVY = "Smoke grenades cannot be placed in heavy winds";
	public static string TOOLTIP_PLACE_SMOKE_MF_LEFT = "Unit does not provide enough MF";
	public static string TOOLTIP_PLACE_SMOKE_LOC_LEVEL = "Target Location is too high";
	/// <summary>
	/// Placing smoke counts as used once an MMC has attempted it, even if the attempt failed.
	/// </summary>
	public static string TOOLTIP_PLACE_SMOKE_HAS_PLACED = "MMC has placed/attempted to place smoke already";

	/// <summary>
	/// Heavy Winds limit a Flamethrower only at long range and only against the wind direction.
	/// </summary>
	public static string TOOLTIP_SHOOT_FT_WIND_DIRECTION = "Flamethrower in Heavy Winds cannot be fired at long range against wind direction";

	// Mop Up
	public static string TOOLTIP_MOPUP_ACTOR = "Only ATTACKER can Mop Up";
	/// <summary>
	/// The Mop Up texts list its conditions: ATTACKER only, MMC units that are onboard, unpinned,
	/// in Good Order and have not fired, inside the same multi-location or multi-hex building, with
	/// no unbroken unconcealed enemy Unit in it.
	/// </summary>
	public static string TOOLTIP_MOPUP_SELECT = "Select MMC Unit(s) to Mop Up";
	public static string TOOLTIP_MOPUP_OFFBOARD = "Offboard Unit(s) cannot Mop Up";
	public static string TOOLTIP_MOPUP_PINNED = "Pinned Unit(s) cannot Mop Up";
	public static string TOOLTIP_MOPUP_GOOD_ORDER = "Unit(s) must be in Good Order for Mop Up";
	public static string TOOLTIP_MOPUP_FIRE = "Unit(s) have fired or marked to be fired";
	public static string TOOLTIP_MOPUP_MMC = "Only MMC Units can Mop Up";
	public static string TOOLTIP_MOPUP_NOT_IN_BUILDING = "Unit must be inside building";
	public static string TOOLTIP_MOPUP_SAME_BUILDING = "All Units must be in same building";
	public static string TOOLTIP_MOPUP_MULTI_LOC_BUILDING = "Building must be multi location/hex building";
	public static string TOOLTIP_MOPUP_ENEMY_UNIT = "Building must not contain an unbroken, unconcealed enemy Unit";
	/// <summary>
	/// The 2-hex distance covers all uncontrolled ground level Locations, and the figure is part of
	/// the literal only.
	/// </summary>
	public static string TOOLTIP_MOPUP_DISTANCE = "Units must be within 2 Hexes of all uncontrolled ground level Locations";
	/// <summary>
	/// Mop Up is once per building.
	/// </summary>
	public static string TOOLTIP_MOPUP_BUILDING_ALREADY = "This building has been mopped up already";
} 
