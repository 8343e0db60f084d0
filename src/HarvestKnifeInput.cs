/*
 * Toggles the harvest-knife tag on the knife under the pointer when the configured key is pressed
 * while the inventory panel is open; Tick has to run every frame because it uses GetKeyDown.
 */
using UnityEngine;

namespace CorpseHarvest
{
    /// <summary>
    /// Backpack-grid knife tagging: while the inventory panel is open, pressing the configured
    /// key over a knife slot toggles the sticky "harvest knife" tag via HarvestKnifeTag.Toggle.
    /// Gated on the panel being visible + the key itself + KnifeUtil.IsKnife, so there is no per-frame
    /// cost when the key isn't pressed.
    /// </summary>
    internal static class HarvestKnifeInput
    {
        public static void Tick()
        {
            if (!InventoryGui.IsVisible()) return;

            KeyCode key = ModConfig.HarvestKnifeKey.Value;
            // KeyCode.None turns the feature off; GetKeyDown is true only on the frame of the
            // press, so holding the key toggles once.
            if (key == KeyCode.None || !Input.GetKeyDown(key)) return;

            InventoryGrid grid = InventoryGui.instance != null ? InventoryGui.instance.m_playerGrid : null;
            Player player = Player.m_localPlayer;
            if (grid == null || player == null) return;

            Vector2i pointerPosition = new Vector2i(ZInput.pointerPosition);
            ItemDrop.ItemData item = grid.GetItem(pointerPosition);
            if (item == null) return;
            if (!KnifeUtil.IsKnife(item)) return;

            HarvestKnifeTag.Toggle(player.GetInventory(), item, player);
        }
    }
}
