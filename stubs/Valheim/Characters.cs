// Stand-in for the game's characters: Character (health, death, ragdoll hand-off), Humanoid
// (inventory, pickup), Player (controls, hover and Use, skills, messages), CharacterDrop (loot
// rolls), Ragdoll (corpse that keeps the drop list in its ZDO and spawns it later), Skills and
// VisEquipment.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Character : MonoBehaviour
{
    public string m_name = "";
    public bool m_boss;
    public float m_health = 10f;
    public EffectList m_hitEffects = new EffectList();
    public EffectList m_deathEffects = new EffectList();

    protected ZNetView m_nview;
    protected Vector3 m_lookDir = Vector3.forward;
    private int m_level = 1;
    private float m_currentHealth = -1f;
    private bool m_dead;
    private Ship m_standingOnShip;

    protected virtual void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        m_lookDir = transform.forward;
        if (m_nview != null && m_nview.IsValid()) m_level = Mathf.Max(1, m_nview.GetZDO().GetInt(ZDOVars.s_level, m_level));
        m_currentHealth = GetMaxHealth();
    }

    protected virtual void Update()
    {
        m_standingOnShip = null;
        RaycastHit[] hits = Physics.RaycastAll(transform.position + Vector3.up * 0.3f, Vector3.down, 0.6f);
        Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider == null || hit.collider.transform.IsChildOf(transform)) continue;
            m_standingOnShip = hit.collider.GetComponentInParent<Ship>();
            break;
        }
    }

    public virtual bool IsPlayer() => false;
    public int GetLevel() => m_level;

    public void SetLevel(int level)
    {
        bool full = m_currentHealth < 0f || m_currentHealth >= GetMaxHealth();
        m_level = Mathf.Max(1, level);
        if (m_nview != null && m_nview.IsValid()) m_nview.GetZDO().Set(ZDOVars.s_level, m_level);
        if (full) m_currentHealth = GetMaxHealth();
    }

    public float GetMaxHealth() => m_health * m_level;
    public virtual bool IsDead() => m_dead;
    public ZDOID GetZDOID() => m_nview != null && m_nview.IsValid() ? m_nview.GetZDO().m_uid : ZDOID.None;

    public Vector3 GetEyePoint() => transform.position + Vector3.up * 1.6f;
    public Vector3 GetLookDir() => m_lookDir;

    public void SetLookDir(Vector3 dir)
    {
        if (dir.sqrMagnitude < 1e-8f) return;
        m_lookDir = dir.normalized;
        var flat = new Vector3(m_lookDir.x, 0f, m_lookDir.z);
        if (flat.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(flat.normalized, Vector3.up);
    }

    /// <summary>
    /// Damage is taken straight off local health, with no resistances, blocking, armor or message
    /// to the owning peer, unlike the game, where damage goes to the owner and modifiers are
    /// applied first.
    /// </summary>
    public void Damage(HitData hit)
    {
        if (m_dead || hit == null) return;
        m_hitEffects?.Create(hit.m_point == Vector3.zero ? transform.position : hit.m_point, transform.rotation);
        m_currentHealth -= hit.GetTotalDamage();
        if (m_currentHealth <= 0f) OnDeath();
    }

    protected virtual void OnDeath()
    {
        if (m_dead) return;
        m_dead = true;
        m_currentHealth = 0f;
        CharacterDrop characterDrop = GetComponent<CharacterDrop>();
        bool ragdoll = false;
        GameObject[] created = m_deathEffects != null
            ? m_deathEffects.Create(transform.position, transform.rotation, transform, transform.localScale.x)
            : new GameObject[0];
        foreach (GameObject go in created)
        {
            Ragdoll r = go.GetComponent<Ragdoll>();
            if (r == null) continue;
            ragdoll = true;
            r.Setup(characterDrop, m_level);
        }
        if (!ragdoll && characterDrop != null)
            CharacterDrop.DropItems(characterDrop.GenerateDropList(), transform.position + Vector3.up * 0.75f, 0.5f);
        if (ZNetScene.instance != null) ZNetScene.instance.Destroy(gameObject);
        else UnityEngine.Object.Destroy(gameObject);
    }

    /// <summary>
    /// Always true in this stub, even for Player, which has no override here; in the game the
    /// player checks its stamina pool.
    /// </summary>
    public virtual bool HaveStamina(float amount = 0f) => true;
    public bool InLiquid() => Floating.GetLiquidLevel(transform.position) > transform.position.y;
    public bool IsSwimming() => Floating.GetLiquidLevel(transform.position) - transform.position.y > 1.4f;
    public virtual bool IsAttached() => false;
    public virtual bool IsRiding() => false;
    public virtual bool IsFlying() => false;
    public virtual bool IsBlocking() => false;
    public virtual bool InAttack() => false;
    public virtual bool InDodge() => false;
    public virtual bool IsCrouching() => false;
    public Ship GetStandingOnShip() => m_standingOnShip;

    public virtual void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null) { }
    public virtual void RaiseSkill(Skills.SkillType skill, float value = 1f) { }
    public virtual float GetSkillFactor(Skills.SkillType skill) => 0f;
}

