/*
 * Hooks the ragdoll lifecycle so that each corpse carries a CorpseInteraction. Awake attaches the
 * component, Setup passes it the death facts, SpawnLoot holds the loot until spawning is allowed,
 * and DestroyNow applies expiry loot to a corpse that is still harvestable when it disappears.
 * Two display patches add text for tagged knives and for bone piles.
 */
using HarmonyLib;
using UnityEngine;

namespace CorpseHarvest
{
    /// <summary>
    /// Attaches a CorpseInteraction to every ragdoll as it is created.
    /// </summary>
    [HarmonyPatch(typeof(Ragdoll), "Awake")]
    internal static class Ragdoll_Awake_Patch
    {
        private static void Postfix(Ragdoll __instance)
        {
            // The component is added only when none is present, so a ragdoll never ends up with
            // two of them.
            if (__instance.GetComponent<CorpseInteraction>() == null)
            {
                CorpseInteraction corpse = __instance.gameObject.AddComponent<CorpseInteraction>();
                ModLog.Diag($"Ragdoll.Awake -> attached to '{__instance.gameObject.name}' " +
                    $"state={corpse.State} layer={LayerMask.LayerToName(__instance.gameObject.layer)}");
            }
        }
    }

    /// <summary>
    /// Captures the death facts once the ragdoll has been set up.
    /// </summary>
    [HarmonyPatch(typeof(Ragdoll), "Setup")]
    internal static class Ragdoll_Setup_Patch
    {
        private static void Postfix(Ragdoll __instance, CharacterDrop characterDrop, int level)
        {
            CorpseInteraction corpse = __instance.GetComponent<CorpseInteraction>();
            // A ragdoll without the component is left untouched instead of throwing.
            if (corpse == null)
            {
                return;
            }
            // Stores the drop component and creature level from Setup's arguments on the corpse
            // for the later harvest.
            corpse.StampDeathInfo(characterDrop, level);
        }
    }

    /// <summary>
    /// Holds a corpse's loot until spawning is allowed: the original SpawnLoot runs only for a ragdoll
    /// without a CorpseInteraction or one whose SpawnAllowed is set.
    /// </summary>
    [HarmonyPatch(typeof(Ragdoll), "SpawnLoot")]
    internal static class Ragdoll_SpawnLoot_Patch
    {
        private static bool Prefix(Ragdoll __instance)
        {
            CorpseInteraction corpse = __instance.GetComponent<CorpseInteraction>();
            return corpse == null || corpse.SpawnAllowed;
        }
    }

    /// <summary>
    /// When a harvestable corpse is destroyed without having been harvested, applies the expiry loot
    /// unless spawning has already been allowed.
    /// </summary>
    [HarmonyPatch(typeof(Ragdoll), "DestroyNow")]
    internal static class Ragdoll_DestroyNow_Patch
    {
        private static void Prefix(Ragdoll __instance)
        {
            CorpseInteraction corpse = __instance.GetComponent<CorpseInteraction>();
            // Corpses that are not in the Harvestable state are destroyed without any extra
            // handling.
            if (corpse == null || corpse.State != CorpseState.Harvestable)
            {
                return;
            }
            // When spawning is already allowed, expiry loot is skipped and the corpse's own loot
            // path stands.
            if (corpse.SpawnAllowed)
            {
                return;
            }
            corpse.ApplyExpiryLoot();
        }
    }

    /// <summary>
    /// Appends the harvest knife line to the tooltip of tagged items.
    /// </summary>
    [HarmonyPatch(typeof(ItemDrop.ItemData), nameof(ItemDrop.ItemData.GetTooltip), typeof(int))]
    internal static class ItemData_GetTooltip_Patch
    {
        private static void Postfix(ItemDrop.ItemData __instance, ref string __result)
        {
            if (HarvestKnifeTag.IsTagged(__instance))
            {
                // This runs on every tooltip build, so the line is appended to a freshly built
                // string each time.
                __result += HarvestText.KnifeTooltipLine;
            }
        }
    }

    /// <summary>
    /// Shows the animal bones name on bone piles left by a harvest.
    /// </summary>
    [HarmonyPatch(typeof(Pickable), nameof(Pickable.GetHoverName))]
    internal static class Pickable_GetHoverName_Patch
    {
        private static void Postfix(Pickable __instance, ref string __result)
        {
            if (__instance.GetComponent<BeastBonePileMarker>() != null)
            {
                // The whole hover name is replaced, not appended to, for piles carrying the
                // marker.
                __result = HarvestText.AnimalBonesName;
            }
        }
    }
}
