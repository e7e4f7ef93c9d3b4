/*
 * Turns toolbar button events and a few keyboard shortcuts into named game commands, sent through
 * the stored input manager's ww2t object. Button labels are the keys, including their embedded
 * line breaks. Hovering a label issues a matching "AskCan…" probe that is passed
 * Net.DONT_SEND_OVER_NETWORK. Leaving the label hides the tooltip, and clicking issues the real
 * command, sometimes only after a confirmation dialog whose callback sends it. Keyboard handling
 * runs each frame in Update and depends on the current ww2t mode. Terrain-editing buttons act as
 * WW2T.ACTOR_ENGINE and read their arguments from the current selection, while play buttons act as
 * the GUI actor.
 */
using UnityEngine;

/// <summary>
/// Implements InputInterface. As a MonoBehaviour, its Update is called by Unity once per frame
/// while the component is enabled, independently of the pointer and click callbacks below.
/// </summary>
public class ToolBarInput : MonoBehaviour, InputInterface {
	/// <summary>
	/// Assigned only by SetInputManager and null until then. Update and every pointer and click
	/// handler dereference it without a check, so the manager must be set before the component's
	/// first frame or the first event.
	/// </summary>
	private InputManager iM;

	public ToolBarInput() : base () {
	}
	/// <summary>
	/// Passed as both the first and the last boolean flag of every hover probe in OnPointerEnter,
	/// so changing it changes all of them together. Because it is static, it is shared by every
	/// ToolBarInput instance.
	/// </summary>
	static bool DONT_LOG = false;
	public void SetInputManager(InputManager iM_){
		this.iM = iM_;
	}

	public void SetToolBarView(ToolBarView toolBarView_){
	}

	/// <summary>
	/// Polled shortcuts. Each key is tested with GetKeyDown, so holding a key fires its command
	/// only on the frame it goes down, not on every frame while held.
	/// </summary>
	void Update(){
		// P, Space and Tab are live only while a scenario is being played; in the editor modes
		// only Escape below is handled.
		if (this.iM.ww2t.ww2tmode == WW2TMode.Scenario) {
			if (Input.GetKeyDown (KeyCode.P)) {
				// In hotseat play, when the GUI's actor is not the scenario's current actor, P
				// passes on behalf of the other player. Every other case passes for the GUI actor,
				// including all non-hotseat games. Example: hotseat, guiActor A and scenario.actor
				// B gives PassOtherPlayer; hotseat with both equal to A gives Pass.
				if (this.iM.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT && this.iM.ww2t.guiActor != this.iM.ww2t.scenario.actor) {
					this.iM.ww2t.Do (this.iM.ww2t.guiActor, "PassOtherPlayer");
				} else {
					this.iM.ww2t.Do (this.iM.ww2t.guiActor, "Pass");
				}
			}
			if (Input.GetKeyDown (KeyCode.Space)) {
				// Goes straight to the view manager rather than through Do, so it creates no game
				// command.
				this.iM.ww2t.game.vM.Display ("RemoveTopMostEvent", null);
			}
			if (Input.GetKeyDown (KeyCode.Tab)) {
				// Tab is ignored on any frame where the first touch slot reports a press, and it
				// switches players only in hotseat games; otherwise it does nothing.
				if (!this.iM.ww2t.game.gameInput.isTouchDown [0]) {
					if (this.iM.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT) {
						// Uses the seven-argument Do with WW2T.DONT_INCREASE_COMMAND_INDEX and no
						// command arguments, unlike the two-argument Do used for passing.
						this.iM.ww2t.Do (WW2T.DONT_INCREASE_COMMAND_INDEX, this.iM.ww2t.guiActor, "SwitchPlayer", null, false, false, true);
					}
				}
			}
		}
		// Escape is outside the Scenario-only block because it must also work in the map and
		// scenario editors. Any other mode leaves it unhandled.
		if (this.iM.ww2t.ww2tmode == WW2TMode.Scenario || this.iM.ww2t.ww2tmode == WW2TMode.MapEditor || this.iM.ww2t.ww2tmode == WW2TMode.ScenarioEditor) {
			if (Input.GetKeyDown (KeyCode.Escape)) {
				// DeselectAll is issued under WW2T.SELECT_COMMAND_INDEX with the flags true, true,
				// false and no arguments.
				this.iM.ww2t.Do (WW2T.SELECT_COMMAND_INDEX, this.iM.ww2t.guiActor, "DeselectAll", null, true, true, false);
			}
		}
	}


