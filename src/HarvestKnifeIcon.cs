/*
 * Draws a small badge on each backpack grid slot and hotbar slot that holds an item
 * HarvestKnifeTag reports as tagged. Tick is the only entry point: it needs a local player,
 * refreshes the backpack grid only while the inventory panel is visible, and always refreshes the
 * hotbar. Both paths find the item for each slot, then SetBadge finds or creates a named child
 * under the slot and switches it on or off, so a slot never gets more than one badge. The knife
 * sprite and the hotkey bar are looked up once and kept in static fields shared by every call.
 */
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;

namespace CorpseHarvest
{
    /// <summary>
    /// Badge overlay: marks the tagged harvest knife in the backpack grid AND the hotbar,
    /// so the tag is readable without opening the Settings panel. Badges are created on demand per slot
    /// and toggled active by Tick.
    /// </summary>
    internal static class HarvestKnifeIcon
    {
        /// <summary>
        /// Badges are found again by this child name, so SetBadge relies on no other child of a
        /// slot using it.
        /// </summary>
        private const string BadgeName = "CorpseHarvest_KnifeBadge";
        private static Sprite _knifeSprite;
        /// <summary>
        /// Kept apart from _knifeSprite so that a lookup that finds no icon is not repeated for
        /// every new badge; it stays false while no local player exists.
        /// </summary>
        private static bool _knifeSpriteResolved;
        /// <summary>
        /// Cached after the first search; a destroyed bar compares equal to null under Unity's
        /// overloaded equality, so FindHotkeyBar searches again.
        /// </summary>
        private static HotkeyBar _hotkeyBar;
        // One diag dump of slot children anchors per slot type; per-frame would flood.
        private static bool _loggedGridSlotLayout;
        private static bool _loggedHotbarSlotLayout;

        /// <summary>Call every frame. Cheap: badge Transforms are created once per distinct slot
        /// instance.</summary>
        public static void Tick()
        {
            Player player = Player.m_localPlayer;
            if (player == null) return;

            // Backpack inventory panel open: badge matching grid slots.
            if (InventoryGui.IsVisible()) UpdateBackpack();

            // Hotbar always visible in gameplay.
            UpdateHotbar(player);
        }

        private static void UpdateBackpack()
        {
            InventoryGrid grid = InventoryGui.instance != null ? InventoryGui.instance.m_playerGrid : null;
            if (grid == null || grid.m_gridRoot == null)
            {
                return;
            }

            Inventory inv = grid.GetInventory();
            if (inv == null)
            {
                return;
            }

            // Passing true also returns elements on inactive objects, so their badges are switched
            // on or off too.
            InventoryElement[] children = grid.m_gridRoot.GetComponentsInChildren<InventoryElement>(true);
            foreach (InventoryElement element in children)
            {
                // Position is the element's grid cell; an empty cell gives null, which hides any
                // badge already there.
                ItemDrop.ItemData item = inv.GetItemAt(element.Position.x, element.Position.y);
                bool show = item != null && HarvestKnifeTag.IsTagged(item);
                SetBadge(element.transform, show, false);
            }
        }

        private static void UpdateHotbar(Player player)
        {
            HotkeyBar bar = FindHotkeyBar();
            if (bar == null) return;

            Inventory inv = player.GetInventory();
            if (inv == null) return;

            // The i-th child of the bar is paired with inventory cell (i, 0), the top row of the
            // player's inventory.
            int hotbarSlots = bar.transform.childCount;
            for (int i = 0; i < hotbarSlots; i++)
            {
                Transform slot = bar.transform.GetChild(i);
                ItemDrop.ItemData item = inv.GetItemAt(i, 0);
                bool show = item != null && HarvestKnifeTag.IsTagged(item);
                SetBadge(slot, show, true);
            }
        }

        private static HotkeyBar FindHotkeyBar()
        {
            if (_hotkeyBar != null) return _hotkeyBar;
            _hotkeyBar = Object.FindFirstObjectByType<HotkeyBar>();
            return _hotkeyBar;
        }

