using UnityEngine;

/// <summary>
/// Result of a roll of one or more dice: the single dice in result, their sum, and whether two or more dice show the same number
/// </summary>
public class DiceRoll
{
    public int[] result;
    public int sum;
    public bool isDoubles;

    // **********************************************************   Constructors

    public DiceRoll()
    {
    }

    public DiceRoll(int[] result_)
    {
        result = result_;
        sum = 0;
        foreach (int die in result)
        {
            sum += die;
        }
        isDoubles = result.Length > 1;
        foreach (int die in result)
        {
            isDoubles = isDoubles && die == result[0];
        }
    }

    // **********************************************************   Methods

    /// <summary>
    /// Chance in percent that a DR (two dice) is equal to or less than target
    /// </summary>
    public static float GetChance(int target)
    {
        int hits = 0;
        for (int die1 = 1; die1 <= 6; die1++)
        {
            for (int die2 = 1; die2 <= 6; die2++)
            {
                if (die1 + die2 <= target)
                {
                    hits++;
                }
            }
        }
        return Mathf.Round(hits * 100f / 36f);
    }
}
