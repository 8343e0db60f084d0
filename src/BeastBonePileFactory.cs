using System.Collections.Generic;
using Jotunn.Managers;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CorpseHarvest;

/// <summary>
/// Optional pool of animal bone pile prefabs cloned from vanilla sources, used in place of the human
/// remains pile (BonePileFactory) for creatures listed in "Bone Pile Beast Creatures". One variant is
/// picked at random per qualifying corpse; each entry carries a width correction factor relative to the
/// human pile so the shared size formulas still apply on top.
/// </summary>
internal static class BeastBonePileFactory
{
  private const string AsksvinSourceName = "asksvin_carrion2";
  private const string LoxSourceName = "lox_ribs";

  private readonly struct BeastEntry
  {
    public readonly GameObject Prefab;
    public readonly float CorrectionFactor;
    public readonly string SourceName;

    public BeastEntry(GameObject prefab, float correctionFactor, string sourceName)
    {
      Prefab = prefab;
      CorrectionFactor = correctionFactor;
      SourceName = sourceName;
    }
  }

  private static readonly List<BeastEntry> _entries = new();
  private static bool _initialized;

  /// <summary>True if at least one animal bone pile variant was cloned and registered this run.</summary>
  public static bool HasAny => _entries.Count > 0;

  public static void Initialize()
  {
    if (_initialized) return;
    _initialized = true;

    if (BonePileFactory.SourcePickable == null || BonePileFactory.SourceHorizontalWidth <= 0f)
    {
      ModLog.Warn("BeastBonePileFactory: human bone pile source wasn't available/measured — animal bones pile stays disabled (nothing to size/pick-effect against).");
      return;
    }

    TryRegister(AsksvinSourceName, "CorpseHarvest_BeastBonePile_Asksvin");
    TryRegister(LoxSourceName, "CorpseHarvest_BeastBonePile_Lox");

    if (_entries.Count == 0)
      ModLog.Warn($"BeastBonePileFactory: neither '{AsksvinSourceName}' nor '{LoxSourceName}' could be found/cloned — animal bones pile stays disabled, Bone Pile Beast Creatures falls back to the human remains pile.");
  }

  private static void TryRegister(string sourceName, string clonedName)
  {
    var source = PrefabManager.Instance.GetPrefab(sourceName);
    if (source == null)
    {
      ModLog.Diag($"BeastBonePileFactory: source '{sourceName}' not found — skipping just this one.");
      return;
    }

    var sourceWidth = BonePileCloneUtil.MeasureHorizontalWidth(source);
    if (sourceWidth <= 0f)
    {
      ModLog.Warn($"BeastBonePileFactory: source '{sourceName}' has no measurable renderer bounds — skipping just this one.");
      return;
    }

    var clone = PrefabManager.Instance.CreateClonedPrefab(clonedName, source);
    if (clone == null)
    {
      ModLog.Warn($"BeastBonePileFactory: Jotunn CreateClonedPrefab returned null for '{sourceName}' — skipping just this one.");
      return;
    }

    BonePileCloneUtil.StripToVisualAndCollision(clone, $"BeastBonePileFactory({sourceName})");

    var referencePickable = BonePileFactory.SourcePickable!;
    BonePileCloneUtil.EnsureZNetView(clone, referencePickable.GetComponent<ZNetView>());

    var p = clone.GetComponent<Pickable>() ?? clone.AddComponent<Pickable>();
    BonePileCloneUtil.SetupBonePickable(p, referencePickable);

    clone.AddComponent<BeastBonePileMarker>();
    clone.AddComponent<BonePile>();

    // Size ratio of this source relative to the human remains pile; the caller multiplies the shared
    // size formulas by this ratio.
    var correctionFactor = BonePileFactory.SourceHorizontalWidth / sourceWidth;

    PrefabManager.Instance.AddPrefab(clone);
    _entries.Add(new BeastEntry(clone, correctionFactor, sourceName));
    ModLog.Diag(
        $"BeastBonePileFactory: cloned '{sourceName}' -> '{clonedName}' and registered via " +
        $"Jotunn AddPrefab. sourceWidth={sourceWidth:0.00} humanSourceWidth=" +
        $"{BonePileFactory.SourceHorizontalWidth:0.00} correctionFactor={correctionFactor:0.00}, " +
        $"Pickable item='{Utils.GetPrefabName(p.m_itemPrefab)}' amount driven by Bone Pile Bone Fragments " +
        $"(shared config with the human pile, applied per-spawn by BonePile).");
  }

  /// <summary>
  /// Picks one available animal bone pile variant uniformly at random.
  /// </summary>
  public static GameObject? PickRandom(out float correctionFactor, out string sourceName)
  {
    correctionFactor = 1f;
    sourceName = null;
    if (_entries.Count == 0)
      return null;

    var entry = _entries[Random.Range(0, _entries.Count)];
    correctionFactor = entry.CorrectionFactor;
    sourceName = entry.SourceName;
    return entry.Prefab;
  }
}

/// <summary>
/// Marker on every bone pile cloned from an animal source.
/// </summary>
internal sealed class BeastBonePileMarker : MonoBehaviour
{
}
