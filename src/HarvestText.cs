/*
 * Builds every player-facing string for the harvest features, choosing Korean when the selected
 * game language is exactly "Korean" and English otherwise. Numbers are formatted inside the
 * strings. Lines meant to be added to hover or tooltip text start with a newline and carry
 * rich-text color tags.
 */
namespace CorpseHarvest
{
    /// <summary>
    /// Central text layer: every player-facing chat/progress/item-description string goes through here
    /// so language switches and wording tweaks land in one file (English, with Korean when selected).
    /// </summary>
    internal static class HarvestText
    {
        // Korean UI selected according to Localization.instance.
        private static bool Korean
        {
            get
            {
                // Checked on every access rather than cached, so a language change applies to the
                // next string built; with no Localization instance English is used.
                return Localization.instance != null
                    && Localization.instance.GetSelectedLanguage() == "Korean";
            }
        }

        // ───────── Harvest progress / ready lines ─────────
        public static string Verb => Korean ? "해체" : "Harvest";

        public static string HoldHint => Korean ? " <color=grey>(길게 누르기)</color>" : " <color=grey>(hold)</color>";

        public static string ProgressLabel(ItemDrop.ItemData knife)
        {
            // The bare-hand wording is used for a null knife, the value SelectHarvestKnife returns
            // when no usable tagged knife exists.
            if (knife == null)
            {
                return Korean ? "맨손으로 해체 중" : "Harvesting bare-handed";
            }

            string name = LocalizedItemName(knife);
            return Korean ? $"칼로 해체 중 ({name})" : $"Harvesting with a knife ({name})";
        }

        public static string FallbackCorpseName => Korean ? "시체" : "Corpse";

        public static string CompleteMessage(bool jackpot, float jackpotMultiplier, bool weakYield, float weakYieldPct)
        {
            // The multiplier gets one decimal and the percent none: jackpot 1.5 with weak 62.4
            // gives "Harvest complete (yield ×1.5, weak knife: 62% yield)"; with neither flag the
            // plain line is returned.
            string jackpotText = jackpot ? (Korean ? $"수확량 ×{jackpotMultiplier:0.0}" : $"yield ×{jackpotMultiplier:0.0}") : null;
            string weakText = weakYield ? (Korean ? $"칼이 약해 수확량 {weakYieldPct:0}%" : $"weak knife: {weakYieldPct:0}% yield") : null;
            if (jackpotText == null && weakText == null)
            {
                return Korean ? "해체 완료" : "Harvest complete";
            }

            // When only one part exists, ?? picks whichever one is non-null, so no stray comma
            // appears.
            string suffix = jackpotText != null && weakText != null ? $"{jackpotText}, {weakText}" : (jackpotText ?? weakText);
            return Korean ? $"해체 완료 ({suffix})" : $"Harvest complete ({suffix})";
        }

        // ───────── Knife tagging ─────────
        public static string KnifeTagged(ItemDrop.ItemData knife)
        {
            string name = LocalizedItemName(knife);
            return Korean ? $"해체용 칼로 지정: {name}" : $"Harvest knife set: {name}";
        }

        public static string KnifeTagCleared => Korean ? "해체용 칼 지정 해제" : "Harvest knife cleared";

        public static string KnifeBrokenMessage => Korean ? "해체용 칼이 망가졌습니다" : "Your knife broke";

        public static string KnifeTooltipLine => Korean ? "\n<color=orange>해체용 칼</color>" : "\n<color=orange>Harvest knife</color>";

        // ───────── Hover warnings ─────────
        public static string WeakYieldHoverWarning(float yieldPct, float currentDamage, float requiredDamage, bool bareHand)
        {
            // bareHand only changes the wording; both variants show the same damage pair, e.g.
            // 12.6 and 20 render as "damage 13/20".
            string line = bareHand
                ? (Korean ? $"맨손 (공격력 {currentDamage:0}/{requiredDamage:0}): 수확량 {yieldPct:0}%" : $"Bare hands (damage {currentDamage:0}/{requiredDamage:0}): {yieldPct:0}% yield")
                : (Korean ? $"칼이 약함 (공격력 {currentDamage:0}/{requiredDamage:0}): 수확량 {yieldPct:0}%" : $"Weak knife (damage {currentDamage:0}/{requiredDamage:0}): {yieldPct:0}% yield");
            return $"\n<color=orange>{line}</color>";
        }

        // ───────── Hover lines ─────────
        public static string FreshnessHoverLine(float freshnessPct)
        {
            return Korean ? $"\n신선도 {freshnessPct:0}%" : $"\nFreshness {freshnessPct:0}%";
        }

        public static string ProgressHoverLine(float progressPct)
        {
            return Korean ? $"\n해체 진행도 {progressPct:0}%" : $"\nHarvest progress {progressPct:0}%";
        }

        // ───────── Bone pile ─────────
        public static string BonePileHoverText => Localization.instance.Localize("[<color=yellow><b>$KEY_Use</b></color>] " + (Korean ? "줍기" : "Pick up"));

        public static string BonePilePickupMessage(int amount)
        {
            // Zero or negative amounts give the cleared message instead of a fragment count.
            if (amount <= 0)
            {
                return Korean ? "뼈 더미를 치웠습니다" : "Cleared the bone pile";
            }

            return Korean ? $"뼛조각 {amount}개 획득" : $"Picked up {amount} bone fragments";
        }

        public static string AnimalBonesName => Korean ? "짐승 뼈" : "Animal bones";

        private static string LocalizedItemName(ItemDrop.ItemData item)
        {
            string name = item?.m_shared?.m_name;
            // Items with no shared name fall back to a generic knife word; if Localize returns
            // null or empty, the raw name token is shown instead.
            if (string.IsNullOrEmpty(name))
            {
                return Korean ? "칼" : "knife";
            }

            string localized = Localization.instance?.Localize(name);
            return string.IsNullOrEmpty(localized) ? name : localized;
        }
    }
}
