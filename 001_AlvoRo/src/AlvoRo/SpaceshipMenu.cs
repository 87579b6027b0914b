/*
 * Shows the spaceship's level and upgrade progress, lets the player feed it credits by holding the
 * upgrade button, send it exploring, and collect exploration rewards. Start subscribes to the
 * spaceship's level events and to GameManager.Updated; OnDestroy removes those handlers and kills
 * tweens targeted at this object. While the button is held, OnUpdate moves credits to the ship in
 * steps, at a rate set by input pressure. The ship's BeforeNextLevel and OnNextLevelGained events
 * then spend the level cost and refresh the display. Two child objects swap between the normal
 * view and the reward view.
 */
using AlvoRo.Analytics;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class SpaceshipMenu : CommonMenu
    {
        [SerializeField]
        private Button backButton;

        [SerializeField]
        private Button altBackButton;

        [SerializeField]
        private Button takeRewardButton;

        [SerializeField]
        private UpdateSpaceshipButton upgradeButton;

        [SerializeField]
        private Button exploreButton;

        [SerializeField]
        private GameObject tutorialShip;


        [SerializeField]
        private Text level;

        [SerializeField]
        private Text upgradeProgress;

        [SerializeField]
        private Image spaceship;

        [SerializeField]
        private Image spaceshipFade;

        [SerializeField]
        private Image upgradeBarProgress;

        [SerializeField]
        private RectTransform creditIconRect;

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
        private Image[] rewardBgs;

        [SerializeField]
        private Image[] rewardIcons;

        [SerializeField]
        private SpriteHolder itemSpHoder;

        [SerializeField]
        private Sprite normalRewardBg;

        [SerializeField]
        private Sprite emptyRewardBg;

        private AdsManager adsManager;

        /// <summary>
        /// Time of the last upgrade step; OnUpdate compares it with now.
        /// </summary>
        private DateTime lastUpgradeTime;

        /// <summary>
        /// True from a button press until release, or until a level is gained.
        /// </summary>
        private bool upgradingSpaceship;

        private bool needAds;

        /// <summary>
        /// One step costs this value times the current level; the intervals are seconds between
        /// steps, picked by the pressure thresholds. They match the literals in OnUpdate.
        /// </summary>
        private const int UpgradeStepCost = 50;

        private const double UpgradeNormalInterval = 0.1;

        private const double UpgradeFastInterval = 0.05;

        private const double UpgradeFastestInterval = 0.03;

        private const float UpgradeFastPressure = 0.3f;

        private const float UpgradeFastestPressure = 0.6f;

        public void NormalMode()
        {
            normalState.gameObject.SetActive(value: true);
            takeRewardState.gameObject.SetActive(value: false);
        }

        /// <summary>
        /// Rolls one random item per spaceship level, grants ammo and credits at once, shows the
        /// items in slots, then tells the spaceship the reward is taken. Every slot is reset to
        /// empty first, so slots past the item count stay blank. The reward arrays need at least
        /// CurrentLevel entries; level 3 fills slots 0 to 2.
        /// </summary>
        public void TakeRewardMode()
        {
            needAds = false;
            normalState.gameObject.SetActive(value: false);
            takeRewardState.gameObject.SetActive(value: true);
            List<IngameItem> list = new List<IngameItem>();
            for (int i = 0; i < Singleton<Spaceship>.Instance.CurrentLevel; i++)
            {
                list.Add(Singleton<Items>.Instance.GetRandomItem(r: true));
            }
            for (int j = 0; j < rewardIcons.Length; j++)
            {
                rewardBgs[j].sprite = emptyRewardBg;
                ((Component)rewardIcons[j]).gameObject.SetActive(value: false);
            }
            for (int k = 0; k < list.Count; k++)
            {
                rewardBgs[k].sprite = normalRewardBg;
                ((Component)rewardIcons[k]).gameObject.SetActive(value: true);
                rewardIcons[k].sprite = itemSpHoder.GetSprite("item_" + list[k].Type.ToString().ToLower());
                rewardIcons[k].SetNativeSize();
                // Items of any other kind are shown but grant nothing here.
                IngameItem.ItKind itemKind = IngameItem.GetItemKind(list[k].Type);
                if (itemKind == IngameItem.ItKind.Ammo)
                {
                    int value = Singleton<Items>.Instance.GetAmmoValue(list[k].Type);
                    Singleton<GlobalInventory>.Instance.AddAmmo(list[k].GetAmmoType(), value);
                }
                if (itemKind == IngameItem.ItKind.Credits)
                {
                    int moneyValue = Singleton<Items>.Instance.GetMoneyValue(list[k].Type);
                    Singleton<Credits>.Instance.Value += moneyValue;
                }
            }
            Singleton<Spaceship>.Instance.RewardTaken();
        }

        private void Start()
        {
            adsManager = blackboard.GetObject<AdsManager>();
            backButton.onClick.AddListener(OnBackButtonClicked);
            altBackButton.onClick.AddListener(OnBackButtonClicked);
            exploreButton.onClick.AddListener(OnExploreButtonClicked);
            upgradeButton.OnPressed += OnUpgradeButtonDown;
            upgradeButton.OnReleased += OnUpgradeButtonUp;
            takeRewardButton.onClick.AddListener(OnTakeRewardClicked);
            Singleton<Spaceship>.Instance.OnNextLevelGained += OnSpaceshipLevelGained;
            Singleton<Spaceship>.Instance.BeforeNextLevel += BeforeNextLevel;
            spaceship.sprite = spaceshipSpHolder.GetSprite("spaceship_level_" + Singleton<Spaceship>.Instance.CurrentLevel);
            level.text = Singleton<LocalizationManager>.Instance.Get("ui.spaceship.level") + " " + Singleton<Spaceship>.Instance.CurrentLevel;
            UpdateCredits();
            GameManager.Updated += OnUpdate;
            // The tutorial shows on the first opening only; the flag is written at once, so later
            // openings hide it.
            bool flag = PlayerPrefs.GetInt("TutorialShip.passed", 0) == 0;
            if (flag)
            {
                PlayerPrefs.SetInt("TutorialShip.passed", 1);
            }
            tutorialShip.SetActive(flag);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            AndroidInputManager.addEvent(OnBackButtonClicked);
            // Refreshed every time the menu is shown, since the level can change while the menu is
            // hidden.
            UpdateButtons();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            AndroidInputManager.removeEvent(OnBackButtonClicked);
        }

        private void OnTakeRewardClicked()
        {
            SingletonMonoBehaviour<SoundManager>.Instance.ReloadWeapon();
            // With no exploration-end counts left, the menu stays open in normal mode with needAds
            // set; otherwise it closes.
            if (Singleton<Spaceship>.Instance.OnExplorationEndCounts == 0)
            {
                NormalMode();
                needAds = true;
            }
            else
            {
                menuManager.CloseMenu<SpaceshipMenu>();
            }
        }

        /// <summary>
        /// Upgrade is hidden at the last level and explore at level zero. A lone button is centred;
        /// when both show, they sit 26 units to each side.
        /// </summary>
        private void UpdateButtons()
        {
            upgrade.gameObject.SetActive(!Singleton<Spaceship>.Instance.IsLastLevelReached);
            explore.gameObject.SetActive(Singleton<Spaceship>.Instance.CurrentLevel > 0);
            if (!upgrade.activeSelf)
            {
                explore.transform.localPosition = new Vector3(0f, 0f, 0f);
            }
            if (!explore.activeSelf)
            {
                upgrade.transform.localPosition = new Vector3(0f, 0f, 0f);
            }
            if (upgrade.activeSelf && explore.activeSelf)
            {
                upgrade.transform.localPosition = new Vector3(26f, 0f, 0f);
                explore.transform.localPosition = new Vector3(-26f, 0f, 0f);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Singleton<Spaceship>.Instance.OnNextLevelGained -= OnSpaceshipLevelGained;
            Singleton<Spaceship>.Instance.BeforeNextLevel -= BeforeNextLevel;
            GameManager.Updated -= OnUpdate;
            DOTween.Kill(gameObject);
        }

        private void OnBackButtonClicked()
        {
            menuManager.CloseMenu<SpaceshipMenu>();
        }

        private void OnExploreButtonClicked()
        {
            SingletonMonoBehaviour<SoundManager>.Instance.SearchSpaceship();
            Singleton<Spaceship>.Instance.StartExploration();
            menuManager.CloseMenu<SpaceshipMenu>();
            Singleton<AnalyticsWrapper>.Instance.LogEvent("Spaceship_Send", new Dictionary<string, object>
            {
                {
                    "spaceship_level",
                    Singleton<Spaceship>.Instance.CurrentLevel
                },
                {
                    "level",
                    Singleton<PlayerProgressManager>.Instance.CurrentRaidId
                }
            });
        }

        private void OnUpdate()
        {
            if (upgradingSpaceship)
            {
                // Example: pressure 0.45 picks 0.05 s. At level 3 each step moves 150 credits, so
                // a player with 120 credits gets no transfer, only a refresh. The sound plays
                // every interval, even when nothing moves, and at level zero a step moves zero
                // credits.
                double num = 0.1;
                float pressureCoef = InputExtra.PressureCoef;
                if (pressureCoef >= 0.6f)
                {
                    num = 0.03;
                }
                else if (pressureCoef >= 0.3f)
                {
                    num = 0.05;
                }
                if ((DateTime.Now - lastUpgradeTime).TotalSeconds >= num)
                {
                    lastUpgradeTime = DateTime.Now;
                    SingletonMonoBehaviour<SoundManager>.Instance.MoneyGain();
                    if (Singleton<Credits>.Instance.Value > 0)
                    {
                        int currentLevel = Singleton<Spaceship>.Instance.CurrentLevel;
                        if (Singleton<Credits>.Instance.Value >= 50 * currentLevel)
                        {
                            Singleton<Credits>.Instance.Value -= 50 * currentLevel;
                            Singleton<Spaceship>.Instance.AddCredits(50 * currentLevel);
                            UpdateCredits();
                        }
                        else
                        {
                            UpdateCredits();
                        }
                    }
                }
            }
        }

        private void OnUpgradeButtonDown()
        {
            if (!Singleton<Spaceship>.Instance.IsLastLevelReached)
            {
                upgradingSpaceship = true;
                // Setting the time back by about one normal interval lets the first step fire on
                // the next update instead of after a wait.
                lastUpgradeTime = DateTime.Now.AddSeconds(-0.10000000149011612);
            }
        }

        private void OnUpgradeButtonUp()
        {
            upgradingSpaceship = false;
        }

        private void OnSpaceshipLevelGained()
        {
            spaceship.sprite = spaceshipSpHolder.GetSprite("spaceship_level_" + Singleton<Spaceship>.Instance.CurrentLevel);
            level.text = Singleton<LocalizationManager>.Instance.Get("ui.spaceship.level") + " " + Singleton<Spaceship>.Instance.CurrentLevel;
            SingletonMonoBehaviour<SoundManager>.Instance.UpgradeSpaceship();
            // Ends the hold, so the button does not keep feeding credits into the next level.
            upgradingSpaceship = false;
            // Fades in and back out, two yoyo loops of 0.25 s each; it targets this object, so
            // OnDestroy kills it.
            spaceshipFade.DOFade(1f, 0.25f).SetLoops(2, LoopType.Yoyo).SetTarget(gameObject);
            UpdateCredits();
            UpdateButtons();
            Singleton<AnalyticsWrapper>.Instance.LogEvent("Upgrade_Spaceship", new Dictionary<string, object>
            {
                {
                    "spaceship_level",
                    Singleton<Spaceship>.Instance.CurrentLevel
                },
                {
                    "level",
                    Singleton<PlayerProgressManager>.Instance.CurrentRaidId
                }
            });
        }

        private void BeforeNextLevel()
        {
            // Spends the cost of the level being entered, the gap between its credit target and
            // the base, through the Credits service under the "UpgradeSpaceship" reason.
            int num = Singleton<Spaceship>.Instance.NextLevelCredits - Singleton<Spaceship>.Instance.BaseCredits;
            Debug.Log("Spaceship upgrade for " + num);
            Singleton<Credits>.Instance.SpendCredits(num, "UpgradeSpaceship");
        }

        private void UpdateCredits()
        {
            // At the last level the text shows base/base and the bar is full.
            if (Singleton<Spaceship>.Instance.IsLastLevelReached)
            {
                upgradeProgress.text = Singleton<Spaceship>.Instance.BaseCredits + "/" + Singleton<Spaceship>.Instance.BaseCredits;
                upgradeBarProgress.fillAmount = 1f;
                return;
            }
            float baseCredits = Singleton<Spaceship>.Instance.BaseCredits;
            // Example: base 100, next 300, current 200 give the text "200/300" and a fill of (200
            // - 100) / (300 - 100) = 0.5.
            float num = (float)Singleton<Spaceship>.Instance.NextLevelCredits - baseCredits;
            float num2 = (float)Singleton<Spaceship>.Instance.CurrentCredits - baseCredits;
            upgradeProgress.text = Singleton<Spaceship>.Instance.CurrentCredits + "/" + Singleton<Spaceship>.Instance.NextLevelCredits;
            upgradeBarProgress.fillAmount = num2 / num;
            // Puts the credit icon 3 units to the right of half the text width.
            float num3 = upgradeProgress.preferredWidth / 2f;
            creditIconRect.anchoredPosition = new Vector2(num3 + 3f, creditIconRect.anchoredPosition.y);
        }
    }
}
