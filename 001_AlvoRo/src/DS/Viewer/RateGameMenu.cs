/*
 * Rate-the-game popup. On start it wires its three buttons, fades in a shine image and spins it
 * endlessly. Rating notifies the ads manager, opens the store page and hides the popup, while
 * declining only hides it.
 */
using DG.Tweening;
using DS.Services;
using UnityEngine;
using UnityEngine.UI;

namespace DS.Viewer
{
    public class RateGameMenu : MonoBehaviour
    {
        [SerializeField]
        private Image shine;
        [SerializeField]
        private Button notNowButton;
        [SerializeField]
        private Button rateNowButton;
        [SerializeField]
        private Button rateGreenButton;
        [SerializeField]
        private AdsManager adsManager;

        void Start ()
        {
            rateNowButton.onClick.AddListener(OnRateNowPressed);
            notNowButton.onClick.AddListener(OnNotNowButtonPressed);
            rateGreenButton.onClick.AddListener(OnRateNowPressed);

            shine.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            shine.DOFade(1.0f, 0.9f);
            shine.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);

            // Turns 180 degrees over 3.8 seconds with linear easing, and Restart loops jump back
            // to the start rotation on each pass.
            shine.transform.DOLocalRotate(new Vector3(0f, 0f, 180f), 3.8f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
        }

        void OnRateNowPressed()
        {
			// Both rate buttons share this handler, and the ads manager is told before the store
			// page opens.
			adsManager.GameRated();

            Application.OpenURL("market://details?id=com.example.game.free.alvoro");
            
            gameObject.SetActive(false);
        }

        void OnNotNowButtonPressed()
        {
            gameObject.SetActive(false);
        }
    }
}
