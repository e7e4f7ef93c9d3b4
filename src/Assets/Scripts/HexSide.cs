/*
 * Holds one side of a hex: its direction and terrain, with terrainID as the serialized form of the
 * terrain. Selection and deselection of the side are forwarded to the view manager.
 */
using System.Xml.Serialization;

public class HexSide
{
    // saved in the map file
    public Direction direction;
    public int terrainID;

    /// <summary>
    /// XmlSerializer does not write these, and the parameterless constructor does not set them, so
    /// after loading only direction and terrainID carry values.
    /// </summary>
    [XmlIgnore]
    public Terrain2D terrain;
    [XmlIgnore]
    public Hex hex;

    public HexSide()
    {
    } //needed for serialization

    public HexSide(Hex hex_, Direction direction_, Terrain2D terrain_)
    {
        hex = hex_;
        direction = direction_;
        SetTerrain(terrain_);
    }

    public void SetTerrain(Terrain2D terrain_)
    {
        terrain = terrain_;
        terrainID = terrain_.terrainID;
    }

    public bool IsWallOrHedge()
    {
        return terrain.Is(typeof(Wall)) || terrain.Is(typeof(Hedge));
    }

    public void Select(string actor)
    {
        hex.GetWW2T().game.vM.Display("SelectHexSide", new object[] { this, actor });
    }

    public void Deselect(string actor)
    {
        hex.GetWW2T().game.vM.Display("DeselectHexSide", new object[] { this, actor });
    }
}
