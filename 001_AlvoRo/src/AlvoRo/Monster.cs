/*
 * Defines monster kinds, their families and the abilities they can carry, and wraps one monster's
 * stats with ability checks. Every ability flag and HealValue is answered by searching the
 * Abilities list on each call. HasResist maps an ammo type to its resist ability. GetFamily groups
 * each kind into one of six families, in some cases across name prefixes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace AlvoRo
{
    /// <summary>
    /// Stats are fixed after construction; only the contents of the Abilities list can change,
    /// through the reference the caller passed in.
    /// </summary>
    public class Monster
    {
        /// <summary>
        /// Values are implicit, so each member's number follows declaration order, with None last.
        /// </summary>
        public enum MnType
        {
            Ghoul,
            GhoulArmored,
            GhoulFrozen,
            GhoulAmbusher,
            GhoulDamageBuffer,
            GhoulMinionSpawner,
            GhoulLifeStealer,

            Ghost,
            GhostArmored,
            GhostLifeStealer,
            GhostJinkerAmbusher,

            Spider,
            SpiderDShell,
            SpiderPoisonous,
            SpiderPoisonousJinker,
            SpiderPoisonousAmbushJinker,
            SpiderMinionSpawner,
            SpiderFrozen,

            Scorder,
            ScorderHealer,
            ScorderRessurecter,
            ScorderArmoredHealer,
            ScorderArmoredRessurecter,

            Golem,
            GolemDShell,
            GolemArmoredDamageBuffer,
            GolemLifeStealerDShell,
            GolemArmoredJinkedAmbusher,

            Zombie,
            ZombieArmored,
            ZombieJinkedDamager,
            ZombieArmoredJinked,
            ZombieDShellDamager,
            ZombieArmoredDamager,

            Cyborg,
            CyborgArmoredDamageBuffer,
            
            Maggot,
            SlimeBlue,
            SlimeGreen,
            SlimeRed,

            None
        }

        public enum MnFamily
        {
            Ghouls,
            Ghosts,
            Spiders,
            Golems,
            Cyborgs,
            Zombies
        }

        /// <summary>
        /// The resist entries are read only by HasResist. The others back the boolean properties
        /// and HealValue.
        /// </summary>
        public enum AbilityType
        {
            AllyDamageBuffer,
            FirstHitStronger,
            Jinking,
            DoubleShell,
            FreezeWeapon,
            HealAllies,
            HeroLifeStealer,
            RessurectAllies,
            SpawnMinions,
            PoisonAttacks,
            MeleeResist,
            PistolResist,
            ShotgunResist,
            ExplosionResist,
            PlasmaResist
        }

        /// <summary>
        /// abilities is stored as given, not copied. It must not be null, because every ability
        /// check calls Contains on it.
        /// </summary>
        public Monster(MnType type, int health, int damage, int abilityUseChance, int itemDropChance, List<AbilityType> abilities, int minLevel = 1)
        {
            Type = type;
            Health = health;
            Damage = damage;
            AbilityUseChance = abilityUseChance;
            ItemDropChance = itemDropChance;
            Abilities = abilities;
            // MinLevel is 1 when the caller omits it.
            MinLevel = minLevel;
        }

        public MnType Type { get; private set; }

        public int Health { get; private set; }
        public int Damage { get; private set; }
        /// <summary>
        /// A fixed 3 for every monster, whatever its abilities.
        /// </summary>
        public int DamageBuff { get { return 3; } }
        /// <summary>
        /// Both chances are stored exactly as given; no range is checked here.
        /// </summary>
        public int AbilityUseChance { get; private set; }
        public int ItemDropChance { get; private set; }
        public int MinLevel { get; private set; }

        public List<AbilityType> Abilities { get; private set; }

        /// <summary>
        /// Each flag is a linear search of Abilities, so it reflects any later change to that list.
        /// </summary>
        public bool IsLifeStealer { get { return Abilities.Contains(AbilityType.HeroLifeStealer); } }
        public bool IsAllyDamageBuffer { get { return Abilities.Contains(AbilityType.AllyDamageBuffer); } }
        public bool IsFirstHitStronger { get { return Abilities.Contains(AbilityType.FirstHitStronger); } }
        public bool IsDoubleShell { get { return Abilities.Contains(AbilityType.DoubleShell); } }
        public bool IsJinking { get { return Abilities.Contains(AbilityType.Jinking); } }
        public bool HasPoisonousAttacks { get { return Abilities.Contains(AbilityType.PoisonAttacks); } }

        public bool CanSpawnMinions { get { return Abilities.Contains(AbilityType.SpawnMinions); } }
        public bool CanRessurectAllies { get { return Abilities.Contains(AbilityType.RessurectAllies); } }
        public bool CanHealAllies { get { return Abilities.Contains(AbilityType.HealAllies); } }
        public bool CanFreezeWeapon { get { return Abilities.Contains(AbilityType.FreezeWeapon); } }

        /// <summary>
        /// A healer gives a fixed 5; every other monster gives 0.
        /// </summary>
        public int HealValue { get { return Abilities.Contains(AbilityType.HealAllies) ? 5 : 0; } }

        /// <summary>
        /// Only the four Ghost kinds lack a corpse. Slimes return true even though GetFamily groups
        /// them with ghosts.
        /// </summary>
        public bool HasCorpse()
        {
            switch (Type)
            {
                case MnType.Ghost:
                case MnType.GhostArmored:
                case MnType.GhostLifeStealer:
                case MnType.GhostJinkerAmbusher: return false;

                default: return true;
            }
        }

        public bool HasResist(IngameItem.AmmoType ammoType)
        {
            // Melee and Fuel share MeleeResist. Any ammo type without a case is never resisted; a
            // monster holding only PistolResist resists PistolAmmo but not Shrapnel.
            switch (ammoType)
            {
                case IngameItem.AmmoType.Melee:
                case IngameItem.AmmoType.Fuel: return Abilities.Contains(AbilityType.MeleeResist);

                case IngameItem.AmmoType.PistolAmmo: return Abilities.Contains(AbilityType.PistolResist);
                case IngameItem.AmmoType.Shrapnel: return Abilities.Contains(AbilityType.ShotgunResist);
                case IngameItem.AmmoType.Rocket: return Abilities.Contains(AbilityType.ExplosionResist);
                case IngameItem.AmmoType.Plasma: return Abilities.Contains(AbilityType.PlasmaResist);

                default: return false;
            }
        }

        /// <summary>
        /// Groups across name prefixes: slimes count as Ghosts, and Scorders and Maggot count as
        /// Spiders.
        /// </summary>
        public static MnFamily GetFamily(MnType type)
        {
            switch (type)
            {
                case MnType.Ghoul:
                case MnType.GhoulArmored:
                case MnType.GhoulFrozen:
                case MnType.GhoulAmbusher:
                case MnType.GhoulDamageBuffer:
                case MnType.GhoulMinionSpawner:
                case MnType.GhoulLifeStealer: return MnFamily.Ghouls;

                case MnType.Ghost:
                case MnType.GhostArmored:
                case MnType.GhostLifeStealer:
                case MnType.GhostJinkerAmbusher:
                case MnType.SlimeBlue:
                case MnType.SlimeGreen:
                case MnType.SlimeRed: return MnFamily.Ghosts;

                case MnType.Spider:
                case MnType.SpiderDShell:
                case MnType.SpiderPoisonous:
                case MnType.SpiderPoisonousJinker:
                case MnType.SpiderPoisonousAmbushJinker:
                case MnType.SpiderMinionSpawner:
                case MnType.SpiderFrozen:

                case MnType.Scorder:
                case MnType.ScorderHealer:
                case MnType.ScorderRessurecter:
                case MnType.ScorderArmoredHealer:
                case MnType.ScorderArmoredRessurecter:
                    
                case MnType.Maggot: return MnFamily.Spiders;

                case MnType.Golem:
                case MnType.GolemDShell:
                case MnType.GolemArmoredDamageBuffer:
                case MnType.GolemLifeStealerDShell:
                case MnType.GolemArmoredJinkedAmbusher: return MnFamily.Golems;

                case MnType.Zombie:
                case MnType.ZombieArmored:
                case MnType.ZombieJinkedDamager:
                case MnType.ZombieArmoredJinked:
                case MnType.ZombieDShellDamager:
                case MnType.ZombieArmoredDamager: return MnFamily.Zombies;

                case MnType.Cyborg:
                case MnType.CyborgArmoredDamageBuffer: return MnFamily.Cyborgs;

                // None and any kind without a case fall back to Ghouls, so a Ghouls result does
                // not prove the kind is a ghoul.
                default: return MnFamily.Ghouls;
            }
        }
    }
}
