/*
 * Describes one monster's fixed combat stats and its ability list. The boolean properties,
 * HealValue and HasResist all work out their answers by checking whether an ability is in that
 * list. The static GetFamily switch sorts monster types into families, and HasCorpse sets the four
 * ghost types apart. Every stat is set once in the constructor, and the private setters keep them
 * read-only outside the class.
 */
using System.Collections.Generic;

namespace AlvoRo.BusinessLogic {
	public class Monster {

		/// <summary>
		/// The trailing numbers are running member counts up to that row: 7 ghouls, 4 ghosts to
		/// reach 11, 12 spider and scorder types to reach 23, and so on. None is last and has no
		/// family of its own.
		/// </summary>
		public enum MnType {
			Ghoul, GhoulArmored, GhoulFrozen, GhoulAmbusher, GhoulDamageBuffer, GhoulMinionSpawner, GhoulLifeStealer, //7
			Ghost, GhostArmored, GhostLifeStealer, GhostJinkerAmbusher, //11
			Spider, SpiderDShell, SpiderPoisonous, SpiderPoisonousJinker, SpiderPoisonousAmbushJinker, SpiderMinionSpawner, SpiderFrozen, Scorder, ScorderHealer, ScorderRessurecter, ScorderArmoredHealer, ScorderArmoredRessurecter, //23
			Golem, GolemDShell, GolemArmoredDamageBuffer, GolemLifeStealerDShell, GolemArmoredJinkedAmbusher, //28
			Zombie, ZombieArmored, ZombieJinkedDamager, ZombieArmoredJinked, ZombieDShellDamager, ZombieArmoredDamager, //34
			Cyborg, CyborgArmoredDamageBuffer, //36
			Maggot, SlimeBlue, SlimeGreen, SlimeRed,
			None
		}

		/// <summary>
		/// The first ten members are behaviours read by the Is, Can and Has properties. The last
		/// five are resistances, which only HasResist checks.
		/// </summary>
		public enum AbilityType {
			AllyDamageBuffer, FirstHitStronger, Jinking, DoubleShell, FreezeWeapon, HealAllies, HeroLifeStealer, RessurectAllies, SpawnMinions, PoisonAttacks,
			MeleeResist, PistolResist, ShotgunResist, ExplosionResist, PlasmaResist
		}

		public enum MnFamily {
			Ghouls, Ghosts, Spiders, Golems, Cyborgs, Zombies
		}


		/// <summary>
		/// The abilities list is stored as the same reference the caller passed. Later changes the
		/// caller makes to that list therefore show up in every ability property.
		/// </summary>
		public Monster(MnType type, int health, int damage, int abilityUseChance, int itemDropChance, List<AbilityType> abilities) {
			
			this.Type = type;
			this.Health = health;
			this.Damage = damage;
			this.AbilityUseChance = abilityUseChance;
			this.ItemDropChance = itemDropChance;
			this.Abilities = abilities;
		}

		public MnType Type { get; private set; }
		public int Health { get; private set; }
		public int Damage { get; private set; }
		/// <summary>
		/// The buff is a fixed 3 for every monster, whether or not it has AllyDamageBuffer.
		/// </summary>
		public int DamageBuff {
			get {
				return 3;
			}
		}
		public int AbilityUseChance { get; private set; }
		public int ItemDropChance { get; private set; }
		public List<AbilityType> Abilities { get; private set; }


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
		/// Healers restore a fixed 5, and every other monster returns 0, so callers can add this
		/// value without checking CanHealAllies first.
		/// </summary>
		public int HealValue { get { return Abilities.Contains(AbilityType.HealAllies) ? 5 : 0; } }

		/// <summary>
		/// Only the four Ghost types return false. The slimes still have corpses even though
		/// GetFamily places them with Ghosts.
		/// </summary>
		public bool HasCorpse() {
			switch (Type) {
			case MnType.Ghost:
			case MnType.GhostArmored:
			case MnType.GhostLifeStealer:
			case MnType.GhostJinkerAmbusher:
				return false;
			default:
				return true;
			}
		}

		/// <summary>
		/// Several ammo types share one resistance. Melee and Fuel both check MeleeResist, and
		/// PistolAmmo and ChaingunAmmo both check PistolResist. Any ammo type not listed returns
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
			default:
				return false;
			}
		}


		/// <summary>
		/// Families do not follow type names alone. The slimes count as Ghosts, while Maggot and
		/// all the Scorder types count as Spiders.
		/// </summary>
		public static MnFamily GetFamily(MnType type) {
			switch (type) {
			case MnType.Ghoul:
			case MnType.GhoulArmored:
			case MnType.GhoulFrozen:
			case MnType.GhoulAmbusher:
			case MnType.GhoulDamageBuffer:
			case MnType.GhoulMinionSpawner:
			case MnType.GhoulLifeStealer:
				return MnFamily.Ghouls;
			case MnType.Ghost:
			case MnType.GhostArmored:
			case MnType.GhostLifeStealer:
			case MnType.GhostJinkerAmbusher:
			case MnType.SlimeBlue:
			case MnType.SlimeGreen:
			case MnType.SlimeRed:
				return MnFamily.Ghosts;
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
			case MnType.Maggot:
				return MnFamily.Spiders;
			case MnType.Golem:
			case MnType.GolemDShell:
			case MnType.GolemArmoredDamageBuffer:
			case MnType.GolemLifeStealerDShell:
			case MnType.GolemArmoredJinkedAmbusher:
				return MnFamily.Golems;
			case MnType.Zombie:
			case MnType.ZombieArmored:
			case MnType.ZombieJinkedDamager:
			case MnType.ZombieArmoredJinked:
			case MnType.ZombieDShellDamager:
			case MnType.ZombieArmoredDamager:
				return MnFamily.Zombies;
			case MnType.Cyborg:
			case MnType.CyborgArmoredDamageBuffer:
				return MnFamily.Cyborgs;
			// None, or any value not listed, falls back to Ghouls instead of signalling an error.
			default:
				return MnFamily.Ghouls;
			}
		}
	}
}
