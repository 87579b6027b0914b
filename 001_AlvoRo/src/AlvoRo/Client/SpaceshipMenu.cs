/*
 * Drives the spaceship screen, which moves player credits into the ship to level it up and
 * collects exploration rewards. Start wires the buttons and subscribes OnUpdate to
 * GameManager.Updated and OnSpaceshipLevelGained to the ship's level event; OnDestroy removes
 * those two subscriptions. Holding the upgrade button sets upgradingSpaceship, and OnUpdate then
 * transfers credits in small steps until release or a level-up. A level-up refreshes the sprite,
 * label, progress bar and button layout. TakeRewardMode grants the rewards and ends the
 * exploration, and the take-reward button only switches back to normal mode.
 */
using System;
using System.Collections.Generic;
using AlvoRo.BusinessLogic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class SpaceshipMenu : CommonMenu
    {
        [SerializeField] private Button backButton;
        [SerializeField] private Button takeRewardButton;
        [SerializeField] private UpdateSpaceshipButton upgradeButton;
        [SerializeField] private Button exploreButton;
        [SerializeField] private GameObject tutorialShip;
        [SerializeField] private Text level;
        [SerializeField] private Text upgradeProgress;
        [SerializeField] private Image spaceship;
        [SerializeField] private Image spaceshipFade;
        [SerializeField] private Image upgradeBarProgress;
        [SerializeField] private SpriteHolder spaceshipSpHolder;

        [SerializeField] private GameObject upgrade;
        [SerializeField] private GameObject explore;

        [SerializeField] private GameObject normalState;
        [SerializeField] private GameObject takeRewardState;
        [SerializeField] private Image[] rewardBgs;
        [SerializeField] private Image[] rewardIcons;
        [SerializeField] private SpriteHolder itemSpHoder;
        [SerializeField] private Sprite normalRewardBg;
        [SerializeField] private Sprite emptyRewardBg;

        private AdsManager adsManager;

        /// <summary>
        /// Time of the last credit transfer; OnUpdate compares it with the clock so transfers
        /// happen at most every 0.1 s.
        /// </summary>
        private DateTime lastUpgradeTime;
        private bool upgradingSpaceship;

        public void NormalMode()
        {
            normalState.gameObject.SetActive(true);
            takeRewardState.gameObject.SetActive(false);
        }

        /// <summary>
        /// Builds one random reward per spaceship level, so a level-3 ship gets three rewards. The
        /// rewards are granted here, while they are shown, not when the player presses the take
        /// button. Ammo goes to the global inventory and credits are added to the balance. Other
        /// item kinds only appear as icons.
        /// </summary>
        public void TakeRewardMode()
        {
            normalState.gameObject.SetActive(false);
            takeRewardState.gameObject.SetActive(true);

            List<IngameItem> rewards = new List<IngameItem>();
            for (int i = 0; i < Singleton<Spaceship>.Instance.CurrentLevel; i++)
            {
                rewards.Add(Singleton<Items>.Instance.GetRandomItem(true));
            }

            // Resets every slot to the empty background with its icon hidden, so slots left over
            // from a larger earlier reward don't stay visible.
            for (int i = 0; i < rewardIcons.Length; i++)
            {
                rewardBgs[i].sprite = emptyRewardBg;
                rewardIcons[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < rewards.Count; i++)
            {
                rewardBgs[i].sprite = normalRewardBg;
                rewardIcons[i].gameObject.SetActive(true);
                rewardIcons[i].sprite = itemSpHoder.GetSprite("item_" + rewards[i].Type.ToString().ToLower());
                rewardIcons[i].SetNativeSize();

                var kind = IngameItem.GetItemKind(rewards[i].Type);
                if (kind == IngameItem.ItKind.Ammo)
                    Singleton<GlobalInventory>.Instance.AddAmmo(rewards[i].GetAmmoType(),
                        Singleton<Items>.Instance.GetAmmoValue(rewards[i].Type));
                if (kind == IngameItem.ItKind.Credits)
                    Singleton<Credits>.Instance.Value += Singleton<Items>.Instance.GetMoneyValue(rewards[i].Type);
            }

            // Exploration ends only after the rewards are applied.
            Singleton<Spaceship>.Instance.FinishExploration();
        }

        private void Start()
        {
            adsManager = blackboard.GetObject<AdsManager>();
            backButton.onClick.AddListener(OnBackButtonClicked);
            exploreButton.onClick.AddListener(OnExploreButtonClicked);
            upgradeButton.OnPressed += OnUpgradeButtonDown;
            upgradeButton.OnReleased += OnUpgradeButtonUp;
            takeRewardButton.onClick.AddListener(OnTakeRewardClicked);
            Singleton<Spaceship>.Instance.OnNextLevelGained += OnSpaceshipLevelGained;

            // The sprite name is built from the level number, so each level needs a matching
            // "spaceship_level_N" sprite.
            spaceship.sprite = spaceshipSpHolder.GetSprite("spaceship_level_" + Singleton<Spaceship>.Instance.CurrentLevel);
            level.text = Singleton<LocalizationManager>.Instance.Get("ui.spaceship.level") + " " + Singleton<Spaceship>.Instance.CurrentLevel;

            UpdateCredits();
            GameManager.Updated += OnUpdate;

            // A stored value of 0, the default when the key has never been set, means the ship
            // tutorial has not been shown yet. The key is set to 1 here, so the tutorial appears
            // only on the first Start.
            bool tutorialPassed = PlayerPrefs.GetInt("TutorialShip.passed", 0) == 0;
            if (tutorialPassed)
            {
                PlayerPrefs.SetInt("TutorialShip.passed", 1);
                tutorialShip.SetActive(true);
            }
        }

        /// <summary>
        /// Button layout is recomputed every time the menu is shown, because the level can change
        /// while it is hidden.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            UpdateButtons();
        }

        /// <summary>
        /// The rewards were already granted in TakeRewardMode, so this only returns to normal mode
        /// and may show an ad.
        /// </summary>
        private void OnTakeRewardClicked()
        {
            SoundManager.Instance.ReloadWeapon();
            NormalMode();

            if (adsManager.NeedShowAds())
                adsManager.ShowAds();
        }

        /// <summary>
        /// Hides upgrade at the last level and shows explore only above level 0. One visible button
        /// is centred at x 0. With both visible, upgrade sits at x 26 and explore at x -26.
        /// </summary>
        private void UpdateButtons()
        {
            upgrade.gameObject.SetActive(!Singleton<Spaceship>.Instance.IsLastLevelReached);
            explore.gameObject.SetActive((Singleton<Spaceship>.Instance.CurrentLevel > 0));

            if (!upgrade.activeSelf)
                explore.transform.localPosition = new Vector3(0, 0, 0);
            if (!explore.activeSelf)
                upgrade.transform.localPosition = new Vector3(0, 0, 0);
            if (upgrade.activeSelf && explore.activeSelf)
            {
                upgrade.transform.localPosition = new Vector3(26, 0, 0);
                explore.transform.localPosition = new Vector3(-26, 0, 0);
            }
        }

        private void OnDestroy()
        {
            Singleton<Spaceship>.Instance.OnNextLevelGained -= OnSpaceshipLevelGained;
            GameManager.Updated -= OnUpdate;
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                OnBackButtonClicked();
        }

        private void OnBackButtonClicked()
        {
            menuManager.CloseMenu<SpaceshipMenu>();
        }

        private void OnExploreButtonClicked()
        {
            SoundManager.Instance.SearchSpaceship();
            Singleton<Spaceship>.Instance.StartExploration();
            menuManager.CloseMenu<SpaceshipMenu>();
        }

        /// <summary>
        /// Runs through GameManager.Updated rather than Unity's Update. While the button is held,
        /// each tick at least 0.1 s after the last one moves 25 credits, or whatever is left if
        /// that is less. For example, 60 credits go over as 25, 25 and then 10 across three ticks.
        /// The money sound plays on every tick, even when the balance is already 0.
        /// </summary>
        private void OnUpdate()
        {
            if (upgradingSpaceship)
            {
                if ((DateTime.Now - lastUpgradeTime).TotalSeconds >= 0.1)
                {
                    lastUpgradeTime = DateTime.Now;

                    SoundManager.Instance.MoneyGain();

                    if (Singleton<Credits>.Instance.Value > 0)
                    {
                        if (Singleton<Credits>.Instance.Value >= 25)
                        {
                            Singleton<Credits>.Instance.Value -= 25;
                            Singleton<Spaceship>.Instance.AddCredits(25);
                            UpdateCredits();
                        }
                        else
                        {
                            Singleton<Spaceship>.Instance.AddCredits(Singleton<Credits>.Instance.Value);
                            Singleton<Credits>.Instance.Value = 0;
                            UpdateCredits();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Nothing happens at the last level. Setting the timestamp 0.1 s in the past makes the
        /// first transfer happen on the next tick instead of after a delay.
        /// </summary>
        private void OnUpgradeButtonDown()
        {
            if (Singleton<Spaceship>.Instance.IsLastLevelReached)
                return;

            upgradingSpaceship = true;
            lastUpgradeTime = DateTime.Now.AddSeconds(-0.1f);
        }

        private void OnUpgradeButtonUp()
        {
            upgradingSpaceship = false;
        }

        private void OnSpaceshipLevelGained()
        {
            spaceship.sprite = spaceshipSpHolder.GetSprite("spaceship_level_" + Singleton<Spaceship>.Instance.CurrentLevel);
            level.text = Singleton<LocalizationManager>.Instance.Get("ui.spaceship.level") + " " + Singleton<Spaceship>.Instance.CurrentLevel;
            SoundManager.Instance.UpgradeSpaceship();
            // Clears the hold flag, so each level-up stops the transfer and the player must press
            // again to keep upgrading.
            upgradingSpaceship = false;
            // Fades the overlay to full alpha over 0.25 s and back with the second yoyo loop, a
            // 0.5 s flash.
            spaceshipFade.DOFade(1f, 0.25f).SetLoops(2, LoopType.Yoyo);

            UpdateCredits();
            UpdateButtons();
        }

        /// <summary>
        /// At the last level it shows BaseCredits/BaseCredits and a full bar. Otherwise the bar
        /// shows progress within the current level: with base 100, next 300 and current 200, the
        /// fill is (200-100)/(300-100) = 0.5. The text shows the absolute current and next values.
        /// </summary>
        private void UpdateCredits()
        {
            if (Singleton<Spaceship>.Instance.IsLastLevelReached)
            {
                upgradeProgress.text = Singleton<Spaceship>.Instance.BaseCredits + "/" + Singleton<Spaceship>.Instance.BaseCredits;
                upgradeBarProgress.fillAmount = 1f;
                return;
            }

            var current = (float)Singleton<Spaceship>.Instance.CurrentCredits;
            var next = (float)Singleton<Spaceship>.Instance.NextLevelCredits;
            var baseVal = (float)Singleton<Spaceship>.Instance.BaseCredits;

            var totalProgress = next - baseVal;
            var progress = current - baseVal;

            upgradeProgress.text = Singleton<Spaceship>.Instance.CurrentCredits + "/" + Singleton<Spaceship>.Instance.NextLevelCredits;
            upgradeBarProgress.fillAmount = progress / totalProgress;
        }
    }
}
