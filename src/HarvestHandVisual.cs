using UnityEngine;

namespace CorpseHarvest
{
    /// <summary>
    /// Shows the harvest knife in the player's own right hand while harvesting.
    ///
    /// Uses VisEquipment.SetRightItemVisual, a visual-only swap, rather than
    /// equipping the item, so the inventory is never touched.
    /// </summary>
    internal static class HarvestHandVisual
    {
        private static bool _applied;
        private static int _savedRightHash;
        private static int _savedRightQuality;
        private static int _savedLeftHash;
        private static int _savedLeftVariant;
        private static int _savedLeftQuality;

        /// <summary>
        /// Shows the knife in the right hand and hides the left-hand visual when
        /// the setting is enabled. Records the current hand items on every call
        /// so Restore can put them back.
        /// </summary>
        public static void Apply(Player player, ItemDrop.ItemData? knife)
        {
            if (ModConfig.ShowHarvestKnifeInHand == null || !ModConfig.ShowHarvestKnifeInHand.Value) return;
            if (player == null) return;
            VisEquipment? visEquipment = player.GetComponent<VisEquipment>();
            if (visEquipment == null) return;

            ItemDrop.ItemData? currentRight = player.RightItem;
            _savedRightHash = currentRight?.m_dropPrefab != null ? currentRight.m_dropPrefab.name.GetStableHashCode() : 0;
            _savedRightQuality = currentRight != null ? currentRight.m_quality : 0;

            ItemDrop.ItemData? currentLeft = player.LeftItem;
            _savedLeftHash = currentLeft?.m_dropPrefab != null ? currentLeft.m_dropPrefab.name.GetStableHashCode() : 0;
            _savedLeftVariant = currentLeft != null ? currentLeft.m_variant : 0;
            _savedLeftQuality = currentLeft != null ? currentLeft.m_quality : 0;

            int rightHash = 0;
            int rightQuality = 0;
            if (knife?.m_dropPrefab != null)
            {
                rightHash = knife.m_dropPrefab.name.GetStableHashCode();
                rightQuality = knife.m_quality;
            }
            visEquipment.SetRightItemVisual(rightHash, rightQuality);

            // Only the right hand is used; the left-hand visual is hidden.
            visEquipment.SetLeftItem(0, 0, 0);
            _applied = true;
            ModLog.Diag($"HarvestHandVisual: right->{rightHash} (knife={knife != null}), left hidden " +
                        $"(will restore right={_savedRightHash} left={_savedLeftHash})");
        }

        /// <summary>
        /// Restores the saved hand visuals if Apply actually changed them.
        /// </summary>
        public static void Restore(Player player)
        {
            if (!_applied) return;
            _applied = false;
            VisEquipment? visEquipment = player != null ? player.GetComponent<VisEquipment>() : null;
            if (visEquipment == null) return;

            // A hash of 0 means "no item".
            visEquipment.SetRightItemVisual(_savedRightHash, _savedRightQuality);
            visEquipment.SetLeftItem(_savedLeftHash, _savedLeftVariant, _savedLeftQuality);
            ModLog.Diag($"HarvestHandVisual: restored right={_savedRightHash} left={_savedLeftHash}");
        }
    }
}
