using UnityEngine;

namespace CorpseHarvest;

/// <summary>
/// Shared post-clone setup for every cloned pile prefab (the human remains pile and the animal bone
/// piles): strip the clone down to visuals and collision, set up the bone pickable and its ZNetView,
/// and measure source widths for size correction.
/// </summary>
internal static class BonePileCloneUtil
{
  /// <summary>
  /// Cached layer index of "piece_nonsolid", resolved on first use.
  /// </summary>
  private static int _pieceNonSolidLayer = -1;
  private static int PieceNonSolidLayer =>
      _pieceNonSolidLayer >= 0
          ? _pieceNonSolidLayer
          : (_pieceNonSolidLayer = LayerMask.NameToLayer("piece_nonsolid"));

  /// <summary>
  /// Keeps transforms, ZNetView, Pickable, renderers, mesh filters, animators and LOD groups; colliders
  /// are kept but moved to the piece_nonsolid layer as non-triggers; every other component is destroyed.
  /// </summary>
  public static void StripToVisualAndCollision(GameObject go, string diagLabel)
  {
    var diagLoggedFirstCollider = false;
    foreach (var comp in go.GetComponentsInChildren<Component>(true))
    {
      if (comp == null) continue;
      if (comp is Transform || comp is ZNetView || comp is Pickable || comp is Renderer ||
          comp is MeshFilter || comp is Animator || comp is LODGroup)
        continue;
      if (comp is Collider col)
      {
        if (!diagLoggedFirstCollider)
        {
          diagLoggedFirstCollider = true;
          ModLog.Diag($"{diagLabel}: original collider layer='{LayerMask.LayerToName(col.gameObject.layer)}' -> forcing to 'piece_nonsolid' (aim/E-key interact still work there)");
        }
        col.gameObject.layer = PieceNonSolidLayer;
        col.isTrigger = false;
        continue;
      }
      ModLog.Diag($"{diagLabel}: stripping component '{comp.GetType().Name}' from clone");
      Object.Destroy(comp);
    }
  }

  /// <summary>
  /// Copies the item and pick effect from the reference pickable and clears extra drops, skill raise,
  /// bonus yield, respawn and hide-when-picked. The fragment amount is applied per spawn by BonePile.
  /// </summary>
  public static void SetupBonePickable(Pickable p, Pickable referenceSource)
  {
    if (p == null || referenceSource == null) return;
    p.m_itemPrefab = referenceSource.m_itemPrefab;
    p.m_pickEffector = referenceSource.m_pickEffector;
    p.m_extraDrops = null;
    p.m_pickRaiseSkill = Skills.SkillType.None;
    p.m_bonusYieldAmount = 0;
    p.m_respawnTimeMinutes = 0f;
    p.m_hideWhenPicked = null;
  }

  public static ZNetView EnsureZNetView(GameObject go, ZNetView? referenceSource)
  {
    var nview = go.GetComponent<ZNetView>() ?? go.AddComponent<ZNetView>();

    if (referenceSource != null)
    {
      nview.m_persistent = referenceSource.m_persistent;
      nview.m_distant = referenceSource.m_distant;
      nview.m_type = referenceSource.m_type;
      nview.m_syncInitialScale = referenceSource.m_syncInitialScale;
    }

    return nview;
  }

  /// <summary>
  /// Horizontal renderer-bounds width of a source prefab, measured on a temporary instance that is
  /// destroyed right away. Used as a ratio between sources, so the instantiation position doesn't
  /// matter.
  /// </summary>
  public static float MeasureHorizontalWidth(GameObject source)
  {
    if (source == null) return 0f;
    var temp = Object.Instantiate(source, Vector3.zero, Quaternion.identity);
    try
    {
      var renderers = temp.GetComponentsInChildren<Renderer>(true);
      if (renderers.Length == 0) return 0f;
      var bounds = renderers[0].bounds;
      for (var i = 1; i < renderers.Length; i++)
        bounds.Encapsulate(renderers[i].bounds);
      return Mathf.Max(bounds.size.x, bounds.size.z);
    }
    finally
    {
      Object.Destroy(temp);
    }
  }
}
