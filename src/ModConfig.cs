/*
 * Declares the mod's settings as static BepInEx config entries and fills all of them in one Bind
 * call, which takes a ConfigFile. Each entry goes through Jotunn's BindConfig extension with a
 * default, a bilingual description, an optional AcceptableValueRange and a synced flag. The synced
 * flag separates shared gameplay rules from each client's own input, visual and logging
 * preferences. Right after each binding, ConfigDisplayLocalization.Register receives that entry
 * and a bilingual label. Bind also swaps one outdated default of the bone pile exclusion list for
 * the current list as soon as that entry is bound.
 */
using BepInEx.Configuration;
using Jotunn.Extensions;
using UnityEngine;

namespace CorpseHarvest
{
    /// <summary>
    /// All user-tunable settings.
    /// </summary>
    internal static class ModConfig
    {
        /// <summary>
        /// Every field here stays null until Bind assigns it, so reading Value earlier throws a
        /// NullReferenceException. Bind must therefore run before any code that reads these
        /// settings.
        /// </summary>
        public static ConfigEntry<bool> Enabled;
        public static ConfigEntry<bool> EnableLogs;

        /// <summary>
        /// These fields, along with HarvestKnifeKey further down, are bound under the "Interaction"
        /// section of the config file. In that group, only MaxWorkDistance, CorpseLifetime,
        /// ExpiryLootFraction and CancelOnAction are synced.
        /// </summary>
        public static ConfigEntry<bool> HoldToWork;
        public static ConfigEntry<float> MaxWorkDistance;
        public static ConfigEntry<float> CorpseLifetime;
        public static ConfigEntry<float> ExpiryLootFraction;
        public static ConfigEntry<HarvestHandMotionKind> HarvestHandMotion;
        public static ConfigEntry<float> HarvestHandMotionSpeed;
        public static ConfigEntry<float> HarvestHandMotionStrength;
        public static ConfigEntry<bool> ShowHarvestKnifeInHand;
        public static ConfigEntry<bool> CancelOnAction;

        /// <summary>
        /// These are bound under "Harvesting", except HarvestKnifeKey, which lands in
        /// "Interaction". A user looking for the key setting finds it there rather than next to the
        /// harvest timings.
        /// </summary>
        public static ConfigEntry<float> BaseHarvestTime;
        public static ConfigEntry<float> KnifeSpeedMaxMultiplier;
        public static ConfigEntry<float> KnifeReferenceDamage;
        public static ConfigEntry<float> BareHandTimeMultiplier;
        public static ConfigEntry<float> KnivesXpPerHarvest;
        public static ConfigEntry<float> KnifeDurabilityPerHarvest;
        public static ConfigEntry<bool> SaveHarvestProgress;
        /// <summary>
        /// Stored as a Unity KeyCode, so the config file holds the enum member's name, and only
        /// values that parse as a KeyCode load.
        /// </summary>
        public static ConfigEntry<KeyCode> HarvestKnifeKey;

        /// <summary>
        /// Jackpot and trophy tuning. None of the three entries has an AcceptableValueRange, so any
        /// float read from the file is kept as written.
        /// </summary>
        public static ConfigEntry<float> JackpotMaxChance;
        public static ConfigEntry<float> JackpotMaxMultiplier;
        public static ConfigEntry<float> TrophyChanceMaxMultiplier;

        /// <summary>
        /// Both highlight entries are client-only (synced: false), so each player keeps their own
        /// tint choice.
        /// </summary>
        public static ConfigEntry<bool> HighlightEnabled;
        public static ConfigEntry<string> HighlightColorHex;

        /// <summary>
        /// ExcludedCreatures is bound under "Classification". The health override and size entries
        /// that follow are bound under "Harvesting", even though they are grouped here.
        /// </summary>
        public static ConfigEntry<string> ExcludedCreatures;
        public static ConfigEntry<string> CreatureHealthOverrides;
        public static ConfigEntry<bool> SizeScalingEnabled;
        public static ConfigEntry<float> SizeReferenceHealth;
        public static ConfigEntry<float> SizeMinMultiplier;
        public static ConfigEntry<float> SizeMaxMultiplier;

        /// <summary>
        /// A free-form string of "health:damage" pairs. It is kept exactly as typed here, and
        /// nothing in this class parses or checks its format.
        /// </summary>
        public static ConfigEntry<string> ToughCreatureTiers;
        public static ConfigEntry<float> WeakKnifeMinYield;

        public static ConfigEntry<float> DurabilitySaveMaxChance;

        public static ConfigEntry<bool> AutoLootEnabled;
        /// <summary>
        /// The only integer entries are this one and BonePileBoneFragments. Both carry an
        /// AcceptableValueRange&lt;int&gt;, so BepInEx clamps out-of-range file values into 0..100
        /// and 0..50 respectively.
        /// </summary>
        public static ConfigEntry<int> AutoLootSkillLevel;
        public static ConfigEntry<bool> PickablesToInventory;
        public static ConfigEntry<string> PickablesToInventoryExcluded;

        /// <summary>
        /// Freshness and bone pile settings follow. They are all synced, so the shared value
        /// applies to everyone.
        /// </summary>
        public static ConfigEntry<bool> FreshnessEnabled;
        public static ConfigEntry<float> FreshDurationFraction;
        public static ConfigEntry<float> FreshnessMinYield;

        public static ConfigEntry<bool> BonePileEnabled;
        public static ConfigEntry<float> BonePileLifetime;
        public static ConfigEntry<int> BonePileBoneFragments;
        public static ConfigEntry<string> BonePileExcludedCreatures;
        public static ConfigEntry<float> BonePileHeight;
        public static ConfigEntry<float> BonePileLargeCreatureSize;
        public static ConfigEntry<float> BonePileSmallCreatureSize;
        public static ConfigEntry<string> BonePileBeastCreatures;
        public static ConfigEntry<float> BeastBonePileSize;

        /// <summary>
        /// Both effect entries are client-only, so one player's pulses never change another's.
        /// </summary>
        public static ConfigEntry<bool> HarvestEffectsEnabled;
        public static ConfigEntry<float> HarvestEffectInterval;

        // Superseded by DefaultBonePileExcludedCreatures. Only used by the load-time migration below, so a
        // user who still has the unmodified pre-1.1.0 value gets upgraded automatically. A customized list
        // (anything other than this exact string) is left alone — never overwritten.
        private const string LegacyBonePileExcludedCreaturesDefault =
            "Blob, BlobElite, BlobTar, StoneGolem, SurtlingCore, Surtling, Leech, LeechCave, Mosquito, Tick1, Seeker, SeekerBrute, SeekerQueen, Gjall";

