using System;
using System.Collections.Generic;
using UnityEngine;

namespace CorpseHarvest;

/// <summary>
/// Per-corpse harvest marker attached to ragdoll corpses. It classifies the
/// corpse from death info stored in its ZDO. It creates "Harvest" interact
/// proxies that follow the ragdoll bones, plus a body-center safety sphere
/// when the bone shapes cannot be matched. It also drives the decay timer,
/// which scales the corpse's drop table when the corpse expires.
/// </summary>
public class CorpseInteraction : MonoBehaviour, Hoverable, Interactable
{
    public CorpseState State { get; private set; } = CorpseState.Pending;
    public Ragdoll Ragdoll { get; private set; }
    public ZNetView Nview { get; private set; }

    /// <summary>Set once a harvest completes -> loot spawns normally.</summary>
    public bool SpawnAllowed { get; private set; }

    private string _displayName;
    private GameObject _proxyRoot;
    private readonly List<Collider> _bodyColliders = new List<Collider>();
    private readonly List<Transform> _trackTransforms = new List<Transform>();

    // settle detection
    private const float SettleEpsilon = 0.05f;        // m/s
    private const float SettleHoldTime = 0.5f;
    private float _settleTimer;
    private bool _settled;
    private bool _loggedLiquidDefer;

    // ZDO persistence keys
    private const string DeathTimeKey = "ch_deathtime";
    private const string WorkProgressKey = "ch_workprogress";

    // proxy shape match tolerances
    private const float SizeRatioTolerance = 0.1f;
    private const float CenterDiffTolerance = 0.05f;

    // ----------------------------------------------------------- Awake

    private void Awake()
    {
        Ragdoll = GetComponent<Ragdoll>();
        Nview = GetComponent<ZNetView>();

        if (ModConfig.Enabled == null || !ModConfig.Enabled.Value
            || Nview == null || !Nview.IsValid())
        {
            State = CorpseState.Excluded;
            SpawnAllowed = true;
            return;
        }

        State = CorpseState.Pending;
        SpawnAllowed = false;
    }

    // ------------------------------------------------------- DeathInfo

