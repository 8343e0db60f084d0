// The host's world: what the game builds on world load, made from the game and engine stand-ins.
// Prefabs live under an inactive root (as Jotunn keeps them); the scene objects are activated after
// their fields are set, so their Awake sees the data as a loaded prefab would.
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Builds the scene the game would have after world load. Build first creates an inactive
    /// prefab root, registers every word in Korean and then English (English stays selected), and
    /// creates the effect, item, knife, creature, ragdoll, pickable and carcass prefabs, recording
    /// each in _prefabs and by name, with items also in _items. The game-main object gets ZNet,
    /// ZNetScene holding all prefabs, ObjectDB holding the items, ZoneSystem and MessageHud. It is
    /// then activated, followed by a ground collider, the inventory GUI with its hotbar, and the
    /// player with a humanoid skeleton, made the local player. Host reads Player after Build, and
    /// Prefab looks prefabs up by name.
    /// </summary>
    public sealed class World
    {
        /// <summary>
        /// Inactive parent of every prefab, so prefabs never run as live scene objects themselves.
        /// </summary>
        public GameObject PrefabRoot;
        public GameObject GameMain;
        public Player Player;

        private readonly List<GameObject> _prefabs = new List<GameObject>();
        private readonly List<GameObject> _items = new List<GameObject>();
        /// <summary>
        /// Name lookup for Prefab; a later prefab with the same name replaces the earlier entry
        /// here, while _prefabs keeps both.
        /// </summary>
        private readonly Dictionary<string, GameObject> _byName = new Dictionary<string, GameObject>();

        public void Build()
        {
            PrefabRoot = new GameObject("_Prefabs");
            PrefabRoot.SetActive(false);
            AddWords();
            BuildPrefabs();

            GameMain = new GameObject("_GameMain");
            GameMain.SetActive(false);
            GameMain.AddComponent<ZNet>();
            var scene = GameMain.AddComponent<ZNetScene>();
            scene.m_prefabs = new List<GameObject>(_prefabs);
            var db = GameMain.AddComponent<ObjectDB>();
            db.m_items = new List<GameObject>(_items);
            var zone = GameMain.AddComponent<ZoneSystem>();
            // The water level is set far below the ground top at y 0.
            zone.m_waterLevel = -30f;
            GameMain.AddComponent<MessageHud>();
            GameMain.SetActive(true);

            var ground = new GameObject("Terrain") { layer = LayerMask.NameToLayer("terrain") };
            var groundCollider = ground.AddComponent<BoxCollider>();
            // A 1 m thick box centred at y -0.5, so its top is exactly y 0 and it spans -1000 to
            // 1000 m on x and z.
            groundCollider.center = new Vector3(0f, -0.5f, 0f);
            groundCollider.size = new Vector3(2000f, 1f, 2000f);

            BuildGui();
            BuildPlayer();
        }

        public GameObject Prefab(string name) => _byName.TryGetValue(name, out var go) ? go : null;

        // ---------------------------------------------------------------- localization

        private static void AddWords()
        {
            // Each row is a token key with its English and its Korean text.
            var words = new (string key, string en, string ko)[]
            {
                ("KEY_Use", "E", "E"),
                ("inventory_pickup", "Pick up", "줍기"),
                ("msg_added", "Added", "획득"),
                ("enemy_boar", "Boar", "멧돼지"),
                ("enemy_troll", "Troll", "트롤"),
                ("enemy_eikthyr", "Eikthyr", "에이크쉬르"),
                ("enemy_blob", "Blob", "블롭"),
                ("item_meat_raw", "Raw meat", "생고기"),
                ("item_leatherscraps", "Leather scraps", "가죽 조각"),
                ("item_trophy_boar", "Boar trophy", "멧돼지 트로피"),
                ("item_trollhide", "Troll hide", "트롤 가죽"),
                ("item_trophy_frosttroll", "Troll trophy", "트롤 트로피"),
                ("item_bonefragments", "Bone fragments", "뼛조각"),
                ("item_knife_flint", "Flint knife", "부싯돌 칼"),
                ("item_knife_copper", "Copper knife", "구리 칼"),
                ("item_raspberries", "Raspberries", "산딸기"),
                ("item_flint", "Flint", "부싯돌"),
                ("item_weight", "Weight", "무게"),
                ("item_durability", "Durability", "내구도"),
            };
            var loc = Localization.instance;
            // Each language is selected while its words are added; English comes last, so it is
            // the selected language once Build returns.
            foreach (var lang in new[] { "Korean", "English" })
            {
                loc.SetLanguage(lang);
                foreach (var w in words) loc.AddWord(w.key, lang == "Korean" ? w.ko : w.en);
            }
        }

        // ---------------------------------------------------------------- prefabs

        private GameObject NewPrefab(string name, string layer, bool networked = true)
        {
            var go = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
            go.transform.SetParent(PrefabRoot.transform, false);
            // Effects pass networked: false and get no ZNetView, so Host's FreeSpot and "look",
            // which only see networked objects, ignore them.
            if (networked) go.AddComponent<ZNetView>();
            _prefabs.Add(go);
            _byName[name] = go;
            return go;
        }

        private static Material NewMaterial(string property, Color color)
        {
            // Every material uses the same shader and sets just one colour property, which is one
            // of the three names Host's Tint looks for.
            var mat = new Material(Shader.Find("Custom/Creature"));
            mat.SetColor(property, color);
            return mat;
        }

        private static void AddRenderer<T>(GameObject go, Vector3 size, Material mat) where T : Renderer
        {
            var r = go.AddComponent<T>();
            // Bounds are centred on the object itself, with the given full size.
            r.localBounds = new Bounds(Vector3.zero, size);
            r.sharedMaterial = mat;
        }

        private GameObject Effect(string name, bool sound, bool visual)
        {
            var go = NewPrefab(name, "effect", networked: false);
            if (sound) go.AddComponent<AudioSource>();
            if (visual)
            {
                go.AddComponent<ParticleSystem>();
                AddRenderer<MeshRenderer>(go, Vector3.one * 0.2f, NewMaterial("_Color", Color.red));
            }
            return go;
        }

        private static EffectList Effects(params GameObject[] prefabs)
        {
            // One EffectData per prefab, in argument order, with only the prefab filled in.
            var list = new EffectList { m_effectPrefabs = new EffectList.EffectData[prefabs.Length] };
            for (int i = 0; i < prefabs.Length; i++) list.m_effectPrefabs[i] = new EffectList.EffectData { m_prefab = prefabs[i] };
            return list;
        }

        private ItemDrop Item(string name, string token, ItemDrop.ItemData.ItemType type, float weight, int maxStack)
        {
            var go = NewPrefab(name, "item");
            var drop = go.AddComponent<ItemDrop>();
            // Every item prefab holds a stack of one, and its description token is the name token
            // plus "_description", e.g. "$item_flint_description".
            drop.m_itemData.m_stack = 1;
            drop.m_itemData.m_shared = new ItemDrop.ItemData.SharedData
            {
                m_name = token,
                m_description = token + "_description",
                m_itemType = type,
                m_weight = weight,
                m_maxStackSize = maxStack,
            };
            go.AddComponent<Rigidbody>();
            go.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
            AddRenderer<MeshRenderer>(go, Vector3.one * 0.3f, NewMaterial("_Color", Color.white));
            _items.Add(go);
            return drop;
        }

        private void Knife(string name, string token, float slash, float pierce, float durability, EffectList hit)
        {
            // Knives are one-handed, weigh 0.3, do not stack, and start at full durability with
            // equal slash and pierce, e.g. flint at 8/8 with 100 durability.
            var data = Item(name, token, ItemDrop.ItemData.ItemType.OneHandedWeapon, 0.3f, 1).m_itemData;
            data.m_durability = durability;
            data.m_shared.m_skillType = Skills.SkillType.Knives;
            data.m_shared.m_useDurability = true;
            data.m_shared.m_maxDurability = durability;
            data.m_shared.m_damages.m_slash = slash;
            data.m_shared.m_damages.m_pierce = pierce;
            data.m_shared.m_hitEffect = hit;
        }

        private void BuildPrefabs()
        {
            var bloodHit = Effect("vfx_blood_hit", sound: false, visual: true);
            var hitSound = Effect("sfx_hit", sound: true, visual: true);
            var knifeHit = Effect("sfx_knife_hit", sound: true, visual: false);
            var pickFx = Effect("vfx_pickable_pick", sound: false, visual: true);

            var meat = Item("RawMeat", "$item_meat_raw", ItemDrop.ItemData.ItemType.Consumable, 0.5f, 20);
            var scraps = Item("LeatherScraps", "$item_leatherscraps", ItemDrop.ItemData.ItemType.Material, 0.5f, 50);
            var boarTrophy = Item("TrophyBoar", "$item_trophy_boar", ItemDrop.ItemData.ItemType.Trophy, 2f, 20);
            var hide = Item("TrollHide", "$item_trollhide", ItemDrop.ItemData.ItemType.Material, 2f, 50);
            var trollTrophy = Item("TrophyFrostTroll", "$item_trophy_frosttroll", ItemDrop.ItemData.ItemType.Trophy, 2f, 20);
            var bones = Item("BoneFragments", "$item_bonefragments", ItemDrop.ItemData.ItemType.Material, 0.5f, 50);
            Knife("KnifeFlint", "$item_knife_flint", 8f, 8f, 100f, Effects(knifeHit));
            Knife("KnifeCopper", "$item_knife_copper", 12f, 12f, 150f, Effects(knifeHit));
            var berries = Item("Raspberry", "$item_raspberries", ItemDrop.ItemData.ItemType.Consumable, 0.25f, 50);
            var flint = Item("Flint", "$item_flint", ItemDrop.ItemData.ItemType.Material, 1f, 50);

            var bloodFx = Effects(bloodHit, hitSound);
            // Each drop tuple is (item, min, max, chance, level-multiplier flag): a Boar drops 1–2
            // meat and 1–2 scraps every time, and a trophy with chance 0.1 that is also the only
            // flagged drop.
            Creature("Boar", "$enemy_boar", 10f, false, 1f, bloodFx,
                (meat, 1, 2, 1f, false), (scraps, 1, 2, 1f, false), (boarTrophy, 1, 1, 0.1f, true));
            Creature("Troll", "$enemy_troll", 600f, false, 2f, bloodFx,
                (hide, 4, 6, 1f, false), (trollTrophy, 1, 1, 1f, true));
            // Eikthyr is the one boss, which also gives its ragdoll a mesh-collider chest; Troll
            // gets one from its size of 2, while Boar (1) and Blob (0.8) do not.
            Creature("Eikthyr", "$enemy_eikthyr", 500f, true, 1.8f, bloodFx, (hide, 3, 3, 1f, false));
            Creature("Blob", "$enemy_blob", 50f, false, 0.8f, bloodFx, (scraps, 1, 1, 1f, false));

            // Remains yield one bone fragment per pick; the bush yields three raspberries and has
            // a 100-minute respawn, and the flint pickable points straight at the Flint ItemDrop
            // through PickableItem.
            var remains = NewPrefab("Pickable_ForestCryptRemains01", "piece");
            var pick = remains.AddComponent<Pickable>();
            pick.m_itemPrefab = bones.gameObject;
            pick.m_amount = 1;
            pick.m_pickEffector = Effects(pickFx);
            AddRenderer<MeshRenderer>(remains, new Vector3(1.2f, 0.4f, 0.8f), NewMaterial("_Color", Color.white));
            remains.AddComponent<BoxCollider>().size = new Vector3(1.2f, 0.4f, 0.8f);

            var bush = NewPrefab("RaspberryBush", "piece");
            var bushPick = bush.AddComponent<Pickable>();
            bushPick.m_itemPrefab = berries.gameObject;
            bushPick.m_amount = 3;
            bushPick.m_respawnTimeMinutes = 100f;
            bushPick.m_pickEffector = Effects(pickFx);
            AddRenderer<MeshRenderer>(bush, Vector3.one, NewMaterial("_Color", Color.green));
            bush.AddComponent<SphereCollider>().radius = 0.5f;

            var flintPick = NewPrefab("Pickable_Flint", "item");
            flintPick.AddComponent<PickableItem>().m_itemPrefab = flint;
            AddRenderer<MeshRenderer>(flintPick, Vector3.one * 0.3f, NewMaterial("_Color", Color.grey));
            flintPick.AddComponent<SphereCollider>().radius = 0.2f;

            // Carcasses get only a networked root, a renderer and a box collider, with no
            // Hoverable, Pickable or drops of their own.
            Carcass("asksvin_carrion2", new Vector3(2.4f, 0.6f, 1.6f));
            Carcass("lox_ribs", new Vector3(3.6f, 1.2f, 2f));
        }

        private void Carcass(string name, Vector3 size)
        {
            var go = NewPrefab(name, "piece");
            AddRenderer<MeshRenderer>(go, size, NewMaterial("_Color", new Color(0.9f, 0.85f, 0.7f)));
            go.AddComponent<BoxCollider>().size = size;
        }

        private void Creature(string name, string token, float health, bool boss, float size, EffectList hitEffects,
            params (ItemDrop item, int min, int max, float chance, bool levelMultiplier)[] drops)
        {
            // The ragdoll prefab is built first because it becomes the creature's only death
            // effect.
            var ragdoll = Ragdoll(name + "_ragdoll", size, boss);

            var go = NewPrefab(name, "character");
            var character = go.AddComponent<Character>();
            character.m_name = token;
            character.m_health = health;
            character.m_boss = boss;
            character.m_hitEffects = hitEffects;
            character.m_deathEffects = Effects(ragdoll);
            var characterDrop = go.AddComponent<CharacterDrop>();
            foreach (var d in drops)
            {
                characterDrop.m_drops.Add(new CharacterDrop.Drop
                {
                    m_prefab = d.item.gameObject,
                    m_amountMin = d.min,
                    m_amountMax = d.max,
                    m_chance = d.chance,
                    m_levelMultiplier = d.levelMultiplier,
                });
            }
            var body = go.AddComponent<CapsuleCollider>();
            // The capsule scales with size: at size 2 it has radius 0.8, height 2.4 and centre 1.2
            // m up.
            body.radius = 0.4f * size;
            body.height = 1.2f * size;
            body.center = new Vector3(0f, 0.6f * size, 0f);
        }

        // A ragdoll: a root with ZNetView and Ragdoll, and bones that carry a Rigidbody, a collider
        // and a renderer. The large creatures' chest has a mesh collider, which the corpse proxies
        // cannot copy, so their corpses get the body-centre safety sphere too.
        private GameObject Ragdoll(string name, float size, bool meshChest)
        {
            var go = NewPrefab(name, "ragdoll");
            go.AddComponent<Ragdoll>();
            // Bones scale with size: at size 1 the hips are a 0.9 m capsule of radius 0.25 and the
            // head a sphere of radius 0.18, each with its own colour property.
            Bone(go.transform, "Hips", new Vector3(0f, 0.25f, 0f) * size, 0.25f * size, 0.9f * size, "_Color");
            Bone(go.transform, "Head", new Vector3(0f, 0.3f, 0.6f) * size, 0.18f * size, 0f, "_EmissionColor");
            // The chest gets zero radius and height, so Bone gives it no capsule or sphere, and
            // the mesh collider is its only collider.
            if (meshChest || size > 1.5f)
            {
                var chest = Bone(go.transform, "Chest", new Vector3(0f, 0.3f, 0.3f) * size, 0f, 0f, "_TintColor");
                chest.AddComponent<MeshCollider>();
            }
            return go;
        }

        private static GameObject Bone(Transform parent, string name, Vector3 localPos, float radius, float height, string colorProperty)
        {
            var bone = new GameObject(name) { layer = LayerMask.NameToLayer("ragdoll") };
            bone.transform.SetParent(parent, false);
            bone.transform.localPosition = localPos;
            bone.AddComponent<Rigidbody>();
            // A positive height gives a capsule lying along z (direction 2); otherwise a positive
            // radius gives a sphere, and if both are zero, no primitive collider is added.
            if (height > 0f)
            {
                var capsule = bone.AddComponent<CapsuleCollider>();
                capsule.radius = radius;
                capsule.height = height;
                capsule.direction = 2;
            }
            else if (radius > 0f)
            {
                bone.AddComponent<SphereCollider>().radius = radius;
            }
            // Render bounds are at least 0.3 m wide: hips at size 1 give extent 0.9 and bounds
            // (0.9, 0.6, 0.9), while the zero-sized chest gets (0.3, 0.1, 0.3).
            float extent = Mathf.Max(radius * 2f, height, 0.3f);
            AddRenderer<SkinnedMeshRenderer>(bone, new Vector3(extent, radius * 2f + 0.1f, extent), NewMaterial(colorProperty, new Color(0.5f, 0.35f, 0.3f)));
            return bone;
        }

        // ---------------------------------------------------------------- scene

        private void BuildGui()
        {
            var guiGo = new GameObject("InventoryGui", typeof(RectTransform));
            // Built inactive so that m_playerGrid and its root are already assigned when the GUI
            // is activated.
            guiGo.SetActive(false);
            var gui = guiGo.AddComponent<InventoryGui>();
            var gridGo = new GameObject("PlayerGrid", typeof(RectTransform));
            gridGo.transform.SetParent(guiGo.transform, false);
            var grid = gridGo.AddComponent<InventoryGrid>();
            var root = new GameObject("Root", typeof(RectTransform));
            root.transform.SetParent(gridGo.transform, false);
            grid.m_gridRoot = (RectTransform)root.transform;
            gui.m_playerGrid = grid;
            guiGo.SetActive(true);

            // The hotbar starts with no child objects of its own; Host reads its children as
            // numbered slots.
            new GameObject("HotKeyBar", typeof(RectTransform)).AddComponent<HotkeyBar>();
        }

        /// <summary>
        /// Each row gives a bone name, its parent's name, its humanoid bone and its local offset.
        /// Parents come before children because BuildPlayer looks each parent up as it goes, with
        /// "" standing for the Visual object. For example, the head ends up 1 + 0.2 + 0.2 + 0.35 =
        /// 1.75 m above Visual.
        /// </summary>
        private static readonly (string name, string parent, HumanBodyBones human, Vector3 pos)[] Skeleton =
        {
            ("Hips", "", HumanBodyBones.Hips, new Vector3(0f, 1f, 0f)),
            ("Spine", "Hips", HumanBodyBones.Spine, new Vector3(0f, 0.2f, 0f)),
            ("Chest", "Spine", HumanBodyBones.Chest, new Vector3(0f, 0.2f, 0f)),
            ("Head", "Chest", HumanBodyBones.Head, new Vector3(0f, 0.35f, 0f)),
            ("LeftShoulder", "Chest", HumanBodyBones.LeftShoulder, new Vector3(-0.1f, 0.25f, 0f)),
            ("LeftArm", "LeftShoulder", HumanBodyBones.LeftUpperArm, new Vector3(-0.15f, 0f, 0f)),
            ("LeftForeArm", "LeftArm", HumanBodyBones.LeftLowerArm, new Vector3(-0.28f, 0f, 0f)),
            ("LeftHand", "LeftForeArm", HumanBodyBones.LeftHand, new Vector3(-0.25f, 0f, 0f)),
            ("RightShoulder", "Chest", HumanBodyBones.RightShoulder, new Vector3(0.1f, 0.25f, 0f)),
            ("RightArm", "RightShoulder", HumanBodyBones.RightUpperArm, new Vector3(0.15f, 0f, 0f)),
            ("RightForeArm", "RightArm", HumanBodyBones.RightLowerArm, new Vector3(0.28f, 0f, 0f)),
            ("RightHand", "RightForeArm", HumanBodyBones.RightHand, new Vector3(0.25f, 0f, 0f)),
        };

        private void BuildPlayer()
        {
            var go = new GameObject("Player") { layer = LayerMask.NameToLayer("character") };
            // Built inactive and activated only after its components and skeleton are in place.
            go.SetActive(false);
            go.AddComponent<ZNetView>();
            var player = go.AddComponent<Player>();
            player.m_playerName = "Viking";
            go.AddComponent<VisEquipment>();
            var skills = go.AddComponent<Skills>();
            // Knives is the only skill defined, and its icon is a bare sprite named "KnivesIcon".
            skills.m_skills.Add(new Skills.SkillDef { m_skill = Skills.SkillType.Knives, m_icon = new Sprite { name = "KnivesIcon" } });
            var body = go.AddComponent<CapsuleCollider>();
            body.radius = 0.4f;
            body.height = 1.8f;
            body.center = new Vector3(0f, 0.9f, 0f);

            var visual = new GameObject("Visual");
            visual.transform.SetParent(go.transform, false);
            var bones = new Dictionary<string, Transform> { [""] = visual.transform };
            var human = new List<HumanBone>();
            foreach (var b in Skeleton)
            {
                var t = new GameObject(b.name).transform;
                t.SetParent(bones[b.parent], false);
                t.localPosition = b.pos;
                bones[b.name] = t;
                // Each humanoid mapping pairs a bone name with the HumanBodyBones name as ToString
                // gives it, e.g. "LeftUpperArm" for the bone called LeftArm.
                human.Add(new HumanBone { boneName = b.name, humanName = b.human.ToString() });
            }
            var animator = visual.AddComponent<Animator>();
            animator.avatar = AvatarBuilder.BuildHumanAvatar(visual, new HumanDescription { human = human.ToArray() });
            // The controller holds just three named clips and nothing else.
            animator.runtimeAnimatorController = new RuntimeAnimatorController
            {
                animationClips = new[]
                {
                    new AnimationClip { name = "Cooking" },
                    new AnimationClip { name = "Workbench" },
                    new AnimationClip { name = "Forge" },
                },
            };

            go.SetActive(true);
            // Made local player after activation, and published through Player only once it is
            // fully set up.
            player.SetLocalPlayer();
            Player = player;
        }
    }
}
