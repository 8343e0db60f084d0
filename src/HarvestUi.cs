/*
 * Shows, toggles and reads a single harvest-knife marker, and supplies the shared harvest helpers.
 * HarvestKnifeInput flips the marker on the knife under the pointer through HarvestKnifeTag, which
 * keeps it in the item's custom data. HarvestKnifeIcon reads the same marker to show or hide badge
 * children on backpack and hotbar slots. KnifeUtil.SelectHarvestKnife turns the marker into the
 * knife a harvest uses. HarvestText builds Korean or English messages from the game's selected
 * language, and LootMath rounds fractional yields at random.
 */
using System;
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;

namespace CorpseHarvest
{
    // Tagged-knife visuals.
    //
    // 1. Inventory badge: a small yellow skill-icon marker (plain colored fallback) on any
    //    backpack slot holding a tagged knife, while the inventory is open.
    // 2. Hotbar badge: the same marker on the tagged knife's quickbar slot, whether or not the
    //    inventory is open.
    //
    // Badges are children of the game's own slot transforms, so they show and hide with the slot.
    internal static class HarvestKnifeIcon
    {
        /// <summary>
        /// This child object name is used both to create a badge and to find it again with
        /// Transform.Find, so each slot holds at most one badge.
        /// </summary>
        private const string BadgeName = "CorpseHarvest_KnifeBadge";
        /// <summary>
        /// _knifeSprite caches the Knives skill icon. _knifeSpriteResolved is set once a lookup has
        /// actually run, so a null sprite after that means the plain fallback is used, and the
        /// lookup is not tried again.
        /// </summary>
        private static Sprite _knifeSprite;
        private static bool _knifeSpriteResolved;
        /// <summary>
        /// This is the quickbar found by a scene search. FindHotkeyBar only searches again once
        /// Unity reports this reference as null, for example after the object has been destroyed.
        /// </summary>
        private static HotkeyBar _hotkeyBar;
        /// <summary>
        /// These flags let LogSlotLayoutOnce dump each slot kind's layout at most once while these
        /// static fields live.
        /// </summary>
        private static bool _loggedGridSlotLayout;
        private static bool _loggedHotbarSlotLayout;

        // Runs once per rendered frame from the plugin Update().
        public static void Tick()
        {
            Player player = Player.m_localPlayer;
            if (player == null)
            {
                return;
            }
            // The backpack grid is only updated while the inventory is shown. The hotbar is
            // updated on every call, since it stays on screen.
            if (InventoryGui.IsVisible())
            {
                UpdateBackpack();
            }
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
            // Passing true includes inactive slot elements, so every slot's badge is set. An empty
            // or untagged cell passes show=false, which hides an existing badge or skips creating
            // one.
            foreach (InventoryElement element in grid.m_gridRoot.GetComponentsInChildren<InventoryElement>(true))
            {
                ItemDrop.ItemData item = inv.GetItemAt(element.Position.x, element.Position.y);
                SetBadge(element.transform, item != null && HarvestKnifeTag.IsTagged(item), false);
            }
        }

        private static void UpdateHotbar(Player player)
        {
            HotkeyBar bar = FindHotkeyBar();
            if (bar == null)
            {
                return;
            }
            Inventory inv = player.GetInventory();
            if (inv == null)
            {
                return;
            }
            int count = bar.transform.childCount;
            for (int i = 0; i < count; i++)
            {
                Transform slot = bar.transform.GetChild(i);
                // Child index i is used as the inventory x coordinate on row 0. For example, the
                // bar's third child (i = 2) shows the badge for the item at cell (2,0).
                ItemDrop.ItemData item = inv.GetItemAt(i, 0);
                SetBadge(slot, item != null && HarvestKnifeTag.IsTagged(item), true);
            }
        }

        private static HotkeyBar FindHotkeyBar()
        {
            if (_hotkeyBar != null)
            {
                return _hotkeyBar;
            }
            _hotkeyBar = UnityEngine.Object.FindFirstObjectByType<HotkeyBar>();
            return _hotkeyBar;
        }

