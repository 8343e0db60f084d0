using UnityEngine;

namespace CorpseHarvest;

/// <summary>
/// Spawned bone pile. The creator writes spawn time, scale and fragment amount to the pile's ZDO; every
/// peer applies them once from the ZDO, and the pile despawns once the configured lifetime has passed.
/// </summary>
public class BonePile : MonoBehaviour {
  private ZNetView _nview = null!;
  private Pickable? _pickable;
  private bool _appliedFromZdo;

  // ZDO keys (namespaced to avoid collisions with other mods)
  private const string SpawnTimeKey = "chbp_spawntime"; // server time at spawn (origin for lifetime)
  private const string ScaleKey = "chbp_scale"; // world scale
  private const string FragmentsKey = "chbp_fragments"; // bone fragments amount

  private void Awake() { _nview = GetComponent<ZNetView>(); _pickable = GetComponent<Pickable>(); }

  /// <summary>
  /// Called right after spawn by the creator peer: writes spawn time, scale and fragments to the ZDO
  /// and applies them locally immediately.
  /// </summary>
  public void Setup(float scale, int fragments) {
    if (_nview == null || !_nview.IsValid() || !_nview.IsOwner()) return;

    var zdo = _nview.GetZDO();
    if (zdo is null) return;

    zdo.Set(SpawnTimeKey, (long)(ZNet.instance != null ? ZNet.instance.GetTimeSeconds() : 0));
    zdo.Set(ScaleKey, scale);
    zdo.Set(FragmentsKey, fragments);

    ApplyFromZdo(zdo);
  }

  // Applied once per instance from the synced ZDO values: called directly in Setup() for the creator,
  // and from Update() for every other peer once the ZDO data has arrived.
  private void ApplyFromZdo(ZDO zdo) {
    var scale = zdo.GetFloat(ScaleKey, 1f);
    transform.localScale = Vector3.one * scale;

    var fragments = Mathf.Max(0, zdo.GetInt(FragmentsKey, ModConfig.BonePileBoneFragments.Value));
    if (_pickable != null) {
      _pickable.m_dontScale = true;
      _pickable.m_amount = fragments;
      _pickable.m_minAmountScaled = fragments;
      if (fragments <= 0) _pickable.SetEnabled(0);
    }

    _appliedFromZdo = true;
  }

  private void Update() {
    if (_nview == null || !_nview.IsValid()) return;
    var zdo = _nview.GetZDO();
    if (zdo is null) return;

    if (!_appliedFromZdo) {
      // Wait for the creator's own Setup() write: its absence means this instance hasn't received
      // the sync yet, never that there's nothing to apply.
      if (zdo.GetLong(SpawnTimeKey, -1L) < 0) return;
      ApplyFromZdo(zdo);
    }

    CheckExpire(zdo);
  }

  private void CheckExpire(ZDO zdo) {
    var spawnTime = zdo.GetLong(SpawnTimeKey, -1L);
    if (spawnTime < 0) return;

    var now = ZNet.instance != null ? ZNet.instance.GetTimeSeconds() : 0;
    var remaining = ModConfig.BonePileLifetime.Value - (float)(now - spawnTime);
    if (remaining <= 0f) {
      ModLog.Diag($"'{gameObject.name}' bone pile expired -> despawn");
      Despawn();
      return;
    }

    // Expiry is measured from the synced spawn time; schedule a single despawn for the remaining lifetime.
    if (_expireScheduled) return;
    _expireScheduled = true;
    CancelInvoke("Expire");
    Invoke("Expire", remaining);
  }

  private bool _expireScheduled;

  private void Expire() {
    if (this == null || gameObject == null) return;
    ModLog.Diag($"'{gameObject.name}' bone pile expired -> despawn");
    Despawn();
  }

  private void Despawn() {
    if (_nview != null && _nview.IsValid() && !_nview.IsOwner()) _nview.ClaimOwnership();
    if (ZNetScene.instance != null) ZNetScene.instance.Destroy(gameObject);
  }
}
