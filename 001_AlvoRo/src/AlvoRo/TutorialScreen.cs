/*
 * Shows a tutorial overlay that stays up until a mouse click, then hides itself and runs the
 * callback given to SetAction. SetAction shows the overlay but hides the balloon, then reveals the
 * balloon 0.1 s later with a DOTween delayed call. That call targets this game object, so
 * OnDisable and OnDestroy kill it if the overlay goes away first.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;

namespace AlvoRo
{
	public class TutorialScreen : MonoBehaviour
	{		
		[SerializeField]
		private Image Fade;
		[SerializeField]
		private Image Balloon;
		[SerializeField]
		private Image Girl;
		public Text Description;
        private System.Action activeAction;
        
        [SerializeField]
        private bool IsClickable = true;

		void Start()
		{
		}

        public void animateGirl() {
            var dGirl = Girl.GetComponent<LogoGlitchController>();
            if (dGirl!=null) {
             dGirl.animate();   
            }
        }
        
		void Update()
		{
			if (IsClickable && Input.GetMouseButtonDown(0) && gameObject.activeSelf)
			{
                // The overlay is hidden before the callback runs, so a callback that calls
                // SetAction again reopens the overlay instead of being hidden right after.
                gameObject.SetActive(false);
                if (activeAction != null)
                {
                    activeAction();
                }
			}
		}

		public void SetAction(Action action)
		{
			gameObject.SetActive(true);
            Balloon.gameObject.SetActive(false);
            activeAction = action;
            // The true argument makes the delay run on unscaled time, so the balloon still appears
            // while Time.timeScale is 0.
            DOVirtual.DelayedCall(0.1f, (() =>
            {
                Balloon.gameObject.SetActive(true);
            }),true).SetTarget(gameObject);
        }
        
        private void OnDisable()
        {
            DOTween.Kill(gameObject);
        }

        private void OnDestroy()
        {
            DOTween.Kill(gameObject);
        }
    }
}