        /// <summary>
        /// Badges are created lazily: a missing badge is only built when it must be shown, so
        /// untagged slots never get the extra child, and an existing badge is just switched on or
        /// off.
        /// </summary>
        private static void SetBadge(Transform slot, bool show, bool isHotbar)
        {
            Transform badge = slot.Find(BadgeName);
            if (badge == null)
            {
                if (!show)
                {
                    return;
                }
                badge = CreateBadge(slot, isHotbar);
            }
            badge.gameObject.SetActive(show);
        }

        // Anchored at the slot's left edge, vertically centered; pivot (0,0.5) means the 16px badge
        // spans +4..+20 along X.
        private static Transform CreateBadge(Transform slot, bool isHotbar)
        {
            // The first badge of each kind also logs the stock layout of its slot.
            LogSlotLayoutOnce(slot, isHotbar);

            GameObject go = new GameObject(BadgeName, typeof(RectTransform));
            RectTransform rt = go.GetComponent<RectTransform>();
            // Passing worldPositionStays=false keeps the anchor values below relative to the slot
            // rather than compensating for the parent's transform.
            rt.SetParent(slot, false);
            rt.anchorMin = new Vector2(0f, 0.5f);
            rt.anchorMax = new Vector2(0f, 0.5f);
            rt.pivot = new Vector2(0f, 0.5f);
            rt.sizeDelta = new Vector2(16f, 16f);
            // On the vertical axis, the centered pivot and the 16px height place the badge from -8
            // to +8 around the slot's middle.
            rt.anchoredPosition = new Vector2(4f, 0f);

            Image img = go.AddComponent<Image>();
            Sprite skillIcon = GetKnifeSprite();
            img.sprite = skillIcon;
            // With a sprite, the Image tints the icon yellow. Without one, it draws a solid 16px
            // square in the slightly different fallback yellow.
            img.color = skillIcon != null ? new Color(1f, 0.82f, 0.2f, 1f) : new Color(1f, 0.85f, 0.1f, 1f);
            // The badge is not a raycast target, so it does not catch pointer clicks or hovers
            // meant for the slot underneath.
            img.raycastTarget = false;
            return go.transform;
        }

        // Diagnostic only, once per layout kind: dump the stock anchors/positions/sizes of known
        // slot children so the badge placement constants above can be checked against the actual
        // slot geometry (grid slot and quickbar slot use different children).
        private static void LogSlotLayoutOnce(Transform slot, bool isHotbar)
        {
            if (isHotbar)
            {
                if (_loggedHotbarSlotLayout)
                {
                    return;
                }
                _loggedHotbarSlotLayout = true;
                // Each name is a child of the slot, looked up with Find. A missing child is logged
                // as not found and does not stop the dump.
                LogChildAnchors(slot, "icon", "amount", "durability", "equiped", "queued", "selected", "binding");
            }
            else
            {
                if (_loggedGridSlotLayout)
                {
                    return;
                }
                _loggedGridSlotLayout = true;
                LogChildAnchors(slot, "icon", "amount", "quality", "equiped", "queued", "noteleport", "food",
                    "durability", "selected", "binding");
            }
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
                // Only a RectTransform carries anchors, so a plain Transform child is reported and
                // skipped.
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
            if (_knifeSpriteResolved)
            {
                return _knifeSprite;
            }
            // If the player is not available yet, this returns null without marking the lookup
            // resolved, so a later badge creation retries it. Badges created in the meantime keep
            // the fallback look, because CreateBadge assigns the sprite only once.
            Skills skills = Player.m_localPlayer != null ? Player.m_localPlayer.GetSkills() : null;
            if (skills == null)
            {
                return null;
            }
            // GetSkillDef is invoked by name through Harmony's Traverse reflection. A null result
            // is cached as "no icon", the same as a definition without an icon.
            Skills.SkillDef def = Traverse.Create(skills).Method("GetSkillDef", Skills.SkillType.Knives)
                .GetValue<Skills.SkillDef>();
            _knifeSprite = def != null ? def.m_icon : null;
            _knifeSpriteResolved = true;
            ModLog.Diag(_knifeSprite != null
                ? $"knife badge icon resolved: '{_knifeSprite.name}'"
                : "knife badge icon unavailable -> using plain dot fallback");
            return _knifeSprite;
        }
    }

