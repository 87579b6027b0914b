/*
 * Shows one mercenary's perks and lets the player spend credits to upgrade them. SetMerc picks the
 * mercenary before Start runs. Start wires the buttons and the three perk icons, shows the upgrade
 * tutorial once, fills in name, portrait and health, and selects the health perk. Selecting a perk
 * rewrites the name, description and value texts, stores it as currentPerk and recomputes the
 * upgrade button from the perk's level and cost. An upgrade raises the level, spends the credits,
 * reports to quests and achievements, then redraws the selected perk, the icons and health.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace AlvoRo
{
	public class MercenarieMenu : CommonMenu
	{
		[SerializeField]
		private Image mercIcon;

		[SerializeField]
		private Image buyButtonBg;

		[SerializeField]
		private SpriteHolder mercSpHolder;

		[SerializeField]
		private PerkIcon healthPerk;

		[SerializeField]
		private PerkIcon armorPerk;

		[SerializeField]
		private PerkIcon critPerk;

		[SerializeField]
		private GameObject upgradeButtonGroup;

		[SerializeField]
		private Button backButton;

		[SerializeField]
		private Button altBackButton;

		[SerializeField]
		private Button upgradeButton;

		[SerializeField]
		private Text mercenarieName;

		[SerializeField]
		private Text perkName;

		[SerializeField]
		private Text upgradeDesc;

		[SerializeField]
		private Text upgradeCost;

		[SerializeField]
		private Text upgradeValue;

		[SerializeField]
		private Text mercHealth;

		[SerializeField]
		private ParticleSystem upgradeParticleSystem;

		[SerializeField]
		private GameObject tutorialUpgrade;

		[SerializeField]
		private Sprite activeButtonBg;

		[SerializeField]
		private Sprite inactiveButtonBg;

		private Mercenarie currentMercenarie;
		/// <summary>
		/// Which perk the texts and upgrade button describe. It is set only in OnPerkClicked and
		/// read by the upgrade handlers.
		/// </summary>
		private Perks.PerkType currentPerk;

		public void SetMerc(Mercenarie.MercType merc)
		{
			// First throws if no mercenary has this type. The result is read in Start, so this
			// call must run before it.
			currentMercenarie = Singleton<Mercenaries>.Instance.GetAll().First((Mercenarie m) => m.Type == merc);
		}

		private void Start()
		{
			backButton.onClick.AddListener(OnBackButtonClicked);
			altBackButton.onClick.AddListener(OnBackButtonClicked);
			upgradeButton.onClick.AddListener(OnUpgradeButtonClicked);

			SharedPanel.Instance.setVisibleForArsenalButton(true);

			healthPerk.OnPerkPressed += OnPerkClicked;
			armorPerk.OnPerkPressed += OnPerkClicked;
			critPerk.OnPerkPressed += OnPerkClicked;

			//Tuto
			var tutorialPassed = PlayerPrefs.GetInt("TutorialUpgrade.passed", 0) != 0;
			if (tutorialPassed == false)
			{
				// The flag is written before the tutorial object is activated, so the tutorial is
				// shown on the first opening only.
				PlayerPrefs.SetInt("TutorialUpgrade.passed", 1);
				tutorialUpgrade.SetActive(true);
			}

			// This code binds the icon fields to perks: armorPerk shows WeaponBonus and critPerk
			// shows SkillCooldown. GetCurrentPerkIcon and the border switch keep the same pairing.
			healthPerk.Init(Perks.PerkType.Health, currentMercenarie);
			armorPerk.Init(Perks.PerkType.WeaponBonus, currentMercenarie);
			critPerk.Init(Perks.PerkType.SkillCooldown, currentMercenarie);

			ArsenalButton.Instance.Init(Singleton<GlobalInventory>.Instance.GetActualWeaponNew(currentMercenarie), currentMercenarie, menuManager, false);

			mercenarieName.text = Singleton<LocalizationManager>.Instance.Get("class." + currentMercenarie.Type.ToString().ToLower());
			mercIcon.sprite = mercSpHolder.GetSprite("unit_" + currentMercenarie.Type.ToString().ToLower() + currentMercenarie.spriteIndex);
			mercIcon.SetNativeSize();

			UpdateHealth();
			// Selecting Health last makes it the initial currentPerk and fills in the perk texts
			// and upgrade button.
			OnPerkClicked(Perks.PerkType.Health);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			AndroidInputManager.addEvent(OnBackButtonClicked);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			AndroidInputManager.removeEvent(OnBackButtonClicked);
		}

		private void UpdateUpgradeButton()
		{
			if (currentMercenarie.PerkLevels[currentPerk] == Singleton<Perks>.Instance.GetPerkMaxLevel(currentPerk))
			{
				upgradeButtonGroup.gameObject.SetActive(false);
			}
			else
			{
				// Costs is indexed by the current level, so a perk at level 2 is charged the third
				// entry in its cost list. At max level no cost is looked up.
				int cost = Singleton<Perks>.Instance.Costs[currentPerk][currentMercenarie.PerkLevels[currentPerk]];

				upgradeButtonGroup.gameObject.SetActive(true);
				// This only swaps the background sprite. The button stays clickable, and
				// OnUpgradeButtonClicked checks the credits again.
				UpdateButtonState(Singleton<Credits>.Instance.Value >= cost);
				upgradeCost.text = cost.ToString(); 
			}
		}

		private void OnPerkClicked(Perks.PerkType perk)
		{

			if (perk == Perks.PerkType.Health)
			{
				perkName.text = Singleton<LocalizationManager>.Instance.Get("perk.health");
				upgradeDesc.text = Singleton<LocalizationManager>.Instance.Get("perk.health.desc");
				upgradeValue.text = " +" + Singleton<Perks>.Instance.GetActualValue(perk, currentMercenarie.PerkLevels[perk]) + " " + Singleton<LocalizationManager>.Instance.Get("ui.upgrade.pt");
			}
			if (perk == Perks.PerkType.WeaponBonus)
			{
				perkName.text = Singleton<LocalizationManager>.Instance.Get("perk." + currentMercenarie.Type.ToString().ToLower() + "1");
				upgradeDesc.text = Singleton<LocalizationManager>.Instance.Get("perk." + currentMercenarie.Type.ToString().ToLower() + "1.desc");
				upgradeValue.text = " +" + Singleton<Perks>.Instance.GetActualValue(perk, currentMercenarie.PerkLevels[perk]) + " " + Singleton<LocalizationManager>.Instance.Get("ui.upgrade.pt");
			}
			if (perk == Perks.PerkType.SkillCooldown)
			{
				perkName.text = Singleton<LocalizationManager>.Instance.Get("perk." + currentMercenarie.Type.ToString().ToLower() + "2");
				upgradeDesc.text = Singleton<LocalizationManager>.Instance.Get("perk." + currentMercenarie.Type.ToString().ToLower() + "2.desc");
				// The percent format multiplies by 100 and keeps up to two decimals, so 0.125 is
				// shown as 12.5%.
				upgradeValue.text = currentMercenarie.SkillRepeatChance.ToString("##0.##%");
			}

			
			currentPerk = perk;
			UpdateUpgradeButton();

			// All borders are cleared first so that only the selected perk's icon stays
			// highlighted.
			healthPerk.SetBorder(false);
			armorPerk.SetBorder(false);
			critPerk.SetBorder(false);

			switch (perk)
			{
				case Perks.PerkType.Health:
					healthPerk.SetBorder(true);
					break;
				case Perks.PerkType.SkillCooldown:
					critPerk.SetBorder(true);
					break;
				case Perks.PerkType.WeaponBonus:
					armorPerk.SetBorder(true);
					break;
			}
		}

		private void OnBackButtonClicked()
		{
			menuManager.CloseMenu<MercenarieMenu>();
		}

		private void OnUpgradeButtonClicked()
		{
			// Same guard as in UpdateUpgradeButton, so no cost is read for a perk that is already
			// at max level.
			if (currentMercenarie.PerkLevels[currentPerk] == Singleton<Perks>.Instance.GetPerkMaxLevel(currentPerk))
				return;

			int cost = Singleton<Perks>.Instance.Costs[currentPerk][currentMercenarie.PerkLevels[currentPerk]];
			var icon = GetCurrentPerkIcon();
			// A blocked icon stops the upgrade before any credits are compared or spent.
			if (icon.IsBlocked)
				return;

			if (Singleton<Credits>.Instance.Value >= cost)
			{
				// The level is raised before OnPerkClicked runs, so the redrawn value, cost and
				// button state reflect the new level.
				Singleton<Mercenaries>.Instance.UpgradePerk(currentMercenarie.Type, currentPerk);
				Singleton<Credits>.Instance.SpendCredits(cost, "UpgradeMercenarie", false);

				OnPerkClicked(currentPerk);

				Singleton<Quests>.Instance.RegisterEvent(Quest.QtType.UpgradeMercenarie, 1);
				Singleton<AchievManager>.Instance.RegisterMercUpgrade();

				healthPerk.Refresh();
				armorPerk.Refresh();
				critPerk.Refresh();

				SingletonMonoBehaviour<SoundManager>.Instance.Upgrade();

				UpdateHealth();
				icon.WhiteFeedback();

				// The particle effect is moved to the upgraded icon and restarted from empty on
				// each upgrade.
				upgradeParticleSystem.transform.position = icon.transform.position;
				upgradeParticleSystem.Clear();
				upgradeParticleSystem.Play();

			}
			else
			{
				// With too few credits only a miss sound plays and nothing is spent.
				SingletonMonoBehaviour<SoundManager>.Instance.MissAttack();
			}
		}

		private PerkIcon GetCurrentPerkIcon()
		{
			switch(currentPerk)
			{
			case Perks.PerkType.Health:
				return healthPerk;
			case Perks.PerkType.SkillCooldown:
				return critPerk;				
			case Perks.PerkType.WeaponBonus:
				return armorPerk;								
			}

			// Any perk type other than the three handled here gets null.
			return null;
		}

		private void UpdateHealth()
		{
			mercHealth.text = currentMercenarie.Health.ToString();
		}

		private void UpdateButtonState(bool active)
		{
			buyButtonBg.sprite = !active ? inactiveButtonBg : activeButtonBg;
		}
	}
}
