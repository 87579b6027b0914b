/*
 * Shows the current mercenary's weapon with its ammo count from the global inventory, and opens
 * the arsenal menu when tapped. In ammo mode it shows a reload-ammo picture instead of the weapon.
 * Init fills the icons and text, registers the button in a static list and subscribes to the menu
 * manager's MenuClosed event. UpdateInfo and OnMenuClosed call Init again to refresh it.
 * OnAmmoCntChanged animates the count through displayValue, which SetText keeps in step with the
 * shown text, and OnDestroy removes the click listener, the event subscription and any running
 * tweens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using AlvoRo.GameModule;

namespace AlvoRo
{
    public class ArsenalButton : MonoBehaviour
    {
        [SerializeField]
        Button button;

        [SerializeField]
        Image weaponIcon;

        [SerializeField]
        SpriteHolder weaponSpHolder;

        [SerializeField]
        SpriteHolder ammoTypeSpriteHolder;

        [SerializeField]
        SpriteHolder reloadAmmoTypeSpriteHolder;

        [SerializeField]
        Text ammoCount;

        [SerializeField]
        Image ammoTypeIcon;

        public bool IsInitilized { get; private set; }

        /// <summary>
        /// Last number written into ammoCount; both the counting tween and the small-change check
        /// start from it.
        /// </summary>
        private int displayValue;

        private Tweener tween;

        private Mercenarie currentMercenarie;
        private IMenuManager menuManager;

        public static List<ArsenalButton> buttons;

        /// <summary>
        /// Resolved through SharedPanel on each access rather than stored on this class.
        /// </summary>
        public static ArsenalButton Instance
        {
            get
            {
                return SharedPanel.Instance.GetArsenalButton();
            }
        }

        public void Init(Weapon currentWeapon, Mercenarie currentMerc, IMenuManager manager, bool ammoMode = false)
        {
            // When currentMerc is null the previously stored mercenary is kept, which lets
            // UpdateInfo and OnMenuClosed pass it back in.
            if (currentMerc != null) {
                currentMercenarie = Singleton<Mercenaries>.Instance.getCurrentMercenarieByType(currentMerc.Type);
            }

            menuManager = manager;

            ammoCount.text = currentWeapon.EndlessAmmo ? "999" : Singleton<GlobalInventory>.Instance.GetAmmo(currentWeapon.AmmoType).ToString();
            // displayValue holds the real inventory count even when the text shows 999 for endless
            // ammo.
            displayValue = Singleton<GlobalInventory>.Instance.GetAmmo(currentWeapon.AmmoType);
            ammoTypeIcon.sprite = ammoTypeSpriteHolder.GetSprite(ArsenalCard.ammoIconPathForWeapon(currentWeapon, ammoMode));

            if(!ammoMode)
            {
                weaponIcon.sprite = weaponSpHolder.GetSprite(currentWeapon.Type.ToString().ToLower());
            }
            else
            {
                // Loaded from Resources the first time ammo mode is used without an assigned
                // holder, then reused on later calls.
                if(reloadAmmoTypeSpriteHolder == null)
                {
                    reloadAmmoTypeSpriteHolder = ((GameObject)Resources.Load("Prefabs/ReloadAmmo")).GetComponent<SpriteHolder>();
                }

                weaponIcon.sprite = reloadAmmoTypeSpriteHolder.GetSprite("reloadammo_" + currentWeapon.AmmoType.ToString().ToLower());
            }

            weaponIcon.SetNativeSize();

            IsInitilized = true;

            if (buttons == null) {
                buttons = new List<ArsenalButton>();
            }

            if(!buttons.Contains(this)) {
                buttons.Add(this);
            }

            if (menuManager != null) {
                // Removing the handler before adding it keeps a single subscription however many
                // times Init runs.
                menuManager.MenuClosed -= OnMenuClosed;
                menuManager.MenuClosed += OnMenuClosed;
            }
        }

        public bool touchable
        {
            set
            {
                button.interactable = button.enabled = value;
            }
        }

        public void OnAmmoCntChanged(int newValue, int delta)
        {
            // Stops a running count so two tweens never write the text at once; the tween's OnKill
            // clears the field.
            if (tween != null)
                tween.Kill();

            // Changes of one or less are written at once. Larger ones count through the in-between
            // values over one second with an OutCubic ease, for example from 10 up to 25.
            if (Mathf.Abs(newValue - displayValue) <= 1)
                SetText(newValue);
            else
            {

                tween = DOTween
                    .To(() =>
                    {
                        return displayValue;
                    }, v =>
                    {
                        SetText(v);
                    }, newValue, 1f)
                    .SetTarget(gameObject)
                    .SetEase(Ease.OutCubic)
                    .OnKill(() => tween = null);

            }
        }

        private void SetText(int newValue)
        {
            displayValue = newValue;
            ammoCount.text = newValue.ToString();
        }

        public void UpdateInfo(Weapon weapon = null)
        {
            if(!IsInitilized)
            {
                return;
            }

            if(weapon != null)
            {
                // ammoMode is not passed, so a refresh always shows the weapon icon rather than
                // the reload-ammo picture.
                Init(weapon, currentMercenarie, menuManager);
            }
            else
            {
                Init(Singleton<GlobalInventory>.Instance.GetActualWeaponNew(currentMercenarie), currentMercenarie, menuManager);
            }
        }

        void Start()
        {
            button.onClick.AddListener(OnButtonClicked);
        }

        private void OnDestroy()
        {
            button.onClick.RemoveListener(OnButtonClicked);

            if (menuManager != null) {
                menuManager.MenuClosed -= OnMenuClosed;
            }

            if (tween != null)
                tween.Kill();

            DOTween.Kill(gameObject);
        }

        private void OnButtonClicked()
        {
            Debug.Log("clicked " + menuManager);
            if(menuManager == null) {
                // Falls back to the first MenuManager in the scene when Init was given no manager.
                menuManager = FindObjectOfType<MenuManager>();
            }
            if(menuManager != null)
            {
                if(currentMercenarie == null)
                {
                    return;
                }

                if (Singleton<GlobalInventory>.Instance.HaveWeapons(currentMercenarie.Type))
                {
                    // Does nothing if the arsenal menu is already open, so repeated taps don't
                    // stack menus.
                    if (menuManager.IsOpenedMenu<ArsenalMenu>())
                    {
                        return;
                    }

                    ArsenalMenu menu = menuManager.OpenMenu<ArsenalMenu>() as ArsenalMenu;
                    menu.SetMerc(currentMercenarie);
                }
                else
                {
                    // With no weapons for this mercenary's type, the tap only plays the
                    // empty-attack sound.
                    SoundManager.Instance.EmptyAttack();
                }
            }
        }

        private void OnMenuClosed(CommonMenu menu)
        {
            if(menuManager != null)
            {
                // Only the arsenal menu closing refreshes the button, because the selected weapon
                // may have changed there.
                if (!(menu is ArsenalMenu))
                {
                    return;
                }

                Init(Singleton<GlobalInventory>.Instance.GetActualWeaponNew(currentMercenarie), currentMercenarie, menuManager);
            }
        }
    }
}