    internal static class HarvestKnifeInput
    {
        public static void Tick()
        {
            // Tagging only works while the inventory is open and only on the frame the configured
            // key goes down. Setting the key to KeyCode.None turns it off entirely.
            if (!InventoryGui.IsVisible())
            {
                return;
            }
            KeyCode key = ModConfig.HarvestKnifeKey.Value;
            if (key == KeyCode.None || !Input.GetKeyDown(key))
            {
                return;
            }
            InventoryGrid grid = InventoryGui.instance != null ? InventoryGui.instance.m_playerGrid : null;
            Player player = Player.m_localPlayer;
            if (grid == null || player == null)
            {
                return;
            }
            // The pointer's screen position is handed to the grid as a Vector2i. A null result or
            // a non-Knives item ends the key press with no effect.
            Vector2i cell = new Vector2i(ZInput.pointerPosition);
            ItemDrop.ItemData item = grid.GetItem(cell);
            if (item == null || !KnifeUtil.IsKnife(item))
            {
                return;
            }
            // Toggle works over the whole inventory, so pressing the key on a second knife moves
            // the tag rather than adding another.
            HarvestKnifeTag.Toggle(player.GetInventory(), item, player);
        }
    }

    // The player marks ONE Knives item as their harvest knife. The marker lives in
    // ItemDrop.ItemData.m_customData, which is stored with the item.
    internal static class HarvestKnifeTag
    {
        /// <summary>
        /// This is the custom-data key for the marker. IsTagged only checks that the key is
        /// present; the stored value is never read.
        /// </summary>
        private const string Key = "DALSAVEX.CorpseHarvest.HarvestKnife";

        public static bool IsTagged(ItemDrop.ItemData item)
        {
            // A null item and a missing custom-data map both count as untagged.
            return item?.m_customData != null && item.m_customData.ContainsKey(Key);
        }

        public static void Toggle(Inventory inv, ItemDrop.ItemData item, Player player)
        {
            if (inv == null || item == null || player == null)
            {
                return;
            }
            // The tag state is read before the loop below wipes this item's tag along with every
            // other one, so "current" decides whether the press turns the tag off or on.
            bool current = IsTagged(item);
            // Clear every tag first so only one knife is ever tagged.
            foreach (ItemDrop.ItemData it in inv.GetAllItems())
            {
                it.m_customData.Remove(Key);
            }
            // For example, pressing on the already-tagged knife leaves no tags. Pressing on an
            // untagged knife while another is tagged clears the old tag and then tags this knife.
            if (current)
            {
                player.Message(MessageHud.MessageType.TopLeft, HarvestText.KnifeTagCleared);
                ModLog.Diag($"knife tag cleared '{item.m_shared.m_name}'");
            }
            else
            {
                item.m_customData[Key] = "1";
                player.Message(MessageHud.MessageType.TopLeft, HarvestText.KnifeTagged(item));
                ModLog.Diag($"knife tag set '{item.m_shared.m_name}'");
            }
        }

        /// <summary>
        /// Returns the first tagged item in GetAllItems order, or null when there is none or no
        /// inventory. After a Toggle, this inventory holds at most one tagged item.
        /// </summary>
        public static ItemDrop.ItemData FindTagged(Inventory inv)
        {
            if (inv == null)
            {
                return null;
            }
            foreach (ItemDrop.ItemData item in inv.GetAllItems())
            {
                if (IsTagged(item))
                {
                    return item;
                }
            }
            return null;
        }
    }

    // Korean and English text keyed off Localization.instance.GetSelectedLanguage() == "Korean".
    // Item names come from the game's Localization.
    internal static class HarvestText
    {
        /// <summary>
        /// The language is checked on every access, so a language change shows up in the next
        /// message. A missing Localization instance counts as English.
        /// </summary>
        private static bool Korean => Localization.instance != null &&
                                      Localization.instance.GetSelectedLanguage() == "Korean";

