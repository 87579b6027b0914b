/*
 * Shows a monster's portrait, name, difficulty-adjusted health and damage, and one icon and
 * description per ability. The monster and LevelNumber are set from outside before Start runs. The
 * back button and the Android back input both close the menu.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
	public class MonsterInfoMenu : CommonMenu
	{
		[SerializeField]
		private Text monsterName;

		[SerializeField]
		private Text monsterHealth;

		[SerializeField]
		private Text monsterDamage;

		[SerializeField]
		private Image monsterIcon;

		[SerializeField]
		private Button backButton;

		[SerializeField]
		private SpriteHolder monsterSpHolder;

		[SerializeField]
		private SpriteHolder abilitySpHolder;

		[SerializeField]
		private Text[] abilityDescs;

		[SerializeField]
		private Image[] abilityIcons;

		[SerializeField]
		private Text monsterNoAbilities;

		[SerializeField]
		private GameObject abilitiesGroup;

		public Monster monster;
		public int LevelNumber { get; set; }

		private void Start()
		{
			backButton.onClick.AddListener(OnBackButtonClicked);

			monsterIcon.sprite = monsterSpHolder.GetSprite("unit_" + monster.Type.ToString().ToLower());
			monsterIcon.SetNativeSize();

			monsterName.text = Singleton<LocalizationManager>.Instance.Get("monster." + monster.Type.ToString().ToLower());
			// Base health and damage go through DifficultyManager with LevelNumber, so the same
			// monster shows different numbers on different levels.
			monsterHealth.text = Singleton<DifficultyManager>.Instance.ModifiedHealth(monster.Health, LevelNumber).ToString();
			monsterDamage.text = Singleton<DifficultyManager>.Instance.ModifiedDamage(monster.Damage, LevelNumber).ToString();

			// All icons are hidden first and then one is shown per ability, so slots beyond the
			// ability count stay hidden. monster.Abilities must not hold more entries than
			// abilityIcons or abilityDescs.
			foreach (var ico in abilityIcons)
				ico.gameObject.SetActive(false);

			int i = 0;
			foreach (Monster.AbilityType abType in monster.Abilities)
			{
				abilityIcons[i].gameObject.SetActive(true);
				abilityDescs[i].text = Singleton<LocalizationManager>.Instance.Get("ability." + abType.ToString().ToLower());
				abilityIcons[i++].sprite = abilitySpHolder.GetSprite("icon_ability_" + abType.ToString().ToLower());
			}

			// With no abilities, the whole ability group is hidden and a no-abilities text is
			// shown instead.
			if (monster.Abilities.Count == 0)
			{
				monsterNoAbilities.gameObject.SetActive(true);
				abilitiesGroup.gameObject.SetActive(false);
			}
			else
			{
				monsterNoAbilities.gameObject.SetActive(false);
				abilitiesGroup.gameObject.SetActive(true);
			}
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

		private void OnBackButtonClicked()
		{
			menuManager.CloseMenu<MonsterInfoMenu>();
		}
	}
}
