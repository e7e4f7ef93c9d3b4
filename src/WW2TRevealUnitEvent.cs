/*
 * Lets a side offer some of its units to reveal a concealed enemy unit at a location. The first
 * Block adds reveal and don't-reveal rules and makes the revealing side the actor. Display lists
 * the candidate units and sets canReveal on each, and Free clears those flags, removes both rules,
 * unblocks the event and restores the previous actor. Units persist as IDs and are looked up again
 * in IsInitialized when the object references were not kept.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class WW2TRevealUnitEvent : WW2TEvent
{
	public int locationID;

	/// <summary>
	/// These IDs mirror revealableUnits, which the XML serializer ignores.
	/// </summary>
	public List<int> unitIDs;

	public string revealingActor;

	public int unitToUnconcealID;

	[XmlIgnore]
	public List<Unit> revealableUnits;

	public Unit unitToUnconceal;

	private DontRevealUnitRule dontRevealUnitRule;

	private RevealUnitRule revealUnitRule;

	private bool haveRulesBeenAdded;

	public WW2TRevealUnitEvent()
	{
	}

	public WW2TRevealUnitEvent(bool isBlocking_, string previousActor_, string revealingActor_, Location location_, Unit unitToUnconceal_, List<Unit> revealableUnits_)
		: base(isBlocking_, previousActor_)
	{
		haveRulesBeenAdded = false;
		revealingActor = revealingActor_;
		locationID = location_.id;
		unitIDs = new List<int>();
		foreach (Unit revealableUnit in revealableUnits_)
		{
			unitIDs.Add(revealableUnit.id);
		}
		revealableUnits = revealableUnits_;
		unitToUnconcealID = unitToUnconceal_.id;
		unitToUnconceal = unitToUnconceal_;
	}

	public override void IsInitialized()
	{
		base.IsInitialized();
		// Objects are rebuilt only if missing, so an event built in this session keeps the
		// references passed to its constructor.
		if (revealableUnits == null)
		{
			revealableUnits = new List<Unit>();
			foreach (int unitID in unitIDs)
			{
				revealableUnits.Add((Unit)ww2t.scenario.GetCounterByID(unitID));
			}
		}
		if (unitToUnconceal == null)
		{
			unitToUnconceal = (Unit)ww2t.scenario.GetCounterByID(unitToUnconcealID);
		}
		hasBeenDisplayed = false;
	}

	public override void Block()
	{
		if (isBlocking)
		{
			if (!haveRulesBeenAdded)
			{
				AddRules();
			}
			// Control passes to revealingActor, and the menu is enabled only where that side is
			// the GUI actor.
			ww2t.scenario.actor = revealingActor;
			vM.Display("EnableEventRevealUnit", new object[1] { ww2t.scenario.actor == ww2t.guiActor });
			vM.Display("ShowActivePlayerColor", null);
		}
	}

	private void AddRules()
	{
		dontRevealUnitRule = new DontRevealUnitRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(dontRevealUnitRule);
		revealUnitRule = new RevealUnitRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(revealUnitRule);
		haveRulesBeenAdded = true;
	}

	public override void Free()
	{
		foreach (Unit revealableUnit in revealableUnits)
		{
			revealableUnit.canReveal = false;
			revealableUnit.Refresh();
		}
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(dontRevealUnitRule);
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(revealUnitRule);
		ww2t.scenarioPlayer.UnblockEvent(this);
		ww2t.scenario.actor = previousActor;
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	}

	public override void Display()
	{
		// Non-blocking events neither show the panel nor set canReveal on any unit.
		if (isBlocking)
		{
			ViewEvent viewEvent = new ViewEvent(ww2t.map.GetLocationByID(locationID));
			viewEvent.AddLine();
			viewEvent.AddValue("Reveal Unit temp.", Color.white);
			viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(revealingActor), Color.cyan);
			viewEvent.AddLine();
			viewEvent.AddValue("To unconceal Enemy Unit # " + unitToUnconceal.id + " in Loc #" + locationID, Color.yellow);
			viewEvent.AddLine();
			viewEvent.AddValue("Units");
			foreach (Unit revealableUnit in revealableUnits)
			{
				viewEvent.AddValue(" #" + revealableUnit.id);
				// Setting canReveal here and clearing it in Free ties the flag to the event's
				// lifetime.
				revealableUnit.canReveal = true;
				revealableUnit.Refresh();
			}
			ww2t.game.vM.Display("ShowEventColored", new object[2] { viewEvent, Game.EVENT_RED });
		}
		hasBeenDisplayed = true;
	}
}
