// Jobs 7 and 8: the harvest knife is tagged, and harvested corpses leave bone piles.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CorpseHarvest.Tests
{
    /// <summary>
    /// Runs inside the shared "world" fixture, one test at a time.
    /// </summary>
    [Collection("world")]
    public sealed class KnifeAndPileTests
    {
        private readonly WorldFixture _w;

        public KnifeAndPileTests(WorldFixture w)
        {
            _w = w;
            _w.Reset();
        }

        /// <summary>
        /// First throws if no item with that drop prefab is held.
        /// </summary>
        private ItemDrop.ItemData Item(string name)
            => _w.Player.GetInventory().GetAllItems().First(i => i.m_dropPrefab.name == name);

        [Fact]
        public void TaggingMarksOneKnifeWithTooltipAndBadges()
        {
            // Given in this order, the flint knife lands in slot (0,0) and the copper knife in
            // (1,0), which the badge checks rely on.
            _w.Run("give KnifeFlint", "give KnifeCopper", "give RawMeat 3");

            Assert.Contains("[message] Harvest knife set: Flint knife", _w.Run("tag KnifeFlint"));
            string inventory = _w.Run("inventory");
            Assert.Contains("grid badges: (0,0)", inventory);
            Assert.Contains("hotbar badges: 1", inventory);
            // The badge is a child named CorpseHarvest_KnifeBadge on the first hotbar slot and
            // uses the Knives skill icon.
            Image badge = Object.FindFirstObjectByType<HotkeyBar>().transform.GetChild(0).Find("CorpseHarvest_KnifeBadge").GetComponent<Image>();
            Assert.Equal("KnivesIcon", badge.sprite.name);
            Assert.EndsWith("Harvest knife", _w.Run("tooltip KnifeFlint").TrimEnd());
            Assert.Same(Item("KnifeFlint"), KnifeUtil.SelectHarvestKnife(_w.Player, out _, out _));

            // Tagging a second knife moves the tag, so only one knife is tagged at a time.
            Assert.Contains("Harvest knife set: Copper knife", _w.Run("tag KnifeCopper"));
            Assert.False(HarvestKnifeTag.IsTagged(Item("KnifeFlint")));
            Assert.Contains("grid badges: (1,0)", _w.Run("inventory"));

            // Tagging the already-tagged knife again clears the tag.
            Assert.Contains("[message] Harvest knife cleared", _w.Run("tag KnifeCopper"));
            inventory = _w.Run("inventory");
            // Carriage returns are stripped so an empty badge list matches with either line
            // ending.
            Assert.Contains("grid badges: \n", inventory.Replace("\r", ""));
            Assert.Contains("hotbar badges: \n", inventory.Replace("\r", ""));

            // Tagging a non-knife shows no message and tags nothing.
            Assert.DoesNotContain("[message]", _w.Run("tag RawMeat"));
            Assert.Null(HarvestKnifeTag.FindTagged(_w.Player.GetInventory()));
        }

        [Fact]
        public void LegacyTagReadsAsTaggedAndAToggleClearsIt()
        {
            _w.Run("give KnifeFlint");
            Item("KnifeFlint").m_customData["DALSAVEX.CorpseHarvest.HarvestKnife"] = "1";
            // An item holding only the legacy key counts as tagged and is picked for the harvest.
            Assert.Contains("Harvesting with a knife", _w.Run("kill Boar", "aim Boar", "use", "look"));

            // The first use cancels the session, and the tag toggle then clears the tag, legacy
            // key included, leaving no custom data.
            _w.Run("use", "tag KnifeFlint");
            Assert.Empty(Item("KnifeFlint").m_customData);
        }

        /// <summary>
        /// SingleOrDefault throws if more than one pile exists, so each test expects one pile at
        /// most.
        /// </summary>
        private static BonePile Pile() => Object.FindObjectsByType<BonePile>(FindObjectsSortMode.None).SingleOrDefault();

        [Fact]
        public void BoarLeavesAnimalBonesThatGiveFragments()
        {
            _w.Run("kill Boar", "aim Boar", "use", "wait 7");
            BonePile pile = Pile();
            // A boar leaves the beast variant of the pile, which carries the marker component.
            Assert.NotNull(pile.GetComponent<BeastBonePileMarker>());

            string look = _w.Run("aim CorpseHarvest_BeastBonePile", "look");
            Assert.Contains("name: Animal bones", look);

            _w.Run("use", "wait 0.2");
            // Using the pile gives one bone fragment and removes the pile.
            Assert.Equal(1, _w.Inventory()["BoneFragments"]);
            Assert.Null(Pile());
        }

        [Fact]
        public void TrollLeavesALargerHumanPileAndBlobNone()
        {
            // The boar pile's scale is recorded as a baseline before the reset.
            _w.Run("give KnifeCopper", "tag KnifeCopper", "kill Boar", "aim Boar", "use", "wait 7");
            float boarScale = Pile().transform.localScale.x;
            _w.Reset();

            _w.Run("kill Troll", "aim Troll", "use", "wait 30");
            BonePile pile = Pile();
            Assert.Null(pile.GetComponent<BeastBonePileMarker>());
            // A troll leaves the cloned human pile, which has no beast marker.
            Assert.Equal(BonePileFactory.ClonedPrefabName, Utils.GetPrefabName(pile.gameObject));
            Assert.True(pile.transform.localScale.x > boarScale);
            // sqrt(600 / 200) × 2 (Large Creature Size, at 3× the reference) × 1 (Small Creature Size) ≈ 3.46.
            Assert.Equal(3.46f, pile.transform.localScale.x, 2);
            // The pile may lean at most 20 degrees from upright.
            Assert.True(Vector3.Angle(Vector3.up, pile.transform.up) <= 20f);
            _w.Reset();

            _w.Run("kill Blob", "aim Blob", "use", "wait 30");
            Assert.Null(_w.Corpse("Blob"));
            // Blob is on the default Bone Pile Excluded Creatures list, so its harvest leaves no
            // pile.
            Assert.Null(Pile());
        }

        [Fact]
        public void PilesAreSkippedInLiquidDecorativeAtZeroFragmentsAndDespawn()
        {
            // Raising the water level to 5 puts the corpse below water, and the finally block
            // restores -30 so later tests get dry ground.
            ZoneSystem.instance.m_waterLevel = 5f;
            try
            {
                _w.Run("kill Boar", "aim Boar", "use", "wait 7");
                Assert.Null(Pile());
            }
            finally
            {
                ZoneSystem.instance.m_waterLevel = -30f;
            }

            // With 0 fragments, using the pile gives nothing and leaves it in place; the 10-second
            // lifetime then removes it.
            _w.Run("set Bone Pile / Bone Pile Bone Fragments = 0", "set Bone Pile / Bone Pile Lifetime = 10",
                "kill Boar", "aim Boar", "use", "wait 7", "aim CorpseHarvest_BeastBonePile", "use", "wait 0.2");
            Assert.NotNull(Pile());
            Assert.False(_w.Inventory().ContainsKey("BoneFragments"));

            _w.Run("wait 10");
            Assert.Null(Pile());
        }
    }
}
