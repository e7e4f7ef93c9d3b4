/*
 * Resolves a field promotion, in which a unit may produce a new leader in its location. Probe
 * queues a non-blocking promotion ahead of other events when the original dr is 2. Display passes
 * the unit to GenerateLeader. GenerateLeader rolls, applies modifiers for nationality, morale,
 * broken state and close combat ratio, creates a leader when the final dr is below 7, and shows
 * the outcome. Only the unit id is saved, so IsInitialized looks the unit up again after loading.
 */
using UnityEngine;

public class WW2TFieldPromotionEvent : WW2TEvent
{
	public int unitID;
	/// <summary>
	/// Captured at construction, so the modifier reflects the unit's broken state when the event
	/// was created, not when it is displayed.
	/// </summary>
	public bool wasBroken;

	private Unit unit;

	public WW2TFieldPromotionEvent()
	{
	}

	public WW2TFieldPromotionEvent(bool isBlocking_, Unit unit_, string previousActor_)
		: base(isBlocking_, previousActor_)
	{
		unitID = unit_.id;
		unit = unit_;
		if (unit.isBroken)
		{
			wasBroken = true;
		}
	}

	public override void IsInitialized()
	{
		base.IsInitialized();
		if (unit == null)
		{
			// The private unit reference is not saved, so a loaded event finds its unit again by
			// id.
			unit = (Unit)ww2t.scenario.GetCounterByID(unitID);
		}
		hasBeenDisplayed = false;
	}

	public override void Free()
	{
		ww2t.scenario.actor = previousActor;
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	}

	public override void Display()
	{
		WW2TFieldPromotionEvent.GenerateLeader(ww2t, unit, wasBroken, 0);
		hasBeenDisplayed = true;
	}

	/// <summary>
	/// ccAttackRatioSmallerOne adds a modifier only when it is negative. Display passes 0, so a
	/// plain field promotion never gets that modifier. Returns the new leader, or null when the
	/// final dr is 7 or more.
	/// </summary>
	public static Leader GenerateLeader(WW2T ww2t, Unit unit, bool wasBroken, int ccAttackRatioSmallerOne)
	{
		Leader leader = null;
		DiceRoll diceRoll = ww2t.dice.Roll(1, 1, 6);
		int originalDR = diceRoll.sum;
		DRM dRM = new DRM();
		// Nationalities in neither group get no nationality modifier.
		if (unit.nationality == Scenario.NATIONALITY_AMERICAN || unit.nationality == Scenario.NATIONALITY_GERMAN || unit.nationality == Scenario.NATIONALITY_BRITISH)
		{
			dRM.AddModifier(DRModifier.FIELD_PROMOTION_NATIONALITY_US_GE_UK());
		}
		else if (unit.nationality == Scenario.NATIONALITY_KMT || unit.nationality == Scenario.NATIONALITY_RUSSIAN || unit.nationality == Scenario.NATIONALITY_ITALIAN)
		{
			dRM.AddModifier(DRModifier.FIELD_PROMOTION_NATIONALITY_KMT_RU_IT());
		}
		// Morale 7 falls between both thresholds and adds no morale modifier.
		if (unit.GetMorale() >= 8)
		{
			dRM.AddModifier(DRModifier.FIELD_PROMOTION_MORALE_GREATER_EQUAL_8());
		}
		else if (unit.GetMorale() <= 6)
		{
			dRM.AddModifier(DRModifier.FIELD_PROMOTION_MORALE_LESS_EQUAL_6());
		}
		if (wasBroken)
		{
			dRM.AddModifier(DRModifier.FIELD_PROMOTION_WAS_BROKEN());
		}
		if (ccAttackRatioSmallerOne < 0)
		{
			dRM.AddModifier(DRModifier.FIELD_PROMOTION_CC_ATTACK_RATIO(ccAttackRatioSmallerOne));
		}
		ViewEvent viewEvent = new ViewEvent(unit.location);
		viewEvent.AddLine();
		viewEvent.AddValue("Field Promotion");
		viewEvent.AddValue("by " + unit.nationality, Color.blue);
		// The int cast drops any fractional part of the modifier total toward zero before it is
		// added to the roll.
		int finalDR = originalDR + (int)dRM.result;
		viewEvent.AddLine();
		viewEvent.AddValue("Original dr + drm = Final dr " + originalDR + "+" + dRM.result + " = " + finalDR, Color.magenta);
		if (finalDR < 7)
		{
			int squadSize = 0;
			int mMCCondition = 0;
			// Final dr maps to the squadSize and mMCCondition arguments as follows: 6 gives 6 and
			// 1; 4 or 5 gives 7 and 0; 2 or 3 gives 8 and 0; 1 or less gives 8 and -1. For
			// example, an original 3 with a total of -2 gives a final 1, so the leader is created
			// with 8 and -1.
			if (finalDR == 6)
			{
				squadSize = 6;
				mMCCondition = 1;
			}
			else if (finalDR == 4 || finalDR == 5)
			{
				squadSize = 7;
				mMCCondition = 0;
			}
			else if (finalDR == 2 || finalDR == 3)
			{
				squadSize = 8;
				mMCCondition = 0;
			}
			else
			{
				squadSize = 8;
				mMCCondition = -1;
			}
			// A new SetupCondition with the unit's values is built, so the leader does not share
			// the unit's condition object.
			SetupCondition setupCondition = new SetupCondition(unit.setupCondition.turn, unit.setupCondition.phase, unit.setupCondition.setupAreaID);
			Leader leader2 = new Leader(unit.nationality, unit.owner, squadSize, mMCCondition, unit.locationID, setupCondition);
			ww2t.scenario.AddCounter(leader2);
			// Called after the leader is added to the scenario.
			leader2.ResetMovement();
			leader = leader2;
			viewEvent.AddLine();
			viewEvent.AddValue(squadSize + " " + mMCCondition + " Leader #" + leader2.id + " created");
		}
		else
		{
			viewEvent.AddLine();
			viewEvent.AddValue("Final dr >=7 - No result");
		}
		ww2t.game.vM.Display("ShowEvent", new object[1] { viewEvent });
		return leader;
	}

	public static void Probe(WW2T ww2t, int originalDR, Unit unit_)
	{
		// Only an original dr of exactly 2 triggers a promotion. QueueEventFirst puts it ahead of
		// events already waiting, and the current actor becomes its previous actor.
		if (originalDR == 2)
		{
			ww2t.scenario.QueueEventFirst(new WW2TFieldPromotionEvent(NON_BLOCKING, unit_, ww2t.scenario.actor));
		}
	}
}