public class Humanoid : Character
{
    public EffectList m_pickupEffects = new EffectList();
    public ItemDrop.ItemData m_rightItem;
    public ItemDrop.ItemData m_leftItem;
    protected Inventory m_inventory;

    public ItemDrop.ItemData RightItem => m_rightItem;
    public ItemDrop.ItemData LeftItem => m_leftItem;

    protected override void Awake()
    {
        base.Awake();
        m_inventory = new Inventory("Inventory", null, 8, 4);
    }

    public Inventory GetInventory() => m_inventory;

    /// <summary>
    /// The autoequip and autoPickupDelay arguments are ignored here; in the game they equip a
    /// picked-up weapon into a free hand and refuse an item that was dropped only moments ago.
    /// </summary>
    public bool Pickup(GameObject go, bool autoequip = true, bool autoPickupDelay = true)
    {
        if (go == null || IsDead()) return false;
        ItemDrop drop = go.GetComponent<ItemDrop>();
        if (drop == null) return false;
        ZNetView view = go.GetComponent<ZNetView>();
        if (view != null && (!view.IsValid() || !view.IsOwner())) return false;
        ItemDrop.ItemData item = drop.m_itemData;
        if (!m_inventory.CanAddItem(item)) return false;
        int amount = item.m_stack;
        if (!m_inventory.AddItem(item)) return false;
        if (ZNetScene.instance != null) ZNetScene.instance.Destroy(go);
        else UnityEngine.Object.Destroy(go);
        m_pickupEffects?.Create(transform.position, Quaternion.identity);
        ShowPickupMessage(item, amount);
        return true;
    }

    public void ShowPickupMessage(ItemDrop.ItemData item, int amount) =>
        Message(MessageHud.MessageType.TopLeft, "$msg_added " + item.m_shared.m_name, amount, null);
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    private static readonly List<Player> s_players = new List<Player>();

    public string m_playerName = "Player";
    public float m_maxInteractDistance = 5f;
    public float m_walkSpeed = 4f;
    public float m_maxCarryWeight = 300f;
    public GameObject m_hovering;

    private bool m_crouchToggled;
    private bool m_run;
    private Skills m_skills;
    private Vector3 m_moveDir;
    private bool m_blocking;
    private float m_attackTimer;
    private float m_dodgeTimer;
    private float m_useRepeatTimer;
    private static int s_interactMask;

    protected override void Awake()
    {
        base.Awake();
        m_skills = GetComponent<Skills>();
        if (m_skills == null) m_skills = gameObject.AddComponent<Skills>();
        s_players.Add(this);
    }

    private void OnDestroy()
    {
        s_players.Remove(this);
        if (m_localPlayer == this) m_localPlayer = null;
    }

