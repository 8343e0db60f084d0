// Jobs 3 and 6: corpses are classified, hovered, tinted, hold their loot and rot.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace CorpseHarvest.Tests
{
    /// <summary>
    /// Every class in the "world" collection shares one WorldFixture and xUnit runs them one at a
    /// time, so each constructor resets the shared world before its test.
    /// </summary>
    [Collection("world")]
    public sealed class CorpseTests
    {
        /// <summary>
        /// The expected tint in the text form of Unity's Color. After an unparseable Highlight
        /// Color the test expects 0.820 and 0.300 instead, so this value is not what a bad setting
        /// falls back to.
        /// </summary>
        private const string Gold = "RGBA(1.000, 0.824, 0.302, 1.000)";
        private readonly WorldFixture _w;

        public CorpseTests(WorldFixture w)
        {
            _w = w;
            // Reset runs before every test because the fixture and its settings outlive each test
            // instance.
            _w.Reset();
        }

        [Fact]
        public void HarvestableCorpseShowsHoverTextAndIsTintedWhileAimedAt()
        {
            // Run executes the console-style commands in order and returns their combined output.
            // "look" prints what the player's hover currently shows.
            string look = _w.Run("kill Boar", "aim Boar", "look");

            Assert.Contains("name: Boar", look);
            Assert.Contains("text: [E] Harvest", look);
            Assert.Contains("text: Freshness 100%", look);
            Assert.Contains("tint: Hips _Color=" + Gold, look);
            Assert.Contains("Head _EmissionColor=" + Gold, look);
            // Only the first colour property of each renderer's own material is overridden.
            var block = new MaterialPropertyBlock();
            _w.Corpse("Boar").Ragdoll.transform.Find("Head").GetComponent<Renderer>().GetPropertyBlock(block);
            // Head's own block must hold no _Color even though its _EmissionColor was tinted,
            // because only the first colour property its material has is overridden.
            Assert.Equal(default, block.GetColor("_Color"));

            Assert.Contains("tint: none", _w.Run("set Highlight / Highlight Enabled = false", "look"));
            // The corpse is aimed away from and back at so the tint is applied again with the
            // fallback colour taken from the unparseable setting.
            Assert.Contains("_Color=RGBA(1.000, 0.820, 0.300, 1.000)", _w.Run("set Highlight / Highlight Enabled = true",
                "set Highlight / Highlight Color = nonsense", "aim none", "aim Boar", "look"));

            // One more frame: the plug-in may update before the player's hover does.
            _w.Run("aim none", "wait 0.1");
            // Removing the tint must leave no property block on any renderer, not just blocks with
            // the colours reset.
            Assert.All(_w.Corpse("Boar").GetComponentsInChildren<Renderer>(), r => Assert.False(r.HasPropertyBlock()));
        }

        [Fact]
        public void DeathInfoProxiesAndSettlingFollowTheCreature()
        {
            // The one-second wait gives the ragdoll time to settle, after which every body is
            // expected to be kinematic.
            _w.Run("kill Boar 2", "wait 1");
            CorpseInteraction boar = _w.Corpse("Boar");
            Assert.Equal(10f, boar.BaseHealth);
            Assert.Equal("TrophyBoar".GetStableHashCode(), boar.TrophyHash);
            // Compared to three decimal places, because the chance is a float.
            Assert.Equal(0.2f, boar.TrophyBaseChance, 3);
            Assert.Equal(new[] { "vfx_blood_hit".GetStableHashCode() }, boar.HitEffectHashes());
            Assert.Equal(2, boar.GetComponentsInChildren<CorpseInteractionProxy>().Length);
            Assert.All(boar.Ragdoll.m_bodies, b => Assert.True(b.isKinematic));

            // The troll's chest collider cannot be copied, so a body-centre sphere covers the corpse too.
            _w.Run("set Harvesting / Creature Health Overrides = Troll:900, Boar:x", "kill Troll");
            CorpseInteraction troll = _w.Corpse("Troll");
            Assert.Equal(900f, troll.BaseHealth);
            Assert.Equal(40f, troll.RequiredKnifeDamage);
            Assert.Equal(4, troll.GetComponentsInChildren<CorpseInteractionProxy>().Length);
            // Exactly one fallback sphere is expected, among the four proxies counted above.
            Assert.Single(troll.GetComponentsInChildren<SphereCollider>(), c => c.name == "CorpseHarvestInteract_Fallback");
        }

        [Fact]
        public void HoverWarnsOfAWeakKnifeOrBareHandsByTier()
        {
            // The tiers follow the knife's damage against the 24 required: 0 of 24 with bare hands
            // gives 25%, and the flint knife's 16 of 24 gives 67% (16 / 24 ≈ 0.667). The copper
            // knife shows no warning at all.
            Assert.Contains("text: Bare hands (damage 0/24): 25% yield", _w.Run("kill Troll", "aim Troll", "look"));
            Assert.Contains("text: Weak knife (damage 16/24): 67% yield", _w.Run("give KnifeFlint", "tag KnifeFlint", "look"));
            Assert.DoesNotContain("yield", _w.Run("give KnifeCopper", "tag KnifeCopper", "look"));
            Assert.Contains("text: [E] Harvest (hold)", _w.Run("set Interaction / Hold To Work = true", "look"));
        }

        [Fact]
        public void BossesCorpsesWithoutDropsAndListedCreaturesAreExcluded()
        {
            // The list has an empty entry and lower-case names, yet Troll is still excluded, so
            // matching ignores case and blank entries. Eikthyr is excluded without being listed.
            _w.Run("set Classification / Excluded Creatures = boar, , troll", "kill Eikthyr", "kill Troll");
            Assert.Equal(CorpseState.Excluded, _w.Corpse("Eikthyr").State);
            Assert.Equal(CorpseState.Excluded, _w.Corpse("Troll").State);
            Assert.Contains("nothing to aim at", _w.Run("aim Troll"));

            // An excluded corpse spawns its loot the vanilla way, when the ragdoll despawns.
            Assert.Contains("nearby: TrollHide", _w.Run("wait 10", "look"));
            Assert.Null(_w.Corpse("Troll"));

            _w.Run("set Classification / Excluded Creatures = Troll", "kill Boar");
            Assert.Equal(CorpseState.Harvestable, _w.Corpse("Boar").State);

            // A ragdoll set up by hand with null and 1 carries no drops, so it must classify as
            // excluded.
            GameObject bare = Object.Instantiate(_w.Host.World.Prefab("Boar_ragdoll"), new Vector3(0f, 0f, -3f), Quaternion.identity);
            bare.GetComponent<Ragdoll>().Setup(null, 1);
            Assert.Equal(CorpseState.Excluded, bare.GetComponent<CorpseInteraction>().State);
        }

        [Fact]
        public void HarvestableCorpseHoldsItsLootUntilSpawningIsAllowed()
        {
            _w.Run("kill Boar");
            CorpseInteraction corpse = _w.Corpse("Boar");
            // The number of drop entries recorded on the corpse's ZDO, used to prove that a
            // blocked spawn leaves the stored loot untouched.
            int drops = corpse.Nview.GetZDO().GetInt(ZDOVars.s_drops);

            // While spawning is held, a direct SpawnLoot call must put nothing on the ground and
            // keep the drop count.
            corpse.Ragdoll.SpawnLoot(corpse.transform.position);
            Assert.Empty(_w.GroundItems());
            Assert.Equal(drops, corpse.Nview.GetZDO().GetInt(ZDOVars.s_drops));

            // Once AllowSpawnNow is called, the same SpawnLoot call goes through.
            corpse.AllowSpawnNow();
            corpse.Ragdoll.SpawnLoot(corpse.transform.position);
            Assert.NotEmpty(_w.GroundItems());
        }

        [Fact]
        public void UnharvestedCorpseRotsIntoPartOfItsLootWithOneTrophyAtMost()
        {
            // With a 20-second lifetime, waiting 25 seconds lets the corpse expire without any
            // harvest.
            _w.Run("set Interaction / Corpse Lifetime = 20", "kill Troll 2");
            var stash = _w.Stash(_w.Corpse("Troll"));
            Assert.Equal(2, stash["TrophyFrostTroll"]);

            _w.Run("wait 25");

            Assert.Null(_w.Corpse("Troll"));
            var ground = _w.GroundItems();
            // The stash holds two frost troll trophies, but the rotted loot keeps one at most.
            Assert.Equal(1, ground.GetValueOrDefault("TrophyFrostTroll"));
            int hide = ground.GetValueOrDefault("TrollHide");
            // About half the hides survive, and either rounding is accepted: 5 stashed hides allow
            // 2 (5 / 2) or 3 ((5 + 1) / 2).
            Assert.InRange(hide, stash["TrollHide"] / 2, (stash["TrollHide"] + 1) / 2);
        }

        [Fact]
        public void CorpseRotsIntoNothingAtExpiryFractionZero()
        {
            // An Expiry Loot Fraction of 0 leaves nothing behind once the 5-second lifetime has
            // passed during the 8-second wait.
            _w.Run("set Interaction / Corpse Lifetime = 5", "set Interaction / Expiry Loot Fraction = 0", "kill Boar", "wait 8");

            Assert.Null(_w.Corpse("Boar"));
            Assert.Empty(_w.GroundItems());
        }

        [Fact]
        public void CorpseAlreadyExpiredWhenLoadedDecaysAtOnce()
        {
            _w.Run("kill Boar");
            ZDO saved = _w.Corpse("Boar").Nview.GetZDO();
            // A second ZDO is built by hand with the keys the plug-in stores, standing in for a
            // corpse that was saved earlier and is now loaded.
            ZDO old = ZDOMan.instance.CreateNewZDO(new Vector3(0f, 0f, -3f), saved.GetPrefab());
            foreach (string key in new[] { "ch_ready", "ch_hasdrop" }) old.Set(key, true);
            old.Set("ch_monstername", "Boar");
            // The network clock jumps 5000 seconds ahead, and the death time is set 4000 seconds
            // before the new time, which is past the default lifetime.
            ZNet.instance.SetNetTime(ZNet.instance.GetTimeSeconds() + 5000.0);
            old.Set("ch_deathtime", (long)ZNet.instance.GetTimeSeconds() - 4000L);
            // One drop entry of 4 scraps, in the same drops, drop_hash and drop_amount layout the
            // game uses.
            old.Set(ZDOVars.s_drops, 1);
            old.Set("drop_hash0", "LeatherScraps".GetStableHashCode());
            old.Set("drop_amount0", 4);

            GameObject loaded = ZNetScene.instance.CreateObject(old);
            _w.Run("wait 0.2");

            // Unity's == is used because a destroyed object is not a C# null, so Assert.Null would
            // not catch it.
            Assert.True(loaded == null);
            // Half of the 4 scraps remain, matching the halving seen in the rot test.
            Assert.Equal(2, _w.GroundItems().GetValueOrDefault("LeatherScraps"));
        }
    }
}
