/*
 * Describes one monster kind as data: its type, health, damage, power rating, ability-use chance
 * and ability list, all assigned by the constructor and exposed through private setters. The
 * Is/Can/Has properties, HealValue and HasResist answer by testing membership in the ability list,
 * so behaviour comes from the list passed in rather than from the type name. Type-keyed switches
 * give the monster's family, whether it leaves a corpse, the minion it spawns and what its second
 * shell becomes. Rarity and weight go to the Droppable base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DS.Model {
    public class Monster: Droppable {
        public MnType Type { get; private set; }
        public int Health { get; private set; }
        public int Damage { get; private set; }
        public int PowerRating { get; private set; }
        /// <summary>
        /// A fixed 3 for every monster, returned whether or not IsAllyDamageBuffer is true.
        /// </summary>
        public int DamageBuff {
            get { return 3; }
        }
        /// <summary>
        /// Entries stored in Abilities; the five Resist entries are read only by HasResist, the
        /// rest by the matching Is/Can/Has properties.
        /// </summary>
        public enum AbilityType {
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
        /// Stored exactly as given; no range is checked here.
        /// </summary>
        public int AbilityUseChance { get; private set; }
        /// <summary>
        /// Every ability query calls Contains on this list, so a null list makes them all throw
        /// NullReferenceException; a duplicate entry changes nothing because only presence is
        /// tested.
        /// </summary>
        public List<AbilityType> Abilities { get; private set; }

        public bool IsLifeStealer {
            get {
                return Abilities.Contains(AbilityType.HeroLifeStealer);
            }
        }

        public bool IsAllyDamageBuffer {
            get {
                return Abilities.Contains(AbilityType.AllyDamageBuffer);
            }
        }

        public bool IsFirstHitStronger {
            get {
                return Abilities.Contains(AbilityType.FirstHitStronger);
            }
        }

        public bool IsDoubleShell {
            get {
                return Abilities.Contains(AbilityType.DoubleShell);
            }
        }

        public bool IsJinking {
            get {
                return Abilities.Contains(AbilityType.Jinking);
            }
        }

        public bool HasPoisonousAttacks {
            get {
                return Abilities.Contains(AbilityType.PoisonAttacks);
            }
        }

        public bool CanSpawnMinions {
            get {
                return Abilities.Contains(AbilityType.SpawnMinions);
            }
        }

        public bool CanRessurectAllies {
            get {
                return Abilities.Contains(AbilityType.RessurectAllies);
            }
        }

        public bool CanHealAllies {
            get {
                return Abilities.Contains(AbilityType.HealAllies);
            }
        }

        public bool CanFreezeWeapon {
            get {
                return Abilities.Contains(AbilityType.FreezeWeapon);
            }
        }

        /// <summary>
        /// Depends only on the HealAllies entry, not on Type: a ScorderHealer whose list lacks
        /// HealAllies yields 0, while any monster whose list has it yields 5.
        /// </summary>
        public int HealValue {
            get {
                return Abilities.Contains(AbilityType.HealAllies) ? 5 : 0;
            }
        }

        /// <summary>
        /// GetFamily groups these values, and GetMinion and GetSecondShell map some of them to
        /// others.
        /// </summary>
        public enum MnType {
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
            CyborgArmoredDamageBuffer
        }

        public enum MnFamily {
            Ghouls,
            Ghosts,
            Spiders,
            Golems,
            Cyborgs,
            Zombies
        }

        /// <summary>
        /// Only the four Ghost types return false; every other value, including one outside the
        /// listed cases, falls through to true.
        /// </summary>
        public bool HasCorpse() {
            switch (Type) {
                case MnType.Ghost:
                case MnType.GhostArmored:
                case MnType.GhostLifeStealer:
                case MnType.GhostJinkerAmbusher:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Several ammo types share one resist: Melee and Fuel both test MeleeResist, and
        /// PistolAmmo and ChaingunAmmo both test PistolResist. For example, a monster whose list
        /// holds PistolResist returns true for ChaingunAmmo. Any ammo type not listed returns
        /// false.
        /// </summary>
        public bool HasResist(IngameItem.AmmoType ammoType) {
            switch (ammoType) {
                case IngameItem.AmmoType.Melee:
                case IngameItem.AmmoType.Fuel:
                    return Abilities.Contains(AbilityType.MeleeResist);
                case IngameItem.AmmoType.PistolAmmo:
                case IngameItem.AmmoType.ChaingunAmmo:
                    return Abilities.Contains(AbilityType.PistolResist);
                case IngameItem.AmmoType.Shrapnel:
                    return Abilities.Contains(AbilityType.ShotgunResist);
                case IngameItem.AmmoType.Rocket:
                    return Abilities.Contains(AbilityType.ExplosionResist);
                case IngameItem.AmmoType.Plasma:
                    return Abilities.Contains(AbilityType.PlasmaResist);
            }
            return false;
        }

        /// <summary>
        /// The result is chosen by Type, while CanSpawnMinions reads the ability list. A monster
        /// with SpawnMinions but a type other than the two spawners therefore gets the default,
        /// Ghoul.
        /// </summary>
        public MnType GetMinion() {
            switch (Type) {
                case MnType.SpiderMinionSpawner: return MnType.Spider;
                case MnType.GhoulMinionSpawner: return MnType.Ghoul;
                default: return MnType.Ghoul;
            }
        }

        /// <summary>
        /// Five types have explicit mappings, including GolemArmoredDamageBuffer → SpiderPoisonous.
        /// Every other type, including the one whose DoubleShell comes only from its ability list,
        /// returns Ghoul.
        /// </summary>
        public MnType GetSecondShell() {
            switch (Type) {
                case MnType.GolemDShell: return MnType.Ghost;
                case MnType.SpiderDShell: return MnType.Spider;
                case MnType.GolemArmoredDamageBuffer: return MnType.SpiderPoisonous;
                case MnType.GolemLifeStealerDShell: return MnType.SpiderPoisonousJinker;
                case MnType.ZombieDShellDamager: return MnType.Zombie;
                default: return MnType.Ghoul;
            }
        }

        /// <summary>
        /// Static, so it can classify a type without an instance. The Scorder types are grouped
        /// under Spiders. Any value outside the enum, such as a cast integer, falls to Ghouls.
        /// </summary>
        public static MnFamily GetFamily(MnType type) {
            switch (type) {
                case MnType.Ghoul: case MnType.GhoulArmored:
                case MnType.GhoulFrozen: case MnType.GhoulAmbusher:
                case MnType.GhoulDamageBuffer: case MnType.GhoulMinionSpawner:
                case MnType.GhoulLifeStealer:
                    return MnFamily.Ghouls;
                case MnType.Ghost: case MnType.GhostArmored: 
                case MnType.GhostLifeStealer: case MnType.GhostJinkerAmbusher:
                    return MnFamily.Ghosts;
                case MnType.Spider: case MnType.SpiderDShell:
                case MnType.SpiderPoisonous: case MnType.SpiderPoisonousJinker:
                case MnType.SpiderPoisonousAmbushJinker: case MnType.SpiderMinionSpawner:
                case MnType.SpiderFrozen: case MnType.Scorder:
                case MnType.ScorderHealer: case MnType.ScorderRessurecter:
                case MnType.ScorderArmoredHealer: case MnType.ScorderArmoredRessurecter:
                    return MnFamily.Spiders;
                case MnType.Golem: case MnType.GolemDShell:
                case MnType.GolemArmoredDamageBuffer: case MnType.GolemLifeStealerDShell:
                case MnType.GolemArmoredJinkedAmbusher:
                    return MnFamily.Golems;
                case MnType.Zombie: case MnType.ZombieArmored: 
                case MnType.ZombieJinkedDamager: case MnType.ZombieArmoredJinked:
                case MnType.ZombieDShellDamager: case MnType.ZombieArmoredDamager:
                    return MnFamily.Zombies;
                case MnType.Cyborg: case MnType.CyborgArmoredDamageBuffer:
                    return MnFamily.Cyborgs;
                default:
                    return MnFamily.Ghouls;
            }
        }

        /// <summary>
        /// No argument is validated. The abilities list is stored by reference, not copied, so
        /// later changes made through the caller's reference show up in every ability query.
        /// </summary>
        public Monster(Rarity rarity, float weight, MnType type, 
            int health, int damage, int power, int abilityUseChance, 
            List<AbilityType> abilities) : base(rarity, weight) {
            Type = type;
            Health = health;
            Damage = damage;
            PowerRating = power;
            AbilityUseChance = abilityUseChance;
            Abilities = abilities;
        }
    }
}