    public void SetLocalPlayer() => m_localPlayer = this;
    public static List<Player> GetAllPlayers() => s_players;
    public override bool IsPlayer() => true;
    public string GetPlayerName() => m_playerName;
    public Skills GetSkills() => m_skills;
    public float GetMaxCarryWeight() => m_maxCarryWeight;
    /// <summary>
    /// Fixed false in this stub; in the game it reports whether the player is lying in a bed.
    /// </summary>
    public bool InBed() => false;
    /// <summary>
    /// Fixed false in this stub; in the game it reports whether build placement is active.
    /// </summary>
    public bool InPlaceMode() => false;

    public override bool IsBlocking() => m_blocking;
    public override bool InAttack() => m_attackTimer > 0f;
    public override bool InDodge() => m_dodgeTimer > 0f;
    public override bool IsCrouching() => m_crouchToggled;
    public override float GetSkillFactor(Skills.SkillType skill) => m_skills != null ? m_skills.GetSkillFactor(skill) : 0f;

    public override void RaiseSkill(Skills.SkillType skill, float value = 1f)
    {
        if (m_skills == null || !m_skills.RaiseSkill(skill, value)) return;
        Message(MessageHud.MessageType.TopLeft, "$msg_skillup " + skill + ": " + (int)m_skills.GetSkillLevel(skill));
    }

    public override void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null)
    {
        if (this == m_localPlayer && MessageHud.instance != null) MessageHud.instance.ShowMessage(type, msg, amount, icon);
    }

    /// <summary>
    /// The jump and autoRun inputs are ignored in this stub; in the game jump makes the player jump
    /// and autoRun keeps them moving forward.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetControls(Vector3 movedir, bool attack, bool attackHold, bool secondaryAttack, bool secondaryAttackHold,
        bool block, bool blockHold, bool jump, bool crouch, bool run, bool autoRun, bool dodge)
    {
        if (IsDead()) return;
        m_moveDir = movedir.sqrMagnitude > 1f ? movedir.normalized : movedir;
        m_blocking = block || blockHold;
        m_run = run;
        if ((attack || attackHold || secondaryAttack) && !InAttack() && !InDodge()) m_attackTimer = 0.6f;
        if (dodge && !InDodge() && !InAttack()) m_dodgeTimer = 0.5f;
        if (crouch) m_crouchToggled = !m_crouchToggled;
    }

    protected override void Update()
    {
        base.Update();
        float dt = Time.deltaTime;
        m_attackTimer = Mathf.Max(0f, m_attackTimer - dt);
        m_dodgeTimer = Mathf.Max(0f, m_dodgeTimer - dt);
        if (IsDead()) return;

        // The transform is moved directly at walk speed even when running, unlike the game, which
        // drives a rigidbody and uses a faster run speed.
        transform.position += m_moveDir * (m_walkSpeed * dt);

        if (m_run || IsBlocking() || IsSwimming() || InBed() || IsFlying() || InPlaceMode())
            m_crouchToggled = false;

        if (this != m_localPlayer) return;
        UpdateHover();
        bool down = ZInput.GetButtonDown("Use");
        m_useRepeatTimer = down ? 0f : m_useRepeatTimer + dt;
        if (down) Interact(m_hovering, false, false);
        else if (ZInput.GetButton("Use") && m_useRepeatTimer >= 0.2f)
        {
            m_useRepeatTimer = 0f;
            Interact(m_hovering, true, false);
        }
    }

    private void LateUpdate()
    {
        m_moveDir = Vector3.zero;
        m_blocking = false;
    }

    private void UpdateHover()
    {
        if (s_interactMask == 0)
            s_interactMask = LayerMask.GetMask("item", "piece", "piece_nonsolid", "Default", "static_solid", "Default_small",
                "character", "character_net", "terrain", "vehicle");
        m_hovering = null;
        RaycastHit[] hits = Physics.RaycastAll(GetEyePoint(), GetLookDir(), m_maxInteractDistance + 0.5f, s_interactMask);
        Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider == null || hit.collider.transform.IsChildOf(transform)) continue;
            GameObject go = hit.collider.gameObject;
            if (go.GetComponentInParent<Hoverable>() != null || go.GetComponentInParent<Interactable>() != null) m_hovering = go;
            break;
        }
    }

    public void Interact(GameObject go, bool hold, bool alt)
    {
        if (go == null || InAttack() || InDodge()) return;
        Interactable interactable = go.GetComponentInParent<Interactable>();
        interactable?.Interact(this, hold, alt);
    }
}

