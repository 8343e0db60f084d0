/*
 * Rounds a fractional count up or down at random so that the expected result equals the input.
 */
using UnityEngine;

namespace CorpseHarvest
{
    /// <summary>
    /// Pure loot math helpers for tests and tuning.
    /// </summary>
    internal static class LootMath
    {
        public static int StochasticRound(float value)
        {
            if (value <= 0f) return 0;

            int whole = Mathf.FloorToInt(value);
            float frac = value - whole;
            // Example: 2.3 gives 3 with probability 0.3, else 2; whole numbers are returned
            // unchanged.
            if (frac > 0f && Random.value < frac)
            {
                whole++;
            }

            return whole;
        }
    }
}
