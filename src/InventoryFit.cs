/*
 * Works out how many units of a stack the player can take, limited separately by free inventory
 * space and by carry weight, and records which limit caused the rest to be dropped.
 * ComputeFitDetailed runs both searches and combines them; AddExact then does the actual add with
 * pickup feedback.
 */
using UnityEngine;

namespace CorpseHarvest
{
    /// <summary>
    /// Inventory-fit math: binary searches and combined weight + space checks.
    /// </summary>
    internal static class InventoryFit
    {
        /// <summary>Max stack that fits by free space. Inventory already merges into
        /// compatible partial stacks, so merge capacity is reachable through CanAddItem(full stack).</summary>
        public static int ComputeSpaceFit(Inventory inv, ItemDrop.ItemData itemTemplate, int stack)
        {
            if (stack <= 0 || inv == null || itemTemplate == null) return 0;
            // Fast paths: if the whole stack fits, or not even one unit fits, one CanAddItem call
            // settles it and no search runs.
            if (inv.CanAddItem(itemTemplate, stack)) return stack;
            if (!inv.CanAddItem(itemTemplate, 1)) return 0;
            int lo = 1;
            int hi = stack;
            // Binary search for the largest count that fits, assuming that if n fits every smaller
            // count fits too; lo always fits and mid rounds up so lo moves. Stack 10 where 7 fits:
            // mid 6 fits (lo 6), mid 8 fails (hi 7), mid 7 fits (lo 7), done.
            while (lo < hi)
            {
                int mid = (lo + hi + 1) / 2;
                if (inv.CanAddItem(itemTemplate, mid)) lo = mid;
                else hi = mid - 1;
            }
            return lo;
        }

        /// <summary>Max stack that fits under the carry weight cap.</summary>
        public static int ComputeWeightFit(Player player, ItemDrop.ItemData itemTemplate, int stack,
            out float weightBefore, out float maxWeight, out float perUnitWeight)
        {
            // The out values are filled before the argument checks, so callers get the current
            // weight, cap and per-unit weight even when 0 is returned.
            weightBefore = player.GetInventory().GetTotalWeight();
            maxWeight = player.GetMaxCarryWeight();
            perUnitWeight = itemTemplate != null ? itemTemplate.GetNonStackedWeight() : 0f;
            if (stack <= 0 || itemTemplate == null) return 0;
            float perUnit = perUnitWeight;
            float before = weightBefore;
            float max = maxWeight;
            // Each unit is weighed unstacked, and reaching the cap exactly still fits. Example:
            // 290 carried, cap 300, 4 per unit gives 2 units (298); 3 would make 302.
            System.Func<int, bool> fits = w => (w * perUnit) + before <= max;
            if (!fits(1)) return 0;
            if (fits(stack)) return stack;
            int lo = 1;
            int hi = stack;
            while (lo < hi)
            {
                int mid = (lo + hi + 1) / 2;
                if (fits(mid)) lo = mid;
                else hi = mid - 1;
            }
            return lo;
        }

        public struct FitResult
        {
            public int Fits;
            public int SpaceFit;
            public int WeightFit;
            public int DroppedForSpace;
            public int DroppedForWeight;
            public float PerUnitWeight;
            public float WeightBefore;
            public float MaxWeight;
        }

        public static FitResult ComputeFitDetailed(Player player, ItemDrop.ItemData itemTemplate, int stack)
        {
            var result = new FitResult { Fits = 0 };
            if (player == null || itemTemplate == null || stack <= 0) return result;

            int spaceFit = ComputeSpaceFit(player.GetInventory(), itemTemplate, stack);
            int weightFit = ComputeWeightFit(player, itemTemplate, stack,
                out float before, out float maxW, out float perUnit);

            result.Fits = Mathf.Clamp(Mathf.Min(spaceFit, weightFit), 0, stack);
            result.SpaceFit = spaceFit;
            result.WeightFit = weightFit;
            int dropped = stack - result.Fits;
            // The smaller limit wins, and a tie counts as space-limited, so all dropped units go
            // to one cause: space 5, weight 8, stack 10 gives Fits 5 and DroppedForSpace 5.
            bool isSpaceLimited = spaceFit <= weightFit;
            result.DroppedForSpace = (dropped > 0 && isSpaceLimited) ? dropped : 0;
            result.DroppedForWeight = (dropped > 0 && !isSpaceLimited) ? dropped : 0;
            result.PerUnitWeight = perUnit;
            result.WeightBefore = before;
            result.MaxWeight = maxW;
            return result;
        }

        /// <summary>AddItem with pickup effects and pickup message. Returns false when the item could not
        /// be added.</summary>
        public static bool AddExact(Player player, GameObject prefab, int amount)
        {
            if (player == null || prefab == null || amount <= 0) return false;
            ItemDrop drop = prefab.GetComponent<ItemDrop>();
            if (drop == null) return false;
            if (!player.GetInventory().AddItem(prefab, amount)) return false;
            // Pickup effects and message run only after AddItem succeeds, so a failed add gives no
            // feedback.
            player.m_pickupEffects.Create(player.transform.position, Quaternion.identity, null, 1f, -1, player.GetZDOID());
            player.ShowPickupMessage(drop.m_itemData, amount);
            return true;
        }
    }
}
