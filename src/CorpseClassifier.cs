/*
 * Answers whether a dead creature's prefab name is on the Excluded Creatures setting, so its corpse
 * keeps the vanilla instant drop. The comma-separated setting is parsed into a case-insensitive set
 * and cached with its raw text; a lookup parses again only when that text has changed.
 */
using System;
using System.Collections.Generic;

namespace CorpseHarvest
{
    /// <summary>
    /// Name-based exclusion for <see cref="CorpseInteraction.TryFinalizeClassification"/>.
    /// </summary>
    internal static class CorpseClassifier
    {
        private static HashSet<string> _excluded;
        private static string _excludedRaw;

        /// <summary>True when the name is listed; an empty name is never excluded.</summary>
        public static bool IsNameExcluded(string monsterName)
        {
            if (string.IsNullOrEmpty(monsterName)) return false;
            string raw = ModConfig.ExcludedCreatures?.Value ?? string.Empty;
            if (_excluded == null || raw != _excludedRaw)
            {
                // Entries are trimmed and blanks dropped, so "Troll, ,boar" yields {Troll, boar}.
                var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (string part in raw.Split(','))
                {
                    string trimmed = part.Trim();
                    if (trimmed.Length > 0) set.Add(trimmed);
                }
                _excluded = set;
                _excludedRaw = raw;
            }
            return _excluded.Contains(monsterName);
        }
    }
}
