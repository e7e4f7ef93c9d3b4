/*
 * Decides whether the selected demolition charge can be thrown into the selected location, and
 * queues the attack. Test runs a chain of checks, each skipped once canDo is false. Along the way
 * it fills phaseCase, location, movingStack, dc, throwingInfantry, elevationDelta and the capture,
 * CX and elite flags, which later checks and Command_ThrowDC read. Building and validating the
 * FireAttack and FireGroup comes last. The command runs Test again, copies the flags onto the
 * charge, and queues a non-blocking fire attack event at the front of the queue.
 */
using System;

public class ThrowDCRule : AbstractPhaseRule
{
	private FireAttack fireAttack;
	private FireGroup fireGroup;
	private DemolitionCharge dc;
	private Location location;
	private Infantry throwingInfantry;
	private bool dcOwnerIsCX;
	private bool dcOwnerIsElite;
	private bool dcIsCaptured;
	private int phaseCase;
	private float elevationDelta;
	private MovingStack movingStack;

	/// <summary>
	/// Phase codes set by Test. Any phase other than advancing fire, defensive fire or movement
	/// counts as prep fire, and movement maps to first fire.
	/// </summary>
	private static int PHASE_CASE_PREPFIRE = 0;
	private static int PHASE_CASE_ADVANCINGFIRE = 1;
	private static int PHASE_CASE_DEFENSIVEFIRE = 2;
	private static int PHASE_CASE_FIRSTFIRE = 3;

	public ThrowDCRule(Phase phase_, WW2TEvent ww2tEvent_ = null) : base(phase_)
	{
		this.priority = 160;
		this.ww2tEvent = ww2tEvent_;
	}

	override public void IsInitialized ()
	{
		base.IsInitialized();
	}

	override public bool Test_UI (string actor)
	{
		bool canDo = Test(actor);
		if (canDo) {
			vM.Display ("EnableButton", "Throw\nDemolition Charge");
			// The enabled tooltip describes the fire attack built in Test, which exists only when
			// Test passed.
			this.tooltip = fireAttack.GetFireAttackTooltip(fireGroup);
		}
		else
		{
			vM.Display ("DisableButton", "Throw\nDemolition Charge");
		}
		return canDo;
	}
	
