/*
 * Supplies a creature's health for harvest scaling, in priority order: a configured override, then
 * the spawned prefab's health, then the instance value. Overrides come from a comma-separated list
 * of name:health pairs. The list is parsed into a case-insensitive map and rebuilt only when the
 * config text changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CorpseHarvest
{
    /// <summary>
    /// Parses the configured "prefab:health" list and serves per-creature health overrides.
    /// </summary>
    internal static class CreatureHealthOverrides
    {
        private static string _raw;

        public static float Get(string monsterPrefabName)
        {
            if (string.IsNullOrEmpty(monsterPrefabName))
            {
                return 0f;
            }
            RefreshIfNeeded();
            // Returns 0 for an empty name or a name without an entry, and callers treat 0 as no
            // override.
            return _map.TryGetValue(monsterPrefabName, out float health) ? health : 0f;
        }

        private static void RefreshIfNeeded()
        {
            string raw = ModConfig.CreatureHealthOverrides?.Value ?? string.Empty;
            // The map is cached against the raw text. Since _raw starts null, the first call
            // always builds it, even for an empty setting.
            if (_raw != null && raw == _raw)
            {
                return;
            }
            Dictionary<string, float> map = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
            foreach (string entry in raw.Split(','))
            {
                string trimmed = entry.Trim();
                if (trimmed.Length == 0)
                {
                    continue;
                }
                string[] parts = trimmed.Split(':');
                // Entries without exactly one colon are ignored. For example, "A:800, B:x, C:-5"
                // keeps only A.
                if (parts.Length != 2)
                {
                    continue;
                }
                string key = parts[0].Trim();
                if (key.Length != 0
                    && float.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float health)
                    && !(health <= 0f))
                {
                    map[key] = health;
                }
            }
            // The new map replaces the old one whole, never in place.
            _map = map;
            _raw = raw;
        }

        private static Dictionary<string, float> _map = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Resolves a creature's health from an override, its prefab, or the instance value.
    /// </summary>
    internal static class CreatureHealthResolver
    {
        /// <summary>
        /// The out flags report which source won. prefabHealth stays 0 unless the prefab was the
        /// source.
        /// </summary>
        public static float Resolve(string monsterPrefabName, float instanceHealth, out float prefabHealth, out bool usedOverride, out bool usedPrefab)
        {
            prefabHealth = 0f;
            usedOverride = false;
            usedPrefab = false;
            float overrideHealth = CreatureHealthOverrides.Get(monsterPrefabName);
            if (overrideHealth > 0f)
            {
                usedOverride = true;
                return overrideHealth;
            }
            Character prefabChar = ResolvePrefabCharacter(monsterPrefabName);
            if (prefabChar != null)
            {
                prefabHealth = prefabChar.m_health;
                usedPrefab = true;
                return prefabHealth;
            }
            return instanceHealth;
        }

        public static float ResolveFromPrefab(string monsterPrefabName, Character prefabChar)
        {
            float overrideHealth = CreatureHealthOverrides.Get(monsterPrefabName);
            if (overrideHealth > 0f)
            {
                return overrideHealth;
            }
            // With no override and no prefab this returns 0. Unlike Resolve, there is no instance
            // fallback.
            return prefabChar != null ? prefabChar.m_health : 0f;
        }

        public static Character ResolvePrefabCharacter(string monsterPrefabName)
        {
            if (string.IsNullOrEmpty(monsterPrefabName) || ZNetScene.instance == null)
            {
                return null;
            }
            UnityEngine.GameObject prefab = ZNetScene.instance.GetPrefab(monsterPrefabName);
            return prefab != null ? prefab.GetComponent<Character>() : null;
        }
    }
}
