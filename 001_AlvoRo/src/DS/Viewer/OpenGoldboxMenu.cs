/*
 * Runs a goldbox-opening screen. The player drags a box, and a release at local y of -10 or higher
 * spends one goldbox, plays a flash-and-shine sequence and deals face-down cards, with the first
 * slot rare and the rest common. Each card's reward is rolled from weighted tables and applied to
 * unlocks, collections, inventory or credits as soon as it is rolled. The sequence waits until
 * every dealt card object is deactivated, then restores the screen. The canMoveGoldbox flag is
 * shared state that blocks dragging, back, Escape and the shop button while a return tween or an
 * opening is running.
 */
namespace DS.Viewer
{
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using DS.UI;
    using DS.Utils;
    using DS.Model;
    using DG.Tweening;

    public class OpenGoldboxMenu : CommonMenu
    {
        [SerializeField]
        private Button backButton = null;
        [SerializeField]
        private Button getGoldboxesButton = null;
        [SerializeField]
        DragGoldbox dragGoldbox = null;
        [SerializeField]
        Image activeGoldbox = null;
        [SerializeField]
        Image shine = null;
        [SerializeField]
        Image whitefade = null;
        [SerializeField]
        Image activeGoldboxFade = null;
        [SerializeField]
        TextV2 openGoldboxTip = null;
        [SerializeField]
        TextV2 getGoldboxCaption = null;
        [SerializeField]
        TextV2 goldboxesCount = null;
        [SerializeField]
        List<ReversedCard> reversedCards = null;
        [SerializeField]
        List<Image> arrows = null;
        [SerializeField]
        ObjectPool cardObjectPool = null;
        [SerializeField]
        ShopMenu shopMenu = null;
        /// <summary>
        /// World position captured in Start; the box is tweened back here after a short drag and
        /// snapped back here after an opening.
        /// </summary>
        Vector3 defaultGoldboxPosition;

        /// <summary>
        /// False from the end of a drag until the return tween completes or ProcessOpenGoldbox
        /// finishes.
        /// </summary>
        bool canMoveGoldbox = true;

        void Start()
        {
            defaultGoldboxPosition = activeGoldbox.transform.position;
            // The field starts out holding a localization key, and the translated text gets
            // Environment.NewLine in its {0} placeholder; this only works once, because the key is
            // overwritten.
            this.openGoldboxTip.text = string.Format(LocalizationManager.Instance.Get(this.openGoldboxTip.text), Environment.NewLine);
            this.getGoldboxCaption.text = string.Format(LocalizationManager.Instance.Get(this.getGoldboxCaption.text), Environment.NewLine);
            dragGoldbox.OnDrag += OnDragGoldbox;
            dragGoldbox.OnDragEnded += OnDragGoldboxEnded;
            getGoldboxesButton.onClick.AddListener(OnGetGoldboxesButtonClicked);
            backButton.onClick.AddListener(OnBackButtonClicked);
            // Applies the current count before subscribing so the lock state is correct on the
            // first frame; OnDestroy removes the handler from the singleton's event.
            OnGoldBoxesChanged(GlobalInventory.Instance.GoldBoxes);
            GlobalInventory.Instance.OnGoldBoxesChanged += OnGoldBoxesChanged;
        }

        void OnDestroy()
        {
            GlobalInventory.Instance.OnGoldBoxesChanged -= OnGoldBoxesChanged;
        }