        /// <summary>
        /// Serves both as the bind default for BonePileExcludedCreatures and as the value written
        /// by the migration in Bind. Because of that, a fresh install and a migrated one end up
        /// with the identical list. Names are separated by ", ", and the adjacent string literals
        /// join into one constant.
        /// </summary>
        private const string DefaultBonePileExcludedCreatures =
            "Blob, BlobElite, BlobTar, BlobFrost, BlobLava, BlobMork, BlobMorkMini, BlobAspect, " +
            "StoneGolem, Surtling, " +
            "Ghost, Ghost_old, Ghost_sleeping, Ghost_Void, Wraith, FrostWisp, Mistile, " +
            "Abomination, TentaRoot, TentaRoot_wild, Aspect_TentaRoot, Tendril, Tendril_back, " +
            "Leech, Leech_cave, Deathsquito, Tick, Seeker, SeekerBrood, SeekerBrute, Gjall, " +
            "ObsidianGolem_TW, HelWraith_TW, TrainingDummy, piece_TrainingDummy";

        // Creatures that leave an animal-bones pile instead of the human-remains one.
        private const string DefaultBonePileBeastCreatures =
            "Boar, Boar_piggy, Deer, Deer_White, Neck, Wolf, Wolf_cub, Ulv, Bjorn, Bjorn_sleeping, Unbjorn, " +
            "Lox, Lox_Calf, Hare, Moose, Moose_calf, Asksvin, Asksvin_hatchling, Fox_TW, FoxCub_TW, " +
            "RazorbackPiggy_TW, RottingElk_TW, GrizzlyBear_TW, GrizzlyBearCub_TW, Sheep_TW";

