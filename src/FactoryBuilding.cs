/*
 * A stone building whose sizeType 0 or 1 selects the 9-hex or 11-hex layout in Building.AddToMap;
 * each size offers only variant 0. A rules flag switches it between counting as an obstacle and as
 * a hindrance.
 */
using System;
using System.Xml.Serialization;

public class FactoryBuilding : StoneBuilding
{
    public static int SIZE_TYPE_1 = 0;
    public static int SIZE_TYPE_2 = 1;
    /// <summary>
    /// new int[1] holds a single 0, the only variant offered.
    /// </summary>
    public static int[] VARIANTS_SIZE_0 = new int[1]; //{0} 9 locations
    public static int[] VARIANTS_SIZE_1 = new int[1];
    public static String[] TYPE_NAMES = { "Factory Building 9 Hexes", "Factory Building 11 Hexes" };

    public FactoryBuilding() {}

    public FactoryBuilding(int terrainID_, string type_, int sizeType_, int variantType_, float rotation_, float scale_)
			: base(terrainID_, type_, sizeType_, variantType_, rotation_, scale_)
    {}

    /// <summary>
    /// An obstacle only when factory building rules are off. IsHindrance returns the exact
    /// opposite, so the building is always one of the two.
    /// </summary>
    public override bool IsObstacle(WW2T ww2t, bool doFactoryBuildingRulesApply, bool isOnPlane)
    {
        return !doFactoryBuildingRulesApply;
    }
    
    public override bool IsHindrance(WW2T ww2t, bool doFactoryBuildingRulesApply, bool doFireLaneHindranceRulesApply = false)
    {
        return doFactoryBuildingRulesApply;
    }

    public override int[] GetVariants()
    {
        if (sizeType == SIZE_TYPE_1)
        {
            return VARIANTS_SIZE_0;
        }
        else
        {
            return VARIANTS_SIZE_1;
        }
    }

    public override string[] GetTypeNames()
    {
        return TYPE_NAMES;
    }

}
