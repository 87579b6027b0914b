/*
 * Fills a weapon card in the arsenal with its image, localized name, ammo and damage bars, and a
 * cover that is gold for rare weapons.
 */
using UnityEngine;
using UnityEngine.UI;
using AlvoRo.BusinessLogic;

namespace AlvoRo.Client
{
	public class ArsenalCard : MonoBehaviour 
	{
		[SerializeField]
		private Image cover;
		[SerializeField]
		private Image mainImage;
		[SerializeField]
		private Text caption;
		[SerializeField]
		private NymericBar damageBar;
        [SerializeField]
        private NymericBar ammoBar;
        [SerializeField]
        private SpriteHolder cardCoverSpriteHolder;
        [SerializeField]
        private SpriteHolder itemSpriteHolder;

        public void Init(Weapon weapon, bool isRare, Mercenarie currentMercenarie = null)
        {
            mainImage.sprite = itemSpriteHolder.GetSprite(weapon.Type.ToString().ToLower());
            mainImage.SetNativeSize();

            caption.text = LocalizationManager.Instance.Get("item." + weapon.Type.ToString().ToLower());

            // Shows capacity over the global reserve: capacity 30 with 120 in the inventory gives
            // "30/120". Endless-ammo weapons show "999" instead.
            var weaponAmmo = weapon.AmmoCapacity + "/" + GlobalInventory.Instance.GetAmmo(weapon.AmmoType);
            ammoBar.Init("icon_ammo_" + weapon.AmmoType.ToString().ToLower(), weapon.EndlessAmmo ? "999" : weaponAmmo ,new Color(1,1,1,1));

            // For a favorite weapon of the given mercenary, the bar shows damage plus the
            // mercenary's bonus in green. With no mercenary or a different weapon, it shows plain
            // damage in white.
            if (currentMercenarie != null && currentMercenarie.IsFavoriteWeapon(weapon.Type))
            {
                damageBar.Init("icon_damage", weapon.Damage + currentMercenarie.BonusDamage, new Color(0.72f, 0.97f, 0.09f, 1f));
            }
            else
            {
                damageBar.Init("icon_damage", weapon.Damage, new Color(1f, 1f, 1f, 1f));
            }

            cover.sprite = cardCoverSpriteHolder.GetSprite(isRare ? "card_gold" : "card_weapon");
        }
	}
}
