/*
 * Gully terrain on a single hex. Its junctionType decides which sides of the hex the gully leaves
 * through. GetDirections lists those sides as turns from rotation, AddToMap registers the piece
 * with the map, and the variant accessors read and write junctionType.
 */
using System;
using System.Collections.Generic;

public class Gully : Terrain2D
{
    /// <summary>
    /// Twelve shapes, numbered 0 to 11 and listed in that order in VARIANTS.
    /// </summary>
    public static int JUNCTION_TYPE_I = 0;
    public static int JUNCTION_TYPE_L = 1;
    public static int JUNCTION_TYPE_R = 2;
    public static int JUNCTION_TYPE_Y = 3;
    public static int JUNCTION_TYPE_W = 4;
    public static int JUNCTION_TYPE_COMMA = 5;
    public static int JUNCTION_TYPE_R_MIRROR = 6;
    public static int JUNCTION_TYPE_WY = 7;
    public static int JUNCTION_TYPE_END = 8;
    public static int JUNCTION_TYPE_60 = 9;
    public static int JUNCTION_TYPE_TRI = 10;
    public static int JUNCTION_TYPE_X = 11;
    public static int[] VARIANTS = new int[] 
    { JUNCTION_TYPE_I,   JUNCTION_TYPE_L, JUNCTION_TYPE_R, JUNCTION_TYPE_Y, JUNCTION_TYPE_W,   JUNCTION_TYPE_COMMA, JUNCTION_TYPE_R_MIRROR,
      JUNCTION_TYPE_WY, JUNCTION_TYPE_END, JUNCTION_TYPE_60, JUNCTION_TYPE_TRI, JUNCTION_TYPE_X };
    public static String[] TYPE_NAMES = { "Gully"};

	public int junctionType;

	public Gully()
    {

    }

	/// <summary>
	/// Unlike Grain and Hedge, this constructor does not set scale, so it keeps its inherited
	/// value.
	/// </summary>
	public Gully(int terrainID_, int junctionType_, float rotation_) 
    : base(terrainID_, Terrain2D.ID_GULLY)
    {
		this.junctionType = junctionType_;
		this.rotation = rotation_;
    }

    public override int AddToMap(Map map, Hex h)
    {
        return map.AddGully(h, this);
    }

    /// <summary>
    /// Each branch tests junctionType against Road's JUNCTION_TYPE constants, not the ones declared
    /// above, and an unmatched value returns null. Example: JUNCTION_TYPE_Y gives turns 60, 300 and
    /// 180, the two sides next to rotation and the side opposite it.
    /// </summary>
    public override List<Direction> GetDirections(Hex h, WW2T ww2t)
    {
        List<Direction> directions = null;
        
        // Straight through: rotation and the side opposite it.
        if (junctionType == Road.JUNCTION_TYPE_I)
        {
            directions = new List<Direction>();
            directions.Add(Map.GetDirectionOfRotation(rotation));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_180));
        }
        else if (junctionType == Road.JUNCTION_TYPE_L)
        {
            // L and COMMA keep the 180 side and bend the other end 60 degrees off the straight
            // line, to the 300 side and the 60 side respectively.
            directions = new List<Direction>();
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_300));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_180));
        }
        else if (junctionType == Road.JUNCTION_TYPE_COMMA)
        {
            directions = new List<Direction>();
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_60));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_180));
        }
        else if (junctionType == Road.JUNCTION_TYPE_R)
        {
            // R and R_MIRROR are a straight run plus one branch, at 60 for R and at 300 for
            // R_MIRROR.
            directions = new List<Direction>();
            directions.Add(Map.GetDirectionOfRotation(rotation));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_60));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_180));
        }
        else if (junctionType == Road.JUNCTION_TYPE_R_MIRROR)
        {
            directions = new List<Direction>();
            directions.Add(Map.GetDirectionOfRotation(rotation));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_300));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_180));
        }
        else if (junctionType == Road.JUNCTION_TYPE_Y)
        {
            directions = new List<Direction>();
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_60));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_300));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_180));
        }
        else if (junctionType == Road.JUNCTION_TYPE_W)
        {
            // Four exits: rotation, both sides next to it, and the side opposite.
            directions = new List<Direction>();
            directions.Add(Map.GetDirectionOfRotation(rotation));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_60));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_300));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_180));
        }
        else if (junctionType == Road.JUNCTION_TYPE_WY)
        {
            // Four exits: rotation, 240, 300 and 180.
            directions = new List<Direction>();
            directions.Add(Map.GetDirectionOfRotation(rotation));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_240));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_300));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_180));
        }
        else if (junctionType == Road.JUNCTION_TYPE_END)
        {
            // A dead end with a single exit at rotation.
            directions = new List<Direction>();
            directions.Add(Map.GetDirectionOfRotation(rotation));
        }
        else if (junctionType == Road.JUNCTION_TYPE_60)
        {
            // Two adjacent sides, rotation and 60.
            directions = new List<Direction>();
            directions.Add(Map.GetDirectionOfRotation(rotation));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_60));
        }
        else if (junctionType == Road.JUNCTION_TYPE_TRI)
        {
            // Rotation and the two sides beside it.
            directions = new List<Direction>();
            directions.Add(Map.GetDirectionOfRotation(rotation));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_60));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_300));
        }
        else if (junctionType == Road.JUNCTION_TYPE_X)
        {
            // Two straight runs crossing: 0 with 180, and 60 with 240.
            directions = new List<Direction>();
            directions.Add(Map.GetDirectionOfRotation(rotation));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_60));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_240));
            directions.Add(Map.GetDirectionOfRotation(rotation + Hex.TURN_180));
        }
        return directions;
    }

    public override int[] GetVariants()
    {
        return VARIANTS;
    }

    public override int GetVariant()
    {
        return junctionType;
    }

    public override string[] GetTypeNames()
    {
        return TYPE_NAMES;
    }

    public override void SetVariant(int junctionType_)
    {
        junctionType = junctionType_;
    }
}
