// Jobs 11 and 12: Korean text throughout, and the diagnostics behind Enable Logs.
using HarmonyLib;
using Xunit;

namespace CorpseHarvest.Tests
{
    /// <summary>
    /// Uses the shared "world" fixture, one test at a time.
    /// </summary>
    [Collection("world")]
    public sealed class TextAndDiagnosticsTests
    {
        private readonly WorldFixture _w;

        public TextAndDiagnosticsTests(WorldFixture w)
        {
            _w = w;
            _w.Reset();
        }

        [Fact]
        public void EveryPlayerFacingLineIsKoreanWhileTheGameIsKorean()
        {
            try
            {
                // One Korean run walks through tagging, the tooltip, hover, progress, completion,
                // the bone pile and untagging, so every message is checked at once.
                string output = _w.Run("lang Korean", "give KnifeFlint", "tag KnifeFlint", "tooltip KnifeFlint",
                    "kill Boar", "aim Boar", "look", "use", "look", "wait 3", "aim CorpseHarvest_BeastBonePile", "look", "tag KnifeFlint");

                Assert.Contains("[message] 해체용 칼로 지정: 부싯돌 칼", output);
                // The tooltip line is matched with the newline in front of it.
                Assert.Contains("\n해체용 칼", output);
                Assert.Contains("name: 멧돼지", output);
                Assert.Contains("text: [E] 해체", output);
                Assert.Contains("text: 신선도 100%", output);
                Assert.Contains("칼로 해체 중 (부싯돌 칼)", output);
                Assert.Contains("[message] 해체 완료", output);
                Assert.Contains("name: 짐승 뼈", output);
                Assert.Contains("[message] 해체용 칼 지정 해제", output);
                // Switching back to English restores the English hover text at once.
                Assert.Contains("text: Bare hands", _w.Run("lang English", "kill Troll", "aim Troll", "look"));
            }
            finally
            {
                _w.Run("lang English");
            }
        }

        [Fact]
        public void StartPrintsEachDiagnosticOnceWithLogsOn()
        {
            string log = _w.StartLog;
            Assert.Contains("[diag] patched: Ragdoll.SpawnLoot", log);
            Assert.Contains("[diag] total patched methods: 12", log);
            Assert.Contains("[diag] player max interact distance (runtime) = 5.00", log);
            Assert.Contains("[diag] MonsterHealthTable: 3 creature prefab(s)", log);
            // The table uses fixed-width columns, so the spacing is part of what is matched.
            Assert.Contains("[diag]   Troll                        baseHealth=   600 sizeMult=2.06 requiredDamage=   24", log);
            Assert.Contains("[diag] HarvestDiagnostics: [world-join] humanoid=True cauldronClip=True workbenchClip=True", log);
            // The first and last index are equal only if the table was printed a single time.
            Assert.Equal(log.IndexOf("MonsterHealthTable:"), log.LastIndexOf("MonsterHealthTable:"));
        }

        [Fact]
        public void LogsOffPrintOnlyErrors()
        {
            // Logs are off in this test, and a full harvest must print no diagnostic line.
            string harvest = _w.Run("kill Boar", "aim Boar", "use", "wait 7");
            Assert.DoesNotContain("[diag]", harvest);

            // The item is added straight to the item list, skipping the inventory's own add path,
            // so it has no drop prefab.
            var item = new ItemDrop.ItemData { m_shared = new ItemDrop.ItemData.SharedData { m_name = "$item_lost" } };
            _w.Player.GetInventory().GetAllItems().Add(item);
            string first = _w.Run("spawn Pickable_Flint", "aim Pickable_Flint", "use", "wait 0.2");
            Assert.Contains("[Error  :CorpseHarvest] PickableToInventory: inventory item '$item_lost' (x1) has no m_dropPrefab", first);
            // A second pickup with the same bad item logs nothing more, so the error is reported
            // once.
            Assert.DoesNotContain("has no m_dropPrefab", _w.Run("spawn Pickable_Flint", "aim Pickable_Flint", "use", "wait 0.2"));
        }

        [Fact]
        public void OtherModsPickablePatchesAreListed()
        {
            // Patches Pickable.Interact under a different Harmony id so the audit has another
            // mod's patch to report.
            var other = new Harmony("other.mod");
            other.Patch(AccessTools.Method(typeof(Pickable), nameof(Pickable.Interact)),
                prefix: new HarmonyMethod(typeof(TextAndDiagnosticsTests), nameof(OtherPrefix)));
            try
            {
                _w.Run("set General / Enable Logs = true");
                // Capture runs the method and returns what it logged.
                string log = _w.Capture(PickableToInventory.LogOtherModPatchesOnce);
                Assert.Contains("[other-mod audit]: Pickable.Interact has a Prefix from 'other.mod'", log);
                // The plug-in's own patches are left out of the audit.
                Assert.DoesNotContain("from 'TELVIVEL.CorpseHarvest'", log);
            }
            finally
            {
                other.UnpatchAll("other.mod");
            }
        }

        /// <summary>
        /// The body is empty because the audit only needs a prefix to exist.
        /// </summary>
        private static void OtherPrefix()
        {
        }
    }
}
