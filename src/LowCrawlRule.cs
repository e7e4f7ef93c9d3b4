/*
 * Handles a low crawl for a unit that must or can rout. Test accepts a selection made of the
 * unpinned routing unit plus any unbroken leaders in its location, and one target location. That
 * location must be adjacent, or the unit's own location if it has crest status, and it must be
 * enterable under the rout event's rules, affordable and reachable. The command makes broken
 * infantry shed support weapons and guns where needed, then queues a rout event. The rout event
 * goes after the first abandon-SW event created, or at the front if none was created.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class LowCrawlRule : AbstractPhaseRule
{

	public List<Unit> units;
	/// <summary>
	/// MF to charge for the crawl; Test sets it and the queued rout event receives it.
	/// </summary>
	float mfCost;
	float terrainEntranceCost;
	Location location;
	WW2TMustOrCanRoutEvent mustRoutEvent;

	public LowCrawlRule(Phase phase_, WW2TEvent ww2tEvent_)
		: base(phase_)
	{
		this.priority = 121; // LOW_CRAWL
		this.ww2tEvent = ww2tEvent_;
		this.mustRoutEvent = (WW2TMustOrCanRoutEvent)this.ww2tEvent;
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
			this.vM.Display("EnableButton", "Crawl");
			this.tooltip = "Low Crawl Unit";
		}
		else
		{
			this.vM.Display("DisableButton", "Crawl");
		}

		return result;
	}

	public override bool Test(string actor)
	{
		this.canDo = base.Test(actor);

		if (this.canDo)
		{
			this.units = new List<Unit>();
			foreach (Unit u in ww2t.selection.GetUnits(actor, actor))
			{
				// The routing unit is accepted only if it is not pinned; any other selected unit
				// must be a leader.
				if (u == mustRoutEvent.routingUnit)
				{
					if (u.isPinned)
					{
						this.tooltip = Tooltip.TOOLTIP_ROUT_IS_PINNED;
						this.canDo = false;
						break;
					}
					else
					{
						this.units.Add(u);
					}
				}
				else if (u.Is(typeof(Leader)))
				{
					Leader leader = (Leader)u;
					// A leader must be unbroken and in the routing unit's location; any non-leader
					// other than the routing unit ends the test.
					if (!leader.isBroken && leader.location == mustRoutEvent.routingUnit.location)
					{
						this.units.Add(leader);
					}
					else
					{
						this.tooltip = Tooltip.TOOLTIP_ROUT_SELECT_LEADER;
						this.canDo = false;
						break;
					}
				}
				else
				{
					this.tooltip = Tooltip.TOOLTIP_ROUT_SELECT_UNIT_MUST_ROUT;
					this.canDo = false;
					break;
				}
			}
		}

		// A selection made only of leaders fails here, because the routing unit itself must be
		// included.
		if (this.canDo && !this.units.Contains(mustRoutEvent.routingUnit))
		{
			this.tooltip = Tooltip.TOOLTIP_ROUT_SELECT_UNIT;
			this.canDo = false;
		}

		if (this.canDo && mustRoutEvent.targetLocations.Count == 0)
		{
			this.tooltip = Tooltip.TOOLTIP_ROUT_NO_ROUT_PATH;
			this.canDo = false;
		}

		if (this.canDo && ww2t.selection.GetLocations(actor).Count != 1)
		{
			this.tooltip = Tooltip.TOOLTIP_ROUT_SELECT_HEX;
			this.canDo = false;
		}

		if (this.canDo)
		{
			location = ww2t.selection.GetLocations(actor).ElementAt(0);
			// Crest status changes the target rule: without it the hex must be adjacent, with it
			// the hex must be the unit's own location; both failures use the same tooltip.
			if (!mustRoutEvent.routingUnit.hasCrestStatus && !location.IsADJACENT(this.mustRoutEvent.routingUnit.location))
			{
				this.tooltip = Tooltip.TOOLTIP_ROUT_NOT_ADJACENT;
				this.canDo = false;
			}
			else if (mustRoutEvent.routingUnit.hasCrestStatus && location != mustRoutEvent.routingUnit.location)
			{
				this.tooltip = Tooltip.TOOLTIP_ROUT_NOT_ADJACENT;
				this.canDo = false;
			}
		}

		if (this.canDo)
		{
			if (!mustRoutEvent.CanEnterLocation(mustRoutEvent.routingUnit, location))
			{
				this.tooltip = Tooltip.TOOLTIP_ROUT_CLOSER_TO_ENEMY;
				this.canDo = false;
			}
		}

		if (this.canDo)
		{
			// The cost is the would-be MF cost with a floor of 6; for example, a would-be cost of
			// 4 charges 6, so a unit with 5 MF after would-be bonuses is refused.
			this.mfCost = Mathf.Max(this.mustRoutEvent.routingUnit.mfCostWouldBe, 6f);
			if (this.mfCost > this.mustRoutEvent.routingUnit.GetMFWithWouldBeBonuses())
			{
				this.tooltip = Tooltip.TOOLTIP_ROUT_NOT_ENOUGH_MF;
				this.canDo = false;
			}
		}

		if (this.canDo)
		{
			float maxMF = this.mustRoutEvent.routingUnit.mfCostWouldBe;
			// The path check uses the would-be cost without the floor of 6.
			bool isValid = this.mustRoutEvent.IsOnePathValid(location, maxMF);
			if (!isValid)
			{
				this.tooltip = Tooltip.TOOLTIP_ROUT_SELECT_VALID_HEX_IN_PATH;
				this.canDo = false;
			}
		}

		return this.canDo;
	}

	public bool Command_LowCrawl(string actor)
	{
		bool result = this.Test(actor);
		if (result)
		{
			WW2TEvent blockingEventDueToSW = null;
			foreach (Unit u in this.units)
			{
				// Only broken infantry sheds equipment here.
				if (u.Is(typeof(Infantry)) && u.isBroken)
				{
					Infantry inf = (Infantry)u;
					// With a positive MF malus, several support weapons lead to a blocking abandon
					// choice, while a single one is dropped at once.
					if (inf.GetPPMFMalus() > 0.0)
					{
						if (inf.supportWeapons.Count > 1)
						{
							// The first abandon event created is kept so the rout event can be
							// queued after it.
							WW2TEvent abandonSW = new WW2TAbandonSWEvent(WW2TEvent.BLOCKING, actor, inf);
							if (blockingEventDueToSW == null)
							{
								blockingEventDueToSW = abandonSW;
							}
							this.ww2t.scenario.QueueEventFirst(abandonSW);
						}
						else if (inf.supportWeapons.Count == 1)
						{
							SupportWeapon sw = inf.supportWeapons[0];
							sw.DropFromInfantry();

							vM.Log("Infantry #" + inf.id + " abandones SW # " + sw.id + " due to lack of IPC");
						}
					}

					if (inf.guns.Count > 0)
					{
						// The loop runs over a copy, so it stays valid if dropping a gun changes
						// inf.guns.
						foreach (Gun gun in inf.guns.ToArray()) //Array.copy
						{
							gun.DropFromInfantry();
						}
					}
				}
			}
			// Queuing after the blocking abandon event settles support weapons before the rout
			// resolves.
			if (blockingEventDueToSW != null)
			{
				this.ww2t.scenario.QueueEventAfter(
					new WW2TRoutEvent(WW2TEvent.NON_BLOCKING, actor, this.mustRoutEvent.routingUnit.location, this.location, this.units, this.mfCost, true, null),
						blockingEventDueToSW);
			}
			else
			{
				this.ww2t.scenario.QueueEventFirst(
					new WW2TRoutEvent(WW2TEvent.NON_BLOCKING, actor, this.mustRoutEvent.routingUnit.location, this.location, this.units, this.mfCost, true, null));
			}
			phase.Test_UI(ww2t.guiActor);

		}
		else
		{
			this.Log();
		}

		return result;
	}

	public bool Command_AskCanLowCrawl(string actor, string item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
