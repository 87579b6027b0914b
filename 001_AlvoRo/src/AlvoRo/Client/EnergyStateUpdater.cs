/*
 * Shows the player's energy as a row of doll icons plus a refill countdown, driven by events from
 * the EnergyManager singleton. On enable it draws the dolls once and subscribes to the timer,
 * energy and disable events; on disable it unsubscribes. When energy is endless or gets disabled,
 * the object hides itself, and that also runs the unsubscription.
 */
namespace AlvoRo.Client
{
    using BusinessLogic;
    using UnityEngine;
    using UnityEngine.UI;

    public class EnergyStateUpdater : MonoBehaviour
    {
        [SerializeField]
        private Text timer;
        [SerializeField]
        private GameObject timerContainer;
        [SerializeField]
        private GameObject dollContainer;
        [SerializeField]
        private Image[] dolls;
        [SerializeField]
        private Sprite activeDollSprite;
        [SerializeField]
        private Sprite inactiveDollSprite;

        private void OnEnable()
        {
            // Endless energy hides the display without subscribing; removing handlers that were
            // never added, in the resulting OnDisable, has no effect.
            if (PlayerProfile.EndlessEnergy)
            {
                this.OnEnergyDisabled();
                return;
            }

            this.UpdateDolls();

            Singleton<EnergyManager>.Instance.OnTimerUpdated += this.OnTimerUpdated;
            Singleton<EnergyManager>.Instance.OnEnergyAdded += this.OnEnergyAdded;
            Singleton<EnergyManager>.Instance.OnEnergySpend += this.OnEnergySpend;
            Singleton<EnergyManager>.Instance.OnEnergyDisabled += this.OnEnergyDisabled;
        }

        private void OnDisable()
        {
            Singleton<EnergyManager>.Instance.OnTimerUpdated -= this.OnTimerUpdated;
            Singleton<EnergyManager>.Instance.OnEnergyAdded -= this.OnEnergyAdded;
            Singleton<EnergyManager>.Instance.OnEnergySpend -= this.OnEnergySpend;
            Singleton<EnergyManager>.Instance.OnEnergyDisabled -= this.OnEnergyDisabled;
        }

        /// <summary>
        /// deltaTime is taken as seconds elapsed in a 1500-second cycle, and the remainder is shown
        /// as zero-padded mm:ss. For example, deltaTime 1455 leaves 45 seconds and shows 00:45, and
        /// deltaTime 100 leaves 1400 and shows 23:20.
        /// </summary>
        private void OnTimerUpdated(int deltaTime)
        {
            var min = (int)Mathf.Floor((1500 - deltaTime) / 60);
            var formattedMin = min > 9 ? min.ToString() : "0" + min;

            var sec = (1500 - deltaTime) % 60;

            var formattedSec = sec > 9 ? sec.ToString() : "0" + sec;

            this.timer.text = formattedMin + ":" + formattedSec;
        }

        private void OnEnergyDisabled()
        {
            this.gameObject.SetActive(false);
        }

        private void OnEnergyAdded()
        {
            this.UpdateDolls();
        }

        private void OnEnergySpend()
        {
            this.UpdateDolls();
        }

        private void UpdateDolls()
        {
            for (int i = 0; i < this.dolls.Length; i++)
            {
                // The first Energy dolls get the active sprite. With Energy 3 and five dolls,
                // indices 0 to 2 are active and 3 and 4 are inactive.
                if (i + 1 <= Singleton<EnergyManager>.Instance.Energy)
                {
                    this.dolls[i].sprite = this.activeDollSprite;
                }
                else
                {
                    this.dolls[i].sprite = this.inactiveDollSprite;
                }
            }

            // A full bar shows a zeroed timer in place of the last countdown value.
            if (Singleton<EnergyManager>.Instance.IsEnergyFilled)
            {
                this.timer.text = "00:00";
            }
        }
    }
}
