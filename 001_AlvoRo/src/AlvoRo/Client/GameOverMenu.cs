/*
 * Game-over screen driven by two coroutines. Start plays the show sequence (fade, stat panels,
 * continue button, optional ad). A continue click or Escape plays the hide sequence, which ends
 * the session, counts the raid for ads and returns to the main menu. IsAnimationActive, from the
 * base class, blocks input while either sequence runs.
 */
using AlvoRo.BusinessLogic;
using DG.Tweening;
using System.Collections;
using Inputs = UnityEngine.Input;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class GameOverMenu : CommonEndRaidMenu
    {
        [SerializeField]
        private Button continueButton;

        [SerializeField]
        private GameObject content;

        [SerializeField]
        private Image title;

        [SerializeField]
        private RaidStatsGroup raidStatsGroup;

        [SerializeField]
        private Sprite nextLevelSprite;

        [SerializeField]
        private Sprite startMenuSprite;

        private AdsManager adsManager;

        private void Start()
        {
            adsManager = blackboard.GetObject<AdsManager>();
            continueButton.onClick.AddListener(OnContinueButtonClicked);
            SoundManager.Instance.GameOver();
            // StartCoroutine runs ProcessShowMenu up to its first yield right away, so
            // IsAnimationActive is already true before the first Update can react to Escape.
            StartCoroutine(ProcessShowMenu());
        }

        private void Update()
        {
            if (Inputs.GetKeyDown(KeyCode.Escape) && !IsAnimationActive)
            {
                StartCoroutine(ProcessHideMenu());
            }
        }

        private void OnContinueButtonClicked()
        {
            if (!IsAnimationActive)
            {
                StartCoroutine(ProcessHideMenu());
            }
        }

        private IEnumerator ProcessShowMenu()
        {
            IsAnimationActive = true;
            HideContinueButton();
            title.transform.localScale = new Vector3(0f, 0f, 1f);
            yield return ProcessShowFade(startMenuSprite);
            content.gameObject.SetActive(true);
            raidStatsGroup.Init();
            yield return ProcessHideFade();
            // The title is shrunk to zero again after the fade so the scale-up always starts from
            // nothing.
            title.transform.localScale = new Vector3(0f, 0f, 1f);
            Tweener titleShow = title.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f);
            yield return titleShow.WaitForCompletion();
            // Waits for the stat panels to finish animating with the current raid's data before
            // offering the continue button.
            yield return StartCoroutine(raidStatsGroup.ShowPanels(GameManager.Instance.GetRaidData()));
            yield return ProcessShowContinueButton();
            if (adsManager.NeedShowAds())
            {
                adsManager.ShowAds();
            }
            IsAnimationActive = false;
        }

        private IEnumerator ProcessHideMenu()
        {
            IsAnimationActive = true;
            yield return ProcessShowFade(nextLevelSprite);
            // The session ends under the full-screen fade, before the menu swaps to the main menu.
            GameManager.Instance.EndSession();
            adsManager.IncreaseRaidCount();
            menuManager.CloseMenu<GameOverMenu>();
            menuManager.OpenMenu<MainMenu>();
            IsAnimationActive = false;
        }
    }
}
