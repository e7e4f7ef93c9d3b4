/*
 * Decides whether the acting side may drop its selected support weapons and, if so, drops them and
 * shows a report. Test runs the shared phase checks, then gathers the selected weapons into sws
 * and adds up their GetPP values. Every selected weapon must be held by the infantry that the
 * abandon event names, and at least one must be selected. The infantry's GetPPMFMalus must not
 * exceed the total. Command_AbandonSW runs Test again so that sws is current, drops each weapon
 * and frees the event.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbandonSWRule : AbstractPhaseRule
{
	/// <summary>
	/// Holds the event given to the constructor; its infantry is the only holder whose weapons may
	/// be dropped, and freeing it closes the abandon step.
	/// </summary>
	private WW2TAbandonSWEvent		abandonSWEvent;

	/// <summary>
	/// Filled by each successful Test and read by Command_AbandonSW, so it reflects only the most
	/// recent Test.
	/// </summary>
	private List<SupportWeapon>		sws;
	
	public AbandonSWRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
	{
		priority = 160;
		
		// Fails with an InvalidCastException if the event passed in is not a WW2TAbandonSWEvent.
		abandonSWEvent = (WW2TAbandonSWEvent)ww2tEvent_;
	}

	override public bool Test_UI(string actor)
	{
		bool can = Test(actor);
		
		if (can)
		{
			vM.Display("EnableButton", new object[] {"Abandon\nSupport Weapon"});
            tooltip = "Abandon SW";
		}
		else
		{
			vM.Display("DisableButton", new object[] {"Abandon\nSupport Weapon"});
		}
		
		return can;
	}

	override public bool Test(string actor)
	{
		canDo = base.Test(actor);

        // Adds up GetPP over the kept weapons for the check below; for example, weapons of 2 and 3
        // give 5, so a malus of 6 refuses and a malus of 5 allows.
        float koppResult = 0;
        if (canDo)
        {
            sws = new List<SupportWeapon>();

            foreach (SupportWeapon sw in ww2t.selection.GetSupportWeapons(actor, actor))
            {
                // A single weapon that is unheld or held by other infantry refuses the whole
                // selection instead of being skipped.
                if (!sw.isPossessed || (sw.isPossessedByInfantry != abandonSWEvent.infantry))
                {
				    tooltip = Tooltip.TOOLTIP_ABANDON_SW_SELECT;
				    canDo = false;
				    break;
                }
                else
                {
                    sws.Add(sw);
                    koppResult += sw.GetPP();
                }
            }

		    if (sws.Count == 0)
		    {
			    tooltip = Tooltip.TOOLTIP_ABANDON_SW_SELECT;
			    canDo = false;
		    }
        }

		// Runs only when the earlier checks passed, so its tooltip never hides an earlier reason.
		if (canDo && abandonSWEvent.infantry.GetPPMFMalus() > koppResult)
		{
			tooltip = Tooltip.TOOLTIP_ABANDON_SW_PP;
			canDo = false;
		}

		return canDo;
	}

    /// <summary>
    /// Reverses the base rule: this rule counts as blocked unless its own event is the current
    /// blocking event, including when no event blocks at all.
    /// </summary>
    override public bool IsAnyEventBlocking()
    {
        if (ww2t.scenarioPlayer.GetBlockingEvent() == abandonSWEvent)
		    return false;
        else
			return true;
    }
	
	public bool Command_AbandonSW(string actor)
	{
		bool can = Test(actor);
		
		if (can)
		{
			// The report takes its location from the first weapon; Test only returns true when sws
			// holds at least one weapon.
			ViewEvent viewEvent = new ViewEvent(sws[0].location);
			viewEvent.AddLine();
			viewEvent.AddValue("SW(s) abandoned in Loc#" + sws[0].location.id);
			viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
			viewEvent.AddLine();

            foreach (SupportWeapon sw in sws)
            {
				sw.DropFromInfantry();
				viewEvent.AddValue("# " + sw.id + " ");
            }

			ww2t.game.vM.Display("ShowEvent", new object[] {viewEvent});

			// The event as ended
			abandonSWEvent.Free();
		}
		else
		{
			Log();
		}
		
		return can;
	}
	
	/// <summary>
	/// Always returns true; it only shows the refusal reason left by the last Test.
	/// </summary>
	public bool Command_AskCanAbandonSW(string actor, string item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
