/*
 * Keeps health and a toxic level apart for an avatar and reports every change through events,
 * raised after the value is set.
 */
using System;
using UnityEngine;

namespace DS.Model
{
    public class CommonAvatar
    {
        public event Action<int, int>      OnHealthIncreased = (a , b) => {};
        public event Action<int, int>      OnHealthDecreased = (a, b) => {};
        public event Action<int, int, int> OnPoisonLevelIncreased = (a, b, c) => {};

        public int Id { get; protected set; }
        public virtual int CurrentHealth { get; protected set; }
        public virtual int MaxHealth { get; private set; }

        public virtual int Damage { get; private set; }

        public virtual int ToxicLevel { get; private set; }

        /// <summary>
        /// Health 20 with toxic 20 is dead; health 20 with toxic 19 is alive.
        /// </summary>
        public virtual bool IsAlive => ToxicLevel < CurrentHealth && CurrentHealth > 0;

        /// <summary>
        /// The base gives no preview; overriding types supply the real value.
        /// </summary>
        public virtual int GetWhiteBarDamage(int damage, IngameItem.AmmoType ammoType)
        {
            return 0;
        }
        
        public void IncreaseToxicLevel(int value)
        {
            ToxicLevel += value;
            OnPoisonLevelIncreased(Id, ToxicLevel, MaxHealth);
        }

        public void RestoreToxicLevel()
        {
            ToxicLevel = 0;
            OnPoisonLevelIncreased(Id, ToxicLevel, MaxHealth);
        }
        
        public void IncreaseHealth(int value)
        {
            // The event reports the requested amount, not the real gain: 45 of 50 plus 20 reaches
            // 50 but reports 20.
            CurrentHealth = Mathf.Min(MaxHealth, CurrentHealth + value);
            OnHealthIncreased(Id, value);
        }

        public void DecreaseHealth(int value)
        {
            // No lower clamp, so health can fall below zero.
            CurrentHealth -= value;
            OnHealthDecreased(Id, value);
        }
    }
}
