/*
 * Describes one corner of a hex by its owning hex and VertexDirection, and keeps the corner's
 * world position. Selection and deselection of the corner go to the view manager together with the
 * acting side.
 */
using UnityEngine;

public class HexVertex
{
    // vertex positions relative to the hex centre for a hex of radius MapEditor.Radius7, indexed by VertexDirection
    public static Vector2[] VERTEX_WORLD_POSITIONS = new Vector2[]
    {
        new Vector2(-MapEditor.Radius7 / 2f, MapEditor.Y_DISTANCE / 2f),
        new Vector2(MapEditor.Radius7 / 2f, MapEditor.Y_DISTANCE / 2f),
        new Vector2(MapEditor.Radius7, 0f),
        new Vector2(MapEditor.Radius7 / 2f, -MapEditor.Y_DISTANCE / 2f),
        new Vector2(-MapEditor.Radius7 / 2f, -MapEditor.Y_DISTANCE / 2f),
        new Vector2(-MapEditor.Radius7, 0f)
    };

    public Hex hex;
    public VertexDirection direction;
    public Vector2 worldPos;

    public HexVertex(Hex hex_, VertexDirection direction_)
    {
        hex = hex_;
        direction = direction_;
        // The hex computes this once here, so worldPos is a stored copy that later changes to the
        // hex do not update.
        worldPos = hex.GetWorldPositionOfVertex(direction);
    }

    public void Select(string actor)
    {
        hex.GetWW2T().game.vM.Display("SelectHexVertex", new object[] { this, actor });
    }

    public void Deselect(string actor)
    {
        hex.GetWW2T().game.vM.Display("DeselectHexVertex", new object[] { this, actor });
    }
}