	override public bool Test (string actor)
	{
		this.canDo = base.Test(actor);
		if (canDo) {
			this.phaseCase = PHASE_CASE_PREPFIRE;
			if (ww2t.scenarioPlayer.GetCurrentPhase () == ww2t.scenarioPlayer.advancingFirePhase) {
				this.phaseCase = PHASE_CASE_ADVANCINGFIRE;
			}  else if (ww2t.scenarioPlayer.GetCurrentPhase () == ww2t.scenarioPlayer.defensiveFirePhase) {
				this.phaseCase = PHASE_CASE_DEFENSIVEFIRE;
			} else if (ww2t.scenarioPlayer.GetCurrentPhase () == ww2t.scenarioPlayer.movementPhase) {
				this.phaseCase = PHASE_CASE_FIRSTFIRE;
			}
		}
		if (canDo) {
			// Because && binds tighter than ||, the attacker may throw in prep and advancing fire,
			// and the defender in defensive and first fire.
			if ((phaseCase == PHASE_CASE_PREPFIRE || phaseCase == PHASE_CASE_ADVANCINGFIRE) && actor != ww2t.scenario.attacker || (phaseCase == PHASE_CASE_FIRSTFIRE || phaseCase == PHASE_CASE_DEFENSIVEFIRE) && actor != ww2t.scenario.defender) {
				this.tooltip = Tooltip.TOOLTIP_THROW_DC_PHASE;
				this.canDo = false;
			}
		}
		
		if (canDo) {
			// Exactly one own counter and exactly one location must be selected. The location at
			// index 0 becomes the target.
			if (ww2t.selection.GetPlayerCounters(actor,actor).Count != 1 || ww2t.selection.GetLocations(actor).Count != 1) {
				this.tooltip = Tooltip.TOOLTIP_THROW_DC_SELECT_HEX_AND_LOCATION;
				this.canDo = false;
			}
		}
		
		if (canDo) {
			this.location = ww2t.selection.GetLocations(actor)[0];
			if (!this.location.CanUnitMoveInto()) {
				this.tooltip = Tooltip.TOOLTIP_MOVEMENT_NON_ENTERABLE_LOC;
				this.canDo = false;
			}
		}

		this.movingStack = null;		
		// In first fire, the target location must hold the last moving stack. That stack must
		// still be moving, have units left, and be on board.
		if (canDo && phaseCase == PHASE_CASE_FIRSTFIRE) {
			this.movingStack = ww2t.scenario.GetLastMovingStackAtLocation(this.location);
			if (movingStack == null || movingStack.hasMoveEnded) {
				this.tooltip = Tooltip.TOOLTIP_FIRST_FIRE_SELECT_LOC_2;
				this.canDo = false;
			} else if (movingStack.GetUnits().Count == 0) {
				this.tooltip = Tooltip.TOOLTIP_FIRST_FIRE_NO_UNITS_LEFT;
				this.canDo = false;
			}
			if (canDo && movingStack.IsOffboard()) {
				this.tooltip = Tooltip.TOOLTIP_FIRST_FIRE_OFFBOARD;
				this.canDo = false;
			}
		}

		if (canDo) {
			this.dc = null;
			// canDo is reset to false and is restored only when the single selected counter is a
			// demolition charge.
			this.canDo = false;
			this.fireGroup = new FireGroup(ww2t, ww2t.scenario.phaseName);
			
			PlayerCounter pc = ww2t.selection.GetPlayerCounters(actor,actor)[0];
			if (pc.Is (typeof(DemolitionCharge))) {
				this.dc = (DemolitionCharge)pc;
				this.canDo = true;
				if (!this.dc.isPossessed) {
					this.tooltip = Tooltip.TOOLTIP_PLACE_DC_UNPOSSESSED;
					this.canDo = false;
				} else if (this.dc.IsOffboard()) {
					this.tooltip = Tooltip.TOOLTIP_THROW_DC_OFFBOARD;
					this.canDo = false;
				}
			}
		}

		if (canDo) {
			this.throwingInfantry = dc.isPossessedByInfantry;
			if (!this.throwingInfantry.IsInGoodOrder()) {
				this.tooltip = Tooltip.TOOLTIP_ATTACKING_UNIT_NOT_IN_GOOD_ORDER;
				this.canDo = false;
			} else if (this.throwingInfantry.isPinned) {
				this.tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PINNED;
				this.canDo = false;
			} else {
				float distance = this.throwingInfantry.location.hex.DistanceFrom (this.location.hex);
				// The thrower must be in the target hex or adjacent to it.
				if (distance > 1f) {
					this.tooltip = Tooltip.TOOLTIP_PLACE_DC_ADJACENT;
					this.canDo = false;
				} else {
					// A positive delta means the thrower stands higher. For example, level 2
					// throwing to level 1 gives 1. A target one or more levels above the thrower
					// is refused.
					this.elevationDelta = this.throwingInfantry.location.level - this.location.level;
					if (this.elevationDelta <= -1f) {
						this.tooltip = Tooltip.TOOLTIP_THROW_DC_LEVEL;
						this.canDo = false;
					} else if (distance == 0f && this.throwingInfantry.location.terrain.Is(typeof(Building))) {
						if (this.elevationDelta == 1f && this.throwingInfantry.location.HasStairwellDown()) {
							// this is ok
						} else if (this.elevationDelta >= 1f && !this.throwingInfantry.location.hex.IsInteriorBuildingHex()) {
							// this is also ok
						} else {
							this.tooltip = Tooltip.TOOLTIP_THROW_DC_BUILDING;
							this.canDo = false;
						}
					}
				}
			}
		}
		if (canDo) {
			this.dcOwnerIsCX = false;
			if (this.throwingInfantry.isExhausted) {
				this.dcOwnerIsCX = true;
			}
			this.dcOwnerIsElite = false;
			if (this.throwingInfantry.Is(typeof(MMC))) {
				MMC throwingInfantryAsMMC = (MMC) this.throwingInfantry;
				if (throwingInfantryAsMMC.clazz == MMC.CLAZZ_ELITE) {
					this.dcOwnerIsElite = true;
				}
			}
			this.dcIsCaptured = false;
			if (this.throwingInfantry.nationality != this.dc.nationality) {
				this.dcIsCaptured = true;
			}

			// Each phase has its own fired flag, and prep fire also refuses a unit that is
			// bounding fire.
			if (phaseCase == PHASE_CASE_PREPFIRE) {
				if (this.throwingInfantry.hasPrepFired) {
					this.tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED;
					this.canDo = false;
				} else if (this.throwingInfantry.isBoundingFire) {
					this.tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_IS_BOUNDING;
					this.canDo = false;
				}
			} else if (phaseCase == PHASE_CASE_ADVANCINGFIRE) {
				if (this.throwingInfantry.hasPrepFired) {
					this.tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED;
					this.canDo = false;
				} 
			} else if (phaseCase == PHASE_CASE_DEFENSIVEFIRE) {
				if (this.throwingInfantry.hasFinalFired) {
					this.tooltip = Tooltip.TOOLTIP_FINAL_FIRE_DEFENDER_UNIT_HAS_FINAL_FIRED;
					this.canDo = false;
				}
			} else if (phaseCase == PHASE_CASE_FIRSTFIRE) {
					if (this.throwingInfantry.hasFirstFired) {
						this.tooltip = Tooltip.TOOLTIP_DEFENDER_UNIT_HAS_FIRST_FIRED;
						this.canDo = false;
					}
			}
		}

		if (canDo) {
			this.fireAttack = new FireAttack(ww2t, FireAttackType.ThrownDC);
			// The target units, the charge as a support weapon and the overall validity are
			// checked in turn. Each step can clear canDo and set tooltip through ref.
			fireAttack.SetupAttackedUnitsInDCLocation(actor,movingStack, location, ref canDo,ref tooltip) ;
		}
		
		if (canDo) {
			fireGroup.AddSupportWeapon (dc, ref canDo,ref tooltip, fireAttack);
		}
		
		if (canDo) {
			fireAttack.TestValidity (ref canDo,ref tooltip,fireGroup);
		}

		return this.canDo;		
	}
	
	public bool Command_ThrowDC(String actor)
	{
		bool canDo = Test(actor);
		if (canDo) {
			// The thrower is caught in its own attack unless it stands two or more levels above
			// the target. For example, an elevationDelta of 2 sets this to false.
			this.fireAttack.isThrowingDCAttackerAttackedAsWell = (this.elevationDelta <= 1f);
			this.dc.dcWasCaptured = this.dcIsCaptured;
			this.dc.ownerWasCX = this.dcOwnerIsCX;
			this.dc.ownerWasElite = this.dcOwnerIsElite;
			ww2t.scenario.QueueEventFirst (new WW2TFireAttackEvent(WW2TEvent.NON_BLOCKING, actor, fireAttack, fireGroup, ww2t.scenario.phaseName));
			// Testing the phase again refreshes the buttons now that the event is queued.
			phase.Test_UI (ww2t.guiActor);
		}
		else
		{
			Log();
		}
		return canDo;
	}
	
	public bool Command_AskCanThrowDC(String actor, String item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
