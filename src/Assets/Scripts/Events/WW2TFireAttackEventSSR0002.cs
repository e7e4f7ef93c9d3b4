/*
 * Variant of the fire attack event for a scenario special rule on ammunition shortage. After
 * normal resolution it checks four conditions: the firing side is the affected side, the attack is
 * small arms, the original DR is 12, and the rally phase reports that the ammunition boat has not
 * arrived. When all hold, randomly selected MMCs of the fire group are replaced, and each
 * replacement is shown. The affected side is read from the rule's data in IsInitialized.
 */
using System.Collections.Generic;
using UnityEngine;

public class WW2TFireAttackEventSSR0002 : WW2TFireAttackEvent
{
	private ScenarioSpecialRule ssR;
	private string affectedSide;

	/// <summary>
	/// Index into ssR.data where the affected side is stored; as an uninitialized static int it is
	/// 0.
	/// </summary>
	public static int DATA_AFFECTED_SIDE;

	public WW2TFireAttackEventSSR0002()
	{
	}

	public WW2TFireAttackEventSSR0002(bool isBlocking_, string previousActor_, FireAttack fireAttack_, FireGroup fireGroup_, string phaseName_, ScenarioSpecialRule ssR_)
		: base(isBlocking_, previousActor_, fireAttack_, fireGroup_, phaseName_)
	{
		ssR = ssR_;
	}

	public override void IsInitialized()
	{
		base.IsInitialized();
		affectedSide = (string)ssR.data[DATA_AFFECTED_SIDE];
	}

	public override void Display()
	{
		base.Display();
		// The rally phase is cast to RallyPhaseSSR0001, so this event is used only with that rally
		// phase.
		if (!(actor != affectedSide) && fireAttack.weaponType == FireAttackWeaponType.SmallArms && fireAttack.originalDR == 12 && !((RallyPhaseSSR0001)ww2t.scenarioPlayer.rallyPhase).HasAmmunitionBoatArrived())
		{
			List<Unit> selectedUnits = ww2t.dice.RandomSelectUnits(fireGroup.mmcs);
			// Iterates a copy of the selection, so replacing units does not disturb the loop.
			foreach (Unit unit in selectedUnits.ToArray())
			{
				List<Unit> replacingUnits = unit.ReplaceUnit();
				ViewEvent viewEvent = new ViewEvent(unit.location);
				viewEvent.AddLine();
				viewEvent.AddValue("Unit replaced due to Ammunition Shortage", Color.black);
				viewEvent.AddValue(unit.nationality, Color.blue);
				viewEvent.AddLine();
				viewEvent.AddValue("Affected unit #" + unit.id);
				viewEvent.AddLine();
				string replacingUnitIDs = string.Empty;
				foreach (Unit replacingUnit in replacingUnits)
				{
					replacingUnitIDs += "#" + replacingUnit.id + " ";
				}
				viewEvent.AddValue("Replaced by " + replacingUnitIDs);
				ww2t.game.vM.Display("ShowEvent", new object[1] { viewEvent });
			}
		}
	}
}