    /// <summary>
    /// Owner-only: stores the death info in the ZDO ("ch_*") so every peer
    /// and later loads can classify the corpse the same way.
    /// </summary>
    public void StampDeathInfo(CharacterDrop characterDrop, int level)
    {
        if (State != CorpseState.Pending) return;

        // Only the owner stamps; other peers read the ZDO afterwards.
        if (Nview == null || !Nview.IsValid() || !Nview.IsOwner()) return;

        ZDO zdo = Nview.GetZDO();
        if (zdo == null) return;
        if (zdo.GetBool("ch_ready", false)) return;   // already stamped (e.g. after load)

        Character c = characterDrop != null ? characterDrop.m_character : null;
        string prefabName = null;
        if (c != null)
        {
            prefabName = Utils.GetPrefabName(c.gameObject);
            zdo.Set("ch_name", c.m_name);     // localization token or literal text
            zdo.Set("ch_boss", c.m_boss);      // boss excluded from harvest
            zdo.Set("ch_player", c.IsPlayer()); // players are excluded
            zdo.Set("ch_hasdrop", true);
            zdo.Set("ch_monstername", prefabName); // for name-exclusion list

            // Creature base health: override -> prefab base -> instance fallback.
            var resolvedHealth = CreatureHealthResolver.Resolve(prefabName, c.m_health,
                out float prefabBase, out bool isOverride, out bool hadPrefab);
            zdo.Set("ch_basehealth", resolvedHealth);
            ModLog.Diag($"StampDeathInfo '{gameObject.name}' health: prefabBase={prefabBase:0} " +
                        $"instanceM_health={c.m_health:0} instanceCurrentMax={c.GetMaxHealth():0} " +
                        $"resolved={resolvedHealth:0} source={(isOverride ? "override" : (hadPrefab ? "prefab" : "instance-fallback"))}");

            // Own trophy + chance captured at death: first trophy drop wins;
            // chance doubles per level when m_levelMultiplier; capped at 1.
            int trophyHash = 0;
            float trophyPct = 0f;
            foreach (CharacterDrop.Drop drop in characterDrop.m_drops)
            {
                if (drop?.m_prefab == null) continue;
                var itemDrop = drop.m_prefab.GetComponent<ItemDrop>();
                if (itemDrop?.m_itemData?.m_shared == null) continue;
                if (itemDrop.m_itemData.m_shared.m_itemType != ItemDrop.ItemData.ItemType.Trophy) continue;
                trophyHash = ZNetScene.instance.GetPrefabHash(drop.m_prefab);
                float mult = drop.m_levelMultiplier ? Mathf.Pow(2f, level - 1) : 1f;
                trophyPct = Mathf.Clamp01(drop.m_chance * mult);
                break;
            }
            zdo.Set("ch_trophyhash", trophyHash);
            zdo.Set("ch_trophypct", trophyPct);

            // Hit-Fx prefab hashes captured at death for the harvest effect pulses.
            // Prefabs with sound or camera shake are skipped.
            int hitFxCount = 0;
            var hitEffects = c.m_hitEffects;
            if (hitEffects?.m_effectPrefabs != null && ZNetScene.instance != null)
            {
                foreach (var data in hitEffects.m_effectPrefabs)
                {
                    if (data?.m_prefab == null || EffectFilter.HasSoundOrShake(data.m_prefab)) continue;
                    int h = ZNetScene.instance.GetPrefabHash(data.m_prefab);
                    if (h == 0) continue;
                    zdo.Set("ch_hitfx" + hitFxCount, h);
                    hitFxCount++;
                }
            }
            zdo.Set("ch_hitfxcount", hitFxCount);
        }
        else
        {
            zdo.Set("ch_hasdrop", false);
        }

        zdo.Set(DeathTimeKey, (long)(ZNet.instance != null ? ZNet.instance.GetTimeSeconds() : 0));
        zdo.Set("ch_ready", true);

        ModLog.Diag($"StampDeathInfo '{gameObject.name}' name={(c != null ? c.m_name : null)} " +
                    $"monster={prefabName} boss={(c?.m_boss)} player={(c?.IsPlayer())} hasDrop={(characterDrop != null)} " +
                    $"hitFxCount={zdo.GetInt("ch_hitfxcount", 0)}");

        TryFinalizeClassification();
    }

    /// <summary>
    /// Boss / player / no-CharacterDrop / name-blacklist checks + proxy
    /// creation, once the death info is in the ZDO. Every peer reads the
    /// same ZDO inputs and so reaches the same result.
    /// </summary>
    public void TryFinalizeClassification()
    {
        if (State != CorpseState.Pending) return;
        if (Nview == null || !Nview.IsValid()) return;

        ZDO zdo = Nview.GetZDO();
        if (zdo == null || !zdo.GetBool("ch_ready", false)) return;  // wait for death info

        bool isBoss = zdo.GetBool("ch_boss", false);
        bool isPlayer = zdo.GetBool("ch_player", false);
        bool hasDrop = zdo.GetBool("ch_hasdrop", false);
        string monsterName = zdo.GetString("ch_monstername", "");
        bool nameExcluded = CorpseClassifier.IsNameExcluded(monsterName);

        string excludeReason = isBoss ? "boss"
            : isPlayer ? "player"
            : !hasDrop ? "no-characterdrop"
            : nameExcluded ? "excluded-name"
            : null;

        if (excludeReason != null)
        {
            State = CorpseState.Excluded;
            SpawnAllowed = true;
            ModLog.Diag($"classify '{gameObject.name}': excluded ({excludeReason}) monster='{monsterName}'");
            return;
        }

        State = CorpseState.Harvestable;

        string rawName = zdo.GetString("ch_name", "");
        string localized = string.IsNullOrEmpty(rawName) ? null : Localization.instance?.Localize(rawName);
        _displayName = string.IsNullOrEmpty(localized) || localized.StartsWith("$")
            ? HarvestText.FallbackCorpseName
            : localized;

        // Lifetime from saved death time: corpses whose lifetime already ran
        // out before this load decay immediately.
        var remaining = ComputeRemainingLifetime(out float elapsed, out double deathTime);
        ModLog.Diag($"lifetime '{gameObject.name}': death={deathTime:0} elapsed={elapsed:0.0}s " +
                    $"configured={ModConfig.CorpseLifetime.Value:0.0}s remaining={remaining:0.0}s");
        if (remaining <= 0f)
        {
            ModLog.Diag($"lifetime '{gameObject.name}': already expired on load -> immediate decay");
            if (Ragdoll != null) Ragdoll.DestroyNow();
            return;
        }

        CreateProxy();
        ArmDecayTimer(remaining);

        ModLog.Diag($"classify '{gameObject.name}': harvestable name='{_displayName}'");
    }

