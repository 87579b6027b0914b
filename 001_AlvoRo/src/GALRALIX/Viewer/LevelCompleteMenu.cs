/*
 * Shows the end-of-level reward screen and grants the reward when the player continues. Enabling
 * the object plays a sound and starts ProcessShowMenu, which animates a spinning shine and the
 * title, rolls the reward item and spins the slot to it; the continue controls appear only after
 * that. Continue or Escape runs ProcessHideMenu, which fades an overlay in, reports the completed
 * level, adds a gold box or credits, handles ads, fades back, resets the visuals and deactivates
 * the menu. SetGoldboxChance should be called before enabling so the roll uses the current chance.
 */
using DG.Tweening;
using GALRALIX.Model;
using GALRALIX.Services;
using GALRALIX.UI;
using GALRALIX.Utils;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GALRALIX.Viewer
{
    public class LevelCompleteMenu : MonoBehaviour
    {

        [SerializeField]
        private Button continueButton;
        [SerializeField]
        private Image nextLevelFade;
        [SerializeField]
        private GameObject content;
        [SerializeField]
        private Image shine;
        [SerializeField]
        private Image title;
        [SerializeField]
        private LevelCompleteSlot spinSlot;
        [SerializeField]
        private GameObject buttonGroup;
        [SerializeField]
        private AdsManager adsManager;
        [SerializeField]
        private RateGameMenu rateGameMenu;

        /// <summary>
        /// Percent threshold for the gold box roll; the roll of 0..99 must be at or below it for a
        /// gold box.
        /// </summary>
        private int goldboxChance;
        private IngameItem.ItType finalItem;

        private Tweener shineTweener;
        /// <summary>
        /// Set while ProcessHideMenu runs so a second continue request is ignored; cleared on each
        /// enable.
        /// </summary>
        private bool isHiding;

        public void SetGoldboxChance(int goldbox)
        {
            this.goldboxChance = goldbox;
        }

        private void Start()
        {
            // Bound once in Start, while OnEnable reruns the show sequence on every activation.
            continueButton.onClick.AddListener(OnContinueButtonClicked);
        }

        private void OnEnable()
        {
            isHiding = false;
            SoundManager.Instance.LevelComplete();
            StartCoroutine(ProcessShowMenu());
        }

        private void OnContinueButtonClicked()
        {
            StartCoroutine(ProcessHideMenu());
        }

        private void Update()
        {
            // Escape only counts once the button group is visible, so the reward cannot be claimed
            // before the slot has stopped.
            if (Input.GetKeyDown(KeyCode.Escape) && buttonGroup.gameObject.activeSelf)
            {
                StartCoroutine(ProcessHideMenu());
            }
        }

        private IEnumerator ProcessShowMenu()
        {
            // Persisted count of forced gold boxes, 3 if never stored; while above zero the roll
            // below always yields a gold box.
            int tutorialGoldboxes = PlayerPrefs.GetInt("Tutorial.data1", 3);
            spinSlot.gameObject.SetActive(false);
            buttonGroup.gameObject.SetActive(false);
            shine.color = new Color(1, 1, 1, 0);
            shine.DOFade(1f, 0.9f);
            shine.transform.localRotation = new Quaternion(0, 0, 0, 0);
            // Loops forever; OnKill clears the field so ProcessHideMenu can tell whether a live
            // tween is left to kill.
            shineTweener = shine.transform.DOLocalRotate(new Vector3(0, 0, 180), 3.8f, RotateMode.Fast).SetEase(Ease.Linear).SetLoops(-1).OnKill(delegate { this.shineTweener = null; });
            title.transform.localScale = new Vector3(0, 0, 1);
            Tweener titleShow = title.transform.DOScale(new Vector3(1, 1, 1), 0.25f);
            yield return titleShow.WaitForCompletion();
            spinSlot.gameObject.SetActive(true);
            finalItem = IngameItem.ItType.Goldbox;
            // Range(0, 100) gives 0..99; with goldboxChance 30, rolls 31..99 (69 of 100) turn into
            // another item, so a gold box comes out about 31% of the time.
            if (UnityEngine.Random.Range(0, 100) > goldboxChance && tutorialGoldboxes <= 0)
            {
                // Range(1, 100) gives 1..99; 71..99 is 29 of 99 values, so Bomb is picked about
                // 29% of the time and Repair otherwise.
                finalItem = UnityEngine.Random.Range(1, 100) > 70 ? IngameItem.ItType.Bomb : IngameItem.ItType.Repair;
            }
            tutorialGoldboxes--;
            // Clamped at 0: a stored 3 forces gold boxes on the next three completions, then stays
            // 0.
            PlayerPrefs.SetInt("Tutorial.data1", tutorialGoldboxes < 0 ? 0 : tutorialGoldboxes);
            StartCoroutine(spinSlot.ProcessRotateIcons(1f, finalItem));
            SoundManager.Instance.SlotRotate(1f);
            yield return new WaitForSeconds(1f);
            SoundManager.Instance.SlotSelected();
            buttonGroup.gameObject.SetActive(true);
        }

        private IEnumerator ProcessHideMenu()
        {
            // Guards against both the button and Escape starting the hide sequence.
            if (isHiding)
            {
                yield break;
            }
            isHiding = true;
            nextLevelFade.gameObject.SetActive(true);
            nextLevelFade.color = new Color(1, 1, 1, 0);
            Tweener fadeTween = nextLevelFade.DOFade(1f, 0.35f);
            yield return fadeTween.WaitForCompletion();
            // Called only once the overlay is fully opaque, so the level change happens out of
            // sight.
            Game.Instance.LevelComplete();
            content.gameObject.SetActive(false);
            if (finalItem == IngameItem.ItType.Goldbox)
            {
                GlobalInventory.Instance.GoldBoxes++;
            }
            else
            {
                // First throws if no item of the rolled type exists in the catalogue.
                IngameItem item = Items.Instance.GetAll().First(i => i.Type == finalItem);
                Credits.Instance.Value += item.GetMoneyValue();
            }
            fadeTween = nextLevelFade.DOFade(0f, 0.35f);
            // The fade-out tween is already running while the ad is shown or the raid counter is
            // increased.
            if (adsManager.NeedShowAds())
            {
                adsManager.ShowAds();
            }
            else
            {
                adsManager.IncreaseRaidCount();
            }
            yield return fadeTween.WaitForCompletion();
            nextLevelFade.gameObject.SetActive(false);
            nextLevelFade.color = new Color(1, 1, 1, 0);
            // Content and overlay are restored before deactivation so the next OnEnable starts
            // from the same state.
            content.gameObject.SetActive(true);
            if (shineTweener != null)
            {
                shineTweener.Kill();
            }
            gameObject.SetActive(false);
            if (adsManager.NeedShowRateMenu())
            {
                rateGameMenu.gameObject.SetActive(true);
            }
        }

    }
}
