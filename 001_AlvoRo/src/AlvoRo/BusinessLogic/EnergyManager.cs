/*
 * Keeps an energy pool of up to MaxEnergy points that regains one point per SecondsInterval
 * seconds of wall-clock time. The count and the last-gain moment are saved in PlayerPrefs. The
 * constructor loads them and applies any energy earned while the game was closed, then hooks
 * OnUpdate to GameManager.Updated so regeneration is checked on every tick. Spending, adding and
 * refilling each save at once and reschedule the energy-restored notification. Disable unhooks the
 * tick and switches the profile to endless energy.
 */
using System;
using UnityEngine;
using AlvoRo.Client;

namespace AlvoRo.BusinessLogic {
    public class EnergyManager : Singleton<EnergyManager> {
        /// <summary>
        /// Each event starts with an empty handler, so the class raises them without null checks.
        /// </summary>
        public event Action OnEnergySpend = () => { };
        public event Action OnEnergyAdded = () => { };
        public event Action OnEnergyDisabled = () => { };
        public event Action<int> OnTimerUpdated = (a) => { };

        public const int MaxEnergy = 6;
        public const int SecondsInterval = 1500;

        public int Energy { get; private set; }
        public bool IsEnergyFilled { get { return Energy == MaxEnergy; } }

        /// <summary>
        /// Start of the current regeneration interval; it only matters while Energy is below
        /// MaxEnergy, since OnUpdate returns early when full.
        /// </summary>
        private DateTime lastGainEnergyTime;

        public EnergyManager() : base() {
            this.Load();
            GameManager.Updated += this.OnUpdate;
        }

        public void Init() {
        }

        public void Disable() {
            GameManager.Updated -= this.OnUpdate;
            PlayerProfile.EndlessEnergy = true;
            this.OnEnergyDisabled();
            Singleton<NotificationManager>.Instance.ScheduleEnergyRestored();
        }

        private void Load() {
            this.Energy = PlayerPrefs.GetInt("EnergyManager.data1", EnergyManager.MaxEnergy);

            var lastEnergyGainString = PlayerPrefs.GetString("EnergyManager.data2", string.Empty);
            // The moment is stored as the string form of DateTime.ToBinary; with nothing saved,
            // the clock starts now.
            this.lastGainEnergyTime = (string.IsNullOrEmpty(lastEnergyGainString)) ? DateTime.Now : DateTime.FromBinary(Convert.ToInt64(lastEnergyGainString));
            this.OnUpdate();
        }

        private void Save() {
            PlayerPrefs.SetInt("EnergyManager.data1", this.Energy);
            PlayerPrefs.SetString("EnergyManager.data2", this.lastGainEnergyTime.ToBinary().ToString());
        }

        public void Refill() {
            this.Energy = MaxEnergy;

            this.lastGainEnergyTime = DateTime.Now;
            this.Save();

            this.OnEnergyAdded();

            Singleton<NotificationManager>.Instance.ScheduleEnergyRestored();

            this.UpdateTimer();
        }

        public void DecreaseEnergy() {
            if (this.Energy == 0)
                return;

            // No time counts while the pool is full, so the first spend starts a fresh interval
            // instead of counting the time spent full.
            if (this.Energy == MaxEnergy)
                this.lastGainEnergyTime = DateTime.Now;

            this.Energy = Mathf.Clamp(this.Energy - 1, 0, EnergyManager.MaxEnergy);
            this.Save();

            Singleton<NotificationManager>.Instance.ScheduleEnergyRestored();

            this.OnEnergySpend();
        }

        public void IncreaseEnergy() {
            if (this.Energy != MaxEnergy) {
                this.Energy += 1;

                if (Energy == MaxEnergy)
                    this.lastGainEnergyTime = DateTime.Now;

                this.Save();

                Singleton<NotificationManager>.Instance.ScheduleEnergyRestored();

                this.OnEnergySpend();
            }
        }

        private void OnUpdate() {
            if (this.Energy == MaxEnergy)
                return;

            var time = DateTime.Now;

            int secondsPassed = (int)(time - this.lastGainEnergyTime).TotalSeconds;
            if (secondsPassed >= SecondsInterval) {
                var energyAdd = secondsPassed / SecondsInterval;
                // Keeps the unused part of the last interval. With Energy 3 and 4000 seconds
                // passed, energyAdd is 2 and secondsRest is 1000, so Energy becomes 5 and the
                // stamp moves to now minus 1000 seconds, leaving 500 more seconds for the next
                // point.
                var secondsRest = (secondsPassed % SecondsInterval > 0) ? secondsPassed - (energyAdd * SecondsInterval) : 0;

                // The clamp stops a long absence from pushing Energy past MaxEnergy.
                this.Energy = Mathf.Clamp(this.Energy + energyAdd, 0, EnergyManager.MaxEnergy);
                this.lastGainEnergyTime = (secondsRest == 0) ? time : time.AddSeconds(-secondsRest);

                this.Save();
                this.OnEnergyAdded();
            }

            this.UpdateTimer();
        }

        public int GetSecondsToFillEnergy() {
            if (PlayerProfile.EndlessEnergy || this.IsEnergyFilled)
                return 0;

            var time = DateTime.Now;
            var secondsPassed = (int)(time - this.lastGainEnergyTime).TotalSeconds;
            // Counts whole intervals for the points after the next one, plus what remains of the
            // current interval. With Energy 4 and 300 seconds passed, 1500 * 1 + 1200 gives 2700.
            var restEnergy = MaxEnergy - (this.Energy + 1);

            return (EnergyManager.SecondsInterval * restEnergy) + (EnergyManager.SecondsInterval - secondsPassed);
        }

        /// <summary>
        /// Reports the seconds elapsed within the current interval to OnTimerUpdated listeners, or
        /// 0 when full.
        /// </summary>
        private void UpdateTimer() {
            var secondsPassed = 0;
            if (this.Energy != MaxEnergy) {
                var time = DateTime.Now;
                secondsPassed = (int)(time - this.lastGainEnergyTime).TotalSeconds;
                if (secondsPassed >= SecondsInterval)
                    secondsPassed = secondsPassed % SecondsInterval;
            }
            this.OnTimerUpdated(secondsPassed);
        }
    }
}
