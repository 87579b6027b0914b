/*
 * Runs a screen where the player drags a gold box upward to open it, sees a set of face-down
 * cards, and then gets the box back for the next one. Start wires up the drag events, the buttons
 * and the inventory event. OnDragGoldboxEnded either snaps the box back or starts
 * ProcessOpenGoldbox. That coroutine spends one box, draws one card per ReversedCard slot through
 * GetRandomCard, and waits in checkAllOpened until every slot is hidden. The canMoveGoldbox flag
 * and dragGoldbox.IsEnabled are shared gates: LockOpenGoldBox clears them and UnlockOpenGoldBox
 * sets them, so drags and the Android back action are ignored while an opening runs. GetRandomCard
 * is static, and besides building a card it grants the reward by unlocking content or adding to
 * the inventory.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
	public class OpenGoldboxMenu : CommonMenu
	{
        [SerializeField]
        Button backButton;

        [SerializeField]
        Button altBackButton;

        [SerializeField]
        Button getGoldboxesButton;

        [SerializeField]
        DragGoldbox dragGoldbox;
        [SerializeField]
        Image activeGoldbox;
        [SerializeField]
        Image shine;
        [SerializeField]
        Image whitefade;
        [SerializeField]
        Image activeGoldboxFade;

        [SerializeField]
        RectTransform goldBoxStoragle;

        [SerializeField]
        Text openGoldboxTip;

        [SerializeField]
        Text getGoldboxCaption;

        [SerializeField]
        Text goldboxesCount;

        [SerializeField]
        List<ReversedCard> reversedCards;

        [SerializeField]
        List<Image> arrows;

        [SerializeField]
        ObjectPool cardObjectPool;

        /// <summary>
        /// Anchored x/y of the box captured in Start, with z replaced by the box's world z; it
        /// restores the box after a drag or an opening and pins z while dragging.
        /// </summary>
        Vector3 defaultGoldboxPosition;

        /// <summary>
        /// Gate read by drag, drag end and Android back; false while the box springs back, while an
        /// opening runs, or when no boxes remain.
        /// </summary>
        bool canMoveGoldbox = true;

        void Start()
        {
            SharedPanel.Instance.setVisibleForMoneyBars(false, true, 0, false);
            SharedPanel.Instance.setVisibleForArsenalButton(false, true, 0, 0.05f, true);
           
            // The world z is kept because OnDragGoldbox moves the box with DOMove in world space,
            // so the dragged box stays on its original plane.
            defaultGoldboxPosition = activeGoldbox.rectTransform.anchoredPosition;
            defaultGoldboxPosition.z = activeGoldbox.transform.position.z;

            // The text typed in the editor serves as the localization key, and the localized
            // string's {0} placeholder becomes a line break.
            openGoldboxTip.text= string.Format(Singleton<LocalizationManager>.Instance.Get(openGoldboxTip.text), System.Environment.NewLine);
            getGoldboxCaption.text= string.Format(Singleton<LocalizationManager>.Instance.Get(getGoldboxCaption.text), System.Environment.NewLine);

            dragGoldbox.OnDrag += OnDragGoldbox;
            dragGoldbox.OnDragEnded += OnDragGoldboxEnded;

            getGoldboxesButton.onClick.AddListener(OnGetGoldboxesButtonClicked);

            backButton.onClick.AddListener(OnBackButtonClicked);

            altBackButton.onClick.AddListener(OnBackButtonClicked);

            // Fills the counter once now; later updates arrive through the event subscribed below.
            OnGoldBoxesChanged(GlobalInventory.Instance.GoldBoxes);

            // With zero boxes the box and arrows are hidden right away.
            refreshGoldboxes();

            GlobalInventory.Instance.OnGoldBoxesChanged += OnGoldBoxesChanged;

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Unsubscribes so the inventory no longer calls into this destroyed menu.
            GlobalInventory.Instance.OnGoldBoxesChanged -= OnGoldBoxesChanged;
        }

        /// <summary>
        /// Only ever locks; unlocking happens in UnlockOpenGoldBox at the end of an opening.
        /// SetTarget ties the delayed call to this gameObject, so killing tweens by that target
        /// also cancels it.
        /// </summary>
        private void refreshGoldboxes(float delay = 0)
        {

            if (GlobalInventory.Instance.GoldBoxes <= 0)
            {
                DOVirtual.DelayedCall(delay, LockOpenGoldBox).SetTarget(gameObject);
            }
        }


        private void OnGoldBoxesChanged(int actualCount)
        {

            // Negative counts are shown as "0".
            if (actualCount <= 0)
            {
                goldboxesCount.text = "0";
            }
            else
            {
                goldboxesCount.text = actualCount.ToString();
            }

            // The stacked boxes show only when more than one remains, since the active box already
            // stands for the last one: 2 shows the stack, 1 hides it.
            goldBoxStoragle.gameObject.SetActive(actualCount > 1);
         
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Dragging is re-enabled and the arrow cycle restarted every time the menu becomes
            // active.
            dragGoldbox.IsEnabled = true;
            
            AndroidInputManager.addEvent(androidBack);

            StartCoroutine(ProcessShowArrows());
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            dragGoldbox.IsEnabled = false;
            AndroidInputManager.removeEvent(androidBack);
            
        }

        private void OnGetGoldboxesButtonClicked()
        {
            // Closes this menu before opening the shop's gold box section; the money bars hidden
            // in Start come back only when the shop closes.
            menuManager.CloseMenu<OpenGoldboxMenu>();
            ShopMenu.CreateFrom("GoldBoxMenu").OnClose = () =>
            {
                SharedPanel.Instance.setVisibleForMoneyBars(true, true, 0, true);
            };
        }

        /// <summary>
        /// Each drag event starts a new 0.15 s DOMove toward the pointer at the stored z, so the
        /// box trails the finger smoothly instead of jumping.
        /// </summary>
        private void OnDragGoldbox(Vector3 curPositon, Vector3 delta)
        {

            if (canMoveGoldbox)
            {
                activeGoldbox.transform.DOMove(new Vector3(curPositon.x, curPositon.y, defaultGoldboxPosition.z), 0.15f).SetTarget(gameObject);
            }
        }

        /// <summary>
        /// Releasing with no boxes does nothing. Otherwise drags are blocked and the release height
        /// decides. Below a local y of -10 the box springs back over 0.25 s and movement is
        /// re-enabled when that finishes. At or above it the drag object is hidden, the shine
        /// shows, and the box snaps to (0, 21) before ProcessOpenGoldbox starts. Example: a release
        /// at y = -30 returns the box; a release at y = 5 opens it.
        /// </summary>
        private void OnDragGoldboxEnded()
        {
            if (GlobalInventory.Instance.GoldBoxes <= 0)
            {
                return;
            }
            
            canMoveGoldbox = false;

            // Only the z difference is added, so x and y stay where the box was released.
            activeGoldbox.transform.position = activeGoldbox.transform.position + new Vector3(0f, 0f, defaultGoldboxPosition.z - activeGoldbox.transform.position.z);

            if (activeGoldbox.transform.localPosition.y < -10)
            {
                activeGoldbox.rectTransform.DOAnchorPos(defaultGoldboxPosition, 0.25f, true).OnComplete(() =>
                {
                    canMoveGoldbox = true;
                }).SetTarget(gameObject);
            }
            else
            {
                dragGoldbox.IsEnabled = false;
                dragGoldbox.gameObject.SetActive(false);
                shine.gameObject.SetActive(true);
                activeGoldbox.rectTransform.DOAnchorPos(new Vector3(0, 21f), 0.25f, true).OnComplete(() =>
                {
                    StartCoroutine(ProcessOpenGoldbox());
                }).SetTarget(gameObject);
            }
        }

        /// <summary>
        /// Moves a highlight through the arrows from the last index down to 0, then wraps around.
        /// With 3 arrows, index 2 is fully opaque, then 1, then 0, then 2 again, 0.3 s each, while
        /// the others sit at half alpha. The loop never ends on its own.
        /// </summary>
        private IEnumerator ProcessShowArrows()
        {
            foreach (Image arrow in arrows)
            {
                arrow.color = new Color(1, 1, 1, 0.5f);
            }

            int activeArrow = arrows.Count - 1;
            while (true)
            {
                if (activeArrow < 0)
                {
                    activeArrow = arrows.Count - 1;
                }

                for (int i = 0; i < arrows.Count; i++)
                {
                    arrows[i].color = new Color(1, 1, 1, i == activeArrow ? 1f : 0.5f);
                }
                --activeArrow;
                yield return new WaitForSeconds(0.3f);
            }
        }

        private IEnumerator ProcessOpenGoldbox()
        {
            // Bails out if no box is left, so a queued opening cannot spend a box the player
            // doesn't have.
            if (GlobalInventory.Instance.GoldBoxes <= 0)
            {
                yield break;
            }
            List<Card> tempCards = new List<Card>();

            canMoveGoldbox = false;
            dragGoldbox.IsEnabled = false;

			SoundManager.Instance.GoldboxOpen();

			shine.gameObject.SetActive(true);
            activeGoldbox.transform.localPosition = new Vector3(0, 21, 0);
            activeGoldboxFade.DOFade(1, 0.25f).SetTarget(gameObject);

            shine.color = new Color(1f, 1f, 1f, 0f);
            shine.DOFade(1, 0.9f);
            shine.transform.localRotation = new Quaternion(0, 0, 0, 0);

            // Incremental loops add 180 degrees every 3.8 s with no end; rotateTweener is kept so
            // the spin can be killed once the reveal finishes.
            Tweener rotateTweener = shine.transform.DOLocalRotate(new Vector3(0f, 0, 180f), 3.8f, RotateMode.Fast).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental).SetTarget(gameObject);
            SharedPanel.Instance.setVisibleForMoneyBars(false, true, 0, false);
            SharedPanel.Instance.setVisibleForArsenalButton(false, true, 0, 0.05f, true);
            
            yield return new WaitForSeconds(0.3f);

            // Hides the box and arrows and closes both gates for the whole reveal.
            LockOpenGoldBox();
            
            --GlobalInventory.Instance.GoldBoxes;

            StatManager.Instance.TotalCasesOpened++;

            whitefade.gameObject.SetActive(true);
            // Two yoyo loops fade the white overlay in and back out over 0.25 s each, then hide
            // it.
            whitefade.DOFade(1, 0.25f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
            {
                whitefade.gameObject.SetActive(false);
            }).SetTarget(gameObject);


            yield return new WaitForSeconds(0.25f);

            openGoldboxTip.gameObject.SetActive(false);
            activeGoldbox.gameObject.SetActive(false);
            activeGoldboxFade.DOFade(0, 0.25f).SetTarget(gameObject);
            backButton.gameObject.SetActive(false);
            foreach (Image arrow in arrows)
            {
                arrow.gameObject.SetActive(false);
            }
            // Draws one card per slot. An x scale of 0 keeps each drawn card collapsed at this
            // point.
            for (int i = reversedCards.Count - 1; i >= 0; --i)
            {
                Card randomCard = GetRandomCard(Card.Rarity.Common, cardObjectPool, null, null);
                Debug.Log("<color=blue> взята случайная карта </color>" + randomCard.CardType);
                randomCard.transform.localScale = new Vector3(0, 1, 1);
                tempCards.Add(randomCard);
            }

            // The premium counter drops only after all cards are drawn, so every card from this
            // box is drawn with the same premium flag, which GetRandomCard reads from that
            // counter.
            if (PlayerProfile.PremuimGoldBoxes > 0)
                PlayerProfile.PremuimGoldBoxes--;

            // After sorting with Card.comparison, slot i gets tempCards[i], so slot order follows
            // that ordering.
            tempCards.Sort(Card.comparison);
            for (int i = tempCards.Count - 1; i >= 0; --i)
            {
                Card outComeCard = tempCards[i];
                reversedCards[i].goToUnscale = outComeCard;
                reversedCards[i].cardRarity = outComeCard.CardRarity;
                reversedCards[i].gameObject.SetActive(true);
            }
            // Blocks here until checkAllOpened sees every slot and its assigned card inactive.
            yield return StartCoroutine(checkAllOpened());
            Debug.Log("EXIT CARDS");
            FlyingObjsManager.Instance.delAllFlying();
            whitefade.gameObject.SetActive(true);
                   whitefade.DOFade(1f, 0.25f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
                   {
                       whitefade.gameObject.SetActive(false);
                }).SetTarget(gameObject);

            shine.DOFade(0, 0.25f).SetTarget(gameObject);
            yield return new WaitForSeconds(0.25f);

            getGoldboxesButton.gameObject.SetActive(true);
            UnlockOpenGoldBox();
            activeGoldbox.gameObject.SetActive(true);
            openGoldboxTip.gameObject.SetActive(true);
            backButton.gameObject.SetActive(true);
            foreach (Image arrow in arrows)
            {
                arrow.gameObject.SetActive(true);
            }
            // Drawn cards go back to the pool only after the reveal has ended.
            foreach (Card card in tempCards)
            {
                cardObjectPool.ReturnObject(card.gameObject);
            }

            // Stops the endless shine spin started above; it would keep running otherwise.
            rotateTweener.Kill();
            shine.gameObject.SetActive(false);
            activeGoldbox.rectTransform.anchoredPosition = defaultGoldboxPosition;
            canMoveGoldbox = true;

            // Refreshes the counter and, if that was the last box, locks the box again right after
            // UnlockOpenGoldBox showed it.
            OnGoldBoxesChanged(GlobalInventory.Instance.GoldBoxes);
            refreshGoldboxes();
            dragGoldbox.gameObject.SetActive(true);
            SharedPanel.Instance.setVisibleForMoneyBars(false, true, 0, false);
            SharedPanel.Instance.setVisibleForArsenalButton(false, true, 0, 0.05f, true);

    
            // Saves once the box count, premium counter and any unlocks from this opening have
            // changed.
            CloudSaver.Instance.Save();

        }

        /// <summary>
        /// Checks every 0.2 s by starting itself again until all slots and their cards are
        /// inactive. Each slot's goToUnscale must be set beforehand, which ProcessOpenGoldbox does
        /// for every slot.
        /// </summary>
        private IEnumerator checkAllOpened()
        {
            yield return new WaitForSeconds(0.2f);
            bool isAllClosed = true;
            foreach (ReversedCard fcard in reversedCards)
            {
                isAllClosed &=!fcard.goToUnscale.gameObject.activeSelf && !fcard.gameObject.activeSelf;
            }
            if (isAllClosed)
            {
                yield break;
            }
            else yield return StartCoroutine(checkAllOpened());
        }

        /// <summary>
        /// Closes both gates and hides the box and arrows; UnlockOpenGoldBox below undoes exactly
        /// these steps.
        /// </summary>
        private void LockOpenGoldBox()
        {
            canMoveGoldbox = false;
            dragGoldbox.IsEnabled = false;
            activeGoldbox.gameObject.SetActive(false);
            foreach (Image arrow in arrows)
            {
                arrow.gameObject.SetActive(false);
            }
        }
        private void UnlockOpenGoldBox()
        {
            canMoveGoldbox = true;
            dragGoldbox.IsEnabled = true;
            activeGoldbox.gameObject.SetActive(true);
            foreach (Image arrow in arrows)
            {
                arrow.gameObject.SetActive(true);
            }
        }
        private void androidBack()
        {
            // Back on Android is ignored while the gate is closed, so it cannot leave during a
            // snap-back or an opening.
            if (!canMoveGoldbox) { return; }
            OnBackButtonClicked();
        }

        private void OnBackButtonClicked()
        {
            Debug.Log("back " + canMoveGoldbox);
            // Removes the Android handler before closing; OnDisable removes it again as well.
            AndroidInputManager.removeEvent(androidBack);
            menuManager.CloseMenu<OpenGoldboxMenu>();
            SharedPanel.Instance.setVisibleForMoneyBars(true, true, 0, true);
            SharedPanel.Instance.setVisibleForArsenalButton(false, true, 0, 0.05f, true);


        }

        /// <summary>
        /// Passes no pool, so card must not be null, and the given cardInfo is used instead of a
        /// random one. The reward is still granted.
        /// </summary>
        public static Card GetCardByCardInfo(Card card, CardInfo cardInfo)
        {
            return GetRandomCard(Card.Rarity.Common, null, card, cardInfo);
        }

        /// <summary>
        /// Picks a CardInfo if none is given. The rare flag is set when requriedRarity is Rare, and
        /// the premium flag when the premium counter is above 0. It then takes a card from the pool
        /// if none was passed, resets it, and initializes and grants the reward by type string. A
        /// type matching none of the branches returns the reset card.
        /// </summary>
        public static Card GetRandomCard(Card.Rarity requriedRarity, ObjectPool cardObjectPool, Card card = null, CardInfo cardInfo = null)
        {
            bool premiumGoldBox = PlayerProfile.PremuimGoldBoxes > 0 ? true : false;
            if (premiumGoldBox)
                Debug.Log("<color=gold>premiumCase</color> " + PlayerProfile.PremuimGoldBoxes);

            if (cardInfo == null)
                cardInfo = Cards.Instance.GetRandomCard(requriedRarity == Card.Rarity.Rare, premiumGoldBox);


            if (cardObjectPool != null && card == null)
            {
                card = cardObjectPool.Get().GetComponent<Card>();
            }

            card.reset();
            if (cardInfo.Type == "mercenarie")
            {
                Mercenarie.MercType mercType = (Mercenarie.MercType)System.Enum.Parse(typeof(Mercenarie.MercType), cardInfo.Id);
                Mercenarie mercenarie = Mercenaries.Instance.GetAll().First((m) => m.Type == mercType);

                // A locked mercenary is unlocked and shown as new. An already unlocked one
                // receives 10000 experience instead.
                if (Mercenaries.Instance.IsMercenarieLocked(mercenarie.Type))
                {
                    Mercenaries.Instance.Unlock(mercenarie.Type, true);
                    card.InitMercenarie(mercenarie, false);
                }
                else
                {
                    Mercenaries.Instance.IncreaseExpCurrentForMercType(mercenarie.Type, 10000); //always give max exp
                    card.InitMercenarie(mercenarie, true);
                }
			}
            if (cardInfo.Type == "location")
            {
                // Location ids are numeric strings that must match an existing location; First
                // throws otherwise.
                int locId = System.Convert.ToInt32(cardInfo.Id);
                Location location = Locations.Instance.GetAll().First((l) => l.Id == locId);
                card.Init(location);
                Locations.Instance.Unlock(location.Id);

			}
            if (cardInfo.Type == "monster")
            {
                Monster.MnType monsterType = (Monster.MnType)System.Enum.Parse(typeof(Monster.MnType), cardInfo.Id);
                Monster monster = Monsters.Instance.GetAll().First((m) => m.Type == monsterType);
                card.Init(monster);
                Monsters.Instance.Unlock(monster.Type);
			}
            if (cardInfo.Type == "item")
            {
                IngameItem.ItType itemType = (IngameItem.ItType)System.Enum.Parse(typeof(IngameItem.ItType), cardInfo.Id);
                IngameItem ingameItem = Items.Instance.GetAll().First((i) => i.Type == itemType);

                if (IngameItem.GetItemKind(ingameItem.Type) == IngameItem.ItKind.Ammo)
                {
                    card.InitItem(ingameItem, true);
                }
                else
                {
                    card.InitItem(ingameItem, false);
                }
                
                return card;
            }
            if (cardInfo.Type == "weapon")
            {
                Weapon.WpType weaponType = (Weapon.WpType)System.Enum.Parse(typeof(Weapon.WpType), cardInfo.Id);
                Weapon weapon = WeaponsNew.Instance.getWeaponCheckingLevel(weaponType);
                // Adds one of the weapon to the inventory; the last InitWeapon argument is true
                // unless the weapon has endless ammo.
                GlobalInventory.Instance.AddWeapon(weapon.Type, true, 1);

                card.InitWeapon(weapon,null,weapon.EndlessAmmo?false: true);

                return card;
            }
            if (cardInfo.Type == "credits")
            {
                // Only the last character gives the amount: "Dna3" gives 3. A non-digit last
                // character makes TryParse set n to 0.
                if (cardInfo.Id.StartsWith("Dna"))
                {
                    int n = 1;
                    int.TryParse(cardInfo.Id.LastOrDefault().ToString(), out n);

                    card.InitDna(n, true);
                    return card;
                }
                // Any other credits id is a numeric amount, e.g. "500" gives 500 credits.
                int value = System.Convert.ToInt32(cardInfo.Id);
                card.InitCredits(value, true);
            }
            return card;
        }
    }
}
