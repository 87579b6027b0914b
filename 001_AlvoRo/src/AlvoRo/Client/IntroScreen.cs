/*
 * Plays the intro for duration seconds and then deactivates this screen, or sooner on skip; the
 * countdown only advances while the application is not paused.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace AlvoRo.Client
{
	public class IntroScreen : CommonScreen
	{
		public float duration;

		[SerializeField] private Button skipButton;

		private bool gamePaused;

		private void Start()
		{
			StartCoroutine(ProcessIntro(duration));

			skipButton.onClick.AddListener(OnSkipButtonPressed);
		}

		private IEnumerator ProcessIntro(float waitTime)
	    {
	        // The loop ends only once waitTime drops below zero, so even a duration of 0 waits at
	        // least one step.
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

		private void OnSkipButtonPressed()
		{
			screenManager.DeactivateScreen<IntroScreen>();
		}

		private void OnApplicationPause(bool pauseStatus)
		{
		    gamePaused = pauseStatus;
		}
	}
}
