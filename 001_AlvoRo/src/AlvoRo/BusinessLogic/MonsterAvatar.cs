/*
 * Holds battle state and turn logic for one monster. Its stats come from the Monster record
 * matching its type, with health and base damage scaled by DifficultyManager. Init supplies the
 * player avatar and the monster list used for ally buffs, heals and corpses. Each Turn either
 * burns a freeze turn, uses a special ability on a d100 roll, or strikes the player. Resurrection,
 * minion spawns and the second shell are only requested through events for a listener to carry
 * out. RemoveAllAbilities sets a flag that disables resistances, poison, life steal, jinking,
 * buffs, the first-hit bonus, specials and the second shell.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace AlvoRo.BusinessLogic
{
	public class MonsterAvatar : CommonAvatar
    {
        public event Action<int, int> OnLifeStolen = delegate { };
        public event Action<int> OnNeedRessurect = delegate { };
        public event Action<int, Monster.AbilityType> OnAbilityUsed = delegate { };
        public event Action<int> OnMutatedToSecondShell = delegate { };
        public event Action<Monster.MnType> OnNeedSpawnMinion = delegate {};
        public event Action<int> OnAllAbilitiesRemoved = delegate { };
		public event Action OnFreezePlayerWeapon = delegate { };
        public event Action<int, bool> OnFreezed = delegate { };

		RaidData raidData;
        /// <summary>
        /// Replaced by DoDoubleShell and Mutate, so every data-based stat follows the current type.
        /// </summary>
        private Monster data;

        CommonAvatar player;
        /// <summary>
        /// Turns still to skip; 0 means not frozen.
        /// </summary>
        int freezedTurns = 0;
        /// <summary>
        /// Tracks whether this monster holds a player weapon frozen, and its index in
        /// raidData.CurrentWeapons, so that weapon can be released when the monster dies.
        /// </summary>
        bool freezedPlayerWeapon = false;
        int freezedPlayerWeaponId = 0;

        /// <summary>
        /// Stays false until the first melee hit, which enables the first-hit multiplier.
        /// </summary>
        bool wasFirstAttack;
        bool removedPerks;

        List<MonsterAvatar> allies;

        public MonsterAvatar(int id, Monster.MnType type, RaidData raid)
        {
            Id = id;
			raidData = raid;
            data = Singleton<Monsters>.Instance.GetAll().First(m => m.Type == type);
            // Current health is set once here, while MaxHealth below rescales on every read.
            CurrentHealth = Singleton<DifficultyManager>.Instance.ModifiedHealth(data.Health);
        }

		public Monster.MnType MonsterType
		{
			get
			{
				return data.Type;
			}
		}

        public bool HasCorpse
        {
            get { return data.HasCorpse(); }
        }

        public bool HasPoisonousAttacks
        {
            get { return data.HasPoisonousAttacks; }
        }

        public override int MaxHealth
        {
            get { return Singleton<DifficultyManager>.Instance.ModifiedHealth(data.Health); }
        }

        public override int Damage
        {
            get { return GetActualDamage(); }
        }

        public int ItemDropChance
        {
            get { return data.ItemDropChance; }
        }

        public void RemoveAllAbilities()
        {
            removedPerks = true;
            OnAllAbilitiesRemoved(Id);
        }

        public void Freeze(int turnCount)
        {
            freezedTurns = turnCount;
            OnFreezed(Id, true);
        }

		public void DoDoubleShell()
		{
			// Swaps to the record GetDoubleShell maps this type to and refills health;
			// removedPerks, wasFirstAttack and freeze state carry over.
			data = Singleton<Monsters>.Instance.GetAll().First(m => m.Type == Singleton<Monsters>.Instance.GetDoubleShell(data.Type));
			CurrentHealth = Singleton<DifficultyManager>.Instance.ModifiedHealth(data.Health);
		}

		public void Mutate (Monster.MnType type)
		{
			data = Singleton<Monsters>.Instance.GetAll().First(m => m.Type == type);
			CurrentHealth = Singleton<DifficultyManager>.Instance.ModifiedHealth(data.Health);
		}

		/// <summary>
		/// Must run before Turn or Damage, because the allies loop throws NullReferenceException
		/// while allies is null.
		/// </summary>
		public void Init(CommonAvatar player, List<MonsterAvatar> monsters)
        {
            this.player = player;
            allies = monsters;
        }

        /// <summary>
        /// Integer halving stacks: a 40 hit against a resisted ammo type is 20, or 10 on a miss; a
        /// 5 hit becomes 2, then 1.
        /// </summary>
        public int GetActualDamage(PlayerAvatar attacker, bool isCritAttack, bool isMissAttack)
        {
            int baseDamage = isCritAttack ? attacker.CritDamage : attacker.Damage;
            if (!removedPerks && data.HasResist(attacker.CurrentWeapon.AmmoType))
            {
                baseDamage /= 2;
            }

            if (isMissAttack)
            {
                baseDamage /= 2;
            }

            return baseDamage;
        }

        public void Attacked(PlayerAvatar attacker, bool isCritAttack, bool isMissAttack)
        {
            Attacked(GetActualDamage(attacker, isCritAttack, isMissAttack));
        }

        /// <summary>
        /// On death, the freeze marker is cleared, any weapon this monster froze is released, and a
        /// second-shell monster only raises a request event; its data is not changed here.
        /// </summary>
        public void Attacked(int damage)
        {
            DecreaseHealth(damage);
            if (!IsAlive)
            {
                OnFreezed(Id, false);
            }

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
            // Returns at half of max health, rounded down (75 gives 37), and unfrozen; ToxicLevel
            // is left as it was.
            CurrentHealth = MaxHealth / 2;
            freezedTurns = 0;
            OnFreezed(Id, false);
        }

        /// <summary>
        /// Freeze(2) skips the next two turns; the second skip clears the marker, and action
        /// resumes on the turn after it.
        /// </summary>
        public void Turn()
        {
            if (!IsAlive)
            {
                return;
            }

            if (freezedTurns > 0)
            {
                freezedTurns--;
                if (freezedTurns == 0)
                {
                    OnFreezed(Id, false);
                }
                return;
            }

            // The availability check runs first, so the roll happens only when an ability applies;
            // chance 30 passes on rolls 1 to 30 of 1 to 100.
            if (!removedPerks && CanSpecialAttack() && D100() <= data.AbilityUseChance)
            {
                SpecialAttack();
            }
            else
            {
                MeleeAttack();
            }
        }

        /// <summary>
        /// Previews a hit with the resistance halving, capped at remaining health: 50 against a
        /// resist is 25, and with 10 health left it is 10.
        /// </summary>
        public override int GetWhiteBarDamage(int damage, IngameItem.AmmoType ammoType)
        {
            if (!removedPerks && data.HasResist(ammoType))
            {
                damage /= 2;
            }
            return Mathf.Min(damage, CurrentHealth);
        }

        public bool IsJinked()
        {
            return !removedPerks && data.IsJinking;
        }

        public int GetActualDamageBuff()
        {
            return !removedPerks && data.Abilities.Contains(Monster.AbilityType.AllyDamageBuffer) ? data.DamageBuff : 0;
        }

		/// <summary>
		/// Healing needs only one living ally, hurt or not; the check order here differs from
		/// SpecialAttack, which tries spawning before freezing.
		/// </summary>
		private bool CanSpecialAttack()
		{
			if (data.CanRessurectAllies && GetCorpses().Count > 0)
			{
				return true;
			}
			
			if (data.CanHealAllies && GetAliveAllies().Count > 0)
			{
				return true;
			}
			
			if (data.CanFreezeWeapon && !freezedPlayerWeapon && GetWeaponToFreeze().Count > 0)
			{
				return true;
			}
			
			if (data.CanSpawnMinions)
			{
				return true;
			}
			
			return false;
		}
		
		private int D100()
        {
            return UnityEngine.Random.Range(1, 101);
        }
		
		private void MeleeAttack()
        {
            // Damage is read once, before wasFirstAttack is set, so the tripled first hit applies
            // and life steal heals by the same amount.
            int damage = Damage;

            // A poisonous hit raises the player's toxic level instead of lowering health.
            if (!removedPerks && data.HasPoisonousAttacks)
            {
                player.IncreaseToxicLevel(damage);
            }
            else
            {
                player.DecreaseHealth(damage);
            }

            wasFirstAttack = true;

            if (!removedPerks && data.IsLifeStealer)
            {
                IncreaseHealth(damage);
                OnLifeStolen(Id, damage);
                OnAbilityUsed(Id, Monster.AbilityType.HeroLifeStealer);
            }
        }

		/// <summary>
		/// Priority: resurrect if any corpse exists, else heal, else spawn, else freeze.
		/// </summary>
		private void SpecialAttack()
		{
			if (data.CanRessurectAllies && GetCorpses().Count > 0)
			{
				RessurectAllies();
				return;
			}
			
			if (data.CanHealAllies)
			{
				HealAllies();
				return;
			}
			
			if (data.CanSpawnMinions)
			{
				SpawnMinion();
				return;
			}

			if (data.CanFreezeWeapon)
			{
				FreezeWeapon();
				return;
			}
		}

		private void RessurectAllies()
		{
			List<MonsterAvatar> corpses = GetCorpses();
			// The upper bound of the int Range is exclusive, so any corpse can be chosen.
			MonsterAvatar ally = corpses[UnityEngine.Random.Range(0, corpses.Count)];

            OnNeedRessurect(ally.Id);
            OnAbilityUsed(Id, Monster.AbilityType.RessurectAllies);
        }

        private void HealAllies()
        {
            List<MonsterAvatar> aliveAllies = GetAliveAllies();
            foreach (var ally in aliveAllies)
            {
                ally.IncreaseHealth(data.HealValue);
            }
            OnAbilityUsed(Id, Monster.AbilityType.HealAllies);
        }

        private void SpawnMinion()
        {
            // The minion type is whatever GetDoubleShell maps this monster's type to.
            OnNeedSpawnMinion(Singleton<Monsters>.Instance.GetDoubleShell(data.Type));
            OnAbilityUsed(Id, Monster.AbilityType.SpawnMinions);
        }

        private void MutateToDoubleShell()
        {
            OnMutatedToSecondShell(Id);
        }

		private void FreezeWeapon()
		{
			// If the weapon in hand has endless ammo, a random freezable weapon is taken;
			// otherwise the weapon in hand is frozen by its index.
			if (raidData.CurrentAvatar.CurrentWeapon.EndlessAmmo)
			{
				List<int> availableWeapons = GetWeaponToFreeze();
                freezedPlayerWeaponId = availableWeapons[UnityEngine.Random.Range(0, availableWeapons.Count)];
            }
			else
			{
				freezedPlayerWeaponId = raidData.CurrentWeapons.IndexOf(raidData.CurrentAvatar.CurrentWeapon);
            }
            freezedPlayerWeapon = true;
			raidData.FreezeWeapon(freezedPlayerWeaponId);
            OnFreezePlayerWeapon();
            OnAbilityUsed(Id, Monster.AbilityType.FreezeWeapon);
        }
		
		private int GetActualDamage()
        {
            // Example: scaled damage 10 tripled for a first hit gives 30, plus a 5 ally buff gives
            // 35.
            int actualDamage = Singleton<DifficultyManager>.Instance.ModifiedDamage(data.Damage);

            if (!removedPerks && data.IsFirstHitStronger && !wasFirstAttack)
            {
                actualDamage *= 3;
            }

            actualDamage += GetAlliesDamageBuff();

            return actualDamage;
        }

        private int GetAlliesDamageBuff()
        {
            int result = 0;
            // Counts every other living monster in the list; a dead buffer buffs no one.
            foreach (var ally in allies)
            {
                if (ally != this && ally.IsAlive)
                {
                    result += ally.GetActualDamageBuff();
                }
            }
            return result;
        }

        /// <summary>
        /// Indices into raidData.CurrentWeapons of weapons that use ammo and are not already
        /// frozen.
        /// </summary>
        private List<int> GetWeaponToFreeze()
        {
            List<int> result = new List<int>();
            int index = 0;
			foreach (var weapon in raidData.CurrentWeapons)
            {
				if (!raidData.FrozenWeapon.Contains(index) && !weapon.EndlessAmmo)
                {
                    result.Add(index);
                }
                index++;
            }
            return result;
        }

        /// <summary>
        /// Corpses include any dead monster in the list; during this monster's own turn it is alive
        /// and never counted.
        /// </summary>
        private List<MonsterAvatar> GetCorpses()
        {
            List<MonsterAvatar> result = new List<MonsterAvatar>();
            foreach (var ally in allies)
            {
                if (!ally.IsAlive)
                {
                    result.Add(ally);
                }
            }
            return result;
        }

        private List<MonsterAvatar> GetAliveAllies()
        {
            List<MonsterAvatar> result = new List<MonsterAvatar>();
            foreach (var ally in allies)
            {
                if (ally.IsAlive && ally != this)
                {
                    result.Add(ally);
                }
            }
            return result;
        }
	}
}
