/*
 * Runs a menu where the player drags a gold box upward to open it and receives random cards. Start
 * wires the drag events, the two buttons and the inventory's gold box count event, and that count
 * decides whether the box and arrows are shown. Dragging moves the box image. On release the box
 * either tweens back or ProcessOpenGoldbox runs: it spends one box, hides the controls, and deals
 * cards through GetRandomCard, which grants each reward at once. It then waits until every card
 * object is inactive and restores the UI. canMoveGoldbox is the shared flag that blocks back,
 * shop, Escape and drag movement while an animation runs.
 */
using System;
using System.Linq;
using AlvoRo.BusinessLogic;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class OpenGoldboxMenu : CommonMenu
    {
        [SerializeField]
        Button backButton;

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

        Vector3 defaultGoldboxPosition;

        /// <summary>
        /// Cleared when a drag ends with boxes left. Set again only when the return tween completes
        /// or the opening sequence finishes.
        /// </summary>
        bool canMoveGoldbox = true;

        void Start()
        {
            // Captured once, so the return tween and the end of the opening sequence both restore
            // this world position.
            defaultGoldboxPosition = activeGoldbox.transform.position;

            // The Text's inspector text is used as the localization key, and any {0} in the
            // localized string becomes a line break. Start runs once, so the key is replaced only
            // once.
            openGoldboxTip.text = string.Format(Singleton<LocalizationManager>.Instance.Get(openGoldboxTip.text), Environment.NewLine);
            getGoldboxCaption.text = string.Format(Singleton<LocalizationManager>.Instance.Get(getGoldboxCaption.text), Environment.NewLine);

            dragGoldbox.OnDrag += OnDragGoldbox;
            dragGoldbox.OnDragEnded += OnDragGoldboxEnded;

            getGoldboxesButton.onClick.AddListener(OnGetGoldboxesButtonClicked);
            backButton.onClick.AddListener(OnBackButtonClicked);

            // Applied with the current count before subscribing, so the lock state is right from
            // the start. OnDestroy removes the handler again.
            OnGoldBoxesChanged(Singleton<GlobalInventory>.Instance.GoldBoxes);
            Singleton<GlobalInventory>.Instance.OnGoldBoxesChanged += OnGoldBoxesChanged;

            // Premium builds hide the shop button. ProcessOpenGoldbox checks the same flag so it
            // never re-shows it.
            if (BuildConfiguration.Premium)
            {
                getGoldboxesButton.gameObject.SetActive(false);
            }
        }

        void OnDestroy()
        {
            Singleton<GlobalInventory>.Instance.OnGoldBoxesChanged -= OnGoldBoxesChanged;
        }

        /// <summary>
        /// A zero or negative count shows "0" and locks the box: dragging is disabled and the box
        /// and arrows are hidden.
        /// </summary>
        void OnGoldBoxesChanged(int actualCount)
        {
            if (actualCount <= 0)
            {
                goldboxesCount.text = "0";
                LockOpenGoldBox();
            }
            else
            {
                goldboxesCount.text = actualCount.ToString();
                UnlockOpenGoldBox();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            dragGoldbox.IsEnabled = true;
            // Started on every enable. It loops forever and ends only when Unity stops this
            // object's coroutines.
            StartCoroutine(ProcessShowArrows());
        }

        void OnDisable()
        {
            dragGoldbox.IsEnabled = false;
        }

        void OnGetGoldboxesButtonClicked()
        {
            if (!canMoveGoldbox)
                return;
            menuManager.CloseMenu<OpenGoldboxMenu>();
            menuManager.OpenMenu<ShopMenu>();
        }

        /// <summary>
        /// Only x and y follow the pointer; z is kept from the box's current position.
        /// </summary>
        void OnDragGoldbox(Vector3 curPositon, Vector3 delta)
        {
            if (canMoveGoldbox)
            {
                activeGoldbox.transform.position = new Vector3(curPositon.x, curPositon.y, activeGoldbox.transform.position.z);
            }
        }

        /// <summary>
        /// With no boxes left the release is ignored. Otherwise movement is frozen. A local y below
        /// -10 counts as not lifted far enough, and the box tweens home in 0.15 s before movement
        /// is allowed again. Any y of -10 or more starts the opening sequence.
        /// </summary>
        void OnDragGoldboxEnded()
        {
            if (Singleton<GlobalInventory>.Instance.GoldBoxes <= 0)
            {
                return;
            }

            canMoveGoldbox = false;

            if (activeGoldbox.transform.localPosition.y < -10)
            {
                activeGoldbox.transform.DOMove(defaultGoldboxPosition, 0.15f)
                    .OnComplete(()=> 
                    {
                        canMoveGoldbox = true;
                    });
            }
            else
            {
                StartCoroutine(ProcessOpenGoldbox());
            }
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && canMoveGoldbox)
            {
                OnBackButtonClicked();
            }
        }

        /// <summary>
        /// All arrows are dimmed to half alpha, then one at a time is made opaque every 0.3 s,
        /// stepping from the last index to the first and wrapping. With three arrows the lit index
        /// goes 2, 1, 0, 2, and so on.
        /// </summary>
        IEnumerator ProcessShowArrows()
        {
            foreach (var arrow in arrows)
            {
                arrow.color = new Color(1, 1, 1, 0.5f);
            }

            var activeArrow = arrows.Count - 1;

            while (true)
            {
                if (activeArrow < 0)
                {
                    activeArrow = arrows.Count - 1;
                }

                for (int i = 0; i < arrows.Count; i++)
                {
                    arrows[i].color = new Color(1, 1, 1, i == activeArrow ? 1 : 0.5f);
                }

                activeArrow--;

                yield return new WaitForSeconds(0.3f);
            }
        }

        IEnumerator ProcessOpenGoldbox()
        {
            if (Singleton<GlobalInventory>.Instance.GoldBoxes <= 0)
            {
                yield break;
            }

            List<Card> tempCards = new List<Card>();

            // The box is spent and the stat counted before any animation plays, so the box is
            // already consumed once the sequence starts.
            Singleton<GlobalInventory>.Instance.GoldBoxes--;
            Singleton<StatManager>.Instance.TotalCasesOpened++;

            dragGoldbox.IsEnabled = false;

            SoundManager.Instance.GoldboxOpen();

            // The box snaps to a fixed local spot and flashes. The shine fades in and spins 180°
            // per 3.8 s without end, and rotateTweener keeps it so it can be killed at the end.
            activeGoldbox.transform.localPosition = new Vector3(0, 21, 0);
            activeGoldboxFade.DOFade(1, 0.25f).SetLoops(2, LoopType.Yoyo);

            shine.gameObject.SetActive(true);
            shine.color = new Color(1, 1, 1, 0);
            shine.DOFade(1, 0.9f);
            shine.transform.localRotation = new Quaternion(0, 0, 0, 0);
            Tweener rotateTweener = shine.transform.DOLocalRotate(new Vector3(0, 0, 180), 3.8f).SetEase(Ease.Linear).SetLoops(-1);

            yield return new WaitForSeconds(0.3f);

            whitefade.gameObject.SetActive(true);
            whitefade.DOFade(1, 0.25f).SetLoops(2, LoopType.Yoyo)
                .OnComplete(() =>
                {
                    whitefade.gameObject.SetActive(false);
                });

            // After 0.25 s the white fade has reached full opacity, so the UI swap below happens
            // while the screen is white.
            yield return new WaitForSeconds(0.25f);
            if (!BuildConfiguration.Premium)
            {
                getGoldboxesButton.gameObject.SetActive(false);
            }
            openGoldboxTip.gameObject.SetActive(false);
            activeGoldbox.gameObject.SetActive(false);
            backButton.gameObject.SetActive(false);
            foreach (var item in arrows)
            {
                item.gameObject.SetActive(false);
            }
            // Cards are dealt from the last slot to the first. Slot 0 alone asks for Rare, every
            // other slot for Common. Each card starts with x scale 0 and is handed to its
            // ReversedCard together with its rarity.
            for (int i = reversedCards.Count - 1; i >= 0; i--)
            {
                var card = GetRandomCard(i == 0 ? Card.Rarity.Rare : Card.Rarity.Common);
                card.transform.localScale = new Vector3(0, 1, 1);
                reversedCards[i].goToUnscale = card.gameObject;
                reversedCards[i].cardRarity = card.CardRarity;
                reversedCards[i].gameObject.SetActive(true);
                tempCards.Add(card);
            }

            // Polls once per frame until every dealt card is inactive. The yield comes before the
            // break, so at least one frame passes even if tempCards is empty.
            while (true)
            {
                bool isAllClosed = true;

                foreach (var item in tempCards)
                {
                    isAllClosed &= !item.gameObject.activeSelf;
                }

                yield return null;

                if (isAllClosed)
                {
                    break;
                }
            }

            // A second white flash covers the switch back to the idle layout.
            whitefade.gameObject.SetActive(true);
            whitefade.DOFade(1, 0.25f).SetLoops(2, LoopType.Yoyo)
                .OnComplete(() =>
                {
                    whitefade.gameObject.SetActive(false);
                });

            yield return new WaitForSeconds(0.25f);

            dragGoldbox.IsEnabled = true;
            if (!BuildConfiguration.Premium)
            {
                getGoldboxesButton.gameObject.SetActive(true);
            }
            activeGoldbox.gameObject.SetActive(true);
            openGoldboxTip.gameObject.SetActive(true);
            backButton.gameObject.SetActive(true);
            foreach (var item in arrows)
            {
                item.gameObject.SetActive(true);
            }
            // Cards go back to the pool only after all of them have been closed.
            foreach (var item in tempCards)
            {
                cardObjectPool.ReturnObject(item.gameObject);
            }

            rotateTweener.Kill();
            shine.gameObject.SetActive(false);
            activeGoldbox.transform.position = defaultGoldboxPosition;
            canMoveGoldbox = true;

            // Reapplies the lock state from the remaining count. Opening the last box therefore
            // hides the box and arrows that were just re-shown.
            OnGoldBoxesChanged(Singleton<GlobalInventory>.Instance.GoldBoxes);
        }

        void LockOpenGoldBox()
        {
            dragGoldbox.IsEnabled = false;
            activeGoldbox.gameObject.SetActive(false);
            foreach (var item in arrows)
            {
                item.gameObject.SetActive(false);
            }
        }

        void UnlockOpenGoldBox()
        {
            dragGoldbox.IsEnabled = true;
            activeGoldbox.gameObject.SetActive(true);
            foreach (var item in arrows)
            {
                item.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Ignored while a drag result or opening is in progress, the same as the shop button.
        /// </summary>
        void OnBackButtonClicked()
        {
            if (!canMoveGoldbox)
                return;
            menuManager.CloseMenu<OpenGoldboxMenu>();
        }

        /// <summary>
        /// Asks Cards for a random entry, passing true only when Rare is required. It takes a Card
        /// from the pool and sets its rarity, then matches the entry's Type string to build the
        /// card and grant the reward at once. Id is parsed as an enum name or an integer depending
        /// on the type. Each First call throws if nothing matches. An unmatched Type returns the
        /// card with only its rarity set.
        /// </summary>
        Card GetRandomCard(Card.Rarity requriedRarity)
        {
            var cardInfo = Singleton<Cards>.Instance.GetRandomCard(requriedRarity == Card.Rarity.Rare);
            var card = cardObjectPool.Get().GetComponent<Card>();

            card.CardRarity = requriedRarity;

            if (cardInfo.Type == "mercenarie")
            {
                var mercType = (Mercenarie.MercType)Enum.Parse(typeof(Mercenarie.MercType), cardInfo.Id);
                var mercenarie = Singleton<Mercenaries>.Instance.GetAll().First(m => m.Type == mercType);

                // A locked mercenary is unlocked; an unlocked one levels up instead. The bool
                // given to Init tells the card which case happened.
                if (Singleton<Mercenaries>.Instance.IsMercenarieLocked(mercenarie.Type))
                {
                    Singleton<Mercenaries>.Instance.Unlock(mercenarie.Type);
                    card.Init(mercenarie, false);
                }
                else
                {
                    Singleton<Mercenaries>.Instance.LevelUpMerc(mercenarie.Type);
                    card.Init(mercenarie, true);
                }
            }

            if (cardInfo.Type == "location")
            {
                var locType = Convert.ToInt32(cardInfo.Id);
                var location = Singleton<Locations>.Instance.GetAll().First(l => l.Id == locType);

                card.Init(location);
                Singleton<Locations>.Instance.Unlock(location.Id);
            }

            if (cardInfo.Type == "monster")
            {
                var monsterType = (Monster.MnType)Enum.Parse(typeof(Monster.MnType), cardInfo.Id);
                var monster = Singleton<Monsters>.Instance.GetAll().First(m => m.Type == monsterType);

                card.Init(monster);
                Singleton<Monsters>.Instance.Unlock(monster.Type);
            }

            if (cardInfo.Type == "item")
            {
                var itemType = (IngameItem.ItType)Enum.Parse(typeof(IngameItem.ItType), cardInfo.Id);
                var item = Singleton<Items>.Instance.GetAll().First(i => i.Type == itemType);

                card.Init(item);

                // Ammo-kind items also add the ammo amount that Items reports for that type.
                if (IngameItem.GetItemKind(item.Type) == IngameItem.ItKind.Ammo)
                {
                    Singleton<GlobalInventory>.Instance.AddAmmo(item.GetAmmoType(), Singleton<Items>.Instance.GetAmmoValue(item.Type));
                }
            }

            if (cardInfo.Type == "weapon")
            {
                var weaponType = (Weapon.WpType)Enum.Parse(typeof(Weapon.WpType), cardInfo.Id);
                var weapon = Singleton<Weapons>.Instance.GetAll().First(w => w.Type == weaponType);

                card.Init(weapon, null);
                Singleton<GlobalInventory>.Instance.AddWeapon(weapon.Type);
                // A weapon also adds its full ammo capacity unless it has endless ammo.
                if (!weapon.EndlessAmmo)
                {
                    Singleton<GlobalInventory>.Instance.AddAmmo(weapon.AmmoType, weapon.AmmoCapacity);
                }
            }

            if (cardInfo.Type == "credits")
            {
                var cnt = Convert.ToInt32(cardInfo.Id);
                card.Init(cnt);

                // Sound is switched off only around the credit increase and then restored to its
                // prior setting.
                var isSoundOn = SoundManager.Instance.IsSoundOn;
                SoundManager.Instance.IsSoundOn = false;
                Singleton<Credits>.Instance.Value += cnt;
                SoundManager.Instance.IsSoundOn = isSoundOn;
            }

            return card;
        }
    }
}
