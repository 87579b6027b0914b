/*
 * Builds one info or reward card for a mercenary, location, item, credits, weapon or monster. Each
 * Init overload fills the shared image, caption, description, ability shields and stat bars, and
 * records CardType. UpdateCover reads CardRarity to pick the cover, so rarity must be set before
 * Init. Clicking a non-mini card plays a sound chosen by CardType, slides the card left and
 * deactivates it. OnDisable then hides the description, shields and bars and resets scale and
 * position, so the next Init starts from a blank card.
 */
using UnityEngine;
using UnityEngine.UI;
using AlvoRo.BusinessLogic;
using DG.Tweening;

namespace AlvoRo.Client
{
    public class Card : MonoBehaviour
    {
        /// <summary>
        /// Rare makes UpdateCover pick the gold cover; Common picks the type-specific cover.
        /// </summary>
        public enum Rarity : byte
        {
            Rare,
            Common
        }

        /// <summary>
        /// Set by each Init and read by SoundFeedback to choose the sound.
        /// </summary>
        public enum CdType : byte
        {
            Mercenarie,
            Location,
            Item,
            Weapon,
            Monster,
            Credits
        }

        public Rarity CardRarity { get; set; }
        public CdType CardType { get; private set; }

        [SerializeField]
        private Image cover;
        [SerializeField]
        private Image mainImage;
        [SerializeField]
        private Text caption;
        [SerializeField]
        private Text desc;
        [SerializeField]
        private Image[] shields;
        [SerializeField]
        private NymericBar[] bars;
        [SerializeField]
        private Button button;
        [SerializeField]
        private SpriteHolder cardCoverSpriteHolder;
        [SerializeField]
        private SpriteHolder monsterSpriteHolder;
        [SerializeField]
        private SpriteHolder itemSpriteHolder;
        [SerializeField]
        private SpriteHolder locationSpriteHolder;
        [SerializeField]
        private SpriteHolder abilitySpriteHolder;
        [SerializeField]
        private SpriteHolder mercSpriteHolder;
        [SerializeField]
        private bool isMiniMode;

        /// <summary>
        /// Stored by the monster and weapon Init overloads because SoundFeedback has no other way
        /// to reach those types.
        /// </summary>
        private Monster.MnType monsterType;
        private Weapon.WpType weaponType;

        public void Init(Mercenarie merc, bool showUpgrade)
        {
            // The sprite key joins the lowercased type name and the level, so a type Name at level
            // 2 gives "unit_name2".
            var mercImageName = "unit_" + merc.Type.ToString().ToLower() + merc.Level;
            CardType = CdType.Mercenarie;
            mainImage.sprite = mercSpriteHolder.GetSprite(mercImageName);
            mainImage.SetNativeSize();

            caption.text = LocalizationManager.Instance.Get("class." + merc.Type.ToString().ToLower());

            // Upgrade mode shows the health and axe damage gains as green "+" bars. Otherwise a
            // localized description is shown.
            if (showUpgrade)
            {
                bars[0].gameObject.SetActive(true);
                bars[0].Init("icon_health", "+" + merc.HealthDiff, new Color(0.72f, 0.97f, 0.09f, 1f));
                bars[1].gameObject.SetActive(true);
                bars[1].Init("icon_damage", "+" + merc.AxeDamageDiff, new Color(0.72f, 0.97f, 0.09f, 1f));
            }
            else
            {
                desc.gameObject.SetActive(true);
                desc.text = LocalizationManager.Instance.Get("ui.card.mercenarie");
            }

            UpdateCover("card_gold", "card_mercenarie");
        }

        public void Init(Location location)
        {
            var locImageName = "sector" + location.Id + "_mini";
            CardType = CdType.Location;
            mainImage.sprite = locationSpriteHolder.GetSprite(locImageName);
            mainImage.SetNativeSize();
            // Location images show at scale 1, which undoes the 2x scale that OnDisable gives
            // non-mini cards.
            mainImage.transform.localScale = new Vector3(1, 1, 1);
            desc.gameObject.SetActive(true);

            caption.text = LocalizationManager.Instance.Get("mission." + location.Id + ".name");
            desc.text = LocalizationManager.Instance.Get("ui.card.locationdesc");

            UpdateCover("card_gold", "card_location");
        }

        public void Init(IngameItem item)
        {
            caption.text = LocalizationManager.Instance.Get("item." + item.Type.ToString().ToLower());
            mainImage.sprite = itemSpriteHolder.GetSprite("item_" + item.Type.ToString().ToLower());
            mainImage.SetNativeSize();
            CardType = CdType.Item;
            var kind = IngameItem.GetItemKind(item.Type);

            // Medkits get a localized description for their type, and ammo items get a bar with
            // the amount from Items. Other kinds show only the image and caption.
            if (kind == IngameItem.ItKind.Medkit)
            {
                desc.gameObject.SetActive(true);
                desc.text = LocalizationManager.Instance.Get("ui.card." + item.Type.ToString().ToLower() + "desc");
            }

            if (kind == IngameItem.ItKind.Ammo)
            {
                bars[0].gameObject.SetActive(true);
                bars[0].Init("icon_ammo_" + item.GetAmmoType().ToString().ToLower(), Items.Instance.GetAmmoValue(item.Type).ToString(), new Color(1, 1, 1, 1));
            }

            UpdateCover("card_gold", "card_item");
        }

