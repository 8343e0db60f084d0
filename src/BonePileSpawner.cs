using System.Collections.Generic;
using UnityEngine;

namespace CorpseHarvest;

/// <summary>
/// Spawns a cloned bone pile on the ground near a harvested corpse.
/// </summary>
internal static class BonePileSpawner
{
  private static HashSet<string>? _excluded;
  private static string? _excludedRaw;
  private static HashSet<string>? _beast;
  private static string? _beastRaw;

  /// <summary>
  /// The ground raycast starts this far above the corpse and reaches this far down.
  /// </summary>
  private const float RaycastUpOffset = 1f;
  private const float RaycastDownDistance = 10f;

  /// <summary>
  /// Terrain fallback sanity guard: if the raycast found nothing and terrain height differs from the
  /// corpse's own Y by more than this, skip instead of spawning mid-air/underground.
  /// </summary>
  private const float TerrainFallbackMaxDelta = 3f;

  /// <summary>
  /// Maximum tilt the pile may lean along the ground normal; steeper surfaces are capped to this angle.
  /// </summary>
  private const float MaxTiltDegrees = 20f;

  /// <summary>
  /// Layers the ground raycast may hit, resolved on first use.
  /// </summary>
  private static int _groundLayerMask = -1;
  private static int GroundLayerMask =>
      _groundLayerMask >= 0
          ? _groundLayerMask
          : (_groundLayerMask = LayerMask.GetMask("Default", "static_solid", "Default_small", "piece", "terrain"));

  /// <summary>
  /// Spawns a bone pile for the corpse unless the feature is off, the corpse was in liquid or on a
  /// ship, the creature is excluded, or no ground is found. The pile is sized from the corpse's base
  /// health, tilted to the ground within MaxTiltDegrees and given a random yaw.
  /// </summary>
  public static void TrySpawn(CorpseInteraction corpse, Vector3 position, bool skipLiquidOrShip)
  {
    if (ModConfig.BonePileEnabled == null || !ModConfig.BonePileEnabled.Value) return;
    if (skipLiquidOrShip)
    {
      ModLog.Diag($"BonePile skipped for '{corpse.gameObject.name}': corpse was in liquid or on a ship");
      return;
    }

    var monsterName = corpse.MonsterName;
    if (IsExcluded(monsterName))
    {
      ModLog.Diag($"BonePile skipped for '{corpse.gameObject.name}': '{monsterName}' is in Bone Pile Excluded Creatures");
      return;
    }

    // "Bone Pile Beast Creatures": use an animal bones pile when the creature is listed and a variant
    // is available, otherwise the human remains pile.
    var useBeast = IsBeastCreature(monsterName) && BeastBonePileFactory.HasAny;

    GameObject? clonedPrefab;
    string kindForDiag;
    string? sourceNameForDiag;
    var beastCorrectionFactor = 1f;
    var beastExtraMult = 1f;

    if (useBeast)
    {
      clonedPrefab = BeastBonePileFactory.PickRandom(out beastCorrectionFactor, out var beastSourceName);
      beastExtraMult = ModConfig.BeastBonePileSize != null
          ? Mathf.Clamp(ModConfig.BeastBonePileSize.Value, 0.25f, 4f)
          : 1f;
      kindForDiag = "beast";
      sourceNameForDiag = beastSourceName;
    }
    else
    {
      clonedPrefab = BonePileFactory.ClonedPrefab;
      kindForDiag = "human";
      sourceNameForDiag = BonePileFactory.SourceName;
    }

    if (clonedPrefab == null)
    {
      ModLog.Diag($"BonePile skipped for '{corpse.gameObject.name}': no cloned bone pile prefab available (kind={kindForDiag}, source='{sourceNameForDiag ?? "none"}')");
      return;
    }

    if (!TryFindGroundPlacement(corpse, position, out var groundPoint, out var groundNormal, out var method)) return;

    var fragments = Mathf.Max(0, ModConfig.BonePileBoneFragments.Value);

    var corpseScale = ComputeBonePileScale(corpse.BaseHealth, out var baseScaleDiag, out var largeMultDiag, out var smallMultDiag);
    var scale = corpseScale * beastCorrectionFactor * beastExtraMult;

    var angle = Vector3.Angle(Vector3.up, groundNormal);
    var raw = Quaternion.FromToRotation(Vector3.up, groundNormal);
    var alignRot = angle <= MaxTiltDegrees
        ? raw
        : Quaternion.RotateTowards(Quaternion.identity, raw, MaxTiltDegrees);
    var appliedTilt = Mathf.Min(angle, MaxTiltDegrees);

    // Random yaw INSIDE the alignment (rotation about the local up axis): the pile keeps lying flat on
    // the slope instead of sinking into it, and pile variants stop all facing the same compass direction.
    var yaw = Random.Range(0f, 360f);
    var yawRot = Quaternion.Euler(0f, yaw, 0f);
    var rotation = alignRot * yawRot;

    var go = Object.Instantiate(clonedPrefab, groundPoint, yawRot);
    if (go == null) return;

    var bonePile = go.GetComponent<BonePile>();
    if (bonePile != null)
      bonePile.Setup(scale, fragments);

    // Depth of the pile's lowest renderer point below its origin, measured on the spawned instance;
    // the pile is then lifted along its up axis by the configured height fraction of that depth.
    var lowestPointOffset = 0f;
    var renderers = go.GetComponentsInChildren<Renderer>(true);
    if (renderers.Length > 0)
    {
      var bounds = renderers[0].bounds;
      for (var i = 1; i < renderers.Length; i++)
        bounds.Encapsulate(renderers[i].bounds);
      lowestPointOffset = go.transform.position.y - bounds.min.y;
    }

    var heightPercent = ModConfig.BonePileHeight != null
        ? Mathf.Clamp(ModConfig.BonePileHeight.Value, -1f, 1f)
        : 0f;
    var liftAmount = lowestPointOffset * heightPercent;
    var liftDirection = rotation * Vector3.up;
    var finalPos = groundPoint + liftDirection * liftAmount;
    go.transform.SetPositionAndRotation(finalPos, rotation);

    var nview = go.GetComponent<ZNetView>();
    if (nview != null && nview.IsValid())
    {
      var zdo = nview.GetZDO();
      if (zdo is not null)
      {
        zdo.SetPosition(finalPos);
        zdo.SetRotation(rotation);
      }
    }

    ModLog.Diag(
        $"BonePile spawned for '{corpse.gameObject.name}': kind={kindForDiag} source='{sourceNameForDiag}' " +
        $"fragments={fragments} baseScale={baseScaleDiag:0.00} largeMult={largeMultDiag:0.00} smallMult={smallMultDiag:0.00} " +
        $"beastCorrection={beastCorrectionFactor:0.00} beastExtraMult={beastExtraMult:0.00} scale={scale:0.00} " +
        $"corpseY={position.y:0.00} groundY={groundPoint.y:0.00} method={method} depth={lowestPointOffset:0.00} " +
        $"height={heightPercent:0.00} liftAmount={liftAmount:0.00} tiltDeg={appliedTilt:0.0}(raw={angle:0.0}) " +
        $"yaw={yaw:0}");
  }

