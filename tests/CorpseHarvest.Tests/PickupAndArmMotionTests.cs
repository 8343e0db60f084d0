// Jobs 9 and 10: pickups go into the inventory, and the arm-motion overlay follows the ZDO flag.
using System.Reflection;
using UnityEngine;
using Xunit;

namespace CorpseHarvest.Tests
{
    /// <summary>
    /// Uses the shared "world" fixture, one test at a time.
    /// </summary>
    [Collection("world")]
    public sealed class PickupAndArmMotionTests
    {
        private readonly WorldFixture _w;

        public PickupAndArmMotionTests(WorldFixture w)
        {
            _w = w;
            _w.Reset();
        }

        [Fact]
        public void PickedLootGoesIntoTheInventory()
        {
            // The bush yields three raspberries and the flint pickable one flint, all into the
            // inventory.
            _w.Run("spawn RaspberryBush", "aim RaspberryBush", "use", "spawn Pickable_Flint", "aim Pickable_Flint", "use", "wait 0.2");

            Assert.Equal(3, _w.Inventory()["Raspberry"]);
            Assert.Equal(1, _w.Inventory()["Flint"]);
            Assert.Empty(_w.GroundItems());
        }

        [Fact]
        public void WhatDoesNotFitBySpaceOrWeightDropsWhereItWasPicked()
        {
            // 299.5 of 300 carry weight: one of the three raspberries (0.25 each) does not fit.
            _w.Run("give TrollHide 149", "give Flint 1", "give RawMeat 1", "spawn RaspberryBush", "aim RaspberryBush", "use", "wait 0.2");
            Assert.Equal(2, _w.Inventory()["Raspberry"]);
            Assert.Equal(1, _w.GroundItems()["Raspberry"]);

            _w.Reset();
            // 1600 flint leaves no room, so all three raspberries stay on the ground.
            _w.Run("give Flint 1600", "spawn RaspberryBush", "aim RaspberryBush", "use", "wait 0.2");
            Assert.False(_w.Inventory().ContainsKey("Raspberry"));
            Assert.Equal(3, _w.GroundItems()["Raspberry"]);

            // A delivery that arrives while the picker is dead (no local player) drops all of it.
            _w.Reset();
            _w.Run("spawn RaspberryBush");
            // With the local player cleared the delivery has no one to receive it. The finally
            // block restores the player so the fixture stays usable.
            Player.m_localPlayer = null;
            try
            {
                // Interact is called directly with the fixture's player while no local player is
                // set.
                Object.FindObjectsByType<Pickable>(FindObjectsSortMode.None)[0].Interact(_w.Player, false, false);
            }
            finally
            {
                _w.Player.SetLocalPlayer();
            }
            Assert.Equal(3, _w.GroundItems()["Raspberry"]);
        }

        [Fact]
        public void ExcludedSourcesAndTheSwitchOffKeepTheGroundDrop()
        {
            // The lower-case exclusion matches RaspberryBush only; the flint pickable still goes
            // to the inventory.
            _w.Run("set Auto Loot / Pickables To Inventory Excluded = raspberrybush", "spawn RaspberryBush", "aim RaspberryBush", "use",
                "spawn Pickable_Flint", "aim Pickable_Flint", "use", "wait 0.2");
            Assert.Equal(3, _w.GroundItems()["Raspberry"]);
            Assert.Equal(1, _w.Inventory()["Flint"]);

            _w.Reset();
            // With the master switch off even unlisted pickables drop to the ground.
            _w.Run("set Auto Loot / Pickables To Inventory = false", "spawn Pickable_Flint", "aim Pickable_Flint", "use", "wait 0.2");
            Assert.Equal(1, _w.GroundItems()["Flint"]);
            Assert.Empty(_w.Inventory());
        }

        /// <summary>
        /// Read fresh on each access, because the ZDO holds the flags the rig follows.
        /// </summary>
        private ZDO PlayerZdo => _w.Player.GetComponent<ZNetView>().GetZDO();

