/*
 * Builds maps in the map editor by driving the Harness with clicks, typed text, a slider and
 * console commands, then checks the result on the live Map objects. Two tests capture a text
 * signature of every hex, save the map under a unique name, close it, load it back and require the
 * same signature. The middle test checks that edits the map cannot take are refused with the
 * code's own messages and leave the map unchanged. The map file is deleted right after loading,
 * before the remaining assertions run, so a failing assertion does not leave it behind in the maps
 * directory.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class MapEditorTests
{
	static string Select(int x, int y)
	{
		// Builds the console line that selects hex (x, y) through the engine's SelectHex command,
		// for example "... 1 1" for hex (1,1); it takes effect only after "click Console Input".
		return "type 0 engine SelectHex true false false " + x + " " + y;
	}

	// Every hex's locations (type, level, height, terrain, rotation, scale, stairwell up) and hexside terrains.
	static string Signature(Map map)
	{
		List<string> lines = new List<string>();
		foreach (Hex h in map.hexagons)
		{
			string line = h.x + "," + h.y + ":";
			// Locations are sorted by type, then level, so the signature does not depend on the
			// order in which the loader rebuilds them.
			foreach (Location l in h.locations.OrderBy(l => l.type).ThenBy(l => l.level))
			{
				// variantType is read only when the terrain is a Building; every other terrain
				// writes 0 there.
				line += " " + l.type + "/" + l.level + "/" + l.height + "/" + l.terrain.GetType().Name + "/" + l.terrain.rotation + "/" + l.terrain.scale + "/" + l.HasStairwellUp()
					+ "/" + l.terrain.GetMyType() + "/" + (l.terrain is Building b ? b.variantType : 0);
			}
			// Hexsides are not sorted, so they keep the order in which the hex holds them.
			foreach (HexSide hs in h.hexSides)
			{
				line += " " + hs.direction + "=" + hs.terrain.GetType().Name;
			}
			lines.Add(line);
		}
		return string.Join("\n", lines);
	}

	[Fact]
	public void MapBuiltInTheEditorComesBackAfterSaveAndLoad()
	{
		Harness h = new Harness();
		WW2T ww2t = h.game.ww2t;
		// The "N" format gives 32 hex digits with no dashes, so each run saves under a name no
		// other run uses.
		string name = "test-map-" + System.Guid.NewGuid().ToString("N");
		// hexes and hexsides are clicked on the map; the road made paved and turned with the slider, the building's last variant
		string output = h.Do("click Edit Map", "click New Map", "click Width Input", "type 4", "click Height Input", "type 3", "click Create",
			"click Hex 1,1 OpenGround", "click Add Road", "click TypeDropdown", "slide RotationSlider 1",
			"click Hex 3,1 OpenGround", "click Add Wood", "click Remove Terrain",
			"click Hex 1,2 OpenGround", "click HexSide Collider South", "click Add Wall",
			"click Hex 3,3 OpenGround", "click Add Grain", "click Hex 2,1 OpenGround", "click Remove Terrain",
			"click Hex 2,2 OpenGround", "click Add Stone Building", "click Location(Clone)", "click Add Building Story", "click Show Console");
		Map map = ww2t.map;
		// A 4 x 3 map plus the ring of offboard hexes gives (4 + 2) x (3 + 2) = 30 hexes.
		Assert.Equal(6 * 5, map.hexagons.Length); // with the ring of offboard hexes
		Assert.Equal(6, map.GetHex(2, 2).GetADJACENTHexes().Count);
		// After Add Building Story the selection points at the new story, which is asserted below
		// to be level 1.
		Location upper = ww2t.selection.GetAttackerLocation();
		Location ground = map.GetHex(2, 2).GetLocationByTypeAndLevel(Location.TYPE_CENTER, 0);
		// The ground level of the building is selected by its id before Add Stairwell, because the
		// selection still holds the upper story.
		output += h.Do("click Console Input", "type 0 engine SelectLocationAdd true false false " + ground.id, "click Add Stairwell");

		Hex road = map.GetHex(1, 1);
		Assert.True(road.GetTerrain().Is(typeof(Road)));
		// Slider value 1 gives a rotation of 60.
		Assert.Equal(60f, road.GetTerrain().rotation);
		Assert.Equal(1, road.GetTerrain().GetMyType());
		Assert.Equal(7, ((Building)map.GetHex(2, 2).GetTerrain()).variantType);
		// The turned road also puts Road terrain on the hex's NorthEast hexside.
		Assert.True(road.GetHexSideByDirection(Direction.NorthEast).terrain.Is(typeof(Road)));
		// The wood was added and then removed, leaving a single location in the hex.
		Assert.Single(map.GetHex(3, 1).locations);
		// The wall drawn on the South hexside of (1,2) shows up as the North hexside of (1,3),
		// because the two hexes share it.
		Assert.True(map.GetHex(1, 3).GetHexSideByDirection(Direction.North).terrain.Is(typeof(Wall)));
		Assert.Equal(1, upper.level);
		Assert.True(ground.HasStairwellUp());
		// Captured before saving, so the loaded map has to reproduce it exactly.
		string built = Signature(map);

		output += h.Do("click Save Map As", "click File Inspector Input", "type " + name, "click Save Map As", "click Close Map", "click Load Map", "click " + name, "click Load", "screen");
		File.Delete(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_MAPS], name));
		// Loading must build a new Map instance, so the signature comparison below is not made
		// against the edited map itself.
		Assert.NotSame(map, ww2t.map);
		Assert.Equal(built, Signature(ww2t.map));
		Assert.Contains("Map loaded", output);
		// This refusal is expected somewhere in the output, while no exception and no failed
		// command may appear.
		Assert.Contains("Cannot remove Center location if there is no external location", output);
		Assert.DoesNotContain("Exception", output);
		Assert.DoesNotContain("failed", output);

		Assert.Contains("Mode\\nMenu", h.Do("click Exit Map Editor", "screen"));
	}

	[Fact]
	public void EditorRefusesWhatDoesNotFitWithTheCodesMessages()
	{
		Harness h = new Harness();
		string output = h.Do("click Edit Map", "click New Map", "click Create", "click Show Console",
			"click Console Input", "type 0 engine SelectHex true false false 30 1",
			"click Console Input", Select(1, 1), "click Add Factory Building",
			"click Console Input", Select(2, 2), "click Add Stone Building", "click Add Building Story", "click Console Input", "type 0 engine SelectLocationAdd true false false 0", "click Add Stairwell");
		// nextLocationID - 1 is the id of the most recently created location, which is the story
		// just added.
		output += h.Do("click Console Input", Select(2, 2), "click Console Input", "type 0 engine SelectLocationAdd true false false " + (h.game.ww2t.map.nextLocationID - 1), "click Remove Stairwell",
			"click Console Input", Select(4, 4), "click Add Wood", "click Console Input", "type 0 engine SelectLocationAdd true false false 49", "click Test LOS",
			"screen");
		// Hex (30, 1) lies outside the default map, and the engine reports the resulting array
		// error.
		Assert.Contains("Command SelectHex failed: Index was outside the bounds of the array.", output);
		Assert.Contains("Command AddFactoryBuilding failed", output);
		// The refused factory leaves hex (1,1) as open ground.
		Assert.True(h.game.ww2t.map.GetHex(1, 1).GetTerrain().Is(typeof(OpenGround)));
		Assert.Contains(Tooltip.TOOLTIP_MAP_EDITOR_STAIRWELL_ADJACENT, output);
		Assert.Contains(Tooltip.TOOLTIP_MAP_EDITOR_STAIRWELL_NONE, output);
		Assert.Contains("hasLOS True hindrance 0", output);
	}

	[Fact]
	public void OtherTerrainsScaleAndStairwellRemovalComeBackAfterSaveAndLoad()
	{
		Harness h = new Harness();
		WW2T ww2t = h.game.ww2t;
		string name = "test-map-" + System.Guid.NewGuid().ToString("N");
		string output = h.Do("click Edit Map", "click New Map", "click Width Input", "type 8", "click Height Input", "type 6", "click Create", "click Show Console",
			"click Console Input", Select(1, 1), "click Add Bridge",
			"click Console Input", Select(2, 1), "click Add Gully",
			"click Console Input", Select(3, 1), "click Add Orchard",
			"click Console Input", Select(4, 1), "click Console Input", "type 0 engine SelectHexSide true false false 4 1 3", "click Add Hedge",
			"click Console Input", Select(6, 3), "click Add Rowhouse Building",
			"click Console Input", Select(2, 4), "click Add Factory Building",
			"click Console Input", Select(7, 1), "click Add Wood Building", "click ScaleInput", "type 2", "click Add Building Story");
		Map map = ww2t.map;
		Location ground = map.GetHex(7, 1).GetLocationByTypeAndLevel(Location.TYPE_CENTER, 0);
		output += h.Do("click Console Input", "type 0 engine SelectLocationAdd true false false " + ground.id, "click Add Stairwell");
		Assert.True(ground.HasStairwellUp());
		// The stairwell is removed before saving, so the saved map has to keep its absence, as
		// well as the scale of 2 typed into ScaleInput.
		output += h.Do("click Remove Stairwell");

		Assert.True(map.GetHex(1, 1).GetTerrain().Is(typeof(Bridge)));
		Assert.Contains(map.GetHex(2, 1).locations, l => l.terrain.Is(typeof(Gully)));
		Assert.True(map.GetHex(4, 1).GetHexSideByDirection((Direction)3).terrain.Is(typeof(Hedge)));
		Assert.True(map.GetHex(6, 3).GetTerrain().Is(typeof(RowhouseBuilding)));
		Assert.True(map.GetHex(2, 4).GetTerrain().Is(typeof(FactoryBuilding)));
		Assert.Equal(2f, ground.terrain.scale);
		Assert.False(ground.HasStairwellUp());
		string built = Signature(map);

		output += h.Do("click Save Map As", "click File Inspector Input", "type " + name, "click Save Map As", "click Close Map", "click Load Map", "click " + name, "click Load");
		File.Delete(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_MAPS], name));
		Assert.Equal(built, Signature(ww2t.map));
		Assert.DoesNotContain("failed", output);
	}
}
