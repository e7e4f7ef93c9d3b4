/*
 * Moves a stack of selected attacker units into the one selected location. Test checks the
 * selection and that the location can be entered. It then vets every unit on origin, adjacency or
 * crest rules, entrenchment, status flags and movement cost, and records location, originLocation
 * and advancingUnits. Command_Advance runs Test again, then moves each unit through a moving stack
 * and updates crest and entrenchment state. It exhausts units whose advance counts as going CX and
 * then handles an exit offboard or the unmasking of dummies. Finally it checks concealment loss in
 * open ground and raises the moving-target event.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdvanceRule : AbstractPhaseRule
{
	/// <summary>
	/// Largest mfCostWouldBe seen; it is reset to zero at the start of both Test and
	/// Command_Advance.
	/// </summary>
	public float				highestMFCost;
	
	/// <summary>
	/// The target location, the single origin of all advancing units, and the units that passed
	/// every check; all are set by Test and read by Command_Advance.
	/// </summary>
	private Location			location;
	private Location			originLocation;
	private List<Unit>			advancingUnits;

	public AdvanceRule(Phase phase_) : base(phase_)
	{
		priority = 110;
	}
	
	override public void IsInitialized()
	{
		base.IsInitialized();
	}

	override public bool Test_UI(string actor)
	{
		bool can = Test(actor);

		if (can)
		{
			vM.Display("EnableButton", new object[] {"Advance"});
			tooltip = "Advance Unit (even into enemy Location)";
		}
		else
		{
			vM.Display("DisableButton", new object[] {"Advance"});
		}

		return can;
	}

	override public bool Test(string actor)
	{
		canDo = base.Test(actor);

		// This check is not guarded by canDo, so for a non-attacker it replaces whatever tooltip
		// the base checks set.
		if (actor != ww2t.scenario.attacker)
		{
			tooltip = Tooltip.TOOLTIP_ACTIVE_PLAYER;
			canDo = false;
		}

		// Because && binds tighter than ||, a selection with other than one location is refused,
		// and this tooltip is set, even when an earlier check already failed.
		if (canDo && ww2t.selection.GetUnits(actor, actor).Count == 0 ||
		    ww2t.selection.GetLocations(actor).Count != 1)
		{
			tooltip = Tooltip.TOOLTIP_ADVANCE_SELECT_HEX_AND_STACK;
			canDo = false;
		}

		if (canDo)
	    {
	  		location = ww2t.selection.GetLocations(actor)[0];
			
			if (!location.CanUnitMoveInto())
			{
				tooltip = Tooltip.TOOLTIP_MOVEMENT_NON_ENTERABLE_LOC;
				canDo = false;
			}
		}

		if (canDo)
		{
			highestMFCost = 0f;
			originLocation = null;
			advancingUnits = new List<Unit>();
			StackingLimit limit = location.GetStackingLimit(actor);
			limit.ResetSimulation();
			
			foreach (Unit unit in ww2t.selection.GetUnits(actor, actor))
			{
				if (unit.IsOffboard() && !unit.IsSetupTurn())
				{
					tooltip = Tooltip.TOOLTIP_MOVEMENT_OFFBOARD;
					canDo = false;
					break;
				}
				
				// The first unit fixes the origin, and every later unit must stand in that same
				// location.
				if (originLocation == null)
				{
					originLocation = unit.location;
				}
				else if (originLocation != unit.location)
				{
					tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_UNITS_FROM_ONE_LOCATION;
					canDo = false;
					break;
				}
			
				// A unit with no crest move declared and no crest status must advance to an
				// adjacent location. A unit with a declared crest move skips this and the crest
				// and entrenchment checks.
				if (!unit.hasDeclaredCrestMove &&
				    !unit.hasCrestStatus &&
				    !originLocation.IsADJACENT(location))
				{
					tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_LOC_ADJACENT;
					canDo = false;
					break;
				}
				else if (unit.hasCrestStatus)
				{
					// A unit with crest status may only stay in place or cross into an adjacent
					// location through one of its crest hexsides.
					bool nextToCrest = false;
					if (originLocation.IsADJACENT(location))
					{
						HexSide hexSide = Map.GetHexSideTowardsAdjacentHex(originLocation.hex, location.hex);
						if (hexSide != null && unit.IsCrestHexSide(hexSide))
							nextToCrest = true;
					}
					else if (originLocation == location)
					{
						nextToCrest = true;
					}
					
					if (!nextToCrest)
					{
						tooltip = Tooltip.TOOLTIP_CREST_OUT;
						canDo = false;
						break;
					}
				}
				else if (unit.isEntrenched &&
				         originLocation != location)
				{
					tooltip = Tooltip.TOOLTIP_ENTRENCH_OUT;
					canDo = false;
					break;
				}
				
				if (unit.hasAdvanced)
				{
					tooltip = Tooltip.TOOLTIP_ADVANCE_UNIT_ALREADY_ADVANCED;
					canDo = false;
					break;
				}
				
				if (unit.isPinned)
				{
					tooltip = Tooltip.TOOLTIP_ADVANCE_UNIT_PINNED;
					canDo = false;
					break;
				}
				
				if (unit.isBroken)
				{
					tooltip = Tooltip.TOOLTIP_ADVANCE_UNIT_BROKEN;
					canDo = false;
					break;
				}
				
				if (unit.isInMelee)
				{
					tooltip = Tooltip.TOOLTIP_ADVANCE_UNIT_MELEE;
					canDo = false;
					break;
				}
				
			    if (unit.isTemporarilyImmobilized)
			    {
				    tooltip = Tooltip.TOOLTIP_ADVANCE_UNIT_TI;
				    canDo = false;
				    break;
			    }

				// Keeps a running maximum, so each unit is measured against the costliest unit so
				// far. For example, with costs 2 and then 3 and MF 4, the second unit is checked
				// at 3.
				highestMFCost = Mathf.Max(unit.mfCostWouldBe, highestMFCost);

				bool canAdvanceCX = false;
				
				// A cost above MF refuses the advance. A cost of 4 or more, or one equal to MF,
				// means the advance exhausts the unit. For example, cost 3 with MF 3 counts as CX,
				// and cost 3 with MF 4 does not.
				if (highestMFCost > unit.GetMFWithWouldBeBonuses())
				{
					tooltip = Tooltip.TOOLTIP_ADVANCE_MF;
					canDo = false;
					break;
				}
				else if (highestMFCost >= 4 || highestMFCost == unit.GetMFWithWouldBeBonuses())	// Unit went CX
				{
					canAdvanceCX = true;
				}
				
				// A unit that is already exhausted cannot take an advance that would exhaust it
				// again.
				if (canAdvanceCX && unit.isExhausted)
				{
					tooltip = Tooltip.TOOLTIP_ADVANCE_UNIT_CX;
					canDo = false;
					break;
				}

				advancingUnits.Add(unit);
			}

			if (canDo && advancingUnits.Count == 0)
			{
				tooltip = Tooltip.TOOLTIP_ADVANCE_SELECT_MOVEABLE_UNIT;
				canDo = false;
			}

		}
		
		return canDo;
	}

	public bool Command_Advance(string actor)
	{
	    bool can = Test(actor);

	    if (can)
	    {
	  		// Resets the maximum so it is rebuilt below from the moving stack's own units.
	  		highestMFCost = 0f;
			
			MovingStackQuery query = ww2t.scenario.QueryMovingStack(advancingUnits);
			MovingStack movingStack = ww2t.scenario.GetMovingStack(
											query,
											advancingUnits,
											originLocation);

            bool offboardMove = false;
            // Counts as an offboard exit only when the unit moves from an onboard hex to an
            // offboard hex.
            if (!originLocation.hex.IsOffboard() && location.hex.IsOffboard())
                offboardMove = true;
            
    	    foreach (Unit unit in movingStack.GetUnits())
            {
                bool goesIntoCrestPosition = false;
                bool defendsCrestPosition = false;
                bool needToEntrench = false;
                bool needToUnEntrench = false;

                if (unit.hasDeclaredCrestMove)
                {  
                    // With a declared crest move, the unit takes the crest position if it stays in
                    // place or uses the declared hexside; otherwise the declaration is withdrawn.
                    if (unit.declaredCrestMoveHexSide == Map.GetHexSideTowardsAdjacentHex(location.hex, unit.location.hex) ||
                        unit.location == location)
                    {
                        goesIntoCrestPosition = true;
                    }
                    else
                    {
                        unit.UndeclareCrestMove();	    
                    }
                }
                else if (unit.hasCrestStatus)
                {
                    // A unit with crest status that stays, or crosses one of its crest hexsides,
                    // gives up its crest position after the move.
                    if (originLocation.IsADJACENT(location))
                    {
			            HexSide hexSide = Map.GetHexSideTowardsAdjacentHex(originLocation.hex, location.hex);
			            if (hexSide != null && unit.IsCrestHexSide(hexSide))
				            defendsCrestPosition = true;
                    }
                    else if (originLocation == location)
                    {
                        defendsCrestPosition = true;
                    }
                }
                else if (unit.hasDeclaredEntrenchMove)
                {
                    // A declared entrenchment holds when the unit stays in place or goes from a
                    // trench into a trench; otherwise the declaration is withdrawn.
                    if (unit.location == location)
                    {
                        needToEntrench = true;
                    }
	                else if (unit.isEntrenched &&
			                 unit.location != location &&
			                 location.HasEntrenchment() &&
			                 location.GetEntrenchment().Is(typeof(Trench)) &&
			                 unit.location.GetEntrenchment().Is(typeof(Trench)))
	                {
		                needToEntrench = true;
	                }
                    else
                    {
                        unit.UndeclareEntrenchmentMove();
                    }
                }
                else if (unit.isEntrenched && originLocation == location)
                {
                    needToUnEntrench = true; 
                }

				float mfCost = unit.mfCostWouldBe;

				unit.hasAdvanced = true;
				
				bool canAdvanceCX = false;
				
				// Applies the same CX test as Test, but per unit, with its own cost instead of the
				// running maximum.
				if (mfCost >= 4 || mfCost == unit.GetMFWithWouldBeBonuses())	// Unit went CX
				{
					canAdvanceCX = true;
				}
				
				if (canAdvanceCX)
				{
					unit.Exhaust();
				}

                // The move is made after exhaustion and before any crest or entrenchment change.
                unit.Move(mfCost, location);

                if (goesIntoCrestPosition)
                    unit.GoIntoCrestPosition();
                else if (defendsCrestPosition)
                    unit.GiveUpCrestPosition();
                
                if (needToEntrench)
                    unit.Entrench();
                else if (needToUnEntrench)
                    unit.UnEntrench();

                if (offboardMove)
                    unit.RemoveFromPlayDueToOffboardMove();

                highestMFCost = Mathf.Max(mfCost, highestMFCost);
            }

   		 	// The stack advances at the highest per-unit cost and is then synced with its units.
   		 	movingStack.Advance(location, highestMFCost);
            movingStack.SyncUnits(movingStack.GetUnits());

            if (offboardMove)
            {			
                MovementRule.ShowMovedOffboardEvent(ww2t, actor, originLocation, location);
            }
            else
            {
                // Move unmasking
                bool unmasking = false;
                
                // Any defender Dummy in the target location is unconcealed, and a single removal
                // event is shown afterwards.
                foreach (Unit counter in location.GetUnits(ww2t.scenario.defender))
			    {
                    if (counter.Is(typeof(Dummy)))
                    {
                        counter.Unconceal();
                        unmasking = true;
                    }
                }
                
                if (unmasking)
                    MovementRule.ShowDummyStackRemovedEvent(ww2t, ww2t.scenario.defender, location);
            }
            
            // Observed Move in open ground
            if (location.hex.IsOpenGroundForMovement())
            {
                ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);
                concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(movingStack.GetUnits(), true, true, false);
                concealmentCheck.RequestRevealEvent(movingStack.GetUnits(), actor, ww2t.scenario.GetOtherSide(actor));
                movingStack.SyncUnits(movingStack.GetUnits());
            }
            
            WW2TAcquireMovingTargetEvent.TestAndRaiseEvent(ww2t, movingStack, ww2t.scenario.defender, ww2t.scenario.attacker, false);

			ww2t.inspection.Refresh();
			ww2t.selection.DeselectAllLocations(actor);
			
			// Refreshes the phase buttons for the local GUI player.
			phase.Test_UI(ww2t.guiActor);
		}
	    else
	    {
            Log();
         }
	    
	    return can;
	}
	
	public bool Command_AskCanAdvance(string actor, string item)
	{
	    ShowTooltip(actor, item);
	    return true;
	}
}