        [Fact]
        public void CrouchingHarvestDrivesTheArmRigThroughThePlayersZdo()
        {
            _w.Run("set Interaction / Harvest Hand Motion Speed = 1.5", "kill Boar", "aim Boar", "use", "wait 1");

            // The kind is stored as an int under ch_armmotion and the speed as a float under
            // ch_armspeed.
            Assert.Equal((int)HarvestHandMotionKind.Workbench, PlayerZdo.GetInt("ch_armmotion"));
            Assert.Equal(1.5f, PlayerZdo.GetFloat("ch_armspeed"));
            HarvestArmMotionRig rig = _w.Player.GetComponent<HarvestArmMotionRig>();
            Assert.Equal(HarvestHandMotionKind.Workbench, rig.CurrentKind);
            // After a second the overlay is fully blended in.
            Assert.Equal(1f, rig.BlendWeight);

            _w.Run("wait 6");
            // Completing the harvest resets the flag to 0, which the rig reads as None, and the
            // blend drops to 0.
            Assert.Equal(0, PlayerZdo.GetInt("ch_armmotion"));
            Assert.Equal(HarvestHandMotionKind.None, rig.CurrentKind);
            Assert.Equal(0f, rig.BlendWeight);

            // With Harvest Hand Motion set to None a new harvest never drives the rig.
            _w.Run("set Interaction / Harvest Hand Motion = None", "kill Boar", "aim Boar", "use", "wait 1");
            Assert.Equal(HarvestHandMotionKind.None, rig.CurrentKind);
        }

        [Fact]
        public void StaleFlagIsClearedOnWorldJoinAndARigFailureTurnsArmMotionOff()
        {
            // Simulates a flag left on the ZDO from an earlier session, which joining the world
            // must clear.
            PlayerZdo.Set("ch_armmotion", (int)HarvestHandMotionKind.Forge);
            HarvestArmMotionSync.ClearStaleFlagOnWorldJoin(_w.Player);
            Assert.Equal(0, PlayerZdo.GetInt("ch_armmotion"));

            // The private static flag is read and reset through reflection. Each finally block
            // sets it back to false so later tests start with arm motion enabled.
            FieldInfo failed = typeof(HarvestArmMotionSync).GetField("_globallyFailed", BindingFlags.NonPublic | BindingFlags.Static);
            // Another player's unusable animator fails its rig, and the already-active local rig stops.
            _w.Run("kill Boar", "aim Boar", "use", "wait 1");
            // A minimal second player whose Animator has no usable avatar. Setting its flag makes
            // the sync try to build a rig for it and fail.
            var other = new GameObject("OtherPlayer");
            other.AddComponent<ZNetView>();
            other.AddComponent<Player>();
            new GameObject("Visual").AddComponent<Animator>().transform.SetParent(other.transform, false);
            other.GetComponent<ZNetView>().GetZDO().Set("ch_armmotion", (int)HarvestHandMotionKind.Workbench);
            try
            {
                _w.Run("wait 0.2");
                // One failure turns arm motion off for everyone, so the local rig that was already
                // running stops too.
                Assert.True((bool)failed.GetValue(null));
                Assert.Equal(HarvestHandMotionKind.None, _w.Player.GetComponent<HarvestArmMotionRig>().CurrentKind);
            }
            finally
            {
                Object.Destroy(other);
                failed.SetValue(null, false);
            }
            _w.Reset();

            Animator animator = _w.Player.GetComponentInChildren<Animator>();
            Avatar human = animator.avatar;
            HarvestArmMotionRig oldRig = _w.Player.GetComponent<HarvestArmMotionRig>();
            // The existing rig is removed so a new one must be built against the generic avatar.
            if (oldRig != null) Object.Destroy(oldRig);
            animator.avatar = AvatarBuilder.BuildGenericAvatar(animator.gameObject, "");
            try
            {
                _w.Run("kill Boar", "aim Boar", "use", "wait 1");
                Assert.True((bool)failed.GetValue(null));
                // Rig creation fails and no rig is added, yet the harvest itself keeps running.
                Assert.Null(_w.Player.GetComponent<HarvestArmMotionRig>());
                Assert.True(CorpseWorkSession.Active);
            }
            finally
            {
                // The humanoid avatar is put back for later tests.
                animator.avatar = human;
                failed.SetValue(null, false);
            }
        }
    }
}
