/*
 * Entry point that wires the add-on into the game. Awake migrates an older settings file, starts
 * logging, binds config, applies each listed Harmony patch class, adds the work-progress UI and
 * hooks the bone-pile factories to prefab availability. Update then ticks the harvesting,
 * highlight, input, icon, localization and arm-motion subsystems every frame. It also fires
 * one-shot diagnostics once a local player exists, and for some of them once the scene exists too.
 * OnDestroy removes only this plugin's patches.
 */
using System;
using UnityEngine;
using BepInEx;
using HarmonyLib;
using Jotunn.Managers;
using Jotunn.Utils;

namespace CorpseHarvest;

[BepInPlugin(PluginGUID, PluginName, PluginVersion)]
[BepInDependency(Jotunn.Main.ModGuid)]
[NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.Minor)]
public class Plugin : BaseUnityPlugin
{
    public const string PluginGUID = "TELVIVEL.CorpseHarvest";
    public const string PluginName = "CorpseHarvest";
    public const string PluginVersion = "1.3.0";

    public static Plugin Instance { get; private set; }

    private const string LegacyPluginGUID = "DALSAVEX.CorpseHarvest";

    private Harmony _harmony;
    /// <summary>
    /// One-shot guards for the diagnostics in Update. Each is set before its work runs, so that
    /// work happens at most once per plugin instance.
    /// </summary>
    private bool _loggedInteractDistance;
    private bool _loggedMonsterHealthTable;
    private bool _loggedAnimatorWorldJoin;
    private bool _loggedPickableModAudit;
    private bool _loggedMissingDropPrefabAudit;

    private void Awake()
    {
        Instance = this;
        // Must run before Config binding so the copied file's values are read. It logs through
        // Logger directly because ModLog is not initialised yet.
        MigrateLegacyConfigFile();
        ModLog.Init(Logger);
        // Binding before patching means the patched code and ModLog find their settings already in
        // place.
        ModConfig.Bind(Config);

        _harmony = new Harmony(PluginGUID);
        // Each patch class is applied by type, so a new patch class takes effect only once it is
        // added to this list.
        _harmony.PatchAll(typeof(Ragdoll_Awake_Patch));
        _harmony.PatchAll(typeof(Ragdoll_Setup_Patch));
        _harmony.PatchAll(typeof(Ragdoll_SpawnLoot_Patch));
        _harmony.PatchAll(typeof(Ragdoll_DestroyNow_Patch));
        _harmony.PatchAll(typeof(ItemData_GetTooltip_Patch));
        _harmony.PatchAll(typeof(Pickable_GetHoverName_Patch));
        _harmony.PatchAll(typeof(Player_SetControls_CapturePatch));
        _harmony.PatchAll(typeof(ZRoutedRpc_Ctor_RegisterPatch));
        _harmony.PatchAll(typeof(Pickable_RPC_Pick_CapturePatch));
        _harmony.PatchAll(typeof(Pickable_Drop_Patch));
        _harmony.PatchAll(typeof(PickableItem_RPC_Pick_CapturePatch));
        _harmony.PatchAll(typeof(PickableItem_Drop_Patch));
        gameObject.AddComponent<WorkProgressUI>();
        // The bone-pile factories run when Jotunn reports that vanilla prefabs are available, not
        // during Awake.
        PrefabManager.OnVanillaPrefabsAvailable += BonePileFactory.Initialize;
        PrefabManager.OnVanillaPrefabsAvailable += BeastBonePileFactory.Initialize;

        int patched = 0;
        foreach (var m in _harmony.GetPatchedMethods())
        {
            patched++;
            ModLog.Diag($"patched: {m.DeclaringType?.Name}.{m.Name}");
        }
        ModLog.Diag($"total patched methods: {patched}");

        Logger.LogInfo($"{PluginName} v{PluginVersion} loaded.");
    }

    /// <summary>
    /// One-time rename migration (old DALSAVEX.CorpseHarvest → TELVIVEL.CorpseHarvest): if this plugin's
    /// config file doesn't exist yet but the pre-rename one does, copy it across and reload, so an
    /// upgrader keeps their settings. Runs before ModConfig.Bind.
    /// </summary>
    private void MigrateLegacyConfigFile()
    {
        try
        {
            string currentPath = Config.ConfigFilePath;
            // An existing current file always wins, so its settings are never overwritten by the
            // legacy copy.
            if (System.IO.File.Exists(currentPath))
            {
                return;
            }
            string dir = System.IO.Path.GetDirectoryName(currentPath);
            if (string.IsNullOrEmpty(dir))
            {
                return;
            }
            string legacyPath = System.IO.Path.Combine(dir, LegacyPluginGUID + ".cfg");
            if (!System.IO.File.Exists(legacyPath))
            {
                return;
            }
            System.IO.File.Copy(legacyPath, currentPath);
            // Reload makes the already-created ConfigFile pick up the copied contents before
            // ModConfig binds to it.
            Config.Reload();
            Logger.LogInfo(
                $"CorpseHarvest: migrated settings from legacy '{System.IO.Path.GetFileName(legacyPath)}' "
                + $"to '{System.IO.Path.GetFileName(currentPath)}'.");
        }
        catch (Exception e)
        {
            // Any failure is only logged, and startup continues with default settings.
            Logger.LogWarning($"CorpseHarvest: legacy config migration failed, settings will start from defaults: {e}");
        }
    }

    private void Update()
    {
        CorpseWorkSession.Tick(Time.deltaTime);
        CorpseHighlight.Tick();
        HarvestKnifeInput.Tick();
        HarvestKnifeIcon.Tick();
        ConfigDisplayLocalization.Tick();
        HarvestArmMotionSync.Tick();

        if (!_loggedInteractDistance && Player.m_localPlayer != null)
        {
            _loggedInteractDistance = true;
            ModLog.Diag($"player max interact distance (runtime) = {Player.m_localPlayer.m_maxInteractDistance:0.00}");
        }

        // Also waits for the scene, because the table reads its prefabs from ZNetScene.
        if (!_loggedMonsterHealthTable && Player.m_localPlayer != null && ZNetScene.instance != null)
        {
            _loggedMonsterHealthTable = true;
            MonsterHealthTable.LogOnce();
        }

        if (!_loggedAnimatorWorldJoin && Player.m_localPlayer != null)
        {
            _loggedAnimatorWorldJoin = true;
            // On the first frame with a local player, the stale-flag clear runs before the
            // arm-motion state is logged.
            HarvestArmMotionSync.ClearStaleFlagOnWorldJoin(Player.m_localPlayer);
            HarvestDiagnostics.LogArmMotionWorldJoinOnce(Player.m_localPlayer);
        }

        // Once ZNetScene is available: log other mods' patches on Pickable/PickableItem.
        if (!_loggedPickableModAudit && Player.m_localPlayer != null && ZNetScene.instance != null)
        {
            _loggedPickableModAudit = true;
            PickableToInventory.LogOtherModPatchesOnce();
        }

        if (!_loggedMissingDropPrefabAudit && Player.m_localPlayer != null)
        {
            _loggedMissingDropPrefabAudit = true;
            MissingDropPrefabAudit.Scan(Player.m_localPlayer, "world join");
        }
    }

    private void OnDestroy()
    {
        // Unpatch only our own harmony ID; harmless if not patched.
        _harmony?.UnpatchSelf();
    }
}