    /// <summary>
    /// Remaining lifetime from the saved game-time death timestamp, so it
    /// never resets across reloads. If no timestamp is stored, it is set to
    /// now (saved by the owner).
    /// </summary>
    private float ComputeRemainingLifetime(out float elapsed, out double deathTime)
    {
        ZDO zdo = (Nview != null && Nview.IsValid()) ? Nview.GetZDO() : null;
        double now = ZNet.instance != null ? ZNet.instance.GetTimeSeconds() : 0.0;

        long deathRaw = zdo?.GetLong(DeathTimeKey, -1L) ?? -1L;
        if (deathRaw < 0)
        {
            deathRaw = (long)now;
            if (zdo != null && Nview.IsOwner())
                zdo.Set(DeathTimeKey, deathRaw);
            ModLog.Diag($"lifetime '{gameObject.name}': no {DeathTimeKey} on record -> baselined to now ({deathRaw})");
        }

        deathTime = deathRaw;
        elapsed = Mathf.Max(0f, (float)(now - deathRaw));
        return Mathf.Max(1f, ModConfig.CorpseLifetime.Value) - elapsed;
    }

    // -------------------------------------------------- read-only accessors

    /// <summary>Prefab hash of the creature's own trophy (0 = none). Set at StampDeathInfo.</summary>
    public int TrophyHash
    {
        get
        {
            if (Nview == null || !Nview.IsValid()) return 0;
            return Nview.GetZDO()?.GetInt("ch_trophyhash", 0) ?? 0;
        }
    }

    /// <summary>Base chance of the creature's own trophy at death (0..1).</summary>
    public float TrophyBaseChance
    {
        get
        {
            if (Nview == null || !Nview.IsValid()) return 0f;
            return Nview.GetZDO()?.GetFloat("ch_trophypct", 0f) ?? 0f;
        }
    }

    /// <summary>Raw prefab name of the harvested creature (e.g. "Eikthyr"); empty if unknown.</summary>
    public string MonsterName
    {
        get
        {
            if (Nview == null || !Nview.IsValid()) return null;
            return Nview.GetZDO()?.GetString("ch_monstername", "");
        }
    }

    /// <summary>Creature base health stamped at death. 0 = unknown.</summary>
    public float BaseHealth
    {
        get
        {
            if (Nview == null || !Nview.IsValid()) return 0f;
            return Nview.GetZDO()?.GetFloat("ch_basehealth", 0f) ?? 0f;
        }
    }

    /// <summary>Minimum knife damage required (ToughCreatureTiers.GetRequiredDamage). 0 = no tier demand.</summary>
    public float RequiredKnifeDamage => ToughCreatureTiers.GetRequiredDamage(BaseHealth);

    // ------------------------------------------------------- decay timer

