/*
 * Decides which items count as knives and picks the harvesting knife: only a tagged, unbroken item
 * from the player's inventory, otherwise bare hand with a short reason string.
 */
namespace CorpseHarvest
{
    /// <summary>
    /// Harvest-knife detection: the harvest knife is ONLY the knife the player
    /// tagged (m_customData); no tagged knife → bare-hand.
    /// </summary>
    internal static class KnifeUtil
    {
        public static bool IsKnife(ItemDrop.ItemData item)
        {
            // An item is a knife when its skill type is Knives; HarvestKnifeInput only lets these
            // items be tagged.
            return item?.m_shared != null && item.m_shared.m_skillType == Skills.SkillType.Knives;
        }

        public static bool IsBroken(ItemDrop.ItemData item)
        {
            // Items that do not use durability never count as broken, however low their durability
            // value is.
            return item.m_shared.m_useDurability && item.m_durability <= 0f;
        }

        /// <summary>Sum of slash, pierce and blunt damage.</summary>
        public static float Sharpness(ItemDrop.ItemData item)
        {
            HitData.DamageTypes dmg = item.GetDamage();
            // Only these three damage types are counted.
            return dmg.m_slash + dmg.m_pierce + dmg.m_blunt;
        }

        /// <summary>Chooses the knife for harvesting: backpack knife with the sticky
        /// "harvest knife" tag (ItemData.m_customData), else bare-hand (also when the tagged knife is broken).</summary>
        public static ItemDrop.ItemData SelectHarvestKnife(Player player, out HarvestKnifeKind kind, out string bareHandReason)
        {
            // Defaults to bare hand with reason "no-tagged-knife", which is kept when the
            // inventory is missing or holds no tagged item.
            kind = HarvestKnifeKind.BareHand;
            bareHandReason = "no-tagged-knife";
            Inventory inventory = player != null ? player.GetInventory() : null;
            if (inventory == null) return null;

            ItemDrop.ItemData taggedKnife = HarvestKnifeTag.FindTagged(inventory);
            if (taggedKnife == null)
            {
                return null;
            }

            if (IsBroken(taggedKnife))
            {
                bareHandReason = "tagged-knife-broken";
                return null;
            }

            kind = HarvestKnifeKind.Tagged;
            bareHandReason = null;
            return taggedKnife;
        }

    }
}
