/*
 * Collects the game's FMOD event paths as FMODEventWrapper objects, grouped by use: ambience
 * loops, music tracks and stings, menu interface sounds, presentation feedback for currency and
 * gear, and in-match gameplay sounds. Fixed sounds are plain fields that callers reach through the
 * nested group objects, for example gameplaySFX.hudSFX.selectTile. Unit sounds live instead in a
 * list of name-to-wrapper pairs, so a sound can be chosen at run time from a string through
 * FindAnimationEvent. Constructing one AudioEvents builds every group and every wrapper at once
 * through field initializers, with no further setup call needed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Root container whose five group fields are filled by their initializers at construction. Each
/// new instance builds its own groups and wrappers, so two instances never share a wrapper object
/// even where the paths are identical; holding one instance keeps every caller on the same objects.
/// </summary>
public class AudioEvents {

    /// <summary>
    /// Environment loops, one wrapper per area type. The fields keep the fmod prefix that the other
    /// groups drop, and callers reach them by these exact names, so a rename must be carried to
    /// every use.
    /// </summary>
    public class Ambience {
        /// <summary>
        /// Paths follow the event:/Folder/Name form used throughout this class; the path string is
        /// the only link from this field to the event it names.
        /// </summary>
        public FMODEventWrapper fmodForestAmbience = new FMODEventWrapper("event:/Ambience/ForestAmbience");
        public FMODEventWrapper fmodSwampAmbience = new FMODEventWrapper("event:/Ambience/SwampAmbience");
    }

    /// <summary>
    /// Music group: a frontend track, a level track, and separate win and lose stings. Each sting
    /// is its own event with its own wrapper, independent of the level track's wrapper.
    /// </summary>
    public class Music {
        /// <summary>
        /// Frontend and level tracks share the Music folder and the MX_ name prefix with the stings
        /// below.
        /// </summary>
        public FMODEventWrapper frontendMusic = new FMODEventWrapper("event:/Music/MX_Frontend");
        public FMODEventWrapper gameplayMusic = new FMODEventWrapper("event:/Music/MX_Level");
        /// <summary>
        /// Win sting, paired with the lose sting on the next line under the same folder and naming.
        /// </summary>
        public FMODEventWrapper gameplayWinSting = new FMODEventWrapper("event:/Music/MX_Win");
        public FMODEventWrapper gameplayLoseSting = new FMODEventWrapper("event:/Music/MX_Lose");
    }

    /// <summary>
    /// Menu sounds: a locked-button sound and one selection sound per menu area (campaign, gear,
    /// unit).
    /// </summary>
    public class InterfaceSFX {
        public FMODEventWrapper beep = new FMODEventWrapper("");
        /// <summary>
        /// Sits directly under UI, like the three button-selection events that follow.
        /// </summary>
        public FMODEventWrapper buttonlocked = new FMODEventWrapper("event:/UI/Locked");
        public FMODEventWrapper buttonselectcampaign = new FMODEventWrapper("event:/UI/ButtonCampaign");
        public FMODEventWrapper buttonselectgear = new FMODEventWrapper("event:/UI/ButtonSelectGear");
        public FMODEventWrapper buttonselectunit = new FMODEventWrapper("event:/UI/ButtonSelectUnit");
    }

    /// <summary>
    /// Presentation group: one gain sound per currency type, then gear equip and unlock sounds.
    /// </summary>
    public class Presentation {
        // currency
        public FMODEventWrapper currRegularup = new FMODEventWrapper("event:/Presentation/Currency/RegularUp");
        /// <summary>
        /// Each currency path differs only in its last segment under Presentation/Currency, so
        /// adding a currency means one more field in the same pattern.
        /// </summary>
        public FMODEventWrapper currXPup = new FMODEventWrapper("event:/Presentation/Currency/XPUp");
        public FMODEventWrapper currEnergyup = new FMODEventWrapper("event:/Presentation/Currency/EnergyUp");
        public FMODEventWrapper currSkillup = new FMODEventWrapper("event:/Presentation/Currency/SkillUp");
        public FMODEventWrapper currEmberup = new FMODEventWrapper("event:/Presentation/Currency/EmberUp");

        // static gear unlocks
        public FMODEventWrapper presGearEquip = new FMODEventWrapper("event:/Presentation/Gear/Equip");
        /// <summary>
        /// Shares the Presentation/Gear folder with the equip sound declared just above it.
        /// </summary>
        public FMODEventWrapper presUnlockGen = new FMODEventWrapper("event:/Presentation/Gear/UnlockGen");
    }

    /// <summary>
    /// Pairs a lookup name with a wrapper for the name-keyed unit sound list. Because this is a
    /// struct, reading AnimationEvents[i] yields a copy, and assigning AnimationEvents[i].Name or
    /// AnimationEvents[i].Event does not compile; to change an entry, assign a whole new EventLink
    /// to that index. The copy still refers to the same wrapper object, since FMODEventWrapper is a
    /// reference type (FindAnimationEvent can return null for it).
    /// </summary>
    public struct EventLink {
        /// <summary>
        /// Key compared by FindAnimationEvent using exact, case-sensitive string equality.
        /// </summary>
        public string Name;
        /// <summary>
        /// Wrapper returned on a match; every copy of the link and every caller of the lookup
        /// receives this same object.
        /// </summary>
        public FMODEventWrapper Event;

        /// <summary>
        /// Takes the name first and the wrapper second, the order every list entry uses.
        /// </summary>
        public EventLink(string n, FMODEventWrapper e) {
            Name = n;
            Event = e;
        }
    }

    /// <summary>
    /// In-match sounds: one fixed impact field, the name-keyed unit sound list with its lookup, and
    /// the nested HUD group.
    /// </summary>
    public class GameplaySFX {
        /// <summary>
        /// Standalone wrapper for the same impact path that the list's "fmodImpactGen" entry
        /// carries. The two are distinct wrapper objects, so code that uses this field and code
        /// that calls FindAnimationEvent("fmodImpactGen") do not share one instance.
        /// </summary>
        public FMODEventWrapper fmodImpactGenStactic = new FMODEventWrapper("event:/Gameplay/Units/Impact/CombatImpactGen");

        //unit sounds
        public List<EventLink> AnimationEvents = new List<EventLink>() {
            // Impact
            new EventLink ("fmodImpactGen", new FMODEventWrapper("event:/Gameplay/Units/Impact/CombatImpactGen")),

            // Avatar
            new EventLink("fmodAvatarAttackVoice",          new FMODEventWrapper("event:/Gameplay/Units/Avatar/VO_AvatarAttackEfforts")),
            new EventLink("fmodAvatarDeathVoice",           new FMODEventWrapper("event:/Gameplay/Units/Avatar/VO_AvatarDeath")),
            new EventLink("fmodAvatarWoundVoice",           new FMODEventWrapper("event:/Gameplay/Units/Avatar/VO_AvatarWoundEfforts")),
            new EventLink("fmodAvatarBowPull",              new FMODEventWrapper("event:/Gameplay/Units/Avatar/WPN_BowPull")),
            new EventLink("fmodAvatarBowRelease",           new FMODEventWrapper("event:/Gameplay/Units/Avatar/WPN_BowRelease")),
            new EventLink("fmodAvatarHammerAttack",         new FMODEventWrapper("event:/Gameplay/Units/Avatar/WPN_HammerAttack")),
            new EventLink("fmodAvatarHammerFlourish",       new FMODEventWrapper("event:/Gameplay/Units/Avatar/WPN_HammerFlourish")),
            new EventLink("fmodAvatarMeleeAttack",          new FMODEventWrapper("event:/Gameplay/Units/Avatar/WPN_MeleeAttack")),
            new EventLink("fmodAvatarSwordAttack",          new FMODEventWrapper("event:/Gameplay/Units/Avatar/WPN_SwordAttack")),
            new EventLink("fmodAvatarSwordSpecialAttack",   new FMODEventWrapper("event:/Gameplay/Units/Avatar/WPN_SwordSpecial")),

            // Bee
            new EventLink("fmodBeeAttackVoice",             new FMODEventWrapper("event:/Gameplay/Units/Bee/VO_BeeAttack")),
            new EventLink("fmodBeeWoundVoice",              new FMODEventWrapper("event:/Gameplay/Units/Bee/VO_BeeWound")),
            new EventLink("fmodBeeDeathVoice",              new FMODEventWrapper("event:/Gameplay/Units/Bee/VO_BeeDeath")),
            new EventLink("fmodBeeStingerAttack",           new FMODEventWrapper("event:/Gameplay/Units/Bee/WPN_StingAttack")),
            new EventLink("fmodBeeSpellAttack",             new FMODEventWrapper("event:/Gameplay/Units/Bee/WPN_BeeSpell")),
            
            // Bunny
            new EventLink("fmodBunnyAttackVoice",           new FMODEventWrapper("event:/Gameplay/Units/Bunny/VO_BunnyAttack")),
            new EventLink("fmodBunnyWoundVoice",            new FMODEventWrapper("event:/Gameplay/Units/Bunny/VO_BunnyWound")),
            new EventLink("fmodBunnyDeathVoice",            new FMODEventWrapper("event:/Gameplay/Units/Bunny/VO_BunnyDeath")),         
            new EventLink("fmodBunnyAttack",                new FMODEventWrapper("event:/Gameplay/Units/Bunny/WPN_BunnyAttack")),
            new EventLink("fmodBunnySpellAttack",           new FMODEventWrapper("event:/Gameplay/Units/Bunny/WPN_BunnySpell")),

            // CPlant
            new EventLink("fmodCPlantAttackVoice",          new FMODEventWrapper("event:/Gameplay/Units/CPlant/VO_CPlantAttack")),
            new EventLink("fmodCPlantWoundVoice",           new FMODEventWrapper("event:/Gameplay/Units/CPlant/VO_CPlantWound")),
            new EventLink("fmodCPlantDeathVoice",           new FMODEventWrapper("event:/Gameplay/Units/CPlant/VO_CPlantDeath")),         
            new EventLink("fmodCPlantAttack",               new FMODEventWrapper("event:/Gameplay/Units/CPlant/WPN_CPlantAttack")),
            new EventLink("fmodCPlantBurrow",               new FMODEventWrapper("event:/Gameplay/Units/CPlant/WPN_CPlantBurrow")),

            // Crossbones
            new EventLink("fmodCrossbonesAttackVoice",      new FMODEventWrapper("event:/Gameplay/Units/Crossbones/VO_CrossbonesAttack")),
            new EventLink("fmodCrossbonesWoundVoice",       new FMODEventWrapper("event:/Gameplay/Units/Crossbones/VO_CrossbonesWound")),
            new EventLink("fmodCrossbonesDeathVoice",       new FMODEventWrapper("event:/Gameplay/Units/Crossbones/VO_CrossbonesDeath")), 
            new EventLink("fmodCrossbonesAttack",           new FMODEventWrapper("event:/Gameplay/Units/Crossbones/WPN_CrossbonesAttack")),

            // EyeMage
            new EventLink("fmodEyeMageAttackVoice",         new FMODEventWrapper("event:/Gameplay/Units/EyeMage/VO_EyeMageAttack")),
            new EventLink("fmodEyeMageWoundVoice",          new FMODEventWrapper("event:/Gameplay/Units/EyeMage/VO_EyeMageWound")),
            new EventLink("fmodEyeMageDeathVoice",          new FMODEventWrapper("event:/Gameplay/Units/EyeMage/VO_EyeMageDeath")),
            new EventLink("fmodEyeMageAttack",              new FMODEventWrapper("event:/Gameplay/Units/EyeMage/WPN_EyeMageAttack")),
            new EventLink("fmodEyeMageSpellAttack",         new FMODEventWrapper("event:/Gameplay/Units/EyeMage/WPN_EyeMageSummon")),
            // Bat
            new EventLink("fmodEyeMageBatAttackVoice",      new FMODEventWrapper("event:/Gameplay/Units/EyeMage/VO_EyeMageBatAttack")),
            new EventLink("fmodEyeMageBatWoundVoice",       new FMODEventWrapper("event:/Gameplay/Units/EyeMage/VO_EyeMageBatWound")),
            new EventLink("fmodEyeMageBatDeathVoice",       new FMODEventWrapper("event:/Gameplay/Units/EyeMage/VO_EyeMageBatDeath")), 
            new EventLink("fmodEyeMageBatAttack",           new FMODEventWrapper("event:/Gameplay/Units/EyeMage/WPN_EyeMageBatAttack")),

            // Fairy
            new EventLink("fmodFairyAttackVoice",           new FMODEventWrapper("event:/Gameplay/Units/Fairy/VO_FairyAttack")),
            new EventLink("fmodFairyWoundVoice",            new FMODEventWrapper("event:/Gameplay/Units/Fairy/VO_FairyWound")),
            new EventLink("fmodFairyDeathVoice",            new FMODEventWrapper("event:/Gameplay/Units/Fairy/VO_FairyDeath")), 
            new EventLink("fmodFairyAttack",                new FMODEventWrapper("event:/Gameplay/Units/Fairy/WPN_FairyAttack")),
            new EventLink("fmodFairySpellAttack",           new FMODEventWrapper("event:/Gameplay/Units/Fairy/WPN_FairyMagic")),

            // Goblin
            new EventLink("fmodGoblinAttackVoice",          new FMODEventWrapper("event:/Gameplay/Units/Goblin/VO_GoblinAttack")),
            new EventLink("fmodGoblinWoundVoice",           new FMODEventWrapper("event:/Gameplay/Units/Goblin/VO_GoblinWound")),
            new EventLink("fmodGoblinDeathVoice",           new FMODEventWrapper("event:/Gameplay/Units/Goblin/VO_GoblinDeath")), 
            new EventLink("fmodGoblinAttack",               new FMODEventWrapper("event:/Gameplay/Units/Goblin/WPN_GoblinAttack")),
            new EventLink("fmodGoblinSpellAttack",          new FMODEventWrapper("event:/Gameplay/Units/Goblin/WPN_GoblinMagic")),

            // Golem
            new EventLink("fmodGolemAttackVoice",          new FMODEventWrapper("event:/Gameplay/Units/Golem/VO_GolemAttack")),
            new EventLink("fmodGolemWoundVoice",           new FMODEventWrapper("event:/Gameplay/Units/Golem/VO_GolemWound")),
            new EventLink("fmodGolemDeathVoice",           new FMODEventWrapper("event:/Gameplay/Units/Golem/VO_GolemDeath")), 
            new EventLink("fmodGolemAttack",               new FMODEventWrapper("event:/Gameplay/Units/Golem/WPN_GolemAttack")),
            new EventLink("fmodGolemSpellAttack",          new FMODEventWrapper("event:/Gameplay/Units/Golem/WPN_GolemMagic")),

            // Myconi
            new EventLink("fmodMyconiAttackVoice",          new FMODEventWrapper("event:/Gameplay/Units/Myconi/VO_MyconiAttack")),
            new EventLink("fmodMyconiWoundVoice",           new FMODEventWrapper("event:/Gameplay/Units/Myconi/VO_MyconiWound")),
            new EventLink("fmodMyconiDeathVoice",           new FMODEventWrapper("event:/Gameplay/Units/Myconi/VO_MyconiDeath")), 
            new EventLink("fmodMyconiAttack",               new FMODEventWrapper("event:/Gameplay/Units/Myconi/WPN_MyconiAttack")),
            new EventLink("fmodMyconiSpellAttack",          new FMODEventWrapper("event:/Gameplay/Units/Myconi/WPN_MyconiMagic")),

            // PeaShooter
            new EventLink("fmodPeaShooterAttackVoice",      new FMODEventWrapper("event:/Gameplay/Units/PeaShooter/VO_PeaShooterAttack")),
            new EventLink("fmodPeaShooterWoundVoice",       new FMODEventWrapper("event:/Gameplay/Units/PeaShooter/VO_PeaShooterWound")),
            new EventLink("fmodPeaShooterDeathVoice",       new FMODEventWrapper("event:/Gameplay/Units/PeaShooter/VO_PeaShooterDeath")), 
            new EventLink("fmodPeaShooterAttack",           new FMODEventWrapper("event:/Gameplay/Units/PeaShooter/WPN_PeaShooterAttack")),
            new EventLink("fmodPeaShooterSpellAttack",      new FMODEventWrapper("event:/Gameplay/Units/PeaShooter/WPN_PeaShooterMagic")),

            // Skelemage
            new EventLink("fmodSkelemageAttackVoice",       new FMODEventWrapper("event:/Gameplay/Units/Skelemage/VO_SkelemageAttack")),
            new EventLink("fmodSkelemageWoundVoice",        new FMODEventWrapper("event:/Gameplay/Units/Skelemage/VO_SkelemageWound")),
            new EventLink("fmodSkelemageDeathVoice",        new FMODEventWrapper("event:/Gameplay/Units/Skelemage/VO_SkelemageDeath")), 
            new EventLink("fmodSkelemageAttack",            new FMODEventWrapper("event:/Gameplay/Units/Skelemage/WPN_SkelemageAttack")),
            new EventLink("fmodSkelemageSpellAttack",       new FMODEventWrapper("event:/Gameplay/Units/Skelemage/WPN_SkelemageMagic")),

            // SkeletonBerserker
            new EventLink("fmodSkeletonBerserkerAttackVoice",   new FMODEventWrapper("event:/Gameplay/Units/SkeletonBerserker/VO_SkeletonBerserkerAttack")),
            new EventLink("fmodSkeletonBerserkerWoundVoice",    new FMODEventWrapper("event:/Gameplay/Units/SkeletonBerserker/VO_SkeletonBerserkerWound")),
            new EventLink("fmodSkeletonBerserkerDeathVoice",    new FMODEventWrapper("event:/Gameplay/Units/SkeletonBerserker/VO_SkeletonBerserkerDeath")), 
            new EventLink("fmodSkeletonBerserkerAttack",        new FMODEventWrapper("event:/Gameplay/Units/SkeletonBerserker/WPN_SkeletonBerserkerAttack")),
            new EventLink("fmodSkeletonBerserkerSpellAttack",   new FMODEventWrapper("event:/Gameplay/Units/SkeletonBerserker/WPN_SkeletonBerserkerMagic")),
            // Healer
            new EventLink("fmodSkeletonHealerHeal",             new FMODEventWrapper("event:/Gameplay/Units/SkeletonBerserker/VO_SkeletonMagicHeal")),

            // SkeletonHeavy
            new EventLink("fmodSkeletonHeavyAttackVoice",   new FMODEventWrapper("event:/Gameplay/Units/SkeletonHeavy/VO_SkeletonHeavyAttack")),
            new EventLink("fmodSkeletonHeavyWoundVoice",    new FMODEventWrapper("event:/Gameplay/Units/SkeletonHeavy/VO_SkeletonHeavyWound")),
            new EventLink("fmodSkeletonHeavyDeathVoice",    new FMODEventWrapper("event:/Gameplay/Units/SkeletonHeavy/VO_SkeletonHeavyDeath")), 
            new EventLink("fmodSkeletonHeavyAttack",        new FMODEventWrapper("event:/Gameplay/Units/SkeletonHeavy/WPN_SkeletonHeavyAttack")),
            new EventLink("fmodSkeletonHeavySpellAttack",   new FMODEventWrapper("event:/Gameplay/Units/SkeletonHeavy/WPN_SkeletonHeavyMagic")),

            // SkeletonKing
            new EventLink("fmodSkeletonKingAttackVoice",    new FMODEventWrapper("event:/Gameplay/Units/SkeletonKing/VO_SkeletonKingAttack")),
            new EventLink("fmodSkeletonKingWoundVoice",     new FMODEventWrapper("event:/Gameplay/Units/SkeletonKing/VO_SkeletonKingWound")),
            new EventLink("fmodSkeletonKingDeathVoice",     new FMODEventWrapper("event:/Gameplay/Units/SkeletonKing/VO_SkeletonKingDeath")), 
            new EventLink("fmodSkeletonKingAttack",         new FMODEventWrapper("event:/Gameplay/Units/SkeletonKing/WPN_SkeletonKingAttack")),
            new EventLink("fmodSkeletonKingSpellAttack",    new FMODEventWrapper("event:/Gameplay/Units/SkeletonKing/WPN_SkeletonKingMagic")),

            // SkeletonWarrior
            new EventLink("fmodSkeletonWarriorAttackVoice", new FMODEventWrapper("event:/Gameplay/Units/SkeletonWarrior/VO_SkeletonWarriorAttack")),
            new EventLink("fmodSkeletonWarriorWoundVoice",  new FMODEventWrapper("event:/Gameplay/Units/SkeletonWarrior/VO_SkeletonWarriorWound")),
            new EventLink("fmodSkeletonWarriorDeathVoice",  new FMODEventWrapper("event:/Gameplay/Units/SkeletonWarrior/VO_SkeletonWarriorDeath")), 
            new EventLink("fmodSkeletonWarriorAttack",      new FMODEventWrapper("event:/Gameplay/Units/SkeletonWarrior/WPN_SkeletonWarriorAttack")),
            new EventLink("fmodSkeletonWarriorSpellAttack", new FMODEventWrapper("event:/Gameplay/Units/SkeletonWarrior/WPN_SkeletonWarriorMagic")),

            // SkeletoWimp
            new EventLink("fmodSkeletoWimpAttackVoice",     new FMODEventWrapper("event:/Gameplay/Units/SkeletoWimp/VO_SkeletoWimpAttack")),
            new EventLink("fmodSkeletoWimpWoundVoice",      new FMODEventWrapper("event:/Gameplay/Units/SkeletoWimp/VO_SkeletoWimpWound")),
            new EventLink("fmodSkeletoWimpDeathVoice",      new FMODEventWrapper("event:/Gameplay/Units/SkeletoWimp/VO_SkeletoWimpDeath")), 
            new EventLink("fmodSkeletoWimpAttack",          new FMODEventWrapper("event:/Gameplay/Units/SkeletoWimp/WPN_SkeletoWimpAttack")),
            new EventLink("fmodSkeletoWimpSpellAttack",     new FMODEventWrapper("event:/Gameplay/Units/SkeletoWimp/WPN_SkeletoWimpMagic")),

            // Treant
            new EventLink("fmodTreantAttackVoice",         new FMODEventWrapper("event:/Gameplay/Units/Treant/VO_TreantAttack")),
            new EventLink("fmodTreantWoundVoice",          new FMODEventWrapper("event:/Gameplay/Units/Treant/VO_TreantWound")),
            new EventLink("fmodTreantDeathVoice",          new FMODEventWrapper("event:/Gameplay/Units/Treant/VO_TreantDeath")), 
            new EventLink("fmodTreantAttack",              new FMODEventWrapper("event:/Gameplay/Units/Treant/WPN_TreantAttack")),
            new EventLink("fmodTreantSpellAttack",         new FMODEventWrapper("event:/Gameplay/Units/Treant/WPN_TreantSummon")),

            // Wolf
            new EventLink("fmodWolfBiteAttackVoice",       new FMODEventWrapper("event:/Gameplay/Units/Wolf/VO_WolfBiteAttack")),
            new EventLink("fmodWolfDeathVoice",            new FMODEventWrapper("event:/Gameplay/Units/Wolf/VO_WolfDeath")),
            new EventLink("fmodWolfWoundVoice",            new FMODEventWrapper("event:/Gameplay/Units/Wolf/VO_WolfWound")), 
            new EventLink("fmodWolfClawAttack",            new FMODEventWrapper("event:/Gameplay/Units/Wolf/WPN_WolfClaw")),

            // Stones
            new EventLink("fmodStoneOpenBuild",  new FMODEventWrapper("event:/Presentation/Stones/UnitStoneOpenBuild")),
            new EventLink("fmodStoneOpenBurst",  new FMODEventWrapper("event:/Presentation/Stones/UnitStoneOpenBurst")),
        };

        /// <summary>
        /// Scans the list from index 0 and returns the wrapper of the first entry whose Name equals
        /// the argument, or null if none does. Example: "fmodWolfClawAttack" returns the wrapper
        /// for event:/Gameplay/Units/Wolf/WPN_WolfClaw, while "fmodwolfclawattack" returns null
        /// because the comparison is case-sensitive. Each call walks the list, so its cost grows
        /// with the number of entries. If two entries ever share a name, the earlier one always
        /// wins and the later one can never be returned here.
        /// </summary>
        public FMODEventWrapper FindAnimationEvent(string name) {
            // Reads Count on every pass, so entries added or removed between calls are seen by the
            // next lookup.
            for (int i = 0; i < AnimationEvents.Count; ++i) {
                // String == compares contents ordinally, not references. A null argument matches
                // none of the listed entries, since each one is built with a non-null name.
                if (AnimationEvents[i].Name == name) {
                    return AnimationEvents[i].Event;
                }
            }
            // Null means no entry matched; callers must check for it before using the result.
            return null;
        }

        /// <summary>
        /// Built along with each GameplaySFX, so HUD sounds are reached as gameplaySFX.hudSFX.
        /// </summary>
        public HudSFX hudSFX = new HudSFX();

        /// <summary>
        /// HUD and in-match interface sounds. Paths are split between Gameplay/HUD and
        /// Gameplay/Interface, with summon selection and placement in their own Interface/Summon
        /// folder.
        /// </summary>
        public class HudSFX {
            /// <summary>
            /// Summon sound under the HUD folder, separate from the two Interface/Summon events
            /// below.
            /// </summary>
            public FMODEventWrapper hudSummon = new FMODEventWrapper("event:/Gameplay/HUD/HUD_Summon");
            /// <summary>
            /// Confirms a player action; kept under Interface beside the tile and unit selection
            /// sounds.
            /// </summary>
            public FMODEventWrapper executePlayerAction = new FMODEventWrapper("event:/Gameplay/Interface/ExecutePlayerAction");
            public FMODEventWrapper selectTile = new FMODEventWrapper("event:/Gameplay/Interface/SelectTile");
            /// <summary>
            /// General unit selection; summon-mode selection uses the separate summonSelectunit
            /// path below.
            /// </summary>
            public FMODEventWrapper selectUnit = new FMODEventWrapper("event:/Gameplay/Interface/SelectUnit");
            /// <summary>
            /// Summon-mode unit pick. Its path differs from selectUnit, so each can map to a
            /// different event.
            /// </summary>
            public FMODEventWrapper summonSelectunit = new FMODEventWrapper("event:/Gameplay/Interface/Summon/SelectUnit");
            /// <summary>
            /// Placement step following summonSelectunit in the same Interface/Summon folder.
            /// </summary>
            public FMODEventWrapper summonPlaceunit = new FMODEventWrapper("event:/Gameplay/Interface/Summon/PlaceUnit");
            public FMODEventWrapper dialogAppear = new FMODEventWrapper("event:/Gameplay/HUD/DialogAppear");
            /// <summary>
            /// Field name and event name differ (playerturnEnabled against TurnEnable); only the
            /// field name matters to callers.
            /// </summary>
            public FMODEventWrapper playerturnEnabled = new FMODEventWrapper("event:/Gameplay/HUD/TurnEnable");
        }
    }

    /// <summary>
    /// Group instances created per AudioEvents; callers reach each sound as a path through these
    /// fields, such as music.gameplayWinSting.
    /// </summary>
    public Ambience ambience = new Ambience();
    public Music music = new Music();
    public InterfaceSFX interfaceSFX = new InterfaceSFX();
    public Presentation presentation = new Presentation();
    /// <summary>
    /// Building GameplaySFX also builds its whole unit sound list and its HUD group.
    /// </summary>
    public GameplaySFX gameplaySFX = new GameplaySFX();
}