  private static bool TryFindGroundPlacement(CorpseInteraction corpse, Vector3 corpsePosition, out Vector3 groundPoint, out Vector3 groundNormal, out string source)
  {
    groundPoint = corpsePosition;
    groundNormal = Vector3.up;
    source = "none";

    if (TryRaycastGround(corpsePosition, out var raycastPoint, out var raycastNormal))
    {
      groundPoint = raycastPoint;
      groundNormal = raycastNormal;
      source = "raycast";
    }
    else if (ZoneSystem.instance != null && ZoneSystem.instance.GetGroundHeight(corpsePosition, out var terrainHeight))
    {
      var heightDelta = Mathf.Abs(terrainHeight - corpsePosition.y);
      if (heightDelta > TerrainFallbackMaxDelta)
      {
        ModLog.Diag($"BonePile skipped for '{corpse.gameObject.name}': raycast found no ground and " +
                    $"terrain fallback differs too much (corpseY={corpsePosition.y:0.00} " +
                    $"terrainY={terrainHeight:0.00} delta={heightDelta:0.00} > {TerrainFallbackMaxDelta:0.00})");
        return false;
      }

      groundPoint = new Vector3(corpsePosition.x, terrainHeight, corpsePosition.z);
      groundNormal = Vector3.up;
      source = "terrain-fallback";
    }
    else
    {
      ModLog.Diag($"BonePile skipped for '{corpse.gameObject.name}': no ground found (raycast and terrain fallback both failed)");
      return false;
    }

    // Liquid filter: skip when the chosen ground point lies below the liquid level there.
    var liquidLevel = Floating.GetLiquidLevel(groundPoint, 1f);
    if (groundPoint.y < liquidLevel)
    {
      ModLog.Diag(
          $"BonePile skipped for '{corpse.gameObject.name}': found y={groundPoint.y:0.00} " +
          $"({source}) is below liquid level {liquidLevel:0.00}");
      return false;
    }

    return true;
  }

  private static bool TryRaycastGround(Vector3 corpsePosition, out Vector3 point, out Vector3 normal)
  {
    point = Vector3.zero;
    normal = Vector3.up;

    var hits = Physics.RaycastAll(
        corpsePosition + Vector3.up * RaycastUpOffset,
        Vector3.down,
        RaycastDownDistance,
        GroundLayerMask);
    if (hits.Length == 0) return false;

    System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
    foreach (var hit in hits)
    {
      if (hit.collider != null && hit.collider.attachedRigidbody != null) continue; // characters, boulders, trunks
      point = hit.point;
      normal = hit.normal;
      return true;
    }

    return false;
  }

