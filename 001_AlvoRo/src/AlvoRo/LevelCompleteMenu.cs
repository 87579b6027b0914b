/*
 * Runs the end-of-level screen in two stages that the continue button drives: first a stats view,
 * then a roll of the reward slots in which the player clicks one slot to claim a prize. Start
 * begins ProcessShowMenu and records quest, achievement, analytics and raid-counter progress.
 * OnContinueButtonClicked then moves from ShowStats to ProcessShowRewards, and from ShowReward to
 * ProcessHideMenu. A slot click runs ProcessShowSelectedReward, which fixes finalItem and the
 * target point that ProcessHideMenu later uses to grant the reward. IsAnimationActive stays true
 * through each coroutine so that clicks are ignored mid-animation.
 */
using AlvoRo.Analytics;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class LevelCompleteMenu : CommonEndRaidMenu
    {
        [SerializeField] private Button continueButton;
        [SerializeField] private GameObject content;
        [SerializeField] private Image shine;
        [SerializeField] private Image title;
        [SerializeField] private SpriteHolder titleSpHolder;
        [SerializeField] private Text spinCaption;
        [SerializeField] private GameObject rewardSlotsGroup;
        [SerializeField] private List<LevelCompleteSlot> rewardSlots;
        [SerializeField] private RaidStatsGroup raidStatsGroup;
        [SerializeField] private Sprite nextLevelSprite;
        [SerializeField] private Sprite startMenuSprite;
        [SerializeField] private int analyticsTutorialLevel;
        [SerializeField] private RectTransform X2;

        private AdsManager adsManager;
        private ScreenManager screenManager;
        private MenuState currentState;
        /// <summary>
        /// Percent threshold for a gold box in each generated slot, set through SetGoldboxChance;
        /// if it is left at zero, only a roll of 0 gives a gold box.
        /// </summary>
        private int goldboxChance;
        /// <summary>
        /// Reward chosen in ProcessShowSelectedReward and granted by ProcessHideMenu.
        /// </summary>
        private IngameItem.ItType finalItem;
        /// <summary>
        /// One item per reward slot, in slot order, refilled on each ProcessAnimateReward run;
        /// ProcessShowSelectedReward draws finalItem from it.
        /// </summary>
        private List<IngameItem.ItType> generatedItems;
        /// <summary>
        /// Handle to the endless shine rotation; its OnKill callback resets it to null, so
        /// ProcessHideMenu kills it only while it is still alive.
        /// </summary>
        private Tweener shineTweener;
        private RaidData raidData;
        /// <summary>
        /// Point derived from the clicked slot, passed as the second point to the flying-object
        /// spawns in ProcessHideMenu.
        /// </summary>
        private float finalX, finalY;

        /// <summary>
        /// True only on the first reward roll while the PlayerPrefs flag is unset; it forces a gold
        /// box.
        /// </summary>
        private bool tutorialGoldboxes;

        /// <summary>
        /// Slot the player picked; ProcessHideMenu converts its world position into the start point
        /// of the flying reward.
        /// </summary>
        private LevelCompleteSlot clickedSlot;

        /// <summary>
        /// ShowStats lasts until ProcessShowRewards starts; ShowReward then turns the next continue
        /// click into closing the menu.
        /// </summary>
        private enum MenuState { ShowStats, ShowReward }

        public void SetGoldboxChance(int goldbox)
        {
            goldboxChance = goldbox;
        }

        /// <summary>
        /// raidData is loaded before SendAnalytics passes it on. Money bars and the arsenal button
        /// are hidden here, and the reward handling brings them back as needed.
        /// </summary>
        private void Start()
        {
            SharedPanel.Instance.setVisibleForMoneyBars(false, true, 0);
            SharedPanel.Instance.setVisibleForArsenalButton(false, true, 0, 0.05f);

            // Title sprite is picked by language: "level_complete_" plus the lower-cased current
            // language name.
            title.sprite = titleSpHolder.GetSprite("level_complete_" + Localization.LocalizationManager.Instance.CurrentLang.ToString().ToLower());

            raidData = GameManager.Instance.GetRaidData();
            adsManager = blackboard.GetObject<AdsManager>();
            screenManager = blackboard.GetObject<ScreenManager>();

            generatedItems = new List<IngameItem.ItType>();

            foreach (var slot in rewardSlots)
                slot.OnSlotClicked += OnRewardSlotClicked;

            SoundManager.Instance.LevelComplete();

            currentState = MenuState.ShowStats;
            StartCoroutine(ProcessShowMenu());
            Singleton<Quests>.Instance.RegisterEvent(Quest.QtType.PassSector, 1);

            Singleton<Achievements.AchievManager>.Instance.RegisterRaidComplete();

            SendAnalytics();

            // Advanced once per completed level; MainMenu checks it against 10 before offering the
            // rate dialog.
            Singleton<PlayerProgress.PlayerProgressManager>.Instance.CurrentRaidId++;

            X2.gameObject.SetActive(false);

            // Achievement sync is deferred 3 seconds after the screen opens.
            DOVirtual.DelayedCall(3, () =>
            {
                Singleton<Achievements.AchievManager>.Instance.SyncAchievs();
            });
        }



        /// <summary>
        /// Ignored while an animation runs. Otherwise the first accepted click opens the reward
        /// stage, and any click once currentState is ShowReward closes the menu.
        /// </summary>
        public void OnContinueButtonClicked()
        {
            if (IsAnimationActive)
                return;

            if (currentState == MenuState.ShowStats)
                StartCoroutine(ProcessShowRewards());
            else
                StartCoroutine(ProcessHideMenu());
        }

        private IEnumerator ProcessShowMenu()
        {
            IsAnimationActive = true;

            // Title starts at zero scale and grows to full size in 0.25 s after the fade clears.
            title.transform.localScale = new Vector3(0, 0, 1);

            HideContinueButton();

            raidStatsGroup.Init();
            rewardSlotsGroup.gameObject.SetActive(false);

            yield return ProcessShowFade(startMenuSprite);

            shine.color = new Color(1, 1, 1, 0);
            // Shine fades in over 0.9 s and turns 180 degrees every 3.8 s with linear easing,
            // looping until ProcessHideMenu kills it.
            shine.DOFade(1, 0.9f).SetTarget(gameObject);
            shine.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
            shineTweener = shine.transform.DOLocalRotate(new Vector3(0, 0, 180), 3.8f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1).SetTarget(gameObject).OnKill(() => { shineTweener = null; });

            shine.gameObject.SetActive(false);
            yield return ProcessHideFade();

            Tweener titleShow = title.transform.DOScale(new Vector3(1, 1, 1), 0.25f).SetTarget(gameObject);

            yield return titleShow.WaitForCompletion();

            // Not awaited: the continue button appears one second later, and IsAnimationActive is
            // cleared now, so the button is usable while the stats panels are still animating.
            StartCoroutine(ShowOkButton());

            IsAnimationActive = false;

            yield return StartCoroutine(raidStatsGroup.ShowPanels(raidData));
        }

        private IEnumerator ShowOkButton()
        {
            yield return new WaitForSeconds(1);
            StartCoroutine(ProcessShowContinueButton());
        }

        /// <summary>
        /// Under cover of the fade, stats are reset, the slot group is shown and the spin caption
        /// is made transparent; the state switches to ShowReward before the roll.
        /// </summary>
        private IEnumerator ProcessShowRewards()
        {
            IsAnimationActive = true;

            yield return ProcessShowFade(startMenuSprite);

            HideContinueButton();
            raidStatsGroup.Init();
            rewardSlotsGroup.gameObject.SetActive(true);

            spinCaption.color = new Color(1, 1, 1, 0);

            currentState = MenuState.ShowReward;

            ProcessHideFade();

            yield return StartCoroutine(ProcessAnimateReward());

            IsAnimationActive = false;
        }

        /// <summary>
        /// Rolls all reward slots, staggered so that slot i stops after (i + 1) * 0.6 s, then
        /// bounces the outer slots and fades in the caption. Indexes 0 and 2 are used directly, so
        /// the list needs at least three slots.
        /// </summary>
        private IEnumerator ProcessAnimateReward()
        {
            // The flag is set as soon as the roll begins, not when the reward is claimed.
            tutorialGoldboxes = PlayerPrefs.GetInt("LevelComplete.GoldBoxRewarded", 0) == 0;
            if (tutorialGoldboxes)
                PlayerPrefs.SetInt("LevelComplete.GoldBoxRewarded", 1);

            generatedItems.Clear();

            foreach (var slot in rewardSlots)
                slot.IsAnimationActive = true;

            for (int i = 0; i < rewardSlots.Count; i++)
            {
                // On the tutorial roll, slot 1 is always a gold box. Otherwise a roll of 0..99
                // above goldboxChance gives a random item: with goldboxChance 10, rolls 0 to 10
                // (11 of 100) give a gold box and rolls 11 to 99 give a random item.
                IngameItem.ItType resultItem = (tutorialGoldboxes && i == 1) ? IngameItem.ItType.Goldbox :
                    UnityEngine.Random.Range(0, 100) > goldboxChance ? Items.Instance.GetRandomItem().Type : IngameItem.ItType.Goldbox;
                generatedItems.Add(resultItem);
                string[] iconsToShow = null;
                StartCoroutine(rewardSlots[i].ProcessRotateIcons((i + 1) * 0.6f, resultItem, iconsToShow));
            }

            SoundManager.Instance.SlotRotate(5 * 0.36f);

            // Three selection sounds play 0.6 s apart, in step with the staggered stops at 0.6,
            // 1.2 and 1.8 s.
            for (int i = 0; i < 3; i++)
            {
                SoundManager.Instance.SlotSelected();
                yield return new WaitForSeconds(0.6f);
            }

            // Each slot's roll finishes before the next one starts.
            foreach (var slot in rewardSlots)
                yield return StartCoroutine(slot.ProcessRollSlot());

            // Outer slots slide to the centre in 0.15 s, pause 0.1 s, then move out to -38 and 38;
            // only the left tween is awaited, since both tweens have the same length.
            Tweener leftSlotTweener = rewardSlots[0].transform.DOLocalMoveX(0, 0.15f).SetTarget(gameObject);
            Tweener rightSlotTweener = rewardSlots[2].transform.DOLocalMoveX(0, 0.15f).SetTarget(gameObject);

            yield return leftSlotTweener.WaitForCompletion();

            yield return new WaitForSeconds(0.1f);

            leftSlotTweener = rewardSlots[0].transform.DOLocalMoveX(-38, 0.15f).SetTarget(gameObject);
            rightSlotTweener = rewardSlots[2].transform.DOLocalMoveX(38, 0.15f).SetTarget(gameObject);

            yield return leftSlotTweener.WaitForCompletion();

            Tweener fadeTweener = spinCaption.DOFade(1, 0.1f).SetTarget(gameObject);
            yield return fadeTweener.WaitForCompletion();

            // Slot animation flags are cleared only after the whole sequence, including the
            // caption fade.
            foreach (var slot in rewardSlots)
                slot.IsAnimationActive = false;
            
        }

        

        /// <summary>
        /// Subscribed to every slot in Start.
        /// </summary>
        private void OnRewardSlotClicked(LevelCompleteSlot clickedSlot)
        {
            StartCoroutine(ProcessShowSelectedReward(clickedSlot));
        }

        /// <summary>
        /// Locks the menu, records the slot and its target point, hides the other slots, plays the
        /// reveal of finalItem in the clicked slot and then shows the continue button.
        /// </summary>
        private IEnumerator ProcessShowSelectedReward(LevelCompleteSlot clickedSlot)
        {
            IsAnimationActive = true;

            this.clickedSlot = clickedSlot;

            // finalX adds a 16-unit offset to the slot's local x; finalY combines the slot's local
            // y with the local y of rewardSlotsGroup.
            finalX = clickedSlot.gameObject.transform.localPosition.x + 16f;
            finalY = rewardSlotsGroup.gameObject.transform.localPosition.y + clickedSlot.gameObject.transform.localPosition.y;

            #region #tutorial_skip
            if (tutorialGoldboxes)
            {
                finalItem = IngameItem.ItType.Goldbox;
            }
            else
            {
                // Drawn at random from all generated items rather than taken from the clicked
                // slot, so any rolled item can be the prize.
                finalItem = generatedItems[UnityEngine.Random.Range(0, generatedItems.Count)];
            }
            #endregion

            foreach (var slot in rewardSlots)
                slot.IsAnimationActive = true;

            foreach (var slot in rewardSlots)
            {
                if (slot != clickedSlot)
                    slot.HideSlot();
            }

            yield return StartCoroutine(clickedSlot.ProcessSelectReward(finalItem));

            yield return ProcessShowContinueButton();

            IsAnimationActive = false;

            // A gold box sets the rate-window flag that MainMenu checks. Credits bring the money
            // bars back, and ammo points the arsenal button at the weapon for that ammo type.
            if (finalItem == IngameItem.ItType.Goldbox)
            {
                Debug.Log("gold box");
                PlayerProfile.readyToShowRateWindow = true;
            }
            else
            {
                // First throws if no registered item has this type.
                IngameItem item = Items.Instance.GetAll().First(i => i.Type == finalItem);
                IngameItem.ItKind itemKind = IngameItem.GetItemKind(item.Type);

                if (itemKind == IngameItem.ItKind.Credits)
                {
                    SharedPanel.Instance.setVisibleForMoneyBars(true, true, 0);
                }
                else if (itemKind == IngameItem.ItKind.Ammo)
                {
                    Weapon.WpType weaponType = getWpTypeFromAmmoType(item.GetAmmoType());
                    Weapon weapon = WeaponsNew.Instance.GetAll().First(w => w.Type == weaponType);
                    ArsenalButton.Instance.Init(weapon);
                }
            }
        }

        /// <summary>
        /// Grants finalItem, then fades to the next-level sprite, ends the session and hands over
        /// to the world map in CompleteRaid mode before closing this menu.
        /// </summary>
        private IEnumerator ProcessHideMenu()
        {
            IsAnimationActive = true;

            if (finalItem == IngameItem.ItType.Goldbox)
            {
                // Gold boxes go straight into the inventory with no flying animation.
                Singleton<GlobalInventory>.Instance.GoldBoxes += 1;
            }
            else
            {
                continueButton.interactable = false;
                foreach (Image img in continueButton.GetComponentsInChildren<Image>())
                {
                    img.DOFade(0f, 0.25f).SetTarget(gameObject);
                }

                Canvas canvas = SharedPanel.Canvas;
                Vector2 startV = Vector2.zero;

                // The slot's world position is taken to screen space through the canvas camera,
                // then into the canvas rect's local space to give startV.
                Vector2 screenV = canvas.worldCamera.WorldToScreenPoint(clickedSlot.transform.position);
                RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.GetComponent<RectTransform>(), screenV, canvas.worldCamera, out startV);

                IngameItem item = Items.Instance.GetAll().First(i => i.Type == finalItem);
                IngameItem.ItKind itemKind = IngameItem.GetItemKind(item.Type);

                // Credits and DNA both show the money bars, then add their value and spawn flying
                // pickups from startV, followed by a one-second wait.
                if (itemKind == IngameItem.ItKind.Credits || itemKind == IngameItem.ItKind.Dna)
                {
                    SharedPanel.Instance.setVisibleForMoneyBars(true, true, 0);
                    if (itemKind == IngameItem.ItKind.Credits)
                    {
                        Singleton<Credits>.Instance.Value += Singleton<Items>.Instance.GetMoneyValue(item.Type);
                        FlyingObjsManager.Instance.SpawnCredits(startV, new Vector2(finalX, finalY));
                    }
                    else
                    {
                        int dnaToGet = Singleton<Items>.Instance.GetDnaValue(item.Type);

                        Singleton<DNAs>.Instance.setValue(Singleton<DNAs>.Instance.Value + dnaToGet, 0.35f);

                        FlyingObjsManager.Instance.SpawnDna(startV, new Vector2(finalX, finalY), dnaToGet);
                    }

                    yield return new WaitForSeconds(1.0f);
                }
                // Ammo is added to the global inventory, the arsenal button gets the new total and
                // the amount gained, and ammo pickups fly from startV.
                if (itemKind == IngameItem.ItKind.Ammo)
                {
                    Singleton<GlobalInventory>.Instance.AddAmmo(item.GetAmmoType(), Items.Instance.GetAmmoValue(item.Type));
                    ArsenalButton.Instance.OnAmmoCntChanged(Singleton<GlobalInventory>.Instance.GetAmmo(item.GetAmmoType()), Items.Instance.GetAmmoValue(item.Type));

                    FlyingObjsManager.Instance.SpawnAmmos(Items.Instance.GetAmmoValue(item.Type), startV, new Vector2(finalX, finalY), item.GetAmmoType());
                    SharedPanel.Instance.setVisibleForArsenalButton(true, true, 0, 0.05f);

                    yield return new WaitForSeconds(1.0f);
                }

            }

            // An ad is shown only when ads are allowed and the raid's Bosses is not null.
            if (adsManager.CanShowAds())
            {
                if (raidData.Bosses != null)
                    adsManager.ShowAds(2);
            }

            yield return ProcessShowFade(nextLevelSprite);

            // Key is built as "unit_" plus the lower-cased merc type and its spriteIndex, read
            // before EndSession and handed to the world map.
            var curMerc = "unit_" + raidData.CurrentMerc.Type.ToString().ToLower() + raidData.CurrentMerc.spriteIndex;

            GameManager.Instance.EndSession();
            content.gameObject.SetActive(false);

            adsManager.IncreaseRaidCount();
    
            // The shine loop never ends on its own, so it is killed here.
            if (shineTweener != null)
                shineTweener.Kill();

            
            var ws = screenManager.ActivateScreen<WorldMapScreen>() as WorldMapScreen;
            ws.Init(WorldMapScreen.WorkMode.CompleteRaid, curMerc);

            menuManager.CloseMenu(this.GetType());
            IsAnimationActive = false;
        }

        private void SendAnalytics()
        {
            AnalyticsManager.Instance.LevelEndEvent(true, raidData);
        }

        /// <summary>
        /// Maps an ammo type to the weapon the arsenal button should show; any unlisted type falls
        /// back to ScoutAxe.
        /// </summary>
        private Weapon.WpType getWpTypeFromAmmoType(IngameItem.AmmoType ammoType)
        {
            switch (ammoType)
            {
                case IngameItem.AmmoType.Melee:
                    return Weapon.WpType.ScoutAxe;
                case IngameItem.AmmoType.Fuel:
                    return Weapon.WpType.Chainsaw1;
                case IngameItem.AmmoType.PistolAmmo:
                    return Weapon.WpType.Pistol1;
                case IngameItem.AmmoType.Shrapnel:
                    return Weapon.WpType.Shotgun1;
                case IngameItem.AmmoType.ChaingunAmmo:
                    return Weapon.WpType.Chaingun1;
                case IngameItem.AmmoType.Rocket:
                    return Weapon.WpType.RocketLauncher1;
                case IngameItem.AmmoType.Plasma:
                    return Weapon.WpType.Bfg1;
                default:
                    return Weapon.WpType.ScoutAxe;
            }
        }
    }
}
