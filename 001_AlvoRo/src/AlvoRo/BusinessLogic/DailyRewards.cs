/*
 * Runs a daily reward calendar: a fixed list of rewards is claimed in order, at most one per 24
 * hours. The index and claim time persist in PlayerPrefs. The constructor builds the list before
 * loading, so the saved index points into the list just built. TakeReward checks the time gate,
 * grants the current entry through the inventory, credits and sound singletons, and wraps the
 * index after the last entry. It then saves and raises OnDailyRewardTaken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AlvoRo.Client;

namespace AlvoRo.BusinessLogic
{
    public class DailyRewards : Singleton<DailyRewards>
    {
        public enum RewardType
        {
            Item,
            Weapon,
            Goldbox
        }

        /// <summary>
        /// X is the reward kind; Y is the int value of an item or weapon type enum, and is ignored
        /// for Goldbox.
        /// </summary>
        public List<Pair<RewardType, int>> rewards;

        /// <summary>
        /// Local clock time of the last claim; it gates the next claim and is saved as binary text.
        /// </summary>
        private DateTime lastTakeRewardTime;

        /// <summary>
        /// Index into rewards of the next entry to grant.
        /// </summary>
        public int CurrentRewardId { get; private set; }

		public Action OnDailyRewardTaken = delegate { };

        public DailyRewards()
        {
            InitRewards();
            Load();
        }

        public void TakeReward()
        {
            if (CanTakeReward())
            {
                // The wait is measured from the claim moment, so the next claim opens 24 hours
                // later, not at a calendar midnight.
                lastTakeRewardTime = DateTime.Now;
                Pair<RewardType, int> currentReward = rewards[CurrentRewardId];
                // With 16 entries, claiming index 15 makes this 16, equal to Count, and it is
                // reset to 0 below.
                CurrentRewardId++;
                GainReward(currentReward.X, currentReward.Y);
                if (CurrentRewardId == rewards.Count)
                {
                    // Snake rewards
                    CurrentRewardId = 0;
                }
                Save();
                OnDailyRewardTaken();
            }
        }

        public bool CanTakeReward()
        {
            // Example: a claim at 20:00 can be repeated from 20:00 the next day; at 23.9 hours
            // this returns false.
            return (DateTime.Now - lastTakeRewardTime).TotalHours >= 24.0;
        }

        private void GainReward(RewardType rwType, int value)
        {
            switch (rwType)
            {
                case RewardType.Goldbox:
                    Singleton<GlobalInventory>.Instance.GoldBoxes++;
                    SoundManager.Instance.GoldcardTouched();
                    break;
                case RewardType.Item:
                    // Y is cast back to an item type; LINQ First throws if Items has no entry of
                    // that type.
                    IngameItem.ItType type = (IngameItem.ItType)value;
                    IngameItem item = Singleton<Items>.Instance.GetAll().First(i => i.Type == type);
                    IngameItem.ItKind itemKind = IngameItem.GetItemKind(type);
                    // Only Ammo and Credits kinds are granted here; an item of any other kind adds
                    // nothing.
                    if (itemKind == IngameItem.ItKind.Ammo)
                    {
                        Singleton<GlobalInventory>.Instance.AddAmmo(item.GetAmmoType(), Singleton<Items>.Instance.GetAmmoValue(item.Type));
                        SoundManager.Instance.ReloadWeapon();
                    }
                    if (itemKind == IngameItem.ItKind.Credits)
                    {
                        Singleton<Credits>.Instance.Value += Singleton<Items>.Instance.GetMoneyValue(item.Type);
                        SoundManager.Instance.MoneyGain();
                    }
                    break;
                case RewardType.Weapon:
                    Weapon.WpType weaponType = (Weapon.WpType)value;
                    Weapon weapon = Singleton<Weapons>.Instance.GetAll().First(w => w.Type == weaponType);
                    // The weapon comes with one full load of its ammo unless it has endless ammo.
                    Singleton<GlobalInventory>.Instance.AddWeapon(weaponType);
                    SoundManager.Instance.WeaponAttack(weaponType);
                    if (!weapon.EndlessAmmo)
                    {
                        Singleton<GlobalInventory>.Instance.AddAmmo(weapon.AmmoType, weapon.AmmoCapacity);
                    }
                    break;
            }
        }

        private void InitRewards()
        {
            // Sixteen entries: one four-item cycle repeated four times.
            rewards = new List<Pair<RewardType, int>>();
            rewards.Add(new Pair<RewardType, int>(RewardType.Item, (int)IngameItem.ItType.BulletCage));
            rewards.Add(new Pair<RewardType, int>(RewardType.Item, (int)IngameItem.ItType.Medpack));
            rewards.Add(new Pair<RewardType, int>(RewardType.Item, (int)IngameItem.ItType.CreditsMediumPack));
            rewards.Add(new Pair<RewardType, int>(RewardType.Item, (int)IngameItem.ItType.SuperBulletPack));
            rewards.Add(new Pair<RewardType, int>(RewardType.Item, (int)IngameItem.ItType.BulletCage));
            rewards.Add(new Pair<RewardType, int>(RewardType.Item, (int)IngameItem.ItType.Medpack));
            rewards.Add(new Pair<RewardType, int>(RewardType.Item, (int)IngameItem.ItType.CreditsMediumPack));
            rewards.Add(new Pair<RewardType, int>(RewardType.Item, (int)IngameItem.ItType.SuperBulletPack));
            rewards.Add(new Pair<RewardType, int>(RewardType.Item, (int)IngameItem.ItType.BulletCage));
            rewards.Add(new Pair<RewardType, int>(RewardType.Item, (int)IngameItem.ItType.Medpack));
            rewards.Add(new Pair<RewardType, int>(RewardType.Item, (int)IngameItem.ItType.CreditsMediumPack));
            rewards.Add(new Pair<RewardType, int>(RewardType.Item, (int)IngameItem.ItType.SuperBulletPack));
            rewards.Add(new Pair<RewardType, int>(RewardType.Item, (int)IngameItem.ItType.BulletCage));
            rewards.Add(new Pair<RewardType, int>(RewardType.Item, (int)IngameItem.ItType.Medpack));
            rewards.Add(new Pair<RewardType, int>(RewardType.Item, (int)IngameItem.ItType.CreditsMediumPack));
            rewards.Add(new Pair<RewardType, int>(RewardType.Item, (int)IngameItem.ItType.SuperBulletPack));
        }

        private void Save()
        {
            // Save
            PlayerPrefs.SetString("DailyRewards.data1", lastTakeRewardTime.ToBinary().ToString());
            PlayerPrefs.SetInt("DailyRewards.data2", CurrentRewardId);
        }

        private void Load()
        {
            // Load
            CurrentRewardId = PlayerPrefs.GetInt("DailyRewards.data2", 0);
            string d1 = PlayerPrefs.GetString("DailyRewards.data1", string.Empty);
            // With nothing saved, the time defaults to one day ago, so a first run can claim at
            // once (exactly 24 hours passes the check).
            lastTakeRewardTime = string.IsNullOrEmpty(d1) ? DateTime.Now.AddDays(-1.0) : DateTime.FromBinary(Convert.ToInt64(d1));

            // Time fix
            if (lastTakeRewardTime > DateTime.Now)
            {
                lastTakeRewardTime = DateTime.Now;
            }
        }
    }
}
