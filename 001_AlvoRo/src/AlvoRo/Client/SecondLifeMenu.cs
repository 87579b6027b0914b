/*
 * Offers a second life after a game over: a nine-second countdown runs while the player may watch
 * a rewarded video. The menu closes and raises OnRestoredLife with true when the ad manager
 * reports the video as shown. It raises false on No, on Escape, or when the countdown ends before
 * any ad was started. The ad callback is subscribed in Start and removed in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AlvoRo.BusinessLogic;
using DG.Tweening;
using TalrinixSDK.AdsPlatform;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class SecondLifeMenu : CommonMenu
    {
        [SerializeField]
        private Button  noButton;

        [SerializeField]
        private Button  videoAdsButton;

        [SerializeField]
        private GameObject content;

        [SerializeField]
        private Image   shine;

        [SerializeField]
        private Image   title;

        [SerializeField]
        private Image   digitImg;

        /// <summary>
        /// Indexed by the remaining count, so it needs at least nine sprites, index 0 through 8.
        /// </summary>
        [SerializeField]
        private List<Sprite>    sortedDigitSprites;

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check even when nobody
        /// has subscribed.
        /// </summary>
        public event Action<bool>        OnRestoredLife = a => { };

        private AdsManager      adsManager;
        private Tweener         shineTweener;

        /// <summary>
        /// Set once the video is requested so that the countdown reaching zero no longer declines
        /// the offer.
        /// </summary>
        private bool            startAds;

        private void Start()
        {
            adsManager = blackboard.GetObject<AdsManager>();

            noButton.onClick.AddListener(OnNoButtonClicked);
            videoAdsButton.onClick.AddListener(OnVideoAdsButtonClicked);

            SoundManager.Instance.GameOver();

            adsManager.OnRewardedVideoShowed    += OnRewardedVideoShowed;

            StartCoroutine(ProcessTimer());
        }

        private void OnDestroy()
        {
            adsManager.OnRewardedVideoShowed    -= OnRewardedVideoShowed;
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                OnNoButtonClicked();
        }

        private IEnumerator ProcessTimer()
        {
            title.transform.localScale = new Vector3(0, 0, 1);

            shine.color = new Color(1, 1, 1, 0);
            shine.DOFade(1, 0.9f);
            shine.transform.localRotation = new Quaternion(0, 0, 0, 0);
            // Endless linear half-turn every 3.8 seconds; OnKill clears the field once the tween
            // is killed.
            shineTweener = shine.transform.
                    DOLocalRotate(new Vector3(0, 0, 180), 3.8f, RotateMode.Fast).
                    SetEase(Ease.Linear).
                    SetLoops(-1).
                    OnKill(() => shineTweener = null);

            title.transform.DOScale(new Vector3(1, 1, 1), 0.25f);

            // Nine one-second ticks; after each tick the digit shows the new count, so the display
            // steps 8, 7, … down to 0.
            var     count = 9;

            while(count > 0)
            {
                var     waitTime    = 1f;
                var     startTime   = DateTime.Now;

                // Measures wall-clock time with DateTime.Now and checks it after each fixed-update
                // step, so each tick lasts a little over one second.
                while((DateTime.Now - startTime).TotalSeconds <= waitTime)
                    yield return new WaitForFixedUpdate();

                count--;

                digitImg.sprite = sortedDigitSprites[count];
                digitImg.SetNativeSize();
            }

            // If the player started a video, the countdown ending does not close the menu and the
            // ad callback decides the outcome.
            if(!startAds)
                OnNoButtonClicked();
        }

        private void OnRewardedVideoShowed()
        {
            adsManager.PurchaseFreeVideo(VideoAdType.SecondLifeVideo);

            menuManager.CloseMenu<SecondLifeMenu>();
            OnRestoredLife(true);
        }

        private void OnNoButtonClicked()
        {
            menuManager.CloseMenu<SecondLifeMenu>();
            OnRestoredLife(false);
        }

        private void OnVideoAdsButtonClicked()
        {
            startAds = true;
            adsManager.ShowVideoAds();

            // Hiding the button keeps the video from being requested twice.
            videoAdsButton.gameObject.SetActive(false);
        }
    }
}
