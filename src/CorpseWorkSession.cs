/*
 * Runs one timed harvest at a time for the local player and keeps all session state in static
 * fields. Begin works out the plan (knife, duration, jackpot and yield multipliers), resumes saved
 * progress, pauses decay and starts the pose and progress bar. Tick must then be called every
 * frame to validate, advance, save progress, pulse effects and finish. Complete rescales the
 * corpse's stored drop list, may add a trophy, spawns loot and a bone pile, destroys the corpse,
 * then auto-loots, grants skill and wears the knife. Cancel saves partial progress and resumes
 * decay, and both paths end in EndSession.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CorpseHarvest
{
    /// <summary>
    /// One harvest session on a corpse: timing, progress UI, pose, effects, drops, XP and cancel checks.
    /// </summary>
    internal static class CorpseWorkSession
    {
        private static bool _active;
        private static CorpseInteraction _corpse;
        private static Player _player;
        private static float _elapsed;
        /// <summary>Elapsed time the session resumed from, so the grace time counts from its start.</summary>
        private static float _resumedElapsed;
        private static float _duration;
        private static ItemDrop.ItemData _knife;
        private static float _knivesFactor;
        private static bool _isJackpot;
        private static float _jackpotMult;
        private static float _sizeMult;
        private static float _weakKnifeMult;
        private static bool _armedForPressCancel;
        /// <summary>
        /// Set when a second press cancels a session, and cleared by Tick once Use is released.
        /// This stops the still-held press from restarting work at once; EndSession leaves it
        /// untouched on purpose.
        /// </summary>
        private static bool _suppressRestart;
        private static bool _usedCrouchPose;
        /// <summary>
        /// True only when this session switched crouch on, so ending the session never un-crouches
        /// a player who was crouching already.
        /// </summary>
        private static bool _weStartedCrouch;
        private static float _effectTimer;
        private static bool _loggedAnimatorLayers;
        private const float ProgressSaveInterval = 1f;
        private static float _progressSaveTimer;
        private const float ActionCancelGraceSeconds = 0.30f; // a movement or attack keypress while leaning to reach a corpse shouldn't cancel it

        public static bool Active => _active;

        public static void Begin(CorpseInteraction corpse, Player player)
        {
            if (_active)
            {
                return;
            }
            // Refuses to start while the press that cancelled the previous session is still held.
            if (_suppressRestart)
            {
                return;
            }
            if (corpse == null || player == null)
            {
                return;
            }

            // The plan is computed once at start, so knife, jackpot outcome and multipliers stay
            // fixed for the whole session even if equipment changes.
            ComputePlan(corpse, player, out _duration, out _knife, out HarvestKnifeKind knifeKind, out string bareHandReason,
                out _knivesFactor, out _isJackpot, out _jackpotMult, out _sizeMult, out _weakKnifeMult);

            _corpse = corpse;
            _player = player;
            _armedForPressCancel = false;
            _active = true;
            _loggedAnimatorLayers = false;
            _progressSaveTimer = 0f;

            // Ownership is claimed before the saved progress is read and decay is paused, so those
            // changes are made by this client.
            corpse.Nview.ClaimOwnership();
            float resumedFraction = corpse.GetSavedWorkProgress();
            // The saved progress is a fraction, so it is rescaled to this session's duration. For
            // example, 0.4 saved with a 10 s plan resumes at 4 s elapsed, even if the old session
            // used a different knife.
            _elapsed = Mathf.Clamp01(resumedFraction) * _duration;
            _resumedElapsed = _elapsed;
            corpse.SuspendDecay();

            HarvestPose pose = DecideAndStartPose(player, out bool wasAlreadyCrouching);
            _usedCrouchPose = pose == HarvestPose.Crouch;
            // Compares with the crouch state before the pose started, so an existing crouch is not
            // claimed as ours.
            _weStartedCrouch = _usedCrouchPose && !wasAlreadyCrouching;

            // Arm motion plays only in the crouch pose; every non-crouch pose gets None.
            HarvestHandMotionKind armMotion = _usedCrouchPose ? ModConfig.HarvestHandMotion.Value : HarvestHandMotionKind.None;
            HarvestArmMotionSync.SetLocalArmMotion(player, armMotion, ModConfig.HarvestHandMotionSpeed.Value, ModConfig.HarvestHandMotionStrength.Value);
            HarvestHandVisual.Apply(player, _knife);
            WorkProgressUI.Show(HarvestText.ProgressLabel(_knife));
            WorkProgressUI.SetProgress(resumedFraction);

            string knifeInfo = _knife != null
                ? $"name='{_knife.m_shared.m_name}' sharpness={KnifeUtil.Sharpness(_knife):0.0} durability={_knife.m_durability:0.0}"
                : "none reason=" + bareHandReason;
            float requiredDamage = corpse.RequiredKnifeDamage;
            float currentDamage = _knife != null ? KnifeUtil.Sharpness(_knife) : 0f;
            float freshness = corpse.ComputeFreshness();
            ModLog.Diag($"Begin on '{corpse.gameObject.name}' pose={pose} knifeKind={knifeKind} knife=[{knifeInfo}] " +
                $"dur={_duration:0.00}s baseHealth={corpse.BaseHealth:0} sizeMult={_sizeMult:0.00} " +
                $"requiredDamage={requiredDamage:0} currentDamage={currentDamage:0} weakKnifeYield={_weakKnifeMult:0.00} " +
                $"freshness={freshness:0.00} jackpotChance={ModConfig.JackpotMaxChance.Value * _knivesFactor:0.00} " +
                $"resumedFraction={resumedFraction:0.00} wasAlreadyCrouching={wasAlreadyCrouching} armMotion={armMotion}");
        }

        public static void Tick(float dt)
        {
            // Runs before the active check, so suppression is cleared even while no session
            // exists.
            if (_suppressRestart && !ZInput.GetButton("Use"))
            {
                _suppressRestart = false;
            }
            if (!_active)
            {
                return;
            }
            // Validation happens before time advances, so a cancelled frame never adds progress or
            // completes.
            if (!StillValid())
            {
                Cancel();
                return;
            }

            _elapsed += dt;
            WorkProgressUI.SetProgress(Mathf.Clamp01(_elapsed / _duration));

            // Logs the animator layers once, half a second in, after the pose and arm blend have
            // had time to apply.
            if (!_loggedAnimatorLayers && _elapsed - _resumedElapsed >= 0.5f)
            {
                _loggedAnimatorLayers = true;
                float blendWeight = _player.GetComponent<HarvestArmMotionRig>()?.BlendWeight ?? 0f;
                HarvestDiagnostics.LogAnimatorLayers(_player, _player.IsCrouching(), blendWeight);
            }

            _progressSaveTimer += dt;
            // Progress is written at most once per second and only if it beats the stored value,
            // so resuming never moves a corpse backwards.
            if (_progressSaveTimer >= ProgressSaveInterval)
            {
                _progressSaveTimer = 0f;
                _corpse.SaveWorkProgressIfHigher(Mathf.Clamp01(_elapsed / _duration));
            }

            _effectTimer += dt;
            // The configured interval is floored at 0.1 s so a zero or negative setting cannot
            // fire effects every frame.
            float effectInterval = Mathf.Max(0.1f, ModConfig.HarvestEffectInterval.Value);
            if (_effectTimer >= effectInterval)
            {
                _effectTimer = 0f;
                HarvestEffects.Pulse(_corpse, _knife);
            }

            // Completion is checked last, after the effect pulse for this frame.
            if (_elapsed >= _duration)
            {
                Complete();
            }
        }

        private static bool StillValid()
        {
            if (_corpse == null || _player == null)
            {
                ModLog.Diag("cancel: reason=session-state-null");
                return false;
            }
            string name = _corpse.gameObject.name;
            if (_corpse.Nview == null || !_corpse.Nview.IsValid())
            {
                ModLog.Diag("cancel '" + name + "': reason=corpse-invalid");
                return false;
            }
            if (_player != Player.m_localPlayer || _player.IsDead())
            {
                ModLog.Diag("cancel '" + name + "': reason=player-invalid");
                return false;
            }

            // In hold mode, releasing Use cancels. In toggle mode, the button must first be seen
            // released (arming) before a fresh press counts as a cancel, so the starting press
            // does not end the session.
            if (ModConfig.HoldToWork.Value)
            {
                if (!ZInput.GetButton("Use"))
                {
                    ModLog.Diag("cancel '" + name + "': reason=use-released");
                    return false;
                }
            }
            else if (!_armedForPressCancel)
            {
                if (!ZInput.GetButton("Use"))
                {
                    _armedForPressCancel = true;
                }
            }
            else if (ZInput.GetButtonDown("Use"))
            {
                // Marks the cancelling press so Begin ignores it until Use is released.
                _suppressRestart = true;
                ModLog.Diag("cancel '" + name + "': reason=press-again");
                return false;
            }

            // Action checks start only after 0.3 s of work. The crouch-broken check also sits
            // inside this block, so it never fires when CancelOnAction is off.
            if (ModConfig.CancelOnAction.Value && _elapsed - _resumedElapsed >= ActionCancelGraceSeconds)
            {
                string action = DetectInterruptingAction();
                if (action != null)
                {
                    ModLog.Diag("cancel '" + name + "': reason=action:" + action);
                    return false;
                }
                if (_usedCrouchPose && !HarvestCrouchControl.IsCrouchToggled(_player))
                {
                    ModLog.Diag("cancel '" + name + "': reason=crouch-broken");
                    return false;
                }
            }

            // Distance is measured to the nearest body part, not the root, so a sprawled corpse
            // can be worked from any limb.
            float distance = _corpse.DistanceToNearestPart(_player.transform.position);
            if (distance > ModConfig.MaxWorkDistance.Value)
            {
                ModLog.Diag("cancel '" + name + "': reason=distance " + $"dist={distance:0.00} max={ModConfig.MaxWorkDistance.Value:0.00}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the first interrupting action found, in priority order attack, block, dodge,
        /// jump, move, or null when none applies.
        /// </summary>
        private static string DetectInterruptingAction()
        {
            if (_player.InAttack())
            {
                return "attack";
            }
            if (_player.IsBlocking())
            {
                return "block";
            }
            if (_player.InDodge())
            {
                return "dodge";
            }
            if (ZInput.GetButton("Jump"))
            {
                return "jump";
            }
            // Any nonzero captured move direction counts as movement, however small.
            if (Player_SetControls_CapturePatch.LastMoveDir != Vector3.zero)
            {
                return "move";
            }
            return null;
        }

        private static void Complete()
        {
            // Session fields are copied to locals first because EndSession clears them before the
            // loot steps run.
            CorpseInteraction corpse = _corpse;
            Player player = _player;
            ItemDrop.ItemData knife = _knife;
            bool usedKnife = knife != null;
            float knivesFactor = _knivesFactor;
            bool isJackpot = _isJackpot;
            float jackpotMult = _jackpotMult;
            float sizeMult = _sizeMult;
            float weakKnifeMult = _weakKnifeMult;
            float freshness = corpse.ComputeFreshness();

            HarvestEffects.Pulse(corpse, knife);
            EndSession();

            // Ownership is claimed again before the corpse's stored drop data is rewritten.
            corpse.Nview.ClaimOwnership();
            // The three factors multiply. For example, a 0.5 weak-knife yield, a 2.0 jackpot and
            // 0.8 freshness give 0.8 times the stored amounts.
            ApplyHarvestDrops(corpse, weakKnifeMult * jackpotMult * freshness);
            bool trophyAdded = ApplyTrophyRoll(corpse, usedKnife, knivesFactor);

            // Auto-loot needs a knife and a Knives level of at least the configured value; the
            // skill factor times 100, rounded to undo float error (0.53 * 100 is 52.999996), is
            // used as the level.
            bool autoLoot = usedKnife && ModConfig.AutoLootEnabled.Value &&
                Mathf.RoundToInt(player.GetSkillFactor(Skills.SkillType.Knives) * 100f) >= ModConfig.AutoLootSkillLevel.Value;
            // Snapshots every ItemDrop in the scene before loot spawns, so only drops created
            // afterwards are picked up.
            HashSet<ItemDrop> existingDrops = autoLoot
                ? new HashSet<ItemDrop>(Object.FindObjectsByType<ItemDrop>(FindObjectsSortMode.None))
                : null;

            // Spawning is allowed before SpawnLoot and before the corpse is destroyed, which keeps
            // the DestroyNow patch from adding expiry loot on top of the harvest loot.
            corpse.AllowSpawnNow();
            Vector3 lootPosition = corpse.Ragdoll.GetAverageBodyPosition();
            corpse.Ragdoll.SpawnLoot(lootPosition);

            bool inLiquid = corpse.IsCurrentlyInLiquid();
            bool onShip = player.GetStandingOnShip() != null;
            // The bone pile gets one flag that is true when the corpse is in liquid or the player
            // stands on a ship.
            BonePileSpawner.TrySpawn(corpse, lootPosition, inLiquid | onShip);

            if (ZNetScene.instance != null)
            {
                ZNetScene.instance.Destroy(corpse.gameObject);
            }

            if (autoLoot)
            {
                int looted = 0;
                int leftOnGround = 0;
                foreach (ItemDrop drop in Object.FindObjectsByType<ItemDrop>(FindObjectsSortMode.None))
                {
                    if (drop == null || existingDrops.Contains(drop))
                    {
                        continue;
                    }
                    // Drops the player fails to pick up stay on the ground and are only counted.
                    if (player.Pickup(drop.gameObject, false, false))
                    {
                        looted++;
                    }
                    else
                    {
                        leftOnGround++;
                    }
                }
                ModLog.Diag($"Complete '{corpse.gameObject.name}': auto-loot looted={looted} leftOnGround={leftOnGround}");
            }

            if (usedKnife)
            {
                // Knives XP scales with the corpse size multiplier and is granted only for knife
                // harvests.
                player.RaiseSkill(Skills.SkillType.Knives, ModConfig.KnivesXpPerHarvest.Value * sizeMult);
                ApplyKnifeDurability(knife, player, knivesFactor);
            }

            player.Message(MessageHud.MessageType.TopLeft,
                HarvestText.CompleteMessage(isJackpot, jackpotMult, weakKnifeMult < 1f, weakKnifeMult * 100f));

            float jackpotChance = ModConfig.JackpotMaxChance.Value * knivesFactor;
            ModLog.Diag($"Complete '{corpse.gameObject.name}' knife={usedKnife} jackpotChance={jackpotChance:0.00} " +
                $"jackpot={isJackpot} mult={jackpotMult:0.00} sizeMult={sizeMult:0.00} " +
                $"weakKnifeYield={weakKnifeMult:0.00} freshness={freshness:0.00} trophyAdded={trophyAdded}");
        }

        private static void ApplyKnifeDurability(ItemDrop.ItemData knife, Player player, float knivesFactor)
        {
            // Items that do not use durability, or a wear setting of zero or less, never lose
            // durability.
            if (!knife.m_shared.m_useDurability)
            {
                return;
            }
            float wear = ModConfig.KnifeDurabilityPerHarvest.Value;
            if (wear <= 0f)
            {
                return;
            }
            // The save chance grows with Knives skill. For example, a 0.5 maximum at factor 0.4
            // gives a 0.2 chance that no wear is applied.
            float saveChance = ModConfig.DurabilitySaveMaxChance.Value * knivesFactor;
            if (Random.value < saveChance)
            {
                ModLog.Diag($"knife durability '{knife.m_shared.m_name}': saved (chance={saveChance:0.00})");
                return;
            }
            float before = knife.m_durability;
            // Durability is floored at zero. For example, 3 durability with 5 wear becomes 0.
            knife.m_durability = Mathf.Max(0f, knife.m_durability - wear);
            // Counts as broken only when durability goes from positive to zero, so a knife already
            // at zero never repeats the message.
            bool broke = before > 0f && knife.m_durability <= 0f;
            ModLog.Diag($"knife durability '{knife.m_shared.m_name}': {before:0.0} -> {knife.m_durability:0.0} " +
                $"broke={broke} saved=false (chance={saveChance:0.00})");
            if (broke)
            {
                player.Message(MessageHud.MessageType.TopLeft, HarvestText.KnifeBrokenMessage);
            }
        }

        private static void Cancel()
        {
            // Progress is saved and decay resumed only while the corpse's network view is still
            // valid. EndSession runs either way.
            if (_corpse != null && _corpse.Nview != null && _corpse.Nview.IsValid())
            {
                // A zero duration saves progress as 0 instead of dividing by zero.
                float fraction = _duration > 0f ? Mathf.Clamp01(_elapsed / _duration) : 0f;
                _corpse.SaveWorkProgressIfHigher(fraction);
                _corpse.ResumeDecay();
            }
            EndSession();
        }

        private static void EndSession()
        {
            // Arm motion and pose are undone only when the crouch pose was used. The hand visual
            // and progress bar are always restored.
            if (_player != null && _usedCrouchPose)
            {
                HarvestArmMotionSync.ClearLocalArmMotion(_player);
                StopWorkPose(_player);
            }
            HarvestHandVisual.Restore(_player);
            WorkProgressUI.Hide();
            _active = false;
            _corpse = null;
            _player = null;
            _elapsed = 0f;
            _armedForPressCancel = false;
            _knife = null;
            _usedCrouchPose = false;
            _weStartedCrouch = false;
            _effectTimer = 0f;
            _loggedAnimatorLayers = false;
            _progressSaveTimer = 0f;
        }

        private static void ComputePlan(CorpseInteraction corpse, Player player, out float duration, out ItemDrop.ItemData knife,
            out HarvestKnifeKind knifeKind, out string bareHandReason, out float knivesFactor, out bool isJackpot,
            out float jackpotMult, out float sizeMult, out float weakKnifeMult)
        {
            knife = KnifeUtil.SelectHarvestKnife(player, out knifeKind, out bareHandReason);
            bool hasKnife = knife != null;
            float sharpness = hasKnife ? KnifeUtil.Sharpness(knife) : 0f;
            if (hasKnife)
            {
                // Speed rises linearly from 1 to the configured maximum as sharpness reaches the
                // reference damage, and is capped there. For example, with maximum 2, sharpness 15
                // and reference 30, speed is 1.5, so a 6 s base becomes 4 s.
                float speed = 1f + (ModConfig.KnifeSpeedMaxMultiplier.Value - 1f) * Mathf.Min(sharpness / ModConfig.KnifeReferenceDamage.Value, 1f);
                duration = ModConfig.BaseHarvestTime.Value / speed;
                knivesFactor = player.GetSkillFactor(Skills.SkillType.Knives);
                float jackpotChance = ModConfig.JackpotMaxChance.Value * knivesFactor;
                // Jackpot is rolled once here with chance maximum × skill factor. Its multiplier
                // scales the same way, so maximum 3 at factor 0.5 gives 2.
                isJackpot = Random.value < jackpotChance;
                jackpotMult = isJackpot ? 1f + (ModConfig.JackpotMaxMultiplier.Value - 1f) * knivesFactor : 1f;
            }
            else
            {
                // Bare hands get a longer time, no skill factor and never a jackpot. Sharpness
                // stays 0 for the weak-knife yield below.
                duration = ModConfig.BaseHarvestTime.Value * ModConfig.BareHandTimeMultiplier.Value;
                knivesFactor = 0f;
                isJackpot = false;
                jackpotMult = 1f;
            }
            weakKnifeMult = ToughCreatureTiers.ComputeYieldMultiplier(corpse.RequiredKnifeDamage, sharpness);
            sizeMult = SizeTier.ComputeMultiplier(corpse.BaseHealth);
            // Size scales the duration after the knife or hand time, and the result is floored at
            // 0.25 s.
            duration *= sizeMult;
            duration = Mathf.Max(0.25f, duration);
        }

        private static void ApplyHarvestDrops(CorpseInteraction corpse, float totalMult)
        {
            // A total multiplier of about 1 leaves the drop list untouched.
            if (Mathf.Approximately(totalMult, 1f))
            {
                return;
            }
            ZDO zdo = corpse.Nview.GetZDO();
            if (zdo == null)
            {
                return;
            }
            int trophyHash = corpse.TrophyHash;
            int count = zdo.GetInt(ZDOVars.s_drops, 0);
            for (int i = 0; i < count; i++)
            {
                int hash = zdo.GetInt("drop_hash" + i, 0);
                int amount = zdo.GetInt("drop_amount" + i, 0);
                // Trophy entries are left unscaled, so a multiplier never duplicates or removes a
                // trophy. Empty entries are skipped.
                if (amount > 0 && (trophyHash == 0 || hash != trophyHash))
                {
                    // The scaled amount is rounded by LootMath.StochasticRound. For example, 3 ×
                    // 1.5 passes 4.5.
                    zdo.Set("drop_amount" + i, LootMath.StochasticRound(amount * totalMult));
                }
            }
        }

        private static bool ApplyTrophyRoll(CorpseInteraction corpse, bool usedKnife, float knivesFactor)
        {
            int trophyHash = corpse.TrophyHash;
            if (trophyHash == 0)
            {
                return false;
            }
            ZDO zdo = corpse.Nview.GetZDO();
            if (zdo == null)
            {
                return false;
            }
            // A trophy already in the drop list from death is never rolled again.
            bool alreadyDropped = TrophyAlreadyDropped(zdo, trophyHash);
            bool added = false;
            if (alreadyDropped)
            {
                ModLog.Diag("trophy '" + corpse.gameObject.name + "': already dropped at death, no re-roll");
            }
            else if (usedKnife)
            {
                float baseChance = corpse.TrophyBaseChance;
                // The target chance is base × a skill-scaled multiplier, capped at 1. Dividing the
                // gap by 1 − base turns it into a chance for cases the base roll missed. For
                // example, base 0.1 and target 0.3 give extra 0.2/0.9 ≈ 0.222, and 0.1 + 0.9 ×
                // 0.222 = 0.3. The remainder is floored so a base of 1 cannot divide by zero.
                float targetChance = Mathf.Min(1f, baseChance * (1f + (ModConfig.TrophyChanceMaxMultiplier.Value - 1f) * knivesFactor));
                float remaining = Mathf.Max(0.0001f, 1f - baseChance);
                float extraChance = Mathf.Clamp01((targetChance - baseChance) / remaining);
                bool won = Random.value < extraChance;
                ModLog.Diag($"trophy '{corpse.gameObject.name}': base={baseChance:0.000} target={targetChance:0.000} " +
                    $"extraChance={extraChance:0.000} won={won}");
                if (won)
                {
                    int index = zdo.GetInt(ZDOVars.s_drops, 0);
                    // The trophy is appended as a new entry: the count goes up by one, and hash
                    // and amount 1 are written at the old count as the index.
                    zdo.Set(ZDOVars.s_drops, index + 1, false);
                    zdo.Set("drop_hash" + index, trophyHash);
                    zdo.Set("drop_amount" + index, 1);
                    added = true;
                }
            }
            // The cap runs on every path that reaches this point, whether a trophy was added or
            // not.
            CorpseInteraction.CapTrophyTotal(zdo, trophyHash);
            return added;
        }

        private static bool TrophyAlreadyDropped(ZDO zdo, int trophyHash)
        {
            int count = zdo.GetInt(ZDOVars.s_drops, 0);
            for (int i = 0; i < count; i++)
            {
                // Only an entry with the trophy hash and a positive amount counts as dropped.
                if (zdo.GetInt("drop_hash" + i, 0) == trophyHash && zdo.GetInt("drop_amount" + i, 0) > 0)
                {
                    return true;
                }
            }
            return false;
        }

        private static HarvestPose DecideAndStartPose(Player player, out bool wasAlreadyCrouching)
        {
            wasAlreadyCrouching = false;
            // Checks run in priority order, and the first match returns a no-pose reason while
            // leaving wasAlreadyCrouching false.
            if (player.IsSwimming())
            {
                return HarvestPose.NoneSwimming;
            }
            if (player.GetStandingOnShip() != null)
            {
                return HarvestPose.NoneShip;
            }
            if (player.InLiquid())
            {
                return HarvestPose.NoneInLiquid;
            }
            if (player.IsAttached() || player.IsRiding())
            {
                return HarvestPose.NoneAttached;
            }
            if (HarvestCrouchControl.WouldImmediatelyClear(player))
            {
                return HarvestPose.NoneCrouchBlocked;
            }
            // An existing crouch is recorded and kept; crouch is only toggled on when it was off.
            wasAlreadyCrouching = HarvestCrouchControl.IsCrouchToggled(player);
            if (!wasAlreadyCrouching)
            {
                HarvestCrouchControl.SetCrouchToggled(player, true);
            }
            return HarvestPose.Crouch;
        }

        private static void StopWorkPose(Player player)
        {
            if (!_weStartedCrouch)
            {
                return;
            }
            // Crouch is cleared only when this session started it and it is still on.
            if (HarvestCrouchControl.IsCrouchToggled(player))
            {
                HarvestCrouchControl.SetCrouchToggled(player, false);
            }
        }
    }
}