  /// <summary>
  /// Pile scale for a creature's base health.
  /// </summary>
  public static float ComputeBonePileScale(float baseHealth)
  {
    return ComputeBonePileScale(baseHealth, out _, out _, out _);
  }

  private static float ComputeBonePileScale(float baseHealth, out float baseScale, out float largeMult, out float smallMult)
  {
    baseScale = SizeScaleFor(baseHealth);
    var reference = ModConfig.SizeReferenceHealth != null
        ? Mathf.Max(1f, ModConfig.SizeReferenceHealth.Value)
        : 200f;
    largeMult = ComputeLargeCreatureMultiplier(baseHealth, reference);
    smallMult = ComputeSmallCreatureMultiplier(baseHealth, reference);
    return Mathf.Min(baseScale * largeMult * smallMult, 4f);
  }

  /// <summary>
  /// Large-creature size-up: above the reference health, ease linearly from 1.0 at the reference up
  /// to BonePileLargeCreatureSize at 3x the reference, then flat.
  /// </summary>
  private static float ComputeLargeCreatureMultiplier(float baseHealth, float reference)
  {
    if (baseHealth <= 0f) return 1f;
    var target = ModConfig.BonePileLargeCreatureSize != null
        ? Mathf.Clamp(ModConfig.BonePileLargeCreatureSize.Value, 1f, 4f)
        : 2f;

    var maxHealth = reference * 3f;
    if (baseHealth <= reference) return 1f;
    if (baseHealth >= maxHealth) return target;

    var t = (baseHealth - reference) / (maxHealth - reference);
    return Mathf.Lerp(1f, target, t);
  }

  /// <summary>
  /// Small-creature size bump: BonePileSmallCreatureSize up to the reference health, easing linearly
  /// down to 1.0 at 3x the reference.
  /// </summary>
  private static float ComputeSmallCreatureMultiplier(float baseHealth, float reference)
  {
    if (baseHealth <= 0f) return 1f;
    var target = ModConfig.BonePileSmallCreatureSize != null
        ? Mathf.Clamp(ModConfig.BonePileSmallCreatureSize.Value, 0.5f, 3f)
        : 1.5f;

    var maxHealth = reference * 3f;
    if (baseHealth <= reference) return target;
    if (baseHealth >= maxHealth) return 1f;

    var t = (baseHealth - reference) / (maxHealth - reference);
    return Mathf.Lerp(target, 1f, t);
  }

  /// <summary>
  /// Square-root curve of base health over the reference health, clamped to [0.6, 1.8]; 1.0 for
  /// non-positive health.
  /// </summary>
  private static float SizeScaleFor(float baseHealth)
  {
    if (baseHealth <= 0f) return 1f;
    var reference = ModConfig.SizeReferenceHealth != null
        ? Mathf.Max(1f, ModConfig.SizeReferenceHealth.Value)
        : 200f;
    return Mathf.Clamp(Mathf.Sqrt(baseHealth / reference), 0.6f, 1.8f);
  }

  public static bool IsExcluded(string monsterName)
  {
    if (string.IsNullOrEmpty(monsterName)) return false;
    RefreshIfNeeded();
    return _excluded.Contains(monsterName);
  }

  private static void RefreshIfNeeded()
  {
    var raw = ModConfig.BonePileExcludedCreatures?.Value ?? string.Empty;
    if (_excluded != null && raw == _excludedRaw) return;

    var set = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
    foreach (var name in raw.Split(','))
    {
      var trimmed = name.Trim();
      if (trimmed.Length > 0) set.Add(trimmed);
    }

    _excluded = set;
    _excludedRaw = raw;
  }

  /// <summary>
  /// Same comma-separated list pattern as IsExcluded, for "Bone Pile Beast Creatures": listed
  /// creatures get the animal bones pile instead of the human one.
  /// </summary>
  public static bool IsBeastCreature(string monsterName)
  {
    if (string.IsNullOrEmpty(monsterName)) return false;
    RefreshBeastIfNeeded();
    return _beast.Contains(monsterName);
  }

  private static void RefreshBeastIfNeeded()
  {
    var raw = ModConfig.BonePileBeastCreatures?.Value ?? string.Empty;
    if (_beast != null && raw == _beastRaw) return;

    var set = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
    foreach (var name in raw.Split(','))
    {
      var trimmed = name.Trim();
      if (trimmed.Length > 0) set.Add(trimmed);
    }

    _beast = set;
    _beastRaw = raw;
  }
}
