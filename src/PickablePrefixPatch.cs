/*
 * Harmony hooks that feed PickableToInventory. The ZRoutedRpc constructor postfix registers the
 * delivery handler on every RPC router that is created. Each RPC_Pick prefix records the picked
 * object and the sender before the pick runs. The matching Drop prefix then asks TryIntercept and
 * returns false, which skips the vanilla drop, when the loot was diverted. A final prefix stores
 * the local player's move vector from SetControls.
 */
using UnityEngine;
using HarmonyLib;

namespace CorpseHarvest;

// Registers the routed RPC that delivers diverted pickups on the picking player's client.
[HarmonyPatch(typeof(ZRoutedRpc), MethodType.Constructor, new System.Type[] { typeof(bool) })]
internal static class ZRoutedRpc_Ctor_RegisterPatch
{
    private static void Postfix(ZRoutedRpc __instance)
    {
        __instance.Register<ZPackage>(PickableToInventory.RpcName, PickableToInventory.OnPickDeliver);
    }
}

/// <summary>
/// Captures which Pickable instance is initiating a Drop, since the Drop signature itself does not.
/// This prefix stashes sender + the instance in PickableToInventory's context, and the Drop prefix
/// below reads it.
/// </summary>
[HarmonyPatch(typeof(Pickable), "RPC_Pick")]
internal static class Pickable_RPC_Pick_CapturePatch
{
    private static void Prefix(Pickable __instance, long sender)
    {
        PickableToInventory.SetContext(__instance, sender);
    }
}

[HarmonyPatch(typeof(Pickable), "Drop")]
internal static class Pickable_Drop_Patch
{
    private static bool Prefix(Pickable __instance, GameObject prefab, int stack)
    {
        // A Drop not reached through this instance's RPC_Pick finds no matching context and runs
        // unchanged.
        if (!PickableToInventory.ContextMatches(__instance))
        {
            return true;
        }
        // Same offset as Pickable.Drop's own (transform.up or world up, times m_spawnOffset)
        // so diverted loot lands where the vanilla drop would have.
        Vector3 offset = (__instance.m_spawnOffsetLocalTransform ? __instance.transform.up : Vector3.up)
                         * __instance.m_spawnOffset;
        Vector3 position = __instance.transform.position + offset;
        // Harmony skips the original Drop when a prefix returns false, so a successful intercept
        // suppresses the ground spawn.
        return !PickableToInventory.TryIntercept(
            Utils.GetPrefabName(__instance.gameObject),
            PickableToInventory.ContextSenderPeerId,
            prefab, stack, position);
    }
}

// The PickableItem Drop prefix below clamps the stack like PickableItem.Drop: own m_stack if > 0,
// otherwise the item's stack, clamped to 1..max(1, maxStackSize * Game.m_resourceRate).
[HarmonyPatch(typeof(PickableItem), "RPC_Pick")]
internal static class PickableItem_RPC_Pick_CapturePatch
{
    private static void Prefix(PickableItem __instance, long sender)
    {
        PickableToInventory.SetContext(__instance, sender);
    }
}

[HarmonyPatch(typeof(PickableItem), "Drop")]
internal static class PickableItem_Drop_Patch
{
    private static bool Prefix(PickableItem __instance)
    {
        if (!PickableToInventory.ContextMatches(__instance))
        {
            return true;
        }
        // Without an item prefab there is nothing to send, so the vanilla Drop runs.
        if (__instance.m_itemPrefab == null)
        {
            return true;
        }
        // Example: a maxStackSize of 50 with a resource rate of 1.5 gives 75. An m_stack of 0
        // falls back to the item's own stack, and if that is 100 it clamps to 75.
        int maxAmount = (int)System.Math.Round(__instance.m_itemPrefab.m_itemData.m_shared.m_maxStackSize * Game.m_resourceRate);
        int stack = Mathf.Clamp(
            __instance.m_stack > 0 ? __instance.m_stack : __instance.m_itemPrefab.m_itemData.m_stack,
            1,
            Mathf.Max(1, maxAmount));
        // The spawn point for any surplus is raised 0.2 above the object.
        Vector3 position = __instance.transform.position + Vector3.up * 0.2f;
        return !PickableToInventory.TryIntercept(
            Utils.GetPrefabName(__instance.gameObject),
            PickableToInventory.ContextSenderPeerId,
            __instance.m_itemPrefab.gameObject,
            stack,
            position);
    }
}

/// <summary>
/// Remember the local player's last move vector each frame, as passed to Player.SetControls.
/// </summary>
[HarmonyPatch(typeof(Player), "SetControls")]
internal static class Player_SetControls_CapturePatch
{
    public static Vector3 LastMoveDir { get; private set; }

    /// <summary>
    /// Only the local player's calls are recorded; other characters' controls are ignored.
    /// </summary>
    private static void Prefix(Player __instance, Vector3 movedir)
    {
        if (__instance == Player.m_localPlayer)
        {
            LastMoveDir = movedir;
        }
    }
}
