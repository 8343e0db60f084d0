/*
 * Writes a one-shot diagnostic table with one line per creature prefab in the loaded scene,
 * showing how each would be scored: resolved base health, size multiplier, required weapon damage,
 * bone-pile exclusion, bone-pile scale and which pile kind would spawn. It does nothing unless
 * logging is enabled and the scene is loaded, and it leaves out players and bosses. Plugin.Update
 * calls it once, after the local player exists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CorpseHarvest;

internal static class MonsterHealthTable
{
    public static void LogOnce()
    {
        if (ModConfig.EnableLogs == null || !ModConfig.EnableLogs.Value)
        {
            return;
        }
        if (ZNetScene.instance == null)
        {
            return;
        }
        List<string> names = ZNetScene.instance.GetPrefabNames();
        if (names == null)
        {
            return;
        }

        List<string> lines = new List<string>();
        foreach (string name in names)
        {
            if (string.IsNullOrEmpty(name))
            {
                continue;
            }
            GameObject prefab = ZNetScene.instance.GetPrefab(name);
            Character chr = prefab != null ? prefab.GetComponent<Character>() : null;
            if (chr == null || chr.IsPlayer() || chr.m_boss)
            {
                continue;
            }
            float baseHealth = CreatureHealthResolver.ResolveFromPrefab(name, chr);
            float sizeMult = SizeTier.ComputeMultiplier(baseHealth);
            float reqDamage = ToughCreatureTiers.GetRequiredDamage(baseHealth);
            bool bonePileExcluded = BonePileSpawner.IsExcluded(name);
            float bonePileScale = BonePileSpawner.ComputeBonePileScale(baseHealth);
            // Pile kind is chosen in order: excluded names get none, beast creatures get beast
            // only when the beast factory has a pile, and anything else gets human only once the
            // cloned prefab exists; otherwise none.
            string pileKind;
            if (bonePileExcluded)
            {
                pileKind = "none";
            }
            else if (BonePileSpawner.IsBeastCreature(name) && BeastBonePileFactory.HasAny)
            {
                pileKind = "beast";
            }
            else if (BonePileFactory.ClonedPrefab != null)
            {
                pileKind = "human";
            }
            else
            {
                pileKind = "none";
            }

            lines.Add(
                string.Format("{0,-28} baseHealth={1,6:0} sizeMult={2,4:0.00} ", name, baseHealth, sizeMult)
                + string.Format("requiredDamage={0,5:0} boneExcluded={1} ", reqDamage, bonePileExcluded)
                + string.Format("bonePileScale={0,4:0.00} pileKind={1,-5}", bonePileScale, pileKind));
        }
        // The count covers only the rows kept by the filters above.
        ModLog.Diag($"MonsterHealthTable: {lines.Count} creature prefab(s) (players/bosses excluded):");
        foreach (string l in lines)
        {
            ModLog.Diag("  " + l);
        }
    }
}
