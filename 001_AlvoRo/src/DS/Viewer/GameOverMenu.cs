/*
 * Closes the game-over screen behind a white fade. The continue button or Escape starts one hiding
 * sequence: it ends the game while the screen is covered, then either shows an ad or counts one
 * more raid, fades back and turns the menu off. It may then open the rate-game menu. A flag is set
 * when the sequence starts and cleared on each enable, so repeated presses cannot run the sequence
 * twice.
 */
using System.Collections;
using DG.Tweening;
using DS.Services;
using DS.UI;
using DS.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace DS.Viewer
{
    public class GameOverMenu : MonoBehaviour
    {
        [SerializeField] Button continueButton;
        [SerializeField] Image nextLevelFade;
        [SerializeField] GameObject content;
        [SerializeField] AdsManager adsManager;
        [SerializeField] RateGameMenu rateGameMenu;

        bool isHiding;


        void Start()
        {
            continueButton.onClick.AddListener(OnContinueButtonClicked);
        }


        void OnEnable()
        {
            // The flag must be reset on each reopen, because it stays true after the previous
            // sequence finishes.
            isHiding = false;
            SoundManager.Instance.GameOver();
        }


        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                StartCoroutine(ProcessHideMenu());
            }
        }

        void OnContinueButtonClicked()
        {
            StartCoroutine(ProcessHideMenu());
        }


        IEnumerator ProcessHideMenu()
        {
            if (isHiding)
            {
                yield break;
            }
            isHiding = true;

            nextLevelFade.gameObject.SetActive(true);
            nextLevelFade.color = new Color(1, 1, 1, 0);

            var fadeTween = nextLevelFade.DOFade(1, 0.35f);
            yield return fadeTween.WaitForCompletion();

            // This runs only after the fade reaches full opacity, so the game-over state change
            // happens out of sight.
            Game.Instance.GameOver();

            content.gameObject.SetActive(false);

            if (adsManager.NeedShowAds())
            {
                adsManager.ShowAds();
            }
            else
            {
                adsManager.IncreaseRaidCount();
            }

            fadeTween = nextLevelFade.DOFade(0, 0.35f);
            yield return fadeTween.WaitForCompletion();

            nextLevelFade.gameObject.SetActive(false);
            nextLevelFade.color = new Color(1, 1, 1, 0);

            // Content is restored before the menu deactivates, so it is visible the next time the
            // menu is enabled.
            content.gameObject.SetActive(true);

            gameObject.SetActive(false);

            if (adsManager.NeedShowRateMenu())
            {
                rateGameMenu.gameObject.SetActive(true);
            }
        }
    }
}
