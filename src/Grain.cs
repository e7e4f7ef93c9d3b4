/*
 * Grain terrain on a single hex. Its connectionType chooses how many hex sides, from two to six,
 * link to neighbouring pieces. GetDirections turns those sides into directions relative to
 * rotation, and AddToMap hands the piece to the map.
 */
using System;
using System.Collections.Generic;

public class Grain : Terrain2D
{
    /// <summary>
    /// Each CONNECTION_TYPE_n value gives n directions, which is the value plus 2: 0 gives 2 and 4
    /// gives 6.
    /// </summary>
    public static int CONNECTION_TYPE_2 = 0;
    public static int CONNECTION_TYPE_3 = 1;
    public static int CONNECTION_TYPE_4 = 2;
    public static int CONNECTION_TYPE_5 = 3;
    public static int CONNECTION_TYPE_6 = 4;
    public static int[] VARIANTS = new int[] { CONNECTION_TYPE_2, CONNECTION_TYPE_3, CONNECTION_TYPE_4, CONNECTION_TYPE_5, CONNECTION_TYPE_6 };
    public static String[] TYPE_NAMES = { "Grain"};

	public int connectionType;

	public Grain(){}

	public Grain(int terrainID_, int connectionType_, float rotation_) 
    : base(terrainID_, Terrain2D.ID_GRAIN)
    {
		this.connectionType = connectionType_;
		this.rotation = rotation_;
        // Grain always starts at scale 1, unlike Building, which takes a scale argument.
        this.scale = 1f;
    }

    /// <summary>
    /// Each type starts from the 300 and 240 turns, and each larger type adds the next turn down:
    /// 180, 120, 60, then rotation itself. So CONNECTION_TYPE_5 (value 3) gives turns 300, 240,
    /// 180, 120 and 60. An unknown connectionType returns null, not an empty list.
    /// </summary>
    public override List<Direction> GetDirections(Hex h, WW2T ww2t)
    {
        List<Direction> directions = null;
        
        if (connectionType == Grain.CONNECTION_TYPE_2)
        {
            directions = new List<Direction>();
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_240));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_300));
        }
        else if (connectionType == Grain.CONNECTION_TYPE_3)
        {

            directions = new List<Direction>();
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_300));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_240));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_180));
        }
        else if (connectionType == Grain.CONNECTION_TYPE_4)
        {
            directions = new List<Direction>();
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_300));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_240));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_180));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_120));
        }
        else if (connectionType == Grain.CONNECTION_TYPE_5)
        {
            directions = new List<Direction>();
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_300));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_240));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_180));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_120));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_60));
        }
        else if (connectionType == Grain.CONNECTION_TYPE_6)
        {
            directions = new List<Direction>();
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_300));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_240));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_180));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_120));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_60));
            directions.Add(Map.GetDirectionOfRotation(rotation));
        }
        
        return directions;
    }

    public override int AddToMap(Map map, Hex h)
    {
        return map.AddGrain(h, this);
    }
    
    /// <summary>
    /// A hindrance unless fire-lane hindrance rules apply; IsObstacle below always returns false.
    /// </summary>
    public override bool IsHindrance(WW2T ww2t, bool doFactoryBuildingRulesApply, bool doFireLaneHindranceRulesApply = false)
    {
        return !doFireLaneHindranceRulesApply;
    }

    /// <summary>
    /// The variant is the connection type itself, so the values in VARIANTS can be stored directly.
    /// </summary>
    public override int GetVariant()
    {
        return connectionType;
    }

    public override void SetVariant(int connectionType_)
    {
        connectionType = connectionType_;
    }

    public override int[] GetVariants()
    {
        return VARIANTS;
    }

    public override string[] GetTypeNames()
    {
        return TYPE_NAMES;
    }

    public override bool IsObstacle(WW2T ww2t, bool doFactoryBuildingRulesApply, bool isOnPlane)
    {
        return false;
    }
}
