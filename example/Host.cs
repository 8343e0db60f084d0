// The host's part: loads the plug-in as BepInEx would, builds the world as the game does on world
// load, raises Jotunn's vanilla-prefabs event, then turns each command line into the player's
// actions, one frame of 0.1 s at a time, and prints what the game would show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Managers;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Drives the plug-in through a scripted session. Start points BepInEx's config path at a work
    /// folder, adds the plug-in component, builds the World, raises the vanilla-prefabs event and
    /// runs a first frame. Run parses one command line and turns it either into pending player
    /// input or into printed inspection of the scene, inventory and config. Input reaches the game
    /// only through Frame, which pushes the pending buttons and controls and then advances the
    /// engine by one 0.1 s step. Move, attack, block, dodge and jump are cleared after every frame,
    /// while Use stays held until a command clears it, and Quit turns true only in DoQuit after the
    /// plug-in object is destroyed.
    /// </summary>
    public sealed class Host
    {
        /// <summary>
        /// Length of one simulated step in seconds; Wait divides by it, so "wait 1.5" runs 15
        /// frames.
        /// </summary>
        public const float FrameTime = 0.1f;

        public World World { get; } = new World();
        public BaseUnityPlugin Plugin { get; private set; }
        public bool Quit { get; private set; }

        private GameObject _pluginObject;
        /// <summary>
        /// Unlike the inputs below, this persists across frames until "use" or "release" clears it,
        /// so "hold" followed by several waits keeps Use pressed the whole time.
        /// </summary>
        private bool _useHeld;
        /// <summary>
        /// _move and the four flags below are one-shot: Frame hands them to the player once and
        /// then resets them, so each "do" command or Walk step acts for exactly one frame.
        /// </summary>
        private Vector3 _move;
        private bool _attack, _block, _dodge, _jump;

        public Player Player => World.Player;

        /// <summary>Loads the plug-in with its config folder under <paramref name="workDir"/>, then builds the world.</summary>
        public void Start(string workDir)
        {
            // Set before LoadPlugin, so the plug-in's config is placed under the given work
            // folder; the folder is created up front in case it is new.
            Paths.ConfigPath = Path.Combine(workDir, "BepInEx", "config");
            Directory.CreateDirectory(Paths.ConfigPath);

            // Order matters: the plug-in exists before the world is built, and the vanilla-prefabs
            // event is raised only after World.Build has registered every prefab, so anything the
            // plug-in subscribed finds them in place.
            LoadPlugin();
            World.Build();
            PrefabManager.RaiseVanillaPrefabsAvailable();
            Frame();
        }

        /// <summary>Loads the plug-in as BepInEx does: a GameObject with the plug-in's component.</summary>
        public void LoadPlugin()
        {
            _pluginObject = new GameObject("BepInEx_Manager");
            Plugin = _pluginObject.AddComponent<CorpseHarvest.Plugin>();
            // Reset here so a freshly loaded plug-in can take commands again after an earlier
            // quit.
            Quit = false;
        }

        // ---------------------------------------------------------------- frames

        public void Frame()
        {
            // Buttons are set before the engine step so every update in this frame reads the same
            // state.
            ZInput.SetButton("Use", _useHeld);
            ZInput.SetButton("Jump", _jump);
            if (Player != null)
            {
                // The player may be null only before the world is built; the attack flag fills
                // both attack arguments and the block flag both block arguments, while the other
                // slots stay false.
                Player.SetControls(_move, _attack, _attack, false, false, _block, _block, _jump, false, false, false, _dodge);
            }
            EngineLoop.RunFrame(FrameTime);
            // Cleared after the step, so a one-shot input never leaks into the next frame.
            _move = Vector3.zero;
            _attack = _block = _dodge = _jump = false;
        }

        public void Wait(float seconds)
        {
            // Rounds to whole frames with a floor of one: 0.26 s gives 3 frames, and 0 or 0.04 s
            // still gives 1.
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
            for (int i = 0; i < frames; i++) Frame();
        }

        // ---------------------------------------------------------------- commands

        public void Run(string line)
        {
            // Everything after '#' is dropped, so "kill Boar 2 # note" runs as "kill Boar 2";
            // lines left empty are skipped without being echoed.
            int hash = line.IndexOf('#');
            if (hash >= 0) line = line.Substring(0, hash);
            line = line.Trim();
            if (line.Length == 0) return;
            Console.WriteLine("> " + line);
            // parts[0] is the command and parts[1] its optional argument (null when absent); only
            // kill and give read a third token, as a count that defaults to 1.
            string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string arg = parts.Length > 1 ? parts[1] : null;
            try
            {
                switch (parts[0].ToLowerInvariant())
                {
                    case "kill": Kill(arg, parts.Length > 2 ? int.Parse(parts[2], CultureInfo.InvariantCulture) : 1); break;
                    case "aim": Aim(arg); break;
                    // A frame with Use down followed by a frame with it up, so the press and the
                    // release each occur in their own frame.
                    case "use": _useHeld = true; Frame(); _useHeld = false; Frame(); break;
                    case "hold": _useHeld = true; Frame(); break;
                    case "release": _useHeld = false; Frame(); break;
                    case "wait": Wait(ParseFloat(arg)); break;
                    case "do": Do(arg); break;
                    case "walk": Walk(ParseFloat(arg)); break;
                    case "give": Give(arg, parts.Length > 2 ? int.Parse(parts[2], CultureInfo.InvariantCulture) : 1); break;
                    case "tag": Tag(arg); break;
                    case "inventory": PrintInventory(); break;
                    case "tooltip": Tooltip(arg); break;
                    case "spawn": Spawn(arg); break;
                    case "look": Look(); break;
                    case "lang": Lang(arg); break;
                    // Takes the whole rest of the line after the three letters, because sections,
                    // keys and values may contain spaces.
                    case "set": Set(line.Substring(3).Trim()); break;
                    case "config": PrintConfig(); break;
                    case "quit": DoQuit(); break;
                    default: Console.WriteLine("unknown command: " + parts[0]); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine($"bad command '{line}': {e.Message}");
            }
        }

        private static float ParseFloat(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>
        /// Removes anything between angle brackets, so "&lt;color=yellow&gt;Boar&lt;/color&gt;"
        /// prints as "Boar"; null gives "".
        /// </summary>
        private static string Plain(string richText) => Regex.Replace(richText ?? "", "<[^>]+>", "");

        private void Lang(string language)
        {
            if (language == null)
            {
                Console.WriteLine("usage: lang <language>");
                return;
            }
            // One frame runs after switching, and the line printed is whatever Localization then
            // reports as selected, not the argument as typed.
            Localization.instance.SetLanguage(language);
            Frame();
            Console.WriteLine("language: " + Localization.instance.GetSelectedLanguage());
        }

        private void Kill(string name, int level)
        {
            // Only prefabs carrying a Character count, so an item or pickable name, or no name at
            // all, is reported as an unknown creature.
            GameObject prefab = name != null ? ZNetScene.instance.GetPrefab(name) : null;
            if (prefab == null || prefab.GetComponent<Character>() == null)
            {
                Console.WriteLine("unknown creature: " + name);
                return;
            }
            Vector3 pos = FreeSpot();
            // Rotated so the body faces the player.
            GameObject go = UnityEngine.Object.Instantiate(prefab, pos, Quaternion.LookRotation(Player.transform.position - pos));
            Character character = go.GetComponent<Character>();
            character.SetLevel(level);
            var hit = new HitData();
            // Ten times the maximum health, read after SetLevel, so the single slash hit exceeds
            // whatever health the chosen level gives.
            hit.m_damage.m_slash = character.GetMaxHealth() * 10f;
            character.Damage(hit);
            Console.WriteLine($"{Localization.instance.Localize(character.m_name)} (level {character.GetLevel()}) died at {Format(pos)}");
            // One frame lets the death be processed before the next command looks at the scene.
            Frame();
        }

        // 2 m ahead of the player, turned aside when another body already lies there.
        private Vector3 FreeSpot()
        {
            Transform t = Player.transform;
            // Tries 2 m first and then 3.5 m, each at 0°, ±40°, ±80°, ±120° and ±160° from the
            // facing, and returns the first of these 18 spots with no blocking object within 1.3
            // m. If every spot is taken, it falls back to 2 m straight ahead anyway.
            foreach (float radius in new[] { 2f, 3.5f })
            {
                foreach (float angle in new[] { 0f, 40f, -40f, 80f, -80f, 120f, -120f, 160f, -160f })
                {
                    Vector3 pos = t.position + Quaternion.Euler(0f, angle, 0f) * t.forward * radius;
                    // Only networked objects block a spot, and neither the player nor dropped
                    // items count, so loot lying on the ground does not push the next body aside.
                    bool taken = UnityEngine.Object.FindObjectsByType<ZNetView>(FindObjectsSortMode.None)
                        .Any(v => v.gameObject != Player.gameObject && v.GetComponent<ItemDrop>() == null
                                  && Vector3.Distance(v.transform.position, pos) < 1.3f);
                    if (!taken) return pos;
                }
            }
            return t.position + t.forward * 2f;
        }

        /// <summary>Turns the player's look to the nearest corpse, pile or pickable (of that prefab name, if given).</summary>
        private void Aim(string filter)
        {
            if (filter == "none")
            {
                // "aim none" turns the look straight up, away from everything placed around the
                // player.
                Player.SetLookDir(Vector3.up);
                Frame();
                Console.WriteLine("aiming at nothing");
                return;
            }
            Collider best = null;
            float bestDistance = float.MaxValue;
            Vector3 eye = Player.GetEyePoint();
            foreach (Collider c in UnityEngine.Object.FindObjectsByType<Collider>(FindObjectsSortMode.None))
            {
                // Candidates are colliders off the ragdoll layer that have a Hoverable above them
                // and belong to neither the player nor a dropped item.
                if (c.gameObject.layer == LayerMask.NameToLayer("ragdoll")) continue;
                if (c.GetComponentInParent<Hoverable>() == null || c.GetComponentInParent<Player>() != null) continue;
                if (c.GetComponentInParent<ItemDrop>() != null) continue;
                // The filter is a case-insensitive prefix of the owning prefab name, so "aim rasp"
                // matches RaspberryBush.
                if (filter != null && !NameOf(c.transform).StartsWith(filter, StringComparison.OrdinalIgnoreCase)) continue;
                // Measured from the eye to the centre of the collider's bounds; on a tie, the
                // first collider found wins.
                float d = Vector3.Distance(eye, c.bounds.center);
                if (d < bestDistance)
                {
                    bestDistance = d;
                    best = c;
                }
            }
            if (best == null)
            {
                Console.WriteLine("nothing to aim at");
                return;
            }
            Player.SetLookDir((best.bounds.center - eye).normalized);
            // The game finds the hovered object in the player's update, which runs after the
            // plug-in's this frame; a second frame lets the plug-in see it.
            Frame();
            Frame();
            Console.WriteLine($"aiming at {NameOf(best.transform)} ({bestDistance:0.0} m)");
        }

        // The prefab name of the networked object a transform belongs to.
        private static string NameOf(Transform t)
        {
            // The nearest ZNetView up the hierarchy gives the whole object's prefab name even for
            // a child bone or collider; without one, the transform's own object is used.
            ZNetView view = t.GetComponentInParent<ZNetView>();
            return Utils.GetPrefabName(view != null ? view.gameObject : t.gameObject);
        }

        private void Do(string action)
        {
            switch (action)
            {
                // Steps toward the current facing for a single frame.
                case "move": _move = Player.transform.forward; break;
                case "attack": _attack = true; break;
                case "block": _block = true; break;
                case "dodge": _dodge = true; break;
                case "jump": _jump = true; break;
                // An unknown action returns before Frame, so no time passes.
                default: Console.WriteLine("unknown action: " + action); return;
            }
            Frame();
        }

        private void Walk(float metres)
        {
            Vector3 start = Player.transform.position;
            // Steps backwards one frame at a time, keeping the facing, until the straight-line
            // distance from the start reaches the requested metres. It gives up after 1000 frames
            // (100 s) if the player never gets that far.
            for (int i = 0; i < 1000 && Vector3.Distance(start, Player.transform.position) < metres; i++)
            {
                _move = -Player.transform.forward;
                Frame();
            }
            Console.WriteLine($"walked back to {Format(Player.transform.position)}");
        }

        private void Give(string name, int count)
        {
            GameObject prefab = name != null ? ObjectDB.instance.GetItemPrefab(name) : null;
            if (prefab == null)
            {
                Console.WriteLine("unknown item: " + name);
                return;
            }
            // When AddItem returns false, only "no room" is printed.
            bool added = Player.GetInventory().AddItem(prefab, count);
            Console.WriteLine(added ? $"gave {name} x{count}" : $"no room for {name} x{count}");
        }

        private ItemDrop.ItemData FindItem(string name)
        {
            // Matches the drop prefab's name case-insensitively, not the shown name; the first
            // matching stack wins, and items without a drop prefab never match.
            ItemDrop.ItemData item = Player.GetInventory().GetAllItems()
                .FirstOrDefault(i => i.m_dropPrefab != null && string.Equals(i.m_dropPrefab.name, name, StringComparison.OrdinalIgnoreCase));
            if (item == null) Console.WriteLine("no such item in the inventory: " + name);
            return item;
        }

        /// <summary>Opens the inventory, points at the item's cell, presses the Harvest Knife Key, closes it.</summary>
        private void Tag(string name)
        {
            ItemDrop.ItemData item = FindItem(name);
            if (item == null) return;
            // The inventory is shown and a frame is run before the lookup, giving the grid a frame
            // to lay out its cell elements.
            InventoryGui.instance.Show();
            Frame();
            InventoryElement cell = GridElements().FirstOrDefault(e => e.Position.x == item.m_gridPos.x && e.Position.y == item.m_gridPos.y);
            // When no cell sits at the item's grid position, the pointer stays where it was and
            // the key is pressed anyway.
            if (cell != null) ZInput.pointerPosition = cell.transform.position;
            // The key is read from the plug-in's own config entry each time, so a binding changed
            // with "set" is honoured.
            Input.SetKeyDown((KeyCode)Plugin.Config["Interaction", "Harvest Knife Key"].BoxedValue);
            Frame();
            // Closed again with a frame of its own, so the next command starts with the inventory
            // hidden.
            InventoryGui.instance.Hide();
            Frame();
        }

        private static InventoryElement[] GridElements()
            => InventoryGui.instance.m_playerGrid.m_gridRoot.GetComponentsInChildren<InventoryElement>(true);

        /// <summary>
        /// The plug-in's marker child on a slot; HasBadge counts it only while it is active, and a
        /// missing child counts as no badge.
        /// </summary>
        private const string BadgeName = "CorpseHarvest_KnifeBadge";

        private static bool HasBadge(Transform slot)
        {
            Transform badge = slot.Find(BadgeName);
            return badge != null && badge.gameObject.activeSelf;
        }

        private void PrintInventory()
        {
            Inventory inv = Player.GetInventory();
            foreach (ItemDrop.ItemData item in inv.GetAllItems())
            {
                // Only for items that use durability, e.g. " durability 87.5/100"; everything else
                // prints nothing extra.
                string durability = item.m_shared.m_useDurability ? $" durability {item.m_durability:0.#}/{item.GetMaxDurability():0.#}" : "";
                Console.WriteLine($"  {item.m_dropPrefab?.name} \"{Localization.instance.Localize(item.m_shared.m_name)}\" x{item.m_stack} at ({item.m_gridPos.x},{item.m_gridPos.y}){durability}");
            }
            Console.WriteLine($"weight {inv.GetTotalWeight():0.#}/{Player.GetMaxCarryWeight():0.#}");
            Console.WriteLine($"Knives skill {Player.GetSkills().GetSkillLevel(Skills.SkillType.Knives):0.##}");

            // The grid is shown for one frame so its cells exist and are updated before their
            // badges are read; the hotbar is inspected afterwards, with the inventory closed.
            InventoryGui.instance.Show();
            Frame();
            var grid = GridElements().Where(e => HasBadge(e.transform)).Select(e => $"({e.Position.x},{e.Position.y})");
            Console.WriteLine("grid badges: " + string.Join(" ", grid));
            InventoryGui.instance.Hide();
            Frame();
            HotkeyBar bar = UnityEngine.Object.FindFirstObjectByType<HotkeyBar>();
            var hotbar = new List<string>();
            for (int i = 0; i < bar.transform.childCount; i++)
            {
                // Hotbar slots are numbered from 1 in child order, so a badge on the first child
                // prints as "1".
                if (HasBadge(bar.transform.GetChild(i))) hotbar.Add((i + 1).ToString());
            }
            Console.WriteLine("hotbar badges: " + string.Join(" ", hotbar));
        }

        private void Tooltip(string name)
        {
            ItemDrop.ItemData item = FindItem(name);
            // Prints the tooltip with its rich-text tags stripped; FindItem has already reported a
            // missing item.
            if (item != null) Console.WriteLine(Plain(item.GetTooltip(-1)));
        }

        private void Spawn(string name)
        {
            GameObject prefab = name != null ? ZNetScene.instance.GetPrefab(name) : null;
            // Accepts only prefabs with a Pickable or PickableItem, such as RaspberryBush or
            // Pickable_Flint, and places them unrotated at the same kind of free spot as "kill".
            if (prefab == null || (prefab.GetComponent<Pickable>() == null && prefab.GetComponent<PickableItem>() == null))
            {
                Console.WriteLine("unknown pickable: " + name);
                return;
            }
            Vector3 pos = FreeSpot();
            UnityEngine.Object.Instantiate(prefab, pos, Quaternion.identity);
            Console.WriteLine($"spawned {name} at {Format(pos)}");
            Frame();
        }

        private void Look()
        {
            // Prints three things in turn: the GUI entries drawn as labels, the hovered object
            // with its name, text and tint, and then every networked object within 15 m.
            foreach (string drawn in GUI.Drawn.Where(d => d.StartsWith("Label"))) Console.WriteLine("screen: " + drawn);
            GameObject hovering = Player.m_hovering;
            Hoverable hoverable = hovering != null ? hovering.GetComponentInParent<Hoverable>() : null;
            if (hoverable == null)
            {
                Console.WriteLine("hover: nothing");
            }
            else
            {
                Console.WriteLine($"hover: {NameOf(hovering.transform)} / {hovering.name}");
                Console.WriteLine("  name: " + Plain(hoverable.GetHoverName()));
                // Each line of the hover text gets its own "text:" line.
                foreach (string l in Plain(hoverable.GetHoverText()).Split('\n')) Console.WriteLine("  text: " + l);
                Ragdoll ragdoll = hovering.GetComponentInParent<Ragdoll>();
                if (ragdoll != null) Console.WriteLine("  tint: " + Tint(ragdoll));
            }
            foreach (ZNetView view in UnityEngine.Object.FindObjectsByType<ZNetView>(FindObjectsSortMode.None))
            {
                if (view.gameObject == Player.gameObject) continue;
                float d = Vector3.Distance(Player.transform.position, view.transform.position);
                if (d > 15f) continue;
                ItemDrop drop = view.GetComponent<ItemDrop>();
                // Dropped items show their stack and everything else its x scale, e.g. "nearby:
                // Boar_ragdoll scale 1.00 at 2.0 m".
                string what = drop != null ? $" x{drop.m_itemData.m_stack}" : $" scale {view.transform.localScale.x:0.00}";
                Console.WriteLine($"nearby: {Utils.GetPrefabName(view.gameObject)}{what} at {d:0.0} m");
            }
        }

        private static string Tint(Ragdoll ragdoll)
        {
            var block = new MaterialPropertyBlock();
            var tints = new List<string>();
            foreach (Renderer r in ragdoll.GetComponentsInChildren<Renderer>())
            {
                // Only renderers that carry a property block are considered; for each one, the
                // first of the three colour properties its material has is reported, provided the
                // block is not empty.
                if (!r.HasPropertyBlock()) continue;
                r.GetPropertyBlock(block);
                foreach (string prop in new[] { "_EmissionColor", "_Color", "_TintColor" })
                {
                    if (r.sharedMaterial.HasProperty(prop) && !block.isEmpty)
                    {
                        tints.Add($"{r.name} {prop}={block.GetColor(prop)}");
                        break;
                    }
                }
            }
            return tints.Count == 0 ? "none" : string.Join(", ", tints);
        }

        private ConfigEntryBase Entry(string section, string key)
        {
            // Case-insensitive on both parts; when nothing matches, FirstOrDefault yields a
            // default pair whose Value is null, which is how an unknown setting is detected.
            ConfigEntryBase entry = Plugin.Config.FirstOrDefault(kv =>
                string.Equals(kv.Key.Section, section, StringComparison.OrdinalIgnoreCase)
                && string.Equals(kv.Key.Key, key, StringComparison.OrdinalIgnoreCase)).Value;
            if (entry == null) Console.WriteLine($"unknown setting: {section} / {key}");
            return entry;
        }

        private void Set(string text)
        {
            // Splits at the first '/' and the first '=': "set Interaction / Harvest Knife Key = H"
            // gives section "Interaction", key "Harvest Knife Key" and value "H". A missing '='
            // gives -1, which is below the slash and is therefore rejected too.
            int slash = text.IndexOf('/');
            int eq = text.IndexOf('=');
            if (slash < 0 || eq < slash)
            {
                Console.WriteLine("usage: set <section> / <key> = <value>");
                return;
            }
            ConfigEntryBase entry = Entry(text.Substring(0, slash).Trim(), text.Substring(slash + 1, eq - slash - 1).Trim());
            if (entry == null) return;
            entry.SetSerializedValue(text.Substring(eq + 1).Trim());
            // Prints the value as the entry serializes it after conversion, not the raw text that
            // was typed.
            Console.WriteLine($"{entry.Definition.Section} / {entry.Definition.Key} = {entry.GetSerializedValue()}");
            // One frame lets the plug-in run once with the new value.
            Frame();
        }

        private void PrintConfig()
        {
            foreach (KeyValuePair<ConfigDefinition, ConfigEntryBase> kv in Plugin.Config)
            {
                // Uses the category and display name from a ConfigurationManagerAttributes tag
                // when one is present, falling back to the raw section and key.
                ConfigurationManagerAttributes attrs = kv.Value.Description?.Tags?.OfType<ConfigurationManagerAttributes>().FirstOrDefault();
                Console.WriteLine($"[{attrs?.Category ?? kv.Key.Section}] {attrs?.DispName ?? kv.Key.Key} = {kv.Value.GetSerializedValue()}");
            }
        }

        private void DoQuit()
        {
            // Unity destroys the object at the end of the frame, so a frame runs first; only then
            // are the methods still carrying a Harmony patch with at least one owner counted.
            UnityEngine.Object.Destroy(_pluginObject);
            Frame();
            Console.WriteLine($"patched methods left: {Harmony.GetAllPatchedMethods().Count(m => Harmony.GetPatchInfo(m)?.Owners.Count > 0)}");
            Quit = true;
        }

        /// <summary>
        /// One decimal per axis, e.g. (2.0, 0.0, -1.5).
        /// </summary>
        private static string Format(Vector3 v) => $"({v.x:0.0}, {v.y:0.0}, {v.z:0.0})";
    }
}