    /// <summary>
    /// Yield multiplier (0..1): 1 for the first FreshDurationFraction of the
    /// lifetime after death, then easing linearly down to FreshnessMinYield
    /// when the corpse would rot. Returns 1 when freshness is disabled.
    /// </summary>
    public float ComputeFreshness()
    {
        if (ModConfig.FreshnessEnabled == null || !ModConfig.FreshnessEnabled.Value) return 1f;

        float lifetime = Mathf.Max(1f, ModConfig.CorpseLifetime.Value);
        ComputeRemainingLifetime(out float elapsed, out _);

        float freshFraction = Mathf.Clamp01(ModConfig.FreshDurationFraction.Value);
        float freshEnd = lifetime * freshFraction;
        if (elapsed <= freshEnd) return 1f;   // full yield

        float decaySpan = Mathf.Max(0.001f, lifetime - freshEnd);
        float decayed = Mathf.Clamp01((elapsed - freshEnd) / decaySpan);
        float minYield = Mathf.Clamp01(ModConfig.FreshnessMinYield.Value);
        return Mathf.Lerp(1f, minYield, decayed);
    }

    /// <summary>
    /// (Re)schedules the ragdoll's DestroyNow after ttl seconds, repeating every second.
    /// </summary>
    private void ArmDecayTimer(float ttl)
    {
        if (Ragdoll == null) return;
        ttl = Mathf.Max(0.1f, ttl);
        Ragdoll.CancelInvoke("DestroyNow");
        Ragdoll.InvokeRepeating("DestroyNow", ttl, 1f);
    }

    /// <summary>Stop decay while the harvest session is open.</summary>
    public void SuspendDecay()
    {
        if (Ragdoll != null) Ragdoll.CancelInvoke("DestroyNow");
    }

    /// <summary>Resume decay (remaining from the saved death time, floor 10s).</summary>
    public void ResumeDecay()
    {
        var remaining = ComputeRemainingLifetime(out float elapsed, out double deathTime);
        remaining = Mathf.Max(10f, remaining);   // short grace window after cancel
        ArmDecayTimer(remaining);
        ModLog.Diag($"lifetime '{gameObject.name}': resume after cancel, death={deathTime:0} " +
                    $"elapsed={elapsed:0.0}s remaining={remaining:0.0}s (floor 10s)");
    }

    /// <summary>
    /// Owner-only, on decay: scales every drop amount by ExpiryLootFraction
    /// (stochastic rounding), caps the creature's own trophy to one in total
    /// and allows the loot to spawn.
    /// </summary>
    public void ApplyExpiryLoot()
    {
        if (Nview == null || !Nview.IsValid() || !Nview.IsOwner()) return;

        float frac = Mathf.Clamp01(ModConfig.ExpiryLootFraction.Value);
        ZDO zdo = Nview.GetZDO();
        if (zdo == null) return;

        int ownHash = zdo.GetInt("ch_trophyhash", 0);
        int drops = zdo.GetInt(ZDOVars.s_drops, 0);
        for (int i = 0; i < drops; i++)
        {
            int hash = zdo.GetInt("drop_hash" + i, 0);
            int amount = zdo.GetInt("drop_amount" + i, 0);
            if (amount <= 0) continue;

            int scaled = LootMath.StochasticRound(amount * frac);
            if (ownHash != 0 && hash == ownHash) scaled = Mathf.Min(scaled, 1);
            zdo.Set("drop_amount" + i, scaled);
        }

        CapTrophyTotal(zdo, ownHash);
        SpawnAllowed = true;
        ModLog.Diag($"decay '{gameObject.name}' frac={frac:0.00} -> loot scaled (no minimum guaranteed), " +
                    "trophy capped to <=1 total");
    }

    /// <summary>
    /// Caps the total amount of the given trophy in the drop table to <=1
    /// (first non-zero slot keeps min(amount,1), later slots 0).
    /// </summary>
    public static void CapTrophyTotal(ZDO zdo, int trophyHash)
    {
        if (zdo == null || trophyHash == 0) return;
        int drops = zdo.GetInt(ZDOVars.s_drops, 0);
        bool keptOne = false;
        for (int i = 0; i < drops; i++)
        {
            if (zdo.GetInt("drop_hash" + i, 0) != trophyHash) continue;
            int amt = zdo.GetInt("drop_amount" + i, 0);
            if (amt <= 0) continue;
            if (!keptOne) { if (amt > 1) zdo.Set("drop_amount" + i, 1); keptOne = true; }
            else zdo.Set("drop_amount" + i, 0);
        }
    }

