// Stand-in for the game's world-side helpers: pickables (Pickable, PickableItem, DropTable), the
// Hoverable/Interactable contracts, liquids and ground (Floating, ZoneSystem, Ship), effects
// (EffectList, CamShaker), text (Localization, MessageHud, StringExtensionMethods, Utils), input
// (ZInput), the resource rate (Game) and the integer grid vector (Vector2i).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

public interface Hoverable
{
    string GetHoverText();
    string GetHoverName();
}

public interface Interactable
{
    bool Interact(Humanoid user, bool hold, bool alt);
}

public static class StringExtensionMethods
{
    // FNV-1a over the UTF-16 code units: the same string always gives the same 32-bit value.
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            uint h = 2166136261u;
            foreach (char c in str)
            {
                h = (h ^ (c & 0xFFu)) * 16777619u;
                h = (h ^ (uint)(c >> 8)) * 16777619u;
            }
            return (int)h;
        }
    }
}

public static class Utils
{
    public static string GetPrefabName(GameObject gameObject) => gameObject == null ? "" : GetPrefabName(gameObject.name);

    public static string GetPrefabName(string name)
    {
        if (string.IsNullOrEmpty(name)) return "";
        int cut = name.IndexOfAny(new[] { '(', ' ' });
        return cut >= 0 ? name.Substring(0, cut) : name;
    }
}

public class Game
{
    public static float m_resourceRate = 1f;
}

[Serializable]
public struct Vector2i
{
    public int x;
    public int y;

    public Vector2i(int x, int y) { this.x = x; this.y = y; }
    public Vector2i(Vector2 v) { x = Mathf.FloorToInt(v.x); y = Mathf.FloorToInt(v.y); }
}

public class Localization
{
    private static Localization s_instance;
    public static Localization instance => s_instance ??= new Localization();

    private string m_language = "English";
    private readonly Dictionary<string, Dictionary<string, string>> m_tables = new Dictionary<string, Dictionary<string, string>>();

    /// <summary>
    /// Only a few English words are built in and nothing is loaded for other languages, unlike the
    /// game, whose Localization loads its texts for the chosen language.
    /// </summary>
    private Localization()
    {
        // Words the stand-in's own texts use; hosts may replace them or add other languages.
        Dictionary<string, string> en = Table("English");
        const string words = "KEY_Use=E|inventory_pickup=Pick up|msg_added=Added|msg_skillup=Skill improved|item_weight=Weight|"
            + "item_durability=Durability|inventory_blunt=Blunt|inventory_slash=Slash|inventory_pierce=Pierce";
        foreach (string pair in words.Split('|'))
            en[pair.Substring(0, pair.IndexOf('='))] = pair.Substring(pair.IndexOf('=') + 1);
    }

    private Dictionary<string, string> Table(string language)
    {
        if (!m_tables.TryGetValue(language, out Dictionary<string, string> t)) m_tables[language] = t = new Dictionary<string, string>();
        return t;
    }

    public string GetSelectedLanguage() => m_language;

    public bool SetLanguage(string language)
    {
        if (string.IsNullOrEmpty(language)) return false;
        m_language = language;
        return true;
    }

    public void AddWord(string key, string text) => Table(m_language)[key.TrimStart('$')] = text;

    public string Localize(string text)
    {
        if (string.IsNullOrEmpty(text) || text.IndexOf('$') < 0) return text;
        Dictionary<string, string> current = Table(m_language);
        Dictionary<string, string> english = Table("English");
        var sb = new StringBuilder(text.Length);
        int i = 0;
        while (i < text.Length)
        {
            char c = text[i];
            if (c != '$')
            {
                sb.Append(c);
                i++;
                continue;
            }
            int end = i + 1;
            while (end < text.Length && (char.IsLetterOrDigit(text[end]) || text[end] == '_')) end++;
            string key = text.Substring(i + 1, end - i - 1);
            if (key.Length > 0 && (current.TryGetValue(key, out string word) || english.TryGetValue(key, out word)))
                sb.Append(word);
            else
                sb.Append(text, i, end - i);
            i = end;
        }
        return sb.ToString();
    }
}

