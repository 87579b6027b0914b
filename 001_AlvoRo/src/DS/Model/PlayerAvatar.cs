/*
 * Represents the player's mercenary in a raid. Health and base damage come from the Mercenarie,
 * and the weapon in hand is an index into the raid's weapon and loaded-ammo lists. Loaded ammo
 * lives in RaidData, separate from the reserve in GlobalInventory. SpendAmmo lowers both, while
 * ReloadCurrentWeapon fills from the reserve without reducing it.
 */
using System;

namespace DS.Model
{
	public class PlayerAvatar : CommonAvatar
	{
		private RaidData raidData;
		
		private Mercenarie mercenarie;

		private int currentWeapon;
		
		public event Action OnAmmoSpend = () => { };
		
		public PlayerAvatar(int id, Mercenarie mercenarie, RaidData data)
		{
			raidData = data;
			Id = id;
			this.mercenarie = mercenarie;
			CurrentHealth = MaxHealth;
		}

		public override int MaxHealth
		{
			get { return this.mercenarie.Health; }
		}

		public override int Damage
		{
			get
			{
				// Damage is mercenary base plus weapon damage, plus BonusDamage for a favourite
				// weapon: 5 + 10 + 3 = 18.
				int wpDamage = this.mercenarie.Damage + this.CurrentWeapon.Damage;
				int mercWpDamage = this.mercenarie.IsFavoriteWeapon(this.CurrentWeapon.Type) ? this.mercenarie.BonusDamage : 0;
				return wpDamage + mercWpDamage;
			}
		}

		public int CritDamage
		{
			// The cast truncates, so 15 × 1.5 = 22.5 gives 22.
			get { return (int)(this.Damage * this.CurrentWeapon.CritModifier); }
		}
		
		public Weapon CurrentWeapon
		{
			get { return raidData.CurrentWeapons[currentWeapon]; }
		}

		public int AmmoNow
		{
			get { return raidData.CurrentAmmo[currentWeapon]; }
		}
		
		public bool HasAmmoToAttack
		{
			get { return CurrentWeapon.EndlessAmmo || AmmoNow > 0; }
		}

		public void ChangeWeapon(int id)
		{
			// The index is not range-checked; CurrentWeapon and AmmoNow index the raid lists with
			// it.
			currentWeapon = id;
		}

		public void SpendAmmo()
		{
			raidData.CurrentAmmo[currentWeapon]--;
			Singleton<GlobalInventory>.Instance.DecAmmo(CurrentWeapon.AmmoType, 1);
			OnAmmoSpend();
		}

		public bool IsMissingAmmo()
		{
			if (CurrentWeapon.EndlessAmmo)
				return false;
			
			// Ammo counts as missing only when both the loaded count and the reserve are zero.
			return raidData.CurrentAmmo[currentWeapon] == 0 && Singleton<GlobalInventory>.Instance.GetAmmo(CurrentWeapon.AmmoType) == 0;
		}

		public void ReloadCurrentWeapon()
		{
			var ammoCount = Singleton<GlobalInventory>.Instance.GetAmmo(CurrentWeapon.AmmoType);
			// Loads the smaller of reserve and capacity; a reserve of 7 with capacity 10 loads 7.
			this.raidData.CurrentAmmo[currentWeapon] = ammoCount >= CurrentWeapon.AmmoCapacity ? CurrentWeapon.AmmoCapacity : ammoCount;
			OnAmmoSpend();
		}

		public bool IsMissed(bool isTargetJinked)
		{
			int missChance = isTargetJinked ? CurrentWeapon.MissChance * 2 : CurrentWeapon.MissChance;
			// Range(1, 100) yields 1 to 99, so a miss chance of 20 misses on 20 of 99 rolls, and a
			// jinked target doubles that chance.
			return UnityEngine.Random.Range(1, 100) <= missChance;
		}

		public bool IsCrit()
		{
			return UnityEngine.Random.Range(1, 100) <= CurrentWeapon.CritChance;
		}
	}
}
