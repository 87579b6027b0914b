/*
 * Shows the rate-the-game prompt with a fading shine. Accepting marks the game as rated, opens the
 * store page and closes the menu, while declining or the Android back key only closes it. Opening
 * the menu sets a static flag for the session.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class RateGameMenu : CommonMenu
    {

        //========================================
        //  Static members
        //========================================

        public static bool rateViewedThisSession = false;

        //========================================
        //  Inspector
        //========================================
        [SerializeField]
        private Image shine;

        //========================================
        //  Inspector
        //========================================
        [SerializeField]
        private UnityEngine.UI.Button notNowButton;
        [SerializeField]
        private UnityEngine.UI.Button rateNowButton;
        [SerializeField]
        private UnityEngine.UI.Button rateGreenButton;


        //========================================
        //  UIView
        //========================================
        private void Start()
        {
            rateGreenButton.onClick.AddListener(OnRateNowPressed);
            notNowButton.onClick.AddListener(OnNotNowButtonPressed);

            shine.color = new Color(1f, 1f, 1f, 0f);
            // Fades the shine in from fully transparent over 0.9 s.
            shine.DOFade(1f, 0.9f);
            shine.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);

            rateViewedThisSession = true;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The Android back key declines, the same as the not-now button.
            AndroidInputManager.addEvent(OnNotNowButtonPressed);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            AndroidInputManager.removeEvent(OnNotNowButtonPressed);
        }

        //========================================
        //  Private functions
        //========================================
        private void OnRateNowPressed()
        {
            // The flag is set before the URL opens, so it is recorded whether or not the store
            // page opens.
            PlayerProfile.GameWasRated = true;
            string url = null;
            url = "https://play.google.com/store/apps/details?id=com.example.game";

            if (!string.IsNullOrEmpty(url))
            {
                Application.OpenURL(url);
            }

            // Reuses the decline handler to close the menu.
            OnNotNowButtonPressed();
        }

        private void OnNotNowButtonPressed()
        {
            menuManager.CloseMenu<RateGameMenu>();
        }
    }
}