	/// <summary>
	/// Hover handler: maps a toolbar label to an "AskCan…" command for the GUI actor and issues it
	/// without waiting for a click. Only the probe is sent; the result of the probe is handled
	/// outside this class.
	/// </summary>
	public void OnPointerEnter(string item){
		// Labels must match character for character, including each \n and the space that follows
		// it in labels such as "Setup Assign\n Weapon". A label with no case here issues nothing
		// on hover; this applies to the terrain-editing buttons, Add Unit, Remove Counter and
		// Assign SW.
		switch (item) {
		case "Pass":
			{
				// Every probe passes the hovered label itself as its single argument. This lets
				// one probe name serve several buttons, as the AskCanTurnCA cases further down do.
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanPass", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Capitulate":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanCapitulate", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Pass other Player":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanPassOtherPlayer", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Setup Assign\n Weapon":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanSetupAssignSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Setup Unit":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanSetupUnit", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Setup in\nCrest position":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanSetupCrest", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Setup \nEntrenched":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanSetupEntrenched", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Place Trench":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanPlaceTrench", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Remove Trench":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanRemoveTrench", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "(Un-)Conceal\nUnit":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanConcealUnit", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "(Un-)Hide Unit":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanHideUnit", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Create\nDummy Unit":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanCreateDummyUnit", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Remove\nDummy Unit":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanRemoveDummyUnit", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "End Inspection":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanEndInspection", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Commit Setup":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanCommitSetup", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Commit Sniper":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanCommitSniperPlacement", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Place Sniper":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanPlaceSniper", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Forfeit & Place\nSniper":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanForfeitAndPlaceSniper", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Target Sniper":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanTargetSniper", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Check Sniper":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanCheckSniper", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Skip Check":
			{
				// The probe names do not always follow the label: "Skip Check" asks
				// AskCanDontCheckSniper and "Crawl" asks AskCanLowCrawl. The matching click cases
				// must use the corresponding command names, so edit both switches together.
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanDontCheckSniper", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Use\nWall Advantage":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanClaimWA", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Give Up\nWall Advantage":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanForfeitWA", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Dig Foxhole":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanDigFoxhole", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Move":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanMove", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Declare\nAssault Move":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanAssaultMove", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Bypass":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanBypass", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Declare\nDouble Time":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanDoubleTime", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Declare\nCrest Move":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanCrest", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Drop Weapon":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanDropSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Recover\n Weapon":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanRecoverSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Place\nDemolition Charge":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanPlaceDC", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Repair\nSupport Weapon":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanRepairSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Search":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanSearch", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Perform Search":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanPerformSearch", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Mop Up\nBuilding":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanMopUp", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Self Rally":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanSelfRally", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Deploy Squad":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanDeploySquad", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Recombine\nHalf Squad":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanRecombineHalfSquad", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Rally":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanRally", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Name Unit":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanNameUnit", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Rout":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanRout", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Crawl":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanLowCrawl", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Break":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanVoluntaryBreak", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Defensive\nFirst Fire":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanFirstFire", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Declare\nFire Lane":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanFirstFireWithFireLane", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Final Fire":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanFinalFire", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Transfer\n Weapon":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanTransferSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Prep Fire":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanPrepFire", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Opportunity Fire":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanOpportunityFire", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Advance Fire":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanAdvanceFire", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Resolve Placed\nDemolition Charge":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanResolvePlacedDC", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Throw\nDemolition Charge":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanThrowDC", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Advance":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanAdvance", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Commit\nClose Combat":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanCloseCombat", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Lock Leader":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanLockCCSMC", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Withdraw\nfrom Melee":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanWithdrawFromMelee", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Withdraw\nfrom Ambush":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanWithdrawFromAmbush", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Don't Withdraw\nfrom Ambush":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanDontWithdrawFromAmbush", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Reveal Unit":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanRevealUnit", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Skip Reveal":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanDontRevealUnit", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		// Four labels share AskCanTurnCA. Only the label argument tells the clockwise,
		// counter-clockwise, stairwell-up and stairwell-down buttons apart; their click cases pass
		// "cw", "ccw", "up" and "down" instead.
		case "Turn CA ->":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanTurnCA", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Turn CA <-":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanTurnCA", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Aim Stairwell up":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanTurnCA", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Aim Stairwell down":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanTurnCA", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Commit\nCovered Arc":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanCommitCA", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Abandon\nSupport Weapon":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanAbandonSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Place Smoke":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanPlaceSmoke", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Disassemble\nSupport Weapon":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanDisassembleSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Reassemble\nSupport Weapon":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanReassembleSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Street Dash":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanDash", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "End Phase":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanEndPhase", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Accept Capitulation":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanAcceptCapitulation", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Don't accept Capitulation":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanDontAcceptCapitulation", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Change\nCovered Arc":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanChangeCA", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Change Gun\nCovered Arc":
			{
				// "Change Gun\nCovered Arc" probes the setup variant, AskCanSetupChangeCA, while
				// "Change\nCovered Arc" probes AskCanChangeCA.
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanSetupChangeCA", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Push Gun":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanPushGun", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "End Rout\nof Unit":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanEndRout", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Declare\nEntrenchment Move":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanDeclareEntrench", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Follow Target":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanFollowTarget", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Keep current Target":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanKeepTarget", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		case "Change Ammo &\nTarget Type":
			{
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanChangeAmmo", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
				break;
			}
		}
	}

	/// <summary>
	/// Ignores item and always hides the tooltip, so it also runs for labels that had no hover
	/// case.
	/// </summary>
	public void OnPointerExit(string item){
		iM.ww2t.game.vM.Display ("HideTooltip", null);
	}


	/// <summary>
	/// Click handler: dispatches on the same label strings as OnPointerEnter. Some labels issue a
	/// command directly, some first check game state and may open a confirmation dialog, and Name
	/// Unit, Capitulate, Commit Setup and Change Ammo always open a dialog whose OK callback issues
	/// the command.
	/// </summary>
	public void Clicked(string item){
		Command command = null;
		switch (item) {
		case "End Phase":
			{
				// The phase counts as untouched when the scenario's command index is exactly one
				// past the index recorded at the phase start. Example: recorded index 7 and
				// current index 8 gives 7 == 7, so the confirmation dialog opens; current index 10
				// ends the phase at once.
				if (this.iM.ww2t.scenario.commandIndexAtPhaseStart == this.iM.ww2t.scenario.commandIndex - 1) {
					this.AskForEndPhaseWithoutAction ();
				} else {
					this.iM.ww2t.Do (this.iM.ww2t.guiActor, "EndPhase");
				}
				break;
			}
		case "Capitulate":
			{
				this.Capitulate ();
				break;
			}
		case "Pass":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "Pass");
				break;
			}
		case "Pass other Player":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "PassOtherPlayer");
				break;
			}
		case "Add Setup Area":
			{
				// Setup areas are edited as the engine actor, with Net.DONT_SEND_OVER_NETWORK and
				// no arguments.
				this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "AddSetupArea", null, true, Net.DONT_SEND_OVER_NETWORK, true);
				break;
			}
		case "Remove Setup Area":
			{
				this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "RemoveSetupArea", null, true, Net.DONT_SEND_OVER_NETWORK, true);
				break;
			}
		case "Assign Setup Cond":
			{
				// The condition arguments are always the fixed pair "0", "0" from this button.
				this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "AssignSetupCondition", new string[] { "0", "0" }, true, Net.DONT_SEND_OVER_NETWORK, true);
				break;
			}
		case "Add Road":
			{
				// Each terrain-adding case needs a location from GetAttackerLocation. With no such
				// location, the click does nothing apart from the HideTooltip call at the end of
				// the method.
				if (this.iM.ww2t.selection.GetAttackerLocation () != null) {
					// Arguments: location id, road type from Road.TYPE_DIRT, then two fixed "0"
					// values. Add Bridge sends the same shape with Road.TYPE_PAVED.
					this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "AddRoad", new string[] {
						this.iM.ww2t.selection.GetAttackerLocation ().id.ToString (),
						Road.TYPE_DIRT.ToString (),
						"0",
						"0"
					});
				}
				break;
			}
		case "Add Bridge":
			{
				if (this.iM.ww2t.selection.GetAttackerLocation () != null) {
					this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "AddBridge", new string[] {
						this.iM.ww2t.selection.GetAttackerLocation ().id.ToString (),
						Road.TYPE_PAVED.ToString (),
						"0",
						"0"
					});
				}
				break;
			}
		case "Add Gully":
			{
				if (this.iM.ww2t.selection.GetAttackerLocation () != null) {
					// Gullies take a location id and two fixed "0" values; orchards below take a
					// location id and one "0".
					this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "AddGully", new string[] {
						this.iM.ww2t.selection.GetAttackerLocation ().id.ToString (),
						"0",
						"0"
					});
				}
				break;
			}
		case "Add Orchard":
			{
				if (this.iM.ww2t.selection.GetAttackerLocation () != null) {
					this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "AddOrchard", new string[] {
						this.iM.ww2t.selection.GetAttackerLocation ().id.ToString (),
						"0"
					});
				}
				break;
			}
		case "Add Hedge":
			{
				// A hedge requires a location, at least one selected hex side, and an OpenGround
				// first side. The && evaluation order matters: Count > 0 is tested before [0] is
				// read, so an empty side list never causes an out-of-range index.
				if (this.iM.ww2t.selection.GetAttackerLocation () != null && this.iM.ww2t.selection.GetHexSides (WW2T.ACTOR_ENGINE).Count > 0 && this.iM.ww2t.selection.GetHexSides (WW2T.ACTOR_ENGINE) [0].terrain.Is (typeof(OpenGround))) {
					// The first selected hex side's direction is sent as its integer value in
					// string form, so only that first side is used even when more are selected.
					this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "AddHedge", new string[] {
						this.iM.ww2t.selection.GetAttackerLocation ().id.ToString (),
						((int)this.iM.ww2t.selection.GetHexSides (WW2T.ACTOR_ENGINE) [0].direction).ToString ()
					});
				}
				break;
			}
		case "Add Wall":
			{
				// Uses the same guard and argument shape as Add Hedge; the two cases differ only
				// in the command name.
				if (this.iM.ww2t.selection.GetAttackerLocation () != null && this.iM.ww2t.selection.GetHexSides (WW2T.ACTOR_ENGINE).Count > 0 && this.iM.ww2t.selection.GetHexSides (WW2T.ACTOR_ENGINE) [0].terrain.Is (typeof(OpenGround))) {
					this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "AddWall", new string[] {
						this.iM.ww2t.selection.GetAttackerLocation ().id.ToString (),
						((int)this.iM.ww2t.selection.GetHexSides (WW2T.ACTOR_ENGINE) [0].direction).ToString ()
					});
				}
				break;
			}
		case "Rubble Location\nStone":
			{
				if (this.iM.ww2t.selection.GetAttackerLocation () != null) {
					// Both rubble buttons send "RubbleLocation" with a location id and "0". The
					// last argument is "0" here and "1" for the wood button, and that is the only
					// difference between them.
					this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "RubbleLocation", new string[] {
						this.iM.ww2t.selection.GetAttackerLocation ().id.ToString (),
						"0",
						"0"
					});
				}
				break;
			}
		case "Rubble Location\nWood":
			{
				if (this.iM.ww2t.selection.GetAttackerLocation () != null) {
					this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "RubbleLocation", new string[] {
						this.iM.ww2t.selection.GetAttackerLocation ().id.ToString (),
						"0",
						"1"
					});
				}
				break;
			}
		case "Add Grain":
			{
				if (this.iM.ww2t.selection.GetAttackerLocation () != null) {
					// Grain and wood share the three-argument shape: location id, "0", "0".
					this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "AddGrain", new string[] {
						this.iM.ww2t.selection.GetAttackerLocation ().id.ToString (),
						"0",
						"0"
					});
				}
				break;
			}
		case "Add Wood":
			{
				if (this.iM.ww2t.selection.GetAttackerLocation () != null) {
					this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "AddWood", new string[] {
						this.iM.ww2t.selection.GetAttackerLocation ().id.ToString (),
						"0",
						"0"
					});
				}
				break;
			}
		case "Add Stone Building":
			{
				if (this.iM.ww2t.selection.GetAttackerLocation () != null) {
					// The four building types (stone, wood, factory, rowhouse) all send a location
					// id followed by "0", "0", "0", "1"; only the command name differs between
					// them.
					this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "AddStoneBuilding", new string[] {
						this.iM.ww2t.selection.GetAttackerLocation ().id.ToString (),
						"0",
						"0",
						"0",
						"1"
					});
				}
				break;
			}
		case "Add Wood Building":
			{
				if (this.iM.ww2t.selection.GetAttackerLocation () != null) {
					this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "AddWoodBuilding", new string[] {
						this.iM.ww2t.selection.GetAttackerLocation ().id.ToString (),
						"0",
						"0",
						"0",
						"1"
					});
				}
				break;
			}
		case "Add Factory Building":
			{
				if (this.iM.ww2t.selection.GetAttackerLocation () != null) {
					this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "AddFactoryBuilding", new string[] {
						this.iM.ww2t.selection.GetAttackerLocation ().id.ToString (),
						"0",
						"0",
						"0",
						"1"
					});
				}
				break;
			}
		case "Add Rowhouse Building":
			{
				if (this.iM.ww2t.selection.GetAttackerLocation () != null) {
					this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "AddRowhouseBuilding", new string[] {
						this.iM.ww2t.selection.GetAttackerLocation ().id.ToString (),
						"0",
						"0",
						"0",
						"1"
					});
				}
				break;
			}
		case "Add Building Story":
			{
				Location attackerLocation = this.iM.ww2t.selection.GetAttackerLocation ();
				// A story can be added only above a location whose terrain is a Building. The new
				// location is sent with Location.TYPE_CENTER and the hex's obstacle height as a
				// string, followed by a fixed "1".
				if (attackerLocation != null && attackerLocation.terrain.Is (typeof(Building))) {
					this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "AddLocation", new string[] {
						attackerLocation.id.ToString (),
						Location.TYPE_CENTER,
						attackerLocation.hex.GetObstacleHeight ().ToString (),
						"1"
					});
				}
				break;
			}
		case "Remove Building Story":
			{
				Location attackerLocation2 = this.iM.ww2t.selection.GetAttackerLocation ();
				// Removal needs the same Building check, but it sends only the selected location's
				// id.
				if (attackerLocation2 != null && attackerLocation2.terrain.Is (typeof(Building))) {
					this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "RemoveLocation", new string[] {
						attackerLocation2.id.ToString ()
					});
				}
				break;
			}
		case "Add Stairwell":
			{
				// A stairwell needs exactly two selected locations, taken in the selection's
				// order. Any other count, including zero or three, logs the adjacency tooltip as
				// an error instead.
				if (this.iM.ww2t.selection.GetLocations (this.iM.ww2t.guiActor).Count == 2) {
					Location l = this.iM.ww2t.selection.GetLocations (this.iM.ww2t.guiActor) [0];
					Location l2 = this.iM.ww2t.selection.GetLocations (this.iM.ww2t.guiActor) [1];
					this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "AddStairwell", new string[] {
						l.id.ToString (),
						l2.id.ToString ()
					});
				} else {
					this.iM.ww2t.game.vM.Log (Tooltip.TOOLTIP_MAP_EDITOR_STAIRWELL_ADJACENT, Game.LOG_TYPE_ERROR);
				}
				break;
			}
		case "Remove Stairwell":
			{
				if (this.iM.ww2t.selection.GetLocations (this.iM.ww2t.guiActor).Count == 2) {
					Location l3 = this.iM.ww2t.selection.GetLocations (this.iM.ww2t.guiActor) [0];
					Location l4 = this.iM.ww2t.selection.GetLocations (this.iM.ww2t.guiActor) [1];
					this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "RemoveStairwell", new string[] {
						l3.id.ToString (),
						l4.id.ToString ()
					});
				} else {
					this.iM.ww2t.game.vM.Log (Tooltip.TOOLTIP_MAP_EDITOR_STAIRWELL_ADJACENT, Game.LOG_TYPE_ERROR);
				}
				break;
			}
		case "Remove Terrain":
			{
				if (this.iM.ww2t.selection.GetAttackerLocation () != null) {
					// The selected location only gates this call; the command itself is sent with
					// null arguments.
					this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "RemoveTerrain", null);
				}
				break;
			}
		case "Test LOS":
			{
				// Same two-location rule as the stairwell cases, but any other count is ignored
				// silently, with nothing logged.
				if (this.iM.ww2t.selection.GetLocations (this.iM.ww2t.guiActor).Count == 2) {
					this.iM.ww2t.Do (WW2T.ACTOR_ENGINE, "TestLOS", new string[] {
						this.iM.ww2t.selection.GetLocations (this.iM.ww2t.guiActor) [0].id.ToString (),
						this.iM.ww2t.selection.GetLocations (this.iM.ww2t.guiActor) [1].id.ToString ()
					});
				}
				break;
			}
		case "Setup Assign\n Weapon":
			{
				// The setup commands use the six-argument Do with null arguments and the flags
				// true, true, false, the same flags Escape's DeselectAll uses.
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "SetupAssignSW", null, true, true, false);
				break;
			}
		case "Setup Unit":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "SetupUnit", null, true, true, false);
				break;
			}
		case "Setup in\nCrest position":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "SetupCrest", null, true, true, false);
				break;
			}
		case "(Un-)Conceal\nUnit":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "ConcealUnit", null, true, true, false);
				break;
			}
		case "(Un-)Hide Unit":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "HideUnit", null, true, true, false);
				break;
			}
		case "Create\nDummy Unit":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "CreateDummyUnit", null, true, true, false);
				break;
			}
		case "Remove\nDummy Unit":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "RemoveDummyUnit", null, true, true, false);
				break;
			}
		case "End Inspection":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "EndInspection");
				break;
			}
		case "Commit Setup":
			{
				this.CommitSetup ();
				break;
			}
		case "Commit Sniper":
			{
				// From here on, most cases pass the GUI actor and a command name to the
				// two-argument Do. The command names often differ from the labels, for example
				// "Skip Check" sends DontCheckSniper and "Street Dash" sends Dash.
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "CommitSniperPlacement");
				break;
			}
		case "Place Sniper":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "PlaceSniper");
				break;
			}
		case "Forfeit & Place\nSniper":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "ForfeitAndPlaceSniper");
				break;
			}
		case "Target Sniper":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "TargetSniper");
				break;
			}
		case "Check Sniper":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "CheckSniper");
				break;
			}
		case "Skip Check":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "DontCheckSniper");
				break;
			}
		case "Reveal Unit":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "RevealUnit");
				break;
			}
		case "Skip Reveal":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "DontRevealUnit");
				break;
			}
		case "Use\nWall Advantage":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "ClaimWA");
				break;
			}
		case "Give Up\nWall Advantage":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "ForfeitWA");
				break;
			}
		case "Name Unit":
			{
				// Only opens the dialog; the NameUnit command is sent later, from CommitNameUnit,
				// and only if the player confirms.
				this.ShowNameUnitDialog ();
				break;
			}
		case "Dig Foxhole":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "DigFoxhole");
				break;
			}
		case "Move":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "Move");
				break;
			}
		case "Declare\nAssault Move":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "AssaultMove");
				break;
			}
		case "Bypass":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "Bypass");
				break;
			}
		case "Declare\nDouble Time":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "DoubleTime");
				break;
			}
		case "Declare\nCrest Move":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "Crest");
				break;
			}
		case "Drop Weapon":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "DropSW");
				break;
			}
		case "Recover\n Weapon":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "RecoverSW");
				break;
			}
		case "Place\nDemolition Charge":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "PlaceDC");
				break;
			}
		case "Throw\nDemolition Charge":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "ThrowDC");
				break;
			}
		case "Repair\nSupport Weapon":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "RepairSW");
				break;
			}
		case "Transfer\n Weapon":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "TransferSW");
				break;
			}
		case "Search":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "Search");
				break;
			}
		case "Perform Search":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "PerformSearch");
				break;
			}
		case "Mop Up\nBuilding":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "MopUp");
				break;
			}
		case "Prep Fire":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "PrepFire");
				break;
			}
		case "Advance Fire":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "AdvanceFire");
				break;
			}
		case "Resolve Placed\nDemolition Charge":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "ResolvePlacedDC");
				break;
			}
		case "Opportunity Fire":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "OpportunityFire");
				break;
			}
		case "Defensive\nFirst Fire":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "FirstFire");
				break;
			}
		case "Declare\nFire Lane":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "FirstFireWithFireLane");
				break;
			}
		case "Advance":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "Advance");
				break;
			}
		case "Final Fire":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "FinalFire");
				break;
			}
		case "Self Rally":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "SelfRally");
				break;
			}
		case "Rally":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "Rally");
				break;
			}
		case "Deploy Squad":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "DeploySquad");
				break;
			}
		case "Recombine\nHalf Squad":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "RecombineHalfSquad");
				break;
			}
		case "Rout":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "Rout");
				break;
			}
		case "End Rout\nof Unit":
			{
				// The explicit cast needs the blocking event to be a WW2TMustOrCanRoutEvent or
				// null. Null passes the cast and is caught by the check below, but an event of any
				// other type throws InvalidCastException.
				WW2TMustOrCanRoutEvent wW2TMustOrCanRoutEvent = (WW2TMustOrCanRoutEvent)this.iM.ww2t.scenarioPlayer.GetBlockingEvent ();
				if (wW2TMustOrCanRoutEvent != null) {
					// A unit that still must rout goes through the elimination dialog; otherwise
					// EndRout is sent at once. Both paths send the same EndRout command, and the
					// dialog only adds a confirmation step.
					bool mustRout = wW2TMustOrCanRoutEvent.routingUnit.mustRout;
					if (mustRout) {
						this.AskForEndRoutWithElimination ();
					} else {
						this.iM.ww2t.Do (this.iM.ww2t.guiActor, "EndRout");
					}
				}
				break;
			}
		case "Change Ammo &\nTarget Type":
			{
				this.ShowAmmoDialog ();
				break;
			}
		case "Crawl":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "LowCrawl");
				break;
			}
		case "Break":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "VoluntaryBreak");
				break;
			}
		case "Commit\nClose Combat":
			{
				// Has the same cast precondition as End Rout: the blocking event must be a
				// WW2TDeclareCCAttacksEvent or null.
				WW2TDeclareCCAttacksEvent wW2TDeclareCCAttacksEvent = (WW2TDeclareCCAttacksEvent)this.iM.ww2t.scenarioPlayer.GetBlockingEvent ();
				if (wW2TDeclareCCAttacksEvent != null) {
					// When no group of the GUI actor is attacking, the commit needs confirmation.
					// Example: the actor declares no attacks, so the dialog opens; one attacking
					// group sends CloseCombat immediately.
					if (wW2TDeclareCCAttacksEvent.GetCloseCombatRule ().ccA.IsNoGroupAttacking (this.iM.ww2t.guiActor)) {
						this.AskForCCWithoutAttacking ();
					} else {
						this.iM.ww2t.Do (this.iM.ww2t.guiActor, "CloseCombat");
					}
				}
				break;
			}
		case "Lock Leader":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "LockCCSMC");
				break;
			}
		case "Withdraw\nfrom Melee":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "WithdrawFromMelee");
				break;
			}
		case "Withdraw\nfrom Ambush":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "WithdrawFromAmbush");
				break;
			}
		case "Don't Withdraw\nfrom Ambush":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "DontWithdrawFromAmbush");
				break;
			}
		case "Add Unit":
			{
				// Add Unit, Remove Counter and Assign SW are handled only on click; OnPointerEnter
				// has no case for them, so hovering them sends no probe.
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "AddUnit");
				break;
			}
		case "Remove Counter":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "RemoveCounter");
				break;
			}
		case "Assign SW":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "AssignSW");
				break;
			}
		case "Turn CA ->":
			{
				// The four arc buttons share the TurnCA command and differ only in its single
				// argument: "cw", "ccw", "up" or "down".
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "TurnCA", new string[] { "cw" });
				break;
			}
		case "Turn CA <-":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "TurnCA", new string[] { "ccw" });
				break;
			}
		case "Aim Stairwell up":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "TurnCA", new string[] { "up" });
				break;
			}
		case "Aim Stairwell down":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "TurnCA", new string[] { "down" });
				break;
			}
		case "Commit\nCovered Arc":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "CommitCA");
				break;
			}
		case "Abandon\nSupport Weapon":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "AbandonSW");
				break;
			}
		case "Place Smoke":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "PlaceSmoke");
				break;
			}
		case "Disassemble\nSupport Weapon":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "DisassembleSW");
				break;
			}
		case "Reassemble\nSupport Weapon":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "ReassembleSW");
				break;
			}
		case "Street Dash":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "Dash");
				break;
			}
		case "Accept Capitulation":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "AcceptCapitulation");
				break;
			}
		case "Don't accept Capitulation":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "DontAcceptCapitulation");
				break;
			}
		case "Change\nCovered Arc":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "ChangeCA");
				break;
			}
		case "Change Gun\nCovered Arc":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "SetupChangeCA");
				break;
			}
		case "Push Gun":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "PushGun");
				break;
			}
		case "Declare\nEntrenchment Move":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "DeclareEntrench");
				break;
			}
		case "Follow Target":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "FollowTarget");
				break;
			}
		case "Keep current Target":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "KeepTarget");
				break;
			}
		case "Setup \nEntrenched":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "SetupEntrenched");
				break;
			}
		case "Place Trench":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "PlaceTrench");
				break;
			}
		case "Remove Trench":
			{
				this.iM.ww2t.Do (this.iM.ww2t.guiActor, "RemoveTrench");
				break;
			}
		}
		if (command != null) {
			this.iM.ExecuteCommand (command);
		}
		// Runs after every click: after matched and unmatched labels, and also when the case only
		// opened a dialog.
		this.iM.ww2t.game.vM.Display ("HideTooltip", null);
	}

	/// <summary>
	/// Shows the confirmation dialog. Button captions and callbacks are paired by index:
	/// "Capitulate" calls CapitulateConfirmed, and "Cancel" calls the view manager's CancelDialog.
	/// The other confirmation dialogs below follow the same layout.
	/// </summary>
	void Capitulate(){
		this.iM.ww2t.game.vM.ShowDialog ("Capitulate", "Do you really want to capitulate and lose the match to your opponent? Your opponent has to accept your capitulation.", new string[] {
			"Capitulate",
			"Cancel"
		}, new ViewManager.DialogCallbackDelegate[] {
			new ViewManager.DialogCallbackDelegate (this.CapitulateConfirmed),
			new ViewManager.DialogCallbackDelegate (this.iM.ww2t.game.vM.CancelDialog)
		}, 25, TextAnchor.MiddleCenter);
	}

	void CapitulateConfirmed(int id){
		// Closes the dialog first and then sends the command. The callback's id is ignored, and it
		// always closes with 0.
		this.iM.ww2t.game.vM.CancelDialog (0);
		this.iM.ww2t.Do (this.iM.ww2t.guiActor, "Capitulate");
	}

	/// <summary>
	/// Entered only from the "Commit Setup" click; the CommitSetup command is sent only from the
	/// confirm callback.
	/// </summary>
	void CommitSetup(){
		this.iM.ww2t.game.vM.ShowDialog ("Commit Setup", "Do you really want to commit your setup now?", new string[] {
			"Yes, I\'m done",
			"Cancel"
		}, new ViewManager.DialogCallbackDelegate[] {
			new ViewManager.DialogCallbackDelegate (this.CommitSetupConfirmed),
			new ViewManager.DialogCallbackDelegate (this.iM.ww2t.game.vM.CancelDialog)
		}, 25, TextAnchor.MiddleCenter);
	}

	void CommitSetupConfirmed(int id){
		this.iM.ww2t.game.vM.CancelDialog (0);
		this.iM.ww2t.Do (this.iM.ww2t.guiActor, "CommitSetup");
	}

	/// <summary>
	/// Reached only when Clicked finds the phase untouched by the command-index test. Confirming
	/// sends the same EndPhase command that the direct path sends.
	/// </summary>
	void AskForEndPhaseWithoutAction(){
		this.iM.ww2t.game.vM.ShowDialog ("End Phase", "Do you really want to end the current phase without having issued any commands?", new string[] {
			"Yes, end this phase",
			"Don\'t end phase"
		}, new ViewManager.DialogCallbackDelegate[] {
			new ViewManager.DialogCallbackDelegate (this.EndPhaseConfirmed),
			new ViewManager.DialogCallbackDelegate (this.iM.ww2t.game.vM.CancelDialog)
		}, 25, TextAnchor.MiddleCenter);
	}

	void EndPhaseConfirmed(int id){
		this.iM.ww2t.game.vM.CancelDialog (0);
		this.iM.ww2t.Do (this.iM.ww2t.guiActor, "EndPhase");
	}

	/// <summary>
	/// Used only when the routing unit still must rout. Choosing "No, continue to rout" just closes
	/// the dialog and leaves the rout in progress.
	/// </summary>
	void AskForEndRoutWithElimination(){
		this.iM.ww2t.game.vM.ShowDialog ("End Rout", "Do you really want to end rout for this unit? The unit must still rout and will be eliminated. Confirm its elimination if there are no valid rout paths.", new string[] {
			"Yes, eliminate the unit",
			"No, continue to rout"
		}, new ViewManager.DialogCallbackDelegate[] {
			new ViewManager.DialogCallbackDelegate (this.EndRoutWithEliminationConfirmed),
			new ViewManager.DialogCallbackDelegate (this.iM.ww2t.game.vM.CancelDialog)
		}, 25, TextAnchor.MiddleCenter);
	}

	void EndRoutWithEliminationConfirmed(int id){
		this.iM.ww2t.game.vM.CancelDialog (0);
		this.iM.ww2t.Do (this.iM.ww2t.guiActor, "EndRout");
	}

	/// <summary>
	/// Reached when no group of the GUI actor is attacking. "No, wait" closes the dialog without
	/// committing.
	/// </summary>
	void AskForCCWithoutAttacking(){
		this.iM.ww2t.game.vM.ShowDialog ("Commit Close Combat", "Do you really want commit your Close Combat? None of your groups is attacking.", new string[] {
			"Yes, commit CC",
			"No, wait"
		}, new ViewManager.DialogCallbackDelegate[] {
			new ViewManager.DialogCallbackDelegate (this.AskForCCWithoutAttackingConfirmed),
			new ViewManager.DialogCallbackDelegate (this.iM.ww2t.game.vM.CancelDialog)
		}, 25, TextAnchor.MiddleCenter);
	}

	void AskForCCWithoutAttackingConfirmed(int id){
		this.iM.ww2t.game.vM.CancelDialog (0);
		this.iM.ww2t.Do (this.iM.ww2t.guiActor, "CloseCombat");
	}

	/// <summary>
	/// The ammo dialog is built by the view manager and takes no message text. Its OK callback
	/// reads the player's choices back from changeAmmoDialogView.
	/// </summary>
	void ShowAmmoDialog(){
		this.iM.ww2t.game.vM.ShowAmmoAndTargetTypeDialog ("Change Ammo & Target Type", new string[] {
			"OK",
			"Cancel"
		}, new ViewManager.DialogCallbackDelegate[] {
			new ViewManager.DialogCallbackDelegate(this.CommitAmmoChange),
			new ViewManager.DialogCallbackDelegate(this.iM.ww2t.game.vM.CancelDialog)
		});
	}

	void CommitAmmoChange(int id){
		// Both values are read from the dialog view before CancelDialog runs, so the command
		// carries the values the view held when OK was pressed.
		int ammo = this.iM.ww2t.game.vM.changeAmmoDialogView.ammo;
		int targetType = this.iM.ww2t.game.vM.changeAmmoDialogView.targetType;
		this.iM.ww2t.game.vM.CancelDialog (0);
		// The ammo and target type integers are sent as strings, in that order.
		this.iM.ww2t.Do (this.iM.ww2t.guiActor, "ChangeAmmo", new string[] {
			ammo.ToString (),
			targetType.ToString ()
		});
	}

	/// <summary>
	/// The name typed into the view's nameInput is collected by CommitNameUnit when OK is pressed.
	/// </summary>
	void ShowNameUnitDialog(){
		this.iM.ww2t.game.vM.ShowNameUnitDialog ("Name unit", new string[] {
			"OK",
			"Cancel"
		}, new ViewManager.DialogCallbackDelegate[] {
			new ViewManager.DialogCallbackDelegate(this.CommitNameUnit),
			new ViewManager.DialogCallbackDelegate(this.iM.ww2t.game.vM.CancelDialog)
		});
	}

	void CommitNameUnit(int id){
		// Read before CancelDialog, so the text typed at confirmation is what gets sent.
		string text = this.iM.ww2t.game.vM.nameUnitDialogView.nameInput.text;
		this.iM.ww2t.game.vM.CancelDialog (0);
		// Leading and trailing whitespace is trimmed, then each remaining space character is
		// replaced. Example: "  First Squad " becomes "First", the replacement character, "Squad".
		// Two inner spaces become two replacement characters. Tabs inside the name are left as
		// they are, and an all-space entry is sent as an empty string.
		text = text.Trim ().Replace (' ', NameUnitRule.SPACE_REPLACEMENT_CHAR);
		this.iM.ww2t.Do (this.iM.ww2t.guiActor, "NameUnit", new string[] { text });
	}
}
