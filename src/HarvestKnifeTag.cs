/*
 * Marks the harvest knife with an entry in the item's m_customData. Toggle keeps at most one
 * marked item in an inventory, and the badge and knife selection find that item again.
 */
namespace CorpseHarvest
{
    /// <summary>
    /// Harvest-knife tag: one sticky per-weapon flag in ItemData.m_customData, without touching
    /// weapon names. Storage: m_customData key Key, with LegacyKey accepted as a legacy alias.
    /// </summary>
    internal static class HarvestKnifeTag
    {
        private const string Key = "TELVIVEL.CorpseHarvest.HarvestKnife";
        private const string LegacyKey = "DALSAVEX.CorpseHarvest.HarvestKnife";

        public static bool IsTagged(ItemDrop.ItemData item)
        {
            // Either key counts, so items marked under the older key still read as tagged until
            // Toggle removes both.
            return item?.m_customData != null && (item.m_customData.ContainsKey(Key) || item.m_customData.ContainsKey(LegacyKey));
        }

        /// <summary>Toggle: tag → clear all; clear → tag this item (any other tag is removed first).</summary>
        public static void Toggle(Inventory inv, ItemDrop.ItemData item, Player player)
        {
            if (inv == null || item == null || player == null) return;
            // Read before the clearing loop, because the loop also strips this item's own tag.
            bool wasTagged = IsTagged(item);
            foreach (ItemDrop.ItemData other in inv.GetAllItems())
            {
                other.m_customData.Remove(Key);
                other.m_customData.Remove(LegacyKey);
            }

            if (wasTagged)
            {
                player.Message(MessageHud.MessageType.TopLeft, HarvestText.KnifeTagCleared);
                ModLog.Diag($"knife tag cleared '{item.m_shared.m_name}'");
            }
            else
            {
                // Only the current key is written; its value is never read, only its presence.
                item.m_customData[Key] = "1";
                player.Message(MessageHud.MessageType.TopLeft, HarvestText.KnifeTagged(item));
                ModLog.Diag($"knife tag set '{item.m_shared.m_name}'");
            }
        }

        public static ItemDrop.ItemData FindTagged(Inventory inv)
        {
            if (inv == null) return null;
            foreach (ItemDrop.ItemData item in inv.GetAllItems())
            {
                // Returns the first tagged item in inventory order; if several carry a tag, the
                // rest are ignored.
                if (IsTagged(item)) return item;
            }
            return null;
        }

    }
}
