/*
 * Drives one reward or info card in the UI: it shows a location, item, credits, DNA, weapon,
 * mercenary or monster, and on click it plays a sound and then either hands out its reward or
 * slides away. Each Init method sets CardType and CardRarity, fills the image, caption and bars,
 * and picks the cover sprite by rarity. Weapon and mercenary cards instead build a child prefab
 * and hide the cover. Credits, DNA and ammo cards flagged to fly grant their amount on the first
 * click through a coroutine that spawns flying icons before the slide-out. Pooled cards must go
 * through reset before they are given new content.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AlvoRo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    /// <summary>
    /// Each Init call expects reset to have run first if the card is reused, because flags and
    /// child prefabs from the last use are only cleared there.
    /// </summary>
    public class Card : MonoBehaviour
    {
        [SerializeField] private Image cover;
        [SerializeField] private Image mainImage;
        [SerializeField] private Text caption;
        [SerializeField] private Text desc;
        [SerializeField] private Image[] shields;
        [SerializeField] private NymericBar[] bars;
        [SerializeField] private Button button;

        [SerializeField] private SpriteHolder cardCoverSpriteHolder;
        [SerializeField] private SpriteHolder monsterSpriteHolder;
        [SerializeField] private SpriteHolder itemSpriteHolder;
        [SerializeField] private SpriteHolder locationSpriteHolder;
        [SerializeField] private SpriteHolder abilitySpriteHolder;
        [SerializeField] private SpriteHolder mercSpriteHolder;

        [SerializeField] private bool isMiniMode;

        /// <summary>
        /// Kept only so SoundFeedback can choose the monster family sound.
        /// </summary>
        private Monster.MnType monsterType;
        /// <summary>
        /// Kept only so SoundFeedback can choose the weapon attack sound.
        /// </summary>
        private Weapon.WpType weaponType;
        /// <summary>
        /// Marks a card that grants a resource on its first click. Credits and DNA set it every
        /// time; ammo items and weapons set it only when letit is true.
        /// </summary>
        private bool isFlying;
        /// <summary>
        /// Amount granted on the click: credits, DNA or ammo rounds.
        /// </summary>
        private int count;
        private IngameItem.AmmoType ammoType;
        private Weapon weapon;
        private Mercenarie merc;
        /// <summary>
        /// Tells refreshArsenalButton to rebuild the arsenal button from weapon. It is set only
        /// where weapon has also been assigned.
        /// </summary>
        public bool needToRefreshArsenalButton = false;

        public enum CdType : byte
        {
            Item,
            Credits,
            Monster,
            Weapon,
            Dna,
            Location,
            Mercenarie
        }

        public enum Rarity : byte
        {
            Rare,
            Common
        }
        public Rarity CardRarity { get; set; }

        public CdType CardType { get; private set; }

        /// <summary>
        /// Loaded from Resources on first use and cached per card, so each card loads its prefab at
        /// most once.
        /// </summary>
        private Object arsenalCardPrefab = null;
        private Object mercenarieCardPrefab = null;
        private GameObject arsenalCardGameobject = null;
        private GameObject mercenarieCardGameobject = null;
        private IngameItem.ItKind itemKind;
        /// <summary>
        /// Blocks a second grant: the first click sets it before the coroutine starts, and a later
        /// click only removes the listener and slides the card out.
        /// </summary>
        private bool clickedOnce = false;

        /// <summary>
        /// Destroys child prefabs from an earlier InitWeapon or InitMercenarie and shows the cover
        /// again, so a pooled card can be given other content.
        /// </summary>
        public void reset()
        {
            isFlying = false;
            clickedOnce = false;
            weapon = null;
            ammoType = IngameItem.AmmoType.None;
            needToRefreshArsenalButton = false;
            cover.gameObject.SetActive(true);
            if (arsenalCardGameobject != null)
            {
                Destroy(arsenalCardGameobject);
                arsenalCardGameobject = null;
            }
            if (mercenarieCardGameobject != null)
            {
                Destroy(mercenarieCardGameobject);
                mercenarieCardGameobject = null;
            }
        }

        /// <summary>
        /// Comparison for sorting cards in which a positive result puts c1 after c2. The normal
        /// case orders by descending CdType: c1 Item (0) against c2 Monster (2) returns 2, so the
        /// monster comes first. Only c2 is checked for the special weapon and mercenary cases, and
        /// those checks also set c2 to Rare as a side effect.
        /// </summary>
        public static int comparison(Card c1, Card c2)
        {
            if (c2.CardType == CdType.Weapon)
            {
                // Total copies of this weapon type in the global inventory. One or fewer means
                // this card is the first copy.
                int total = Singleton<GlobalInventory>.Instance.getCountByWeaponType(c2.GetWeapon().Type);
                if (total <= 1)
                { //only 1 card recieved from location panel, make it rare
                    c2.CardRarity = Rarity.Rare;
                    if (c1 == c2)
                    {
                        return 0;
                    }
                    if (c1.CardType == CdType.Weapon && Singleton<GlobalInventory>.Instance.getCountByWeaponType(c1.GetWeapon().Type) <= 1)
                    {
                        // Both are first copies, so they are ordered by descending weapon type
                        // value.
                        return (int)c2.GetWeapon().Type - (int)c1.GetWeapon().Type;
                    }
                    return 5;// override normal placing for weapon
                }

                if (c1.CardType == CdType.Weapon)
                {
                    if (c1.GetWeapon().Type == c2.GetWeapon().Type && c1.CardRarity == Rarity.Rare)
                    {
                        // Same type and c1 is rare: the result grows with the stack, e.g. a total
                        // of 3 returns 8, which puts c1 after c2.
                        return 5 + total;
                    }
                    // Different or non-rare weapons: ordered by descending weapon type value.
                    return c2.GetWeapon().Type - c1.GetWeapon().Type;
                }
            }

            if (c2.CardType == CdType.Mercenarie)
            {
                Mercenarie m = c2.GetMercenarie();
                // Level 1 with zero experience is taken to mean a newly unlocked mercenary.
                if (m.ExpCurrent == 0 && m.Level == 1)
                { //merc unlocked
                    c2.CardRarity = Rarity.Rare;
                    return c1 == c2 ? 0 : 9;// override normal placing for merc
                }
            }
            return (int)c2.CardType - (int)c1.CardType;
        }

        public Mercenarie GetMercenarie()
        {
            return merc;
        }

        /// <summary>
        /// Shows a mercenary by placing a MercenarieCard prefab over this card. The cover is
        /// hidden, so no cover sprite is chosen.
        /// </summary>
        public void InitMercenarie(Mercenarie merc, bool showUpgrade)
        {
            if (mercenarieCardPrefab == null)
            {
                mercenarieCardPrefab = Resources.Load("Prefabs/MercenarieCard");
            }

            mercenarieCardGameobject = Instantiate(mercenarieCardPrefab as GameObject);

            // The child is parented and then reset to unit scale at the origin, so it lines up
            // with this card whatever its prefab transform was.
            mercenarieCardGameobject.transform.SetParent(transform);
            mercenarieCardGameobject.transform.localScale = Vector3.one;
            mercenarieCardGameobject.transform.localPosition = Vector3.zero;

            MercenarieCard mercenarieCard = mercenarieCardGameobject.GetComponent<MercenarieCard>();
            // The displayed and stored mercenary is the current one of the same type taken from
            // the Mercenaries singleton, not the passed object. The sprite and caption below still
            // use the argument.
            this.merc = Singleton<Mercenaries>.Instance.getCurrentMercenarieByType(merc.Type);
            mercenarieCard.Init(this.merc, false); //always false, red note is on deck
            // Turns off input on the child so clicks reach this card's own button.
            mercenarieCard.touchable = false;
            cover.gameObject.SetActive(false);
            CardType = CdType.Mercenarie;
            CardRarity = Rarity.Rare;

            // Builds a sprite key such as "unit_" plus the lowercased type name and the sprite
            // index.
            string spriteName = "unit_"+merc.Type.ToString().ToLower()+merc.spriteIndex;
            mainImage.sprite = mercSpriteHolder.GetSprite(spriteName);
            mainImage.SetNativeSize();

            caption.text = Singleton<LocalizationManager>.Instance.Get("class."+merc.Type.ToString().ToLower());
            if (showUpgrade)
            {
            }
            else
            {
                desc.gameObject.SetActive(true);
                desc.text = Singleton<LocalizationManager>.Instance.Get("ui.card.mercenarie");
            }
        }

        #region INIT
        /// <summary>
        /// Location cards are always Rare, so UpdateCover picks the first name. Both names are the
        /// same here anyway.
        /// </summary>
        public void Init(Location location)
        {
            // The sprite key and the localization key are both built from location.Id.
            string spriteName = "sector" + location.Id + "_mini";
            CardType = CdType.Location;
            CardRarity = Card.Rarity.Rare;
            this.mainImage.sprite = this.locationSpriteHolder.GetSprite(spriteName);
            mainImage.SetNativeSize();
            mainImage.transform.localScale = new Vector3(1, 1, 1);
            desc.gameObject.SetActive(true);
            caption.text = Singleton<LocalizationManager>.Instance.Get("mission."+location.Id+".name");
            desc.text = Singleton<LocalizationManager>.Instance.Get("ui.card.locationdesc");
            UpdateCover("card_gold", "card_gold");
        }

        /// <summary>
        /// Item card. Medkit-kind items show a description. Ammo-kind items show the ammo amount,
        /// and with letit they also become flying cards that add that ammo on click.
        /// </summary>
        public void InitItem(IngameItem item, bool letit = false)
        {
            caption.text = Singleton<LocalizationManager>.Instance.Get("item."+item.Type.ToString().ToLower());
            mainImage.sprite = this.itemSpriteHolder.GetSprite("item_"+item.Type.ToString().ToLower());
            mainImage.SetNativeSize();
            CardType = CdType.Item;
            CardRarity = Card.Rarity.Common;
            // Stored so refreshArsenalButton knows whether the arsenal button should show the ammo
            // state.
            itemKind = IngameItem.GetItemKind(item.Type);
            if (itemKind == IngameItem.ItKind.Medkit)
            {
                desc.gameObject.SetActive(true);
                desc.text = Singleton<LocalizationManager>.Instance.Get("ui.card."+item.Type.ToString().ToLower()+"desc");
            }
            if (itemKind == IngameItem.ItKind.Ammo)
            {
                bars[0].gameObject.SetActive(true);
                bars[0].Init("icon_ammo_"+item.GetAmmoType().ToString().ToLower(),Singleton<Items>.Instance.GetAmmoValue(item.Type).ToString(), new Color(1f, 1f, 1f, 1f));
                if (letit)
                {
                    isFlying = true;
                    ammoType = item.GetAmmoType();
                    needToRefreshArsenalButton = true;
                    // The ammo amount here is read again from the Items table, the same source
                    // used for the bar label above.
                    count = Singleton<Items>.Instance.GetAmmoValue(item.Type);
                    Weapon.WpType type = getWpTypeFromAmmoType(ammoType);
                    // Uses the base weapon for this ammo type so the arsenal button has a weapon
                    // to show. First throws if no weapon of that type exists.
                    weapon = Singleton<WeaponsNew>.Instance.GetAll().First(w=>{return w.Type == type;});
                }
            }

            UpdateCover("card_item", "card_item");
        }

        /// <summary>
        /// Maps an ammo type to the first-tier weapon that uses it. Any type not listed, such as
        /// None, falls back to ScoutAxe, the same as Melee.
        /// </summary>
        Weapon.WpType getWpTypeFromAmmoType(IngameItem.AmmoType ammoType)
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

        /// <summary>
        /// Credits cards always fly. The value is shown on the bar and added to Credits on the
        /// first click.
        /// </summary>
        public void InitCredits(int value, bool letit = false)
        {
            isFlying = true;
            count = value;
            mainImage.sprite = itemSpriteHolder.GetSprite("credits3");
            mainImage.SetNativeSize();
            CardType = CdType.Credits;
            CardRarity = Card.Rarity.Common;
            caption.text = Singleton<LocalizationManager>.Instance.Get("ui.card.credits");
            bars[0].gameObject.SetActive(true);
            bars[0].Init("icon_credits", value, new Color(1f, 1f, 1f, 1f));
            UpdateCover("card_credits", "card_credits");
        }

        /// <summary>
        /// DNA cards always fly. The value picks the sprite, so "item_dna" plus the value must
        /// exist in the item sprite holder.
        /// </summary>
        public void InitDna(int value, bool animate = false)
        {
            isFlying = true;
            count = value;

            mainImage.sprite = itemSpriteHolder.GetSprite("item_dna"+value);
            mainImage.SetNativeSize();
            CardType = CdType.Dna;
            CardRarity = Card.Rarity.Common;
            caption.text = Singleton<LocalizationManager>.Instance.Get("item.dna");
            bars[0].gameObject.SetActive(true);
            bars[0].Init("icon_dna", value, new Color(1f, 1f, 1f, 1f));
            // DNA is always Common, so the "card_credits" cover is the one used.
            UpdateCover("card_gold", "card_credits");
        }

        public Weapon GetWeapon()
        {
            return weapon;
        }

        /// <summary>
        /// Weapon card built from an ArsenalCard prefab placed over the cover. With letit it
        /// becomes a flying card that carries the weapon's ammo capacity. The click coroutine has
        /// no weapon branch, so such a card just slides out after the click.
        /// </summary>
        public void InitWeapon(Weapon weapon, Mercenarie currentMercenarie = null, bool letit = false)
        {
            Debug.Log("init weapon card "+weapon.Type);
            if (arsenalCardPrefab == null)
            {
                arsenalCardPrefab = Resources.Load("Prefabs/ArsenalCard");
            }

            arsenalCardGameobject = Instantiate(arsenalCardPrefab as GameObject);

            arsenalCardGameobject.transform.SetParent(transform);
            arsenalCardGameobject.transform.localScale = Vector3.one;
            arsenalCardGameobject.transform.localPosition = Vector3.zero;

            ArsenalCard arsenalCard = arsenalCardGameobject.GetComponent<ArsenalCard>();
            arsenalCard.Init(weapon, false, currentMercenarie, null);
            arsenalCard.touchable = false;
            cover.gameObject.SetActive(false);
            this.weaponType = weapon.Type;
            CardType = CdType.Weapon;
            // Rare when the weapon's color index is "4" or when the inventory holds at most one of
            // this type, i.e. the first copy.
            if (ArsenalCard.GetColorIndexByWeaponType(this.weaponType).Equals("4") || Singleton<GlobalInventory>.Instance.getCountByWeaponType(this.weaponType) <= 1)
            {
                CardRarity = Card.Rarity.Rare;
            }
            else
            {
                CardRarity = Card.Rarity.Common;
            }
            mainImage.sprite = this.itemSpriteHolder.GetSprite(weapon.Type.ToString().ToLower());
            mainImage.SetNativeSize();
            caption.text = Singleton<LocalizationManager>.Instance.Get("item."+weapon.Type.ToString().ToLower());
            // This amount is built but never used; the bar shows damage.
            string amount = weapon.AmmoCapacity.ToString();
            // A favorite weapon of the current mercenary shows damage plus the mercenary's bonus,
            // tinted green. Otherwise it shows base damage in white.
            if (currentMercenarie != null && Mercenarie.IsFavoriteWeapon(weapon.Type, currentMercenarie.Type))
            {
                bars[0].Init("icon_target", weapon.Damage + currentMercenarie.BonusDamage, new Color(0.72f, 0.97f, 0.09f, 1f));
            }
            else
            {
                bars[0].Init("icon_target", weapon.Damage, new Color(1f, 1f, 1f, 1f));
            }
            if (letit)
            {
                isFlying = true;
                ammoType = weapon.AmmoType;
                this.weapon = weapon;
                needToRefreshArsenalButton = true;
                count = weapon.AmmoCapacity;
            }
        }

        /// <summary>
        /// Monster card with ability icons and difficulty-adjusted stats. The monster must not have
        /// more abilities than there are shields entries, or the indexing below throws.
        /// </summary>
        public void Init(Monster monster)
        {
            mainImage.sprite = monsterSpriteHolder.GetSprite("unit_"+monster.Type.ToString().ToLower());
            mainImage.SetNativeSize();
            CardType = CdType.Monster;
            monsterType = monster.Type;
            caption.text = Singleton<LocalizationManager>.Instance.Get("monster."+monster.Type.ToString().ToLower());
            // This local count hides the field of the same name and only indexes the shield slots.
            int count = 0;
            foreach (var ability in monster.Abilities)
            {
                shields[count].gameObject.SetActive(true);
                shields[count++].sprite = abilitySpriteHolder.GetSprite("icon_ability_"+ability.ToString().ToLower());
            }

            // Health and damage are scaled for the current raid, so the card matches what the
            // player will face.
            int raidId = Singleton<PlayerProgressManager>.Instance.CurrentRaidId;
            int health = Singleton<DifficultyManager>.Instance.ModifiedHealth(monster.Health, raidId);
            int damage = Singleton<DifficultyManager>.Instance.ModifiedDamage(monster.Damage, raidId);
            bars[0].gameObject.SetActive(true);
            bars[0].Init("icon_health", health, new Color(1f, 1f, 1f, 1f));
            bars[1].gameObject.SetActive(true);
            bars[1].Init("icon_target", damage, new Color(1f, 1f, 1f, 1f));
            UpdateCover("card_4", "card_monster");
        }
        #endregion

        /// <summary>
        /// Plays a sound for the card's type. DNA has no case here; its sound comes from the click
        /// coroutine instead.
        /// </summary>
        public void SoundFeedback()
        {
            switch (CardType)
            {
                case CdType.Mercenarie:
                    SingletonMonoBehaviour<SoundManager>.Instance.ActivePerk();
                    break;
                case CdType.Credits:
                    SingletonMonoBehaviour<SoundManager>.Instance.MoneyGain();
                    break;
                case CdType.Item:
                    SingletonMonoBehaviour<SoundManager>.Instance.ReloadWeapon();
                    break;
                case CdType.Location:
                    SingletonMonoBehaviour<SoundManager>.Instance.QuestComplete();
                    break;
                case CdType.Monster:
                    SingletonMonoBehaviour<SoundManager>.Instance.MonsterDead(Monster.GetFamily(this.monsterType));
                    break;
                case CdType.Weapon:
                    SingletonMonoBehaviour<SoundManager>.Instance.WeaponAttack(this.weaponType);
                    break;
            }
        }

        /// <summary>
        /// Must run after CardRarity is set, because that value decides which of the two names is
        /// used.
        /// </summary>
        private void UpdateCover(string rareCover, string commonCover)
        {
            this.cover.sprite = this.cardCoverSpriteHolder.GetSprite((this.CardRarity == Rarity.Rare) ? rareCover : commonCover);
        }

        /// <summary>
        /// Adds the click handler on every enable unless the card is in mini mode. The zero-length
        /// tween puts X back at 0 after a slide-out left it at -150.
        /// </summary>
        private void OnEnable()
        {
            if (!isMiniMode && button != null)
            {
                button.onClick.AddListener(OnButtonClicked);
            }

            transform.DOLocalMoveX(0f, 0f).SetTarget(this.gameObject);
        }

        /// <summary>
        /// Shows the card again and updates the shared arsenal button from the stored weapon,
        /// telling it whether this card is ammo. The UI panels are shown about 0.01 seconds later
        /// on a timer that ignores time scale.
        /// </summary>
        public void refreshArsenalButton()
        {
            this.gameObject.SetActive(true);
            if (needToRefreshArsenalButton)
            {
                ArsenalButton.Instance.Init(weapon, null, null, itemKind == IngameItem.ItKind.Ammo);
            }
            DOVirtual.DelayedCall(0.01f, () =>
            {
                if (CardType == CdType.Credits || CardType == CdType.Dna)
                {
                    SharedPanel.Instance.setVisibleForMoneyBars(true, true, 0f, false);
                }
                // A nonzero ammoType only comes from letit cards, so plain items and monsters do
                // not show the arsenal button.
                if (CardType == CdType.Weapon || ammoType != IngameItem.AmmoType.None)
                {
                    SharedPanel.Instance.setVisibleForArsenalButton(true, true, 0f, 0.1f, false);
                }
            }, true).SetTarget(this.gameObject);
        }

        private void OnDisable()
        {
        }

        /// <summary>
        /// First click: plays the sound, then either starts the grant coroutine (flying cards) or
        /// slides the card out. Any later click removes this listener, kills running tweens and,
        /// since clickedOnce is set, slides the card out.
        /// </summary>
        private void OnButtonClicked()
        {
            if (clickedOnce)
            {//all it was click, we dont need more button logic, kill this listener
                button.onClick.RemoveListener(OnButtonClicked);
                DOTween.Kill(this.gameObject);
            }
            Debug.Log($"{(clickedOnce? "<color=red>fastclick</color>":string.Empty)}<color=yellow> CardType = {CardType}  etoLetit {isFlying} ammoType = {ammoType} ono </color>"+this.weapon);
            if (!clickedOnce)
            {
                SoundFeedback();
            }
            // isFlying is cleared together with clickedOnce being set, so the reward can be
            // granted only once per card setup.
            if (isFlying && !clickedOnce)
            {
                clickedOnce = true;
                isFlying = false;
                StartCoroutine(ProcessOnButtonClicked());
            }
            else
            {
                transform.DOLocalMoveX(-150f, 0.25f).OnComplete(() =>
                {
                    this.gameObject.SetActive(false);
                }).SetTarget(this.gameObject);
            }
        }

        /// <summary>
        /// Grants the card's amount, spawns flying icons from the first bar's icon, waits one
        /// second and then slides the card out.
        /// </summary>
        private IEnumerator ProcessOnButtonClicked()
        {
            float delay = 1f;

            // Stops the card's current tweens so the slide-out below starts from a fixed position.
            DOTween.Kill(gameObject);
            Canvas canvas = SharedPanel.Canvas;
            Vector2 startV = Vector2.zero;
            // The bar icon's world position is turned into a screen point and then into
            // canvas-local coordinates, because the flying objects are spawned in canvas space.
            Vector2 screenV = new Vector2(bars[0].getIconX(), bars[0].getIconY());
            screenV = canvas.worldCamera.WorldToScreenPoint(screenV);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.GetComponent<RectTransform>(), screenV, canvas.worldCamera, out startV);
            Vector2 endV = Vector2.zero;

            clickedOnce = true;
            delay = 1f;
            if (CardType == CdType.Credits)
            {
                Singleton<Credits>.Instance.Value += count;
                FlyingObjsManager.Instance.SpawnCredits(startV, Vector2.zero);
                yield return new WaitForSeconds(delay);
            }
            else if (CardType == CdType.Dna)
            {
                // Sets the DNA total to old value plus count, using the extra 0.5 argument.
                Singleton<DNAs>.Instance.setValue(Singleton<DNAs>.Instance.Value + count, 0.5f);
                SingletonMonoBehaviour<SoundManager>.Instance.MoneyGain();
                FlyingObjsManager.Instance.SpawnDna(startV, Vector2.zero, count);
                yield return new WaitForSeconds(delay);
            }
            else if (CardType == CdType.Item)
            {
                Singleton<GlobalInventory>.Instance.AddAmmo(ammoType, count);
                // Tells the arsenal button the new ammo total and how much was just added.
                ArsenalButton.Instance.OnAmmoCntChanged(Singleton<GlobalInventory>.Instance.GetAmmo(ammoType), count);
                RectTransform bar = SharedPanel.Instance.GetArsenalButton().GetComponent<RectTransform>();
                // Ammo flies to a fixed offset from the arsenal button's anchored position.
                FlyingObjsManager.Instance.SpawnAmmos(count, startV, bar.anchoredPosition + new Vector2(18.5f, 6f), ammoType);
                yield return new WaitForSeconds(delay);
            }
            // Reached for every type. Cards with no branch above, such as flying weapons, slide
            // out at once without the one-second wait.
            transform.DOLocalMoveX(-150f, 0.25f).SetTarget(gameObject).OnComplete(() =>
            {
                gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Kills tweens targeted at this object so no delayed call or OnComplete runs after the
        /// object is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            DOTween.Kill(this.gameObject);
        }
    }
}
