/*
 * A hedge along one side of a hex, tied to a location id that is used when removing it.
 */
using System;

public class Hedge : Terrain2D
{
    public static int[] VARIANTS = new int[] {0};
	public static String[] TYPE_NAMES = { "Hedge"};

	public int locationID;

	public Hedge(){}

	public Hedge(int terrainID_, Direction direction, int locationID_) 
    : base(terrainID_, Terrain2D.ID_HEDGE)
    {
		// The Direction's integer value times 60 gives the rotation, so a direction whose value is
		// 2 gives 120.
		this.rotation = (int)direction * 60f;
        this.scale = 1f;
		this.locationID = locationID_;
    }

    public override void Remove(WW2T ww2t)
    {
		// Removal goes through the stored locationID instead of through a hex.
		ww2t.map.RemoveHedge(locationID, this);
    }

    public override int AddToMap(Map map, Hex h)
    {
        return map.AddHedge(h, this);
    }

    public override int GetVariant()
    {
        return 0;
    }

    public override int[] GetVariants()
    {
        return VARIANTS;
    }

    public override string[] GetTypeNames()
    {
        return TYPE_NAMES;
    }
}
