/*
 * Runs the raid setup screen. On open it restores a saved location and three monster picks from
 * PlayerPrefs; if none are saved, it animates a slot-machine roll that picks a weighted random
 * unlocked location and one weighted random monster per slot. Both paths end in InitUIElements,
 * which shows the start, spin and back controls and loads the bosses for the current raid. While a
 * roll runs, the isSlotsActive flag makes the spin, back and start handlers do nothing until the
 * closing fade tween finishes. Re-spins spend credits at a rising cost, and starting a raid builds
 * RaidData, switches to the world map and clears the saved state.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class RaidMenu : CommonMenu
    {
        //========================================
        //  Properties
        //========================================
        private int CurrentSpinCost
        {
            // Clamps the spin counter to the last cost entry, so the price stops rising once the
            // table runs out: with costs {10, 20, 40}, spins 0, 1 and 2 cost 10, 20 and 40, and
            // spin 5 still costs 40.
            get { return currentSpin >= repeatSpinCost.Length ? repeatSpinCost[repeatSpinCost.Length - 1] : repeatSpinCost[currentSpin]; }
        }

        //========================================
        //  Inspector
        //========================================
        [SerializeField]
        private SpriteHolder levelSpriteHolder;
        [SerializeField]
        private UnityEngine.UI.Button spinButton;
        [SerializeField]
        private UnityEngine.UI.Button backButton;
        [SerializeField]
        private UnityEngine.UI.Button altBackButton;
        [SerializeField]
        private UnityEngine.UI.Button startRaidButton;
        [SerializeField]
        private System.Collections.Generic.List<RaidContentSlot> slots;
        [SerializeField]
        private GameObject spin;
        [SerializeField]
        private GameObject start;
        [SerializeField]
        private UnityEngine.UI.Text levelCaption;
        [SerializeField]
        private UnityEngine.UI.Text spinCost;
        [SerializeField]
        private UnityEngine.UI.Image levelBackground;
        [SerializeField]
        private UnityEngine.UI.Image levelFade;
        [SerializeField]
        private UnityEngine.UI.Image windowBackground;

        /// <summary>
        /// Read through CurrentSpinCost and indexed by currentSpin, so it needs at least one entry.
        /// </summary>
        [SerializeField]
        private int[] repeatSpinCost;
        /// <summary>
        /// Indexed by lastLocation - 1, so location id 1 uses the first color.
        /// </summary>
        [SerializeField]
        private Color[] roomColors;

        //---------------------------------
        [SerializeField]
        private Image bossImage;
        [SerializeField]
        private RectTransform specialEventBlock;
        //---------------------------------

        //========================================
        //  Private data
        //========================================

        private bool isSlotsActive;

        /// <summary>
        /// Location id of the current roll, persisted under "RaidMenu.data1"; it is 0 when nothing
        /// is saved and after a raid starts.
        /// </summary>
        private int lastLocation;

        /// <summary>
        /// Number of paid re-spins since the last raid started; it is persisted so the cost keeps
        /// rising across reopenings of the menu.
        /// </summary>
        private int currentSpin;

        private Mercenarie currentMerc;
        private ScreenManager screenManager;
        private AdsManager adsManager;

        //---------------------------------
        private System.Collections.Generic.List<Monster.MnType> lastMonsters = new System.Collections.Generic.List<Monster.MnType>();
        /// <summary>
        /// Filled by InitUIElements and passed unchanged into RaidData; may be null.
        /// </summary>
        private System.Collections.Generic.List<Monster> bosses;

        /// <summary>
        /// Null until the first rotateSpecialEvent call.
        /// </summary>
        private MapEvent? mapEvent;
        //---------------------------------

        //========================================
        //  Public functions
        //========================================
        public void SetMercenarie(Mercenarie merc)
        {
            currentMerc = merc;
        }

        public void UpdateSlotMonsterNotification()
        {
            foreach (RaidContentSlot s in slots)
            {
                s.UpdateMonsterNotification();
            }
        }
        //========================================
        //  UIView
        //========================================
        private void Start()
        {
            specialEventBlock.gameObject.SetActive(false);
            bossImage.gameObject.SetActive(false);

            SharedPanel.Instance.setVisibleForMoneyBars(
                false,
                true);

            SharedPanel.Instance.setVisibleForArsenalButton(
                false,
                true);

            screenManager = blackboard.GetObject<ScreenManager>();
            adsManager = blackboard.GetObject<AdsManager>();

            spinButton.onClick.AddListener(OnSpinButtonClicked);
            backButton.onClick.AddListener(OnBackButtonClicked);
            altBackButton.onClick.AddListener(OnBackButtonClicked);

            startRaidButton.onClick.AddListener(OnStartRaidButtonClicked);

            // Load has to run before the branch below, which chooses between restoring and rolling
            // based on what Load read.
            Load();

            Singleton<Monsters>.Instance.unlockMonsters1();
            Singleton<Monsters>.Instance.unlockMonsters2();

            Singleton<Monsters>.Instance.CheckConsistency();
            Loader.CheckConsistencyShort();

            for (int i = 0; i < slots.Count; i++)
            {
                // Slots are initialised before either InstSlots or ProcessSlots sets monsters on
                // them.
                slots[i].Init(this, menuManager);
            }

            // A non-empty saved monster list is shown as it is instead of being re-rolled, and
            // neither credits nor the spin counter change.
            if (lastMonsters.Count > 0)
            {
                InstSlots();
            }
            else
            {
                StartCoroutine(ProcessSlots());
            }
        }
        protected override void OnEnable()
        {
            base.OnEnable();
            // Sends the Android back key to the same handler as the buttons, so the isSlotsActive
            // guard applies to it too; OnDisable removes it again.
            AndroidInputManager.addEvent(OnBackButtonClicked);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            AndroidInputManager.removeEvent(OnBackButtonClicked);
        }

        /// <summary>
        /// Picks the location and monsters at once and saves them before any animation ends, so
        /// closing mid-roll still keeps the result. It then waits three 0.6 s steps, about 1.8 s,
        /// which matches the title shuffle and the rotate sound. Finally it reveals the location
        /// and fades the cover out.
        /// </summary>
        private IEnumerator ProcessSlots()
        {
            spin.gameObject.SetActive(false);
            start.gameObject.SetActive(false);
            backButton.gameObject.SetActive(false);

            SharedPanel.Instance.setVisibleForMoneyBars(
                hide: false,
                syncHide: true);

            SharedPanel.Instance.setVisibleForArsenalButton(
                false,
                true);

            // Blocks spin, back and start until the fade at the end completes.
            isSlotsActive = true;

            levelFade.color = new Color(1, 1, 1, 1);
            windowBackground.color = new Color(1, 1, 1, 1);

            lastLocation = Singleton<Locations>.Instance.GetRandomUnlockedLocationIdConsideringWeight();

            //---------------------------------
            lastMonsters.Clear();
            Location location = Singleton<Locations>.Instance.GetAll().First(l => l.Id == lastLocation);
            
            for (int i = 0; i < slots.Count; i++)
            {
                // One independent weighted draw per slot, using the current raid id.
                Monster.MnType randomMonster = Singleton<Monsters>.Instance.GetRandomUnlockedMonsterTypeConsideringWeight(Singleton<PlayerProgressManager>.Instance.CurrentRaidId);
                lastMonsters.Add(randomMonster);

                // The first argument is 0.4, 1.0 and 1.6 for slots 0, 1 and 2, spaced 0.6 apart
                // like the three 0.6 s waits below.
                StartCoroutine(slots[i].ProcessRotateIcons((i + 1) * 0.6f - 0.2f, randomMonster));
            }

            // Save locations and monsters to preferences
            Save();
            //---------------------------------

            StartCoroutine(ProcessChangeTitle(1.8f));
            SoundManager.Instance.SlotRotate(1.8f);

            // Three steps with one SlotSelected sound each; DateTime is polled every fixed update,
            // so each step lasts at least 0.6 s of wall-clock time.
            for (int i = 0; i < 3; i++)
            {
                SoundManager.Instance.SlotSelected();

                float waitTime = 0.6f;
                DateTime startTime = DateTime.Now;

                while ((DateTime.Now - startTime).TotalSeconds <= waitTime)
                {
                    yield return new WaitForFixedUpdate();
                }
            }

            levelCaption.text = LocalizationManager.Instance.Get("mission." + lastLocation + ".name");
            levelBackground.sprite = levelSpriteHolder.GetSprite("sector" + lastLocation + "_mini");

            // Location ids start at 1, so id 3 picks roomColors[2].
            windowBackground.DOColor(roomColors[lastLocation - 1], 0.25f);
            // Fades only the alpha and keeps the rgb; the completion callback is what clears
            // isSlotsActive, 0.25 s after the reveal.
            levelFade.DOColor(new Color(levelFade.color.r, levelFade.color.g, levelFade.color.b, 0), 0.25f)
                .OnComplete(() => { isSlotsActive = false; });

            InitUIElements();

            // Saves again after the waits; the values match the earlier save.
            Save();
        }
        /// <summary>
        /// Shows a restored roll without animation by setting the same end state as ProcessSlots
        /// (caption, sprite, room color, transparent cover) at once; isSlotsActive is never raised
        /// on this path.
        /// </summary>
        private void InstSlots()
        {
            spin.gameObject.SetActive(false);
            start.gameObject.SetActive(false);
            backButton.gameObject.SetActive(false);

            for (int i = 0; i < slots.Count; i++)
            {
                slots[i].SetMonster(lastMonsters[i]);
                slots[i].makeClickable(true);
            }

            levelCaption.text = LocalizationManager.Instance.Get("mission." + lastLocation + ".name");
            levelBackground.sprite = levelSpriteHolder.GetSprite("sector" + lastLocation + "_mini");

            windowBackground.color = roomColors[lastLocation - 1];
            levelFade.color = new Color(1, 1, 1, 0);

            InitUIElements();
        }

        private void InitUIElements()
        {
            spinCost.text = CurrentSpinCost.ToString();
            // The spin control is shown only when the balance covers the next cost;
            // OnSpinButtonClicked itself does not check the balance.
            spin.gameObject.SetActive(Credits.Instance.Value >= CurrentSpinCost);

            start.gameObject.SetActive(true);
            backButton.gameObject.SetActive(true);
            SharedPanel.Instance.setVisibleForMoneyBars(
                            hide: true,
                            syncHide: true);

            for (int i = 0; i < slots.Count; i++)
            {
                slots[i].makeClickable(true);
            }

            bosses = MapCards.GetBossesByLevel(PlayerProgressManager.Instance.CurrentRaidId);
            // The boss image shows only for a non-null, non-empty boss list.
            bossImage.gameObject.SetActive(bosses != null && bosses.Count > 0);
        }

        /// <summary>
        /// Puts a random mission name in the caption about every 0.1 s for the given duration.
        /// Random.Range with ints excludes its upper bound, so ids 1 to 10 are drawn. ProcessSlots
        /// sets the real caption after this ends.
        /// </summary>
        private IEnumerator ProcessChangeTitle(float duration)
        {
            float startTime = Time.fixedTime;

            while (Time.fixedTime - startTime <= duration)
            {
                levelCaption.text = LocalizationManager.Instance.Get("mission." + UnityEngine.Random.Range(1, 11) + ".name");

                DateTime stTime = DateTime.Now;

                while ((DateTime.Now - stTime).TotalSeconds <= 0.10f)
                {
                    yield return new WaitForFixedUpdate();
                }
            }
        }


        private void OnSpinButtonClicked()
        {
            if (isSlotsActive)
                return;

            // Charged at the current price before currentSpin rises, so the amount matches the
            // cost on display; the next spin costs the following entry.
            Credits.Instance.SpendCredits(CurrentSpinCost, "RaidSpinButton");

            for (int i = 0; i < slots.Count; i++)
            {
                // Slots stay unclickable until InitUIElements turns them back on at the end of the
                // roll.
                slots[i].makeClickable(false);
            }

            currentSpin++;

            SoundManager.Instance.Spin();

            StartCoroutine(ProcessSlots());
        }

        private void OnBackButtonClicked()
        {
            // Ignored during a roll. Closing leaves the saved roll in PlayerPrefs, so reopening
            // restores it.
            if (isSlotsActive)
                return;

            menuManager.CloseMenu<RaidMenu>();

            // Shows again the money bars and arsenal button that Start hid.
            SharedPanel.Instance.setVisibleForMoneyBars(true, true, 0f, true);

            SharedPanel.Instance.setVisibleForArsenalButton(true, true);
        }

        private void Save()
        {
            PlayerPrefs.SetInt("RaidMenu.data1", lastLocation);
            // Joins exactly the first three entries with spaces, matching the three parts Load
            // parses. An empty list saves an empty string, which makes the next Start roll again.
            // Enum values are written by name through string concatenation.
            PlayerPrefs.SetString("RaidMenu.monsters",
                lastMonsters.Count > 0 ? lastMonsters[0] + " " + lastMonsters[1] + " " + lastMonsters[2] : string.Empty);
            
            PlayerPrefs.SetInt("RaidMenu.data3", currentSpin);
        }

        private void Load()
        {
            lastLocation = PlayerPrefs.GetInt("RaidMenu.data1", 0);
            currentSpin = PlayerPrefs.GetInt("RaidMenu.data3", 0);
            // When this profile flag is set, the "RaidMenu.data2" key is blanked and deleted;
            // monsters are read only from "RaidMenu.monsters".
            if (PlayerProfile.firstLaunchAfterUpdate10229)
            {
                PlayerPrefs.SetString("RaidMenu.data2", string.Empty);
                PlayerPrefs.DeleteKey("RaidMenu.data2");
            }

            string monsters = PlayerPrefs.GetString("RaidMenu.monsters", string.Empty);
            lastMonsters.Clear();
            if (!string.IsNullOrEmpty(monsters))
            {
                // Expects three space-separated enum names; Enum.Parse throws on a name that is
                // not a member.
                var parts = monsters.Split(' ');
                lastMonsters.Add((Monster.MnType)Enum.Parse(typeof(Monster.MnType), parts[0]));
                lastMonsters.Add((Monster.MnType)Enum.Parse(typeof(Monster.MnType), parts[1]));
                lastMonsters.Add((Monster.MnType)Enum.Parse(typeof(Monster.MnType), parts[2]));
            }
        }

        private void OnStartRaidButtonClicked()
        {
            StartRaid();
        }

        private void StartRaid()
        {
            if (isSlotsActive)
                return;

            // All four buttons are disabled together, so a second tap cannot start another session
            // while the screen changes.
            startRaidButton.interactable = altBackButton.interactable = spinButton.interactable = backButton.interactable = false;

            Location location = Singleton<Locations>.Instance.GetAll().First(l => l.Id == lastLocation);
            
            var wholeMonsters = new System.Collections.Generic.List<Pair<float, Monster>>();
            // Saved entries of MnType.None get a fresh weighted draw at start time; every monster
            // is paired with the value 100.
            for (int n = 0; n < lastMonsters.Count; ++n)
            {
                if (lastMonsters[n] == Monster.MnType.None)
                {
                    var randomMonster = Singleton<Monsters>.Instance.GetRandomUnlockedMonsterTypeConsideringWeight(PlayerProgressManager.Instance.CurrentRaidId);
                    wholeMonsters.Add(new Pair<float, Monster>(100, Singleton<Monsters>.Instance.GetAll().First(m => m.Type == randomMonster)));
                }
                else
                {
                    wholeMonsters.Add(new Pair<float, Monster>(100, Singleton<Monsters>.Instance.GetAll().First(m => m.Type == lastMonsters[n])));
                }
            }

            var data = new RaidData(location, currentMerc, wholeMonsters, bosses);
            GameManager.Instance.InitSession(data);

            AndroidInputManager.Clear();
            var screen = screenManager.ActivateScreen<WorldMapScreen>() as WorldMapScreen;
            // The sprite key is the mercenary type in lower case plus its sprite index: a type
            // named Scout with index 2 gives "unit_scout2".
            screen.Init(WorldMapScreen.WorkMode.StartRaid, "unit_" + currentMerc.Type.ToString().ToLower() + currentMerc.spriteIndex);


            // Clears and saves the roll and the spin counter, so the next opening starts a fresh
            // roll at the first cost entry.
            lastLocation = 0;
            currentSpin = 0;
            lastMonsters.Clear();
            Save();
            menuManager.CloseMenu<RaidMenu>();
        }

        /// <summary>
        /// Cycles mapEvent through special1 to special4. The first call picks special4, and later
        /// calls step forward and wrap from special4 back to special1, which depends on those
        /// members being consecutive. It then opens MapEventMenu with the chosen event.
        /// </summary>
        public void rotateSpecialEvent()
        {
            if (mapEvent == null)
                mapEvent = MapEvent.special4;
            else
            {
                ++mapEvent;
                if (mapEvent > MapEvent.special4) mapEvent = MapEvent.special1;
            }

            specialEventBlock.GetComponentInChildren<Text>().text = "event generated";

            var menu = menuManager.OpenMenu<MapEventMenu>() as MapEventMenu;
            menu.SetEvent((MapEvent)mapEvent);
        }
    }
}
