/*
 * Builds a weapon card from a Weapon, the global inventory and an optional mercenary. Init fills
 * in the art, caption, ammo, damage, upgrade progress and level, and caches the RectTransform, so
 * it must run before x or infoClicked are used. A click either runs clickAction or, when the
 * border shine is fully shown, flips the card: the card squeezes to zero width while a back-side
 * card is spawned. The back's close callback scales the card back, and its upgrade callback runs
 * Init again. Every tween targets this GameObject, so DOTween.Kill on it stops them all.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

namespace AlvoRo
{
    public class ArsenalCard : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {

        /// <summary>
        /// Length of each half of the flip; the close callback also waits this long before the card
        /// scales back.
        /// </summary>
        public static float rotationTime = 0.15f;
        /// <summary>
        /// Y scale the card grows to while its X scale collapses during the flip.
        /// </summary>
        public static float extendedSize = 1.2f;

        [SerializeField] private Image cover;
        [SerializeField] private Image extraCover;
        [SerializeField] private Image mainImage;
        [SerializeField] private Text caption;
        [SerializeField] private NymericBar damageBar;
        [SerializeField] private NymericBar ammoBar;
        [SerializeField] private SpriteHolder cardCoverSpriteHolder;
        [SerializeField] private SpriteHolder itemSpriteHolder;
        [SerializeField] private Image borderShine;

        [SerializeField] private RectTransform levelBar;
        [SerializeField] private ProgressBar progressBar;

        [SerializeField] private Image infoButtonImage;

        /// <summary>
        /// Set only when Init gets a mercenary, so a later Init with null keeps the previous one.
        /// </summary>
        private Mercenarie currentMercenarie;

        public Weapon weapon;
        public int index;
        private RectTransform rectT;
        public Action clickAction;

        private ArsenalMenu arsenalMenu;

        [SerializeField] private UnityEngine.Object arsenalCardBackPrefab;

        /// <summary>
        /// Colour suffix chosen in Init; it picks the cover sprites and is passed on to the back
        /// card.
        /// </summary>
        private string colorIndex = string.Empty;

        public void Init(Weapon weapon, bool isRare, Mercenarie currentMercenarie = null, ArsenalMenu menu = null)
        {

            this.weapon = weapon;
            if (currentMercenarie != null)
            {
                // Only the argument's Type is used; the instance stored is the one the Mercenaries
                // singleton returns for that type.
                this.currentMercenarie = Singleton<Mercenaries>.Instance.getCurrentMercenarieByType(currentMercenarie.Type);
            }
            this.arsenalMenu = menu;

            mainImage.sprite = itemSpriteHolder.GetSprite(weapon.Type.ToString().ToLower());
            mainImage.SetNativeSize();
            caption.text = AlvoRo.Singleton<AlvoRo.LocalizationManager>.Instance.Get("item." + weapon.Type.ToString().ToLower());

            int ammo = AlvoRo.Singleton<GlobalInventory>.Instance.GetAmmo(weapon.AmmoType);
            // The ammo bar is set up in two calls, first the icon and then the value; endless ammo
            // shows "999" instead of the inventory count.
            ammoBar.Init(ammoIconPathForWeapon(weapon));
            ammoBar.Init((weapon.EndlessAmmo) ? "999" : ammo.ToString(), new Color(1, 1, 1, 1));

            damageBar.Init(targetIconPathForWeapon(weapon));

            // Bonus damage is shown only for a favourite weapon with a non-zero bonus, e.g. damage
            // 10 and bonus 3 shows "10+3" in green.
            if (this.currentMercenarie != null && Mercenarie.IsFavoriteWeapon(weapon.Type, this.currentMercenarie.Type) && this.currentMercenarie.BonusDamage != 0)
            {

                damageBar.Init(weapon.Damage + "+" + this.currentMercenarie.BonusDamage, new Color(0.72f, 0.97f, 0.09f, 1f));
            }
            else
            {
                damageBar.Init(weapon.Damage.ToString(), new Color(1, 1, 1, 1));
            }

            // Sprite names are built from the suffix: "card_<i>", "card_<i>_level_bgr" and
            // "card_<i>_button_i".
            colorIndex = GetColorIndexByWeaponType(weapon.Type);
            cover.sprite = this.cardCoverSpriteHolder.GetSprite("card_" + colorIndex);
            this.levelBar.GetComponentInChildren<Image>().sprite = this.cardCoverSpriteHolder.GetSprite("card_" + colorIndex + "_level_bgr");
            this.infoButtonImage.sprite = this.cardCoverSpriteHolder.GetSprite("card_" + colorIndex + "_button_i");


            // Progress compares owned copies with UpgradeCardsQuantity, and clicking the bar also
            // flips the card.
            int count = Singleton<GlobalInventory>.Instance.getCountByWeaponType(weapon.Type);
            this.progressBar.Init(count, weapon.UpgradeCardsQuantity, string.Empty);
            this.progressBar.clickAction = infoClicked;

            // Once enough copies are owned, the info button shows the upgrade sprite in place of
            // the coloured one.
            if (count >= weapon.UpgradeCardsQuantity)
            {
                infoButtonImage.sprite = this.cardCoverSpriteHolder.GetSprite("upgrade_button_i");
            }

            // The level label is written and shown only for levels above 1.
            if (weapon.Level > 1)
            {
                this.levelBar.GetComponentInChildren<Text>().text = weapon.Level.ToString();
            }
            this.levelBar.gameObject.SetActive(weapon.Level > 1);

            if (rectT == null)
            {
                rectT = GetComponent<RectTransform>();
            }
        }

        public static string GetColorIndexByWeaponType(Weapon.WpType type)
        {
            // Takes the last character of the enum name, and "3" maps to "2", so types ending in 2
            // and 3 share art.
            var colorIndex = type.ToString().Substring(type.ToString().Length - 1);
            if (colorIndex == "3")
            {
                colorIndex = "2";
            }
            return colorIndex;
        }

        /// <summary>
        /// Setting false also hides the info button, not only blocking raycasts.
        /// </summary>
        public bool touchable
        {
            set
            {
                cover.raycastTarget = value;
                infoButtonImage.raycastTarget = value;
                progressBar.touchable = value;
                mainImage.raycastTarget = value;
                infoButtonImage.gameObject.SetActive(value);
            }
        }

        public void SetAmmo(string ammoText)
        {
            ammoBar.Init(ammoText, new Color(1, 1, 1, 1));
        }

        /// <summary>
        /// Compact mode hides the upgrade progress bar.
        /// </summary>
        public bool compact
        {
            set
            {
                progressBar.gameObject.SetActive(!value);
            }
        }

        public bool extra
        {
            set
            {
                extraCover.gameObject.SetActive(value);
            }
        }

        void Start()
        {
            borderShine.gameObject.SetActive(false);
        }

        public static string ammoIconPathForWeapon(Weapon weapon, bool ammoMode = false)
        {
            string result = "icon_ammo_" + weapon.AmmoType.ToString().ToLower();
            // The bullet count is added only for multi-shot weapons outside ammo mode, e.g. 3
            // bullets gives "icon_ammo_<type>_3".
            if (weapon.BulletsPerShot > 1 && !ammoMode)
            {
                result += "_" + weapon.BulletsPerShot.ToString();
            }
            return result;
        }

        public static string targetIconPathForWeapon(Weapon weapon)
        {
            string result = "icon_target";
            // Cover values of 1 or less use the plain "icon_target" icon.
            if ((int)weapon.Cover > 1)
            {
                result += "_" + ((int)weapon.Cover).ToString();
            }
            return result;
        }

        public void OnPointerDown(PointerEventData data)
        {
        }

        public void OnPointerUp(PointerEventData data)
        {
        }

        public void OnPointerClick(PointerEventData data)
        {
            // The alpha must be exactly 1, so a shine still fading in is treated like no shine.
            if (borderShine.gameObject.activeSelf && borderShine.color.a == 1f)
            {
                infoClicked();
            }
            else
            {
                if (clickAction != null)
                {
                    clickAction();
                }

                
                // Stops this card's running tweens, such as a shine fade, at their current values.
                DOTween.Kill(this.gameObject);
            }
        }

        public float x
        {
            get
            {
                // Returns 0 until Init has cached the RectTransform.
                if (rectT == null)
                {
                    return 0f;
                }
                return rectT.anchoredPosition.x;
            }
        }

        public void enableShine(bool toEnable, bool animated = true)
        {

            // Hiding a shine that is already inactive does nothing; enabling always goes on.
            if (borderShine.gameObject.activeSelf == toEnable && !toEnable)
            {
                return;
            }
            // An animated hide keeps the object active so the fade-out can be seen, and it stays
            // active at alpha 0.
            borderShine.gameObject.SetActive(toEnable || animated);

            var rect = borderShine.GetComponent<RectTransform>();

            float alpha = (toEnable) ? 1f : 0f;
            float scale = (toEnable) ? 1f : 1.1f;

            if (animated)
            {
                // If the scale is already at the target, it first jumps to the other end so the
                // tween still moves: showing goes 1.1 to 1, hiding goes 1 to 1.1.
                if (rect.localScale.x == scale)
                {
                    rect.localScale = Vector3.one * ((toEnable) ? 1.1f : 1f);
                }
                rect.DOScale(Vector3.one * scale, 0.35f).SetTarget(this.gameObject);
                borderShine.DOFade(alpha, 0.25f).SetTarget(this.gameObject);
            }
            else
            {
                rect.localScale = Vector3.one * scale;
                // Changes only the alpha, by adding the difference, and keeps the tint's RGB.
                borderShine.color += new Color(0, 0, 0, (alpha - borderShine.color.a));
            }
        }

        public void infoClicked()
        {
            if (arsenalMenu != null)
            {
                arsenalMenu.centerCard(this, 0.25f);
            }
            var back = createArcenalCardBack();
            back.Init(this.weapon, this.currentMercenarie, colorIndex);
            // The front collapses to zero width and stretches to extendedSize, then rests at
            // (0,1,1) until the back closes.
            this.transform.DOScaleX(0f, rotationTime).SetTarget(this.gameObject);
            this.transform.DOScaleY(ArsenalCard.extendedSize, rotationTime).SetTarget(this.gameObject).OnComplete(delegate
            {
                this.transform.localScale = new Vector3(0f, 1f, 1f);
            });
            back.closeAction = delegate
            {
                // Waits one flip duration so the back can turn away first.
                this.transform.DOScale(Vector2.one, rotationTime).SetDelay(rotationTime).SetTarget(this.gameObject);
            };

            back.upgraded = delegate (Weapon weapon)
            {
                Debug.Log("returned upgraded weapon " + weapon.Level);
                // Re-initialises with the upgraded weapon so the level and progress update.
                this.Init(weapon, false, this.currentMercenarie, arsenalMenu);
            };
            SingletonMonoBehaviour<SoundManager>.Instance.CardTouched();
        }

        private ArsenalCardBack createArcenalCardBack()
        {
            if (arsenalCardBackPrefab == null)
            {
                // The prefab is loaded from Resources once and cached in the field.
                arsenalCardBackPrefab = Resources.Load("Prefabs/ArsenalCardBack");
            }
            GameObject newObject = UnityEngine.Object.Instantiate(this.arsenalCardBackPrefab as GameObject) as GameObject;
            // Parented to the card's grandparent so it ignores this card's scale tweens; the card
            // needs a parent and a grandparent.
            newObject.transform.SetParent(this.transform.parent.parent);
            newObject.transform.localScale = Vector3.one;
            newObject.transform.localPosition = Vector3.zero;
            return newObject.GetComponent<ArsenalCardBack>();
        }

        void OnDestroy()
        {
            // Kills this card's tweens without completing them, so no callback runs on a destroyed
            // object.
            DOTween.Kill(this.gameObject, false);
        }
    }
}