public class ZInput
{
    public static Vector2 pointerPosition;
    private static readonly Dictionary<string, (bool down, int frame)> s_buttons = new Dictionary<string, (bool, int)>();

    // Host-only: the button state the player's device would report, effective from the current frame.
    public static void SetButton(string name, bool pressed)
    {
        if (s_buttons.TryGetValue(name, out var b) && b.down == pressed) return;
        s_buttons[name] = (pressed, Time.frameCount);
    }

    public static bool GetButton(string name) => s_buttons.TryGetValue(name, out var b) && b.down;
    public static bool GetButtonDown(string name) => s_buttons.TryGetValue(name, out var b) && b.down && b.frame == Time.frameCount;
}

public class MessageHud : MonoBehaviour
{
    public enum MessageType { TopLeft = 1, Center = 2 }
    public static MessageHud instance;

    private void Awake() => instance = this;

    private void OnDestroy() { if (instance == this) instance = null; }

    /// <summary>
    /// Writes the localized text to standard output instead of drawing it on screen as the game
    /// does; the type and icon are ignored, and an amount above 1 is appended as " x" followed by
    /// the number.
    /// </summary>
    public void ShowMessage(MessageType type, string text, int amount = 0, Sprite icon = null)
    {
        string msg = Localization.instance.Localize(text);
        if (amount > 1) msg += " x" + amount;
        Console.Out.WriteLine("[message] " + msg);
    }
}

public class CamShaker : MonoBehaviour
{
}

public enum LiquidType { Water, Tar, All }

public class Floating : MonoBehaviour
{
    /// <summary>
    /// Returns the same flat level for every position, with no waves, so p and waveFactor have no
    /// effect, unlike the game's moving water; tar always reads -10000, and so does every liquid
    /// while no ZoneSystem exists.
    /// </summary>
    public static float GetLiquidLevel(Vector3 p, float waveFactor = 1f, LiquidType type = LiquidType.All)
    {
        if (type == LiquidType.Tar || ZoneSystem.instance == null) return -10000f;
        return ZoneSystem.instance.m_waterLevel;
    }
}

public class Ship : MonoBehaviour
{
}

public class ZoneSystem : MonoBehaviour
{
    public static ZoneSystem instance;
    public float m_waterLevel = -10f;

    private void Awake() => instance = this;

    private void OnDestroy() { if (instance == this) instance = null; }

    public bool GetGroundHeight(Vector3 p, out float height)
    {
        var from = new Vector3(p.x, p.y + 1000f, p.z);
        height = p.y;
        bool any = false;
        foreach (RaycastHit hit in Physics.RaycastAll(from, Vector3.down, 5000f, LayerMask.GetMask("terrain")))
            if (!any || hit.point.y > height) { height = hit.point.y; any = true; }
        return any;
    }
}

[Serializable]
public class EffectList
{
    [Serializable]
    public class EffectData
    {
        public GameObject m_prefab;
    }

    public EffectData[] m_effectPrefabs = new EffectData[0];

    /// <summary>
    /// Instantiates each prefab at the given position and rotation only; the parent, scale, variant
    /// and creator arguments are ignored in this stub, while the game applies at least the parent
    /// and scale.
    /// </summary>
    public GameObject[] Create(Vector3 basePos, Quaternion baseRot, Transform baseParent = null, float scale = 1f, int variant = -1, ZDOID creator = default)
    {
        var created = new List<GameObject>();
        if (m_effectPrefabs == null) return created.ToArray();
        foreach (EffectData e in m_effectPrefabs)
        {
            if (e == null || e.m_prefab == null) continue;
            created.Add(UnityEngine.Object.Instantiate(e.m_prefab, basePos, baseRot));
        }
        return created.ToArray();
    }
}

// No pickable in the stand-in world has extra drops; the plug-in only clears the field.
[Serializable]
public class DropTable
{
}

