/*
 * Shows a rate-the-game prompt with a shine image that fades in and then spins without end. Both
 * rate buttons mark the profile as rated, open the store page and close the menu, while the
 * not-now button or Escape only closes it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class RateGameMenu : CommonMenu
    {
        [SerializeField]
        private Image   shine;

        [SerializeField]
        private Button  notNowButton;

        [SerializeField]
        private Button  rateNowButton;

        [SerializeField]
        private Button  rateGreenButton;

        private void Start()
        {
            rateNowButton.onClick     .AddListener(OnRateNowPressed);
            rateGreenButton.onClick   .AddListener(OnRateNowPressed);
            notNowButton.onClick      .AddListener(OnNotNowButtonPressed);

            // Alpha starts at 0 so the DOFade below fades the shine in over 0.9 seconds.
            shine.color = new Color(1, 1, 1, 0);
            shine.DOFade(1, 0.9f);
            shine.transform.localRotation = new Quaternion(0, 0, 0, 0);
            // Turns half a circle every 3.8 seconds at a constant speed; a loop count of -1
            // repeats it until the tween is killed.
            shine.transform.DOLocalRotate(new Vector3(0, 0, 180), 3.8f, RotateMode.Fast).SetEase(Ease.Linear).SetLoops(-1);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                OnNotNowButtonPressed();
        }

        private void OnRateNowPressed()
        {
            PlayerProfile.GameWasRated = true;
            Application.OpenURL("market://details?id=YOUR_APP_ID");
            // Reuses the not-now path to close the menu once the store page has been requested.
            OnNotNowButtonPressed();
        }

        private void OnNotNowButtonPressed()
        {
            menuManager.CloseMenu<RateGameMenu>();
        }
    }
}