    // ------------------------------------------------------- proxy setup

    private void CreateProxy()
    {
        // Proxy root under the corpse; one proxy per ragdoll bone lives beneath it.
        _proxyRoot = new GameObject("CorpseHarvestInteract");
        _proxyRoot.transform.SetParent(transform, true);
        int proxyLayer = LayerMask.NameToLayer("piece_nonsolid");

        Rigidbody[] bodies = Ragdoll != null ? Ragdoll.m_bodies : null;
        int count = 0;
        int fallbackShapes = 0;              // bones without a clonable collider (sphere fallback)
        bool anyDeviation = false;           // any shape/scale mismatch -> safety-net sphere needed
        bool layerCheckLogged = false;
        float maxRatioDev = 0f;
        float maxCenterDiff = 0f;
        float minBoneScale = float.MaxValue;
        float maxBoneScale = float.MinValue;

        if (bodies != null)
        {
            foreach (Rigidbody body in bodies)
            {
                if (body == null) continue;

                // Prefer the bone's own collider shape; fall back to a
                // collider on one of its children.
                Collider src = body.GetComponent<Collider>();
                if (src == null) src = body.GetComponentInChildren<Collider>();
                Transform srcT = src != null ? src.transform : body.transform;

                var boneGo = new GameObject("CorpseHarvestBoneProxy");
                boneGo.layer = proxyLayer;
                boneGo.transform.SetParent(_proxyRoot.transform, false);
                boneGo.transform.SetPositionAndRotation(srcT.position, srcT.rotation);
                // localScale = boneLossyScale / proxyRootLossyScale -> proxy world
                // scale == bone world scale regardless of the parent lossyScale.
                boneGo.transform.localScale = DivideComponents(srcT.lossyScale, _proxyRoot.transform.lossyScale);

                Collider boneCol = CloneColliderShape(src, boneGo);
                boneCol.isTrigger = false;
                if (src == null) fallbackShapes++;

                var interaction = boneGo.AddComponent<CorpseInteractionProxy>();
                interaction.Target = this;

                _bodyColliders.Add(boneCol);
                _trackTransforms.Add(srcT);
                count++;

                Vector3 boneScale = srcT.lossyScale;
                minBoneScale = Mathf.Min(minBoneScale, boneScale.x, boneScale.y, boneScale.z);
                maxBoneScale = Mathf.Max(maxBoneScale, boneScale.x, boneScale.y, boneScale.z);

                if (src != null)
                {
                    Bounds pb = boneCol.bounds;
                    Bounds sb = src.bounds;
                    float centerDiff = Vector3.Distance(pb.center, sb.center);
                    maxCenterDiff = Mathf.Max(maxCenterDiff, centerDiff);
                    float dev = Mathf.Max(Mathf.Abs(Ratio(pb.size.x, sb.size.x) - 1f),
                                          Mathf.Abs(Ratio(pb.size.y, sb.size.y) - 1f),
                                          Mathf.Abs(Ratio(pb.size.z, sb.size.z) - 1f));
                    maxRatioDev = Mathf.Max(maxRatioDev, dev);
                    if (dev > SizeRatioTolerance || centerDiff > CenterDiffTolerance) anyDeviation = true;
                }
                else
                {
                    anyDeviation = true;
                }

                // Log the layer collision setting once (diagnostics).
                if (!layerCheckLogged && src != null)
                {
                    layerCheckLogged = true;
                    int sl = src.gameObject.layer;
                    bool ignore = Physics.GetIgnoreLayerCollision(sl, proxyLayer);
                    ModLog.Diag($"layer check '{gameObject.name}': bone layer='{LayerMask.LayerToName(sl)}' " +
                                $"proxy layer='{LayerMask.LayerToName(proxyLayer)}' ignoreLayerCollision={ignore} " +
                                "(proxies are standalone, not parented under any bone Rigidbody, so they never join a bone's compound collider regardless of this value)");
                }
            }
        }

        // No usable bones -> single sphere proxy on the body.
        if (count == 0) anyDeviation = true;

        // Safety net: when bone proxies deviate beyond tolerance, cover the body
        // with a body-center sphere.
        if (anyDeviation) AddBodyCenterSafetyNet(proxyLayer);

        if (count == 0)
            ModLog.Warn($"'{gameObject.name}': no ragdoll bones/colliders found — using single fallback sphere proxy");

        string scaleRange = minBoneScale <= maxBoneScale ? $"{minBoneScale:0.00}-{maxBoneScale:0.00}" : "n/a";
        ModLog.Diag($"body proxies created for '{gameObject.name}': count={count} (shape-fallback={fallbackShapes}) " +
                    $"maxSizeRatioDeviation={maxRatioDev:0.00} maxCenterDiff={maxCenterDiff:0.00}m " +
                    $"boneLossyScale={scaleRange} safetyNet={anyDeviation}");
    }