public class Pickable : MonoBehaviour, Hoverable, Interactable
{
    public GameObject m_itemPrefab;
    public int m_amount = 1;
    public int m_minAmountScaled = 1;
    public bool m_dontScale;
    public EffectList m_pickEffector = new EffectList();
    public DropTable m_extraDrops;
    public Skills.SkillType m_pickRaiseSkill = Skills.SkillType.None;
    public int m_bonusYieldAmount;
    public float m_respawnTimeMinutes;
    public GameObject m_hideWhenPicked;
    public float m_spawnOffset = 0.5f;
    public bool m_spawnOffsetLocalTransform;

    private ZNetView m_nview;
    private bool m_picked;
    private Humanoid m_picker;

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        if (m_nview != null && m_nview.IsValid()) SetPickedVisual(m_nview.GetZDO().GetBool(ZDOVars.s_picked));
        if (m_respawnTimeMinutes > 0f) InvokeRepeating("UpdateRespawn", 1f, 1f);
    }

    private bool IsEnabled() => m_nview == null || !m_nview.IsValid() || m_nview.GetZDO().GetInt(ZDOVars.s_enabled, 1) != 0;

    private bool CanBePicked() => !m_picked && IsEnabled() && m_itemPrefab != null;

    public void SetEnabled(int enabled)
    {
        if (m_nview != null && m_nview.IsValid()) m_nview.GetZDO().Set(ZDOVars.s_enabled, enabled);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetHoverName()
    {
        ItemDrop drop = m_itemPrefab != null ? m_itemPrefab.GetComponent<ItemDrop>() : null;
        return drop != null ? Localization.instance.Localize(drop.m_itemData.m_shared.m_name) : Utils.GetPrefabName(gameObject);
    }

    public string GetHoverText()
    {
        if (!CanBePicked()) return "";
        return Localization.instance.Localize(GetHoverName() + "\n[<color=yellow><b>$KEY_Use</b></color>] $inventory_pickup");
    }

    /// <summary>
    /// Runs RPC_Pick directly instead of sending a routed call to the owner as the game does, so a
    /// pick only takes effect when this peer owns the object.
    /// </summary>
    public bool Interact(Humanoid character, bool repeat, bool alt)
    {
        if (repeat || !CanBePicked() || m_nview == null || !m_nview.IsValid()) return false;
        m_picker = character;
        int bonus = 0;
        if (m_bonusYieldAmount > 0 && m_pickRaiseSkill != Skills.SkillType.None && character != null
            && UnityEngine.Random.value < character.GetSkillFactor(m_pickRaiseSkill))
            bonus = m_bonusYieldAmount;
        RPC_Pick(ZNet.GetUID(), bonus);
        return true;
    }

    private int GetScaledAmount()
    {
        if (m_dontScale) return m_amount;
        return Mathf.Max(m_minAmountScaled, Mathf.RoundToInt(m_amount * Game.m_resourceRate));
    }

    private Humanoid FindPicker(long sender)
    {
        if (m_picker != null && m_picker.GetZDOID().UserID == sender) return m_picker;
        foreach (Player p in Player.GetAllPlayers()) if (p != null && p.GetZDOID().UserID == sender) return p;
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_Pick(long sender, int bonus)
    {
        if (m_nview == null || !m_nview.IsOwner() || m_picked) return;
        m_pickEffector?.Create(transform.position, Quaternion.identity);
        Humanoid picker = FindPicker(sender);
        if (picker != null && m_pickRaiseSkill != Skills.SkillType.None) picker.RaiseSkill(m_pickRaiseSkill, 1f);
        int amount = GetScaledAmount() + bonus;
        ItemDrop itemDrop = m_itemPrefab != null ? m_itemPrefab.GetComponent<ItemDrop>() : null;
        int maxStack = itemDrop != null ? Mathf.Max(1, itemDrop.m_itemData.m_shared.m_maxStackSize) : 1;
        int offset = 0;
        for (int left = amount; left > 0; left -= maxStack) Drop(m_itemPrefab, offset++, Mathf.Min(left, maxStack));
        m_picker = null;
        SetPicked(true);
    }

    private void SetPicked(bool picked)
    {
        m_picked = picked;
        if (m_nview != null && m_nview.IsValid())
        {
            m_nview.GetZDO().Set(ZDOVars.s_picked, picked);
            if (picked && ZNet.instance != null) m_nview.GetZDO().Set(ZDOVars.s_pickedTime, (long)ZNet.instance.GetTimeSeconds());
        }
        SetPickedVisual(picked);
        if (picked && m_respawnTimeMinutes <= 0f && ZNetScene.instance != null) ZNetScene.instance.Destroy(gameObject);
    }

    private void SetPickedVisual(bool picked)
    {
        m_picked = picked;
        if (m_hideWhenPicked != null) m_hideWhenPicked.SetActive(!picked);
    }

    private void UpdateRespawn()
    {
        if (!m_picked || m_nview == null || !m_nview.IsOwner() || ZNet.instance == null) return;
        long pickedAt = m_nview.GetZDO().GetLong(ZDOVars.s_pickedTime, 0L);
        if (ZNet.instance.GetTimeSeconds() - pickedAt >= m_respawnTimeMinutes * 60f) SetPicked(false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Drop(GameObject prefab, int offset, int stack)
    {
        if (prefab == null) return;
        Vector3 up = m_spawnOffsetLocalTransform ? transform.up : Vector3.up;
        Vector2 jitter = UnityEngine.Random.insideUnitCircle * 0.2f;
        Vector3 pos = transform.position + up * m_spawnOffset + new Vector3(jitter.x, 0.05f * offset, jitter.y);
        GameObject go = UnityEngine.Object.Instantiate(prefab, pos, Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f));
        ItemDrop drop = go.GetComponent<ItemDrop>();
        if (drop != null)
        {
            drop.SetStack(stack);
            ItemDrop.OnCreateNew(drop);
        }
    }
}

public class PickableItem : MonoBehaviour, Hoverable, Interactable
{
    public ItemDrop m_itemPrefab;
    public int m_stack;

    private ZNetView m_nview;
    private bool m_picked;

    private void Awake() { m_nview = GetComponent<ZNetView>(); }

    public string GetHoverName()
    {
        if (m_itemPrefab == null) return Utils.GetPrefabName(gameObject);
        int stack = GetStackSize();
        string name = Localization.instance.Localize(m_itemPrefab.m_itemData.m_shared.m_name);
        return stack > 1 ? name + " x" + stack : name;
    }

    public string GetHoverText()
    {
        if (m_picked) return "";
        return Localization.instance.Localize(GetHoverName() + "\n[<color=yellow><b>$KEY_Use</b></color>] $inventory_pickup");
    }

    /// <summary>
    /// As in Pickable, the pick runs directly here rather than through a routed call, so it only
    /// works when this peer owns the object.
    /// </summary>
    public bool Interact(Humanoid character, bool repeat, bool alt)
    {
        if (repeat || m_picked || m_nview == null || !m_nview.IsValid()) return false;
        RPC_Pick(ZNet.GetUID());
        return true;
    }

    private int GetStackSize()
    {
        int max = Mathf.RoundToInt(m_itemPrefab.m_itemData.m_shared.m_maxStackSize * Game.m_resourceRate);
        return Mathf.Clamp(m_stack > 0 ? m_stack : m_itemPrefab.m_itemData.m_stack, 1, Mathf.Max(1, max));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_Pick(long sender)
    {
        if (m_nview == null || !m_nview.IsOwner() || m_picked) return;
        m_picked = true;
        Drop();
        if (ZNetScene.instance != null) ZNetScene.instance.Destroy(gameObject);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Drop()
    {
        if (m_itemPrefab == null) return;
        Vector3 pos = transform.position + Vector3.up * 0.2f;
        GameObject go = UnityEngine.Object.Instantiate(m_itemPrefab.gameObject, pos, transform.rotation);
        ItemDrop drop = go.GetComponent<ItemDrop>();
        if (drop != null)
        {
            drop.SetStack(GetStackSize());
            ItemDrop.OnCreateNew(drop);
        }
    }
}
