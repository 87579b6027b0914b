/*
 * Spaceship upgrade screen. Holding the upgrade button sets a flag, and a Game.Updated handler
 * then moves credits from the player's balance into the spaceship in steps of up to 25 every 0.1
 * seconds. The spaceship's level-gained event refreshes the sprite, level text, progress bar and
 * buttons. Explore starts an exploration and closes the menu, while the public TakeRewardMode
 * grants one random ammo item per spaceship level, shows the items and ends the exploration. A
 * one-time tutorial overlay is tracked in PlayerPrefs.
 */
using System;
using DG.Tweening;
using DS.Model;
using DS.Services;
using DS.UI;
using DS.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace DS.Viewer
{
    public class SpaceshipMenu : CommonMenu
    {
        [SerializeField]
        private Button backButton;
        [SerializeField]
        private Button tutorialShipButton;
        [SerializeField]
        private Button takeRewardButton;
        [SerializeField]
        private PressableButton upgradeButton;
        [SerializeField]
        private Button exploreButton;
        [SerializeField]
        private TextV2 level;
        [SerializeField]
        private TextV2 upgradeProgress;
        [SerializeField]
        private Image spaceship;
        [SerializeField]
        private Image spaceshipFade;
        [SerializeField]
        private Image upgradeBarProgress;
        [SerializeField]
        private SpriteHolder spaceshipSpHolder;

        [SerializeField]
        private GameObject upgrade;
        [SerializeField]
        private GameObject explore;

        [SerializeField]
        private GameObject normalState;
        [SerializeField]
        private GameObject takeRewardState;
        [SerializeField]
        private GameObject[] rewardBgs;
        [SerializeField]
        private Image[] rewardIcons;
        [SerializeField]
        private SpriteHolder itemSpHoder;

        /// <summary>
        /// Time of the last credit transfer, used to space transfers 0.1 seconds apart.
        /// </summary>
        private DateTime lastUpgradeTime;
        /// <summary>
        /// True from the upgrade button's press until its release, and read only by OnUpdate.
        /// </summary>
        private bool upgradingSpaceship;

        public void NormalMode()
        {
            normalState.gameObject.SetActive(true);
            takeRewardState.gameObject.SetActive(false);
        }

        public void TakeRewardMode()
        {
            normalState.gameObject.SetActive(false);
            takeRewardState.gameObject.SetActive(true);

            // One item per level, so at level 3 three random ammo items are rolled.
            var itemsToGive = new System.Collections.Generic.List<IngameItem>();

            for (var i = 0; i < Spaceship.Instance.CurrentLevel; i++)
            {
                itemsToGive.Add(Items.Instance.GetRandomAmmo());
            }

            // Every reward slot is hidden first, so slots left over from an earlier, larger reward
            // do not stay visible.
            foreach(var bg in rewardBgs)
            {
                bg.gameObject.SetActive(false);
            }

            // rewardBgs and rewardIcons must each have at least CurrentLevel entries, because slot
            // i shows item i. The ammo goes into the inventory here, and the popup only displays
            // it.
            for (var i = 0; i < itemsToGive.Count; i++)
            {
                rewardBgs[i].gameObject.SetActive(true);
                rewardIcons[i].sprite = itemSpHoder.GetSprite("item_" + itemsToGive[i].Type.ToString().ToLower());
                GlobalInventory.Instance.AddAmmo(itemsToGive[i].GetAmmoType(), itemsToGive[i].GetAmmoValue());
            }

            // Runs after the loop, so the level that sets the item count is read before the
            // exploration ends.
            Spaceship.Instance.FinishExploration();
        }

        void Start()
        {
            backButton.onClick.AddListener(OnBackButtonClicked);
            exploreButton.onClick.AddListener(OnExploreButtonClicked);
            upgradeButton.onPress += OnUpgradeButtonDown;
            upgradeButton.onRelease += OnUpgradeButtonUp;
            takeRewardButton.onClick.AddListener(OnTakeRewardClicked);
            tutorialShipButton.onClick.AddListener(OnTutorialShipButtonPressed);

            Spaceship.Instance.OnNextLevelGained += OnSpaceshipLevelGained;

            spaceship.sprite = spaceshipSpHolder.GetSprite("spaceship_level_" + Spaceship.Instance.CurrentLevel);
            level.text = LocalizationManager.Instance.Get("ui.spaceship.level") + " " + Spaceship.Instance.CurrentLevel;

            UpdateCredits();

            // Game.Updated drives the credit transfer instead of Unity's Update, and both
            // subscriptions made here are removed in OnDestroy.
            Game.Updated += OnUpdate;

            var isPassed = PlayerPrefs.GetInt("TutorialShip.passed", 0) != 0;
            if (!isPassed)
            {
                tutorialShipButton.gameObject.SetActive(true);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            UpdateButtons();
        }

        void OnTutorialShipButtonPressed()
        {
            tutorialShipButton.gameObject.SetActive(false);

            PlayerPrefs.SetInt("TutorialShip.passed", 1);
        }

        /// <summary>
        /// Plays the reload sound and returns to the normal view; the items were already granted
        /// when the reward view opened.
        /// </summary>
        void OnTakeRewardClicked()
        {
            SoundManager.Instance.ReloadWeapon();
            NormalMode();
        }

        /// <summary>
        /// Upgrade is hidden at the last level and explore is hidden at level 0. A single visible
        /// button is centred at x 0, and when both are visible they sit at -26 and 26.
        /// </summary>
        void UpdateButtons()
        {
            upgrade.gameObject.SetActive(!Spaceship.Instance.IsLastLevelReached);
            explore.gameObject.SetActive(Spaceship.Instance.CurrentLevel > 0);

            if (!upgrade.activeSelf)
            {
                explore.transform.localPosition = new Vector3(0, 0, 0);
            }

            if (!explore.activeSelf)
            {
                upgrade.transform.localPosition = new Vector3(0, 0, 0);
            }

            if (upgrade.activeSelf && explore.activeSelf)
            {
                upgrade.transform.localPosition = new Vector3(-26, 0, 0);
                explore.transform.localPosition = new Vector3(26, 0, 0);
            }

        }

        void OnDestroy()
        {
            Spaceship.Instance.OnNextLevelGained -= OnSpaceshipLevelGained;

            Game.Updated -= OnUpdate;
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnBackButtonClicked();
            }
        }

        void OnBackButtonClicked()
        {
            gameObject.SetActive(false);
        }

        void OnExploreButtonClicked()
        {
            SoundManager.Instance.SearchSpaceship();
            Spaceship.Instance.StartExploration();
            
            gameObject.SetActive(false);
        }

        void OnUpdate()
        {
            if (upgradingSpaceship)
            {
                // The handler runs on every game update but transfers at most once per 0.1 seconds
                // of wall-clock time.
                if ((DateTime.Now - lastUpgradeTime).TotalSeconds >= 0.1)
                {
                    lastUpgradeTime = DateTime.Now;

                    if (Credits.Instance.Value > 0)
                    {
                        // Moves 25 at a time, or whatever remains. For example, a balance of 60
                        // goes over as 25, 25 and then 10, which takes about 0.3 seconds of
                        // holding.
                        if (Credits.Instance.Value >= 25)
                        {
                            Credits.Instance.Value -= 25;

                            Spaceship.Instance.AddCredits(25);

                            UpdateCredits();
                        }
                        else
                        {
                            Spaceship.Instance.AddCredits(Credits.Instance.Value);
                            Credits.Instance.Value = 0;
                            UpdateCredits();
                        }
                    }
                }
            }
        }

        void OnUpgradeButtonDown()
        {
            // At the last level the press is ignored, so no credits are spent.
            if (Spaceship.Instance.IsLastLevelReached)
            {
                return;
            }

            upgradingSpaceship = true;
            lastUpgradeTime = DateTime.Now;
        }

        void OnUpgradeButtonUp()
        {
            upgradingSpaceship = false;
        }

        void OnSpaceshipLevelGained()
        {
            spaceship.sprite = spaceshipSpHolder.GetSprite("spaceship_level_" + Spaceship.Instance.CurrentLevel);
            level.text = LocalizationManager.Instance.Get("ui.spaceship.level") + " " + Spaceship.Instance.CurrentLevel;
            SoundManager.Instance.UpgradeSpaceship();

            // Two yoyo loops of 0.25 seconds each play the fade towards opaque and then back
            // again.
            spaceshipFade.DOFade(1f, 0.25f).SetLoops(2, LoopType.Yoyo);

            UpdateCredits();

            UpdateButtons();
        }

        void UpdateCredits()
        {
            // At the last level the bar shows full, with the base credits on both sides of the
            // slash.
            if (Spaceship.Instance.IsLastLevelReached)
{
                upgradeProgress.text = "" + Spaceship.Instance.BaseCredits + "/" + Spaceship.Instance.BaseCredits;
                upgradeBarProgress.fillAmount = 1f;
            }
            else
            {
                // Progress is measured within the current level as (current - base) / (next -
                // base). For example, base 100, next 300 and current 200 give a fill of 0.5, while
                // the label reads 200/300.
                var startCredits = (float)Spaceship.Instance.BaseCredits;
                var maxCredits = (float)Spaceship.Instance.NextLevelCredits - startCredits;
                var creditsProgress = (float)Spaceship.Instance.CurrentCredits - startCredits;

                upgradeProgress.text = "" + Spaceship.Instance.CurrentCredits + "/" + Spaceship.Instance.NextLevelCredits;
                upgradeBarProgress.fillAmount = creditsProgress / maxCredits;
            }

        }
    }
}
