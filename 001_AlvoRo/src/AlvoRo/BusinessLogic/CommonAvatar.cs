/*
 * Holds health and poison state shared by battle avatars and reports each change through events
 * carrying the avatar Id. Poison builds up in a separate ToxicLevel instead of lowering health,
 * and the avatar counts as dead once poison reaches current health. Subclasses override the
 * virtual stats.
 */
using System;
using UnityEngine;

namespace AlvoRo.BusinessLogic
{
	public class CommonAvatar
	{
        public event Action<int, int> OnHealthIncreased = delegate {};
        public event Action<int, int> OnHealthDecreased = delegate {};
        public event Action<int, int, int> OnPoisonLevelIncreased = delegate {};

        public int Id { get; protected set; }

        public virtual int CurrentHealth { get; protected set; }
        public virtual int MaxHealth { get; private set; }
        public virtual int Damage { get; private set; }
        public virtual int ToxicLevel { get; private set; }

        public virtual bool IsAlive
        {
            get
            {
                // Example: health 30 with toxic 30 is dead; with toxic 29 it is alive.
                return ToxicLevel < CurrentHealth && CurrentHealth > 0;
            }
        }

        /// <summary>
        /// The base gives no white-bar preview; MonsterAvatar overrides this.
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

        public bool IsHealthOnePercent()
        {
            // Float division keeps small maximums meaningful: MaxHealth 250 gives 2.5, so health 2
            // passes and 3 does not.
            return CurrentHealth <= MaxHealth / 100.0f;
        }

        public void IncreaseHealth(int value)
        {
            // Capped at MaxHealth, yet the event reports the requested amount, not the actual
            // gain.
            CurrentHealth = Mathf.Min(MaxHealth, CurrentHealth + value);
            OnHealthIncreased(Id, value);
        }

        public void DecreaseHealth(int value)
        {
            // No lower bound; health may go negative, which IsAlive treats as dead.
            CurrentHealth -= value;
            OnHealthDecreased(Id, value);
        }
	}
}
