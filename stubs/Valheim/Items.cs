// Stand-in for the game's items: ItemDrop (an item lying in the world, with its ItemData and
// SharedData), HitData with its damage types, the grid Inventory and the item registry ObjectDB.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    [Serializable]
    public class ItemData
    {
        public enum ItemType { None, Material, Consumable, OneHandedWeapon, TwoHandedWeapon, Bow, Shield, Armor, Ammo, Trophy, Torch, Misc, Tool }

        [Serializable]
        public class SharedData
        {
            public string m_name = "";
            public string m_description = "";
            public ItemType m_itemType = ItemType.Misc;
            public int m_maxStackSize = 1;
            public float m_weight = 1f;
            public bool m_useDurability;
            public float m_maxDurability = 100f;
            public Skills.SkillType m_skillType = Skills.SkillType.None;
            public HitData.DamageTypes m_damages;
            public EffectList m_hitEffect = new EffectList();
        }

        public int m_stack = 1;
        public float m_durability = 100f;
        public int m_quality = 1;
        public int m_variant;
        public SharedData m_shared = new SharedData();
        [NonSerialized] public GameObject m_dropPrefab;
        public Vector2i m_gridPos;
        public Dictionary<string, string> m_customData = new Dictionary<string, string>();

        public ItemData Clone()
        {
            var copy = (ItemData)MemberwiseClone();
            copy.m_customData = m_customData != null ? new Dictionary<string, string>(m_customData) : new Dictionary<string, string>();
            return copy;
        }

        public float GetWeight() => m_shared.m_weight * m_stack;
        public float GetNonStackedWeight() => m_shared.m_weight;
        // Every item stands at quality 1: no per-level scaling.
        public float GetMaxDurability() => m_shared.m_maxDurability;
        public HitData.DamageTypes GetDamage() => m_shared.m_damages;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetTooltip(int stackOverride = -1)
        {
            Localization loc = Localization.instance;
            int stack = stackOverride >= 0 ? stackOverride : m_stack;
            var sb = new StringBuilder();
            sb.Append(loc.Localize(m_shared.m_name));
            if (stack > 1) sb.Append(" x").Append(stack);
            if (!string.IsNullOrEmpty(m_shared.m_description)) sb.Append('\n').Append(loc.Localize(m_shared.m_description));
            sb.Append('\n');
            float weight = m_shared.m_weight * Mathf.Max(1, stack);
            sb.Append(loc.Localize("\n$item_weight: ")).Append(weight.ToString("0.0", CultureInfo.InvariantCulture));
            if (m_shared.m_useDurability)
            {
                sb.Append(loc.Localize("\n$item_durability: "))
                  .Append(Mathf.CeilToInt(m_durability)).Append('/').Append(Mathf.CeilToInt(GetMaxDurability()));
            }
            GetDamage().AppendTooltip(sb, loc);
            return sb.ToString();
        }
    }

    public ItemData m_itemData = new ItemData();
    private ZNetView m_nview;

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        if (m_itemData.m_customData == null) m_itemData.m_customData = new Dictionary<string, string>();
        GameObject prefab = ObjectDB.instance != null ? ObjectDB.instance.GetItemPrefab(Utils.GetPrefabName(gameObject)) : null;
        if (prefab != null) m_itemData.m_dropPrefab = prefab;
        if (m_nview != null && m_nview.IsValid()) m_itemData.m_stack = m_nview.GetZDO().GetInt(ZDOVars.s_stack, m_itemData.m_stack);
    }

    public void SetStack(int stack)
    {
        m_itemData.m_stack = Mathf.Max(1, stack);
        if (m_nview != null && m_nview.IsValid()) m_nview.GetZDO().Set(ZDOVars.s_stack, m_itemData.m_stack);
    }

    public static void OnCreateNew(ItemDrop item)
    {
        if (item == null) return;
        ZNetView view = item.GetComponent<ZNetView>();
        if (view != null && view.IsValid() && ZNet.instance != null)
            view.GetZDO().Set(ZDOVars.s_spawnTime, (long)ZNet.instance.GetTimeSeconds());
    }
}

[Serializable]
public class HitData
{
    /// <summary>
    /// Only blunt, slash and pierce exist in this stub, so totals and tooltips leave out the game's
    /// other damage kinds, such as fire, frost, poison, chop and pickaxe.
    /// </summary>
    [Serializable]
    public struct DamageTypes
    {
        public float m_blunt;
        public float m_slash;
        public float m_pierce;

        public float GetTotalDamage() => m_blunt + m_slash + m_pierce;

        internal void AppendTooltip(StringBuilder sb, Localization loc)
        {
            void Line(string token, float v)
            {
                if (v > 0f) sb.Append(loc.Localize("\n" + token + ": ")).Append(Mathf.RoundToInt(v));
            }
            Line("$inventory_blunt", m_blunt);
            Line("$inventory_slash", m_slash);
            Line("$inventory_pierce", m_pierce);
        }
    }

