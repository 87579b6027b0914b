/*
 * Intro screen that deactivates itself after duration seconds, or at once when the skip button is
 * pressed; the countdown holds while the application is paused.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class IntroScreen : CommonScreen
    {
        public float duration;
        [SerializeField] private Button skipButton;

        private bool gamePaused;

        void Start()
        {
            StartCoroutine(ProcessIntro(duration));

            skipButton.onClick.AddListener(OnSkipButtonPressed);
        }

        IEnumerator ProcessIntro(float waitTime)
        {
            // Loops until waitTime drops below zero, so a duration of 0 still waits one
            // fixed-update step.
            while (waitTime >= 0)
            {
                if (!gamePaused)
                {
                    waitTime -= Time.deltaTime;
                }
                yield return new WaitForFixedUpdate();
            }

            screenManager.DeactivateScreen<IntroScreen>();
        }

        void OnSkipButtonPressed()
        {
            screenManager.DeactivateScreen<IntroScreen>();
        }

        void OnApplicationPause(bool pauseStatus)
        {
            gamePaused = pauseStatus;
        }
    }
}