    /// <summary>
    /// Body-center safety sphere (child of proxy root) covering regions
    /// that bone proxies alone cannot reach.
    /// </summary>
    private void AddBodyCenterSafetyNet(int proxyLayer)
    {
        // Sphere center = average body position (Ragdoll.GetAverageBodyPosition()).
        var fb = new GameObject("CorpseHarvestInteract_Fallback") { layer = proxyLayer };
        fb.transform.SetParent(_proxyRoot.transform, true);
        fb.transform.position = BodyPosition();
        var col = fb.AddComponent<SphereCollider>();
        col.radius = 0.8f;
        col.isTrigger = false;

        var interaction = fb.AddComponent<CorpseInteractionProxy>();
        interaction.Target = this;

        _bodyColliders.Add(col);
        _trackTransforms.Add(null);   // safety net follows BodyPosition
    }

    /// <summary>Proxy/source size ratio; guards degenerate zero-size sources.</summary>
    private static float Ratio(float proxySize, float srcSize)
    {
        if (srcSize <= 0.0001f) return proxySize <= 0.0001f ? 1f : 11f;
        return proxySize / srcSize;
    }

    private static Vector3 DivideComponents(Vector3 a, Vector3 b)
    {
        return new Vector3(
            Mathf.Abs(b.x) > 1e-6f ? a.x / b.x : a.x,
            Mathf.Abs(b.y) > 1e-6f ? a.y / b.y : a.y,
            Mathf.Abs(b.z) > 1e-6f ? a.z / b.z : a.z);
    }

    private static Collider CloneColliderShape(Collider src, GameObject target)
    {
        switch (src)
        {
            case CapsuleCollider c:
                {
                    var n = target.AddComponent<CapsuleCollider>();
                    n.center = c.center;
                    n.radius = c.radius;
                    n.height = c.height;
                    n.direction = c.direction;
                    return n;
                }
            case BoxCollider b:
                {
                    var n = target.AddComponent<BoxCollider>();
                    n.center = b.center;
                    n.size = b.size;
                    return n;
                }
            case SphereCollider s:
                {
                    var n = target.AddComponent<SphereCollider>();
                    n.center = s.center;
                    n.radius = s.radius;
                    return n;
                }
            default:
                {
                    // mesh / missing / unknown shape -> small sphere
                    var n = target.AddComponent<SphereCollider>();
                    n.radius = 0.25f;
                    return n;
                }
        }
    }

    // --------------------------------------------------------- lifecycle

    private void Update()
    {
        if (State == CorpseState.Pending)
        {
            // Keep polling until the death info has been stamped into the ZDO.
            if (Nview != null && Nview.IsValid() && Nview.GetZDO() is { } zdo
                && zdo.GetBool("ch_ready", false))
            {
                TryFinalizeClassification();
            }
            return;
        }
        if (State != CorpseState.Harvestable || SpawnAllowed || _settled) return;

        TrackBoneProxies();
        CheckSettle();
    }

    private void TrackBoneProxies()
    {
        for (int i = 0; i < _bodyColliders.Count; i++)
        {
            Collider c = _bodyColliders[i];
            if (c == null) continue;

            Transform src = _trackTransforms[i];
            if (src != null) c.transform.SetPositionAndRotation(src.position, src.rotation);
            else c.transform.position = BodyPosition();  // safety net follows BodyPosition
        }
    }

