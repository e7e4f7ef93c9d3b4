using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// One row of a Close Combat attack: units of one side that attack (or are attacked) together
/// </summary>
public class CloseCombatAttackGroup
{
	public List<int> unitIDs;
	public bool isAttacking;

	[XmlIgnore]
	public List<Unit> units;
	[XmlIgnore]
	public bool canAttack;

	public CloseCombatAttackGroup()
	{
		unitIDs = new List<int>();
		units = new List<Unit>();
	}

	public void AddUnit(Unit u)
	{
		units.Add(u);
		unitIDs.Add(u.id);
	}

	public void RemoveUnit(Unit u)
	{
		units.Remove(u);
		unitIDs.Remove(u.id);
	}
}
