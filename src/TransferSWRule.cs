/*
 * Moves one selected weapon between two selected infantry units in the same location. Test builds
 * transferingInfantries and transferedWeapons from the selection. Command_TransferSW runs Test
 * again, then hands each listed weapon to the infantry that does not already hold it.
 */
using System;
using System.Collections.Generic;

public class TransferSWRule : AbstractPhaseRule
{
	private List<Weapon> transferedWeapons;
	private List<Infantry> transferingInfantries;

	public TransferSWRule(Phase phase_) : base(phase_)
	{
		this.priority = 180;
	}

	override public void IsInitialized ()
	{
		base.IsInitialized();
	}

	override public bool Test_UI (string actor)
	{
		bool canDo = Test(actor);
		if (canDo) {
			vM.Display ("EnableButton", "Transfer\n Weapon");
			this.tooltip = "Transfer Weapon between the units";
		}
		else
		{
			vM.Display ("DisableButton", "Transfer\n Weapon");
		}
		return canDo;
	}
	
	override public bool Test (string actor)
	{
		this.canDo = base.Test(actor);	
		
		if (this.canDo && this.ww2t.selection.GetPlayerCounters(actor,actor).Count == 0) {
			this.tooltip = Tooltip.TOOLTIP_TRANSFER_SW_SELECT;
			this.canDo = false;
		}
		
		if (canDo) {
			List<PlayerCounter> pcs = ww2t.selection.GetPlayerCounters(actor,actor);
			this.transferedWeapons = new List<Weapon>();
			this.transferingInfantries = new List<Infantry>();
			Location location = null;
			// Counters that are neither offboard nor infantry, such as the selected weapons
			// themselves, pass through this loop unchanged. A weapon is counted only when a
			// selected infantry holds it.
			foreach (PlayerCounter pc in pcs) {
				if (pc.IsOffboard()) {
					this.tooltip = Tooltip.TOOLTIP_OFFBOARD;
					this.canDo = false;
					break;
				} else if (pc.Is(typeof(Infantry))) {
					Infantry infantry = (Infantry) pc;
					if (!infantry.IsInGoodOrder() || infantry.isPinned) {
						this.tooltip = Tooltip.TOOLTIP_TRANSFER_SW_GOOD_ORDER;
						this.canDo = false;
						break;
					} else {
						this.transferingInfantries.Add(infantry);
						if (location == null) {
							location = infantry.location;
						} else if (location != infantry.location) {
							this.tooltip = Tooltip.TOOLTIP_TRANSFER_SW_SAME_LOCATION;
							this.canDo = false;
							break;
						}
						foreach (Weapon weapon in infantry.weapons) {
							if (pcs.Contains(weapon)) {
								this.transferedWeapons.Add(weapon);
							}
						}
					}
				}
			}
			if (canDo) {
				// Exactly two infantry and one held weapon are required. For example, two squads
				// plus a weapon held by one of them passes, while three squads fail.
				if (transferingInfantries.Count != 2 || transferedWeapons.Count != 1) {
					this.tooltip = Tooltip.TOOLTIP_TRANSFER_SW_TWO_UNITS;
					this.canDo = false;
				}
			}
		}	
		
		return canDo ? canDo : false;
	}

	public bool Command_TransferSW(String actor)
	{
		bool canDo = Test(actor);
		if (canDo) {
			foreach (Weapon w in transferedWeapons) {
				// The break stops at the first infantry that lacks the weapon, which is the one
				// not holding it, so the weapon moves exactly once.
				foreach (Infantry i in transferingInfantries) {
					if (!i.weapons.Contains(w)) {
						w.TransferFromInfantryToInfantry(i);
						break;
					}
				}
			}
			vM.Log ("Weapon has been transfered");
			phase.Test_UI (ww2t.guiActor);
		}
		else
		{
			Log();
		}
		return canDo;
	}
	
	public bool Command_AskCanTransferSW(String actor, String item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
