/*
 * Shows one mercenary's details and lets the player buy perk upgrades with credits. SetMerc
 * selects the mercenary before Start. Start binds the three perk icons, the arsenal button, name,
 * portrait and health, then selects the health perk. OnPerkClicked sets currentPerk, updates the
 * texts and highlight border, and refreshes the upgrade button. OnUpgradeButtonClicked spends
 * credits, raises the perk level, reports quest and achievement progress, and replays the
 * selection so every display reflects the new level.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AlvoRo.BusinessLogic;
using Calculator;
using static AlvoRo.BusinessLogic.Items;

using System.Linq;

namespace AlvoRo.Client{
	public class MercenarieMenu : CommonMenu {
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
		private ArsenalButton arsenalButton;
		[SerializeField]
		private ParticleSystem upgradeParticleSystem;
		[SerializeField]
		private GameObject tutorialUpgrade;
		[SerializeField]
		private Sprite activeButtonBg;
		[SerializeField]
		private Sprite inactiveButtonBg;


		private Mercenarie currentMercenarie;
		private Perks.PerkType currentPerk;

		/// <summary>
		/// Uses the first mercenary whose type matches; LINQ First throws if none matches. Must run
		/// before Start, which dereferences currentMercenarie.
		/// </summary>
		public void SetMerc(Mercenarie.MercType merc){
			currentMercenarie = Mercenaries.Instance.GetAll().First(m => m.Type == merc);
		}

		private void Start(){

			backButton.onClick.AddListener (OnBackButtonClicked);

			upgradeButton.onClick.AddListener (OnUpgradeButtonClicked);

			healthPerk.OnPerkPressed += OnPerkClicked;
			armorPerk.OnPerkPressed += OnPerkClicked;
			critPerk.OnPerkPressed += OnPerkClicked;

			// True only while the stored flag is still 0, so the upgrade tutorial appears the
			// first time this menu opens, and the flag is set to 1 at once.
			bool tutorUpgPassed = PlayerPrefs.GetInt ("TutorialUpgrade.passed", 0) == 0;
			if (tutorUpgPassed) {
				PlayerPrefs.SetInt ("TutorialUpgrade.passed", 1);
				tutorialUpgrade.SetActive (true);
			}

			healthPerk.Init (Perks.PerkType.Health, currentMercenarie);
			// The icon field armorPerk carries the weapon bonus perk and critPerk carries skill
			// cooldown; GetCurrentPerkIcon and the border switch rely on the same pairing.
			armorPerk.Init (Perks.PerkType.WeaponBonus, currentMercenarie);
			critPerk.Init (Perks.PerkType.SkillCooldown, currentMercenarie);
			arsenalButton.Init (GlobalInventory.Instance.GetActualWeapon (currentMercenarie.Type), currentMercenarie, menuManager);

			mercenarieName.text = LocalizationManager.Instance.Get ("class." + currentMercenarie.Type.ToString ().ToLower ());
			// The sprite key joins the lower-case type name with the current level, so a type X at
			// level 2 looks up unit_x2.
			mercIcon.sprite = mercSpHolder.GetSprite ("unit_" + currentMercenarie.Type.ToString ().ToLower () + currentMercenarie.Level);
			mercIcon.SetNativeSize ();
			UpdateHealth ();

			OnPerkClicked (Perks.PerkType.Health);
		}

		private void Update(){
			if (Input.GetKeyDown (KeyCode.Escape)) {
				OnBackButtonClicked ();
			}
		}

		private void UpdateUpgradeButton(){
			
			// Level 9 is treated as the maximum: the upgrade group is hidden and no cost is looked
			// up, which also keeps the level + 1 index in range.
			if (currentMercenarie.PerkLevels [currentPerk] == 9) {
				upgradeButtonGroup.gameObject.SetActive (false);
				return;
			}

			// Costs are indexed by the level being bought, so a perk at level 3 shows the price
			// stored at index 4. The button background turns active only when credits cover that
			// price.
			int cost = Perks.Instance.Costs [currentPerk] [currentMercenarie.PerkLevels [currentPerk] + 1];

			upgradeButtonGroup.gameObject.SetActive (true);
			UpdateButtonState(cost <= Credits.Instance.Value);
			upgradeCost.text = Perks.Instance.Costs [currentPerk] [currentMercenarie.PerkLevels [currentPerk] + 1].ToString ();

		}

		private void OnPerkClicked(Perks.PerkType perk){

			if (perk == Perks.PerkType.Health) {
				perkName.text = LocalizationManager.Instance.Get ("perk.health");
				upgradeDesc.text = LocalizationManager.Instance.Get ("perk.health.desc");
				upgradeValue.text = " +" + Perks.Instance.GetActualValue (perk, currentMercenarie.PerkLevels [perk]) + " " + LocalizationManager.Instance.Get ("ui.upgrade.pt");
			}
			if (perk == Perks.PerkType.WeaponBonus) {
				perkName.text = LocalizationManager.Instance.Get ("perk." + currentMercenarie.Type.ToString ().ToLower () + "1");
				upgradeDesc.text = LocalizationManager.Instance.Get ("perk." + currentMercenarie.Type.ToString ().ToLower () + "1.desc");
				upgradeValue.text = " +" + Perks.Instance.GetActualValue (perk, currentMercenarie.PerkLevels [perk]) + " " + LocalizationManager.Instance.Get ("ui.upgrade.pt");
			}
			if (perk == Perks.PerkType.SkillCooldown) {
				perkName.text = LocalizationManager.Instance.Get ("perk." + currentMercenarie.Type.ToString ().ToLower () + "2");
				upgradeDesc.text = LocalizationManager.Instance.Get ("perk." + currentMercenarie.Type.ToString ().ToLower () + "2.desc");
				// Cooldown is shown as 20 minus the perk's stored value at the current level, so a
				// stored value of 5 displays 15 turns.
				upgradeValue.text = " " + (20 - Perks.Instance.Values [perk] [currentMercenarie.PerkLevels [perk]]) + " " + LocalizationManager.Instance.Get ("ui.upgrade.turn");
			}

			currentPerk = perk;

			healthPerk.SetBorder (false);
			armorPerk.SetBorder (false);
			critPerk.SetBorder (false);
			switch (perk) {
			case Perks.PerkType.Health:
				healthPerk.SetBorder (true);
				break;
			case Perks.PerkType.SkillCooldown:
				critPerk.SetBorder (true);
				break;
			case Perks.PerkType.WeaponBonus:
				armorPerk.SetBorder (true);
				break;
			}
			UpdateUpgradeButton();
		}

		private void OnBackButtonClicked(){
			menuManager.CloseMenu<MercenarieMenu>();
		}


		private void OnUpgradeButtonClicked(){
			// Uses the same maximum-level guard as UpdateUpgradeButton; a blocked perk icon also
			// refuses the upgrade.
			if (currentMercenarie.PerkLevels [currentPerk] == 9) {
				return;
			}
			int cost = Perks.Instance.Costs [currentPerk] [currentMercenarie.PerkLevels [currentPerk] + 1];
			PerkIcon perkIcon = GetCurrentPerkIcon ();
			if (perkIcon.IsBlocked) {
				return;
			}
			// Credits are deducted after UpgradePerk, then OnPerkClicked re-reads the new level so
			// the cost and value texts show the next step. If credits fall short, only a miss
			// sound plays.
			if (Credits.Instance.Value >= cost) {
				Mercenaries.Instance.UpgradePerk (currentMercenarie.Type, currentPerk);
				Credits.Instance.Value -= cost;
				OnPerkClicked (currentPerk);
				Quests.Instance.RegisterEvent (Quest.QtType.UpgradeMercenarie, 1);
				AchievManager.Instance.RegisterMercUpgrade ();

				healthPerk.Refresh ();
				armorPerk.Refresh ();
				critPerk.Refresh ();

				SoundManager.Instance.Upgrade ();
				UpdateHealth ();
				perkIcon.WhiteFeedback ();
				upgradeParticleSystem.transform.position = perkIcon.transform.position;
				upgradeParticleSystem.Clear ();
				upgradeParticleSystem.Play ();
			} else {
				SoundManager.Instance.MissAttack ();
			}

		}

		private PerkIcon GetCurrentPerkIcon(){
			switch (currentPerk) {
			case Perks.PerkType.Health:
				return healthPerk;
			case Perks.PerkType.SkillCooldown:
				return critPerk;
			case Perks.PerkType.WeaponBonus:
				return armorPerk;
			}

			// Returns null for any perk type other than the three handled above.
			return null;
		}

		private void UpdateHealth(){
			mercHealth.text = currentMercenarie.Health.ToString ();
		}

		private void UpdateButtonState(bool active){
			buyButtonBg.sprite = active ? activeButtonBg : inactiveButtonBg;
		}
	}
}
