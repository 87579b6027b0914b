/*
 * Shows a mercenary's current weapon icon, ammo type and ammo count on a button, and clicking it
 * opens the arsenal menu for that mercenary. Init fills the display and stores the mercenary and
 * the menu manager. Start then hooks the click and the manager's MenuClosed event, so Init must
 * run before Start. Whenever an ArsenalMenu closes, the button re-reads the mercenary's actual
 * weapon from the global inventory and redraws.
 */
using AlvoRo.BusinessLogic;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
	public class ArsenalButton : MonoBehaviour
    {
        [SerializeField]
        private Button button;
        [SerializeField]
        private Image weaponIcon;
        [SerializeField]
        private SpriteHolder weaponSpHolder;
        [SerializeField]        
        private SpriteHolder ammoTypeSpriteHolder;
        [SerializeField]
        private Text ammoCount;        
        [SerializeField]
        private Image ammoTypeIcon;

        private Mercenarie currentMercenarie;
        private IMenuManager menuManager;

        public bool IsInitilized { get; private set; }

        public void Init(Weapon currentWeapon, Mercenarie currentMerc, IMenuManager manager)
        {
            currentMercenarie = currentMerc;
            menuManager = manager;
            
            // Weapons with endless ammo show a fixed "999" instead of the inventory count.
            ammoCount.text = currentWeapon.EndlessAmmo ? "999" : GlobalInventory.Instance.GetAmmo(currentWeapon.AmmoType).ToString();
            // Sprite keys come from lowercased enum names, so the sprite holder needs "icon_ammo_"
            // plus each ammo type name.
            ammoTypeIcon.sprite = ammoTypeSpriteHolder.GetSprite("icon_ammo_" + currentWeapon.AmmoType.ToString().ToLower());
            weaponIcon.sprite = weaponSpHolder.GetSprite(currentWeapon.Type.ToString().ToLower());
            weaponIcon.SetNativeSize();

            IsInitilized = true;
        }

        public void UpdateInfo()
        {
            // Guarded because currentMercenarie is only set by Init.
            if (IsInitilized)
            {
                Init(GlobalInventory.Instance.GetActualWeapon(currentMercenarie.Type), currentMercenarie, menuManager);
            }
        }

        private void Start()
        {
            button.onClick.AddListener(OnButtonClicked);
            menuManager.MenuClosed += OnMenuClosed;
        }

        private void OnDestroy()
        {
            button.onClick.RemoveListener(OnButtonClicked);
            menuManager.MenuClosed -= OnMenuClosed;
        }

        private void OnButtonClicked()
        {
            // If the inventory has no weapons for this mercenary type, the menu stays closed and
            // an empty-attack sound plays instead.
            if (GlobalInventory.Instance.HaveWeapons(currentMercenarie.Type))
            {
                var menu = menuManager.OpenMenu<ArsenalMenu>() as ArsenalMenu;
                menu.SetMerc(currentMercenarie);
            }
            else
            {
                SoundManager.Instance.EmptyAttack();
            }
        }

        private void OnMenuClosed(CommonMenu menu)
        {
            // MenuClosed fires for every menu, and only an arsenal menu closing can change the
            // chosen weapon.
            if (!(menu is ArsenalMenu))
            {
                return;
            }

            Init(GlobalInventory.Instance.GetActualWeapon(currentMercenarie.Type), currentMercenarie, menuManager);
        }
    }
}
