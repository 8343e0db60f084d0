/*
 * Answers whether a picked object's prefab name is on the configured opt-out list. The
 * comma-separated setting is parsed into a case-insensitive set and cached together with its raw
 * text. Each lookup compares the current text with the cached text and parses again only when it
 * has changed.
 */
using System;
using System.Collections.Generic;

namespace CorpseHarvest;

/// <summary>
/// Opt-out list for <see cref="PickableToInventory"/>'s Pickable.Drop/PickableItem.Drop
/// interception, keyed by the originating object's prefab name. Re-parsed whenever the raw config
/// string changes, so edits at runtime take effect without restarting.
/// </summary>
internal static class PickableInventoryExclusion
{
    private static HashSet<string> _excluded;
    private static string _excludedRaw;

    public static bool IsExcluded(string prefabName)
    {
        if (string.IsNullOrEmpty(prefabName))
        {
            return false;
        }
        RefreshIfNeeded();
        return _excluded.Contains(prefabName);
    }

    private static void RefreshIfNeeded()
    {
        string raw = ModConfig.PickablesToInventoryExcluded?.Value ?? string.Empty;
        if (_excluded != null && raw == _excludedRaw)
        {
            return;
        }
        _excluded = Parse(raw);
        _excludedRaw = raw;
    }

    private static HashSet<string> Parse(string csv)
    {
        // Entries are trimmed and blanks are dropped, so "a, ,B" yields {a, B}, and a lookup of
        // "b" matches.
        var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (string part in csv.Split(','))
        {
            string trimmed = part.Trim();
            if (trimmed.Length > 0)
            {
                set.Add(trimmed);
            }
        }
        return set;
    }
}
