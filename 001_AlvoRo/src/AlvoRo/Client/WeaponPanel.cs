/*
 * Shows the current avatar's selected weapon with its ammo and decides which reload option to
 * offer. Init takes the weapon list from RaidData, selects the avatar's current weapon and
 * subscribes to its ammo spending. PrepareForNextUse must undo that subscription before the panel
 * is initialized again, or the handler would run twice for each ammo spend. Clicking the panel
 * cycles through the weapons and reports the new index through OnWeaponChanged. The reload and
 * rewarded-video buttons raise OnTryToReload and OnReloadVideoAdsViewed for other code to act on.
 */
using System;
using System.Collections.Generic;
using AlvoRo.BusinessLogic;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class WeaponPanel : MonoBehaviour
    {
        [SerializeField]
        private Image weaponIcon;

        [SerializeField]
        private SpriteHolder weaponSpHolder;

        [SerializeField]
        private SpriteHolder ammoTypeSpriteHolder;

        [SerializeField]
        private SpriteHolder ammoSpriteHolder;

        [SerializeField]
        private Text ammoCount;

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
        private Button reloadVideoAdsButton;

        [SerializeField]
        private Image frozenWeaponBg;

        [SerializeField]
        private Image reloadBg;

        public event Action OnTryToReload = () => { };

        public event Action OnReloadVideoAdsViewed = () => { };

        public event Action<int> OnWeaponChanged = a => {};

        private const float DistanceBetweenElements = 18f;

        private AdsManager adsManager;
        private RaidData raidData;
        /// <summary>
        /// The same list object as RaidData.CurrentWeapons. currentIndex points into this list and
        /// also into RaidData.CurrentAmmo.
        /// </summary>
        private List<Weapon> elements;
        private int currentIndex;
        private bool canUseVideoAds;
        private bool videoAdsRequested;

        public void Init(RaidData data)
        {
            currentIndex = data.CurrentWeapons.IndexOf(data.CurrentAvatar.CurrentWeapon);
            raidData = data;
            elements = data.CurrentWeapons;
            InitWeapons();
            raidData.CurrentAvatar.OnAmmoSpend += OnAmmoSpend;
        }

        public void InitAds(AdsManager adsManager, bool usedVideoAds)
        {
            this.adsManager = adsManager;
            // The video refill is offered only if it was not used earlier and the ads manager
            // reports a free video of this type.
            canUseVideoAds = !usedVideoAds && adsManager.FreeVideoAvailable(VideoAdType.FreeAmmoVideo);
            this.adsManager.OnRewardedVideoShowed += OnRewardedVideoShowed;
        }

        public void PrepareForNextUse()
        {
            raidData.CurrentAvatar.OnAmmoSpend -= OnAmmoSpend;
        }

        public void UpdateAmmo()
        {
            // Endless weapons show "999" and an empty reload fill. Otherwise the fill is the
            // loaded ammo over the weapon's capacity, so 6 of 30 gives 0.2, and the number is the
            // stock of that ammo type in the global inventory.
            if (elements[currentIndex].EndlessAmmo)
            {
                reloadBg.fillAmount = 0;
                ammoCount.text = "999";
            }
            else
            {
                reloadBg.fillAmount = (float)raidData.CurrentAmmo[currentIndex] / raidData.CurrentAvatar.CurrentWeapon.AmmoCapacity;
                ammoCount.text = Singleton<GlobalInventory>.Instance.GetAmmo(elements[currentIndex].AmmoType).ToString();
            }
        }

        private void Awake()
        {
            reloadButton.onClick.AddListener(OnReloadButtonClicked);
            normalStateButton.onClick.AddListener(OnClick);
            reloadVideoAdsButton.onClick.AddListener(OnReloadVideoAdsButtonClicked);
        }

        private void OnDestroy()
        {
            if (adsManager != null)
            {
                adsManager.OnRewardedVideoShowed -= OnRewardedVideoShowed;
            }
        }

        private void OnClick()
        {
            SoundManager.Instance.SwapWeapon();
            // Wraps around: with three weapons, index 2 becomes 3 and is reset to 0.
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
            // The cases are checked in order. A loaded or endless weapon hides both reload
            // options. An empty weapon first offers the rewarded video, if that is still allowed
            // and the avatar is missing ammo; otherwise it offers the plain reload with an
            // ammo-type sprite, if the avatar has ammo to reload.
            if (elements[currentIndex].EndlessAmmo || raidData.CurrentAmmo[currentIndex] > 0)
            {
                reloadGO.SetActive(false);
                reloadVideoAdsButton.gameObject.SetActive(false);
            }
            else if (canUseVideoAds && raidData.CurrentAvatar.IsMissingAmmo())
            {
                reloadVideoAdsButton.gameObject.SetActive(true);
            }
            else if (raidData.CurrentAvatar.HasAmmoForReloadWeapon())
            {
                reloadGO.SetActive(true);
                reloadAmmo.sprite = ammoSpriteHolder.GetSprite("reloadammo_" + raidData.CurrentAvatar.CurrentWeapon.AmmoType.ToString().ToLower());
                reloadAmmo.SetNativeSize();
            }
        }

        private void OnReloadButtonClicked()
        {
            // A reload is requested only when a finite magazine is empty.
            if (!elements[currentIndex].EndlessAmmo && raidData.CurrentAmmo[currentIndex] == 0)
            {
                OnTryToReload();
            }
        }

        private void OnReloadVideoAdsButtonClicked()
        {
            reloadVideoAdsButton.gameObject.SetActive(false);
            // Marks the request so that OnRewardedVideoShowed can tell this video from others.
            videoAdsRequested = true;
            adsManager.ShowVideoAds();
        }

        private void OnRewardedVideoShowed()
        {
            // Other menus show rewarded videos too (second life); only the one asked for here
            // refills the weapon.
            if (!videoAdsRequested)
            {
                return;
            }
            // Clearing canUseVideoAds means the video option is offered at most once per InitAds.
            // PurchaseFreeVideo is then called for the ammo video type before listeners get
            // OnReloadVideoAdsViewed.
            videoAdsRequested = false;
            canUseVideoAds = false;
            adsManager.PurchaseFreeVideo(VideoAdType.FreeAmmoVideo);
            OnReloadVideoAdsViewed();
        }

        public void UpdateFreezeState()
        {
            // FrozenWeapon holds weapon indices, so the frozen background follows currentIndex.
            frozenWeaponBg.gameObject.SetActive(raidData.FrozenWeapon.Contains(currentIndex));
        }

        private void InitWeapons()
        {
            ammoTypeIcon.sprite = ammoTypeSpriteHolder.GetSprite("icon_ammo_" + elements[currentIndex].AmmoType.ToString().ToLower());
            // OnAmmoSpend is reused here to refresh the ammo text and the reload buttons for the
            // newly selected weapon.
            OnAmmoSpend();
            weaponIcon.sprite = weaponSpHolder.GetSprite(elements[currentIndex].Type.ToString().ToLower());
            weaponIcon.SetNativeSize();
            UpdateFreezeState();
        }
    }
}
