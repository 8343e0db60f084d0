/*
 * Holds two lookup helpers for harvest effects and pose. EffectFilter checks an effect prefab,
 * including inactive children, for sound, camera shake or visual parts. HarvestArmMotionClips maps
 * each hand-motion kind to a named clip in the player's animator controller and caches the result
 * per kind.
 */
using System;
using HarmonyLib;
using UnityEngine;

namespace CorpseHarvest
{
    /// <summary>
    /// Inspects effect prefabs for sound, camera shake or visuals.
    /// </summary>
    internal static class EffectFilter
    {
        private static Type _zsfxType;
        private static bool _zsfxResolved;

        public static bool HasSoundOrShake(GameObject prefab)
        {
            if (prefab == null)
            {
                return false;
            }
            if (prefab.GetComponentInChildren<AudioSource>(true) != null)
            {
                return true;
            }
            if (prefab.GetComponentInChildren<CamShaker>(true) != null)
            {
                return true;
            }
            // The ZSFX type is looked up by name only once. A failed lookup is cached as null, so
            // that check is then always skipped.
            if (!_zsfxResolved)
            {
                _zsfxResolved = true;
                _zsfxType = AccessTools.TypeByName("ZSFX");
            }
            return _zsfxType != null && prefab.GetComponentInChildren(_zsfxType, true) != null;
        }

        public static bool IsAudioOnly(GameObject prefab)
        {
            if (prefab == null)
            {
                return false;
            }
            // Audio-only means it has an AudioSource and no particle system, renderer or light
            // anywhere beneath it.
            if (prefab.GetComponentInChildren<AudioSource>(true) == null)
            {
                return false;
            }
            return prefab.GetComponentInChildren<ParticleSystem>(true) == null
                && prefab.GetComponentInChildren<Renderer>(true) == null
                && prefab.GetComponentInChildren<Light>(true) == null;
        }
    }

    /// <summary>
    /// Looks up the vanilla crafting animation clips used for the harvest arm motion.
    /// </summary>
    internal static class HarvestArmMotionClips
    {
        private const string CauldronClipName = "Cooking";
        private const string WorkbenchClipName = "Workbench";
        private const string ForgeClipName = "Forge";

        private static bool _cauldronResolved;
        private static bool _workbenchResolved;
        private static bool _forgeResolved;
        private static AnimationClip _cauldronClip;
        private static AnimationClip _workbenchClip;
        private static AnimationClip _forgeClip;

        public static AnimationClip Resolve(HarvestHandMotionKind kind, Animator playerAnimator)
        {
            switch (kind)
            {
                case HarvestHandMotionKind.Cauldron:
                    return ResolveByName(playerAnimator, CauldronClipName, ref _cauldronResolved, ref _cauldronClip);
                case HarvestHandMotionKind.Workbench:
                    return ResolveByName(playerAnimator, WorkbenchClipName, ref _workbenchResolved, ref _workbenchClip);
                case HarvestHandMotionKind.Forge:
                    return ResolveByName(playerAnimator, ForgeClipName, ref _forgeResolved, ref _forgeClip);
                default:
                    // Any other kind, including None, has no clip.
                    return null;
            }
        }

        private static AnimationClip ResolveByName(Animator anim, string clipName, ref bool resolved, ref AnimationClip cached)
        {
            if (resolved)
            {
                return cached;
            }
            if (anim == null)
            {
                // A null animator returns without marking the kind resolved, so a later call can
                // still search.
                return null;
            }
            RuntimeAnimatorController controller = anim.runtimeAnimatorController;
            AnimationClip[] clips = controller != null ? controller.animationClips : null;
            if (clips != null)
            {
                foreach (AnimationClip clip in clips)
                {
                    if (clip != null && clip.name == clipName)
                    {
                        cached = clip;
                        break;
                    }
                }
            }
            // Marked resolved even when no clip matched, so a missing clip is searched for only
            // once and later calls return null at once.
            resolved = true;
            ModLog.Diag(cached != null
                ? "HarvestArmMotionClips: resolved '" + clipName + "'"
                : "HarvestArmMotionClips: clip '" + clipName + "' not found -> arm motion unavailable for this kind");
            return cached;
        }
    }
}
