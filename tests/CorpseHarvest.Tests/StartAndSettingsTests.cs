// Jobs 1 and 2: the plug-in starts from the example and its settings behave.
using System.Linq;
using HarmonyLib;
using Xunit;

namespace CorpseHarvest.Tests
{
    /// <summary>
    /// Uses the shared "world" fixture, one test at a time.
    /// </summary>
    [Collection("world")]
    public sealed class StartAndSettingsTests
    {
        private readonly WorldFixture _w;

        public StartAndSettingsTests(WorldFixture w)
        {
            _w = w;
            _w.Reset();
        }

        /// <summary>
        /// Counts every patched method that has the plug-in's Harmony id among its patch owners.
        /// </summary>
        private static int OwnPatchedMethods()
            => Harmony.GetAllPatchedMethods().Count(m => Harmony.GetPatchInfo(m).Owners.Contains(Plugin.PluginGUID));

        [Fact]
        public void PluginLoadsAndQuitRemovesItsPatches()
        {
            Assert.Contains("CorpseHarvest v1.3.0 loaded.", _w.StartLog);
            Assert.Contains("total patched methods: 12", _w.StartLog);
            Assert.NotNull(_w.Host.Plugin.GetComponent<WorkProgressUI>());
            Assert.NotNull(BonePileFactory.ClonedPrefab);
            Assert.Equal(12, OwnPatchedMethods());

            // Quitting must remove every patch. LoadPlugin then patches again, so later tests in
            // the shared fixture still run with the plug-in active.
            string quit = _w.Run("quit");

            Assert.Contains("patched methods left: 0", quit);
            Assert.Equal(0, OwnPatchedMethods());
            _w.Host.LoadPlugin();
            Assert.Equal(12, OwnPatchedMethods());
        }

        [Fact]
        public void LegacyFileIsMigratedAndItsOldBonePileDefaultUpgraded()
        {
            // The fixture starts from a legacy config file, and its Base Harvest Time of 9 must
            // carry over into the new file.
            Assert.Contains("migrated settings from legacy 'DALSAVEX.CorpseHarvest.cfg'", _w.StartLog);
            Assert.Equal(9f, _w.StartBaseHarvestTime);
            Assert.Contains("Base Harvest Time = 9", _w.StartConfigText);
            // The legacy file's old bone-pile default is replaced by the current Blob list.
            Assert.DoesNotContain(WorldFixture.LegacyBonePileDefault, _w.StartConfigText);
            Assert.Contains("Bone Pile Excluded Creatures = Blob, BlobElite, BlobTar, BlobFrost", _w.StartConfigText);
        }

        [Fact]
        public void CustomisedBonePileListIsLeftAlone()
        {
            _w.Run("set Bone Pile / Bone Pile Excluded Creatures = Blob, Troll");
            // Binding again re-reads the config, and a list the user has changed is kept as it is.
            ModConfig.Bind(_w.Host.Plugin.Config);
            Assert.Equal("Blob, Troll", ModConfig.BonePileExcludedCreatures.Value);
        }

        [Fact]
        public void ConfigNamesAreKoreanWhileTheGameIsKorean()
        {
            try
            {
                // Korean section and key names carry the English name in parentheses; the finally
                // block switches back to English for later tests.
                string korean = _w.Run("lang Korean", "config");
                Assert.Contains("[상호작용 (Interaction)] 최대 작업 거리 (Max Work Distance) = 5", korean);
                Assert.Contains("[자동 습득 (Auto Loot)] 채집물 인벤토리로 (Pickables To Inventory) = true", korean);

                string english = _w.Run("lang English", "config");
                Assert.Contains("[Interaction] Max Work Distance = 5", english);
            }
            finally
            {
                _w.Run("lang English");
            }
        }
    }
}
