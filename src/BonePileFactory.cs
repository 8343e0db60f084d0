using System.Collections.Generic;
using Jotunn.Managers;
using UnityEngine;

namespace CorpseHarvest;

/// <summary>
/// Clones a vanilla crypt-remains pickable (Pickable_ForestCryptRemains01..04) that grants
/// BoneFragments and registers the clone as the human remains bone pile.
/// </summary>
internal static class BonePileFactory
{
  public const string ClonedPrefabName = "CorpseHarvest_BonePile";
  private const string BoneFragmentsItemName = "BoneFragments";

  /// <summary>
  /// Horizontal width of the vanilla source pile, used to size other piles relative to it.
  /// </summary>
  public static float SourceHorizontalWidth { get; private set; }

  /// <summary>
  /// Pickable of the vanilla source pile, used as the reference for other cloned piles.
  /// </summary>
  public static Pickable? SourcePickable { get; private set; }

  private static GameObject? _clonedPrefab;
  private static bool _initialized;
  private static string? _sourceName;

  private static readonly string[] PreferredSourceNames =
  {
    "Pickable_ForestCryptRemains01",
    "Pickable_ForestCryptRemains02",
    "Pickable_ForestCryptRemains03",
    "Pickable_ForestCryptRemains04",
  };

  /// <summary>
  /// The clone, null until Initialize() created it.
  /// </summary>
  public static GameObject? ClonedPrefab => _clonedPrefab;

  /// <summary>
  /// Vanilla source name the clone was cloned from (null until Initialize() resolves one).
  /// </summary>
  public static string? SourceName => _sourceName;

  /// <summary>
  /// Finds the vanilla source pile, clones it, strips it down and registers the clone with Jotunn.
  /// </summary>
  public static void Initialize()
  {
    if (_initialized) return;
    _initialized = true;

    var source = FindSourcePickable(out var candidates);
    ModLog.Diag($"BonePileFactory: [OnVanillaPrefabsAvailable] {candidates.Count} candidate prefab(s) " +
                $"with a Pickable granting exactly 'BoneFragments': {string.Join(", ", candidates)}");

    if (source == null)
    {
      if (candidates.Count > 0)
      {
        ModLog.Warn($"BonePileFactory: none of the known vanilla crypt-remains prefabs ({string.Join(", ", PreferredSourceNames)}) were found among the " +
                    $"{candidates.Count} candidate(s) granting '{BoneFragmentsItemName}' " +
                    $"({string.Join(", ", candidates)}) — Bone Pile feature stays disabled. Not substituting another mod's prefab.");
        return;
      }

      ModLog.Warn("BonePileFactory: no Pickable grants exactly 'BoneFragments' — Bone Pile feature stays disabled.");
      return;
    }

    _sourceName = Utils.GetPrefabName(source);
    SourcePickable = source.GetComponent<Pickable>();
    SourceHorizontalWidth = BonePileCloneUtil.MeasureHorizontalWidth(source);

    var clone = PrefabManager.Instance.CreateClonedPrefab(ClonedPrefabName, source);
    if (clone == null)
    {
      ModLog.Warn("BonePileFactory: Jotunn CreateClonedPrefab returned null — Bone Pile stays disabled.");
      return;
    }

    BonePileCloneUtil.StripToVisualAndCollision(clone, "BonePileFactory");
    BonePileCloneUtil.SetupBonePickable(clone.GetComponent<Pickable>(), SourcePickable);
    clone.AddComponent<BonePile>();

    PrefabManager.Instance.AddPrefab(clone);
    _clonedPrefab = clone;
    ModLog.Diag($"BonePileFactory: [OnVanillaPrefabsAvailable] cloned '{_sourceName}' -> '{ClonedPrefabName}' and registered via Jotunn AddPrefab (auto-reappears in " +
                $"ZNetScene on every world load from here on). sourceWidth={SourceHorizontalWidth:0.00}");
  }

  /// <summary>
  /// Collects every cached Pickable prefab whose item is exactly BoneFragments and returns the first
  /// known vanilla crypt-remains prefab among them (null if none).
  /// </summary>
  private static GameObject? FindSourcePickable(out List<string> candidates)
  {
    var found = new List<string>();
    var byName = new Dictionary<string, Pickable>(System.StringComparer.Ordinal);
    var all = PrefabManager.Cache.GetPrefabs(typeof(Pickable));
    if (all != null)
    {
      foreach (var kv in all)
      {
        if (kv.Value is not Pickable pickable) continue;
        if (pickable.m_itemPrefab == null) continue;
        if (!string.Equals(Utils.GetPrefabName(pickable.m_itemPrefab), BoneFragmentsItemName, System.StringComparison.Ordinal)) continue;
        found.Add(kv.Key);
        byName[kv.Key] = pickable;
      }
    }

    found.Sort(System.StringComparer.OrdinalIgnoreCase);
    candidates = found;
    foreach (var name in PreferredSourceNames)
      if (byName.TryGetValue(name, out var pickable) && pickable != null)
        return pickable.gameObject;
    return null;
  }
}
