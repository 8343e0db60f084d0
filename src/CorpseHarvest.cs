/*
 * Lets a harvesting player crouch and play a looping arm-motion clip that every peer sees, and
 * plays hit effects at the corpse. The owner writes motion kind, speed and strength into its own
 * ZDO. HarvestArmMotionSync.Tick then reads each player's ZDO and creates, re-targets or fades out
 * a HarvestArmMotionRig on that player. The rig builds a hidden clone of the skeleton on first
 * use, drives it from a manually evaluated PlayableGraph, and blends only the arm rotations onto
 * the real bones in LateUpdate. A static flag stops all rig setup for the session after the first
 * failure, while the crouch toggle is reached by reflection on private Player fields.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

namespace CorpseHarvest
{
    /// <summary>
    /// Reads and writes the player's crouch toggle through reflection and checks
    /// whether a crouch would be dropped right after being turned on.
    /// </summary>
    internal static class HarvestCrouchControl
    {
        /// <summary>
        /// Both fields are looked up once at type initialization, and a failed lookup stays null
        /// for the session. Every accessor checks for null first, so the crouch and run reads then
        /// return false, and writes are skipped instead of throwing.
        /// </summary>
        private static readonly FieldInfo CrouchToggledField = BuildField("m_crouchToggled");
        private static readonly FieldInfo RunField = BuildField("m_run");
        /// <summary>
        /// Static, so the warning appears at most once per session, shared by both crouch
        /// accessors.
        /// </summary>
        private static bool _loggedFieldFailure;

        private static FieldInfo BuildField(string name)
        {
            // A throw from AccessTools.Field is swallowed and becomes null, the same as a field
            // that does not exist.
            try { return AccessTools.Field(typeof(Player), name); }
            catch { return null; }
        }

        public static bool IsCrouchToggled(Player player)
        {
            if (CrouchToggledField == null || player == null) return false;
            // A failure in GetValue or in the bool cast is logged once and reads as "not toggled".
            try { return (bool)CrouchToggledField.GetValue(player); }
            catch { LogFieldFailureOnce(); return false; }
        }

        public static void SetCrouchToggled(Player player, bool value)
        {
            if (CrouchToggledField == null || player == null) return;
            // On failure the toggle keeps whatever value it had, and the failure is logged once.
            try { CrouchToggledField.SetValue(player, value); }
            catch { LogFieldFailureOnce(); }
        }

        private static bool IsRunning(Player player)
        {
            // Run-field failures are not logged; the player simply counts as not running.
            if (RunField == null || player == null) return false;
            try { return (bool)RunField.GetValue(player); }
            catch { return false; }
        }

        // No stamina, swimming, in bed, placing, running, blocking or flying:
        // the crouch would drop the same instant it is turned on.
        public static bool WouldImmediatelyClear(Player player)
        {
            // A null player counts as "would clear", so callers never try to crouch without a
            // player.
            if (player == null) return true;
            if (!player.HaveStamina(0f)) return true;
            if (player.IsSwimming()) return true;
            if (player.InBed()) return true;
            if (player.InPlaceMode()) return true;
            // If the run field could not be resolved, this check can never block crouching.
            if (IsRunning(player)) return true;
            if (player.IsBlocking()) return true;
            if (player.IsFlying()) return true;
            return false;
        }

        private static void LogFieldFailureOnce()
        {
            if (_loggedFieldFailure) return;
            _loggedFieldFailure = true;
            ModLog.Warn("HarvestCrouchControl: m_crouchToggled field access failed -> crouch pose unavailable this session");
        }
    }

    /// <summary>
    /// A hidden copy of the player's bone hierarchy with its own Animator
    /// (AlwaysAnimate) and a manually evaluated PlayableGraph that plays the arm
    /// motion clip. Every LateUpdate only the shoulder/arm/hand rotations are
    /// blended onto the real bones, over whatever the game already wrote this
    /// frame. Building throws on an unusable Animator; the caller then disables
    /// arm motion for the session.
    /// </summary>
    internal class HarvestArmMotionRig : MonoBehaviour
    {
        // Shoulder, arm and hand bones only; fingers stay with the stock animation.
        private static readonly HumanBodyBones[] OverlayBones = new[]
        {
            HumanBodyBones.LeftShoulder,
            HumanBodyBones.LeftUpperArm,
            HumanBodyBones.LeftLowerArm,
            HumanBodyBones.LeftHand,
            HumanBodyBones.RightShoulder,
            HumanBodyBones.RightUpperArm,
            HumanBodyBones.RightLowerArm,
            HumanBodyBones.RightHand,
        };

        /// <summary>
        /// Used only by the +0.5s/+1.5s diagnostics; each use checks it is not negative before
        /// indexing.
        /// </summary>
        private static readonly int RightLowerArmIndex = Array.IndexOf(OverlayBones, HumanBodyBones.RightLowerArm);

        /// <summary>
        /// The blend weight moves by deltaTime/0.3 per frame, so a full fade takes 0.3 s at any
        /// frame rate. At 60 fps each step is about 0.0556, reaching 1 in 18 frames.
        /// </summary>
        private const float FadeSeconds = 0.3f;
        /// <summary>
        /// A dot product at or above this means the bone still holds the rotation written last
        /// frame. Anything lower is taken as a new pose written by the game.
        /// </summary>
        private const float SameRotationDotThreshold = 0.999999f;

        /// <summary>
        /// Guards EnsureBuilt. After the first build, later Activate calls never rebuild, whatever
        /// animator they pass.
        /// </summary>
        private bool _builtOk;
        private GameObject _hiddenRoot;
        private Animator _hiddenAnimator;
        private PlayableGraph _graph;
        private AnimationPlayableOutput _output;
        private AnimationClipPlayable _clipPlayable;
        /// <summary>
        /// Needed because _clipPlayable is a struct and cannot be compared with null.
        /// </summary>
        private bool _hasClipPlayable;
        private Transform[] _hiddenBones;
        private Transform[] _realBones;

        // All arrays sized to OverlayBones.Length at build.
        private Quaternion[] _gamePose;      // movement result this frame
        private Quaternion[] _lastWritten;   // what we wrote last LateUpdate
        /// <summary>
        /// False for a bone until its game pose has been captured once; this forces the first frame
        /// to capture instead of comparing against a default quaternion.
        /// </summary>
        private bool[] _havePrev;

        private AnimationClip _clip;
        /// <summary>
        /// Clip-local time, advanced manually in LateUpdate and wrapped at the clip length.
        /// </summary>
        private float _clipTime;
        private float _speed = 1f;
        private float _strength = 1f;
        private float _blendWeight;
        /// <summary>
        /// LateUpdate ramps _blendWeight toward this: 1 after Activate, 0 after Deactivate.
        /// </summary>
        private float _fadeTarget;

        public HarvestHandMotionKind CurrentKind { get; private set; }
        public float BlendWeight => _blendWeight;

        /// <summary>
        /// Builds the rig on the first call and can throw there, which the caller treats as a
        /// session-wide failure. The clip is swapped only when it differs, so re-activating with
        /// the same clip keeps its current time. Activating during a fade-out resumes the fade-in
        /// from the current weight.
        /// </summary>
        public void Activate(Animator realAnimator, AnimationClip clip, HarvestHandMotionKind kind, float speed, float strength, bool isLocalPlayer)
        {
            EnsureBuilt(realAnimator);
            if (_clip != clip) SetClip(clip);
            CurrentKind = kind;
            _speed = speed;
            _strength = strength;
            _fadeTarget = 1f;
            // Start points for the startup-delay and +0.5s/+1.5s diagnostics in LateUpdate.
            _activateRealtime = Time.realtimeSinceStartupAsDouble;
            _loggedStartupDelay = false;
            _elapsedSinceActivate = 0f;
            _logged0_5 = false;
            _logged1_5 = false;
            ModLog.Diag($"HarvestArmMotionRig: activate kind={kind} clip='{clip.name}' speed={speed:0.00} " +
                        $"strength={strength:0.00} local={isLocalPlayer}");
        }

        // Fades out through the LateUpdate ramp instead of snapping the blend weight to 0.
        public void Deactivate()
        {
            // Calling this again while already stopped does nothing.
            if (CurrentKind == HarvestHandMotionKind.None) return;
            CurrentKind = HarvestHandMotionKind.None;
            // The clip and its time are kept, and LateUpdate keeps blending until the weight
            // reaches 0.
            _fadeTarget = 0f;
        }

        private void EnsureBuilt(Animator realAnimator)
        {
            if (_builtOk) return;
            if (realAnimator == null) throw new InvalidOperationException("HarvestArmMotionRig: missing animator");
            // GetBoneTransform returns bones only for humanoid avatars, so a non-humanoid animator
            // cannot be mapped.
            if (!realAnimator.isHuman) throw new InvalidOperationException("HarvestArmMotionRig: player Animator is not Humanoid (GetBoneTransform unusable) -> name-based bone fallback not implemented");

            var sw = System.Diagnostics.Stopwatch.StartNew();
            _hiddenRoot = new GameObject("CorpseHarvest_HiddenArmRig");
            // Kept at the scene root so the player's movement does not carry the hidden skeleton
            // along.
            _hiddenRoot.transform.SetParent(null, false);
            int cloned = 0;
            // Copies only names and local position, rotation and scale, not components. The clone
            // therefore has no renderers, and Rebind can bind the shared avatar to matching
            // transform names.
            CloneChildren(realAnimator.transform, _hiddenRoot.transform, ref cloned);

            _hiddenAnimator = _hiddenRoot.AddComponent<Animator>();
            _hiddenAnimator.avatar = realAnimator.avatar;
            // No controller, so the PlayableGraph output is the only thing that poses the hidden
            // bones.
            _hiddenAnimator.runtimeAnimatorController = null;
            // AlwaysAnimate keeps the hidden animator evaluating even though the cloned hierarchy
            // has nothing to render.
            _hiddenAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            _hiddenAnimator.applyRootMotion = false;
            _hiddenAnimator.fireEvents = false;
            // Rebind after the avatar is set, so the animator binds to the freshly cloned
            // hierarchy.
            _hiddenAnimator.Rebind();

            _graph = PlayableGraph.Create("CorpseHarvest_ArmMotion");
            // In Manual mode the graph moves only when LateUpdate calls Evaluate, so the clip time
            // is fully controlled by _clipTime.
            _graph.SetTimeUpdateMode(DirectorUpdateMode.Manual);
            _output = AnimationPlayableOutput.Create(_graph, "ArmMotion", _hiddenAnimator);
            _graph.Play();

            _hiddenBones = new Transform[OverlayBones.Length];
            _realBones = new Transform[OverlayBones.Length];
            _gamePose = new Quaternion[OverlayBones.Length];
            _lastWritten = new Quaternion[OverlayBones.Length];
            _havePrev = new bool[OverlayBones.Length];
            int matched = 0;
            // A bone missing on either skeleton leaves a null entry that LateUpdate skips; matched
            // counts only complete pairs.
            for (int i = 0; i < OverlayBones.Length; i++)
            {
                _hiddenBones[i] = _hiddenAnimator.GetBoneTransform(OverlayBones[i]);
                _realBones[i] = realAnimator.GetBoneTransform(OverlayBones[i]);
                if (_hiddenBones[i] != null && _realBones[i] != null) matched++;
            }
            // Set only after every step above succeeded, so an exception earlier leaves the rig
            // unbuilt.
            _builtOk = true;
            sw.Stop();
            ModLog.Diag($"HarvestArmMotionRig: built clonedTransforms={cloned} avatarValid={realAnimator.avatar != null} " +
                        $"humanoid={realAnimator.isHuman} controller=null cullingMode=AlwaysAnimate " +
                        $"matchedBones={matched}/{OverlayBones.Length} playerAnimatorUpdateMode={realAnimator.updateMode} " +
                        $"buildMs={sw.Elapsed.TotalMilliseconds:0.0}");
        }

        /// <summary>
        /// Depth-first copy of all descendants; count includes every cloned transform but not the
        /// source itself.
        /// </summary>
        private static void CloneChildren(Transform source, Transform destParent, ref int count)
        {
            int childCount = source.childCount;
            for (int i = 0; i < childCount; i++)
            {
                Transform child = source.GetChild(i);
                var clone = new GameObject(child.name).transform;
                clone.SetParent(destParent, false);
                clone.localPosition = child.localPosition;
                clone.localRotation = child.localRotation;
                clone.localScale = child.localScale;
                count++;
                CloneChildren(child, clone, ref count);
            }
        }

        private void SetClip(AnimationClip clip)
        {
            // The old playable is destroyed before the new one is created, and errors while
            // destroying it are ignored.
            if (_hasClipPlayable)
            {
                try { _graph.DestroyPlayable(_clipPlayable); } catch { }
                _hasClipPlayable = false;
            }
            _clip = clip;
            // A new clip always starts from its beginning.
            _clipTime = 0f;
            _clipPlayable = AnimationClipPlayable.Create(_graph, clip);
            _output.SetSourcePlayable(_clipPlayable);
            _hasClipPlayable = true;
        }

        private void LateUpdate()
        {
            // Nothing runs before the first successful Activate.
            if (!_builtOk) return;

            _blendWeight = Mathf.MoveTowards(_blendWeight, _fadeTarget, Time.deltaTime / FadeSeconds);
            // Once fully faded out with no new target, the real bones are left entirely to the
            // game.
            if (_blendWeight <= 0f && _fadeTarget <= 0f) return;
            _elapsedSinceActivate += Time.deltaTime;

            if (_hasClipPlayable && _clip != null)
            {
                _clipTime += Time.deltaTime * _speed;
                float len = Mathf.Max(0.01f, _clip.length);
                // The 0.01 floor avoids a modulo by zero for an empty clip. For example, with
                // length 2.0 and time 2.3, the time wraps to 0.3.
                if (_clipTime >= len) _clipTime %= len;
                _clipPlayable.SetTime(_clipTime);
                // Evaluate(0) applies the time set above without advancing it, which writes the
                // clip pose onto the hidden bones.
                _graph.Evaluate(0f);
            }
            // Observability only: delay between activation and the first frame the
            // fade-in weight is non-zero.
            if (!_loggedStartupDelay && _blendWeight > 0f)
            {
                _loggedStartupDelay = true;
                double delayMs = (Time.realtimeSinceStartupAsDouble - _activateRealtime) * 1000.0;
                ModLog.Diag($"HarvestArmMotionRig: first visible blend {delayMs:0}ms after Activate()");
            }

            // Blend fraction for Slerp, for example weight 0.5 and strength 0.8 give 0.4. Slerp
            // clamps to 1, so a product above 1 acts as a full override.
            float effective = _blendWeight * _strength;

            // +0.5s / +1.5s diagnostics.
            bool sample05 = !_logged0_5 && _elapsedSinceActivate >= 0.5f;
            bool sample15 = !_logged1_5 && _elapsedSinceActivate >= 1.5f;
            bool haveRight = RightLowerArmIndex >= 0 && _realBones[RightLowerArmIndex] != null;
            // Read before the overlay loop, so the later samples measure how far the overlay moved
            // the bone this frame.
            Quaternion realRightBefore = (sample05 || sample15) && haveRight ? _realBones[RightLowerArmIndex].localRotation : default;

            for (int i = 0; i < OverlayBones.Length; i++)
            {
                Transform realBone = _realBones[i];
                Transform hiddenBone = _hiddenBones[i];
                if (realBone == null || hiddenBone == null) continue;

                // This is whatever the game left on the bone this frame. If nothing wrote it, it
                // still holds last frame's output.
                Quaternion cur = realBone.localRotation;
                // Same-rotation test against what we wrote last frame: if nothing
                // else wrote the bone, keep the stored game pose.
                if (!_havePrev[i] || Quaternion.Dot(cur, _lastWritten[i]) < SameRotationDotThreshold)
                {
                    // Only a changed rotation becomes the new game pose. Without this, each frame
                    // would blend from its own previous output and the arm would creep toward the
                    // clip pose beyond the requested weight.
                    _gamePose[i] = cur;
                    _havePrev[i] = true;
                }
                // Local rotations are comparable because the hidden bones share the real bones'
                // names and parent structure.
                Quaternion output = Quaternion.Slerp(_gamePose[i], hiddenBone.localRotation, effective);
                realBone.localRotation = output;
                // Stored for next frame's same-rotation test.
                _lastWritten[i] = output;
            }

            if (sample05)
            {
                _logged0_5 = true;
                var after = haveRight ? _realBones[RightLowerArmIndex].localRotation : default;
                // Lets the +1.5s sample show whether the hidden graph's time is
                // actually advancing between LateUpdates.
                _hiddenRightLowerArmAt0_5 = haveRight && _hiddenBones[RightLowerArmIndex] != null
                    ? _hiddenBones[RightLowerArmIndex].localRotation
                    : Quaternion.identity;
                // Angle the overlay added to the real right lower arm on this frame.
                float diff = haveRight ? Quaternion.Angle(realRightBefore, after) : 0f;
                ModLog.Diag($"HarvestArmMotionRig: +0.5s clipTime={_clipTime:0.00}s weight={_blendWeight:0.00} " +
                            $"realRightLowerArmDiff={diff:0.0}deg");
            }
            if (sample15)
            {
                _logged1_5 = true;
                // Rotation of the hidden bone since the +0.5s sample; a value near zero suggests
                // the clip time is not moving the hidden pose.
                float hiddenDelta = RightLowerArmIndex >= 0 && _hiddenBones[RightLowerArmIndex] != null
                    ? Quaternion.Angle(_hiddenRightLowerArmAt0_5, _hiddenBones[RightLowerArmIndex].localRotation)
                    : 0f;
                var now = haveRight ? _realBones[RightLowerArmIndex].localRotation : default;
                float realDiff = haveRight ? Quaternion.Angle(realRightBefore, now) : 0f;
                ModLog.Diag($"HarvestArmMotionRig: +1.5s clipTime={_clipTime:0.00}s weight={_blendWeight:0.00} " +
                            $"hiddenRightLowerArmRotatedSince0.5s={hiddenDelta:0.0}deg realRightLowerArmDiff={realDiff:0.0}deg");
            }
        }

        /// <summary>
        /// Diagnostic state, reset by each Activate.
        /// </summary>
        private bool _loggedStartupDelay;
        private double _activateRealtime;
        private float _elapsedSinceActivate;
        private bool _logged0_5;
        private bool _logged1_5;
        private Quaternion _hiddenRightLowerArmAt0_5;

        /// <summary>
        /// Releases the playable, the graph and the hidden skeleton, with each step guarded so that
        /// one failure does not skip the rest.
        /// </summary>
        private void OnDestroy()
        {
            try { if (_hasClipPlayable) _graph.DestroyPlayable(_clipPlayable); }
            catch { }
            try { if (_graph.IsValid()) _graph.Destroy(); }
            catch { }
            if (_hiddenRoot != null) UnityEngine.Object.Destroy(_hiddenRoot);
        }
    }

    /// <summary>
    /// Cross-peer arm-motion state: the owner writes kind, speed and strength
    /// into its own ZDO; every peer reads them each tick and starts or fades out
    /// the arm-motion rig component on that player. Any rig setup failure
    /// disables arm motion for the rest of the session.
    /// </summary>
    internal static class HarvestArmMotionSync
    {
        /// <summary>
        /// Per-player ZDO keys; a missing motion key reads as 0.
        /// </summary>
        private const string ArmMotionKey = "ch_armmotion";
        private const string ArmSpeedKey = "ch_armspeed";
        private const string ArmStrengthKey = "ch_armstrength";
        /// <summary>
        /// Static and never reset here, so one failure turns off arm motion for every player until
        /// the session ends.
        /// </summary>
        private static bool _globallyFailed;

        /// <summary>
        /// Does nothing if the player has no valid network view; peers pick up the values on their
        /// next Tick.
        /// </summary>
        public static void SetLocalArmMotion(Player player, HarvestHandMotionKind kind, float speed, float strength)
        {
            ZDO zdo = GetOwnZdo(player);
            if (zdo == null) return;
            zdo.Set(ArmMotionKey, (int)kind);
            zdo.Set(ArmSpeedKey, speed);
            zdo.Set(ArmStrengthKey, strength);
        }

        public static void ClearLocalArmMotion(Player player)
        {
            // Speed and strength go back to 1, the same defaults Tick uses when the keys are
            // missing.
            SetLocalArmMotion(player, HarvestHandMotionKind.None, 1f, 1f);
        }

        public static void ClearStaleFlagOnWorldJoin(Player player)
        {
            ZDO zdo = GetOwnZdo(player);
            if (zdo == null) return;
            // A nonzero value left on the player's ZDO would make peers start a rig on joining; it
            // is reset to 0 here.
            int stale = zdo.GetInt(ArmMotionKey, 0);
            if (stale == 0) return;
            zdo.Set(ArmMotionKey, 0);
            ModLog.Diag($"HarvestArmMotionSync: cleared stale {ArmMotionKey}={stale} on world join");
        }

        private static ZDO GetOwnZdo(Player player)
        {
            if (player == null) return null;
            ZNetView nview = player.GetComponent<ZNetView>();
            if (nview == null || !nview.IsValid()) return null;
            return nview.GetZDO();
        }

        /// <summary>
        /// Runs on every peer for every player, the local one included, so the local player's rig
        /// is driven through its own ZDO values as well.
        /// </summary>
        public static void Tick()
        {
            List<Player> players = Player.GetAllPlayers();
            if (players == null) return;

            foreach (Player player in players)
            {
                if (player == null) continue;
                ZNetView nview = player.GetComponent<ZNetView>();
                ZDO zdo = nview != null && nview.IsValid() ? nview.GetZDO() : null;
                // Without a valid ZDO the player reads as motion 0, speed 1 and strength 1.
                var kind = (HarvestHandMotionKind)(zdo?.GetInt(ArmMotionKey, 0) ?? 0);
                float speed = zdo?.GetFloat(ArmSpeedKey, 1f) ?? 1f;
                float strength = zdo?.GetFloat(ArmStrengthKey, 1f) ?? 1f;
                HarvestArmMotionRig rig = player.GetComponent<HarvestArmMotionRig>();
                bool isLocal = player == Player.m_localPlayer;

                // After a rig failure no rig starts, and every active one falls to the stop branch below.
                if (kind != HarvestHandMotionKind.None && !_globallyFailed)
                {
                    // If the same kind is already running, new speed or strength values are not
                    // applied until the kind changes.
                    if (rig != null && rig.CurrentKind == kind) continue;
                    Animator animator = player.GetComponentInChildren<Animator>();
                    AnimationClip clip = HarvestArmMotionClips.Resolve(kind, animator);
                    // Without a clip this player is skipped, and the same check runs again next
                    // tick.
                    if (clip == null) continue;
                    bool firstBuild = rig == null;
                    // The component is added once and kept after deactivation, so later
                    // activations reuse the built rig.
                    if (rig == null) rig = player.gameObject.AddComponent<HarvestArmMotionRig>();
                    try
                    {
                        rig.Activate(animator, clip, kind, speed, strength, isLocal);
                        ModLog.Diag($"HarvestArmMotionSync: started '{kind}' on '{player.GetPlayerName()}' " +
                                    $"(local={isLocal}, firstBuild={firstBuild})");
                    }
                    catch (Exception ex)
                    {
                        // Only a rig added in this same tick is removed. The return also skips the
                        // remaining players for this tick.
                        if (firstBuild) UnityEngine.Object.Destroy(rig);
                        _globallyFailed = true;
                        ModLog.Warn($"HarvestArmMotionSync: rig setup failed ({ex.GetType().Name}: {ex.Message}) -> arm motion disabled for the rest of this session, crouch-only from now on");
                        return;
                    }
                }
                else if (rig != null && rig.CurrentKind != HarvestHandMotionKind.None)
                {
                    rig.Deactivate();
                    ModLog.Diag($"HarvestArmMotionSync: stopping arm motion on '{player.GetPlayerName()}' (local={isLocal})");
                }
            }
        }
    }

    /// <summary>
    /// Diagnostic logging of the player's animator layers and arm-motion clips.
    /// </summary>
    internal static class HarvestDiagnostics
    {
        public static void LogAnimatorLayers(Player player, bool isCrouching, float armWeight)
        {
            if (player == null) return;
            Animator animator = player.GetComponentInChildren<Animator>();
            if (animator == null)
            {
                ModLog.Diag("HarvestDiagnostics: no Animator found on player");
                return;
            }
            ModLog.Diag($"HarvestDiagnostics: +0.5s crouching={isCrouching} armWeight={armWeight:0.00}");
            // Logs one line per layer with the names of the clips currently playing on it.
            for (int layer = 0; layer < animator.layerCount; layer++)
            {
                AnimatorClipInfo[] infos = animator.GetCurrentAnimatorClipInfo(layer);
                string clips = "(none)";
                if (infos.Length != 0)
                {
                    string[] names = new string[infos.Length];
                    for (int i = 0; i < infos.Length; i++)
                    {
                        names[i] = infos[i].clip != null ? infos[i].clip.name : "?";
                    }
                    clips = string.Join(", ", names);
                }
                ModLog.Diag($"HarvestDiagnostics: +0.5s layer {layer} ('{animator.GetLayerName(layer)}') clips=[{clips}]");
            }
        }

        public static void LogArmMotionWorldJoinOnce(Player player)
        {
            if (player == null) return;
            Animator animator = player.GetComponentInChildren<Animator>();
            bool humanoid = animator != null && animator.isHuman;
            // Resolves both kinds only to report whether each clip is available for this animator.
            AnimationClip cauldron = animator != null ? HarvestArmMotionClips.Resolve(HarvestHandMotionKind.Cauldron, animator) : null;
            AnimationClip workbench = animator != null ? HarvestArmMotionClips.Resolve(HarvestHandMotionKind.Workbench, animator) : null;
            ModLog.Diag($"HarvestDiagnostics: [world-join] humanoid={humanoid} " +
                        $"cauldronClip={cauldron != null} workbenchClip={workbench != null}");
        }
    }

    /// <summary>
    /// Plays a creature hit visual and the knife's hit sound at the corpse on
    /// each harvest pulse.
    /// </summary>
    internal static class HarvestEffects
    {
        public static void Pulse(CorpseInteraction corpse, ItemDrop.ItemData knife)
        {
            // Skips when the setting is missing or turned off, and also when the corpse has no
            // ragdoll.
            if (ModConfig.HarvestEffectsEnabled == null || !ModConfig.HarvestEffectsEnabled.Value) return;
            if (corpse?.Ragdoll == null) return;
            Vector3 pos = corpse.Ragdoll.GetAverageBodyPosition();
            PlayCreatureVisual(corpse, pos);
            if (knife != null) PlayKnifeSound(knife, pos);
        }

        private static void PlayCreatureVisual(CorpseInteraction corpse, Vector3 pos)
        {
            int[] hashes = corpse.HitEffectHashes();
            if (hashes.Length == 0 || ZNetScene.instance == null) return;
            // Random.Range with ints excludes the upper bound, so a list of 3 picks index 0, 1 or
            // 2 with equal chance.
            int hash = hashes[UnityEngine.Random.Range(0, hashes.Length)];
            GameObject prefab = ZNetScene.instance.GetPrefab(hash);
            if (prefab == null) return;
            UnityEngine.Object.Instantiate(prefab, pos, Quaternion.identity);
            ModLog.Diag($"HarvestEffects: creature visual pulse '{prefab.name}' at '{corpse.gameObject.name}'");
        }

        private static void PlayKnifeSound(ItemDrop.ItemData knife, Vector3 pos)
        {
            // Uses only the first prefab in the knife's hit-effect list that
            // EffectFilter.IsAudioOnly accepts; if none does, no sound plays.
            EffectList effects = knife.m_shared?.m_hitEffect;
            if (effects?.m_effectPrefabs == null) return;
            GameObject sound = null;
            foreach (EffectList.EffectData effect in effects.m_effectPrefabs)
            {
                if (effect?.m_prefab == null) continue;
                if (EffectFilter.IsAudioOnly(effect.m_prefab))
                {
                    sound = effect.m_prefab;
                    break;
                }
            }
            if (sound == null) return;
            UnityEngine.Object.Instantiate(sound, pos, Quaternion.identity);
            ModLog.Diag($"HarvestEffects: knife sound '{sound.name}' from '{knife.m_shared.m_name}'");
        }
    }
}
