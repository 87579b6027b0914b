/*
 * Runs one monster in a raid battle, with stats taken from the Monster entry of its type in the
 * Monsters singleton. It tracks health, remaining freeze turns, any player weapon it has frozen,
 * and whether its abilities were removed. Init must supply the player and the full monster list
 * before Turn, damage or ally abilities are used. On each Turn a living, unfrozen monster uses a
 * special ability by chance or else attacks in melee. Resurrection, minion spawning and mutation
 * are only raised as events carrying the monster's Id. Once removedPerks is set, resistance,
 * poison, life steal, first-hit bonus, jinking, ally buff, double shell and specials stop
 * applying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DS.Model
{
	public class MonsterAvatar : CommonAvatar
	{
		private RaidData raidData;
		private Monster data;
		private CommonAvatar player;
		/// <summary>
		/// Counts the turns still to be skipped; zero means the monster acts.
		/// </summary>
		private int freezedTurns;
		
		private bool freezedPlayerWeapon;
		/// <summary>
		/// Index into raidData.CurrentWeapons of the frozen weapon; it has meaning only while
		/// freezedPlayerWeapon is true.
		/// </summary>
		private int freezedPlayerWeaponId;
		
		/// <summary>
		/// Set by the first melee attack; until then, a monster with IsFirstHitStronger deals
		/// triple base damage.
		/// </summary>
		private bool wasFirstAttack;
		private bool removedPerks;

		/// <summary>
		/// Holds the whole monster list given to Init, including this monster, which GetAliveAllies
		/// and GetAlliesDamageBuff skip.
		/// </summary>
		private List<MonsterAvatar> allies;
		
		public event Action<int, int> OnLifeStolen = (a, b) => { };
		public event Action<int> OnNeedRessurect = (a) => { };
		public event Action<int, Monster.AbilityType> OnAbilityUsed = (a, b) => { };
		public event Action<int> OnMutatedToSecondShell = (a) => { };
		public event Action<Monster.MnType> OnNeedSpawnMinion = (a) => { };
		public event Action<int> OnAllAbilitiesRemoved = (a) => { };
		public event Action OnFreezePlayerWeapon = () => { };
		public event Action<int, bool> OnFreezed = (a, b) => { };

		public MonsterAvatar(int id, Monster.MnType type, RaidData raid)
		{
			Id = id;
			this.raidData = raid;
			this.data = Singleton<Monsters>.Instance.GetAll().First(m => m.Type == type);
			
			CurrentHealth = data.Health;
		}

		public Monster.MnType MonsterType
		{
			get { return this.data.Type; }
		}
		
		public bool HasCorpse
		{
			get { return this.data.HasCorpse(); }
		}
		
		public bool HasPoisonousAttacks
		{
			get { return data.HasPoisonousAttacks; }
		}

		public override int MaxHealth
		{
			get { return this.data.Health; }
		}

		public override int Damage
		{
			get { return this.GetActualDamage(); }
		}

		public void RemoveAllAbilities()
		{
			removedPerks = true;
			OnAllAbilitiesRemoved(this.Id);
		}

		public void Freeze(int turnCount)
		{
			freezedTurns = turnCount;
			OnFreezed(Id, true);
		}

		public void DoDoubleShell()
		{
			// Switches to the second-shell type's data and restores full health for it; the Id is
			// kept.
			data = Singleton<Monsters>.Instance.GetAll().First(m => m.Type == data.GetSecondShell());
			CurrentHealth = data.Health;
		}

		public void Mutate(Monster.MnType type)
		{
			data = Singleton<Monsters>.Instance.GetAll().First(m => m.Type == type);
			CurrentHealth = data.Health;
		}
		
		public void Init(CommonAvatar player, List<MonsterAvatar> monsters)
		{
			this.player = player;
			this.allies = monsters;
		}

		public void Attacked(PlayerAvatar attacker, bool isCritAttack)
		{
			int damage = isCritAttack ? attacker.CritDamage : attacker.Damage;
				
			// Resistance halves damage with integer division, so 25 becomes 12.
			if (!removedPerks && data.HasResist(attacker.CurrentWeapon.AmmoType))
				damage = damage / 2;
				
			DecreaseHealth(damage);
			
			if(!IsAlive)
				OnFreezed(Id, false);
				
			// Dying releases the weapon this monster froze and clears freezedPlayerWeapon, so a
			// monster revived by Ressurect can freeze again.
			if (!IsAlive && data.CanFreezeWeapon && freezedPlayerWeapon)
			{
				raidData.UnfreezeWeapon(freezedPlayerWeaponId);
				freezedPlayerWeapon = false;
				OnFreezePlayerWeapon();
			}
				
			// Only raises OnMutatedToSecondShell; data and health change only when DoDoubleShell
			// is called.
			if (!removedPerks && !IsAlive && data.IsDoubleShell)
			{
				MutateToDoubleShell();
			}
		}

		/// <summary>
		/// Damage from sources other than a player attack skips resistance halving but keeps the
		/// same death handling.
		/// </summary>
		public void Attacked(int damage)
		{
			DecreaseHealth(damage);
			
			if(!IsAlive)
				OnFreezed(Id, false);
			
			if (!IsAlive && data.CanFreezeWeapon && freezedPlayerWeapon)
			{
				raidData.UnfreezeWeapon(freezedPlayerWeaponId);
				freezedPlayerWeapon = false;
				OnFreezePlayerWeapon();
			}
				
			if (!removedPerks && !IsAlive && data.IsDoubleShell)
			{
				MutateToDoubleShell();
			}
		}

		public void Ressurect()
		{
			// Revives at half the current data's maximum, integer-divided (75 gives 37), and
			// clears any freeze.
			this.CurrentHealth = this.MaxHealth / 2;
			this.freezedTurns = 0;
			OnFreezed(Id, false);
		}

		public void Turn()
		{
			if (!IsAlive)
				return;
			
			// A frozen monster spends its turn counting down. After Freeze(2) it skips two turns,
			// and OnFreezed(Id, false) fires when the second one is spent.
			if (freezedTurns > 0)
			{
				 freezedTurns--;
				 
				 if(freezedTurns == 0)
					 OnFreezed(Id, false);
				 
				 return;
			}
			
			// D100 yields 1 to 100, so an AbilityUseChance of 30 uses the special on rolls 1 to 30
			// of the eligible turns.
			if (!removedPerks && CanSpecialAttack() && D100() <= data.AbilityUseChance)
				SpecialAttack();
			else
			    MeleeAttack();
		}

		public override int GetWhiteBarDamage(int damage, IngameItem.AmmoType ammoType)
		{
			if (!removedPerks && data.HasResist(ammoType))
				damage = damage / 2;

			// The preview is capped at current health: 40 damage against 15 health returns 15.
			return Mathf.Min(damage, this.CurrentHealth);
		}
		
		public bool IsJinked()
		{
			return !removedPerks && data.IsJinking;
		}

		public int GetActualDamageBuff()
		{
			return !removedPerks && data.Abilities.Contains(Monster.AbilityType.AllyDamageBuffer) ? data.DamageBuff : 0;
		}

		private bool CanSpecialAttack()
		{
			// Returns true when some ability has something to act on. Spawning minions needs no
			// target.
			if (data.CanRessurectAllies && this.GetCorpses().Count > 0)
				return true;
			
			if (data.CanHealAllies && this.GetAliveAllies().Count > 0)
				return true;

			if (data.CanFreezeWeapon && !freezedPlayerWeapon && HasWeaponToFreeze())
				return true;

			if (data.CanSpawnMinions)
				return true;
			
			return false;
		}

		private int D100()
		{
			// Unity's integer Range excludes the upper bound, so 101 yields 1 to 100 inclusive.
			return UnityEngine.Random.Range(1, 101);
		}

		private void MeleeAttack()
		{
			int damage = this.Damage;
			
			// Poisonous attacks raise the player's toxic level by the damage instead of lowering
			// health.
			if(!removedPerks && data.HasPoisonousAttacks)
				player.IncreaseToxicLevel(damage);
			else
				player.DecreaseHealth(damage);

			this.wasFirstAttack = true;
			
			if (!removedPerks && data.IsLifeStealer)
			{
				// Life steal heals the monster by the full damage dealt.
				IncreaseHealth(damage);
				OnLifeStolen(Id, damage);
				OnAbilityUsed(Id, Monster.AbilityType.HeroLifeStealer);
			}
		}

		private void SpecialAttack()
		{
			// Abilities are tried in a fixed order (resurrect, heal, spawn, freeze), and only the
			// first one this monster has is used.
			if (data.CanRessurectAllies)
			{
				this.RessurectAllies();
				return;
			}

			if (data.CanHealAllies)
			{
				this.HealAllies();
				return;
			}

			if (data.CanSpawnMinions)
			{
				this.SpawnMinion();
				return;
			}

			if (data.CanFreezeWeapon)
			{
				this.FreezeWeapon();
				return;
			}
		}

		private void RessurectAllies()
		{
			var corpses = this.GetCorpses();
			// The integer Range excludes its maximum, so the result is always a valid corpse
			// index.
			var corpse = corpses[UnityEngine.Random.Range(0, corpses.Count)];
			
			OnNeedRessurect(corpse.Id);
			OnAbilityUsed(Id, Monster.AbilityType.RessurectAllies);
		}

		private void HealAllies()
		{
			var aliveAllies = this.GetAliveAllies();
			foreach (var ally in aliveAllies)
			{
				ally.IncreaseHealth(data.HealValue);
			}
			
			OnAbilityUsed(Id, Monster.AbilityType.HealAllies);
		}

		private void SpawnMinion()
		{
			OnNeedSpawnMinion(data.GetMinion());
			OnAbilityUsed(Id, Monster.AbilityType.SpawnMinions);
		}

		private void MutateToDoubleShell()
		{	
			OnMutatedToSecondShell(Id);
		}

		private void FreezeWeapon()
		{
			// When the weapon in hand has endless ammo, a random weapon that is unfrozen and has
			// limited ammo is frozen instead. Otherwise the weapon in hand is frozen.
			if (raidData.CurrentAvatar.CurrentWeapon.EndlessAmmo)
			{
				var candidates = new List<int>();
				int wpId = 0;
				
				foreach (var weapon in raidData.CurrentWeapons)
				{
					if (!raidData.FrozenWeapon.Contains(wpId) && !weapon.EndlessAmmo)
						candidates.Add(wpId);
					
					wpId++;
				}
				
				this.freezedPlayerWeaponId = candidates[UnityEngine.Random.Range(0, candidates.Count)];
			}
			else
			{
				this.freezedPlayerWeaponId = raidData.CurrentWeapons.IndexOf(raidData.CurrentAvatar.CurrentWeapon);
			}

			this.freezedPlayerWeapon = true;
			raidData.FreezeWeapon(this.freezedPlayerWeaponId);
			OnFreezePlayerWeapon();
			
			OnAbilityUsed(Id, Monster.AbilityType.FreezeWeapon);
		}

		private int GetActualDamage()
		{
			int damage = data.Damage;
				
			if (!removedPerks && data.IsFirstHitStronger && !this.wasFirstAttack)
				damage *= 3;

			damage += this.GetAlliesDamageBuff();
			return damage;
		}

		private int GetAlliesDamageBuff()
		{
			int damage = 0;
			
			foreach (var ally in this.allies)
			{
				// Counts only living monsters other than this one; an ally whose perks were
				// removed adds 0.
				if(ally != this && ally.IsAlive)
					damage += ally.GetActualDamageBuff();
			}

			return damage;
		}

		private bool HasWeaponToFreeze()
		{
			List<int> candidates = new List<int> ();
			
			int wpId = 0;
			
			foreach (var weapon in raidData.CurrentWeapons)
			{
				if (!raidData.FrozenWeapon.Contains(wpId) && !weapon.EndlessAmmo)
					candidates.Add(wpId);
				
				wpId++;
			}

			return candidates.Count > 0;
		}

		private List<MonsterAvatar> GetCorpses()
		{
			var corpses = new List<MonsterAvatar>();
			
			foreach (var ally in this.allies)
			{
				if(!ally.IsAlive)
					corpses.Add(ally);
			}

			return corpses;
		}

		private List<MonsterAvatar> GetAliveAllies()
		{
			var aliveAllies = new List<MonsterAvatar>();
			
			foreach (var ally in this.allies)
			{
				if(ally.IsAlive && ally != this)
					aliveAllies.Add(ally);
			}

			return aliveAllies;
		}
	}
}
