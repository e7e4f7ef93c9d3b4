/*
 * Models a weapon's covered arc as a facing and tests whether target locations fall inside it.
 * Horizontal facings compare the facing vector with the vector from the weapon's hex to the
 * target's hex; Up and Down accept only the weapon location's stairwell neighbour. Turn changes
 * the facing, recomputes isValid against the locations that must be covered, and asks
 * ww2t.game.vM.Display to hide and then show the arc. GetFacingChange turns the same angle into a
 * step count from 0 to 3. weapon and ww2t are not serialized, so after loading Initialize must run
 * before any coverage test.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;

public class CoveredArc
{
    /// <summary>
    /// Facing of the arc. It is cast to and from Direction for clockwise and counterclockwise
    /// turns, or set to Up or Down for a stairwell. It is serialized along with isFixed.
    /// </summary>
    public CADirection direction;
    public bool isFixed;
	[XmlIgnore]
	public bool isValid;
    [XmlIgnore]
    public Weapon weapon;
    /// <summary>
    /// This field is private, so XmlSerializer skips it. Like weapon, it must be supplied through
    /// the constructor or Initialize before Turn or any coverage test.
    /// </summary>
    WW2T ww2t;

    /// <summary>
    /// Parameterless constructor for XmlSerializer. It leaves weapon and ww2t null until Initialize
    /// is called.
    /// </summary>
    public CoveredArc() { }

    public CoveredArc(CADirection direction_, Weapon w_, WW2T ww2t_)
    {
        direction = direction_;
        weapon = w_;
        ww2t = ww2t_;
        isValid = true;
    }

	public static bool IsTargetLocationUpOrDownStairwell()
	{
		bool stairwell = false;
		return stairwell;
	}

    public void Initialize(WW2T ww2t_, Weapon w_)
    {
        ww2t = ww2t_;
        weapon = w_;

        isValid = true;
    }

	/// <summary>
	/// Any dir other than "cw", "ccw" or "up" sets Down. The arc is hidden before the change and
	/// shown only after isValid is recomputed, so the display receives this object with its new
	/// direction.
	/// </summary>
	public void Turn(string actor, string dir, List<Location> locationsToBeCovered)
	{
		// this removes the covered arc
		ww2t.game.vM.Display ("HideTurnCoveredArc", new object[] { actor, this });
		
		// turns the direction
		if(dir == "cw")
		{
			direction = (CADirection)Map.TurnDirectionCW((Direction)direction);
		}
		else if(dir == "ccw")
		{
			direction = (CADirection)Map.TurnDirectionCCW((Direction)direction);
		}
		else if(dir == "up")
		{
			direction = CADirection.Up;
		}
		else
		{
			direction = CADirection.Down;
		}

		isValid = CoversLocations(locationsToBeCovered);

		// this displays it again with new direction
		ww2t.game.vM.Display ("ShowCoveredArc", new object[] { actor, this });
	}

	/// <summary>
	/// Returns true for an empty dictionary. Only the keys are tested, and the loop stops at the
	/// first uncovered location.
	/// </summary>
	public bool CoversLocations(Dictionary<Location, FireAttackTargetLocation> locations)
	{
		bool covers = true;
		foreach(KeyValuePair<Location, FireAttackTargetLocation> pair in locations)
		{
			if(!CoversLocation(pair.Key))
			{
				covers = false;
				break;
			}
		}
		return covers;
	}

	/// <summary>
	/// Same rule as the dictionary overload: true when the list is empty, false at the first
	/// uncovered location.
	/// </summary>
	public bool CoversLocations(List<Location> locations)
	{
		bool covers = true;
		foreach(Location l in locations)
		{
			if(!CoversLocation(l))
			{
				covers = false;
				break;
			}
		}
		return covers;
	}

	/// <summary>
	/// Up and Down cover at most the one location that the weapon's location reports as its
	/// stairwell up or down neighbour. Any other facing covers a location whose rounded angle from
	/// GetAngle is 0 to 60.
	/// </summary>
	public bool CoversLocation(Location l)
	{
		bool covers = false;
		if(direction == CADirection.Up)
		{
			if(weapon.location.GetStairwellUpLocation() == l)
			{
				covers = true;
			}
		}
		else if(direction == CADirection.Down)
		{
			if(weapon.location.GetStairwellDownLocation() == l)
			{
				covers = true;
			}
		}
		else
		{
			// Angles grow one way from the facing only. A target 30 degrees to the other side
			// comes back as 330 and is not covered.
			float L_Angle = GetAngle(l);
			covers = L_Angle <= 60;
		}
		return covers;
	}

	/// <summary>
	/// Builds a unit vector along the facing and a normalized vector from the weapon's hex to the
	/// target's hex. It then rounds the angle between them from GetAngle2.
	/// </summary>
	private float GetAngle(Location l)
	{
		float curRotation = Map.ROTATIONS_RAD_CONV[(int)this.direction];
		// The table entry is multiplied by Deg2Rad, so here it is read as degrees.
		float cr = Mathf.Deg2Rad * curRotation;

		Vector2 LOSVec = new Vector2(Mathf.Cos(cr), Mathf.Sin(cr));
        Vector2 HexWrld = (l.hex.worldPos - weapon.hex.worldPos).normalized;
        
        float L_Angle = Mathf.Round(GetAngle2(LOSVec, HexWrld));
		// Rounding can turn a value just under 360, such as 359.7, into 360. That value is folded
		// back to 0 so it counts as straight ahead.
		if(L_Angle == 360) L_Angle = 0;

		return L_Angle;
	}

	/// <summary>
	/// Get the angle from v1 to v2 in the range 0 to 360.
	/// </summary>
	public static float GetAngle2(Vector2 v1, Vector2 v2)
	{
		// Vector2.Angle gives an unsigned angle from 0 to 180. The cross product's z (v1.x*v2.y -
		// v1.y*v2.x) is positive when v2 lies counterclockwise of v1, and then the angle is
		// mirrored. Example: v1 (1,0) and v2 (0,1) give 90, z is 1, result 270; v2 (0,-1) gives z
		// -1, result 90.
		float angle = Vector2.Angle(v1, v2);
		if(Vector3.Cross(v1, v2).z > 0)
			angle = 360 - angle;

		return angle;
	}

	/// <summary>
	/// Get the change in the facing 
	/// </summary>
	/// <returns>The facing change.</returns>
	/// <param name="l">The location to hit.</param>
	public int GetFacingChange(Location l)
	{
		float Angle = GetAngle(l);
		int cng = GetFacingDeltaOfAngle(Angle);

		return cng;
	}

	/// <summary>
	/// Turn the angle into a facing change.
	/// </summary>
	/// <returns>The facing delta of angle.</returns>
	/// <param name="angle">The angle to the location.</param>
	private static int GetFacingDeltaOfAngle(float angle)
	{
		// The bands overlap at 60, 120 and 180, and the first matching test wins: 60 gives 0, 120
		// gives 1, 180 and 240 give 2, and 300 gives 1. Examples: 90 or 330 give 1, 250 gives 2,
		// and only values strictly between 180 and 240 give 3.
		int pen = 0;
		if(angle >= 0 && angle <= 60)
		{
            pen = 0;
		}
		else if((angle >= 60 && angle <= 120) || (angle >= 300))
		{
            pen = 1;
		}
		else if((angle >= 120 && angle <= 180) || (angle >= 240 && angle < 300))
		{
            pen = 2;
		}
		else
		{
            pen = 3;
		}

		return pen;
	}
}
