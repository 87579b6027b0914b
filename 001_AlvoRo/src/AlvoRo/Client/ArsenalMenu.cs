/*
 * Browses a mercenary's weapons one card at a time and lets the player equip, unequip or sell the
 * middle card. Start wires the buttons and swipe events, then InitWeapons builds one flat list.
 * The mercenary's own weapons come first in that list, and each copy of a stock weapon gets its
 * own entry; axes are left out of both. currentIndex points into that list, and equipedWeaponIds
 * holds list positions, not weapon types. Each action changes these and then calls UpdateWeapons,
 * which redraws the middle card and its two neighbours. SetMerc must be called before Start, since
 * InitWeapons reads the mercenary's type.
 */
using System.Collections.Generic;
using System.Linq;
using AlvoRo.BusinessLogic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class ArsenalMenu : CommonMenu
    {
        [SerializeField]
        private Button backButton;
        
        [SerializeField]
        private Button sellButton;
        
        [SerializeField]
        private Button showSellButton;
        
        [SerializeField]
        private Button equipButton;
        
        [SerializeField]
        private Text buttonTakeCaption;
        
        [SerializeField]
        private ArsenalCard leftCard;
        
        [SerializeField]
        private ArsenalCard middleCard;

        [SerializeField]
        private ArsenalCard rightCard;
        
        [SerializeField]
        private Image borderShineLeft;
        
        [SerializeField]
        private Image borderShineMiddle;

        [SerializeField]
        private Image borderShineRight;

        [SerializeField]
        private Text currentPage;
        
        [SerializeField]
        private Text sellText;

        [SerializeField]
        private SwitchMenuScroll swipeHandler;
        
        [SerializeField]
        private Transform content;
        
        [SerializeField]
        private Image takeButtonIcon;

        [SerializeField]
        private Sprite takeButtonIconEquipSprite;

        [SerializeField]
        private Sprite takeButtonIconUnequipSprite;
        
        [SerializeField]
        private GameObject showSellContent;
        
        [SerializeField]
        private GameObject sellContent;
        
        /// <summary>
        /// Offset applied to content when a flick changes the card, so the new middle card starts
        /// where the old neighbour stood before content tweens back to zero.
        /// </summary>
        private const float DistanceBetweenElements = 106f;
        
        private Mercenarie currentMercenarie;
        
        /// <summary>
        /// One entry per card: X is the position the entry had when the list was built, and Y is
        /// the weapon type. A stock weapon held in quantity appears once per copy.
        /// </summary>
        private List<Pair<int, Weapon.WpType>> weapons;
        /// <summary>
        /// Positions in weapons of the cards equipped on the mercenary; OnSellButtonClicked
        /// renumbers them when a card is removed.
        /// </summary>
        private List<int> equipedWeaponIds;
        
        /// <summary>
        /// Index of the middle card, kept within 0..weapons.Count-1 by CanMoveLeft, CanMoveRight
        /// and the step back after a sale.
        /// </summary>
        private int currentIndex;
        
        public void SetMerc(Mercenarie merc)
        {
            currentMercenarie = merc;
        }
        
        private void Start()
        {
            swipeHandler.IsEnabled = true;
            swipeHandler.OnFlick += OnFlick;
            swipeHandler.OnFlickEnded += OnFlickEnded;
            
            backButton.onClick.AddListener(OnBackButtonClicked);
            equipButton.onClick.AddListener(OnEquipButtonClicked);
            sellButton.onClick.AddListener(OnSellButtonClicked);
            showSellButton.onClick.AddListener(OnShowSellButtonClicked);
            
            currentIndex = 0;
            
            InitWeapons();
        }
        
        private void InitWeapons()
        {
            // Every Add below increments id exactly once, so id equals the list position the entry
            // receives.
            int id = 0;
            weapons = new List<Pair<int, Weapon.WpType>>();
            equipedWeaponIds = new List<int>();
            
            var w = GlobalInventory.Instance.GetWeapons();
            
            // Weapons already on the mercenary; each is also recorded in equipedWeaponIds, so
            // these cards start with the shine border and the unequip caption.
            var mercenarieWeapnos = GlobalInventory.Instance.GetAllWeapons(currentMercenarie.Type);
            
            foreach (var weap in mercenarieWeapnos)
            {
                if (Weapon.IsAxe(weap))
                    continue;
                
                weapons.Add(new Pair<int, Weapon.WpType>(id, weap));
                equipedWeaponIds.Add(id++);
            }
            
            foreach (var weap in w)
            {
                // weap.Y is used as a count of copies: two of a type produce two separate cards
                // with consecutive ids.
                for (int i = 0; i < weap.Y; ++i)
                {
                    if (Weapon.IsAxe(weap.X))
                        continue;
                    
                    weapons.Add(new Pair<int, Weapon.WpType>(id++, weap.X));
                }
            }

            // UpdateWeapons reads weapons[currentIndex] with currentIndex 0, so at least one
            // non-axe weapon is expected by this point.
            UpdateWeapons();
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnBackButtonClicked();
            }
        }
        
        private void UpdateWeapons()
        {
            // Each redraw collapses the sell confirmation back to the sell prompt, so a pending
            // confirmation is not carried over to another card.
            showSellContent.gameObject.SetActive(true);
            sellContent.gameObject.SetActive(false);
            
            // The weapon definition is found by type in Weapons.Instance; First throws if no
            // definition has that type.
            middleCard.Init(Weapons.Instance.GetAll().First(w => w.Type == weapons[currentIndex].Y), 
                            Cards.Instance.IsRareWeapon(weapons[currentIndex].Y),
                            currentMercenarie);
            // The same Contains check drives the shine border, the caption key and the icon, so
            // all three agree for the middle card.
            borderShineMiddle.gameObject.SetActive(equipedWeaponIds.Contains(currentIndex));
            buttonTakeCaption.text = LocalizationManager.Instance.Get(equipedWeaponIds.Contains(currentIndex) ? "ui.weaponequip.untake" : "ui.weaponequip.take");
            takeButtonIcon.sprite = equipedWeaponIds.Contains(currentIndex) ? takeButtonIconUnequipSprite : takeButtonIconEquipSprite;
            
            // A neighbour card is shown only if it exists: at index 0 the left card is hidden, and
            // at the last index the right card is hidden.
            if (CanMoveLeft())
            {
                leftCard.gameObject.SetActive(true);
                bool isRare = Cards.Instance.IsRareWeapon(weapons[currentIndex-1].Y);
                leftCard.Init(Weapons.Instance.GetAll().First(w => w.Type == weapons[currentIndex-1].Y), isRare, currentMercenarie);
                borderShineLeft.gameObject.SetActive(equipedWeaponIds.Contains(currentIndex-1));
            }
            else
            {
                leftCard.gameObject.SetActive(false);
            }
            
            if (CanMoveRight())
            {
                rightCard.gameObject.SetActive(true);
                bool isRare = Cards.Instance.IsRareWeapon(weapons[currentIndex+1].Y);
                rightCard.Init(Weapons.Instance.GetAll().First(w => w.Type == weapons[currentIndex+1].Y), isRare, currentMercenarie);
                borderShineRight.gameObject.SetActive(equipedWeaponIds.Contains(currentIndex+1));
            }
            else
            {
                rightCard.gameObject.SetActive(false);
            }
            
            // The sell price is shown for the middle card. The page label is one-based, so index 2
            // of 5 cards reads 3/5.
            int price = Weapons.Instance.GetPriceByType(weapons[currentIndex].Y);
            sellText.text = price.ToString();
            currentPage.text = (currentIndex+1) + "/" + weapons.Count;
        }
        
        private void OnBackButtonClicked()
        {
            menuManager.CloseMenu<ArsenalMenu>();
        }

        /// <summary>
        /// Handles three cases: unequip the current card, equip it when nothing is equipped, or
        /// swap it with the card at equipedWeaponIds[0]. Each move removes the weapon from one
        /// inventory and adds it to the other. For example, with equipped {0} and currentIndex 2,
        /// weapon 0 returns to stock, weapon 2 goes on the mercenary, and equipedWeaponIds becomes
        /// {2}.
        /// </summary>
        private void OnEquipButtonClicked()
        {
            if (equipedWeaponIds.Contains(currentIndex))
            {
                GlobalInventory.Instance.RemoveWeapon(currentMercenarie.Type, weapons[currentIndex].Y);
                GlobalInventory.Instance.AddWeapon(weapons[currentIndex].Y);
                equipedWeaponIds.Remove(currentIndex);
            }
            else if (equipedWeaponIds.Count < 1)
            {
                GlobalInventory.Instance.AddWeapon(currentMercenarie.Type, weapons[currentIndex].Y);
                GlobalInventory.Instance.RemoveWeapon(weapons[currentIndex].Y);
                equipedWeaponIds.Add(currentIndex);
            }
            else
            {
                GlobalInventory.Instance.RemoveWeapon(currentMercenarie.Type, weapons[equipedWeaponIds[0]].Y);
                GlobalInventory.Instance.AddWeapon(weapons[equipedWeaponIds[0]].Y);
                equipedWeaponIds.Clear();
                
                GlobalInventory.Instance.AddWeapon(currentMercenarie.Type, weapons[currentIndex].Y);
                GlobalInventory.Instance.RemoveWeapon(weapons[currentIndex].Y);
                equipedWeaponIds.Add(currentIndex);
            }
            
            SoundManager.Instance.ReloadWeapon();
            UpdateWeapons();
        }

        /// <summary>
        /// Removes the weapon from whichever inventory holds it, credits its price and reports one
        /// SellWeapons quest event.
        /// </summary>
        private void OnSellButtonClicked()
        {
            if (equipedWeaponIds.Contains(currentIndex))
            {
                GlobalInventory.Instance.RemoveWeapon(currentMercenarie.Type, weapons[currentIndex].Y);
                equipedWeaponIds.Remove(currentIndex);
            }
            else
            {
                GlobalInventory.Instance.RemoveWeapon(weapons[currentIndex].Y);
            }
            
            // The price is read before RemoveAt, while weapons[currentIndex] still names the sold
            // card.
            int price = Weapons.Instance.GetPriceByType(weapons[currentIndex].Y);
            // RemoveAt shifts later cards down by one, so indexes stored in equipedWeaponIds for
            // later cards are shifted with them.
            weapons.RemoveAt(currentIndex);
            // For example, selling index 1 while equipedWeaponIds is {3} leaves {2}; an equipped
            // sold card was already dropped from the list above.
            equipedWeaponIds = equipedWeaponIds.Select(i => i > currentIndex ? i - 1 : i).ToList();

            
            Quests.Instance.RegisterEvent(Quest.QtType.SellWeapons, 1);
            
            Credits.Instance.Value += price;
            
            // With nothing left to show, the menu closes itself, because UpdateWeapons would index
            // an empty list.
            if (weapons.Count == 0)
            {
                menuManager.CloseMenu<ArsenalMenu>();
                return;
            }
                
            // If the last card was sold, the index steps back: 4 cards at index 3 become 3 cards
            // at index 2. Otherwise the next card slides into the same index.
            if (currentIndex == weapons.Count)
                currentIndex--;
            
            UpdateWeapons();
        }
        
        /// <summary>
        /// Only reveals the confirmation panel; the sale itself happens on sellButton.
        /// </summary>
        private void OnShowSellButtonClicked()
        {
            showSellContent.gameObject.SetActive(false);
            sellContent.gameObject.SetActive(true);
        }
        
        private void OnFlick(Vector2 currentPosition, Vector2 delta)
        {
            // The drag moves content on x only, clamped to -75..75 around the rest position.
            content.localPosition = new Vector3(Mathf.Clamp(content.localPosition.x + delta.x, -75, 75), 0, 0);
        }
        
        private void OnFlickEnded()
        {
            // Past +25 the previous card becomes the middle card, and past -25 the next one does.
            // Content is shifted by DistanceBetweenElements against the move so the redraw does
            // not jump. For example, x 60 becomes -46, the index drops by one, and the tween below
            // eases -46 back to 0 over 0.3 s.
            if (content.localPosition.x > 25 && CanMoveLeft())
            {
                SoundManager.Instance.CardTouched();
                
                content.localPosition = new Vector3(content.localPosition.x - DistanceBetweenElements, 0, 0);
                currentIndex--;
                UpdateWeapons();
            }
            else if (content.localPosition.x < -25 && CanMoveRight())
            {
                SoundManager.Instance.CardTouched();
            
                content.localPosition = new Vector3(content.localPosition.x + DistanceBetweenElements, 0, 0);
                currentIndex++;
                UpdateWeapons();
            }
            
            // A flick that stays within ±25, or that hits an end of the list, just springs back to
            // 0.
            if (content.localPosition.x != 0)
                content.transform.DOLocalMoveX(0, 0.3f);
        }
        
        private bool CanMoveRight()
        {
            return currentIndex < weapons.Count - 1;
        }
        
        private bool CanMoveLeft()
        {
            return currentIndex > 0;
        }
    }
}
