/*
 * Models one hired mercenary: its type, level, experience, perk levels and the stats fixed at
 * construction. Static rules match weapon types to a favourite mercenary type. Construction reads
 * the axe damage from the weapon and mercenary singletons, so both must be ready first. Unlock
 * sets the flag and reports to the timer and analytics singletons. LevelUp and the Level setter
 * both stop at MaxLevel, and ToString(separator) flattens the state into one delimited line.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using AlvoRo.Analytics;

namespace AlvoRo
{
    public class Mercenarie
    {
        /// <summary>
        /// Shared by every instance and writable, so changing it moves the cap for all mercenaries
        /// at once.
        /// </summary>
        public static int MaxLevel = 15;
            
        /// <summary>
        /// The explicit numbers matter because ToString(separator) writes the type as its integer.
        /// </summary>
        public enum MercType
        {
            Commandos = 0,
            Trooper = 1,
            HellStriker = 2,
            Deltasquad = 3,
            DeltaScout = 4,
            Scout = 5,
            Medic = 6,
            Sniper = 7            
        }

        public Mercenarie(MercType type, int level, int perkValue, int health, int weaponBonus = 0, int axeBonus = 0, int skillCooldown = 0, int expToUpgrade = 0, int upgradeCost = 0, int respawnTime = 0)
        {
            Type = type;
            BaseHealth = health;
            // Goes through the setter, so a level above MaxLevel leaves the default of 1.
            Level = level;
            this.perkValue = perkValue;
            this.weaponBonus = weaponBonus;
            this.skillCooldown = skillCooldown;
            this.expToUpgrade = expToUpgrade;
            this.upgradeCost = upgradeCost;
            this.respawnTime = respawnTime;
            // All three perk types start at level 0. ToString(separator) indexes each of them, so
            // the map must keep all three keys.
            PerkLevels = new Dictionary<Perks.PerkType, int>();
            PerkLevels.Add(Perks.PerkType.Health, 0);
            PerkLevels.Add(Perks.PerkType.WeaponBonus, 0);
            PerkLevels.Add(Perks.PerkType.SkillCooldown, 0);
            // Axe damage is the Damage of the weapon getWeaponCheckingLevel returns for this
            // type's axe, plus axeBonus. It is computed once here and does not follow later Level
            // changes.
            axeDamage = Singleton<WeaponsNew>.Instance.getWeaponCheckingLevel(Singleton<Mercenaries>.Instance.getAxeForMercenarieType(Type)).Damage + axeBonus;
        }

        public Dictionary<Perks.PerkType, int> PerkLevels { get; set; }

        private int _level = 1;
        private int exp = 0;
        private int perkValue;
        private int weaponBonus;
        private int skillCooldown;
        private int expToUpgrade;
        private int upgradeCost;
        private int respawnTime;
        private int axeDamage;

        public MercType Type { get; private set; }
        public bool IsUnlocked { get; set; }
        public int Level
        {
            // Values above MaxLevel are dropped rather than clamped, and values below 1 pass
            // through unchecked.
            set
            {
                //max level for 1 merc
                if(value <= MaxLevel)
                    _level = value;
            }
            get
            {
                return _level;
            }
        }

        public int BaseHealth { get; private set; }
        public int Health
        {
            get
            {
                return BaseHealth;
            }
        }
        public int PerkValue
        {
            get
            {
                return perkValue;
            }
        }
        public int SkillCooldown
        {
            get
            {
                return skillCooldown;
            }
        }
        public float SkillRepeatChance
        {
            get
            {
                return 0f;
            }
        }
        public int BonusDamage
        {
            get
            {
                return weaponBonus;
            }
        }
        public int AxeDamage
        {
            get
            {
                return axeDamage;
            }
        }

        //****** SUPPORT 
        public int ExpCurrent
        {
            get { return exp;  }
            set { exp = value; }
        }

        public int ExpToUpgrade
        {
            get {   return expToUpgrade; }            
        }

        public int UpgradeCost
        {
            get { return upgradeCost; }            
        }
        public int RespawnTime
        {
            get { return respawnTime; }            
        }

        /// <summary>
        /// Scans WpType in declaration order and returns the first favourite found. Every MercType
        /// has a case in IsFavoriteWeapon, so the result is non-null and is that type's
        /// earliest-declared weapon.
        /// </summary>
        public static Weapon.WpType? FavouriteWeapon(MercType mercType)
        {
            Weapon.WpType ? favorite = null;
            foreach(Weapon.WpType weaponType in Enum.GetValues(typeof(Weapon.WpType)))
            {
                if (IsFavoriteWeapon(weaponType, mercType))
                {
                    favorite = weaponType;
                    break;
                }
            }

            return favorite;
        }

        /// <summary>
        /// Each weapon family maps to exactly one mercenary type. Any weapon not listed returns
        /// false for every type.
        /// </summary>
        public static bool IsFavoriteWeapon(Weapon.WpType weaponType, MercType mercType)
        {
            switch (weaponType)
            {
                case Weapon.WpType.DeltaScoutAxe: return mercType == MercType.DeltaScout;

                case Weapon.WpType.Chainsaw1:
                case Weapon.WpType.Chainsaw2:
                case Weapon.WpType.Chainsaw3:
                case Weapon.WpType.Chainsaw4: return mercType == MercType.Medic;

                case Weapon.WpType.Pistol1:
                case Weapon.WpType.Pistol2:
                case Weapon.WpType.Pistol3:
                case Weapon.WpType.Pistol4: return mercType == MercType.Scout;

                case Weapon.WpType.Shotgun1:
                case Weapon.WpType.Shotgun2:
                case Weapon.WpType.Shotgun3:
                case Weapon.WpType.Shotgun4: return mercType == MercType.Commandos;

                case Weapon.WpType.Rifle1:
                case Weapon.WpType.Rifle2:
                case Weapon.WpType.Rifle3:
                case Weapon.WpType.Rifle4: return mercType == MercType.Trooper;

                case Weapon.WpType.Plasmagun1:
                case Weapon.WpType.Plasmagun2:
                case Weapon.WpType.Plasmagun3:
                case Weapon.WpType.Plasmagun4: return mercType == MercType.Deltasquad;

                case Weapon.WpType.Chaingun1:
                case Weapon.WpType.Chaingun2:
                case Weapon.WpType.Chaingun3:
                case Weapon.WpType.Chaingun4:
                case Weapon.WpType.CyborgChaingun: return mercType == MercType.HellStriker;

                case Weapon.WpType.SniperRifle1:
                case Weapon.WpType.SniperRifle2:
                case Weapon.WpType.SniperRifle3:
                case Weapon.WpType.SniperRifle4: return mercType == MercType.Sniper;

                default: return false;
            }
        }
        
        public string ToString(string separator)
        {
            // Field order is type number, unlocked as 0 or 1, health perk level, a fixed 0, weapon
            // bonus perk level, skill cooldown perk level, level and experience. For example, an
            // unlocked Trooper with perk levels 2, 0 and 1, at level 5 with 30 exp and separator
            // ';', gives 1;1;2;0;0;1;5;30.
            return (int)Type + separator + System.Convert.ToInt32(IsUnlocked) + separator + PerkLevels[Perks.PerkType.Health] + separator + 0 + separator + PerkLevels[Perks.PerkType.WeaponBonus] + separator + PerkLevels[Perks.PerkType.SkillCooldown] + separator + Level + separator + ExpCurrent;
        }

        public override string ToString()
        {
            string s = " ";
            // Builds a space-separated debug line that shows experience as current exp/needed.
            return Type + s + Level + s + ExpCurrent + "exp/" + expToUpgrade + s + perkValue + s + Health + s + weaponBonus + s + axeDamage + s + skillCooldown + s + upgradeCost + s + respawnTime;
        }

        public void Unlock()
        {
            IsUnlocked = true;


            // The unlock time is stored only when none exists yet and only at level 4 or lower, so
            // a repeated unlock keeps the first recorded time.
            if (!Singleton<Timers>.Instance.unlockTime(Type).HasValue && Level <= 4)
            {
                Singleton<Timers>.Instance.setUnlockTime(Type, DateTime.Now);
            }

            // The analytics event fires only when IsMercUnlockedInSaveFile returns false for this
            // type.
            if (!Mercenaries.IsMercUnlockedInSaveFile(Type))
            {
                Debug.Log("Unlocking mercinarie " + Type + " for the 1st time on this device");

                Dictionary<string, object> analyticsParams = new Dictionary<string, object>();
                analyticsParams.Add("mercenarie_type", Type);

                Singleton<AnalyticsWrapper>.Instance.LogEvent("Get_Mercenarie", analyticsParams);
            }
        }

        public void LevelUp()
        {
            if (Level < MaxLevel)
                Level++;
        }

        public int spriteIndex {
            get { 
				// Takes half the level rounded down and holds it between 1 and 4. Level 1 gives 0,
				// raised to 1; level 5 gives 2; level 9 and above give 4.
				int spriteIndex = Mathf.FloorToInt (Level / 2.0f);
				if (spriteIndex > 4)
					spriteIndex = 4;
                return Math.Max(1, spriteIndex);
            }
        }
    }
}