    public DamageTypes m_damage;
    public Vector3 m_point;

    public float GetTotalDamage() => m_damage.GetTotalDamage();
}

public class Inventory
{
    private readonly int m_width;
    private readonly int m_height;
    private readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();

    /// <summary>
    /// The name and background sprite are dropped in this stub, unlike the game, where the
    /// inventory keeps both.
    /// </summary>
    public Inventory(string name, Sprite bkg, int w, int h)
    {
        m_width = w;
        m_height = h;
    }

    public int GetWidth() => m_width;
    public int GetHeight() => m_height;
    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;

    public ItemDrop.ItemData GetItemAt(int x, int y)
    {
        foreach (ItemDrop.ItemData item in m_inventory)
        {
            if (item.m_gridPos.x == x && item.m_gridPos.y == y) return item;
        }
        return null;
    }

    private static int MaxStack(ItemDrop.ItemData item) => Mathf.Max(1, item.m_shared.m_maxStackSize);

    private static bool SameKind(ItemDrop.ItemData a, ItemDrop.ItemData b) =>
        a.m_shared.m_name == b.m_shared.m_name && a.m_quality == b.m_quality;

    private List<Vector2i> EmptySlots()
    {
        var slots = new List<Vector2i>();
        for (int y = 0; y < m_height; y++)
            for (int x = 0; x < m_width; x++)
                if (GetItemAt(x, y) == null) slots.Add(new Vector2i(x, y));
        return slots;
    }

    private int FreeSpaceFor(ItemDrop.ItemData item)
    {
        int max = MaxStack(item);
        int free = EmptySlots().Count * max;
        foreach (ItemDrop.ItemData other in m_inventory)
        {
            if (SameKind(other, item) && other.m_stack < max) free += max - other.m_stack;
        }
        return free;
    }

    public bool CanAddItem(ItemDrop.ItemData item, int stack = -1)
    {
        if (item == null) return false;
        if (stack <= 0) stack = item.m_stack;
        return FreeSpaceFor(item) >= stack;
    }

    // Tops up partial stacks of the same kind, then fills empty slots (top row first, left to right)
    // with copies of the template; all or nothing.
    private bool Place(ItemDrop.ItemData template, int amount, GameObject dropPrefab, ItemDrop.ItemData whole)
    {
        if (amount <= 0 || !CanAddItem(template, amount)) return false;
        int max = MaxStack(template);
        int left = amount;
        foreach (ItemDrop.ItemData other in m_inventory)
        {
            if (left <= 0) break;
            if (!SameKind(other, template) || other.m_stack >= max) continue;
            int add = Mathf.Min(max - other.m_stack, left);
            other.m_stack += add;
            left -= add;
        }
        foreach (Vector2i slot in EmptySlots())
        {
            if (left <= 0) break;
            int n = Mathf.Min(max, left);
            ItemDrop.ItemData item;
            if (whole != null && n == whole.m_stack && left == n)
            {
                item = whole;
            }
            else
            {
                item = template.Clone();
                item.m_customData = new Dictionary<string, string>();
                item.m_durability = template.m_shared.m_useDurability ? template.GetMaxDurability() : template.m_durability;
            }
            item.m_stack = n;
            item.m_gridPos = slot;
            if (dropPrefab != null) item.m_dropPrefab = dropPrefab;
            m_inventory.Add(item);
            left -= n;
        }
        return true;
    }

    public bool AddItem(GameObject prefab, int amount)
    {
        ItemDrop drop = prefab != null ? prefab.GetComponent<ItemDrop>() : null;
        if (drop == null) return false;
        return Place(drop.m_itemData, amount, prefab, null);
    }

    public bool AddItem(ItemDrop.ItemData item)
    {
        if (item == null) return false;
        if (item.m_customData == null) item.m_customData = new Dictionary<string, string>();
        return Place(item, item.m_stack, item.m_dropPrefab, item);
    }

    public float GetTotalWeight()
    {
        float w = 0f;
        foreach (ItemDrop.ItemData item in m_inventory) w += item.GetWeight();
        return w;
    }
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new List<GameObject>();

    private void Awake() => instance = this;

    private void OnDestroy() { if (instance == this) instance = null; }

    public GameObject GetItemPrefab(string name)
    {
        foreach (GameObject go in m_items) if (go != null && go.name == name) return go;
        return null;
    }

    public GameObject GetItemPrefab(int hash)
    {
        foreach (GameObject go in m_items) if (go != null && go.name.GetStableHashCode() == hash) return go;
        return null;
    }

    public int GetPrefabHash(GameObject prefab)
    {
        if (prefab == null) return 0;
        string name = Utils.GetPrefabName(prefab);
        return GetItemPrefab(name) != null ? name.GetStableHashCode() : 0;
    }
}
