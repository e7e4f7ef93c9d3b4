/*
 * Checks and records a declaration that selected attacking units in a gully Location will move
 * into crest status against one chosen hexside of that hex. Test validates the current selection
 * and caches the units, Location and HexSide it found, and Command_Crest runs Test again and then
 * acts on those cached fields. As a result, the cached fields always match the selection at the
 * moment of the command. Units are only marked here; the event text tells the player that a later
 * move performs the actual crest entry.
 */
using System.Collections.Generic;

/// <summary>
/// Declare in incident fire phase (infantry phase for attacker only) intend of going into crest without moving
/// </summary>
public class CrestRule : AbstractPhaseRule
{
    /// <summary>
    /// Units that passed every per-unit check in the last Test call; Command_Crest declares the
    /// crest move on exactly this list.
    /// </summary>
    private List<Unit> units;
    /// <summary>
    /// Location the attacker selected, which must be gully terrain and must not be a bridge hex.
    /// </summary>
    private Location location;
    /// <summary>
    /// The one selected hexside. It must lie on the Location's hex and must not itself be gully
    /// terrain.
    /// </summary>
    private HexSide hexSide;

    public CrestRule(Phase phase_)
        : base(phase_)
    {
        priority = 150;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public override bool Test_UI(string actor)
    {
        bool canDo = Test(actor);
        // On failure the button is disabled and the tooltip keeps the reason that Test set, so the
        // player can ask why through Command_AskCanCrest.
        if (canDo)
        {
            vM.Display("EnableButton", "Declare\nCrest Move");
            tooltip = "Declare going into crest position with next move";
        }
        else
        {
            vM.Display("DisableButton", "Declare\nCrest Move");
        }

        return canDo;
    }

    public override bool Test(string actor)
    {
        // Checks run in order. Once one fails, the canDo guards on the later checks stop them from
        // replacing its tooltip.
        canDo = base.Test(actor);

        if (actor != ww2t.scenario.attacker)
        {
            tooltip = Tooltip.TOOLTIP_ACTING_PLAYER;
            canDo = false;
        }

        if (canDo && ww2t.selection.GetAttackerLocation() == null)
        {
            tooltip = Tooltip.TOOLTIP_CREST_SELECT_DEPRESSION_LOC;
            canDo = false;
        }

        if (canDo)
        {
            location = ww2t.selection.GetAttackerLocation();
            // The crest declaration only applies to a selected Location whose terrain is a Gully.
            if (!location.terrain.Is(typeof(Gully)))
            {
                tooltip = Tooltip.TOOLTIP_CREST_DEPRESSION;
                canDo = false;
            }
        }

        if (canDo)
        {
            units = new List<Unit>();
            Location locationFrom = null;
            // The first unit fixes the source Location and every later unit must share it. Any
            // failing check breaks out, so units is only complete when canDo stays true.
            foreach (Unit u in ww2t.selection.GetUnits(actor, actor))
            {
                if (locationFrom == null)
                {
                    locationFrom = u.location;
                }
                else if (u.location != locationFrom)
                {
                    tooltip = Tooltip.TOOLTIP_CREST_SAME_LOC;
                    canDo = false;
                    break;
                }

                if (u.IsOffboard())
                {
                    tooltip = Tooltip.TOOLTIP_CREST_OFFBOARD;
                    canDo = false;
                    break;
                }

                if (u.hasMoveEnded)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MOVE_ENDED;
                    canDo = false;
                    break;
                }

                if (u.hasPrepFired)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PREP_FIRED;
                    canDo = false;
                    break;
                }

                // A unit that has already declared a crest move or already holds crest status
                // cannot declare again.
                if (u.hasDeclaredCrestMove || u.hasCrestStatus)
                {
                    tooltip = Tooltip.TOOLTIP_CREST_ALREADY;
                    canDo = false;
                    break;
                }

                if (u.isBoundingFire)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BOUNDING_FIRE;
                    canDo = false;
                    break;
                }

                if (u.HasUsedWeapon())
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_SW_USED;
                    canDo = false;
                    break;
                }

                if (!u.IsInGoodOrder())
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_GOOD_ORDER;
                    canDo = false;
                    break;
                }

                units.Add(u);
            }
        }

        if (canDo && location == null)
        {
            tooltip = Tooltip.TOOLTIP_CREST_LOC;
            canDo = false;
        }

        // This runs after the Location null check, because location.hex would throw if no Location
        // were set.
        if (canDo && location.hex.IsBridge())
        {
            tooltip = Tooltip.TOOLTIP_CREST_BRIDGE;
            canDo = false;
        }

        if (canDo)
        {
            hexSide = null;
            // Exactly one hexside is allowed. The first one is taken, and a second one fails at
            // once.
            foreach (HexSide hs in ww2t.selection.GetHexSides(actor))
            {
                if (hexSide == null)
                {
                    hexSide = hs;
                }
                else
                {
                    tooltip = Tooltip.TOOLTIP_CREST_HEX_SIDE;
                    canDo = false;
                    break;
                }

                // The hexside must belong to the same hex as the selected Location, otherwise the
                // crest would face a different hex.
                if (hexSide.hex != location.hex)
                {
                    tooltip = Tooltip.TOOLTIP_CREST_HEX_SIDE_LOC;
                    canDo = false;
                    break;
                }

                if (hexSide.terrain.Is(typeof(Gully)))
                {
                    tooltip = Tooltip.TOOLTIP_CREST_HEX_SIDE_GULLY;
                    canDo = false;
                    break;
                }
            }
        }

        // If the loop found no selected hexside at all, this check fails with the same tooltip as
        // a hexside on the wrong hex.
        if (canDo && hexSide == null)
        {
            tooltip = Tooltip.TOOLTIP_CREST_HEX_SIDE_LOC;
            canDo = false;
        }

        // An empty unit selection passes the loop unchanged, so it is rejected here.
        if (canDo && units.Count == 0)
        {
            tooltip = Tooltip.TOOLTIP_CREST_UNITS;
            canDo = false;
        }

        return canDo;
    }

    public bool Command_Crest(string actor)
    {
        // Test is run again so that units, location and hexSide come from the current selection
        // and not from an earlier UI test.
        bool canDo = Test(actor);

        if (canDo)
        {
            ViewEvent viewEvent = new ViewEvent(location);
            viewEvent.AddLine();
            viewEvent.AddValue("Move into Crest position declared");
            viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), UnityEngine.Color.blue);
            viewEvent.AddLine();
            string unitsString = string.Empty;
            foreach (Unit unit in units)
            {
                unitsString += "#" + unit.id + " ";
                // Each unit stores the chosen hexside with its declaration. The Refresh that
                // follows updates its display.
                unit.DeclareCrestMove(hexSide);
                unit.Refresh();
            }
            viewEvent.AddValue("Units " + unitsString);
            viewEvent.AddLine();
            viewEvent.AddValue("Perform move to actually move units into crest");
            ww2t.game.vM.Display("ShowEvent", viewEvent);

            // The declaration is followed by MovementPhase.GrantMFWouldBeBonuses for the acting
            // side, the same call DeclareEntrenchRule makes after its declaration.
            MovementPhase.GrantMFWouldBeBonuses(ww2t, actor);

            // Re-testing the phase rules updates every button, because the declared units now fail
            // this rule's own already-declared check.
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }

        return canDo;
    }

    public bool Command_AskCanCrest(string actor, string item)
    {
        // Always returns true; it only shows the tooltip that the last Test left for the given
        // item.
        ShowTooltip(actor, item);
        return true;
    }
}
