/*
 * Offers a raid: rolls a random unlocked location and one monster per slot, lets the player pay
 * credits to reroll, and starts the raid with the chosen mercenary. Start loads the last roll from
 * PlayerPrefs and shows it at once through InstSlots if there is one; otherwise ProcessSlots
 * animates a fresh roll. While a roll animates, isSlotsActive blocks the spin, back and start
 * buttons and Escape. The location, monsters and spin count are saved after each roll and cleared
 * when a raid starts, so reopening the menu shows the same offer until it is used.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using AlvoRo.BusinessLogic;
using System.Linq;
using System;

namespace AlvoRo.Client
{
    public class RaidMenu : CommonMenu
    {
        [SerializeField] private SpriteHolder levelSpriteHolder;
        [SerializeField] private Button spinButton;
        [SerializeField] private Button backButton;
        [SerializeField] private Button startRaidButton;
        [SerializeField] private List<RaidContentSlot> slots;
        [SerializeField] private GameObject spin;
        [SerializeField] private GameObject start;
        [SerializeField] private Text levelCaption;
        [SerializeField] private Text spinCost;
        [SerializeField] private Image levelBackground;
        [SerializeField] private Image levelFade;
        [SerializeField] private Image windowBackground;
        /// <summary>
        /// Reroll prices indexed by currentSpin; CurrentSpinCost repeats the last entry once the
        /// index passes the end.
        /// </summary>
        [SerializeField] private int[] repeatSpinCost;
        /// <summary>
        /// Indexed by location id minus one, so location 1 uses roomColors[0].
        /// </summary>
        [SerializeField] private Color[] roomColors;

        /// <summary>
        /// True from the start of a roll until the level fade tween finishes.
        /// </summary>
        private bool isSlotsActive;
        /// <summary>
        /// Zero means no location has been rolled yet, both as the Load default and after a raid
        /// starts.
        /// </summary>
        private int lastLocation;
        /// <summary>
        /// One entry per slot; MnType.None marks an unknown monster that is picked only when the
        /// raid starts.
        /// </summary>
        private List<Monster.MnType> lastMonsters = new List<Monster.MnType>();
        /// <summary>
        /// Paid rerolls since the last raid start; it selects the price in repeatSpinCost.
        /// </summary>
        private int currentSpin;

        private int CurrentSpinCost
        {
            get
            {
                // With costs {10, 20, 50}, spin 0 costs 10, spin 1 costs 20, and spins 2 and up
                // cost 50; an empty array throws here.
                return currentSpin >= repeatSpinCost.Length ? repeatSpinCost[repeatSpinCost.Length - 1] : repeatSpinCost[currentSpin];
            }
        }

        private Mercenarie currentMerc;
        private ScreenManager screenManager;
        private AdsManager adsManager;

        /// <summary>
        /// Must be called before the start button is used, because OnStartRaidButtonClicked reads
        /// the mercenary's Type and Level.
        /// </summary>
        public void SetMercenarie(Mercenarie merc)
        {
            currentMerc = merc;
        }

        public void UpdateSlotMonsterNotification()
        {
            foreach (RaidContentSlot slot in slots)
            {
                slot.UpdateMonsterNotification();
            }
        }

        private void Start()
        {
            screenManager = blackboard.GetObject<ScreenManager>();
            adsManager = blackboard.GetObject<AdsManager>();

            spinButton.onClick.AddListener(OnSpinButtonClicked);
            backButton.onClick.AddListener(OnBackButtonClicked);
            startRaidButton.onClick.AddListener(OnStartRaidButtonClicked);

            // Load has to run before the lastMonsters check below, which decides between restoring
            // and rolling.
            Load();

            for (int i = 0; i < slots.Count; i++)
            {
                slots[i].Init(this, menuManager);
            }

            // A saved roll is restored without animation or charge; only an empty one triggers a
            // new roll.
            if (lastMonsters.Count > 0)
                InstSlots();
            else
                StartCoroutine(ProcessSlots());
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape is ignored while slots spin or while the energy or monster info menu is
                // open on top.
                if (!isSlotsActive && !menuManager.IsOpenedMenu<NoEnergyMenu>() && !menuManager.IsOpenedMenu<MonsterInfoMenu>())
                    OnBackButtonClicked();
            }
        }

        private IEnumerator ProcessSlots()
        {
            spin.gameObject.SetActive(false);
            start.gameObject.SetActive(false);
            backButton.gameObject.SetActive(false);
            isSlotsActive = true;

            // An opaque fade and a white background hide the previous location until the reveal at
            // the end of the roll.
            levelFade.color = new Color(1f, 1f, 1f, 1f);
            windowBackground.color = new Color(1f, 1f, 1f, 1f);

            lastLocation = Singleton<Locations>.Instance.GetRandomUnlockedLocationId();

            lastMonsters.Clear();

            Location location = Singleton<Locations>.Instance.GetAll().First(l => l.Id == lastLocation);

            for (int i = 0; i < slots.Count; i++)
            {
                // Range with int arguments excludes the upper bound, so random is 1 to 100 and
                // UnknownMonsterChance acts as a percentage: a chance of 25 gives an unknown
                // monster for rolls 1 to 25.
                int random = UnityEngine.Random.Range(1, 101);
                bool unknownMonster = location.UnknownMonsterChance > 0 && random <= location.UnknownMonsterChance;

                Monster.MnType monster = unknownMonster ? Monster.MnType.None :
                    (Monster.MnType)Singleton<Monsters>.Instance.GetRandomUnlockedMonster();

                lastMonsters.Add(monster);

                // Slot i stops after (i + 1) * 0.6 seconds, so three slots stop at 0.6, 1.2 and
                // 1.8 seconds, one after another.
                StartCoroutine(slots[i].ProcessRotateIcons((i + 1) * 0.6f, monster));
            }

            // Saving before the animation keeps the roll, and the spent spin, even if the menu
            // closes mid-roll.
            Save();

            StartCoroutine(ProcessChangeTitle(1.8f));
            SoundManager.Instance.SlotRotate(1.8f);

            // Three selection sounds 0.6 seconds apart add up to the same 1.8 seconds used by the
            // title cycling and rotate sound; each wait measures wall-clock time and yields once
            // per fixed update.
            for (int i = 0; i < 3; i++)
            {
                SoundManager.Instance.SlotSelected();
                float waitTime = 0.6f;
                DateTime startTime = DateTime.Now;
                while ((DateTime.Now - startTime).TotalSeconds <= waitTime)
                    yield return new WaitForFixedUpdate();
            }

            levelCaption.text = Singleton<LocalizationManager>.Instance.Get("mission." + lastLocation + ".name");
            levelBackground.sprite = levelSpriteHolder.GetSprite("sector" + lastLocation + "_mini");
            windowBackground.DOColor(roomColors[lastLocation - 1], 0.25f);
            // Buttons stay blocked until this fade completes, not just until the loop above ends.
            levelFade.DOColor(new Color(levelFade.color.r, levelFade.color.g, levelFade.color.b, 0f), 0.25f).OnComplete(() => isSlotsActive = false);

            InitUIElements();
            Save();
        }

        private void InstSlots()
        {
            spin.gameObject.SetActive(false);
            start.gameObject.SetActive(false);
            backButton.gameObject.SetActive(false);

            for (int i = 0; i < slots.Count; i++)
            {
                slots[i].SetMonster(lastMonsters[i]);
            }

            levelCaption.text = Singleton<LocalizationManager>.Instance.Get("mission." + lastLocation + ".name");
            levelBackground.sprite = levelSpriteHolder.GetSprite("sector" + lastLocation + "_mini");
            windowBackground.color = roomColors[lastLocation - 1];
            levelFade.color = new Color(1f, 1f, 1f, 0f);

            InitUIElements();
        }

        private void InitUIElements()
        {
            spinCost.text = CurrentSpinCost.ToString();
            // The spin button is shown only when credits cover the next reroll, which is what
            // keeps OnSpinButtonClicked from being reached without enough credits.
            spin.gameObject.SetActive(Singleton<Credits>.Instance.Value >= CurrentSpinCost);
            start.gameObject.SetActive(true);
            backButton.gameObject.SetActive(true);
            // The start button moves right to make room when the spin button is visible, and is
            // centred otherwise.
            start.transform.localPosition = spin.gameObject.activeSelf ? new Vector3(27f, -102f, 0f) : new Vector3(0f, -102f, 0f);
        }

        private IEnumerator ProcessChangeTitle(float duration)
        {
            float startTime = Time.fixedTime;
            while (Time.fixedTime - startTime <= duration)
            {
                // Shows a random mission name from 1 to 10 about every 0.1 seconds to fake a
                // spinning title until duration has passed.
                levelCaption.text = Singleton<LocalizationManager>.Instance.Get("mission." + UnityEngine.Random.Range(1, 11) + ".name");

                DateTime stTime = DateTime.Now;
                while ((DateTime.Now - stTime).TotalSeconds <= 0.1f)
                    yield return new WaitForFixedUpdate();
            }
        }

        private void OnSpinButtonClicked()
        {
            if (isSlotsActive)
                return;

            // The charge comes before the roll, and the increment makes the following reroll use
            // the next price.
            Singleton<Credits>.Instance.Value -= CurrentSpinCost;
            currentSpin++;

            SoundManager.Instance.Spin();
            StartCoroutine(ProcessSlots());
        }

        private void OnBackButtonClicked()
        {
            if (isSlotsActive)
                return;

            menuManager.CloseMenu<RaidMenu>();
        }

        private void Save()
        {
            PlayerPrefs.SetInt("RaidMenu.data1", lastLocation);
            // Stores enum names separated by spaces, which Load parses back with Enum.Parse; it
            // writes exactly the first three entries.
            PlayerPrefs.SetString("RaidMenu.data2", lastMonsters.Count > 0 ? lastMonsters[0] + " " + lastMonsters[1] + " " + lastMonsters[2] : string.Empty);
            PlayerPrefs.SetInt("RaidMenu.data3", currentSpin);
        }

        private void Load()
        {
            lastLocation = PlayerPrefs.GetInt("RaidMenu.data1", 0);
            currentSpin = PlayerPrefs.GetInt("RaidMenu.data3", 0);

            string data = PlayerPrefs.GetString("RaidMenu.data2", string.Empty);
            lastMonsters.Clear();
            if (!string.IsNullOrEmpty(data))
            {
                string[] monsters = data.Split(' ');
                lastMonsters.Add((Monster.MnType)Enum.Parse(typeof(Monster.MnType), monsters[0]));
                lastMonsters.Add((Monster.MnType)Enum.Parse(typeof(Monster.MnType), monsters[1]));
                lastMonsters.Add((Monster.MnType)Enum.Parse(typeof(Monster.MnType), monsters[2]));
            }
        }

        private void OnStartRaidButtonClicked()
        {
            if (isSlotsActive)
                return;

            // With no energy and no endless energy the raid is not started and the energy menu
            // opens instead.
            if (Singleton<EnergyManager>.Instance.Energy == 0 && !PlayerProfile.EndlessEnergy)
            {
                menuManager.OpenMenu<NoEnergyMenu>();
                return;
            }

            Singleton<EnergyManager>.Instance.DecreaseEnergy();

            Location location = Singleton<Locations>.Instance.GetAll().First(l => l.Id == lastLocation);

            List<Pair<float, Monster>> inGameMnList = new List<Pair<float, Monster>>();
            for (int i = 0; i < lastMonsters.Count; i++)
            {
                if (lastMonsters[i] == Monster.MnType.None)
                {
                    // Unknown slots are resolved here through GetRandomMonster, which is a
                    // different call from the GetRandomUnlockedMonster used when rolling.
                    Monster.MnType randomMonster = Singleton<Monsters>.Instance.GetRandomMonster();
                    inGameMnList.Add(new Pair<float, Monster>(100f, Singleton<Monsters>.Instance.GetAll().First(m => m.Type == randomMonster)));
                }
                else
                {
                    // Each slot's monster is paired with 100f in the list passed to RaidData.
                    inGameMnList.Add(new Pair<float, Monster>(100f, Singleton<Monsters>.Instance.GetAll().First(m => m.Type == lastMonsters[i])));
                }
            }

            GameManager.Instance.InitSession(new RaidData(location, currentMerc, inGameMnList));
            // When a free second-life video is not available, the session's raid data is told to
            // use its video ads second chance.
            if (!adsManager.FreeVideoAvailable(VideoAdType.SecondLifeVideo))
                GameManager.Instance.GetRaidData().UseVideoAdsSecondChance();

            WorldMapScreen screen = screenManager.ActivateScreen<WorldMapScreen>() as WorldMapScreen;
            // For a mercenary of type Knight at level 2 the key is "unit_knight2".
            screen.Init(WorldMapScreen.WorkMode.ClickToStart, "unit_" + currentMerc.Type.ToString().ToLower() + currentMerc.Level);

            // Resetting and saving makes the next opening roll a fresh offer at the base reroll
            // price.
            lastLocation = 0;
            currentSpin = 0;
            lastMonsters.Clear();

            Save();

            menuManager.CloseMenu<RaidMenu>();
        }
    }
}
