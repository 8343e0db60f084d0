/*
 * Keeps Korean display names for config entries and flips them whenever the game language changes.
 * Register captures an entry's ConfigurationManagerAttributes and applies the current language at
 * once. Tick is polled and rewrites every registered entry only on a language flip. Both share the
 * static entry list and the last-seen language flag.
 */
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;

namespace CorpseHarvest
{
    /// <summary>
    /// Makes the configuration manager (F1) show Korean option and section names.
    /// Each registered entry's <see cref="ConfigurationManagerAttributes"/> instance
    /// gets its display name and category swapped to Korean when the Valheim language
    /// is Korean, and back to null (falls back to the English key/section) otherwise.
    /// </summary>
    internal static class ConfigDisplayLocalization
    {
        /// <summary>
        /// Pairs the attributes object taken from a config entry's tags with that entry's Korean
        /// names, so Apply can switch it without looking the entry up again.
        /// </summary>
        private sealed class Entry
        {
            public ConfigurationManagerAttributes Attrs = null!;
            public string KoreanKey = null!;
            public string? KoreanSection;
        }

        /// <summary>
        /// Keyed by the English section name exactly as passed to the config binding; a section
        /// missing here keeps its English category even in Korean.
        /// </summary>
        private static readonly Dictionary<string, string> SectionKoreanDisplay = new()
        {
            ["General"] = "일반 (General)",
            ["Interaction"] = "상호작용 (Interaction)",
            ["Harvesting"] = "해체 (Harvesting)",
            ["Jackpot"] = "대박 (Jackpot)",
            ["Trophy"] = "트로피 (Trophy)",
            ["Highlight"] = "강조 (Highlight)",
            ["Classification"] = "분류 (Classification)",
            ["Auto Loot"] = "자동 습득 (Auto Loot)",
            ["Freshness"] = "신선도 (Freshness)",
            ["Bone Pile"] = "뼈 더미 (Bone Pile)",
            ["Harvest Effects"] = "해체 효과 (Harvest Effects)",
        };

        private static readonly List<Entry> _entries = new();
        /// <summary>
        /// Null until the first Tick, so that first call always applies the language to every
        /// entry, even if it matches what Register already set.
        /// </summary>
        private static bool? _lastKorean;

        /// <summary>
        /// Registers <paramref name="configEntry"/> for Korean/English display-name
        /// switching and applies the current language to it right away.
        /// </summary>
        public static void Register(ConfigEntryBase configEntry, string koreanKeyDisplay)
        {
            // A null Description or Tags, or no matching tag, all end in null here; if several
            // tags match, only the first is used.
            ConfigurationManagerAttributes? attrs = configEntry.Description?.Tags?.OfType<ConfigurationManagerAttributes>().FirstOrDefault();
            if (attrs == null)
            {
                // No ConfigurationManager tag — log so the skipped entry shows up in the
                // diagnostics instead of failing silently.
                ModLog.Warn($"ConfigDisplayLocalization: no ConfigurationManagerAttributes tag found on '{configEntry.Definition.Section}/{configEntry.Definition.Key}' — Korean F1 display name skipped for this setting (English name still shown as usual).");
                return;
            }

            SectionKoreanDisplay.TryGetValue(configEntry.Definition.Section, out var koreanSection);
            var entry = new Entry { Attrs = attrs, KoreanKey = koreanKeyDisplay, KoreanSection = koreanSection };
            _entries.Add(entry);
            // Register does not touch _lastKorean, so a later Tick still decides on its own
            // whether to reapply.
            Apply(entry, IsKorean());
        }

        /// <summary>Re-applies the current language only when it changes since last check.</summary>
        public static void Tick()
        {
            bool korean = IsKorean();
            // If the language goes from English to Korean, the stored false differs from true, so
            // all entries update once; later ticks return here until it changes again.
            if (_lastKorean == korean) return;
            _lastKorean = korean;

            foreach (var entry in _entries) Apply(entry, korean);
        }

        private static bool IsKorean()
            => Localization.instance != null && Localization.instance.GetSelectedLanguage() == "Korean";

        private static void Apply(Entry entry, bool korean)
        {
            entry.Attrs.DispName = korean ? entry.KoreanKey : null;
            entry.Attrs.Category = korean ? entry.KoreanSection : null;
        }
    }
}