public class CharacterDrop : MonoBehaviour
{
    [Serializable]
    public class Drop
    {
        public GameObject m_prefab;
        public int m_amountMin = 1;
        public int m_amountMax = 1;
        public float m_chance = 1f;
        public bool m_levelMultiplier = true;
    }

    public List<Drop> m_drops = new List<Drop>();
    [NonSerialized] public Character m_character;

    private void Awake() => m_character = GetComponent<Character>();

    public List<KeyValuePair<GameObject, int>> GenerateDropList()
    {
        var list = new List<KeyValuePair<GameObject, int>>();
        int level = m_character != null ? m_character.GetLevel() : 1;
        foreach (Drop d in m_drops)
        {
            if (d?.m_prefab == null) continue;
            float chance = d.m_levelMultiplier ? Mathf.Min(1f, d.m_chance * Mathf.Pow(2f, level - 1)) : d.m_chance;
            if (UnityEngine.Random.value > chance) continue;
            int amount = UnityEngine.Random.Range(d.m_amountMin, d.m_amountMax + 1);
            if (d.m_levelMultiplier) amount *= level;
            if (amount > 0) list.Add(new KeyValuePair<GameObject, int>(d.m_prefab, amount));
        }
        return list;
    }

    public static void DropItems(List<KeyValuePair<GameObject, int>> drops, Vector3 centerPos, float dropArea)
    {
        foreach (KeyValuePair<GameObject, int> kv in drops)
        {
            ItemDrop template = kv.Key.GetComponent<ItemDrop>();
            int max = template != null ? Mathf.Max(1, template.m_itemData.m_shared.m_maxStackSize) : 1;
            for (int left = kv.Value; left > 0; left -= max)
            {
                Vector2 off = UnityEngine.Random.insideUnitCircle * dropArea;
                var pos = centerPos + new Vector3(off.x, 0f, off.y);
                GameObject go = UnityEngine.Object.Instantiate(kv.Key, pos, Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f));
                ItemDrop drop = go.GetComponent<ItemDrop>();
                if (drop == null) continue;
                drop.SetStack(Mathf.Min(left, max));
                ItemDrop.OnCreateNew(drop);
            }
        }
    }
}

