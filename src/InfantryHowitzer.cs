/*
 * A Gun subtype whose initialization only runs the base Gun initialization.
 */
using UnityEngine;

public class InfantryHowitzer : Gun
{
	public InfantryHowitzer()
	{}

	public override void IsInitialized()
	{
		base.IsInitialized();
	}
}