        void OnGoldBoxesChanged(int actualCount)
        {
            // Zero hides the box and arrows and disables dragging; any other value, including a
            // negative one, shows them.
            if(actualCount == 0)
            {
                this.goldboxesCount.text = "0";
                LockOpenGoldBox();
            } else
            {
                this.goldboxesCount.text = actualCount.ToString();
                UnlockOpenGoldBox();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Dragging is allowed only with at least one goldbox; the arrow loop is restarted on
            // each enable because Unity stops coroutines when the object is deactivated.
            this.dragGoldbox.IsEnabled = GlobalInventory.Instance.GoldBoxes > 0;
            StartCoroutine(ProcessShowArrows());
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            this.dragGoldbox.IsEnabled = false;
        }

        void OnGetGoldboxesButtonClicked()
        {
            if (!canMoveGoldbox)
                return;
            // Hides this menu and shows the shop in its place.
            gameObject.gameObject.SetActive(false);
            shopMenu.gameObject.SetActive(true);
        }


        void OnDragGoldbox(Vector3 curPositon, Vector3 delta)
        {
            // Only x and y follow the pointer; z is kept so the box stays on its own plane.
            if(canMoveGoldbox)
                activeGoldbox.transform.position = new Vector3(curPositon.x, curPositon.y, activeGoldbox.transform.position.z);
        }

        void OnDragGoldboxEnded()
        {
            // Cleared before either branch so no input can act during the return tween or the
            // opening.
            canMoveGoldbox = false;
            // Example: a release at local y -30 tweens back over 0.15 s and re-enables input on
            // completion; a release at 0 starts the opening.
            if(activeGoldbox.transform.localPosition.y < -10f)
            {
                activeGoldbox.transform.DOMove(defaultGoldboxPosition, 0.15f, false).OnComplete(() => { canMoveGoldbox = true; });
                return;
            }
            StartCoroutine(ProcessOpenGoldbox());
        }

        void Update()
        {
            // Escape behaves like the back button and is ignored under the same condition.
            if(Input.GetKeyDown(KeyCode.Escape) && canMoveGoldbox)
            {
                OnBackButtonClicked();
            }
        }

        IEnumerator ProcessShowArrows()
        {
            foreach(var arrow in arrows)
            {
                arrow.color = new Color(1f, 1f, 1f, 0.5f);
            }
            // The highlight walks from the last arrow to the first and wraps; with 3 arrows the
            // lit index goes 2, 1, 0, 2 every 0.3 s. An empty list just yields forever.
            int activeArrow = arrows.Count - 1;
            while (true)
            {
                if (activeArrow < 0)
                    activeArrow = arrows.Count - 1;
                for(int i = 0; i < arrows.Count; i++)
                {
                    arrows[i].color = new Color(1f, 1f, 1f, i == activeArrow ? 1f : 0.5f);
                }
                activeArrow--;
                yield return new WaitForSeconds(0.3f);
            }
        }

        IEnumerator ProcessOpenGoldbox()
        {
            List<Card> tempCards = new List<Card>();
            GlobalInventory.Instance.GoldBoxes--;
            dragGoldbox.IsEnabled = false;
            SoundManager.Instance.GoldboxOpen();
            activeGoldbox.transform.localPosition = new Vector3(0f, 21f, 0);
            // Two Yoyo loops fade to full alpha and back, 0.5 s in total.
            activeGoldboxFade.DOFade(1f, 0.25f).SetLoops(2, LoopType.Yoyo);
            shine.gameObject.SetActive(true);
            shine.color = new Color(1f, 1f, 1f, 0f);
            shine.DOFade(1f, 0.9f);
            shine.transform.localRotation = new Quaternion(0, 0, 0, 0);
            // Loops forever at 180 degrees per 3.8 s, so it must be killed when the sequence ends.
            var rotateTweener = shine.transform.DOLocalRotate(new Vector3(0f, 0f, 180f), 3.8f).SetEase(Ease.Linear).SetLoops(-1);
            yield return new WaitForSeconds(0.3f);
            whitefade.gameObject.SetActive(true);
            whitefade.DOFade(1f, 0.25f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
            {
                whitefade.gameObject.SetActive(false);
            });
            // The white flash peaks now, so the box, tip and arrows vanish behind it.
            yield return new WaitForSeconds(0.25f);
            openGoldboxTip.gameObject.SetActive(false);
            activeGoldbox.gameObject.SetActive(false);
            foreach(var arrow in arrows)
            {
                arrow.gameObject.SetActive(false);
            }
            // Runs from the last slot down so that slot 0 receives the rare card; tempCards
            // therefore holds the cards in reverse slot order.
            for(int i = reversedCards.Count - 1; i >= 0; i--)
            {
                var card = GetRandomCard(i==0 ? Droppable.Rarity.Rare : Droppable.Rarity.Common);
                // Zero x scale keeps the card invisible; the reversed card in this slot receives
                // it and its rarity.
                card.transform.localScale = new Vector3(0f, 1f, 1f);
                reversedCards[i].goToUnscale = card.gameObject;
                reversedCards[i].cardRarity = card.CardType;
                reversedCards[i].gameObject.SetActive(true);
                tempCards.Add(card);
            }
            // Polls once per frame until every dealt card object is inactive; with no cards it
            // ends after one frame.
            while (true)
            {
                bool isAllClosed = true;
                foreach(var card in tempCards)
                {
                    isAllClosed &= !card.gameObject.activeSelf;
                }
                yield return null;
                if (isAllClosed)
                    break;
            }
            whitefade.gameObject.SetActive(true);
            whitefade.DOFade(1f, 0.25f).SetLoops(2, LoopType.Yoyo).OnComplete(() => {
                whitefade.gameObject.SetActive(false);
            });
            yield return new WaitForSeconds(0.25f);
            // Dragging is re-enabled unconditionally here, and the final OnGoldBoxesChanged call
            // locks it again if the last goldbox was just spent.
            dragGoldbox.IsEnabled = true;
            activeGoldbox.gameObject.SetActive(true);
            openGoldboxTip.gameObject.SetActive(true);
            foreach (var arrow in arrows)
            {
                arrow.gameObject.SetActive(true);
            }
            foreach(var card in tempCards)
            {
                // Cards go back to the pool they came from in GetRandomCard.
                cardObjectPool.ReturnObject(card.gameObject);
            }
            rotateTweener.Kill();
            shine.gameObject.SetActive(false);
            activeGoldbox.transform.position = defaultGoldboxPosition;
            canMoveGoldbox = true;
            OnGoldBoxesChanged(GlobalInventory.Instance.GoldBoxes);
        }

        private void LockOpenGoldBox()
        {
            dragGoldbox.IsEnabled = false;
            activeGoldbox.gameObject.SetActive(false);
            foreach (var arrow in arrows)
            {
                arrow.gameObject.SetActive(false);
            }
        }

        private void UnlockOpenGoldBox()
        {
            dragGoldbox.IsEnabled = true;
            activeGoldbox.gameObject.SetActive(true);
            foreach (var arrow in arrows)
            {
                arrow.gameObject.SetActive(true);
            }
        }

        void OnBackButtonClicked()
        {
            if (!canMoveGoldbox)
                return;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Builds a weighted drop table and applies the reward immediately. Rare table when
        /// something is locked: creature 0.25, location 0.35, monster 0.2, item 0.3, weapon 0.15,
        /// credits 0.25. Common table: monster 0.1, item 0.3, weapon 0.15, credits 0.25; creature
        /// and location never appear in it.
        /// </summary>
        Card GetRandomCard(Droppable.Rarity requriedRarity)
        {
            var cardDropRole = new List<Pair<float, string>>();
            if (Mercenaries.Instance.IsExistLockedMercenarie() && requriedRarity == Droppable.Rarity.Rare)
                cardDropRole.Add(new Pair<float, string>(0.25f, "creature"));
            if (Locations.Instance.IsExistLockedLocation() && requriedRarity == Droppable.Rarity.Rare)
                cardDropRole.Add(new Pair<float, string>(0.35f, "location"));
            cardDropRole.Add(new Pair<float, string>(requriedRarity == Droppable.Rarity.Rare ? 0.2f : 0.1f, "monster"));
            cardDropRole.Add(new Pair<float, string>(0.3f, "item"));
            cardDropRole.Add(new Pair<float, string>(0.15f, "weapon"));
            cardDropRole.Add(new Pair<float, string>(0.25f, "credits"));
            
            // A pooled card is taken before the roll, and every branch initializes this same
            // instance.
            var card = cardObjectPool.Get().GetComponent<Card>();

            string result = DropManager<string>.GenerateDrop(cardDropRole);
            if(result == "creature")
            {
                var mercenarie = (Mercenarie)GetRandomElem(Mercenaries.Instance.GetAllLocked().Select((Mercenarie s) => (Droppable)s), requriedRarity);
                card.Init(mercenarie);
                // The rolled mercenary is unlocked and recorded in the collection before the
                // player sees the card.
                Mercenaries.Instance.Unlock(mercenarie.Type);
                Collections.Instance.AddElement(CollectionElementType.Mercenarie, mercenarie.Type.ToString());
            }
            if(result == "location")
            {
                var location = (Location)GetRandomElem(Locations.Instance.GetAllLocked().Select((Location s) => (Droppable)s), requriedRarity);
                card.Init(location);
                Locations.Instance.Unlock(location.Id);
            }
            if(result == "monster")
            {
                // Monsters are drawn from all monsters, not only locked ones, and unlocked on
                // drop.
                var monster = (Monster)GetRandomElem(Monsters.Instance.GetAll().Select((Monster s) => (Droppable)s), requriedRarity);
                card.Init(monster);
                Monsters.Instance.Unlock(monster.Type);
                Collections.Instance.AddElement(CollectionElementType.Monster, monster.Type.ToString());
            }
            if(result == "item")
            {
                var item = (IngameItem)GetRandomElem(Items.Instance.GetAll().Select((IngameItem s) => (Droppable)s), requriedRarity);
                card.Init(item);
                // Only ammo-kind items add ammo; any other item is only recorded in the
                // collection.
                if(IngameItem.GetItemKind(item.Type) == IngameItem.ItKind.Ammo)
                    GlobalInventory.Instance.AddAmmo(item.GetAmmoType(), item.GetAmmoCardValue());
                Collections.Instance.AddElement(CollectionElementType.Item, item.Type.ToString());
            }
            if(result == "weapon")
            {
                var weapon = (Weapon)GetRandomElem(Weapons.Instance.GetAll().Select((Weapon s) => (Droppable)s), requriedRarity);
                card.Init(weapon);
                GlobalInventory.Instance.AddWeapon(weapon.Type);
                Collections.Instance.AddElement(CollectionElementType.Weapon, weapon.Type.ToString());
                // A weapon without endless ammo also grants one full load of its ammo type.
                if(!weapon.EndlessAmmo)
                    GlobalInventory.Instance.AddAmmo(weapon.AmmoType, weapon.AmmoCapacity);
            }
            if(result == "credits")
            {
                // Random.Range with int arguments excludes the upper bound, so a common roll gives
                // 1 or 2. Credits are therefore 500 or 1000 for a common card and always 1500 for
                // a rare one.
                int count = requriedRarity == Droppable.Rarity.Rare ? 3 : UnityEngine.Random.Range(1, 3);
                card.Init(count, count * 500, requriedRarity);
                Credits.Instance.Value += count * 500;
            }
            return card;
        }

        /// <summary>
        /// Keeps only elements of the requested rarity with nonzero weight, and uses each weight as
        /// its drop chance in DropManager.
        /// </summary>
        private static Droppable GetRandomElem(IEnumerable<Droppable> elems, Droppable.Rarity searchRarity)
        {
            var availableCards = new List<Pair<float, Droppable>>();
            foreach(Droppable dr in elems)
            {
                if(dr.Weight != 0f && dr.RarType == searchRarity)
                {
                    availableCards.Add(new Pair<float, Droppable>(dr.Weight, dr));
                }
            }
            return DropManager<Droppable>.GenerateDrop(availableCards);
        }
    }
}
