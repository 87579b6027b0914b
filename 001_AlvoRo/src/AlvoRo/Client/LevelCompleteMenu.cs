/*
 * Level-complete screen run as a two-step flow tracked by MenuState. Start shows the stats (fade,
 * rotating shine, title, stat panels, continue button, optional ad) and records quest and
 * achievement progress. The first continue, or Escape, switches to a three-slot reward spin.
 * Clicking a slot reveals the reward. The next continue grants it, ends the session, opens the
 * world map in MoveToNext mode and closes the menu. IsAnimationActive from the base class and each
 * slot's own flag gate input between steps.
 */
using AlvoRo.BusinessLogic;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using Inputs = UnityEngine.Input;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace AlvoRo.Client
{
    public class LevelCompleteMenu : CommonEndRaidMenu
    {
        /// <summary>
        /// ShowStats is the first step. ShowReward is entered once the reward slots are revealed,
        /// and it makes the next continue close the menu.
        /// </summary>
        private enum MenuState
        {
            ShowStats,
            ShowReward
        }

        [SerializeField]
        private Button continueButton;

        [SerializeField]
        private GameObject content;

        [SerializeField]
        private Image shine;

        [SerializeField]
        private Image title;

        [SerializeField]
        private Text spinCaption;

        [SerializeField]
        private GameObject rewardSlotsGroup;

        [SerializeField]
        private List<LevelCompleteSlot> rewardSlots;

        [SerializeField]
        private RaidStatsGroup raidStatsGroup;

        [SerializeField]
        private Sprite nextLevelSprite;

        [SerializeField]
        private Sprite startMenuSprite;

        private AdsManager adsManager;

        private ScreenManager screenManager;

        private MenuState currentState;

        /// <summary>
        /// Percentage threshold for the gold box roll. It is set through SetGoldboxChance and stays
        /// 0 if never set.
        /// </summary>
        private int goldboxChance;

        /// <summary>
        /// Reward granted on close, chosen when a slot is clicked.
        /// </summary>
        private IngameItem.ItType finalItem;

        /// <summary>
        /// Items rolled for the slots in the current spin, cleared at the start of each spin.
        /// </summary>
        private List<IngameItem.ItType> generatedItems;

        /// <summary>
        /// Handle to the endless shine spin. OnKill clears it, so the close step only kills a live
        /// tween.
        /// </summary>
        private Tweener shineTweener;

        public void SetGoldboxChance(int goldbox)
        {
            goldboxChance = goldbox;
        }

        private void Start()
        {
            adsManager = blackboard.GetObject<AdsManager>();
            screenManager = blackboard.GetObject<ScreenManager>();
            generatedItems = new List<IngameItem.ItType>();
            continueButton.onClick.AddListener(OnContinueButtonClicked);
            foreach (LevelCompleteSlot rewardSlot in rewardSlots)
            {
                rewardSlot.OnSlotClicked += OnRewardSlotClicked;
            }
            SoundManager.Instance.LevelComplete();
            currentState = MenuState.ShowStats;
            StartCoroutine(ProcessShowMenu());
            // The sector-pass quest event and the raid achievement are recorded once, as soon as
            // the menu starts.
            Singleton<Quests>.Instance.RegisterEvent(Quest.QtType.PassSector, 1);
            Singleton<AchievManager>.Instance.RegisterRaidComplete();
        }

        private void OnContinueButtonClicked()
        {
            if (IsAnimationActive)
            {
                return;
            }
            if (currentState == MenuState.ShowStats)
            {
                StartCoroutine(ProcessShowRewards());
            }
            else
            {
                StartCoroutine(ProcessHideMenu());
            }
        }

        private void Update()
        {
            // Escape only advances from the stats step; during the reward step it does nothing, so
            // a reward has to be picked by clicking.
            if (Inputs.GetKeyDown(KeyCode.Escape) && currentState == MenuState.ShowStats && !IsAnimationActive)
            {
                StartCoroutine(ProcessShowRewards());
            }
        }

        private IEnumerator ProcessShowMenu()
        {
            IsAnimationActive = true;
            title.transform.localScale = new Vector3(0f, 0f, 1f);
            HideContinueButton();
            raidStatsGroup.Init();
            rewardSlotsGroup.gameObject.SetActive(false);
            yield return ProcessShowFade(startMenuSprite);
            shine.color = new Color(1f, 1f, 1f, 0f);
            shine.DOFade(1f, 0.9f);
            shine.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
            // SetLoops(-1) with linear ease repeats forever, so the shine turns a steady half
            // circle every 3.8 seconds until it is killed on close.
            shineTweener = shine.transform.DOLocalRotate(new Vector3(0f, 0f, 180f), 3.8f).SetEase(Ease.Linear).SetLoops(-1).OnKill(() =>
            {
                shineTweener = null;
                return;
            });
            yield return ProcessHideFade();
            Tweener titleShow = title.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f);
            yield return titleShow.WaitForCompletion();
            yield return StartCoroutine(raidStatsGroup.ShowPanels(GameManager.Instance.GetRaidData()));
            yield return ProcessShowContinueButton();
            if (adsManager.NeedShowAds())
            {
                adsManager.ShowAds();
            }
            IsAnimationActive = false;
        }

        private IEnumerator ProcessShowRewards()
        {
            IsAnimationActive = true;
            yield return ProcessShowFade(startMenuSprite);
            HideContinueButton();
            raidStatsGroup.Init();
            // The stat panels are reset before the slots appear, and the caption starts
            // transparent until the spin ends.
            rewardSlotsGroup.gameObject.SetActive(true);
            spinCaption.color = new Color(1f, 1f, 1f, 0f);
            currentState = MenuState.ShowReward;
            ProcessHideFade();
            yield return StartCoroutine(ProcessAnimateReward());
            IsAnimationActive = false;
        }

        private IEnumerator ProcessAnimateReward()
        {
            // Reads a one-time tutorial flag (default 1) and clears it, so the very first spin
            // gives a gold box in every slot and later spins roll per slot.
            int tutorialGoldboxes = PlayerPrefs.GetInt("Tutorial.data1", 1);
            PlayerPrefs.SetInt("Tutorial.data1", 0);
            generatedItems.Clear();
            foreach (LevelCompleteSlot slot in rewardSlots)
            {
                slot.IsAnimationActive = true;
            }
            for (int i = 0; i < rewardSlots.Count; i++)
            {
                IngameItem.ItType slotItem = IngameItem.ItType.Goldbox;
                // Range(0, 100) returns 0 to 99. With goldboxChance 30, the values 31 to 99 (69 of
                // 100) give a random item and 0 to 30 keep the gold box, a 31% gold box chance.
                if (UnityEngine.Random.Range(0, 100) > goldboxChance && tutorialGoldboxes <= 0)
                {
                    slotItem = Singleton<Items>.Instance.GetRandomItem(false).Type;
                }
                generatedItems.Add(slotItem);
                // Slot i spins for (i + 1) * 0.6 s, so three slots stop at 0.6, 1.2 and 1.8 s,
                // matching the 1.8 s rotate sound and the three 0.6 s ticks below.
                StartCoroutine(rewardSlots[i].ProcessRotateIcons((i + 1) * 0.6f, slotItem));
            }
            SoundManager.Instance.SlotRotate(1.8f);
            for (int tickCount = 0; tickCount < 3; tickCount++)
            {
                SoundManager.Instance.SlotSelected();
                yield return new WaitForSeconds(0.6f);
            }
            foreach (LevelCompleteSlot slot2 in rewardSlots)
            {
                yield return StartCoroutine(slot2.ProcessRollSlot());
            }
            // Indexes 0 and 2 are the outer slots, so at least three slots are expected. They
            // slide to the centre and back out to -38 and 38 as a bump.
            Tweener leftSlotTweener = rewardSlots[0].transform.DOLocalMoveX(0f, 0.15f);
            Tweener rightSlotTweener = rewardSlots[2].transform.DOLocalMoveX(0f, 0.15f);
            yield return leftSlotTweener.WaitForCompletion();
            yield return rightSlotTweener.WaitForCompletion();
            yield return new WaitForSeconds(0.1f);
            leftSlotTweener = rewardSlots[0].transform.DOLocalMoveX(-38f, 0.15f);
            rightSlotTweener = rewardSlots[2].transform.DOLocalMoveX(38f, 0.15f);
            yield return leftSlotTweener.WaitForCompletion();
            yield return rightSlotTweener.WaitForCompletion();
            Tweener fadeTweener = spinCaption.DOFade(1f, 0.1f);
            yield return fadeTweener.WaitForCompletion();
            // Slot flags are cleared only after the caption has faded in, which ends the spin.
            foreach (LevelCompleteSlot slot3 in rewardSlots)
            {
                slot3.IsAnimationActive = false;
            }
        }

        private void OnRewardSlotClicked(LevelCompleteSlot clickedSlot)
        {
            StartCoroutine(ProcessShowSelectedReward(clickedSlot));
        }

        private IEnumerator ProcessShowSelectedReward(LevelCompleteSlot clickedSlot)
        {
            IsAnimationActive = true;
            // Range with int bounds excludes the upper one, so the reward is drawn evenly from all
            // generated items, whichever slot was clicked.
            finalItem = generatedItems[UnityEngine.Random.Range(0, generatedItems.Count)];
            foreach (LevelCompleteSlot slot in rewardSlots)
            {
                slot.IsAnimationActive = true;
            }
            foreach (LevelCompleteSlot slot2 in rewardSlots)
            {
                if (slot2 != clickedSlot)
                {
                    // Every other slot is hidden and all slots are flagged busy, leaving the
                    // clicked one to show the chosen item.
                    slot2.HideSlot();
                }
            }
            yield return StartCoroutine(clickedSlot.ProcessSelectReward(finalItem));
            yield return ProcessShowContinueButton();
            IsAnimationActive = false;
        }

        private IEnumerator ProcessHideMenu()
        {
            IsAnimationActive = true;
            yield return ProcessShowFade(nextLevelSprite);
            RaidData raidData = GameManager.Instance.GetRaidData();
            // The mercenary key is built before EndSession; for example, a type named Scout at
            // level 2 gives "unit_scout2". The key is passed to the world map.
            string curMerc = "unit_" + raidData.CurrentMerc.Type.ToString().ToLower() + raidData.CurrentMerc.Level;
            GameManager.Instance.EndSession();
            content.gameObject.SetActive(false);
            if (finalItem == IngameItem.ItType.Goldbox)
            {
                Singleton<GlobalInventory>.Instance.GoldBoxes++;
            }
            else
            {
                // First throws if no item has the chosen type. Items of kinds other than Credits
                // or Ammo grant nothing here.
                IngameItem item = Singleton<Items>.Instance.GetAll().First((IngameItem i) => i.Type == finalItem);
                IngameItem.ItKind itemKind = IngameItem.GetItemKind(item.Type);
                if (itemKind == IngameItem.ItKind.Credits)
                {
                    Singleton<Credits>.Instance.Value += Singleton<Items>.Instance.GetMoneyValue(item.Type);
                }
                if (itemKind == IngameItem.ItKind.Ammo)
                {
                    Singleton<GlobalInventory>.Instance.AddAmmo(item.GetAmmoType(), Singleton<Items>.Instance.GetAmmoValue(item.Type));
                }
            }
            adsManager.IncreaseRaidCount();
            if (shineTweener != null)
            {
                shineTweener.Kill();
            }
            // The world map is activated in MoveToNext mode before this menu closes itself.
            WorldMapScreen worldMapScreen = screenManager.ActivateScreen<WorldMapScreen>() as WorldMapScreen;
            worldMapScreen.Init(WorldMapScreen.WorkMode.MoveToNext, curMerc);
            menuManager.CloseMenu<LevelCompleteMenu>();
            IsAnimationActive = false;
        }
    }
}
