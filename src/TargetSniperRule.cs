/*
 * Resolves the sniper attack carried by a sniper event. Command_TargetSniper rolls a direction and
 * distance from the owning sniper's hex. If the landing hex holds no enemy units, it searches
 * outward for the nearest hex holding enemy units or a sniper, then moves the sniper there. It
 * then picks a location and a target at random and applies a kill or break on a dice result of 1,
 * or a wound or pin on any other result. Afterwards broken infantry go to DM, a follow-up sniper
 * check may be queued, and the event is freed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TargetSniperRule : AbstractPhaseRule
{
	/// <summary>
	/// Typed view of the event passed to the constructor. The command reads againstSide, bySide, dr
	/// and previousActor from it.
	/// </summary>
	private WW2TSniperEvent sniperEvent;

	public TargetSniperRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
	{		
		this.priority = 160;
		this.ww2tEvent = ww2tEvent_;
		this.sniperEvent = (WW2TSniperEvent) this.ww2tEvent;
	}

	override public void IsInitialized ()
	{
		base.IsInitialized();
	}

	override public bool Test_UI (string actor)
	{
		bool canDo = Test(actor);
		if (canDo) {
			vM.Display ("EnableButton", "Target Sniper");
			this .tooltip = "Target Sniper";
		}
		else
		{
			vM.Display ("DisableButton", "Target Sniper");
		}
		return canDo;
	}
	
	override public bool Test (string actor)
	{
		this.canDo = base.Test(actor);	
	
		return this.canDo;		
	}
	
	public bool Command_TargetSniper(String actor)
	{
		bool canDo = Test(actor);
		if (canDo) {
			Sniper owningSniper = ww2t.scenario.GetSniper (actor);

			// roll direction and distance
			DiceRoll diceRoll = ww2t.dice.Roll (2, 1, 6);
			// The first result, minus one, indexes HexCubeCoord.CUBE_DIRECTIONS. The second result
			// is the distance in hexes.
			int directionIdx = diceRoll.result [0] - 1;
			int distance = diceRoll.result [1];

			int movedDistance = 0;
			Hex movedHex = null;
			// Counts the distance down from the rolled value until the target coordinate exists on
			// the map. For example, a 5 that lands off the map is retried at 4, then 3, and so on.
			// Setting distance to 0 ends the loop at the first hit.
			for (; distance>0; distance--) {
				HexCubeCoord delta = HexCubeCoord.SCALE (HexCubeCoord.CUBE_DIRECTIONS [directionIdx], distance);
				movedHex = ww2t.map.GetHexByCubeCoord (HexCubeCoord.ADD (owningSniper.hex.cubeCoord, delta));
				if (movedHex != null) {
					movedDistance = distance;
					distance = 0;
				}
			}

			// If every step falls off the map, the sniper stays in its own hex and the logged
			// distance is 0.
			if (movedHex == null) {
				movedHex = owningSniper.hex;
			}

			vM.Log ("Sniper moved " + movedDistance + " hexes in direction " + (directionIdx + 1) + " according to Target Hex DR to " + movedHex.x + "," + movedHex.y);

			if (movedHex.GetUnits (sniperEvent.againstSide).Count == 0) {
				vM.Log ("Target Hex is void of enemy Units, search for closest enemy occupied Hex");
				Hex newlyFoundHex = DetermineClosestHexWithEligibleEnemyUnitOrSniper (movedHex, sniperEvent.againstSide);
				if (newlyFoundHex == null) {
					vM.Log ("No enemy on map or Sniper not moving. Sniper cannot find target");
				} else {
					movedHex = newlyFoundHex;
					vM.Log ("Sniper moved to Hex " + movedHex.x + "," + movedHex.y);
				}
			}

			// The sniper is placed at movedHex even when the search finds nothing.
			owningSniper.SetLocation (movedHex.GetLocation ());
				
			bool secondChanceSniperCheck = false;
			
			// Unlike the earlier emptiness test, this one also counts the enemy sniper, so a hex
			// holding only that sniper is still attacked.
			if (movedHex.GetUnitsOrSnipers (sniperEvent.againstSide).Count > 0) {
				// only then execute the attack
				ViewEvent viewEvent = new ViewEvent(owningSniper.location);
				viewEvent.AddLine();
				viewEvent.AddValue("Sniper Attack Result", Color.red);
				viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(owningSniper.owner), Color.blue);
				viewEvent.AddLine();


				// determine locations in hex
				List<PlayerCounter> alternativeTargetsInHex = movedHex.GetUnitsOrSnipers (sniperEvent.againstSide);
				// Collects the distinct locations in the hex that hold targets and picks one with
				// a roll across their count. For example, with 2 locations a roll of 2 selects
				// index 1.
				List<Location> targetLocationsInHex = new List<Location> ();
				foreach (PlayerCounter pc in alternativeTargetsInHex) {
					if (!targetLocationsInHex.Contains(pc.location)) {
						targetLocationsInHex.Add(pc.location);
					}
				}
				Location usedLoc = targetLocationsInHex[ww2t.dice.Roll (1, 1, targetLocationsInHex.Count).sum - 1];
				List<PlayerCounter> usedTargets = movedHex.GetUnitsAsPlayerCounters(sniperEvent.againstSide, usedLoc);
				Sniper enemySniper = ww2t.scenario.GetSniper(sniperEvent.againstSide);
				// The enemy sniper joins the candidates when it is on board in the same hex
				// (matched by hex, not by location) and is not already listed.
				if (!enemySniper.IsOffboard() && enemySniper.hex == usedLoc.hex && !usedTargets.Contains(enemySniper)) {
					usedTargets.Add(enemySniper);
				}
				PlayerCounter selectedTargetAtLoc = usedTargets [ww2t.dice.Roll (1, 1, usedTargets.Count).sum - 1];

				// deal with MMC and SMC
				if (sniperEvent.dr == 1) {
					if (selectedTargetAtLoc.Is (typeof(SMC))) {
						SMC selectedSMC = (SMC)selectedTargetAtLoc;
						selectedSMC.KillInAction ();
						usedTargets.Remove (selectedSMC);
						viewEvent.AddValue ("SMC #" + selectedSMC.id + " Killed In Action");
					} else if (selectedTargetAtLoc.Is (typeof(Sniper))) {
						enemySniper.KillInAction ();
						viewEvent.AddValue ("Enemy Sniper Killed In Action, SAN -1");
					} else if (selectedTargetAtLoc.Is (typeof(MMC))) {
						MMC selectedMMC = (MMC)selectedTargetAtLoc;
						if (selectedMMC.isBroken) {
							// When casualty reduction returns a replacement unit, that unit takes
							// the MMC's place in usedTargets, so the DM and melee steps below see
							// the survivor.
							Unit correspondingUnit = selectedMMC.CasualtyReduction (false);
							if (correspondingUnit != null) {
								usedTargets.Add (correspondingUnit);
								usedTargets.Remove (selectedMMC);
							}
							viewEvent.AddValue ("MMC #" + selectedMMC.id + " suffers CR");
						} else {
							selectedMMC.Break ();
							viewEvent.AddValue ("MMC #" + selectedMMC.id + " broken");
						}
					} else if (selectedTargetAtLoc.Is (typeof(Dummy))) {
						Dummy selectedDummy = (Dummy)selectedTargetAtLoc;
						selectedDummy.KillInAction ();
						usedTargets.Remove (selectedDummy);
						viewEvent.AddValue ("Dummy #" + selectedDummy.id + " removed");
					}
				} else {
					if (selectedTargetAtLoc.Is (typeof(SMC))) {
						SMC selectedSMC = (SMC)selectedTargetAtLoc;
						selectedSMC.Wound ();
						if (!selectedSMC.IsInPlay()) {
							usedTargets.Remove (selectedSMC);
						}
						viewEvent.AddValue ("SMC #" + selectedSMC.id + " wounded");
					} else if (selectedTargetAtLoc.Is (typeof(Sniper))) {
						enemySniper.Pin ();
						viewEvent.AddValue ("Enemy Sniper pinned for remainder of Player Turn");
					} else if (selectedTargetAtLoc.Is (typeof(MMC))) {
						MMC selectedMMC = (MMC)selectedTargetAtLoc;
						selectedMMC.Pin ();
						viewEvent.AddValue ("MMC #" + selectedMMC.id + " pinned");
					} else if (selectedTargetAtLoc.Is (typeof(Dummy))) {
						Dummy selectedDummy = (Dummy)selectedTargetAtLoc;
						selectedDummy.KillInAction ();
						usedTargets.Remove (selectedDummy);
						viewEvent.AddValue ("All Dummy units removed");
					}
				}

				if (!selectedTargetAtLoc.isRemoved && selectedTargetAtLoc.Is(typeof(Unit))) {
					List<Unit> units = new List<Unit>();
					units.Add((Unit) selectedTargetAtLoc);
					ConcealmentCheck checker = new ConcealmentCheck(ww2t);
					checker.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(units, false, false, false);
				}


				selectedTargetAtLoc.Refresh ();
				viewEvent.AddLine();
				viewEvent.AddValue("All broken Units become DM");
				// Covers every remaining target at the chosen location. Broken infantry not yet in
				// desperation morale become DM. Infantry that is in good order, unpinned, not
				// immobilized, and has neither moved nor fired marks the location for a second
				// sniper check. Leftover dummies are removed.
				foreach (PlayerCounter pc in usedTargets) {
					if (pc.Is(typeof(Infantry))) {
						Infantry infantry = (Infantry) pc;
						if (infantry.isBroken && !infantry.isDesperationMorale) {
							infantry.DM();
						} else if (!infantry.isTemporarilyImmobilized && !infantry.isPinned && infantry.IsInGoodOrder() && !infantry.hasMoved && !infantry.hasFired) {
							secondChanceSniperCheck = true;
						}
					} else if (pc.Is(typeof(Dummy))) {
						Dummy dummy = (Dummy) pc;
						dummy.KillInAction();
						vM.Log("Remaining Dummy #" + dummy.id + " removed");
					}
				}

				vM.Display("ShowEvent",viewEvent);
				// If no units of the attacked side remain at the location, the attacking side's
				// units there leave melee.
				if (usedLoc.GetUnits (sniperEvent.againstSide).Count == 0) {
					List<Unit> unitsAtLoc = usedLoc.GetUnits (sniperEvent.bySide);
					foreach (Unit unit in unitsAtLoc) {
						if (unit.isInMelee) {
							unit.isInMelee = false;
							unit.Refresh();
						}

					}
				}


				if (secondChanceSniperCheck) {
					// The follow-up check is blocking and is queued directly after this sniper
					// event.
					ww2t.scenario.QueueEventAfter (new WW2TSniperCheckEvent (WW2TEvent.BLOCKING, sniperEvent.againstSide, usedLoc, sniperEvent.previousActor), sniperEvent);
				} else {
					vM.Log("No enemy Unit available for Sniper Check");
				}

			} else {
				vM.Log ("New Target Hex " + movedHex.x + "," + movedHex.y + " is void of enemy Units.");
			}

			// The event is freed whether or not an attack took place.
			sniperEvent.Free();
		}
		else
		{
			Log();
		}
		return canDo;
	}

	private Hex DetermineClosestHexWithEligibleEnemyUnitOrSniper(Hex h, string otherSide) {
		// The search radius is the largest distance from h to a map edge along x or y. For
		// example, on a map 20 wide, a hex at x 5 gives dx 15.
		int dx = Mathf.Max (ww2t.map.dimX-h.x, h.x);
		int dy = Mathf.Max (ww2t.map.dimY-h.y, h.y);
		int correctingDistance = Mathf.Max (dx, dy);
		List<Hex> eligibleHexes = new List<Hex> ();
		// Rings are scanned outward. A hit pushes distance past the limit, so the outer loop stops
		// after finishing the current ring, and every qualifying hex on that ring is collected.
		for (int distance = 1; distance <= correctingDistance; distance++) {
			List<HexCubeCoord> ring = HexCubeCoord.RING (h.cubeCoord, distance);
			foreach (HexCubeCoord coord in ring) {
				Hex potentialTargetHex = ww2t.map.GetHexByCubeCoord (coord);
				if (potentialTargetHex != null && !potentialTargetHex.GetTerrain().Is(typeof(Offboard)) && potentialTargetHex.GetUnitsOrSnipers (otherSide).Count > 0) {
					eligibleHexes.Add(potentialTargetHex);
					distance = correctingDistance + 1;
				}
			}
		}

		if (eligibleHexes.Count == 0) {
			return null;
		}

		// Ties on the nearest ring are broken by a roll across the collected hexes. The method
		// returns null when no qualifying hex lies within the radius.
		return eligibleHexes[ww2t.dice.Roll (1, 1, eligibleHexes.Count).sum - 1];
	}

	public bool Command_AskCanTargetSniper(String actor, String item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