    private void CheckSettle()
    {
        if (Ragdoll == null || Ragdoll.m_bodies == null) return;

        // Floating corpses are not settled while a body is still in liquid.
        if (Ragdoll.m_float && IsAnyBodyInLiquid())
        {
            _settleTimer = 0f;
            if (!_loggedLiquidDefer)
            {
                _loggedLiquidDefer = true;
                ModLog.Diag($"'{gameObject.name}' settle deferred -> body still in liquid (m_float active)");
            }
            return;
        }

        float maxSqr = 0f;
        foreach (Rigidbody body in Ragdoll.m_bodies)
        {
            if (body == null) continue;
            float sq = body.linearVelocity.sqrMagnitude;
            if (sq > maxSqr) maxSqr = sq;
        }

        if (maxSqr < SettleEpsilon * SettleEpsilon)
        {
            _settleTimer += Time.deltaTime;
            if (_settleTimer >= SettleHoldTime) Settle();
        }
        else
        {
            _settleTimer = 0f;
        }
    }

    private bool IsAnyBodyInLiquid()
    {
        foreach (Rigidbody body in Ragdoll.m_bodies)
        {
            if (body == null) continue;
            Vector3 pos = body.worldCenterOfMass;
            pos.y += Ragdoll.m_floatOffset;
            if (pos.y < Floating.GetLiquidLevel(pos, 1f, LiquidType.All)) return true;
        }
        return false;
    }

    private void Settle()
    {
        _settled = true;
        Ragdoll.m_float = false;
        foreach (Rigidbody body in Ragdoll.m_bodies)
        {
            if (body != null) body.isKinematic = true;
        }
        TrackBoneProxies();   // final sync so proxies end where the bones rested
        ModLog.Diag($"'{gameObject.name}' settled -> rigidbodies kinematic, float disabled, proxy updates stopped");
    }

    // ---------------------------------------------------------- targeting

    private Vector3 BodyPosition()
    {
        if (Ragdoll != null) return Ragdoll.GetAverageBodyPosition();
        return transform.position;
    }

    /// <summary>3D distance from player to nearest part/proxy for priority targeting.</summary>
    public float DistanceToNearestPart(Vector3 from)
    {
        float nearest = float.MaxValue;
        foreach (Collider c in _bodyColliders)
        {
            if (c == null) continue;
            float d = Vector3.Distance(from, c.ClosestPoint(from));
            if (d < nearest) nearest = d;
        }
        return nearest != float.MaxValue
            ? nearest
            : Vector3.Distance(from, BodyPosition());
    }

    // ------------------------------------------------------------ spawn

    public void AllowSpawnNow()
    {
        SpawnAllowed = true;   // harvest completed -> loot spawns normally
    }

    /// <summary>
    /// Saved harvest progress 0..1 from the ZDO. 0 when saving is off or no progress.
    /// </summary>
    public float GetSavedWorkProgress()
    {
        if (ModConfig.SaveHarvestProgress == null || !ModConfig.SaveHarvestProgress.Value) return 0f;
        if (Nview == null || !Nview.IsValid()) return 0f;
        return Nview.GetZDO()?.GetFloat(WorkProgressKey, 0f) ?? 0f;
    }

    /// <summary>
    /// Saves progress only when it is higher than what is already saved.
    /// </summary>
    public void SaveWorkProgressIfHigher(float fraction)
    {
        if (ModConfig.SaveHarvestProgress == null || !ModConfig.SaveHarvestProgress.Value) return;
        if (Nview == null || !Nview.IsValid()) return;
        ZDO zdo = Nview.GetZDO();
        if (zdo == null) return;
        float saved = zdo.GetFloat(WorkProgressKey, 0f);
        if (fraction <= saved) return;
        zdo.Set(WorkProgressKey, fraction);
        ModLog.Diag($"progress '{gameObject.name}': saved {fraction * 100f:0}% (was {saved * 100f:0}%)");
    }

