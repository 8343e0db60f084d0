/*
 * Turns a creature's base health into two harvesting factors. SizeTier scales yield by size
 * relative to a reference health. ToughCreatureTiers looks up the weapon damage a creature's
 * health demands and converts the damage actually dealt into a yield fraction. The tier list is
 * parsed from config and cached against its raw text, and it is parsed again only when that text
 * changes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CorpseHarvest;

internal static class SizeTier
{
    public static float ComputeMultiplier(float baseHealth)
    {
        if (ModConfig.SizeScalingEnabled == null || !ModConfig.SizeScalingEnabled.Value)
        {
            return 1f; // Size scaling opt-in off: every creature uses the global slider alone.
        }

        if (baseHealth <= 0f)
        {
            return 1f; // Unknown/unresolved health — leave scaling untouched.
        }

        // The reference is floored at 1, so the ratio below never divides by zero or by a negative
        // number.
        float reference = Mathf.Max(1f, ModConfig.SizeReferenceHealth.Value);
        float smallMin = ModConfig.SizeMinMultiplier.Value;
        float largeMax = ModConfig.SizeMaxMultiplier.Value;

        // Log base 8 of the health ratio to the reference, with the ratio clamped to 1/8..8, so the
        // result runs -1..1 and lerps from 1.0 toward the min or max multiplier.
        float t = Mathf.Log(Mathf.Clamp(baseHealth / reference, 0.125f, 8f), 8f);

        // Example with reference 100: health 800 gives ratio 8 and t = 1, the full max. Health 50
        // gives t = -1/3, so a min of 0.4 yields 1 - 0.6/3 = 0.8.
        if (t < 0f)
        {
            return Mathf.LerpUnclamped(1f, smallMin, -t);
        }
        return Mathf.LerpUnclamped(1f, largeMax, t);
    }
}

/// <summary>
/// Health-threshold → required-damage tiers, parsed from a comma-separated `Health:Damage` list.
/// </summary>
internal static class ToughCreatureTiers
{
    private struct Tier
    {
        public float Health;
        public float Damage;
    }

    private static List<Tier> _tiers = new List<Tier>();
    private static string _raw;

    /// <summary>
    /// Yield multiplier: current damage ÷ required damage, clamped between the configured weak-knife
    /// minimum yield and 1. Returns 1 when no damage is required.
    /// </summary>
    public static float ComputeYieldMultiplier(float requiredDamage, float currentDamage)
    {
        // A zero or negative requirement means no tier applied, so the yield is full.
        if (requiredDamage <= 0f)
        {
            return 1f;
        }

        // Example: required 40 and dealt 20 gives 0.5. With a floor of 0.6 the result rises to
        // 0.6, and dealt 60 caps at 1.
        float floor = ModConfig.WeakKnifeMinYield != null
            ? Mathf.Clamp01(ModConfig.WeakKnifeMinYield.Value)
            : 0f;
        return Mathf.Clamp(currentDamage / requiredDamage, floor, 1f);
    }

    /// <summary>
    /// Damage of the highest tier whose health threshold the creature meets; 0 when no tier applies.
    /// </summary>
    public static float GetRequiredDamage(float baseHealth)
    {
        RefreshIfNeeded();
        if (baseHealth <= 0f || _tiers.Count == 0)
        {
            return 0f;
        }
        float required = 0f;
        // Tiers are sorted by ascending health, so the last matching tier is the highest one met.
        // With "300:20,1000:40", health 500 needs 20, 1500 needs 40 and 100 needs 0.
        foreach (Tier tier in _tiers)
        {
            if (baseHealth >= tier.Health)
            {
                required = tier.Damage;
            }
        }
        return required;
    }

    private static void RefreshIfNeeded()
    {
        string raw = ModConfig.ToughCreatureTiers?.Value ?? string.Empty;
        // _raw is null until the first parse, so even an empty setting is parsed once, and later
        // calls with the same text return early.
        if (_raw != null && raw == _raw)
        {
            return;
        }
        var list = new List<Tier>();
        foreach (string pair in raw.Split(','))
        {
            string trimmed = pair.Trim();
            if (trimmed.Length == 0)
            {
                continue;
            }
            // Entries without exactly one colon, or with a number that cannot be parsed, are
            // skipped without notice.
            string[] parts = trimmed.Split(':');
            if (parts.Length != 2)
            {
                continue;
            }
            // Invariant culture means a decimal point is read the same way under every system
            // locale.
            if (float.TryParse(parts[0].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float health)
                && float.TryParse(parts[1].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float damage))
            {
                list.Add(new Tier { Health = health, Damage = damage });
            }
        }
        list.Sort((a, b) => a.Health.CompareTo(b.Health));
        _tiers = list;
        _raw = raw;
    }
}
