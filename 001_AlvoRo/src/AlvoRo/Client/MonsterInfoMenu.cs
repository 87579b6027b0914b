/*
 * Displays a read-only info card for the monster assigned to the public monster field before
 * Start. The card shows the icon, localized name, difficulty-adjusted health and damage, and one
 * icon plus description for each ability. The back button and Escape close it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AlvoRo.BusinessLogic;
using Calculator;


namespace AlvoRo.Client{
	public class MonsterInfoMenu : CommonMenu {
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

		private void Start(){
			backButton.onClick.AddListener (OnBackButtonClicked);

			monsterIcon.sprite = monsterSpHolder.GetSprite ("unit_" + monster.Type.ToString ().ToLower ());
			monsterIcon.SetNativeSize ();
			monsterName.text = LocalizationManager.Instance.Get("monster." + monster.Type.ToString().ToLower());
			// Shown values pass through DifficultyManager, so they can differ from the raw Health
			// and Damage stored on the monster.
			monsterHealth.text = DifficultyManager.Instance.ModifiedHealth(monster.Health).ToString();
			monsterDamage.text = DifficultyManager.Instance.ModifiedDamage(monster.Damage).ToString();

			// All slots are hidden first, then one is shown per ability in list order. cIndx
			// indexes both arrays, so the ability count must not exceed either array's length.
			foreach(Image img in abilityIcons){
				img.gameObject.SetActive (false);
			}

			int cIndx = 0;

			foreach(Monster.AbilityType ability in monster.Abilities){
				abilityIcons [cIndx].gameObject.SetActive (true);
				abilityDescs [cIndx].text = LocalizationManager.Instance.Get("ability."+ability.ToString().ToLower());
				abilityIcons[cIndx++].sprite = abilitySpHolder.GetSprite("icon_ability_" + ability.ToString().ToLower());
			}

			// With no abilities, the group is hidden and the no-abilities text is shown instead.
			if (monster.Abilities.Count == 0) {
				monsterNoAbilities.gameObject.SetActive (true);
				abilitiesGroup.gameObject.SetActive (false);
			} else {
				monsterNoAbilities.gameObject.SetActive (false);
				abilitiesGroup.gameObject.SetActive (true);
			}
		}

		private void Update(){
			if (Input.GetKeyDown (KeyCode.Escape)) {
				OnBackButtonClicked ();
			}
		}

		private void OnBackButtonClicked(){
			menuManager.CloseMenu<MonsterInfoMenu>();
		}
	}
}
