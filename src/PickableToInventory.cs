/*
 * Diverts pickups straight into the picking player's inventory. The Harmony prefixes record which
 * object is being picked and by whom. The Drop prefixes then call TryIntercept, which either
 * declines, so the game's ground drop proceeds, or packs the prefab hash, stack and position into
 * a routed RPC aimed at the picker. OnPickDeliver runs on that client, asks InventoryFit how much
 * fits by space and weight, adds that much, and spawns the remainder on the ground at the pick
 * point. A separate audit lists other mods' patches on the same pickup classes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace CorpseHarvest;

/// <summary>
/// Diversion layer for vanilla resource pickups that resolve through Pickable.Drop/PickableItem.Drop.
/// When enabled, the ground spawn is cancelled and the loot is sent to the picker's client over a
/// routed RPC, which adds what fits to the inventory and drops the surplus at the pick position.
/// </summary>
internal static class PickableToInventory
{
    /// <summary>
    /// The ZRoutedRpc constructor patch registers this same name, and TryIntercept sends under it,
    /// so both sides must use the same string for deliveries to be handled.
    /// </summary>
    public const string RpcName = "CH_PickDeliver";

    // Context captured by the Pickable.RPC_Pick / PickableItem.RPC_Pick prefixes and read by the
    // Drop prefixes to learn which object initiated the Drop and who the sender is, since the Drop
    // signature carries neither a reference to the calling object nor a sender peer id.
    private static object s_contextSource;
    private static long s_contextSender;

    /// <summary>
    /// Overwritten on every pick. The Drop prefixes compare the stored source by reference, so a
    /// Drop from any other object finds no match and is left alone.
    /// </summary>
    public static void SetContext(object source, long senderPeerId)
    {
        s_contextSource = source;
        s_contextSender = senderPeerId;
    }

    public static bool ContextMatches(object source)
    {
        return ReferenceEquals(s_contextSource, source);
    }

    public static long ContextSenderPeerId => s_contextSender;

    /// <summary>
    /// Called by the Drop patches. Returns true if the drop was diverted (caller should suppress the
    /// original ground spawn); false if the feature is off, the source is excluded, the sender can't
    /// be reached right now, or the item has no prefab hash.
    /// </summary>
    public static bool TryIntercept(
        string sourcePrefabName,
        long senderPeerId,
        GameObject itemPrefab,
        int stack,
        Vector3 position)
    {
        // Every false return leaves the vanilla ground drop in place, so nothing is lost when
        // diversion is declined.
        if (!ModConfig.PickablesToInventory.Value)
        {
            return false;
        }
        if (stack <= 0 || itemPrefab == null)
        {
            return false;
        }
        // Source-object filter: an opt-out list of prefab names that keep the normal ground drop.
        if (PickableInventoryExclusion.IsExcluded(sourcePrefabName))
        {
            return false;
        }
        if (ObjectDB.instance == null)
        {
            return false;
        }
        // Local-host case: the sender is us, so no reachability check is needed.
        bool isLocal = senderPeerId == ZNet.GetUID();
        // A remote picker must still have a live peer or a listed character; otherwise the loot
        // stays on the ground instead of being sent.
        if (!isLocal && !IsReachable(senderPeerId))
        {
            ModLog.Diag(
                $"PickableToInventory: '{sourcePrefabName}' item='{itemPrefab.name}' x{stack} "
                + $"sender={senderPeerId} method=ground(unreachable — left/disconnected).");
            return false;
        }
        // The receiver looks the prefab up by this hash, so a hash of 0 is treated as unregistered
        // and the item falls back to the ground.
        int hash = ObjectDB.instance.GetPrefabHash(itemPrefab);
        if (hash == 0)
        {
            ModLog.Warn(
                $"PickableToInventory: '{itemPrefab.name}' has no registered prefab hash, dropping to ground.");
            return false;
        }
        // The write order (hash, stack, position) must match the read order in OnPickDeliver.
        var pkg = new ZPackage();
        pkg.Write(hash);
        pkg.Write(stack);
        pkg.Write(position);
        ZRoutedRpc.instance.InvokeRoutedRPC(senderPeerId, RpcName, new object[] { pkg });
        ModLog.Diag(
            $"PickableToInventory: '{sourcePrefabName}' item='{itemPrefab.name}' x{stack} "
            + $"sender={senderPeerId} method={(isLocal ? "self(local, processed immediately)" : "remote(routed via host)")}.");
        // Returning true hands the loot to the RPC. The caller then skips the ground spawn, so
        // from here on the receiving client alone places it.
        return true;
    }

    private static bool IsReachable(long senderPeerId)
    {
        if (ZNet.instance == null)
        {
            return false;
        }
        if (ZNet.instance.GetPeer(senderPeerId) != null)
        {
            return true;
        }
        // Fall back to the player list: the picker's character may still be listed there
        // while no live peer is found for the sender.
        foreach (ZNet.PlayerInfo info in ZNet.instance.GetPlayerList())
        {
            // Matches the picker through the user id held in the character's ZDOID.
            if (info.m_characterID.UserID == senderPeerId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Runs on the client that receives the routed RPC and gives the loot to that client's local
    /// player.
    /// </summary>
    internal static void OnPickDeliver(long sender, ZPackage pkg)
    {
        int hash = pkg.ReadInt();
        int stack = pkg.ReadInt();
        Vector3 pos = pkg.ReadVector3();
        Player player = Player.m_localPlayer;
        GameObject itemPrefab = ObjectDB.instance?.GetItemPrefab(hash);
        if (itemPrefab == null)
        {
            ModLog.Warn($"PickableToInventory: delivery for unknown prefab hash {hash} discarded.");
            return;
        }
        if (player == null)
        {
            // The ground drop was already skipped, so with no local player (dead or respawning)
            // the whole stack lands at the pick point.
            SpawnToGround(itemPrefab, stack, pos);
            return;
        }

        ItemDrop itemDrop = itemPrefab.GetComponent<ItemDrop>();
        ItemDrop.ItemData template = itemDrop != null ? itemDrop.m_itemData : null;
        // The template is null when the prefab has no ItemDrop, and it is passed to InventoryFit
        // as it is.
        InventoryFit.FitResult fit = InventoryFit.ComputeFitDetailed(player, template, stack);

        int added = 0;
        // added stays 0 if AddExact reports failure, so the whole stack then lands on the ground.
        // For example, a stack of 10 with 6 fitting and a successful add leaves a surplus of 4 to
        // spawn at pos.
        if (fit.Fits > 0 && InventoryFit.AddExact(player, itemPrefab, fit.Fits))
        {
            added = fit.Fits;
        }
        int surplus = stack - added;
        if (surplus > 0)
        {
            SpawnToGround(itemPrefab, surplus, pos);
        }
        MissingDropPrefabAudit.Scan(player, "after PickableToInventory delivery");

        // Weight is read after the add, so the log shows the before and after weight against the
        // player's maximum.
        float weightAfter = player.GetInventory().GetTotalWeight();
        ModLog.Diag(
            $"PickableToInventory: delivered item='{itemPrefab.name}' x{stack} perUnitWeight={fit.PerUnitWeight:0.00} "
            + $"spaceFit={fit.SpaceFit} weightFit={fit.WeightFit} added={added} "
            + $"droppedForSpace={fit.DroppedForSpace} droppedForWeight={fit.DroppedForWeight} "
            + $"weight {fit.WeightBefore:0.0}->{weightAfter:0.0}/{fit.MaxWeight:0.0}");
    }

    private static void SpawnToGround(GameObject prefab, int stack, Vector3 position)
    {
        // Each spawn is offset by up to 0.2 units horizontally and given a random yaw, so repeated
        // surplus drops do not pile onto one spot.
        Vector2 jitter = UnityEngine.Random.insideUnitCircle * 0.2f;
        Vector3 spawnPos = position + new Vector3(jitter.x, 0f, jitter.y);
        Quaternion rot = Quaternion.Euler(0f, UnityEngine.Random.Range(0, 360), 0f);
        GameObject obj = UnityEngine.Object.Instantiate(prefab, spawnPos, rot);
        ItemDrop itemDrop = obj.GetComponent<ItemDrop>();
        if (itemDrop != null)
        {
            // SetStack gives the new instance the surplus count rather than the prefab's own
            // stack.
            itemDrop.SetStack(stack);
            ItemDrop.OnCreateNew(itemDrop);
        }
        Rigidbody body = obj.GetComponent<Rigidbody>();
        if (body != null)
        {
            // A small upward push of 4 units per second makes the drop pop up from the pick point.
            body.linearVelocity = Vector3.up * 4f;
        }
    }

    /// <summary>
    /// Logs every Harmony patch on Pickable/PickableItem methods that belongs to another mod.
    /// </summary>
    public static void LogOtherModPatchesOnce()
    {
        // Failures are caught and logged as errors, so the audit cannot break the Update call that
        // triggers it.
        try
        {
            foreach (MethodBase method in Harmony.GetAllPatchedMethods())
            {
                // GetAllPatchedMethods covers every Harmony instance, so this filter keeps only
                // methods declared on Pickable or PickableItem.
                if (method.DeclaringType != typeof(Pickable) && method.DeclaringType != typeof(PickableItem))
                {
                    continue;
                }
                Patches info = Harmony.GetPatchInfo(method);
                if (info == null)
                {
                    continue;
                }
                LogOwners(method, "Prefix", info.Prefixes);
                LogOwners(method, "Postfix", info.Postfixes);
                LogOwners(method, "Transpiler", info.Transpilers);
                LogOwners(method, "Finalizer", info.Finalizers);
            }
        }
        catch (Exception e)
        {
            ModLog.Error($"PickableToInventory: other-mod patch audit failed: {e}");
        }
    }

    private static void LogOwners(MethodBase method, string kind, IReadOnlyCollection<Patch> patches)
    {
        foreach (Patch patch in patches)
        {
            // Patches owned by this plugin's Harmony id are skipped, so only other owners are
            // reported.
            if (patch.owner == Plugin.PluginGUID)
            {
                continue;
            }
            ModLog.Diag(
                $"PickableToInventory [other-mod audit]: {method.DeclaringType.Name}.{method.Name} "
                + $"has a {kind} from '{patch.owner}'.");
        }
    }
}
