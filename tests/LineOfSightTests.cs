using UnityEngine;
using Xunit;

public class LineOfSightTests
{
	// A new map of the map editor (width by height hexes within its ring of offboard hexes); with 6 rows hex (x, y)
	// starts with location x*8+y.
	static WW2T NewMap(int width, int height)
	{
		Harness h = new Harness();
		h.Do("click Edit Map");
		WW2T ww2t = h.game.ww2t;
		ww2t.Do(WW2T.ACTOR_ENGINE, "CreateNewMap", width.ToString(), height.ToString());
		return ww2t;
	}

	/// <summary>
	/// Location ID of the open ground of hex (x,y). It holds only for maps of 6 rows, such as
	/// NewMap(8, 6); hex (2,3) gives 19.
	/// </summary>
	static string Id(int x, int y)
	{
		return (x * 8 + y).ToString();
	}

	static Location At(WW2T ww2t, int x, int y)
	{
		return ww2t.map.GetHex(x, y).GetLocation();
	}

	static LineOfSight Los(WW2T ww2t, Location from, Location to)
	{
		return new LineOfSight(ww2t, from, to, (Unit)null, false, true, false);
	}

	[Fact]
	public void LineOfSightIsClearHinderedOrBlockedByTheTerrainAndLevelsCrossed()
	{
		WW2T ww2t = NewMap(8, 6);
		ww2t.Do(WW2T.ACTOR_ENGINE, "AddGrain", Id(2, 2), "0", "0");
		ww2t.Do(WW2T.ACTOR_ENGINE, "AddGrain", Id(2, 3), "0", "0");
		ww2t.Do(WW2T.ACTOR_ENGINE, "AddWood", Id(3, 3), "0", "0");
		ww2t.Do(WW2T.ACTOR_ENGINE, "AddWood", Id(4, 3), "0", "0");
		ww2t.Do(WW2T.ACTOR_ENGINE, "AddStoneBuilding", Id(4, 1), "0", "0", "0", "1");
		// The two upper levels are added to the building's ground location, so
		// GetLocationByTypeAndLevel finds them at levels 1 and 2 below.
		string ground = At(ww2t, 4, 1).id.ToString();
		ww2t.Do(WW2T.ACTOR_ENGINE, "AddLocation", ground, Location.TYPE_CENTER, "1", "1");
		ww2t.Do(WW2T.ACTOR_ENGINE, "AddLocation", ground, Location.TYPE_CENTER, "2", "1");
		// The wall is on the South hexside of (5,3), between (5,3) and (5,4) in column 5.
		ww2t.Do(WW2T.ACTOR_ENGINE, "AddWall", Id(5, 3), ((int)Direction.South).ToString());

		LineOfSight clear = Los(ww2t, At(ww2t, 1, 1), At(ww2t, 1, 6));
		Assert.True(clear.hasLOS);
		Assert.Equal(0, clear.hindranceDRM);

		// one DRM for each grain hex crossed
		LineOfSight hindered = Los(ww2t, At(ww2t, 2, 1), At(ww2t, 2, 6));
		Assert.True(hindered.hasLOS);
		Assert.Equal(2, hindered.hindranceDRM);

		LineOfSight blocked = Los(ww2t, At(ww2t, 3, 1), At(ww2t, 3, 6));
		Assert.False(blocked.hasLOS);
		Assert.Same(At(ww2t, 3, 3), blocked.obstacleLocation);

		// along the hexside between the wood (3,3) and the open (3,4): blocked only when both sides are
		Assert.True(Los(ww2t, At(ww2t, 2, 4), At(ww2t, 4, 4)).hasLOS);

		// from the building's second upper level the line passes over the wood at (4,3), from lower it does not
		Hex building = ww2t.map.GetHex(4, 1);
		Assert.True(Los(ww2t, building.GetLocationByTypeAndLevel(Location.TYPE_CENTER, 2), At(ww2t, 4, 6)).hasLOS);
		Assert.False(Los(ww2t, building.GetLocationByTypeAndLevel(Location.TYPE_CENTER, 1), At(ww2t, 4, 6)).hasLOS);
		Assert.False(Los(ww2t, building.GetLocationByTypeAndLevel(Location.TYPE_CENTER, 0), At(ww2t, 4, 6)).hasLOS);

		// a wall blocks between two other hexes; on the firer's hexside it doesn't, on the target's it gives its TEM
		Assert.False(Los(ww2t, At(ww2t, 5, 1), At(ww2t, 5, 6)).hasLOS);
		// Seen from (5,3), the wall lies on the firer's own hexside.
		Assert.True(Los(ww2t, At(ww2t, 5, 3), At(ww2t, 5, 6)).hasLOS);
		LineOfSight overWall = Los(ww2t, At(ww2t, 5, 1), At(ww2t, 5, 4));
		Assert.True(overWall.hasLOS);
		Assert.Equal(2f, overWall.wallHedgeTEM);
	}