        /// <summary>
        /// Binds every entry in turn, each followed by its label registration. Order within Bind
        /// only matters for the migration, which has to come after BonePileExcludedCreatures is
        /// bound, because the entry's Value only reflects the file once BindConfig has run.
        /// </summary>
        public static void Bind(ConfigFile cfg)
        {
            // Synced, so the shared value decides whether corpses are held for harvesting at all.
            // When it is off, the description promises vanilla instant drops.
            Enabled = cfg.BindConfig("General", "Enabled", true,
                "Master switch. When off, corpses drop loot the vanilla way.\n전체 켜기/끄기. 끄면 시체가 바닐라처럼 즉시 전리품을 드랍합니다.",
                synced: true);
            ConfigDisplayLocalization.Register(Enabled, "활성화 (Enabled)");

            // Not synced, so each client turns its own diagnostics on or off without affecting
            // others.
            EnableLogs = cfg.BindConfig("General", "Enable Logs", false,
                "Print info/warning diagnostics to the BepInEx console and Player.log. Client-only.\nBepInEx 콘솔과 Player.log에 정보/경고 진단 로그를 남깁니다. 클라이언트 전용.",
                synced: false);
            ConfigDisplayLocalization.Register(EnableLogs, "로그 활성화 (Enable Logs)");

            // An input preference kept per client. The description covers both modes: hold-to-work
            // cancels on release, and toggle mode cancels on a second Use press, an attack or
            // walking away.
            HoldToWork = cfg.BindConfig("Interaction", "Hold To Work", false,
                "When on, hold the Use key to work a corpse (releasing cancels). When off, a single Use press starts the work and it continues on its own — press Use again, attack, or walk away to cancel. Client-only input preference.\n켜면 Use 키를 계속 눌러야 시체를 해체합니다(떼면 취소). 끄면 한 번만 눌러도 자동으로 진행됩니다 — 다시 누르거나 공격하거나 멀어지면 취소됩니다. 클라이언트 전용 입력 설정.",
                synced: false);
            ConfigDisplayLocalization.Register(HoldToWork, "길게 눌러 해체 (Hold To Work)");

            // No range is attached, so zero or negative values from the file are accepted as
            // written. The default of 5 is described as equal to the game's own interact distance,
            // so a session started at the edge of reach is not cancelled at once.
            MaxWorkDistance = cfg.BindConfig("Interaction", "Max Work Distance", 5f,
                "If you move further than this from the nearest part of the corpse while working, the action cancels. Default matches vanilla's own interact distance (Player.m_maxInteractDistance = 5m) so starting a session never immediately cancels.\n해체 중 시체의 가장 가까운 부위로부터 이 거리보다 멀어지면 해체가 취소됩니다. 기본값은 바닐라 자체 상호작용 거리(Player.m_maxInteractDistance = 5m)와 같아서 시작하자마자 취소되지 않습니다.",
                synced: true);
            ConfigDisplayLocalization.Register(MaxWorkDistance, "최대 작업 거리 (Max Work Distance)");

            // The default of 1800 seconds is a 30-minute corpse lifetime. It also scales the
            // freshness curve below, through FreshDurationFraction.
            CorpseLifetime = cfg.BindConfig("Interaction", "Corpse Lifetime", 1800f,
                "Seconds any harvestable corpse lingers before it rots away (un-worked loot is reduced per Expiry Loot Fraction). Replaces the short vanilla ragdoll despawn timer.\n해체 가능한 시체가 썩어 사라지기까지 유지되는 시간(초)입니다(해체하지 않으면 Expiry Loot Fraction만큼 전리품이 줄어듭니다). 바닐라의 짧은 시체 소멸 타이머를 대신합니다.",
                synced: true);
            ConfigDisplayLocalization.Register(CorpseLifetime, "시체 유지 시간 (Corpse Lifetime)");

            // Worked example from the description: a stashed stack of 3 at the 0.5 default gives
            // 1.5, so 1 unit is guaranteed and there is a 50% chance of a second. A stack of 1
            // gives 0.5, which means a coin flip and possibly nothing. No range is attached.
            ExpiryLootFraction = cfg.BindConfig("Interaction", "Expiry Loot Fraction", 0.5f,
                "Fraction of each stashed drop stack a corpse still drops if it rots away un-worked. The integer part is guaranteed, the remainder is a chance of one more unit (can be 0 — no minimum is guaranteed).\n해체하지 않고 썩은 시체가 그래도 드랍하는, 저장된 전리품 묶음별 비율입니다. 정수 부분은 확정 지급, 나머지는 하나 더 나올 확률로 처리됩니다(0이 될 수 있음 — 최소 보장 없음).",
                synced: true);
            ConfigDisplayLocalization.Register(ExpiryLootFraction, "부패 시 전리품 비율 (Expiry Loot Fraction)");

            // An enum entry, stored in the file by member name. The description lists None,
            // Cauldron, Workbench and Forge as the choices, with Workbench as the default.
            HarvestHandMotion = cfg.BindConfig("Interaction", "Harvest Hand Motion", HarvestHandMotionKind.Workbench,
                "Which crafting-animation overlay (arms only — shoulders/upper arms/forearms/hands) plays on top of the crouching pose while harvesting on solid ground (None/Cauldron/Workbench/Forge). No effect while swimming, on a ship, attached/riding, or whenever the game would immediately clear crouching anyway (no stamina, etc. — no pose is used there either). Visible to every other player too (see Harvest Hand Motion Speed/Strength). Client-only visual preference (your own choice, but everyone sees the result the same way).\n해체 중(땅 위, 웅크리는 자세일 때만) 팔(어깨·위팔·아래팔·손목)에만 덮어 재생할 손동작입니다(None/Cauldron/Workbench/Forge). 수영·배 위·탑승 중이거나, 게임이 웅크리기를 곧바로 풀어버리는 상태(스태미나 없음 등 — 이때도 자세 자체가 없음)에는 영향 없습니다. 다른 플레이어 화면에도 그대로 보입니다(Harvest Hand Motion Speed/Strength 참고). 클라이언트 전용 설정(본인이 고르지만 결과는 모두에게 동일하게 보임).",
                synced: false);
            ConfigDisplayLocalization.Register(HarvestHandMotion, "해체 손동작 (Harvest Hand Motion)");

            // The AcceptableValueRange makes BepInEx clamp loaded or assigned values into 0.5..2.
            // For example, a file value of 3 is read back as 2.
            HarvestHandMotionSpeed = cfg.BindConfig("Interaction", "Harvest Hand Motion Speed", 1f,
                "Playback speed of the arm-motion overlay clip. 1 = normal speed. Visible to every other player too. Client-only.\n해체 팔 동작 클립의 재생 속도입니다. 1 = 보통 속도. 다른 플레이어 화면에도 그대로 보입니다. 클라이언트 전용.",
                synced: false, acceptableValues: new AcceptableValueRange<float>(0.5f, 2.0f));
            ConfigDisplayLocalization.Register(HarvestHandMotionSpeed, "해체 손동작 속도 (Harvest Hand Motion Speed)");

            // Clamped into 0.3..1, so the arm overlay can never be blended below 30% or above the
            // full clip pose.
            HarvestHandMotionStrength = cfg.BindConfig("Interaction", "Harvest Hand Motion Strength", 1f,
                "How much the arm-motion overlay clip replaces the crouching pose's own arms. 1 = full clip pose; lower values leave more of the crouching arm pose showing through. Visible to every other player too. Client-only.\n해체 팔 동작 클립이 웅크린 팔 자세를 얼마나 덮을지입니다. 1 = 클립 팔 자세 그대로, 낮출수록 웅크린 팔 자세가 더 남습니다. 다른 플레이어 화면에도 그대로 보입니다. 클라이언트 전용.",
                synced: false, acceptableValues: new AcceptableValueRange<float>(0.3f, 1f));
            ConfigDisplayLocalization.Register(HarvestHandMotionStrength, "해체 손동작 세기 (Harvest Hand Motion Strength)");

            // Client-only. The description states this is purely visual, and nothing is actually
            // equipped or unequipped.
            ShowHarvestKnifeInHand = cfg.BindConfig("Interaction", "Show Harvest Knife In Hand", true,
                "Show the tagged harvest knife (or an empty hand bare-handed) in your right hand while harvesting, hiding whatever was equipped there (and in the left hand) — visual only, nothing is actually equipped or unequipped. Client-only.\n해체 중 지정한 해체용 칼(맨손이면 빈손)을 오른손에 표시하고, 원래 들고 있던 것(왼손 포함)은 감춥니다 — 보이는 모양만 바뀌며 실제로 장착/해제되지 않습니다. 클라이언트 전용.",
                synced: false);
            ConfigDisplayLocalization.Register(ShowHarvestKnifeInHand, "손에 해체용 칼 표시 (Show Harvest Knife In Hand)");

            // Synced even though it concerns input, so the shared value decides for every player
            // whether movement, combat actions or a broken crouch pose cancel a harvest.
            CancelOnAction = cfg.BindConfig("Interaction", "Cancel On Action", true,
                "Moving (real movement input, gamepad included), blocking, attacking, dodging, or jumping — or the crouching pose itself breaking for any reason (losing stamina, running, sitting, being hit, etc.) — cancels an in-progress harvest (progress up to that point is saved — see Save Harvest Progress). A short grace period right after starting prevents the opening Use press itself from cancelling. Off reverts to distance/Use-key cancellation only, exactly as before — the pose breaking no longer cancels either.\n이동(게임패드 포함, 실제 이동 입력 기준)/막기/공격/구르기/점프를 하거나, 웅크리기 자세 자체가 어떤 이유로든(스태미나 소진, 달리기, 앉기, 피격 등) 풀리면 해체가 취소됩니다(그때까지의 진행도는 저장됨 — Save Harvest Progress 참고). 시작 직후 짧은 유예시간 동안은 취소되지 않습니다. 끄면 이전처럼 거리/Use 키로만 취소되며, 자세가 풀려도 계속 진행됩니다.",
                synced: true);
            ConfigDisplayLocalization.Register(CancelOnAction, "동작 시 취소 (Cancel On Action)");

            // Worked example from the descriptions: bare-handed, 4 s × BareHandTimeMultiplier 3
            // gives 12 s. With a knife at or above KnifeReferenceDamage, the 2× speed bonus brings
            // it to 2 s. Size scaling then multiplies either result.
            BaseHarvestTime = cfg.BindConfig("Harvesting", "Base Harvest Time", 4f,
                "Base seconds to harvest a corpse, before the knife speed multiplier or bare-hand multiplier is applied.\n칼 속도 배수나 맨손 배수를 적용하기 전, 시체를 해체하는 기본 시간(초)입니다.",
                synced: true);
            ConfigDisplayLocalization.Register(BaseHarvestTime, "기본 해체 시간 (Base Harvest Time)");

            // Clamped into 1..4. At the floor of 1, a strong knife gives no speed bonus over base
            // time.
            KnifeSpeedMaxMultiplier = cfg.BindConfig("Harvesting", "Knife Speed Max Multiplier", 2f,
                "Harvest speed multiplier at/above Knife Reference Damage (1 = no bonus).\nKnife Reference Damage 이상일 때의 최대 해체 속도 배수입니다(1 = 보너스 없음).",
                synced: true, acceptableValues: new AcceptableValueRange<float>(1f, 4f));
            ConfigDisplayLocalization.Register(KnifeSpeedMaxMultiplier, "칼 속도 최대 배수 (Knife Speed Max Multiplier)");

            // The full speed bonus is reached at this summed physical damage (slash, pierce and
            // blunt, including upgrades). No range is attached to this value.
            KnifeReferenceDamage = cfg.BindConfig("Harvesting", "Knife Reference Damage", 100f,
                "Knife physical damage (slash+pierce+blunt, incl. upgrades) that maps to the full speed bonus.\n최대 속도 보너스를 받기 위한 칼의 물리 공격력(참격+관통+타격, 강화 포함) 기준값입니다.",
                synced: true);
            ConfigDisplayLocalization.Register(KnifeReferenceDamage, "칼 기준 공격력 (Knife Reference Damage)");

            // Applies only when no usable tagged harvest knife is set. The description says other
            // knives in the inventory are ignored.
            BareHandTimeMultiplier = cfg.BindConfig("Harvesting", "Bare Hand Time Multiplier", 3f,
                "Multiplier on Base Harvest Time when harvesting bare-handed (no usable tagged harvest knife — see Harvest Knife Key). Other knives in the backpack don't count.\n맨손으로 해체할 때(사용 가능한 해체용 칼이 지정되어 있지 않을 때 — Harvest Knife Key 참고) Base Harvest Time에 곱해지는 배수입니다. 가방 속 다른 칼은 영향을 주지 않습니다.",
                synced: true);
            ConfigDisplayLocalization.Register(BareHandTimeMultiplier, "맨손 시간 배수 (Bare Hand Time Multiplier)");

            // Per the description, this is granted only for tagged-knife harvests. Bare-handed
            // harvests give no XP, whatever this value is.
            KnivesXpPerHarvest = cfg.BindConfig("Harvesting", "Knives XP Per Harvest", 1f,
                "Knives skill XP granted per successful knife harvest (tagged knife only). Bare-handed harvests grant none.\n칼로 해체에 성공할 때마다(지정한 해체용 칼일 때만) 지급되는 Knives 기술 경험치입니다. 맨손 해체는 경험치를 주지 않습니다.",
                synced: true);
            ConfigDisplayLocalization.Register(KnivesXpPerHarvest, "해체당 칼 기술 경험치 (Knives XP Per Harvest)");

            // Per the description, 0 disables the drain and durability never drops below zero.
            // DurabilitySaveMaxChance can skip the drain entirely on a given harvest.
            KnifeDurabilityPerHarvest = cfg.BindConfig("Harvesting", "Knife Durability Per Harvest", 1f,
                "Durability lost on the tagged harvest knife when a knife harvest completes. 0 disables the drain. Only applies to items that use durability; never drops below 0. Cancelled or bare-handed harvests never drain durability.\n칼 해체를 완료할 때 지정된 해체용 칼이 잃는 내구도입니다. 0이면 소모되지 않습니다. 내구도를 사용하는 아이템에만 적용되며 0 밑으로 내려가지 않습니다. 취소된 해체나 맨손 해체는 내구도를 소모하지 않습니다.",
                synced: true);
            ConfigDisplayLocalization.Register(KnifeDurabilityPerHarvest, "해체당 칼 내구도 소모 (Knife Durability Per Harvest)");

            // Per the description, progress is stored on the corpse and is never lowered by a
            // later save. A different player resuming the corpse continues from the stored value.
            SaveHarvestProgress = cfg.BindConfig("Harvesting", "Save Harvest Progress", true,
                "A harvest cancelled partway through saves its progress on the corpse itself (checked roughly once a second while working, and on cancel), so resuming — even a different player — continues from there instead of restarting. A stored value is never overwritten by a lower one. Off always restarts from 0%.\n해체가 중간에 취소되면 그때까지의 진행도를 시체 자체에 저장합니다(해체 중 약 1초마다, 취소 시에도 저장). 다른 사람이 이어서 해도 저장된 진행도부터 시작하며, 더 낮은 값으로는 덮어쓰지 않습니다. 끄면 항상 0%부터 다시 시작합니다.",
                synced: true);
            ConfigDisplayLocalization.Register(SaveHarvestProgress, "해체 진행도 저장 (Save Harvest Progress)");

            // KeyCode.Mouse2 is Unity's middle mouse button. The description limits marking to one
            // knife at a time.
            HarvestKnifeKey = cfg.BindConfig("Interaction", "Harvest Knife Key", KeyCode.Mouse2,
                "Click this while hovering a knife in the backpack screen to mark/unmark it as your preferred harvest knife (only one at a time). Client-only input preference.\n가방 화면에서 칼 위에 이 키를 누르면 해체용 칼로 지정하거나 해제합니다(한 번에 하나만 지정 가능). 클라이언트 전용 입력 설정.",
                synced: false);
            ConfigDisplayLocalization.Register(HarvestKnifeKey, "해체용 칼 지정 키 (Harvest Knife Key)");

            // Worked example, using the linear scale from the description: at Knives level 50, the
            // chance is 0.3 × 0.5 = 0.15.
            JackpotMaxChance = cfg.BindConfig("Jackpot", "Jackpot Max Chance", 0.3f,
                "Chance of a jackpot on a knife harvest at Knives level 100 (scales linearly with skill from 0). Bare-handed harvests never roll a jackpot.\nKnives 레벨 100에서 칼 해체 시 대박이 터질 확률입니다(0부터 기술 레벨에 선형으로 증가). 맨손 해체는 대박이 터지지 않습니다.",
                synced: true);
            ConfigDisplayLocalization.Register(JackpotMaxChance, "대박 최대 확률 (Jackpot Max Chance)");

            // Worked example: the multiplier scales linearly from 1 at skill 0 up to this value at
            // 100. At skill 50 with the default of 4, that gives 1 + (4 − 1) × 0.5 = 2.5. The
            // trophy is left out of the multiplication.
            JackpotMaxMultiplier = cfg.BindConfig("Jackpot", "Jackpot Max Multiplier", 4f,
                "Drop multiplier (all stacks except the trophy) on a jackpot at Knives level 100 (scales linearly with skill from 1).\nKnives 레벨 100에서 대박이 터졌을 때의 드랍 배수입니다(트로피 제외 전부, 1부터 기술 레벨에 선형으로 증가).",
                synced: true);
            ConfigDisplayLocalization.Register(JackpotMaxMultiplier, "대박 최대 배수 (Jackpot Max Multiplier)");

            // Per the description, the trophy chance is multiplied by this value at Knives level
            // 100, and the result is capped at one trophy. Bare-handed harvests are unaffected.
            TrophyChanceMaxMultiplier = cfg.BindConfig("Trophy", "Trophy Chance Max Multiplier", 2f,
                "At Knives level 100, a knife harvest doubles (this multiplier) the corpse's vanilla trophy drop chance, capped at a total of 1 trophy. No effect bare-handed.\nKnives 레벨 100에서는 칼 해체가 시체의 바닐라 트로피 드랍 확률에 이 배수를 곱합니다(최대 1개로 제한). 맨손 해체는 영향 없음.",
                synced: true);
            ConfigDisplayLocalization.Register(TrophyChanceMaxMultiplier, "트로피 확률 최대 배수 (Trophy Chance Max Multiplier)");

            HighlightEnabled = cfg.BindConfig("Highlight", "Highlight Enabled", true,
                "Tint a corpse's renderers while you're aiming at it. Client-only visual preference.\n조준 중인 시체의 렌더러에 색을 입힙니다. 클라이언트 전용 시각 설정.",
                synced: false);
            ConfigDisplayLocalization.Register(HighlightEnabled, "강조 활성화 (Highlight Enabled)");

            // Kept as a plain string of hex RGB digits without '#'. This class does not parse or
            // check the text.
            HighlightColorHex = cfg.BindConfig("Highlight", "Highlight Color", "FFD24D",
                "Highlight tint color as a hex RGB string (no #). Client-only visual preference.\n강조 색상을 16진 RGB 문자열로 지정합니다(# 없이). 클라이언트 전용 시각 설정.",
                synced: false);
            ConfigDisplayLocalization.Register(HighlightColorHex, "강조 색상 (Highlight Color)");

            // Empty by default, so only bosses, which the description says are always excluded,
            // keep vanilla drops. Names are matched against the dead monster's own prefab, not its
            // ragdoll.
            ExcludedCreatures = cfg.BindConfig("Classification", "Excluded Creatures", "",
                "Comma-separated creature prefab base names that keep vanilla instant-drop, on top of bosses (always excluded automatically regardless of this list). Matched against the dead monster's own prefab name (e.g. Troll, Goblin), not the ragdoll's. Empty by default.\n바닐라처럼 즉시 드랍을 유지할 몬스터 프리팹 이름을 쉼표로 구분해 적습니다(보스는 이 목록과 무관하게 항상 자동 제외). 죽은 몬스터 자신의 프리팹 이름(예: Troll, Goblin)과 비교하며, 시체(ragdoll)의 이름이 아닙니다. 기본값은 비어 있습니다.",
                synced: true);
            ConfigDisplayLocalization.Register(ExcludedCreatures, "제외 몬스터 (Excluded Creatures)");

            // Written as prefabName:health pairs separated by commas. A listed value replaces the
            // creature's own base health for size tiers, tough tiers and the health table.
            CreatureHealthOverrides = cfg.BindConfig("Harvesting", "Creature Health Overrides", "",
                "Comma-separated prefabName:health pairs (e.g. 'Troll:600, ECP_RimeGiant:2500'). A listed creature always uses this value as its base health (ahead of its own registered prefab's Character.m_health) for Size Tier / Tough Creature Tiers / the monster health table. Empty by default.\n프리팹이름:체력 쌍을 쉼표로 구분해 적습니다(예: 'Troll:600, ECP_RimeGiant:2500'). 목록에 있는 몬스터는 Size Tier / Tough Creature Tiers / 몬스터 체력 표 전부에서 자신의 등록된 Character.m_health보다 이 값을 우선 기본 체력으로 씁니다. 기본값은 비어 있습니다.",
                synced: true);
            ConfigDisplayLocalization.Register(CreatureHealthOverrides, "몬스터 체력 재정의 (Creature Health Overrides)");

            // Per the description, this scales both harvest time and Knives XP. It is applied on
            // top of the knife-speed or bare-hand multiplier.
            SizeScalingEnabled = cfg.BindConfig("Harvesting", "Size Scaling Enabled", true,
                "Scale harvest time and Knives XP by the creature's base max health (before star bonus) relative to Size Reference Health. Applies on top of the knife-speed/bare-hand multipliers.\n몬스터의 기본 최대체력(스타 보너스 적용 전)을 Size Reference Health와 비교해 해체 시간과 Knives 경험치를 조절합니다. 칼 속도/맨손 배수 위에 추가로 적용됩니다.",
                synced: true);
            ConfigDisplayLocalization.Register(SizeScalingEnabled, "몸집 보정 활성화 (Size Scaling Enabled)");

            // Worked example with the default of 200: the description puts the floor at 1/8, which
            // is 25 health, and the ceiling at 8×, which is 1600 health. A creature with exactly
            // 200 base health gets a multiplier of 1.
            SizeReferenceHealth = cfg.BindConfig("Harvesting", "Size Reference Health", 200f,
                "Base max health (before star bonus) that maps to a size multiplier of 1.0.\n몸집 배수가 1.0이 되는 기준 기본 최대체력(스타 보너스 적용 전)입니다.",
                synced: true);
            ConfigDisplayLocalization.Register(SizeReferenceHealth, "몸집 기준 체력 (Size Reference Health)");

            // This floor and the SizeMaxMultiplier ceiling have no range, so nothing here forces
            // the minimum to stay below the maximum.
            SizeMinMultiplier = cfg.BindConfig("Harvesting", "Size Min Multiplier", 0.5f,
                "Size multiplier floor, reached at or below 1/8 of Size Reference Health.\nSize Reference Health의 1/8 이하에서 도달하는 몸집 배수 최솟값입니다.",
                synced: true);
            ConfigDisplayLocalization.Register(SizeMinMultiplier, "몸집 배수 최소값 (Size Min Multiplier)");

            SizeMaxMultiplier = cfg.BindConfig("Harvesting", "Size Max Multiplier", 3f,
                "Size multiplier ceiling, reached at or above 8x Size Reference Health.\nSize Reference Health의 8배 이상에서 도달하는 몸집 배수 최댓값입니다.",
                synced: true);
            ConfigDisplayLocalization.Register(SizeMaxMultiplier, "몸집 배수 최대값 (Size Max Multiplier)");

            // Worked example from the description: a creature with 900 base health matches the
            // highest tier it reaches, 800:40. A knife with 20 damage then yields 20/40 = 0.5. An
            // empty string turns the penalty off.
            ToughCreatureTiers = cfg.BindConfig("Harvesting", "Tough Creature Tiers", "300:24, 800:40, 2000:68",
                "Comma-separated baseHealth:requiredKnifeDamage pairs (e.g. '300:24, 800:40, 2000:68'). A creature's base max health (before star bonus) picks the highest matching tier's required knife damage. Harvesting with a weaker tagged knife (or bare-handed) is still allowed, never blocked — yield is reduced instead, down to Weak Knife Min Yield (current knife damage / required damage, capped at 1). Empty disables this feature entirely (no yield penalty).\n기본체력:필요공격력 쌍을 쉼표로 구분해 적습니다(예: '300:24, 800:40, 2000:68'). 몬스터의 기본 최대체력(스타 보너스 적용 전)이 해당하는 가장 높은 단계의 필요 공격력을 정합니다. 지정한 칼이 약하거나(또는 맨손이어도) 해체는 절대 막히지 않고, 대신 수확량이 Weak Knife Min Yield까지 줄어듭니다(현재 칼 공격력 ÷ 필요 공격력, 최대 1). 비워두면 이 기능 전체가 꺼집니다(수확량 감소 없음).",
                synced: true);
            ConfigDisplayLocalization.Register(ToughCreatureTiers, "질긴 몬스터 단계 (Tough Creature Tiers)");

            // Clamped into 0..1. Bare hands count as 0 damage, so whenever a tier applies they
            // land exactly on this floor.
            WeakKnifeMinYield = cfg.BindConfig("Harvesting", "Weak Knife Min Yield", 0.25f,
                "Floor for the Tough Creature Tiers yield multiplier (current knife damage / required damage, capped at 1). Bare hands count as 0 damage, so they always land on this floor when a tier applies. Only scales drop-stack amounts, never the trophy.\nTough Creature Tiers 수확량 배수의 최저선입니다(현재 칼 공격력 ÷ 필요 공격력, 최대 1). 맨손은 공격력 0으로 취급되어, 단계가 적용될 때 항상 이 최저선에 도달합니다. 드랍 묶음 수량에만 영향을 주며 트로피는 영향받지 않습니다.",
                synced: true, acceptableValues: new AcceptableValueRange<float>(0f, 1f));
            ConfigDisplayLocalization.Register(WeakKnifeMinYield, "약한 칼 최저 수확량 (Weak Knife Min Yield)");

            // Clamped into 0..1. At Knives level 50 with the 0.5 default, a completed knife
            // harvest has a 0.25 chance of losing no durability.
            DurabilitySaveMaxChance = cfg.BindConfig("Harvesting", "Durability Save Max Chance", 0.5f,
                "Chance, scaling linearly with Knives skill (0 at skill 0, this value at skill 100), that a completed knife harvest skips the usual durability drain entirely. No effect bare-handed.\n칼 해체를 완료했을 때 평소의 내구도 소모를 완전히 건너뛸 확률입니다(Knives 기술에 선형 비례, 기술 0이면 0%, 기술 100이면 이 값). 맨손 해체는 영향 없음.",
                synced: true, acceptableValues: new AcceptableValueRange<float>(0f, 1f));
            ConfigDisplayLocalization.Register(DurabilitySaveMaxChance, "내구도 보존 최대 확률 (Durability Save Max Chance)");

            // Per the description, auto loot only applies to knife harvests, and only at or above
            // AutoLootSkillLevel. Whatever does not fit in the inventory is dropped at the
            // player's feet.
            AutoLootEnabled = cfg.BindConfig("Auto Loot", "Auto Loot Enabled", true,
                "At or above Auto Loot Skill Level, a knife harvest's results (including the trophy) go straight into your inventory instead of dropping on the ground. Only what doesn't fit is dropped at your feet. No effect bare-handed.\nAuto Loot Skill Level 이상이면 칼 해체 결과물(트로피 포함)이 바닥에 떨어지지 않고 바로 인벤토리로 들어갑니다. 들어가지 못한 만큼만 발밑에 떨어집니다. 맨손 해체는 영향 없음.",
                synced: true);
            ConfigDisplayLocalization.Register(AutoLootEnabled, "자동 습득 활성화 (Auto Loot Enabled)");

            AutoLootSkillLevel = cfg.BindConfig("Auto Loot", "Auto Loot Skill Level", 50,
                "Knives skill level required to unlock Auto Loot.\nAuto Loot가 켜지는 데 필요한 Knives 기술 레벨입니다.",
                synced: true, acceptableValues: new AcceptableValueRange<int>(0, 100));
            ConfigDisplayLocalization.Register(AutoLootSkillLevel, "자동 습득 필요 기술 레벨 (Auto Loot Skill Level)");

            // Covers pickables in general, bone piles included. Items that fail the space or
            // carry-weight limit drop where they were picked.
            PickablesToInventory = cfg.BindConfig("Auto Loot", "Pickables To Inventory", true,
                "Picking a pickable (berries, mushrooms, flint, bone piles, ...) puts its loot straight into your inventory instead of dropping it on the ground. Only what doesn't fit (space or carry weight) is dropped where it was picked.\n채집물(열매, 버섯, 부싯돌, 뼈 더미 등)을 주우면 전리품이 바닥에 떨어지지 않고 바로 인벤토리로 들어갑니다. 공간이나 무게 때문에 들어가지 못한 만큼만 주운 자리에 떨어집니다.",
                synced: true);
            ConfigDisplayLocalization.Register(PickablesToInventory, "채집물 인벤토리로 (Pickables To Inventory)");

            // An empty default means every pickable goes to the inventory while
            // PickablesToInventory is on.
            PickablesToInventoryExcluded = cfg.BindConfig("Auto Loot", "Pickables To Inventory Excluded", "",
                "Comma-separated prefab names of pickables that keep the vanilla ground drop even when Pickables To Inventory is on (e.g. 'RaspberryBush, Pickable_Flint').\nPickables To Inventory가 켜져 있어도 바닐라처럼 바닥에 떨어뜨릴 채집물 프리팹 이름을 쉼표로 구분해 적습니다(예: 'RaspberryBush, Pickable_Flint').",
                synced: true);
            ConfigDisplayLocalization.Register(PickablesToInventoryExcluded, "채집물 인벤토리 제외 목록 (Pickables To Inventory Excluded)");

            // Freshness reduces yield but never the trophy. It depends on CorpseLifetime and on
            // the two entries below.
            FreshnessEnabled = cfg.BindConfig("Freshness", "Freshness Enabled", true,
                "Corpses lose freshness over their lifetime, reducing harvest yield (not the trophy). Freshness stays 100% for the first Fresh Duration Fraction of Corpse Lifetime, then eases down to Freshness Min Yield by the time the corpse would rot away.\n시체는 유지되는 시간 동안 신선도를 잃으며, 이에 따라 해체 수확량이 줄어듭니다(트로피는 제외). 신선도는 Corpse Lifetime 중 Fresh Duration Fraction 비율까지는 100%로 유지되고, 그 뒤로 시체가 썩을 때까지 서서히 Freshness Min Yield로 줄어듭니다.",
                synced: true);
            ConfigDisplayLocalization.Register(FreshnessEnabled, "신선도 활성화 (Freshness Enabled)");

            // Worked example with the defaults: 1800 s × 0.25 gives 450 s at full freshness. After
            // that, freshness eases down to FreshnessMinYield by the 1800 s mark. Clamped into
            // 0..1.
            FreshDurationFraction = cfg.BindConfig("Freshness", "Fresh Duration Fraction", 0.25f,
                "Fraction of Corpse Lifetime during which freshness stays at 100%.\nCorpse Lifetime 중 신선도가 100%로 유지되는 비율입니다.",
                synced: true, acceptableValues: new AcceptableValueRange<float>(0f, 1f));
            ConfigDisplayLocalization.Register(FreshDurationFraction, "신선 유지 비율 (Fresh Duration Fraction)");

            // Clamped into 0..1. A value of 0 means a corpse at the end of its lifetime yields
            // nothing from its drop stacks, though the trophy is unaffected.
            FreshnessMinYield = cfg.BindConfig("Freshness", "Freshness Min Yield", 0.5f,
                "Minimum freshness multiplier on harvest yield, reached right as the corpse would rot away.\n시체가 썩기 직전에 도달하는, 신선도에 의한 최저 수확량 배수입니다.",
                synced: true, acceptableValues: new AcceptableValueRange<float>(0f, 1f));
            ConfigDisplayLocalization.Register(FreshnessMinYield, "신선도 최저 수확량 (Freshness Min Yield)");

            // Per the description, no pile is left for excluded creatures, or when the corpse lay
            // in liquid or on a ship.
            BonePileEnabled = cfg.BindConfig("Bone Pile", "Bone Pile Enabled", true,
                "Leave a pick-up-able bone pile where a corpse was harvested (skipped for creatures on Bone Pile Excluded Creatures, or when the corpse was in liquid/on a ship).\n시체를 해체한 자리에 주울 수 있는 뼈 더미를 남깁니다(Bone Pile Excluded Creatures에 있는 몬스터이거나 시체가 물/배 위에 있었다면 제외).",
                synced: true);
            ConfigDisplayLocalization.Register(BonePileEnabled, "뼈 더미 활성화 (Bone Pile Enabled)");

            // Measured in world time, so per the description the pile keeps ageing while no player
            // is nearby.
            BonePileLifetime = cfg.BindConfig("Bone Pile", "Bone Pile Lifetime", 300f,
                "Seconds a bone pile lingers (world time, counts while you're away) before it despawns.\n뼈 더미가 사라지기까지 유지되는 시간(초, 월드 시간 기준 — 자리를 비워도 흘러감)입니다.",
                synced: true);
            ConfigDisplayLocalization.Register(BonePileLifetime, "뼈 더미 유지 시간 (Bone Pile Lifetime)");

            // Clamped into 0..50. At 0 the pile is decorative only.
            BonePileBoneFragments = cfg.BindConfig("Bone Pile", "Bone Pile Bone Fragments", 1,
                "Bone fragments granted when a bone pile is picked up. 0 makes it decorative only.\n뼈 더미를 주울 때 얻는 뼛조각 개수입니다. 0이면 장식용으로만 남습니다.",
                synced: true, acceptableValues: new AcceptableValueRange<int>(0, 50));
            ConfigDisplayLocalization.Register(BonePileBoneFragments, "뼈 더미 뼛조각 개수 (Bone Pile Bone Fragments)");

            // Bound with the current default constant, so a fresh config file starts with the full
            // list and the migration below never triggers for it.
            BonePileExcludedCreatures = cfg.BindConfig("Bone Pile", "Bone Pile Excluded Creatures", DefaultBonePileExcludedCreatures,
                "Comma-separated creature prefab base names that never leave a bone pile (boneless creatures: slimes, golems, elementals, ghosts/wraiths, tentacles, leeches, ticks, mosquitoes, insect-type).\n어떤 뼈 더미도 남기지 않을 몬스터 프리팹 이름을 쉼표로 구분해 적습니다(뼈가 없는 몬스터: 슬라임, 골렘, 정령, 유령/레이스, 덩굴, 거머리, 진드기, 모기, 곤충류 등).",
                synced: true);
            ConfigDisplayLocalization.Register(BonePileExcludedCreatures, "뼈 더미 제외 몬스터 (Bone Pile Excluded Creatures)");

            // The comparison is exact and ordinal, so any difference in case, spacing or order
            // counts as a customized list and is skipped. It has to sit here, after the bind,
            // because BonePileExcludedCreatures.Value only holds the file's content once
            // BindConfig has returned.
            if (BonePileExcludedCreatures.Value == LegacyBonePileExcludedCreaturesDefault)
            {
                // Assigning Value updates the bound entry. With BepInEx's default save-on-set
                // behaviour, the new list is also written to the file, so on the next start the
                // comparison above no longer matches.
                BonePileExcludedCreatures.Value = DefaultBonePileExcludedCreatures;
                ModLog.Diag("ModConfig: migrated 'Bone Pile Excluded Creatures' from the pre-1.1.0 default to the corrected 1.1.0 default list.");
            }

            // Worked example from the description: if the model reaches 0.4 below its pivot, a
            // value of 0.5 lifts it by 0.2, leaving half of that depth buried. Clamped into -1..1.
            // Only piles spawned after a change use the new height.
            BonePileHeight = cfg.BindConfig("Bone Pile", "Bone Pile Height", 0f,
                "How high a bone pile sits — LOWER values sit it LOWER (more buried), HIGHER values sit it HIGHER (less buried). Lift amount = depth x this value, where depth is how far the model extends below its own pivot (measured before any ground-tilt is applied, so a slope doesn't inflate it). 1 = the model's lowest point just touches the ground (nothing buried). 0 = the pivot itself touches the ground (the model's lower half is buried). Negative values bury it deeper still. Only affects newly spawned bone piles.\n뼈 더미가 놓이는 높이입니다 — 값이 낮을수록 더 낮게(더 많이 묻힘), 높을수록 덜 묻힙니다. 들어 올리는 양 = 깊이 × 이 값이며, 깊이는 모델이 자신의 기준점보다 아래로 내려간 정도입니다(땅 기울기를 적용하기 전에 측정해, 비탈에서 값이 부풀지 않습니다). 1 = 모델의 가장 낮은 곳이 땅에 닿음(전혀 안 묻힘). 0 = 뼈 더미 기준점 자체가 땅에 닿음(아랫부분이 묻힘). 음수면 그만큼 더 깊이 묻힙니다. 새로 생기는 뼈 더미부터 적용됩니다.",
                synced: true, acceptableValues: new AcceptableValueRange<float>(-1f, 1f));
            ConfigDisplayLocalization.Register(BonePileHeight, "뼈 더미 높이 (Bone Pile Height)");

            // Worked example with SizeReferenceHealth at 200: creatures at or below 200 base
            // health get ×1 extra. Those at 600 or above get the full ×2, and between those points
            // the multiplier ramps up. Clamped into 1..4. The combined pile scale is capped at 4×.
            BonePileLargeCreatureSize = cfg.BindConfig("Bone Pile", "Bone Pile Large Creature Size", 2f,
                "Extra size multiplier for large creatures' bone piles, applied on top of the existing Size Reference Health based scale. Creatures at or below Size Reference Health keep their current size (x1 extra). Creatures at or above 3x Size Reference Health (e.g. a Troll, by default) get this full extra multiplier. In between, it ramps up gradually with base health. The combined result (existing scale x this x Bone Pile Small Creature Size) is capped at 4x overall.\n대형 몬스터의 뼈 더미에 기존 Size Reference Health 기반 크기 위에 추가로 곱하는 배수입니다. 기본체력이 Size Reference Health 이하인 몬스터는 지금 크기 그대로(추가 배수 ×1)입니다. Size Reference Health의 3배 이상(기본값 기준 예: 트롤)인 몬스터는 이 배수를 전부 받습니다. 그 사이에서는 기본체력에 비례해 서서히 커집니다. (기존 크기 × 이 값 × Bone Pile Small Creature Size)를 곱한 최종 결과는 전체 최대 4배로 제한됩니다.",
                synced: true, acceptableValues: new AcceptableValueRange<float>(1f, 4f));
            ConfigDisplayLocalization.Register(BonePileLargeCreatureSize, "뼈 더미 대형 몬스터 크기 (Bone Pile Large Creature Size)");

            // This is the mirror image of the large-creature multiplier: the full ×1.5 at or below
            // 200 base health, easing down to ×1 at 600 and above. Clamped into 0.5..3.
            BonePileSmallCreatureSize = cfg.BindConfig("Bone Pile", "Bone Pile Small Creature Size", 1.5f,
                "Extra size multiplier for small creatures' bone piles, applied on top of the existing scale (and the Large Creature multiplier). Creatures at or below Size Reference Health get this full extra multiplier. Creatures at or above 3x Size Reference Health keep their current size (x1 extra, no change). In between, it eases down gradually with base health. The combined result is capped at 4x overall.\n소형 몬스터의 뼈 더미에 기존 크기(및 Large Creature 배수) 위에 추가로 곱하는 배수입니다. 기본체력이 Size Reference Health 이하인 몬스터는 이 배수를 전부 받습니다. Size Reference Health의 3배 이상인 몬스터는 지금 크기 그대로(추가 배수 ×1, 변화 없음)입니다. 그 사이에서는 기본체력에 비례해 서서히 줄어듭니다. 최종 결과는 전체 최대 4배로 제한됩니다.",
                synced: true, acceptableValues: new AcceptableValueRange<float>(0.5f, 3f));
            ConfigDisplayLocalization.Register(BonePileSmallCreatureSize, "뼈 더미 소형 몬스터 크기 (Bone Pile Small Creature Size)");

            // Matched the same way as the exclusion list. The exclusion list wins, so a name on
            // both lists leaves no pile at all.
            BonePileBeastCreatures = cfg.BindConfig("Bone Pile", "Bone Pile Beast Creatures", DefaultBonePileBeastCreatures,
                "Comma-separated creature prefab base names (same name matching as Bone Pile Excluded Creatures) that leave an animal-bones pile instead of the human-remains one (randomly one of two vanilla animal carcass props, 50/50). Bone Pile Excluded Creatures still takes priority — a name on that list never leaves any pile at all, regardless of this one.\n사람 유해 대신 짐승 뼈 더미를 남길 몬스터 프리팹 이름을 쉼표로 구분해 적습니다(Bone Pile Excluded Creatures와 같은 이름 비교 방식, 바닐라 동물 시체 소품 둘 중 무작위로 50:50 선택). Bone Pile Excluded Creatures가 항상 우선이며, 그 목록에 있는 이름은 이 목록과 무관하게 어떤 뼈 더미도 남기지 않습니다.",
                synced: true);
            ConfigDisplayLocalization.Register(BonePileBeastCreatures, "뼈 더미 짐승 목록 (Bone Pile Beast Creatures)");

            // Clamped into 0.25..4. It only affects animal-bones piles and is applied after the
            // automatic prop-size correction.
            BeastBonePileSize = cfg.BindConfig("Bone Pile", "Beast Bone Pile Size", 1f,
                "Extra size multiplier applied only to animal-bones piles (Bone Pile Beast Creatures), on top of everything else (including the automatic size correction that keeps the two differently-shaped animal carcass props visually consistent with the human pile).\n짐승 뼈 더미(Bone Pile Beast Creatures)에만 추가로 곱하는 배수입니다. 다른 모든 보정(모양이 다른 두 동물 시체 소품을 사람 뼈 더미와 시각적으로 맞추는 자동 크기 보정 포함) 위에 더해집니다.",
                synced: true, acceptableValues: new AcceptableValueRange<float>(0.25f, 4f));
            ConfigDisplayLocalization.Register(BeastBonePileSize, "짐승 뼈 더미 크기 (Beast Bone Pile Size)");

            // Client-only. Per the description, this covers the corpse's hit visuals without sound
            // or voice, plus a knife sound.
            HarvestEffectsEnabled = cfg.BindConfig("Harvest Effects", "Harvest Effects Enabled", true,
                "Play the corpse's own hit effect (visuals only, no sound/voice) plus a knife sound while harvesting. Client-only visual/audio preference.\n해체 중 시체 자신의 피격 이펙트(시각 전용, 소리/음성 없음)와 칼 소리를 재생합니다. 클라이언트 전용 시각/음향 설정.",
                synced: false);
            ConfigDisplayLocalization.Register(HarvestEffectsEnabled, "해체 효과 활성화 (Harvest Effects Enabled)");

            // Clamped into 0.1..5. At the 0.8 default, effects pulse about every 0.8 s while
            // working, with one more on completion.
            HarvestEffectInterval = cfg.BindConfig("Harvest Effects", "Harvest Effect Interval", 0.8f,
                "Seconds between harvest effect pulses while working a corpse (plus one more on completion). Client-only.\n시체를 해체하는 동안 효과가 재생되는 간격(초)입니다(완료 시 한 번 더 재생). 클라이언트 전용.",
                synced: false, acceptableValues: new AcceptableValueRange<float>(0.1f, 5f));
            ConfigDisplayLocalization.Register(HarvestEffectInterval, "해체 효과 간격 (Harvest Effect Interval)");
        }
    }
}
