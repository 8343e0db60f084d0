// One world for the whole run, started through the example's host as a user would start it: the
// plug-in keeps static state, as it does in the game, so the tests share it and run one at a time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BepInEx.Configuration;
using Example;
using UnityEngine;
using Xunit;

namespace CorpseHarvest.Tests
{
    public sealed class WorldFixture : IDisposable
    {
        public const string LegacyBonePileDefault =
            "Blob, BlobElite, BlobTar, StoneGolem, SurtlingCore, Surtling, Leech, LeechCave, Mosquito, Tick1, Seeker, SeekerBrute, SeekerQueen, Gjall";

        public Host Host { get; } = new Host();
        public string Dir { get; }
        public string ConfigPath => Path.Combine(Dir, "BepInEx", "config", "TELVIVEL.CorpseHarvest.cfg");
        public string StartLog { get; }
        public string StartConfigText { get; }
        public float StartBaseHarvestTime { get; }

        private readonly StringWriter _out = new StringWriter();

        public WorldFixture()
        {
            Dir = Path.Combine(Path.GetTempPath(), "corpseharvest-tests-" + Guid.NewGuid().ToString("N"));
            string configDir = Path.Combine(Dir, "BepInEx", "config");
            Directory.CreateDirectory(configDir);
            // A settings file from before the rename, with a pre-1.1.0 bone-pile list.
            File.WriteAllText(Path.Combine(configDir, "DALSAVEX.CorpseHarvest.cfg"),
                "[General]\nEnable Logs = true\n\n[Harvesting]\nBase Harvest Time = 9\n\n"
                + "[Bone Pile]\nBone Pile Excluded Creatures = " + LegacyBonePileDefault + "\n");

            Console.SetOut(_out);
            UnityEngine.Random.InitState(1234);
            Host.Start(Dir);
            StartLog = _out.ToString();
            StartConfigText = File.ReadAllText(ConfigPath);
            StartBaseHarvestTime = ModConfig.BaseHarvestTime.Value;
        }

        public Player Player => Host.Player;

        /// <summary>Runs command lines and returns what they printed.</summary>
        public string Run(params string[] lines) => Capture(() =>
        {
            foreach (string line in lines) Host.Run(line);
        });

        public string Capture(Action action)
        {
            int start = _out.GetStringBuilder().Length;
            action();
            return _out.GetStringBuilder().ToString(start, _out.GetStringBuilder().Length - start);
        }

        /// <summary>Default settings, an empty inventory and no objects around the player at the origin.</summary>
        public void Reset()
        {
            Host.Run("release");
            foreach (ConfigEntryBase entry in Host.Plugin.Config.Select(kv => kv.Value))
            {
                entry.BoxedValue = entry.DefaultValue;
            }
            foreach (ZNetView view in UnityEngine.Object.FindObjectsByType<ZNetView>(FindObjectsSortMode.None))
            {
                if (view.gameObject != Player.gameObject) ZNetScene.instance.Destroy(view.gameObject);
            }
            Player.GetInventory().GetAllItems().Clear();
            Player.GetSkills().SetSkillLevel(Skills.SkillType.Knives, 0f);
            Player.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
            Host.Run("aim none");
        }

        /// <summary>The live corpse of that creature, or null.</summary>
        public CorpseInteraction Corpse(string creature)
            => UnityEngine.Object.FindObjectsByType<CorpseInteraction>(FindObjectsSortMode.None)
                .FirstOrDefault(c => Utils.GetPrefabName(c.gameObject) == creature + "_ragdoll");

        /// <summary>The loot a corpse holds in its ZDO, by item name.</summary>
        public Dictionary<string, int> Stash(CorpseInteraction corpse)
        {
            ZDO zdo = corpse.Nview.GetZDO();
            var stash = new Dictionary<string, int>();
            for (int i = 0; i < zdo.GetInt(ZDOVars.s_drops); i++)
            {
                string name = ObjectDB.instance.GetItemPrefab(zdo.GetInt("drop_hash" + i)).name;
                stash[name] = stash.GetValueOrDefault(name) + zdo.GetInt("drop_amount" + i);
            }
            return stash;
        }

        /// <summary>Item drops lying in the world, summed by item name.</summary>
        public Dictionary<string, int> GroundItems()
        {
            var items = new Dictionary<string, int>();
            foreach (ItemDrop drop in UnityEngine.Object.FindObjectsByType<ItemDrop>(FindObjectsSortMode.None))
            {
                string name = Utils.GetPrefabName(drop.gameObject);
                items[name] = items.GetValueOrDefault(name) + drop.m_itemData.m_stack;
            }
            return items;
        }

        /// <summary>Items in the player's inventory, summed by item name.</summary>
        public Dictionary<string, int> Inventory()
        {
            var items = new Dictionary<string, int>();
            foreach (ItemDrop.ItemData item in Player.GetInventory().GetAllItems())
            {
                string name = item.m_dropPrefab != null ? item.m_dropPrefab.name : "?";
                items[name] = items.GetValueOrDefault(name) + item.m_stack;
            }
            return items;
        }

        public void Dispose()
        {
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("world")]
    public sealed class WorldCollection : ICollectionFixture<WorldFixture>
    {
    }
}