public class Ragdoll : MonoBehaviour
{
    public float m_ttl = 8f;
    public bool m_float;
    public float m_floatOffset = -0.1f;
    [NonSerialized] public Rigidbody[] m_bodies;
    private ZNetView m_nview;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        m_bodies = GetComponentsInChildren<Rigidbody>();
        InvokeRepeating("DestroyNow", m_ttl, 1f);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Setup(CharacterDrop characterDrop, int level)
    {
        if (m_nview == null || !m_nview.IsValid() || !m_nview.IsOwner()) return;
        ZDO zdo = m_nview.GetZDO();
        zdo.Set(ZDOVars.s_level, level);
        if (characterDrop == null) return;
        List<KeyValuePair<GameObject, int>> drops = characterDrop.GenerateDropList();
        zdo.Set(ZDOVars.s_drops, drops.Count);
        for (int i = 0; i < drops.Count; i++)
        {
            zdo.Set("drop_hash" + i, Utils.GetPrefabName(drops[i].Key).GetStableHashCode());
            zdo.Set("drop_amount" + i, drops[i].Value);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SpawnLoot(Vector3 center)
    {
        if (m_nview == null || !m_nview.IsValid()) return;
        ZDO zdo = m_nview.GetZDO();
        int count = zdo.GetInt(ZDOVars.s_drops, 0);
        if (count <= 0) return;
        var drops = new List<KeyValuePair<GameObject, int>>();
        for (int i = 0; i < count; i++)
        {
            int hash = zdo.GetInt("drop_hash" + i, 0);
            int amount = zdo.GetInt("drop_amount" + i, 0);
            GameObject prefab = ZNetScene.instance != null ? ZNetScene.instance.GetPrefab(hash) : null;
            if (prefab == null && ObjectDB.instance != null) prefab = ObjectDB.instance.GetItemPrefab(hash);
            if (prefab != null && amount > 0) drops.Add(new KeyValuePair<GameObject, int>(prefab, amount));
        }
        zdo.Set(ZDOVars.s_drops, 0);
        CharacterDrop.DropItems(drops, center + Vector3.up * 0.75f, 0.5f);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DestroyNow()
    {
        if (m_nview == null || !m_nview.IsValid() || !m_nview.IsOwner()) return;
        SpawnLoot(GetAverageBodyPosition());
        ZNetScene.instance.Destroy(gameObject);
    }

    public Vector3 GetAverageBodyPosition()
    {
        Vector3 sum = Vector3.zero;
        int n = 0;
        foreach (Rigidbody body in m_bodies ?? new Rigidbody[0])
            if (body != null) { sum += body.position; n++; }
        return n > 0 ? sum / n : transform.position;
    }
}

public class Skills : MonoBehaviour
{
    public enum SkillType { None, Swords, Knives, Clubs, Polearms, Spears, Blocking, Axes, Bows, Unarmed, Pickaxes, WoodCutting, Jump, Sneak, Run, Swim }

    [Serializable]
    public class SkillDef
    {
        public SkillType m_skill = SkillType.None;
        public Sprite m_icon;
    }

    private class Progress { public float m_level, m_accumulator; }

    public List<SkillDef> m_skills = new List<SkillDef>();
    private readonly Dictionary<SkillType, Progress> m_progress = new Dictionary<SkillType, Progress>();

    private SkillDef GetSkillDef(SkillType type)
    {
        foreach (SkillDef def in m_skills) if (def != null && def.m_skill == type) return def;
        return null;
    }

    private Progress Get(SkillType type)
    {
        if (!m_progress.TryGetValue(type, out Progress p)) m_progress[type] = p = new Progress();
        return p;
    }

    public float GetSkillLevel(SkillType type) => type == SkillType.None ? 0f : Get(type).m_level;
    public float GetSkillFactor(SkillType type) => GetSkillLevel(type) / 100f;

    // XP adds up; going from level n to n+1 costs 1 + n/2 points. Returns whether a level was gained.
    public bool RaiseSkill(SkillType type, float factor = 1f)
    {
        if (type == SkillType.None || factor <= 0f) return false;
        Progress p = Get(type);
        if (p.m_level >= 100f) return false;
        p.m_accumulator += factor;
        bool leveled = false;
        while (p.m_level < 100f && p.m_accumulator >= 1f + p.m_level * 0.5f)
        {
            p.m_accumulator -= 1f + p.m_level * 0.5f;
            p.m_level = Mathf.Min(100f, Mathf.Floor(p.m_level) + 1f);
            leveled = true;
        }
        return leveled;
    }

    // Host-only: sets a skill level directly (e.g. a character that already trained).
    public void SetSkillLevel(SkillType type, float level)
    {
        if (type == SkillType.None) return;
        Progress p = Get(type);
        p.m_level = Mathf.Clamp(level, 0f, 100f);
        p.m_accumulator = 0f;
    }
}

public class VisEquipment : MonoBehaviour
{
    public int m_rightItemHash;

    public void SetRightItemVisual(int hash, int quality) => m_rightItemHash = hash;
    // Nothing is drawn, and the left hand shows in no output.
    public void SetLeftItem(int hash, int variant, int quality) { }
}
