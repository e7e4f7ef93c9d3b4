/*
 * Lets the attacker mop up a building with more than one location. The selected units must be
 * onboard, unpinned, in good order MMCs that have not prep or bounding fired, all in one building
 * that has not been mopped up yet. Test gathers the building's defender units and refuses if any
 * is neither concealed nor broken. It also collects ground-level locations the defender controls,
 * each of which must be within 2 hexes of every MMC. The command makes the MMCs TI and reveals
 * Dummies. It turns hidden units concealed, and if no concealed or hidden unit remains it kills
 * the broken enemies and gives control to the attacker. In every case the building is recorded as
 * mopped up.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MopUpRule : AbstractPhaseRule
{

	private List<MMC> mmcs;
	private Building building;
	private List<Location> uncontrolledGroundLevelLocations;
	private List<Unit> enemyUnits;

	public MopUpRule(Phase phase_)
		: base(phase_)
	{
		this.priority = 180;
	}

	public override void IsInitialized()
	{
		base.IsInitialized();
	}

	public override bool Test_UI(string actor)
	{
		bool result = this.Test(actor);
		if (result)
		{
			this.vM.Display("EnableButton", "Mop Up\nBuilding");
			this.tooltip = "Mop Up building, becomes TI";
		}
		else
		{
			this.vM.Display("DisableButton", "Mop Up\nBuilding");
		}

		return result;
	}

	public override bool Test(string actor)
	{
		this.canDo = base.Test(actor);

		// Only the attacker may mop up.
		if (this.canDo && actor != ww2t.scenario.attacker)
		{
			this.tooltip = Tooltip.TOOLTIP_MOPUP_ACTOR;
			this.canDo = false;
		}

		if (this.canDo && this.ww2t.selection.GetUnits(actor, actor).Count == 0)
		{
			this.tooltip = Tooltip.TOOLTIP_MOPUP_SELECT;
			this.canDo = false;
		}

		if (this.canDo)
		{
			this.mmcs = new List<MMC>();
			this.building = null;
			foreach (Unit unit in this.ww2t.selection.GetUnits(actor, actor))
			{
				if (unit.IsOffboard())
				{
					this.tooltip = Tooltip.TOOLTIP_MOPUP_OFFBOARD;
					this.canDo = false;
					break;
				}

				if (unit.isPinned)
				{
					this.tooltip = Tooltip.TOOLTIP_MOPUP_PINNED;
					this.canDo = false;
					break;
				}

				if (!unit.IsInGoodOrder())
				{
					this.tooltip = Tooltip.TOOLTIP_MOPUP_GOOD_ORDER;
					this.canDo = false;
					break;
				}

				if (unit.hasPrepFired || unit.isBoundingFire)
				{
					this.tooltip = Tooltip.TOOLTIP_MOPUP_FIRE;
					this.canDo = false;
					break;
				}

				if (!unit.Is(typeof(MMC)))
				{
					this.tooltip = Tooltip.TOOLTIP_MOPUP_MMC;
					this.canDo = false;
					break;
				}

				if (!unit.location.terrain.Is(typeof(Building)))
				{
					this.tooltip = Tooltip.TOOLTIP_MOPUP_NOT_IN_BUILDING;
					this.canDo = false;
					break;
				}

				this.mmcs.Add((MMC)unit);

				// The cast depends on the Building check just above.
				Building b = (Building)unit.location.terrain;
				if (this.building == null)
				{
					this.building = b;
				}
				else if (this.building != b)
				{
					this.tooltip = Tooltip.TOOLTIP_MOPUP_SAME_BUILDING;
					this.canDo = false;
					break;
				}
			}
		}

		// building is set because at least one unit passed the loop; a building with a single
		// location is refused.
		if (this.canDo && this.building.locations.Count == 1)
		{
			this.tooltip = Tooltip.TOOLTIP_MOPUP_MULTI_LOC_BUILDING;
			this.canDo = false;
		}

		if (this.canDo && this.ww2t.scenario.buildingsMoppedUp.Contains(this.building.id))
		{
			this.tooltip = Tooltip.TOOLTIP_MOPUP_BUILDING_ALREADY;
			this.canDo = false;
		}

		if (this.canDo)
		{
			this.uncontrolledGroundLevelLocations = new List<Location>();
			this.enemyUnits = new List<Unit>();
			foreach (Location l in this.building.locations)
			{
				// Any defender unit that is neither concealed nor broken blocks the mop-up; the
				// concealed or broken ones are kept for the command.
				if (l.ContainsEnemyUnit(ww2t.scenario.defender))
				{
					foreach (Unit u in l.GetUnits(ww2t.scenario.defender))
					{
						if (!u.IsConcealed() && !u.isBroken)
						{
							this.tooltip = Tooltip.TOOLTIP_MOPUP_ENEMY_UNIT;
							this.canDo = false;
							break;
						}

						this.enemyUnits.Add(u);
					}

					if (!this.canDo)
					{
						break;
					}
				}

				// Collects ground-level locations that the defender controls.
				if (l.IsOnGroundLevel() && l.IsControlledBy(ww2t.scenario.defender))
				{
					this.uncontrolledGroundLevelLocations.Add(l);
				}
			}
		}

		if (this.canDo)
		{
			foreach (MMC mmc in this.mmcs)
			{
				bool isClose = true;
				foreach (Location c in this.uncontrolledGroundLevelLocations)
				{
					// Every MMC must be within 2 hexes of every collected location; an MMC 3 hexes
					// from any one of them fails, and an empty list always passes.
					if (mmc.location.hex.DistanceFrom(c.hex) > 2)
					{
						isClose = false;
						break;
					}
				}

				if (!isClose)
				{
					this.tooltip = Tooltip.TOOLTIP_MOPUP_DISTANCE;
					this.canDo = false;
					break;
				}
			}
		}

		return this.canDo;
	}

	public bool Command_MopUp(string actor)
	{
		bool result = this.Test(actor);
		if (result)
		{

			foreach (MMC m in this.mmcs)
			{
				m.TI();
				m.Refresh();
			}

			// dealtWith is set by any concealed or hidden enemy, and it keeps control away from
			// the attacker.
			bool dealtWith = false;
			List<Unit> doNotRemove = new List<Unit>();
			foreach (Unit unit in this.enemyUnits)
			{
				if (unit.Is(typeof(Dummy)))
				{
					unit.Unconceal();
					this.vM.Log("Removed Dummy Unit # " + unit.id);
				}
				else if (unit.IsConcealed())
				{
					dealtWith = true;
				}
				else if (unit.IsHidden())
				{
					unit.Unhide();
					unit.Conceal();
					unit.Refresh();
					dealtWith = true;
					this.vM.Log("Hidden Unit # " + unit.id + " now concealed");
				}
				else if (unit.isBroken)
				{
					doNotRemove.Add(unit);
				}
			}

			// mmcs is non-empty here, since Test refuses an empty selection.
			ViewEvent vE = new ViewEvent(mmcs[0].location);
			vE.AddLine();
			vE.AddValue("Mop Up building");
			vE.AddValue(ww2t.scenario.GetNationalityBySide(ww2t.scenario.attacker), Color.blue);
			vE.AddLine();

			if (!dealtWith)
			{
				//Remove broken enemy Units
				foreach (Unit unit in doNotRemove)
				{
					// Units gathered in doNotRemove are broken, visible enemies, and they are
					// killed only when no concealed or hidden enemy was found.
					unit.KillInAction();
					this.vM.Log("Removed broken enemy Unit # " + unit.id);
				}

				this.building.SetControl(ww2t.scenario.attacker);
				vE.AddValue("Building # " + building.id + " under control");
			}
			else
			{
				vE.AddValue("Still concealed enemy Units remaining");
			}

			this.ww2t.game.vM.Display("ShowEvent", vE);

			// The building is recorded even when concealed enemies remain, so Test refuses a
			// second mop-up of it.
			this.ww2t.scenario.buildingsMoppedUp.Add(building.id);
			phase.Test_UI(ww2t.guiActor);
		}
		else
		{
			this.Log();
		}

		return result;
	}

	public bool Command_AskCanMopUp(string actor, string item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
