/*
 * Shows the selected weapon, its ammo, its reload prompt and its frozen state, and lets the player
 * cycle weapons. Init takes the raid's weapon list as elements and starts at the avatar's current
 * weapon. It subscribes to the avatar's ammo spending, which PrepareForNextUse undoes. Clicks
 * advance the index and raise OnWeaponChanged, and the reload button raises OnTryToReload.
 * BattleViewer also calls UpdateAmmo and UpdateFreezeState directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DS.Utils;
using DS.UI;
using DS.Model;

namespace DS.Viewer
{
    public class WeaponPanel : MonoBehaviour
    {
        private const float DistanceBetweenElements = 18;
        public event Action OnTryToReload = () => { };
        public event Action<int> OnWeaponChanged = (a) => { };

        [SerializeField]
        private Image weaponIcon;
        [SerializeField]
        private SpriteHolder weaponSpHolder;

        [SerializeField]
        private SpriteHolder ammoTypeSpriteHolder;
        [SerializeField]
        private SpriteHolder ammoSpriteHolder;

        [SerializeField]
        private TextV2 ammoCount;
        [SerializeField]
        private Image ammoTypeIcon;

        [SerializeField]
        private GameObject reloadGO;
        [SerializeField]
        private Image reloadAmmo;

        [SerializeField]
        private Button normalStateButton;
        [SerializeField]
        private Button reloadButton;

        [SerializeField]
        private Image frozenWeaponBg;

        [SerializeField]
        private Image reloadBg;

        private RaidData raidData;
        private List<Weapon> elements;
        private int currentIndex;

        public void Init(RaidData data)
        {
            // The index is read before elements is set. Elements holds the same list instance as
            // the raid data, not a copy.
            currentIndex = data.CurrentWeapons.IndexOf(data.CurrentAvatar.CurrentWeapon);
            raidData = data;
            elements = data.CurrentWeapons;
            InitWeapons();
            raidData.CurrentAvatar.OnAmmoSpend += OnAmmoSpend;
        }

        public void PrepareForNextUse()
        {
            raidData.CurrentAvatar.OnAmmoSpend -= OnAmmoSpend;
        }

        /// <summary>
        /// Endless weapons show an empty reload fill and a fixed "999".
        /// </summary>
        public void UpdateAmmo()
        {
            if (elements[currentIndex].EndlessAmmo)
            {
                reloadBg.fillAmount = 0;
                ammoCount.text = "999";
                return;
            }
            // Fill is the clip ammo over capacity, so 3 of 6 gives 0.5. The text shows the
            // inventory reserve for the ammo type, not the clip.
            reloadBg.fillAmount = (float)raidData.CurrentAmmo[currentIndex] / (float)raidData.CurrentAvatar.CurrentWeapon.AmmoCapacity;
            ammoCount.text = Singleton<GlobalInventory>.Instance.GetAmmo(elements[currentIndex].AmmoType).ToString();
        }

        private void Awake()
        {
            reloadButton.onClick.AddListener(OnReloadButtonClicked);
            normalStateButton.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            SoundManager.Instance.SwapWeapon();
            // Wraps around, so with 3 weapons index 2 goes to 0. The event is raised before
            // InitWeapons redraws the panel.
            currentIndex++;
            if (currentIndex == elements.Count)
            {
                currentIndex = 0;
            }
            OnWeaponChanged(currentIndex);
            InitWeapons();
        }

        private void OnAmmoSpend()
        {
            UpdateAmmo();
            // The reload prompt appears only for a finite-ammo weapon with an empty clip; its
            // sprite key is "reloadammo_" plus the ammo type.
            if (elements[currentIndex].EndlessAmmo || raidData.CurrentAmmo[currentIndex] > 0)
            {
                reloadGO.SetActive(false);
                return;
            }
            reloadGO.SetActive(true);
            reloadAmmo.sprite = ammoSpriteHolder.GetSprite("reloadammo_" + raidData.CurrentAvatar.CurrentWeapon.AmmoType.ToString().ToLower());
            reloadAmmo.SetNativeSize();
        }

        private void OnReloadButtonClicked()
        {
            // Uses the same empty-clip test, so clicks while ammo remains do nothing.
            if (!elements[currentIndex].EndlessAmmo && raidData.CurrentAmmo[currentIndex] == 0)
            {
                OnTryToReload();
            }
        }

        public void UpdateFreezeState()
        {
            frozenWeaponBg.gameObject.SetActive(raidData.FrozenWeapon.Contains(currentIndex));
        }

        /// <summary>
        /// Calling OnAmmoSpend here refreshes the ammo text, the fill and the reload prompt for the
        /// newly selected weapon.
        /// </summary>
        private void InitWeapons()
        {
            ammoTypeIcon.sprite = ammoTypeSpriteHolder.GetSprite("icon_ammo_" + elements[currentIndex].AmmoType.ToString().ToLower());
            OnAmmoSpend();
            weaponIcon.sprite = weaponSpHolder.GetSprite(elements[currentIndex].Type.ToString().ToLower());
            weaponIcon.SetNativeSize();
            UpdateFreezeState();
        }
    }
}
