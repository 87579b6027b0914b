/*
 * Sets up the main hub screen: shared panel state, button handlers, a shop label tied to the gold
 * box count, quest and daily-reward checks, and a half-second start fade. When the fade ends it
 * may open the rate dialog, and it lets achievements sync. OnEnable and OnDisable add and remove
 * the Android back handler that opens ExitMenu, and OnDestroy detaches from the inventory event.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace AlvoRo
{
    public class MainMenu : CommonMenu
    {
        [SerializeField] private Button debugButton, shopButton;

        [SerializeField] private Button questsButton, settingsButton, achievsButton, rssButton, basketButton;
        [SerializeField] private Image startFade;

        [SerializeField] private SpaceshipIcon spaceshipIcon;
        [SerializeField] private MercenariesListViewer mercenariesList;

        [SerializeField] private NotificationLabel shopButtonNotifLabel;

        public Image questNotificationLabel;

        private AdsManager adsManager;

        private void Start()
        {
            Debug.Log("Main Menu Start");
            SharedPanel.Instance.setVisibleForMoneyBars(true, true, 0, true);
            SharedPanel.Instance.setVisibleForArsenalButton(false, true, 0, 0.05f, true);
            ArsenalButton.Instance.touchable = true;
            adsManager = blackboard.GetObject<AdsManager>();

            debugButton.onClick.AddListener(OnDebugButtonClicked);
            questsButton.onClick.AddListener(OnQuestButtonClicked);
            shopButton.onClick.AddListener(OnShopButtonClicked);
            settingsButton.onClick.AddListener(OnButtonSettingsClicked);
            achievsButton.onClick.AddListener(OnButtonAchievsClicked);
            rssButton.onClick.AddListener(OnButtonRssClicked);
            basketButton.onClick.AddListener(OnButtonBasketClicked);
            // The label is set from the current count first, then kept in step through the
            // inventory event.
            OnGoldBoxesChanged(GlobalInventory.Instance.GoldBoxes);
            GlobalInventory.Instance.OnGoldBoxesChanged += OnGoldBoxesChanged;

            startFade.gameObject.SetActive(true);
            startFade.color = new Color(1, 1, 1, 1);
            // The rate dialog needs at least 10 raids, readyToShowRateWindow set by a gold box
            // reward, an unrated game, and no earlier showing this session; the session flag is
            // set at once, so the dialog opens at most once per session.
            startFade.DOFade(0, 0.5f).OnComplete(() => {
                Debug.Log("проверка показа RATE ME " + (PlayerProfile.readyToShowRateWindow) + " rated? " + (PlayerProfile.GameWasRated));
                if (Singleton<PlayerProgress.PlayerProgressManager>.Instance.CurrentRaidId >= 10 && PlayerProfile.readyToShowRateWindow && !PlayerProfile.GameWasRated && !RateGameMenu.rateViewedThisSession)
                {
                    Debug.Log("Rate me");
                    menuManager.OpenMenu<RateGameMenu>(); RateGameMenu.rateViewedThisSession = true;
                }
                startFade.gameObject.SetActive(false);

                Achievements.AchievManager.readyToSync = true;
                Achievements.AchievManager.Instance.checkSyncIsNeeded();
            }).SetTarget(startFade.gameObject);

            spaceshipIcon.Init(menuManager);
            mercenariesList.Init(menuManager);

            // The debug button appears only in non-release builds.
            debugButton.gameObject.SetActive(!BuildConfiguration.Release);
            rssButton.gameObject.SetActive(false);
            mercenariesList.UpdateMercs();

            questNotificationLabel.gameObject.SetActive(false);
            // The quest label turns on if any actual quest is complete; the loop stops at the
            // first such quest.
            foreach (Quest quest in Singleton<Quests>.Instance.ActualQuests)
                if (quest.IsCompleted)
                {
                    questNotificationLabel.gameObject.SetActive(true);
                    break;
                }

            // The daily reward menu opens on top when a reward can be taken.
            if (Singleton<DailyRewards>.Instance.CanTakeReward()) menuManager.OpenMenu<DailyRewardMenu>();
            UpdateScreen.Show();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Kills tweens targeted at this object, including a pending mercenary refresh from an
            // earlier enable, before scheduling a new one 0.05 s later.
            DOTween.Kill(this.gameObject);
            Debug.Log("MainMenu On Enable");
            DOVirtual.DelayedCall(0.05f, () => {
                mercenariesList.UpdateMercs();
            }).SetTarget(this.gameObject);

            AndroidInputManager.addEvent(exit);
        }

        private void exit()
        {
            menuManager.OpenMenu<ExitMenu>();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            AndroidInputManager.removeEvent(exit);
        }

        private void Update()
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            mercenariesList.MainMenuDestroyed();
            // The handler is removed so the shared inventory stops calling into a destroyed menu.
            GlobalInventory.Instance.OnGoldBoxesChanged -= OnGoldBoxesChanged;
            AndroidInputManager.removeEvent(exit);
        }

        private void OnGoldBoxesChanged(int actualCount)
        {
            shopButtonNotifLabel.SetValue(actualCount);
        }

        private void OnDebugButtonClicked()
        {
            menuManager.OpenMenu<DebugMenu>();
        }

        private void OnQuestButtonClicked()
        {
            menuManager.OpenMenu<QuestMenu>();
        }

        /// <summary>
        /// Premium builds, or an active notification label, open the gold box menu; otherwise the
        /// shop opens and restores touchable money bars when it closes.
        /// </summary>
        private void OnShopButtonClicked()
        {
            if (BuildConfiguration.Premium || shopButtonNotifLabel.gameObject.activeSelf)
                menuManager.OpenMenu<OpenGoldboxMenu>();
            else
            {
                var shopMenu = ShopMenu.CreateFrom("MainMenu", null);
                shopMenu.OnClose = () => SharedPanel.Instance.setVisibleForMoneyBars(true, true, 0, isTouchable:true);
            }

                
        }

        private void OnButtonAchievsClicked()
        {
            Integration.Instance.ShowAchievementsUI();
        }

        private void OnButtonSettingsClicked()
        {
            menuManager.OpenMenu<SettingsMenu>();
        }

        private void OnButtonRssClicked()
        {
        }

        private void OnButtonBasketClicked()
        {
            // Opens the shop without the close callback that the shop button sets.
            var shopMenu = ShopMenu.CreateFrom("MainMenu", null);
        }

        private void OnArticlesInit()
        {
        }
    }
}
