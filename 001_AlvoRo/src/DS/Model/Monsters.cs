/*
 * Keeps a fixed catalogue of monster definitions and the player's list of unlocked monster types,
 * and stores the unlocked list in PlayerPrefs. The constructor first builds the catalogue and an
 * empty unlocked list, then either loads the saved list or, when nothing is saved, fills in a
 * default set. Unlocking a new type appends it and at once rewrites the whole saved entry as
 * space-separated enum integers, encrypted with AES under a constant password. The random helpers
 * draw uniformly from either list.
 */
#pragma warning disable 0168
#pragma warning disable 0219
#pragma warning disable 0414
#pragma warning disable 0649

using DS.Utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DS.Model
{
	/// <summary>
	/// Reached through the Singleton base; the state is the two lists below, built once in the
	/// constructor.
	/// </summary>
	public class Monsters : Singleton<Monsters>
	{
		/// <summary>
		/// The same constant goes to both AES.Encrypt in Save and AES.Decrypt in Load, so changing
		/// it means data saved under the old value is decrypted with a different password.
		/// </summary>
		private const string EncriptionPassword = "ENCRYPTION_KEY_PLACEHOLDER";
		/// <summary>
		/// Catalogue filled once by Init; no shown method adds to or removes from it afterwards.
		/// </summary>
		private List<Monster> monsters;
		/// <summary>
		/// Unlocked types in insertion order, which is also the order Save writes them.
		/// </summary>
		private List<Monster.MnType> unlockedMonsters;

		/// <summary>
		/// Init must run before Load, because Load appends to the unlocked list that Init creates;
		/// in the other order that list would still be null.
		/// </summary>
		public Monsters()
		{
			this.Init();
			this.Load();
		}

		/// <summary>
		/// Hands out the live catalogue list itself, not a copy.
		/// </summary>
		public IEnumerable<Monster> GetAll()
		{
			return this.monsters;
		}

		/// <summary>
		/// The Contains check makes a repeat unlock a no-op that skips the save, while each new
		/// unlock rewrites the full stored list.
		/// </summary>
		public void Unlock(Monster.MnType monster)
		{
			if (!this.unlockedMonsters.Contains(monster))
			{
				this.unlockedMonsters.Add(monster);
				this.Save();
			}
		}

		/// <summary>
		/// Like GetAll, this returns the live list, so callers see later unlocks.
		/// </summary>
		public IEnumerable<Monster.MnType> GetAllUnlocked()
		{
			return this.unlockedMonsters;
		}

		/// <summary>
		/// Random.Range with int arguments excludes the upper bound, so with Count 5 the index
		/// falls in 0 to 4. A type listed twice is twice as likely to be drawn. An empty list would
		/// give index 0 and throw, but after construction the list always holds the loaded or
		/// default entries.
		/// </summary>
		public Monster.MnType GetRandomUnlockedMonster()
		{
			return this.unlockedMonsters[UnityEngine.Random.Range(0, this.unlockedMonsters.Count)];
		}

		/// <summary>
		/// Each of the 36 catalogue entries is equally likely, whatever its Rarity value; this
		/// returns only the entry's Type.
		/// </summary>
		public Monster.MnType GetRandomMonster()
		{
			return this.monsters[UnityEngine.Random.Range(0, this.monsters.Count)].Type;
		}

		/// <summary>
		/// Starts both lists fresh; the numeric arguments of each entry go straight to the Monster
		/// constructor, and their order here is the order GetAll yields.
		/// </summary>
		private void Init()
		{
			this.monsters = new List<Monster>();
			this.unlockedMonsters = new List<Monster.MnType>();
			this.monsters.Add(new Monster(Droppable.Rarity.Common, 0.9f, Monster.MnType.Ghoul, 8, 1, 100, 0, new List<Monster.AbilityType> { Monster.AbilityType.MeleeResist }));
			this.monsters.Add(new Monster(Droppable.Rarity.Common, 0.9f, Monster.MnType.Zombie, 8, 1, 250, 0, new List<Monster.AbilityType> { Monster.AbilityType.MeleeResist, Monster.AbilityType.ShotgunResist }));
			this.monsters.Add(new Monster(Droppable.Rarity.Common, 0.9f, Monster.MnType.Spider, 8, 1, 300, 20, new List<Monster.AbilityType> { Monster.AbilityType.MeleeResist, Monster.AbilityType.FreezeWeapon }));
			this.monsters.Add(new Monster(Droppable.Rarity.Common, 0.9f, Monster.MnType.Tracker, 8, 1, 300, 0, new List<Monster.AbilityType> { Monster.AbilityType.MeleeResist, Monster.AbilityType.FirstHitStronger }));
			this.monsters.Add(new Monster(Droppable.Rarity.Uncommon, 0.9f, Monster.MnType.Wizard, 16, 3, 500, 0, new List<Monster.AbilityType> { Monster.AbilityType.MeleeResist, Monster.AbilityType.AllyDamageBuffer }));
			this.monsters.Add(new Monster(Droppable.Rarity.Uncommon, 0.9f, Monster.MnType.Keeper, 24, 3, 500, 20, new List<Monster.AbilityType> { Monster.AbilityType.MeleeResist, Monster.AbilityType.SpawnMinions }));
			this.monsters.Add(new Monster(Droppable.Rarity.Uncommon, 0.9f, Monster.MnType.Vampire, 16, 3, 500, 30, new List<Monster.AbilityType> { Monster.AbilityType.MeleeResist, Monster.AbilityType.HeroLifeStealer }));
			this.monsters.Add(new Monster(Droppable.Rarity.Common, 0.9f, Monster.MnType.Ghost, 6, 3, 250, 0, new List<Monster.AbilityType>()));
			this.monsters.Add(new Monster(Droppable.Rarity.Common, 0.9f, Monster.MnType.Buzzer, 12, 4, 300, 0, new List<Monster.AbilityType> { Monster.AbilityType.PistolResist, Monster.AbilityType.MeleeResist }));
			this.monsters.Add(new Monster(Droppable.Rarity.Uncommon, 0.9f, Monster.MnType.KillerBee, 12, 4, 500, 30, new List<Monster.AbilityType> { Monster.AbilityType.HeroLifeStealer }));
			this.monsters.Add(new Monster(Droppable.Rarity.Uncommon, 0.9f, Monster.MnType.Scorpion, 12, 6, 500, 0, new List<Monster.AbilityType> { Monster.AbilityType.PistolResist, Monster.AbilityType.Jinking, Monster.AbilityType.FirstHitStronger }));
			this.monsters.Add(new Monster(Droppable.Rarity.Common, 0.9f, Monster.MnType.Tarantula, 12, 1, 100, 0, new List<Monster.AbilityType> { Monster.AbilityType.ShotgunResist, Monster.AbilityType.PoisonAttacks }));
			this.monsters.Add(new Monster(Droppable.Rarity.Common, 0.9f, Monster.MnType.Crawler, 16, 2, 250, 0, new List<Monster.AbilityType> { Monster.AbilityType.ShotgunResist, Monster.AbilityType.DoubleShell }));
			this.monsters.Add(new Monster(Droppable.Rarity.Common, 0.9f, Monster.MnType.Slasher, 12, 2, 300, 0, new List<Monster.AbilityType> { Monster.AbilityType.ShotgunResist, Monster.AbilityType.PoisonAttacks }));
			this.monsters.Add(new Monster(Droppable.Rarity.Common, 0.9f, Monster.MnType.Hunter, 12, 2, 300, 0, new List<Monster.AbilityType> { Monster.AbilityType.PoisonAttacks, Monster.AbilityType.Jinking }));
			this.monsters.Add(new Monster(Droppable.Rarity.Uncommon, 0.9f, Monster.MnType.Stalker, 12, 3, 500, 0, new List<Monster.AbilityType> { Monster.AbilityType.PoisonAttacks, Monster.AbilityType.Jinking, Monster.AbilityType.FirstHitStronger }));
			this.monsters.Add(new Monster(Droppable.Rarity.Uncommon, 0.9f, Monster.MnType.Scavenger, 24, 3, 500, 25, new List<Monster.AbilityType> { Monster.AbilityType.ShotgunResist, Monster.AbilityType.SpawnMinions }));
			this.monsters.Add(new Monster(Droppable.Rarity.Uncommon, 0.9f, Monster.MnType.Eater, 12, 1, 500, 20, new List<Monster.AbilityType> { Monster.AbilityType.ShotgunResist, Monster.AbilityType.FreezeWeapon }));
			this.monsters.Add(new Monster(Droppable.Rarity.Common, 0.9f, Monster.MnType.SmallAbb, 16, 1, 300, 0, new List<Monster.AbilityType> { Monster.AbilityType.PistolResist, Monster.AbilityType.HealAllies }));
			this.monsters.Add(new Monster(Droppable.Rarity.Common, 0.9f, Monster.MnType.SmallFly, 16, 2, 500, 0, new List<Monster.AbilityType> { Monster.AbilityType.PistolResist, Monster.AbilityType.HealAllies }));
			this.monsters.Add(new Monster(Droppable.Rarity.Common, 0.9f, Monster.MnType.BossFlyKeeper, 16, 2, 500, 0, new List<Monster.AbilityType> { Monster.AbilityType.PistolResist, Monster.AbilityType.RessurectAllies }));
			this.monsters.Add(new Monster(Droppable.Rarity.Uncommon, 0.9f, Monster.MnType.BigFlyKeeper, 24, 3, 900, 0, new List<Monster.AbilityType> { Monster.AbilityType.PistolResist, Monster.AbilityType.ShotgunResist, Monster.AbilityType.HealAllies }));
			this.monsters.Add(new Monster(Droppable.Rarity.Uncommon, 0.9f, Monster.MnType.BigAbbKeeper, 24, 3, 900, 0, new List<Monster.AbilityType> { Monster.AbilityType.PistolResist, Monster.AbilityType.ShotgunResist, Monster.AbilityType.RessurectAllies }));
			this.monsters.Add(new Monster(Droppable.Rarity.Common, 0.9f, Monster.MnType.Knight, 16, 3, 500, 0, new List<Monster.AbilityType> { Monster.AbilityType.ExplosionResist, Monster.AbilityType.PlasmaResist }));
			this.monsters.Add(new Monster(Droppable.Rarity.Common, 0.9f, Monster.MnType.Barbarian, 16, 3, 500, 0, new List<Monster.AbilityType> { Monster.AbilityType.ExplosionResist, Monster.AbilityType.PlasmaResist, Monster.AbilityType.DoubleShell }));
			this.monsters.Add(new Monster(Droppable.Rarity.Uncommon, 0.9f, Monster.MnType.Pyro, 24, 3, 500, 0, new List<Monster.AbilityType> { Monster.AbilityType.PlasmaResist, Monster.AbilityType.DoubleShell, Monster.AbilityType.AllyDamageBuffer }));
			this.monsters.Add(new Monster(Droppable.Rarity.Uncommon, 0.9f, Monster.MnType.Plazok, 24, 3, 900, 25, new List<Monster.AbilityType> { Monster.AbilityType.PlasmaResist, Monster.AbilityType.HeroLifeStealer, Monster.AbilityType.DoubleShell }));
			this.monsters.Add(new Monster(Droppable.Rarity.Uncommon, 0.9f, Monster.MnType.EliteSoldier, 24, 3, 950, 0, new List<Monster.AbilityType> { Monster.AbilityType.PlasmaResist, Monster.AbilityType.Jinking, Monster.AbilityType.FirstHitStronger }));
			this.monsters.Add(new Monster(Droppable.Rarity.Common, 0.9f, Monster.MnType.Ogre, 16, 1, 250, 0, new List<Monster.AbilityType> { Monster.AbilityType.PistolResist, Monster.AbilityType.ShotgunResist }));
			this.monsters.Add(new Monster(Droppable.Rarity.Common, 0.9f, Monster.MnType.Troll, 18, 1, 300, 0, new List<Monster.AbilityType> { Monster.AbilityType.PistolResist, Monster.AbilityType.ShotgunResist, Monster.AbilityType.MeleeResist }));
			this.monsters.Add(new Monster(Droppable.Rarity.Common, 0.9f, Monster.MnType.Cyclop, 16, 3, 300, 0, new List<Monster.AbilityType> { Monster.AbilityType.PistolResist, Monster.AbilityType.Jinking, Monster.AbilityType.FirstHitStronger }));
			this.monsters.Add(new Monster(Droppable.Rarity.Uncommon, 0.9f, Monster.MnType.Golem, 18, 1, 500, 0, new List<Monster.AbilityType> { Monster.AbilityType.PistolResist, Monster.AbilityType.ShotgunResist, Monster.AbilityType.Jinking }));
			this.monsters.Add(new Monster(Droppable.Rarity.Uncommon, 0.9f, Monster.MnType.BattleTroll, 16, 1, 500, 0, new List<Monster.AbilityType> { Monster.AbilityType.PistolResist, Monster.AbilityType.ShotgunResist, Monster.AbilityType.DoubleShell }));
			this.monsters.Add(new Monster(Droppable.Rarity.Uncommon, 0.9f, Monster.MnType.ShadowOgre, 18, 3, 500, 0, new List<Monster.AbilityType> { Monster.AbilityType.PistolResist, Monster.AbilityType.ShotgunResist, Monster.AbilityType.FirstHitStronger }));
			this.monsters.Add(new Monster(Droppable.Rarity.Uncommon, 0.9f, Monster.MnType.Stoneface, 16, 4, 1000, 0, new List<Monster.AbilityType> { Monster.AbilityType.PlasmaResist, Monster.AbilityType.ExplosionResist, Monster.AbilityType.FirstHitStronger }));
			this.monsters.Add(new Monster(Droppable.Rarity.Uncommon, 0.9f, Monster.MnType.BigBoy, 24, 6, 1000, 0, new List<Monster.AbilityType> { Monster.AbilityType.PlasmaResist, Monster.AbilityType.AllyDamageBuffer, Monster.AbilityType.FirstHitStronger }));
		}

		private void Save()
		{
			// Enum values are written as integers joined by single spaces, so types with values 3
			// and 7 are stored as "3 7" before encryption. Save is only reached after Unlock has
			// appended an entry, so it never encrypts an empty string.
			PlayerPrefs.SetString("Monsters.data", AES.Encrypt(string.Join(" ", this.unlockedMonsters.Select(l => ((int)l).ToString()).ToArray()), EncriptionPassword));
		}

		private void Load()
		{
			// A missing key yields the empty-string default, which takes the first-run branch
			// below.
			string data = PlayerPrefs.GetString("Monsters.data", string.Empty);
			if (string.IsNullOrEmpty(data))
			{
				this.unlockedMonsters.Add(Monster.MnType.Ghoul);
				this.unlockedMonsters.Add(Monster.MnType.Spider);
				this.unlockedMonsters.Add(Monster.MnType.Zombie);
				this.unlockedMonsters.Add(Monster.MnType.Spider);
				this.unlockedMonsters.Add(Monster.MnType.Ghost);
				return;
			}
			// Reverses Save: decrypt, then split on single spaces. Each token goes through
			// Convert.ToInt32 and is cast to MnType with no range check, so an integer with no
			// matching enum member is kept as it is. A token that is not a number makes
			// Convert.ToInt32 throw, and construction fails.
			data = AES.Decrypt(data, EncriptionPassword);
			// Appends to the list that Init left empty, so after loading it holds exactly the
			// saved entries in saved order.
			this.unlockedMonsters.AddRange(data.Split(' ').Select(l => (Monster.MnType)System.Convert.ToInt32(l)).ToArray());
		}
	}
}
