/*
 * Models the player's fighter during a raid, combining the mercenary's stats, the raid's map event
 * and weapon slots, and the shared GlobalInventory. The selected slot index reads both the raid's
 * weapon list and its loaded-ammo list, while reserve ammo lives in the inventory. Under
 * SuperArmor the cyborg weapon replaces the selected one and health gains 100.
 */
using System;
using UnityEngine;


namespace AlvoRo.BusinessLogic
{
    public class PlayerAvatar : CommonAvatar
    {
        /// <summary>
        /// Starts with an empty handler so raising it needs no null check; raised after each spent
        /// round and each reload.
        /// </summary>
        public event Action OnAmmoSpend= () => { };
        RaidData raidData;
        Mercenarie mercenarie;
        
        int currentWeapon;
        
        public PlayerAvatar(int id, Mercenarie mercenarie, RaidData data)
        {
            raidData = data;
            Id = id;
            this.mercenarie = mercenarie;

            CurrentHealth = MaxHealth;

            // Toxic gas starts the avatar poisoned at half its maximum health, by integer
            // division: 75 gives 37.
            if (data.CurrentMapEvent == MapEvent.ToxicGas)
            {
                IncreaseToxicLevel(MaxHealth / 2);
            }
        }
        public override int MaxHealth { 
            get
            {
                return mercenarie.Health + (raidData.CurrentMapEvent == MapEvent.SuperArmor ? 100 : 0);
            }
        }

        public override int Damage
        {
            get
            {
                // Weapon damage plus favorite-weapon and axe bonuses, e.g. 20 + 5 + 3 = 28.
                int weaponDamage = CurrentWeapon.Damage;
                int favoriteBonus = mercenarie.IsFavoriteWeapon(CurrentWeapon.Type) ? mercenarie.BonusDamage : 0;
                int axeBonus = Weapon.IsAxe(CurrentWeapon.Type) ? mercenarie.AxeDamage : 0;
                return weaponDamage + favoriteBonus + axeBonus;
            }
        }

        public int CritDamage
        {
            get
            {
                // Truncated toward zero: 28 damage with a 1.3 modifier gives 36.
                return (int)(Damage * CurrentWeapon.CritModifier);
            }
        }

        public Weapon CurrentWeapon
        {
            get
            {
                return raidData.CurrentMapEvent == MapEvent.SuperArmor ? Weapons.Instance.GetCyborgWeapon() : raidData.CurrentWeapons[currentWeapon];
            }
        }

        public int AmmoNow
        {
            get
            {
                return raidData.CurrentAmmo[currentWeapon];
            }
        }

        public bool HasAmmoToAttack
        {
            get
            {
                return CurrentWeapon.EndlessAmmo || AmmoNow > 0;
            }
        }

        public void ChangeWeapon(int id)
        {
            // The id indexes both CurrentWeapons and CurrentAmmo of the raid data.
            currentWeapon = id;
        }

        public void SpendAmmo()
        {
            if (CurrentWeapon.EndlessAmmo) return;

            raidData.CurrentAmmo[currentWeapon]--;
            GlobalInventory.Instance.DecAmmo(CurrentWeapon.AmmoType, 1);

            OnAmmoSpend();
        }

        public bool IsMissingAmmo()
        {
            if (CurrentWeapon.EndlessAmmo) return false;
            // True only when the magazine is empty and the inventory holds none of this ammo type.
            return raidData.CurrentAmmo[currentWeapon] == 0 && GlobalInventory.Instance.GetAmmo(CurrentWeapon.AmmoType) == 0;
        }

        public bool HasAmmoForReloadWeapon()
        {
            if (CurrentWeapon.EndlessAmmo) return false;
            return GlobalInventory.Instance.GetAmmo(CurrentWeapon.AmmoType) > 0;
        }

        public void ReloadCurrentWeapon(bool freeReload = false)
        {
            if (freeReload)
            {
                // Credits the inventory with the rounds needed to top up, e.g. capacity 30 with 12
                // loaded adds 18, then fills the magazine.
                int ammoWaste = CurrentWeapon.AmmoCapacity - raidData.CurrentAmmo[currentWeapon];
                GlobalInventory.Instance.AddAmmo(CurrentWeapon.AmmoType, ammoWaste);
                raidData.CurrentAmmo[currentWeapon] = CurrentWeapon.AmmoCapacity;
            }
            else
            {
                int globalAmmo = GlobalInventory.Instance.GetAmmo(CurrentWeapon.AmmoType);
                // The magazine becomes the smaller of inventory count and capacity, e.g. 7 in
                // stock with capacity 30 gives 7.
                raidData.CurrentAmmo[currentWeapon] = globalAmmo >= CurrentWeapon.AmmoCapacity ? CurrentWeapon.AmmoCapacity : globalAmmo;
            }
            OnAmmoSpend();
        }

        public bool IsMissed(bool isTargetJinked)
        {
            // Integer Random.Range excludes its upper bound, so rolls run 1 to 99; jinking doubles
            // the chance, e.g. 10 becomes 20.
            int missChance = isTargetJinked ? CurrentWeapon.MissChance * 2 : CurrentWeapon.MissChance;

            return UnityEngine.Random.Range(1, 100) <= missChance;
        }

        public bool IsCrit()
        {
            return UnityEngine.Random.Range(1, 100) <= CurrentWeapon.CritChance;
        }

        public void TakeItem(IngameItem.ItKind itemKind, IngameItem item)
        {
            if (itemKind == IngameItem.ItKind.Medkit)
            {
                // Medkits act on the raid's current avatar; the three kinds are checked
                // independently and other kinds do nothing.
                raidData.CurrentAvatar.IncreaseHealth(Items.Instance.GetHealValue(item.Type));
                raidData.CurrentAvatar.RestoreToxicLevel();
            }

            if (itemKind == IngameItem.ItKind.Credits)
            {
                raidData.IncreaseMoneyGathered(Items.Instance.GetMoneyValue(item.Type));
            }

            if (itemKind == IngameItem.ItKind.Ammo)
            {
                GlobalInventory.Instance.AddAmmo(item.GetAmmoType(), Items.Instance.GetAmmoValue(item.Type));
            }
        }
    }
}