    /// <summary>Hit-Fx prefab hashes captured at the creature's death (harvest effect pulses). Empty if unstamped.</summary>
    public int[] HitEffectHashes()
    {
        if (Nview == null || !Nview.IsValid()) return Array.Empty<int>();
        ZDO zdo = Nview.GetZDO();
        if (zdo == null) return Array.Empty<int>();
        int n = zdo.GetInt("ch_hitfxcount", 0);
        if (n <= 0) return Array.Empty<int>();
        int[] hashes = new int[n];
        for (int i = 0; i < n; i++) hashes[i] = zdo.GetInt("ch_hitfx" + i, 0);
        return hashes;
    }

    /// <summary>True if any ragdoll body is currently below the liquid level.</summary>
    public bool IsCurrentlyInLiquid()
    {
        return Ragdoll != null && IsAnyBodyInLiquid();
    }

    // ------------------------------------------------------- Hoverable

    public string GetHoverName()
    {
        if (State != CorpseState.Harvestable || SpawnAllowed) return "";
        return _displayName ?? HarvestText.FallbackCorpseName;
    }

    public float GetHoverOffset() => 0f;

    /// <summary>
    /// Hover text + knife-quality hint, based on the knife KnifeUtil.SelectHarvestKnife picks.
    /// </summary>
    public string GetHoverText()
    {
        if (State != CorpseState.Harvestable || SpawnAllowed) return "";

        string hold = ModConfig.HoldToWork.Value ? HarvestText.HoldHint : "";
        string localizedLines = Localization.instance.Localize("[<color=yellow><b>$KEY_Use</b></color>] " + HarvestText.Verb + hold);

        float required = RequiredKnifeDamage;     // 0 -> no tier demand, no warning
        if (required > 0f)
        {
            var player = Player.m_localPlayer;
            ItemDrop.ItemData knife = player != null
                ? KnifeUtil.SelectHarvestKnife(player, out _, out _)
                : null;
            float sharpness = knife != null ? KnifeUtil.Sharpness(knife) : 0f;
            float yield = ToughCreatureTiers.ComputeYieldMultiplier(required, sharpness);
            if (yield < 1f)
                localizedLines += HarvestText.WeakYieldHoverWarning(
                    yield * 100f, sharpness, required, knife == null);
        }

        // Freshness: show the current yield multiplier.
        if (ModConfig.FreshnessEnabled.Value)
            localizedLines += HarvestText.FreshnessHoverLine(ComputeFreshness() * 100f);

        // Progress (only when something's saved): resuming continues where it stopped.
        float saved = GetSavedWorkProgress();
        if (saved > 0f) localizedLines += HarvestText.ProgressHoverLine(saved * 100f);

        return localizedLines;
    }

    // -------------------------------------------------------- Interactable

    public bool Interact(Humanoid user, bool hold, bool alt)
    {
        if (hold) return false;   // ignore held-key repeats
        if (State != CorpseState.Harvestable || SpawnAllowed) return false;

        // Only the local player starts a session.
        Player player = user as Player;
        if (player == null || player != Player.m_localPlayer) return false;

        ModLog.Diag($"Interact on '{gameObject.name}' -> begin session");
        CorpseWorkSession.Begin(this, player);
        return true;
    }

    public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;
}

/// <summary>
/// Interact/hover proxy component attached to every hit proxy (bone + safety
/// net). Forwards hover and interaction to the owning CorpseInteraction so
/// all proxies act as one corpse.
/// </summary>
public class CorpseInteractionProxy : MonoBehaviour, Hoverable, Interactable
{
    public CorpseInteraction Target;

    public string GetHoverName() => Target != null ? Target.GetHoverName() : "";
    public string GetHoverText() => Target != null ? Target.GetHoverText() : "";
    public float GetHoverOffset() => Target != null ? Target.GetHoverOffset() : 0f;

    public bool Interact(Humanoid user, bool hold, bool alt)
        => Target != null && Target.Interact(user, hold, alt);

    public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;
}
