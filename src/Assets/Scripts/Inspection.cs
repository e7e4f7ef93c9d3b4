/*
 * Tracks what the player is inspecting: one map hex, and the player counters of one owner in a
 * possibly different hex. It sends view messages when either changes. The inspect methods do
 * nothing when asked for the same target again. `Refresh` gets around that by caching the targets,
 * clearing them and inspecting them again, so the view is redrawn.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
public class Inspection : AbstractFact
{

    public Hex counterStackHex;
    public Hex mapHex;
    public List<PlayerCounter> stackCounters;
    public string side;

    public Inspection()
    {
        priority = 50;
        // The list must exist before `Reset`, which clears it.
        stackCounters = new List<PlayerCounter>();
        Reset();
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
        vM.Log("Inspection created");
    }

    public void Clear()
    {
        Reset();
    }

    public void Refresh()
    {
        Hex counterStackHexCached = counterStackHex;
        Hex mapHexCached = mapHex;
        string sideCache = side;
        UninspectCounterStack();
        UninspectHex();
        InspectHex(mapHexCached);
        // Sent here as well because `InspectHex` skips its own message when the cached hex was
        // null, since it then equals the cleared `mapHex`.
        vM.Display("InspectHex", new object[] { this });
        InspectCounterStack(counterStackHexCached, sideCache);
    }

    public void InspectHex(Hex h)
    {
        if (mapHex == h)
        {
            // don't do anything
        }
        else
        {
            mapHex = h;
            vM.Display("InspectHex", new object[] { this });
        }
    }

    void UninspectHex()
    {
        if (mapHex != null)
        {
            ResetHexInspection();
        }
    }

    public void InspectCounterStack(Hex h, string owner)
    {
        // Runs only when the hex or owner changes; the display message is sent only for a
        // non-empty stack.
        if (counterStackHex != h || owner != side)
        {
            ResetCounterInspection();
            AddPlayerCounters(h, owner);
            if (stackCounters.Count > 0)
            {
                vM.Display("InspectCounterStack", null);
            }
        }
    }

    public void UninspectCounterStack()
    {
        if (counterStackHex != null)
        {
            ResetCounterInspection();
            vM.Display("UninspectCounterStack", null);
        }
    }

    void AddPlayerCounters(Hex h, string owner)
    {
        counterStackHex = h;
        side = owner;
        stackCounters.AddRange(h.GetPlayerCounters(owner));
    }

    void Reset()
    {
        counterStackHex = null;
        mapHex = null;
        stackCounters.Clear();
        side = string.Empty;
    }

    void ResetCounterInspection()
    {
        counterStackHex = null;
        stackCounters.Clear();
        side = string.Empty;

    }

    void ResetHexInspection()
    {
        mapHex = null;
    }
}
