/*
 * Lets the player view a mercenary and buy perk upgrades with credits. SetMerc selects the
 * mercenary before activation; OnEnable fills the four perk icons, name, portrait and health, then
 * selects the Health perk. OnPerkClicked shows the chosen perk's text and value, marks its border,
 * stores it as currentPerk and refreshes the upgrade button, whose price comes from Perks costs at
 * the next level. OnUpgradeButtonClicked pays for and applies the upgrade through Mercenaries,
 * then rebuilds the view. The weapon button hands the mercenary to the weapon equip menu, and a
 * tutorial button is shown until the player dismisses it once.
 */
using GALRALIX.Model;
using GALRALIX.UI;
using GALRALIX.Utils;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GALRALIX.Viewer
{
    public class MercenarieMenu : CommonMenu
    {
        [SerializeField]
        private Image mercIcon;
        [SerializeField]
        private SpriteHolder mercSpHolder;
        [SerializeField]
        private PerkIcon healthPerk;
        [SerializeField]
        private PerkIcon damagePerk;
        [SerializeField]
        private PerkIcon armorPerk;
        [SerializeField]
        private PerkIcon critPerk;
        [SerializeField]
        private GameObject upgradeButtonGroup;
        [SerializeField]
        private Button backButton;
        [SerializeField]
        private Button upgradeButton;
        [SerializeField]
        private TextV2 upgradeCaption;
        [SerializeField]
        private TextV2 mercenarieName;
        [SerializeField]
        private TextV2 perkName;
        [SerializeField]
        private TextV2 upgradeDesc;
        [SerializeField]
        private TextV2 upgradeCost;
        [SerializeField]
        private TextV2 upgradeValue;
        [SerializeField]
        private TextV2 mercHealth;
        [SerializeField]
        private Button weaponButton;
        [SerializeField]
        private ParticleSystem upgradeParticleSystem;
        [SerializeField]
        private WeaponEquipMenu weaponEquipMenu;
        [SerializeField]
        private Button tutorialUpgradeButton;

        /// <summary>
        /// Set by SetMerc; null until then, and OnEnable dereferences it.
        /// </summary>
        private Mercenarie currentMercenarie;
        /// <summary>
        /// Perk whose details and upgrade button are shown; updated only inside OnPerkClicked.
        /// </summary>
        private Perks.PerkType currentPerk;

        public void SetMerc(Mercenarie.MercType merc)
        {
            // First throws if no mercenary of this type exists.
            currentMercenarie = Mercenaries.Instance.GetAll().First(m => m.Type == merc);
        }

        private void Start()
        {
            backButton.onClick.AddListener(OnBackButtonClicked);
            upgradeButton.onClick.AddListener(OnUpgradeButtonClicked);
            weaponButton.onClick.AddListener(OnWeaponButtonClicked);
            tutorialUpgradeButton.onClick.AddListener(OnTutorialUpgradeButtonPressed);

            // All four icons share one handler; the perk type each icon passes back picks the
            // branch.
            healthPerk.OnPerkPressed += OnPerkClicked;
            damagePerk.OnPerkPressed += OnPerkClicked;
            armorPerk.OnPerkPressed += OnPerkClicked;
            critPerk.OnPerkPressed += OnPerkClicked;
            upgradeCaption.text = LocalizationManager.Instance.Get("ui.upgrade.caption");
            // Tutorial button shows until OnTutorialUpgradeButtonPressed stores 1 under this key.
            bool isShowTutorial = PlayerPrefs.GetInt("TutorialUpgrade.passed", 0) == 0;
            if (isShowTutorial)
            {
                tutorialUpgradeButton.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Unity calls OnEnable before Start, so on the first activation this view is built before
        /// the button listeners and caption text are set.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            healthPerk.Init(Perks.PerkType.Health, currentMercenarie);
            damagePerk.Init(Perks.PerkType.Damage, currentMercenarie);
            // Icons and perks are paired by this mapping: armorPerk carries WeaponBonus and
            // critPerk carries SkillCooldown; OnPerkClicked and GetCurrentPerkIcon use the same
            // pairing.
            armorPerk.Init(Perks.PerkType.WeaponBonus, currentMercenarie);
            critPerk.Init(Perks.PerkType.SkillCooldown, currentMercenarie);

            mercenarieName.text = LocalizationManager.Instance.Get("class." + currentMercenarie.Type.ToString().ToLower());
            mercIcon.sprite = mercSpHolder.GetSprite("unit_" + currentMercenarie.Type.ToString().ToLower());
            UpdateHealth();
            // Opening always starts with Health selected, which also sets currentPerk and the
            // upgrade button.
            OnPerkClicked(Perks.PerkType.Health);
        }

        private void OnTutorialUpgradeButtonPressed()
        {
            tutorialUpgradeButton.gameObject.SetActive(false);
            PlayerPrefs.SetInt("TutorialUpgrade.passed", 1);
        }

        private void Update()
        {
            // Escape closes the menu at any moment while it is active.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnBackButtonClicked();
            }
        }

        private void UpdateUpgradeButton()
        {
            // Level 9 is treated as the cap: no next-level cost is looked up and the upgrade
            // controls are hidden.
            if (currentMercenarie.PerkLevels[currentPerk] == 9)
            {
                // Button is locked
                this.upgradeButtonGroup.SetActive(false);
            }
            else
            {
                // Cost of the next level: a perk at level 2 is priced at Costs[perk][3].
                int price = Perks.Instance.Costs[currentPerk][currentMercenarie.PerkLevels[currentPerk] + 1];

                // The whole group is hidden, not just disabled, when credits are short.
                upgradeButtonGroup.SetActive(Credits.Instance.Value >= price);
                upgradeCost.text = Perks.Instance.Costs[currentPerk][currentMercenarie.PerkLevels[currentPerk] + 1].ToString();
            }

        }

        private void OnWeaponButtonClicked()
        {
            weaponEquipMenu.SetMerc(currentMercenarie);
            // With no weapons the menu stays open and only a sound plays.
            if (weaponEquipMenu.HaveWeapons())
            {
                gameObject.SetActive(false);
                weaponEquipMenu.gameObject.SetActive(true);
            }
            else
            {
                SoundManager.Instance.EmptyAttack();
            }
        }

        private void OnPerkClicked(Perks.PerkType perk)
        {
            if (perk == Perks.PerkType.Health)
            {
                perkName.text = LocalizationManager.Instance.Get("perk.health");
                upgradeDesc.text = LocalizationManager.Instance.Get("perk.health.desc");
                // Shows the value stored for the current level, e.g. Values[Health][level].
                upgradeValue.text = " +" + Perks.Instance.Values[perk][currentMercenarie.PerkLevels[perk]] + " " + LocalizationManager.Instance.Get("ui.upgrade.pt");
            }
            if (perk == Perks.PerkType.Damage)
            {
                perkName.text = LocalizationManager.Instance.Get("perk.damage");
                upgradeDesc.text = LocalizationManager.Instance.Get("perk.damage.desc");
                upgradeValue.text = " +" + Perks.Instance.Values[perk][currentMercenarie.PerkLevels[perk]] + " " + LocalizationManager.Instance.Get("ui.upgrade.pt");
            }
            if (perk == Perks.PerkType.WeaponBonus)
            {
                // Perk names and descriptions for the two class perks are keyed by the mercenary
                // type in lower case plus "1" or "2".
                perkName.text = LocalizationManager.Instance.Get("perk." + this.currentMercenarie.Type.ToString().ToLower() + "1");
                upgradeDesc.text = LocalizationManager.Instance.Get("perk." + this.currentMercenarie.Type.ToString().ToLower() + "1.desc");
                upgradeValue.text = " +" + Perks.Instance.Values[perk][currentMercenarie.PerkLevels[perk]] + " " + LocalizationManager.Instance.Get("ui.upgrade.pt");
            }
            if (perk == Perks.PerkType.SkillCooldown)
            {
                perkName.text = LocalizationManager.Instance.Get("perk." + this.currentMercenarie.Type.ToString().ToLower() + "2");
                upgradeDesc.text = LocalizationManager.Instance.Get("perk." + this.currentMercenarie.Type.ToString().ToLower() + "2.desc");
                // Cooldown is shown as 20 minus the stored value: a value of 3 displays " 17"
                // followed by the turn label.
                upgradeValue.text = " " + (20 - Perks.Instance.Values[perk][currentMercenarie.PerkLevels[perk]]) + " " + LocalizationManager.Instance.Get("ui.upgrade.turn");
            }
            // Stored before UpdateUpgradeButton, which reads currentPerk to price the next level.
            currentPerk = perk;
            // All borders are cleared first so only the selected icon ends up marked.
            healthPerk.SetBorder(false);
            damagePerk.SetBorder(false);
            armorPerk.SetBorder(false);
            critPerk.SetBorder(false);
            switch (perk)
            {
                case Perks.PerkType.Health:
                    healthPerk.SetBorder(true);
                    break;
                case Perks.PerkType.Damage:
                    damagePerk.SetBorder(true);
                    break;
                case Perks.PerkType.SkillCooldown:
                    critPerk.SetBorder(true);
                    break;
                case Perks.PerkType.WeaponBonus:
                    armorPerk.SetBorder(true);
                    break;
            }
            UpdateUpgradeButton();
        }

        private void OnBackButtonClicked()
        {
            gameObject.SetActive(false);
        }

        private void OnUpgradeButtonClicked()
        {
            // Same next-level price as UpdateUpgradeButton shows; at level 9 the button group is
            // hidden, so this is not reached there.
            int price = Perks.Instance.Costs[currentPerk][currentMercenarie.PerkLevels[currentPerk] + 1];
            PerkIcon icon = GetCurrentPerkIcon();
            if (icon.IsBlocked)
            {
                return;
            }
            // Checked again here because credits can change after the button group was last
            // refreshed.
            if (Credits.Instance.Value >= price)
            {
                // Upgrade is applied before paying, then OnPerkClicked redraws the new level's
                // value and reprices the button against the reduced credits.
                Mercenaries.Instance.UpgradePerk(currentMercenarie.Type, currentPerk);
                Credits.Instance.Value -= price;
                this.OnPerkClicked(currentPerk);
                // All icons are refreshed, not only the upgraded one.
                healthPerk.Refresh();
                damagePerk.Refresh();
                armorPerk.Refresh();
                critPerk.Refresh();
                SoundManager.Instance.Upgrade();
                UpdateHealth();
                icon.WhiteFeedback();
                // Particles are moved to the upgraded icon and cleared before playing so a fast
                // second upgrade restarts the effect.
                upgradeParticleSystem.transform.position = icon.transform.position;
                upgradeParticleSystem.Clear();
                upgradeParticleSystem.Play();
            }
        }

        /// <summary>
        /// Returns the icon paired with currentPerk under the same mapping as OnEnable, or null for
        /// any other perk type.
        /// </summary>
        private PerkIcon GetCurrentPerkIcon()
        {
            switch (currentPerk)
            {
                case Perks.PerkType.Health:
                    return healthPerk;
                case Perks.PerkType.Damage:
                    return damagePerk;
                case Perks.PerkType.SkillCooldown:
                    return critPerk;
                case Perks.PerkType.WeaponBonus:
                    return armorPerk;
            }
            return null;
        }

        /// <summary>
        /// Called on enable and after every upgrade so the health label follows the model.
        /// </summary>
        private void UpdateHealth()
        {
            mercHealth.text = currentMercenarie.Health.ToString();
        }

    }
}
