using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dice of the game. Rolls with UnityEngine.Random, which the match start seeds alike on both players' devices;
/// rolls that came from a log file or from the other player (logFileRolls) are used first, in their order; a roll of
/// its own is sent to the other player, before the command that made it.
/// Every roll goes to the log file being written, so that reading it replays the same rolls.
/// </summary>
public class Dice : AbstractFact
{
    public List<int> logFileRolls;

    // **********************************************************   Constructors

    public Dice()
    {
        logFileRolls = new List<int>();
    }

    // **********************************************************   Methods

    /// <summary>
    /// Rolls numberOfDice dice, each from min to max
    /// </summary>
    public DiceRoll Roll(int numberOfDice, int min, int max)
    {
        int[] result = new int[numberOfDice];
        for (int i = 0; i < numberOfDice; i++)
        {
            if (logFileRolls.Count > 0)
            {
                result[i] = logFileRolls[0];
                logFileRolls.RemoveAt(0);
            }
            else
            {
                result[i] = Random.Range(min, max + 1);
                // the other player does the command with the same roll
                if (ww2t.game.net.netSync != null)
                {
                    ww2t.game.net.netSync.SendDiceRoll(result[i]);
                }
            }
            ww2t.LogDiceRoll(result[i]);
        }
        return new DiceRoll(result);
    }

    public void ResetLogRolls()
    {
        logFileRolls.Clear();
    }

    /// <summary>
    /// Random selection among count items: a dr for each item (key), with the index of the item (value), from the highest dr down.
    /// The items of the highest dr are selected; callers needing more go on one dr at a time.
    /// </summary>
    public SortedList<int, int> RandomSelection(int count)
    {
        SortedList<int, int> selection = new SortedList<int, int>(new DuplicateKeyComparerHighToLow<int>());
        for (int i = 0; i < count; i++)
        {
            selection.Add(Roll(1, 1, 6).sum, i);
        }
        return selection;
    }

    /// <summary>
    /// Random selection of units: the unit(s) with the highest dr
    /// </summary>
    public List<Unit> RandomSelectUnits(IEnumerable<Unit> units_)
    {
        List<Unit> units = new List<Unit>(units_);
        List<Unit> selected = new List<Unit>();
        int highestDR = 0;
        foreach (KeyValuePair<int, int> kvp in RandomSelection(units.Count))
        {
            if (kvp.Key < highestDR)
            {
                break;
            }
            highestDR = kvp.Key;
            selected.Add(units[kvp.Value]);
        }
        return selected;
    }
}