        /// <summary>
        /// Credits card, where value is the credit amount shown on the first bar.
        /// </summary>
        public void Init(int value)
        {
            mainImage.sprite = itemSpriteHolder.GetSprite("credits3");
            mainImage.SetNativeSize();
            CardType = CdType.Credits;
            caption.text = LocalizationManager.Instance.Get("ui.card.credits");

            bars[0].gameObject.SetActive(true);
            bars[0].Init("icon_credits", value, new Color(1, 1, 1, 1));

            UpdateCover("card_gold", "card_credits");
        }

        public void Init(Weapon weapon, Mercenarie currentMercenarie = null)
        {
            mainImage.sprite = itemSpriteHolder.GetSprite(weapon.Type.ToString().ToLower());
            mainImage.SetNativeSize();

            caption.text = LocalizationManager.Instance.Get("item." + weapon.Type.ToString().ToLower());
            weaponType = weapon.Type;

            CardType = CdType.Weapon;
            // Shows only the weapon's capacity, unlike ArsenalCard, which adds the inventory
            // reserve.
            var weaponAmmo = weapon.AmmoCapacity.ToString();
            bars[0].gameObject.SetActive(true);
            bars[0].Init("icon_ammo_" + weapon.AmmoType.ToString().ToLower(), weapon.EndlessAmmo ? "999" : weaponAmmo, new Color(1, 1, 1, 1));

            bars[1].gameObject.SetActive(true);

            // If this is a favorite weapon of the mercenary, the damage includes its bonus and is
            // tinted green.
            if (currentMercenarie != null && currentMercenarie.IsFavoriteWeapon(weapon.Type))
            {
                bars[1].Init("icon_damage", weapon.Damage + currentMercenarie.BonusDamage, new Color(0.72f, 0.97f, 0.09f, 1f));
            }
            else
            {
                bars[1].Init("icon_damage", weapon.Damage, new Color(1f, 1f, 1f, 1f));
            }

            UpdateCover("card_gold", "card_weapon");
        }

        public void Init(Monster monster)
        {
            mainImage.sprite = monsterSpriteHolder.GetSprite("unit_" + monster.Type.ToString().ToLower());
            mainImage.SetNativeSize();
            CardType = CdType.Monster;
            monsterType = monster.Type;

            caption.text = LocalizationManager.Instance.Get("monster." + monster.Type.ToString().ToLower());
            // Each ability fills the next shield slot in order, so shields needs at least as many
            // entries as the monster has abilities.
            var index = 0;

            foreach (var ability in monster.Abilities)
            {
                shields[index].gameObject.SetActive(true);
                shields[index++].sprite = abilitySpriteHolder.GetSprite("icon_ability_" + ability.ToString().ToLower());
            }

            bars[0].gameObject.SetActive(true);
            // Health and damage are shown after DifficultyManager adjusts them, not as raw monster
            // stats.
            bars[0].Init("icon_health", DifficultyManager.Instance.ModifiedHealth(monster.Health), new Color(1, 1, 1, 1));
            bars[1].gameObject.SetActive(true);
            bars[1].Init("icon_damage", DifficultyManager.Instance.ModifiedDamage(monster.Damage), new Color(1, 1, 1, 1));

            UpdateCover("card_gold", "card_monster");
        }

        /// <summary>
        /// Plays the sound that matches the last Init overload used. The monster sound depends on
        /// the monster's family.
        /// </summary>
        public void SoundFeedback()
        {
            switch (CardType)
            {
                case CdType.Mercenarie:
                    SoundManager.Instance.ActivePerk();
                    break;
                case CdType.Credits:
                    SoundManager.Instance.MoneyGain();
                    break;
                case CdType.Item:
                    SoundManager.Instance.ReloadWeapon();
                    break;
                case CdType.Location:
                    SoundManager.Instance.QuestComplete();
                    break;
                case CdType.Monster:
                    SoundManager.Instance.MonsterDead(Monster.GetFamily(monsterType));
                    break;
                case CdType.Weapon:
                    SoundManager.Instance.WeaponAttack(weaponType);
                    break;
            }
        }

        private void UpdateCover(string rareCover, string commonCover)
        {
            // Reads CardRarity at the moment it is called.
            cover.sprite = cardCoverSpriteHolder.GetSprite(CardRarity == Rarity.Rare ? rareCover : commonCover);
        }

        private void OnEnable()
        {
            // Mini cards and cards without a button cannot be clicked.
            if (!isMiniMode && button != null)
            {
                button.onClick.AddListener(OnButtonClicked);
            }
        }

        private void OnDisable()
        {
            if(desc != null)
            {
                desc.gameObject.SetActive(false);
            }

            // Non-mini cards go back to a 2x image scale, and Init(Location) sets it back to 1.
            if (!isMiniMode)
            {
                mainImage.transform.localScale = new Vector3(2, 2, 1);
            }

            // Undoes the slide-out started by OnButtonClicked.
            transform.localPosition = new Vector3(0, 0, 0);

            foreach (var sh in shields)
            {
                sh.gameObject.SetActive(false);
            }

            foreach (var bar in bars)
            {
                bar.gameObject.SetActive(false);
            }
        }

        private void OnButtonClicked()
        {
            // Removed at once so a second click during the slide does nothing. OnEnable adds it
            // again.
            button.onClick.RemoveListener(OnButtonClicked);

            SoundFeedback();

            // Moves the card 150 units left over 0.25 s, then deactivates it, which runs
            // OnDisable.
            transform.DOLocalMoveX(-150, 0.25f, false).OnComplete(() =>
            {
                gameObject.SetActive(false);
            });
        }
    }
}
