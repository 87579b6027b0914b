/*
 * Offers a second life after game over. A ten-second countdown of digit sprites runs alongside a
 * shine and title animation, and if it ends untouched the menu closes as a refusal. OnRestoredLife
 * reports the outcome: false when declined or timed out, true when OnHealButtonClicked spends one
 * DNA. With too little DNA, the countdown stops and the shop opens; when the shop closes, the
 * whole animation and countdown restart.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class SecondLifeMenu : CommonMenu
    {
        //========================================
        //  Events
        //========================================
        public event Action<bool> OnRestoredLife = restored => { };

        //========================================
        //  Inspector
        //========================================
        [SerializeField]
        private Button noButton;

        [SerializeField]
        private Button videoAdsButton;
        
        [SerializeField]
        private GameObject content;
        
        [SerializeField]
        private Image shine;
        
        [SerializeField]
        private Image title;
        
        [SerializeField]
        private Image digitImg;
        
        [SerializeField]
        private List<Sprite> sortedDigitSprites;

        [SerializeField]
        private SpriteHolder titleSpHolder;

        [SerializeField]
        private RectTransform healBlock;

        //========================================
        //  Private data
        //========================================
        private UpgradeButton healButton;
        private AdsManager adsManager;
        private Tweener shineTweener;
        private bool startAds;

        //========================================
        //  UIView
        //========================================
        void Start()
        {
            
            title.sprite = titleSpHolder.GetSprite("label_continue_" + LocalizationManager.Instance.CurrentLang.ToString().ToLower());

            adsManager = blackboard.GetObject<AdsManager>();

            noButton.onClick.AddListener(OnNoButtonClicked);

            healButton = healBlock.GetComponentInChildren<UpgradeButton>();

            healButton.enableIcon(true);
            healButton.setText(1.ToString());

            SoundManager.Instance.GameOver();

            StartCoroutine(ProcessTimer());
        }


        void OnDestroy()
        {
            // Kills every tween registered with SetTarget(gameObject), which includes the endless
            // shine rotation.
            DOTween.Kill(gameObject);
            OnRestoredLife = null;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            AndroidInputManager.addEvent(OnNoButtonClicked);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            AndroidInputManager.removeEvent(OnNoButtonClicked);
        }

        private IEnumerator ProcessTimer()
        {
            title.transform.localScale = new Vector3(0, 0, 1);
            shine.color = new Color(1, 1, 1, 0);
            shine.DOFade(1, 0.9f).SetTarget(gameObject);
            shine.transform.localRotation = Quaternion.identity;

            // ProcessTimer runs again after the shop closes, so the old endless rotation is killed
            // first and two of them never stack.
            if (shineTweener != null)
            {
                shineTweener.Kill();
            }
            // Turns 180° every 3.8 s forever; Incremental loops keep adding rotation instead of
            // snapping back.
            shineTweener = shine.transform.DOLocalRotate(new Vector3(0.0f, 0.0f, 180f), 3.8f)
                .SetEase(Ease.Linear)
                .SetLoops(-1, LoopType.Incremental)
                .OnKill(()=> { shineTweener = null; })
                .SetTarget(gameObject);
            title.transform.DOScale(new Vector3(1, 1, 1), 0.25f).SetTarget(gameObject);

            // count drops before use, so sprites 9 down to 0 show one per second, and the loop
            // ends after sprite 0 has shown for a second; sortedDigitSprites needs at least ten
            // entries.
            int count = 10;
            while (count > 0)
            {
                if (startAds) break;
                --count;
                digitImg.sprite = sortedDigitSprites[count];
                digitImg.SetNativeSize();
                yield return new WaitForSeconds(1);
            }

            // Running out of time counts as declining unless startAds was set.
            if (!startAds) OnNoButtonClicked();
        }

        private void OnNoButtonClicked()
        {
            // Closes before raising the event; the heal path raises the event first and then
            // closes.
            menuManager.CloseMenu<SecondLifeMenu>();
            OnRestoredLife(false);
        }

        public void OnHealButtonClicked()
        {
            if (DNAs.Instance.Value >= 1)
            {
                DNAs.Instance.SpendDna(1,"SecondLife");

                OnRestoredLife(true);

                menuManager.CloseMenu<SecondLifeMenu>();
            }
            else
            {
                // The button stays disabled during the 0.5 s shake and is turned back on when the
                // shake completes.
                healButton.enable(false);
                SharedPanel.Instance.ShakeDnaBar();
                healButton.GetComponent<RectTransform>().DOShakePosition(0.5f,
                    new Vector3(10, 0, 0), 15, 0, false,true).OnComplete(() => { healButton.enable(true); });

                // Stops the countdown so it cannot decline while the shop is open.
                StopAllCoroutines();

                var shopMenu = ShopMenu.CreateFrom("SecondLifeMenu");
                shopMenu.OnClose = () =>
                {
                    StartCoroutine(ProcessTimer());
                };
            }
        }
    }
}
