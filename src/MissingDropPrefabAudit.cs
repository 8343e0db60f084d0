/*
 * Logs an error once for each inventory item that has no drop prefab, labelled with the caller's
 * context string.
 */
using System.Collections.Generic;

namespace CorpseHarvest
{
    /// <summary>
    /// Diagnostic: logs inventory items whose m_dropPrefab is unset, once per item. Dropping or splitting
    /// such an item fails and the item vanishes. Report-only: no suppression, no patch.
    /// </summary>
    internal static class MissingDropPrefabAudit
    {
        /// <summary>
        /// Keyed by item instance and never cleared, so each item is reported at most once per run.
        /// </summary>
        private static readonly HashSet<ItemDrop.ItemData> _warned = new HashSet<ItemDrop.ItemData>();

        public static void Scan(Player player, string context)
        {
            if (player == null) return;
            foreach (ItemDrop.ItemData item in player.GetInventory().GetAllItems())
            {
                if (item.m_dropPrefab != null) continue;
                // HashSet.Add returns false for an item already reported, which skips the log.
                if (_warned.Add(item))
                {
                    ModLog.Error($"PickableToInventory: inventory item '{item.m_shared.m_name}' (x{item.m_stack}) has no "
                        + $"m_dropPrefab ({context}) — dropping/splitting it will throw and the item will vanish; "
                        + "it will also be lost entirely on the next world load.");
                }
            }
        }
    }
}
