// Jobs 4 and 5: a harvest session runs, completes, cancels and resumes.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace CorpseHarvest.Tests
{
    /// <summary>
    /// Shares the one "world" fixture with the other collections' tests, which run one after
    /// another.
    /// </summary>
    [Collection("world")]
    public sealed class HarvestTests
    {
        private readonly WorldFixture _w;

        public HarvestTests(WorldFixture w)
        {
            _w = w;
            _w.Reset();
        }

        /// <summary>
        /// First throws if no knife is in the inventory, so callers rely on the test having given
        /// one.
        /// </summary>
        private static ItemDrop.ItemData Knife(Player player)
            => player.GetInventory().GetAllItems().First(i => KnifeUtil.IsKnife(i));

        [Fact]
        public void BareHandedHarvestSpawnsTheLootWhereTheCorpseLay()
        {
            _w.Run("kill Boar", "aim Boar");
            CorpseInteraction corpse = _w.Corpse("Boar");
            Dictionary<string, int> stash = _w.Stash(corpse);

            string started = _w.Run("use", "look");
            Assert.Contains("Harvesting bare-handed", started);
            // Starting a session toggles crouch on, and completing it (asserted below) turns
            // crouch off again.
            Assert.True(HarvestCrouchControl.IsCrouchToggled(_w.Player));
            // The ragdoll's scheduled despawn is cancelled while a session runs. The cancel test
            // expects it to be rescheduled afterwards.
            Assert.False(corpse.Ragdoll.IsInvoking("DestroyNow"));

            // Seven seconds is longer than a bare-handed harvest takes.
            string done = _w.Run("wait 7", "look");

            Assert.Contains("[message] Harvest complete", done);
            Assert.DoesNotContain("screen: Label", done);
            Assert.Null(_w.Corpse("Boar"));
            // Without auto-loot the ground loot must equal the stash exactly, and a bare-handed
            // harvest gives no Knives skill.
            Assert.Equal(stash, _w.GroundItems());
            Assert.Empty(_w.Inventory());
            Assert.False(HarvestCrouchControl.IsCrouchToggled(_w.Player));
            Assert.Equal(0f, _w.Player.GetSkills().GetSkillLevel(Skills.SkillType.Knives));
        }

        [Fact]
        public void KnifeHarvestShowsTheKnifeAutoLootsRaisesTheSkillAndWearsTheKnife()
        {
            // Knives 53 equals the setting: 0.53 * 100 falls just short of 53 in float.
            _w.Player.GetSkills().SetSkillLevel(Skills.SkillType.Knives, 53f);
            // The jackpot, trophy and durability-save chances are pinned so the loot and wear come
            // out the same on every run.
            _w.Run("give KnifeFlint", "tag KnifeFlint", "set Auto Loot / Auto Loot Skill Level = 53",
                "set Harvesting / Knives XP Per Harvest = 100", "set Jackpot / Jackpot Max Chance = 0",
                "set Trophy / Trophy Chance Max Multiplier = 1", "set Harvesting / Durability Save Max Chance = 0",
                "kill Boar", "aim Boar");
            Dictionary<string, int> stash = _w.Stash(_w.Corpse("Boar"));

            Assert.Contains("Harvesting with a knife (Flint knife)", _w.Run("use", "look"));
            // The knife is shown in the right hand only while the session runs; the hash is back
            // to 0 once it ends.
            Assert.Equal("KnifeFlint".GetStableHashCode(), _w.Player.GetComponent<VisEquipment>().m_rightItemHash);

            _w.Run("wait 3");

            Assert.Null(_w.Corpse("Boar"));
            Assert.Equal(0, _w.Player.GetComponent<VisEquipment>().m_rightItemHash);
            // The inventory holds the stash plus the knife itself.
            stash["KnifeFlint"] = 1;
            Assert.Equal(stash, _w.Inventory());
            Assert.Empty(_w.GroundItems());
            // 100 XP per harvest raises Knives from 53 to exactly 54.
            Assert.Equal(54f, _w.Player.GetSkills().GetSkillLevel(Skills.SkillType.Knives));
            Assert.Equal(99f, Knife(_w.Player).m_durability);
        }

        [Fact]
        public void SkilledKnifeHarvestRollsJackpotAndTrophyAndMaySaveTheKnife()
        {
            _w.Player.GetSkills().SetSkillLevel(Skills.SkillType.Knives, 100f);
            // Chances set to 1 at Knives 100 force the jackpot, the trophy roll and the durability
            // save.
            _w.Run("give KnifeCopper", "tag KnifeCopper", "set Jackpot / Jackpot Max Chance = 1",
                "set Trophy / Trophy Chance Max Multiplier = 10", "set Harvesting / Durability Save Max Chance = 1",
                "kill Boar", "aim Boar");
            Dictionary<string, int> stash = _w.Stash(_w.Corpse("Boar"));

            string output = _w.Run("use", "wait 3");

            Assert.Contains("[message] Harvest complete (yield ×4.0)", output);
            Dictionary<string, int> got = _w.Inventory();
            // The ×4 jackpot multiplies every ordinary stack.
            Assert.Equal(stash["RawMeat"] * 4, got["RawMeat"]);
            Assert.Equal(stash["LeatherScraps"] * 4, got["LeatherScraps"]);
            // A trophy multiplier of 10 still yields a single trophy.
            Assert.Equal(1, got["TrophyBoar"]);
            Assert.Equal(150f, Knife(_w.Player).m_durability);
        }

        [Fact]
        public void WeakKnifeAndStaleCorpseScaleTheYieldButNotTheTrophy()
        {
            // A sure ×4 jackpot, the flint knife's 16/24 and a stale corpse's 0.75 make exactly ×2
            // (a fresh corpse would give ×2.67, no weak knife ×3); the loot is auto-looted at Knives 100.
            _w.Player.GetSkills().SetSkillLevel(Skills.SkillType.Knives, 100f);
            _w.Run("give KnifeFlint", "tag KnifeFlint", "set Jackpot / Jackpot Max Chance = 1",
                "set Freshness / Freshness Min Yield = 0.75", "set Interaction / Corpse Lifetime = 3", "kill Troll");
            Dictionary<string, int> stash = _w.Stash(_w.Corpse("Troll"));

            string output = _w.Run("aim Troll", "use", "wait 10");

            Assert.Contains("[message] Harvest complete (yield ×4.0, weak knife: 67% yield)", output);
            Dictionary<string, int> got = _w.Inventory();
            // Trophies are left out of the jackpot, knife and freshness scaling.
            Assert.Equal(stash["TrophyFrostTroll"], got["TrophyFrostTroll"]);
            // 4 × 16/24 × 0.75 = 2, so every hide stack is doubled.
            Assert.Equal(stash["TrollHide"] * 2, got["TrollHide"]);
        }

        [Fact]
        public void KnifeBreaksAndLootThatDoesNotFitStaysOnTheGround()
        {
            // 1550 flint fills the inventory so the loot cannot fit. The durability cost of 500
            // breaks the flint knife in one harvest.
            _w.Run("give KnifeFlint", "tag KnifeFlint", "give Flint 1550", "set Auto Loot / Auto Loot Skill Level = 0",
                "set Harvesting / Knife Durability Per Harvest = 500", "kill Boar", "aim Boar");
            Dictionary<string, int> stash = _w.Stash(_w.Corpse("Boar"));

            string output = _w.Run("use", "wait 3");

            Assert.Contains("[message] Your knife broke", output);
            // A broken knife stays in the inventory at 0 durability.
            Assert.Equal(0f, Knife(_w.Player).m_durability);
            Assert.Equal(stash, _w.GroundItems());
            // A knife at 0 durability is no longer selected, so the next harvest is bare-handed.
            Assert.Contains("Harvesting bare-handed", _w.Run("kill Boar", "aim Boar", "use", "look"));
        }

        [Fact]
        public void PressingUseAgainCancelsSavesProgressAndTheNextUseResumes()
        {
            _w.Run("kill Boar", "aim Boar", "use", "wait 2");
            CorpseInteraction corpse = _w.Corpse("Boar");

            // Pressing use during a running session cancels it.
            string cancelled = _w.Run("use", "look");

            Assert.False(CorpseWorkSession.Active);
            Assert.DoesNotContain("screen: Label", cancelled);
            Assert.Contains("text: Harvest progress 3", cancelled);
            // Once the session ends, the corpse's despawn is scheduled again.
            Assert.True(corpse.Ragdoll.IsInvoking("DestroyNow"));
            float saved = corpse.GetSavedWorkProgress();
            // Saved progress only ever rises; a lower value is ignored.
            corpse.SaveWorkProgressIfHigher(0.1f);
            Assert.Equal(saved, corpse.GetSavedWorkProgress());

            // Resumed from the saved fraction; a move within the grace time does not cancel it.
            string resumed = _w.Run("wait 0.5", "use", "do move", "look");
            Assert.True(CorpseWorkSession.Active);
            int shown = int.Parse(Regex.Match(resumed, @"Harvesting bare-handed (\d+)%").Groups[1].Value);
            // The shown percentage must start at the saved fraction and may run up to 8 points
            // past it for the frames elapsed since resuming.
            Assert.InRange(shown, saved * 100f, saved * 100f + 8f);
            // The resumed session finishes within the remaining time instead of starting over.
            Assert.Contains("[message] Harvest complete", _w.Run("wait 4.5"));
        }

        [Theory]
        [InlineData("do move")]
        [InlineData("do attack")]
        [InlineData("do block")]
        [InlineData("do dodge")]
        [InlineData("do jump")]
        public void ActionsAfterTheGraceTimeCancel(string action)
        {
            // The action comes straight after use, inside the grace time, so the session survives
            // it.
            _w.Run("kill Boar", "aim Boar", "use", action);
            Assert.True(CorpseWorkSession.Active);

            // The same action repeated after a second falls outside the grace time and cancels.
            _w.Run("wait 1", action);

            Assert.False(CorpseWorkSession.Active);
            // A cancel by action still keeps the progress made so far.
            Assert.True(_w.Corpse("Boar").GetSavedWorkProgress() > 0f);
        }

        [Fact]
        public void BrokenCrouchWalkingAwayAndReleasingInHoldModeCancel()
        {
            _w.Run("kill Boar", "aim Boar", "use", "wait 1");
            // Turning crouch off from outside ends the session within a frame or so.
            HarvestCrouchControl.SetCrouchToggled(_w.Player, false);
            _w.Run("wait 0.1");
            Assert.False(CorpseWorkSession.Active);

            // With Cancel On Action off, a short walk keeps the session. The longer walk below
            // cancels it anyway, so distance is checked apart from actions.
            _w.Run("set Interaction / Cancel On Action = false", "use", "wait 0.5", "walk 2");
            Assert.True(CorpseWorkSession.Active);
            _w.Run("walk 8");
            Assert.False(CorpseWorkSession.Active);

            // A fresh world for the hold-mode part, where releasing the key must end the session.
            _w.Reset();
            _w.Run("set Interaction / Hold To Work = true", "kill Boar", "aim Boar", "hold", "wait 1");
            Assert.True(CorpseWorkSession.Active);
            _w.Run("release");
            Assert.False(CorpseWorkSession.Active);
        }
    }
}