	[Fact]
	public void DirectionsAgreeBetweenRowsColumnsCubeCoordinatesAndHexSides()
	{
		WW2T ww2t = NewMap(4, 3);
		Map map = ww2t.map;
		foreach (Hex h in map.hexagons)
		{
			foreach (Direction d in Map.ALL_DIRECTIONS)
			{
				Hex n = map.GetHexInDirectionOfHex(h, d);
				// Rows and columns must give the same neighbour as cube coordinates; at the map's
				// edge both give null.
				Assert.Same(n, map.GetHexByCubeCoord(HexCubeCoord.ADD(h.cubeCoord, HexCubeCoord.CUBE_DIRECTIONS[(int)d])));
				if (n == null)
				{
					continue;
				}
				Assert.Equal(d, Map.GetDirectionFromHexToHex(h, n));
				Assert.Equal(d, Map.GetHexSideTowardsAdjacentHex(h, n).direction);
				// The casts between the direction enums rely on their values being in the same
				// order.
				Assert.Equal((LocationDirection)d, h.GetLocation().GetLocationDirectionTo(n.GetLocation()));
				HexSide opposite = map.GetOppositeHexSide(h.GetHexSideByDirection(d));
				Assert.Same(n, opposite.hex);
				Assert.Equal(map.GetOppositeDirection(d), opposite.direction);
				// hexside d runs from vertex d to vertex d+1, halfway between the two hexes
				Vector2 middle = Vector2.Lerp(h.GetWorldPositionOfVertex((VertexDirection)d), h.GetWorldPositionOfVertex((VertexDirection)(((int)d + 1) % 6)), 0.5f);
				// The midpoint of the two hex centres must lie within 0.01 world units of the
				// hexside's midpoint.
				Assert.True((Vector2.Lerp(h.worldPos, n.worldPos, 0.5f) - middle).magnitude < 0.01f);
			}
		}
		foreach (Direction d in Map.ALL_DIRECTIONS)
		{
			int i = (int)d;
			// Matching names show that CADirection and LocationDirection keep Direction's order.
			Assert.Equal(d.ToString(), ((CADirection)d).ToString());
			Assert.Equal(d.ToString(), ((LocationDirection)d).ToString());
			Assert.Equal(d, Map.GetDirectionOfRotation(Map.ROTATIONS[i] + 360f));
			Assert.Equal(d, Map.GetDirectionOfRotation(Map.ROTATIONS[i] - 360f));
			// Clockwise adds 1 modulo 6, and counterclockwise adds 5, which takes 1 away.
			Assert.Equal((Direction)((i + 1) % 6), Map.TurnDirectionCW(d));
			Assert.Equal((Direction)((i + 5) % 6), Map.TurnDirectionCCW(d));
			for (int steps = -5; steps <= 5; steps++)
			{
				// The + 6 keeps the left operand of % non-negative, since C# % keeps the sign of
				// the dividend: i 0 with steps -5 gives 1.
				Assert.Equal((Direction)((i + steps + 6) % 6), Map.TurnDirectionBy(d, steps));
			}
		}
	}
}