        public static string Verb => Korean ? "해체" : "Harvest";

        public static string HoldHint => Korean ? " <color=grey>(길게 누르기)</color>" : " <color=grey>(hold)</color>";

        // The progress label states what IS held: the knife's name, or bare hands.
        public static string ProgressLabel(ItemDrop.ItemData knife)
        {
            if (knife == null)
            {
                return Korean ? "맨손으로 해체 중" : "Harvesting bare-handed";
            }
            string name = LocalizedItemName(knife);
            return Korean ? $"칼로 해체 중 ({name})" : $"Harvesting with a knife ({name})";
        }

        public static string FallbackCorpseName => Korean ? "시체" : "Corpse";

        // Special completions may stack: the jackpot part comes first, the weak-yield part quotes
        // the percentage so the player knows why.
        public static string CompleteMessage(bool jackpot, float jackpotMultiplier,
            bool weakYield, float weakYieldPct)
        {
            // The multiplier is printed with one decimal (1.5 gives "yield ×1.5"), and the
            // percentage is rounded to a whole number (62.4 gives "62%").
            string jackpotPart = jackpot ? Korean ? $"수확량 ×{jackpotMultiplier:0.0}" : $"yield ×{jackpotMultiplier:0.0}" : null;
            string weakPart = weakYield ? Korean ? $"칼이 약해 수확량 {weakYieldPct:0}%" : $"weak knife: {weakYieldPct:0}% yield" : null;
            if (jackpotPart == null && weakPart == null)
            {
                return Korean ? "해체 완료" : "Harvest complete";
            }
            // For example, a 2× jackpot together with a 50% weak yield gives "Harvest complete
            // (yield ×2.0, weak knife: 50% yield)". When only one applies, only that part appears
            // in the parentheses.
            string extras = jackpotPart == null ? weakPart : weakPart == null ? jackpotPart : jackpotPart + ", " + weakPart;
            return Korean ? $"해체 완료 ({extras})" : $"Harvest complete ({extras})";
        }

        public static string KnifeTagged(ItemDrop.ItemData knife)
        {
            string name = LocalizedItemName(knife);
            return Korean ? $"해체용 칼로 지정: {name}" : $"Harvest knife set: {name}";
        }

        public static string KnifeTagCleared => Korean ? "해체용 칼 지정 해제" : "Harvest knife cleared";

        public static string KnifeBrokenMessage => Korean ? "해체용 칼이 망가졌습니다" : "Your knife broke";

        public static string KnifeTooltipLine => Korean ? "\n<color=orange>해체용 칼</color>" : "\n<color=orange>Harvest knife</color>";

        /// <summary>
        /// The bare-hand and weak-knife variants share the damage-ratio format. For example, 12 of
        /// 20 damage at 60% gives "Weak knife (damage 12/20): 60% yield" on its own orange line.
        /// </summary>
        public static string WeakYieldHoverWarning(float yieldPct, float currentDamage, float requiredDamage, bool bareHand)
        {
            string text = bareHand
                ? (Korean ? $"맨손 (공격력 {currentDamage:0}/{requiredDamage:0}): 수확량 {yieldPct:0}%" : $"Bare hands (damage {currentDamage:0}/{requiredDamage:0}): {yieldPct:0}% yield")
                : (Korean ? $"칼이 약함 (공격력 {currentDamage:0}/{requiredDamage:0}): 수확량 {yieldPct:0}%" : $"Weak knife (damage {currentDamage:0}/{requiredDamage:0}): {yieldPct:0}% yield");
            return $"\n<color=orange>{text}</color>";
        }

        /// <summary>
        /// The leading newline lets these lines be appended to an existing hover text.
        /// </summary>
        public static string FreshnessHoverLine(float freshnessPct) =>
            "\n" + (Korean ? $"신선도 {freshnessPct:0}%" : $"Freshness {freshnessPct:0}%");

        public static string ProgressHoverLine(float progressPct) =>
            "\n" + (Korean ? $"해체 진행도 {progressPct:0}%" : $"Harvest progress {progressPct:0}%");