        private static void SetBadge(Transform slot, bool show, bool isHotbar)
        {
            Transform existing = slot.Find(BadgeName);
            if (existing == null)
            {
                // Nothing is created just to be hidden, so slots that have never held the tagged
                // knife get no extra object.
                if (!show) return;
                existing = CreateBadge(slot, isHotbar);
            }
            existing.gameObject.SetActive(show);
        }

        private static Transform CreateBadge(Transform slot, bool isHotbar)
        {
            // Diag (one-shot per slot type): children anchors of the slot the badge lands in.
            LogSlotLayoutOnce(slot, isHotbar);

            var badgeGo = new GameObject(BadgeName, typeof(RectTransform));
            var rt = badgeGo.GetComponent<RectTransform>();
            rt.SetParent(slot, false);
            // A 16 by 16 box anchored to the slot's left edge at mid-height, pivoting on its own
            // left edge and inset by 4 units, so it sits just inside the slot's left side.
            rt.anchorMin = new Vector2(0f, 0.5f);
            rt.anchorMax = new Vector2(0f, 0.5f);
            rt.pivot = new Vector2(0f, 0.5f);
            rt.sizeDelta = new Vector2(16f, 16f);
            rt.anchoredPosition = new Vector2(4f, 0f);

            var img = badgeGo.AddComponent<Image>();
            Sprite sprite = GetKnifeSprite();
            img.sprite = sprite;
            // Gold tint over the knife icon; with no sprite the Image draws a plain tinted square
            // as the fallback dot.
            img.color = sprite != null ? new Color(1f, 0.82f, 0.2f, 1f) : new Color(1f, 0.85f, 0.1f, 1f);
            // The badge takes no raycasts, so clicks and hover still reach the slot underneath.
            img.raycastTarget = false;

            return badgeGo.transform;
        }

        // One-shot layout dump of the target slot's children + their RectTransform anchors.
        private static void LogSlotLayoutOnce(Transform slot, bool isHotbar)
        {
            // Separate flags per slot type, so at most one grid dump and one hotbar dump are
            // logged per run, however many badges get created.
            if (isHotbar)
            {
                if (_loggedHotbarSlotLayout) return;
                _loggedHotbarSlotLayout = true;
            }
            else
            {
                if (_loggedGridSlotLayout) return;
                _loggedGridSlotLayout = true;
            }

            // The two slot types are probed for different child names; a name the slot lacks is
            // logged as not found rather than skipped.
            LogChildAnchors(slot, isHotbar
                ? new[] { "icon", "amount", "durability", "equiped", "queued", "selected", "binding" }
                : new[] { "icon", "amount", "quality", "equiped", "queued", "noteleport", "food", "durability", "selected", "binding" });
        }

        private static void LogChildAnchors(Transform slot, params string[] names)
        {
            foreach (string name in names)
            {
                Transform child = slot.Find(name);
                if (child == null)
                {
                    ModLog.Diag($"slot layout '{name}': not found");
                    continue;
                }

                if (!(child is RectTransform rt))
                {
                    ModLog.Diag($"slot layout '{name}': no RectTransform");
                    continue;
                }

                ModLog.Diag($"slot layout '{name}': anchorMin={rt.anchorMin} anchorMax={rt.anchorMax} " +
                            $"anchoredPos={rt.anchoredPosition} sizeDelta={rt.sizeDelta}");
            }
        }

        private static Sprite GetKnifeSprite()
        {
            if (_knifeSpriteResolved) return _knifeSprite;

            Skills skills = Player.m_localPlayer != null ? Player.m_localPlayer.GetSkills() : null;
            if (skills == null) return null;

            // GetSkillDef is called by reflection through Harmony's Traverse with the knife skill
            // type; a null def leaves the sprite null.
            Skills.SkillDef def = Traverse.Create(skills).Method("GetSkillDef", Skills.SkillType.Knives).GetValue<Skills.SkillDef>();
            _knifeSprite = def?.m_icon;
            // Set even when no icon was found, so later badges use the fallback square without
            // repeating the reflective lookup.
            _knifeSpriteResolved = true;
            ModLog.Diag(_knifeSprite != null
                ? $"knife badge icon resolved: '{_knifeSprite.name}'"
                : "knife badge icon unavailable -> using plain dot fallback");
            return _knifeSprite;
        }
    }
}
