/*
 * Builds the state of one raid from a location, a mercenary and a list of paired floats and
 * monsters. The constructor asks the global inventory which weapon types the mercenary's type has,
 * looks each one up in the weapon catalogue, and keeps the weapons in a list with a matching list
 * of loaded ammo. It then picks a starting weapon for an avatar bound to this raid. Frozen weapon
 * indices and a skill cooldown that counts down to zero are kept for the rest of the raid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using DS.Settings;

namespace DS.Model
{
    public class RaidData
    {
        public RaidData(Location location, Mercenarie merc, List<Pair<float, Monster>> monsters)
        {
            CurrentLocation = location;
            CurrentMerc = merc;
            // The avatar gets `this` while the weapon lists are still empty; its weapon is only
            // chosen after the loop below.
            CurrentAvatar = new PlayerAvatar(-1, CurrentMerc, this);
            CurrentWeapons = new List<Weapon>();
            CurrentAmmo = new List<int>();
            FrozenWeapon = new List<int>();

            Monsters = monsters;

            // The cooldown starts full, so the perk stays locked until DecreaseCoolDown has run
            // MaxSkillCooldown times.
            CurrentSkillCooldown = MaxSkillCooldown;

            List<Weapon.WpType> wpTypes = Singleton<GlobalInventory>.Instance.GetAllWeapons(CurrentMerc.Type);

            int currentWpId = -1;
            int currentEndlessWpId = -1;
            foreach (Weapon.WpType wpType in wpTypes)
            {
                // LINQ `First` throws if no catalogue weapon has this type.
                Weapon currentWp = Singleton<Weapons>.Instance.GetAll().First(w => w.Type == wpType);
                int ammo = Singleton<GlobalInventory>.Instance.GetAmmo(currentWp.AmmoType);

                CurrentWeapons.Add(currentWp);
                if (currentWp.EndlessAmmo)
                {
                    // Each later endless weapon overwrites this index, so the last one wins.
                    currentEndlessWpId = CurrentWeapons.IndexOf(currentWp);
                }else if (currentWpId == -1 && ammo > 0)
                {
                    // Only the first limited weapon with stock above zero is kept.
                    currentWpId = CurrentWeapons.IndexOf(currentWp);
                }

                // Loaded ammo is the stock capped at capacity. With stock 30 and capacity 12 it
                // loads 12; with stock 5 it loads 5. Index i here matches CurrentWeapons[i].
                CurrentAmmo.Add(ammo >= currentWp.AmmoCapacity ? currentWp.AmmoCapacity : ammo);
            }

            // Prefers the first limited weapon that has ammo; with no weapons at all this passes -1.
            CurrentAvatar.ChangeWeapon(currentWpId != -1 ? currentWpId : currentEndlessWpId);
        }

        #region Public Accessors
        public Location CurrentLocation { get; private set; }
        public List<Pair<float, Monster>> Monsters { get; private set; }

        public Mercenarie CurrentMerc { get; private set; }
        public PlayerAvatar CurrentAvatar { get; private set; }

        public List<Weapon> CurrentWeapons { get; private set; }
        public List<int> CurrentAmmo { get; private set; }
        /// <summary>
        /// Holds indices into CurrentWeapons. `Add` does not check for duplicates and `Remove`
        /// drops one entry, so a weapon frozen twice needs two unfreezes.
        /// </summary>
        public List<int> FrozenWeapon { get; private set; }

        public bool CanUsePerk { get { return CurrentSkillCooldown == 0; } }
        public int CurrentSkillCooldown { get; private set; }
        public int MaxSkillCooldown { get { return CurrentMerc.SkillCooldown; } }
        #endregion

        #region Public Functions
        public void FreezeWeapon(int id)
        {
            FrozenWeapon.Add(id);
        }

        public void UnfreezeWeapon(int id)
        {
            FrozenWeapon.Remove(id);
        }

        public bool IsFreezedCurrentWeapon()
        {
            // If the avatar's weapon is not in the list, IndexOf gives -1, which counts as frozen
            // only if -1 was stored.
            return FrozenWeapon.Contains(CurrentWeapons.IndexOf(CurrentAvatar.CurrentWeapon));
        }

        public void RestoreCooldown()
        {
            CurrentSkillCooldown = MaxSkillCooldown;
        }

        public void DecreaseCoolDown()
        {
            // Clamped so repeated calls never go below zero.
            CurrentSkillCooldown = Mathf.Max(0, CurrentSkillCooldown - 1);
        }
        #endregion
    }
}