        /// <summary>
        /// The $KEY_Use token is left for Localize to replace with the game's label for the use
        /// key.
        /// </summary>
        public static string BonePileHoverText =>
            Localization.instance.Localize("[<color=yellow><b>$KEY_Use</b></color>] " + (Korean ? "줍기" : "Pick up"));

        public static string BonePilePickupMessage(int amount)
        {
            // Zero or negative amounts get the "cleared" message instead of "Picked up 0 bone
            // fragments".
            if (amount <= 0)
            {
                return Korean ? "뼈 더미를 치웠습니다" : "Cleared the bone pile";
            }
            return Korean ? $"뼛조각 {amount}개 획득" : $"Picked up {amount} bone fragments";
        }

        public static string AnimalBonesName => Korean ? "짐승 뼈" : "Animal bones";

        // Localized display name. Falls back to the raw name when localization yields nothing,
        // and to a neutral generic word when there is no name at all.
        private static string LocalizedItemName(ItemDrop.ItemData item)
        {
            // A null item, or an item with no shared data or no name, gets the generic word. If
            // localization returns empty, the raw name token is shown instead.
            string raw = item?.m_shared?.m_name;
            if (string.IsNullOrEmpty(raw))
            {
                return Korean ? "칼" : "knife";
            }
            string localized = Localization.instance?.Localize(raw);
            return !string.IsNullOrEmpty(localized) ? localized : raw;
        }
    }

    internal static class KnifeUtil
    {
        public static bool IsKnife(ItemDrop.ItemData item)
        {
            // Items are classified by skill type alone, so any weapon that trains the Knives skill
            // counts.
            return item?.m_shared != null && item.m_shared.m_skillType == Skills.SkillType.Knives;
        }

        public static bool IsBroken(ItemDrop.ItemData item)
        {
            // An item that does not use durability is never broken, whatever its durability value.
            return item.m_shared.m_useDurability && item.m_durability <= 0f;
        }

        public static float Sharpness(ItemDrop.ItemData item)
        {
            // Sums the slash, pierce and blunt values from GetDamage, so 10 slash plus 5 pierce
            // gives 15. Other damage types do not count.
            HitData.DamageTypes damage = item.GetDamage();
            return damage.m_slash + damage.m_pierce + damage.m_blunt;
        }

        // The one decision point for which knife a harvest will actually use.
        // kind tells the caller what actually gets used:
        //   Tagged  -> the player's tagged knife (nothing else is ever used while one is set)
        //   BareHand -> hands: no tag, or the tagged knife is broken
        public static ItemDrop.ItemData SelectHarvestKnife(Player player, out HarvestKnifeKind kind, out string bareHandReason)
        {
            // The defaults describe the bare-hand outcome. They are only replaced once a tagged,
            // unbroken knife is found, and then the reason becomes null.
            kind = HarvestKnifeKind.BareHand;
            bareHandReason = "no-tagged-knife";
            Inventory inv = player != null ? player.GetInventory() : null;
            if (inv == null)
            {
                return null;
            }
            ItemDrop.ItemData tagged = HarvestKnifeTag.FindTagged(inv);
            if (tagged == null)
            {
                return null;
            }
            // A broken tagged knife is not swapped for another knife; the harvest falls back to
            // bare hands with its own reason string.
            if (IsBroken(tagged))
            {
                bareHandReason = "tagged-knife-broken";
                return null;
            }
            kind = HarvestKnifeKind.Tagged;
            bareHandReason = null;
            return tagged;
        }
    }

    internal static class LootMath
    {
        // Round a positive amount to whole units: the chance to gain one more unit equals the
        // fractional part, so 0.25 average -> 25% of a +1.
        public static int StochasticRound(float value)
        {
            // Zero and negative amounts yield nothing.
            if (value <= 0f)
            {
                return 0;
            }
            int whole = Mathf.FloorToInt(value);
            float frac = value - whole;
            // Random.value lies in [0,1], and frac is below 1. For example, 2.3 gives 2, with a
            // 30% chance of 3 instead.
            if (frac > 0f && UnityEngine.Random.value < frac)
            {
                whole++;
            }
            return whole;
        }
    }
}
