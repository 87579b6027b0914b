/*
 * Drives the battle screen from a Battle's events. Init stores the battle and raid data,
 * subscribes a handler to each listed Battle event and sets up the background, mercenary icon and
 * weapon ads. PrepareForNextUse undoes those subscriptions and destroys the panels, so each Init
 * needs a matching PrepareForNextUse before the viewer serves another battle. Monster and item
 * panels live in the panels list in stack order and are found by id with First, which throws if no
 * panel has that id. New panels spawn above the stack and slide to a slot computed from their list
 * index; removed panels go back to the pool once their removal finishes, and the others close the
 * gap.
 */
using System;
using System.Collections.Generic;
using AlvoRo.BusinessLogic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;

namespace AlvoRo.Client
{
    public class BattleViewer : CommonScreen
    {
		/// <summary>
		/// Both events start with an empty handler, so they can be raised without a null check even
		/// when nothing has subscribed.
		/// </summary>
		public event Action<int> OnPanelPressed = a => { };
		public event Action OnPlayerPerkUsed = () => { };

		public WeaponPanel weaponPanel;

		[SerializeField] private Image levelBackground;
		[SerializeField] private IngameMercIcon mercIcon;

		[SerializeField] private SpriteHolder levelSpHolder;

		[SerializeField] private GameObject tutorialUltra;
		[SerializeField] private GameObject tutorialSwapWeapon;

		[SerializeField] private ObjectPool battlePanelObjectPool;

		[SerializeField] private Transform panelsParent;

		/// <summary>
		/// SpawnPanel places new panels from upperPanelY upward, and GetFinalPos measures their
		/// target slots up from lowerPanelY.
		/// </summary>
		[SerializeField] private float upperPanelY;
		[SerializeField] private float lowerPanelY;

		[SerializeField] private ParticleSystem bloodParticleSystem;
		[SerializeField] private FlyingObjsManager flyingObjsManager;

		[SerializeField] private Image heroHealthBar;
		[SerializeField] private Image heroPoisonBar;
		[SerializeField] private Text nymericHeroHealth;
		[SerializeField] private WhiteBar heroHealthWhiteBar;

		[SerializeField] private Image bloodFade;
		[SerializeField] private Image perk;
		[SerializeField] private Image perkBorder;

		[SerializeField] private Button playerIconButton;
		[SerializeField] private ButtonFeedback playerIconButtonFeedback;
		[SerializeField] private ButtonFeedback weaponPanelButtonFeedback;
		private RaidData raidData { get; set; }
		private Battle currentBattle { get; set; }
		private List<BattlePanel> panels { get; set; }
		private Tweener perkTweener { get; set; }
		private AdsManager adsManager { get; set; }
        /// <summary>
        /// Vertical step between stacked panels, used for both spawn positions and target slots.
        /// </summary>
        private const float PanelHeight = 33;

		public void ShowTutorialUltra()
		{
			tutorialUltra.gameObject.SetActive(true);
		}

		public bool CanShowSecondLifeMenu()
		{
            // True only while this raid's second-chance ad is unused and the ads manager reports a
            // SecondLifeVideo available.
            return (!raidData.UsedVideoAdsSecondChance) && adsManager.FreeVideoAvailable(VideoAdType.SecondLifeVideo);
		}
			
		public void ShowSecondLifeMenu()
		{
			if (!CanShowSecondLifeMenu())
			{
					return;
			}

			// The chance is marked used before the menu opens, so a later death in the same raid
			// is not offered it again, whatever the menu's outcome.
			raidData.UseVideoAdsSecondChance();

			var menu = menuManager.OpenMenu<SecondLifeMenu>() as SecondLifeMenu;
			// The menu's outcome is handled by OnRestoredLife, which either restores the player or
			// lets the death stand.
			menu.OnRestoredLife += OnRestoredLife;
		}

		private void OnRestoredLife(bool restored)
		{
			if (restored)
			{
				currentBattle.RestoreAfterSecondLife();
			}
			else
			{
				currentBattle.PlayerDiedAfterSecondLife();
			}
		}

		public void ShowTutorialSwapWeapon()
		{
			tutorialSwapWeapon.gameObject.SetActive(true);
		}

		public void PlayerDied()
		{
			mercIcon.MakeCorpse();
		}

		public void Init(Battle battle, RaidData data)
        {
			// blackboard comes from CommonScreen.Init, which must have run before this call.
			adsManager = blackboard.GetObject<AdsManager>();

            raidData = data;
            currentBattle = battle;

			// The sprite key is "sector" plus the location id, so location 3 looks up "sector3".
			levelBackground.sprite = levelSpHolder.GetSprite("sector" + data.CurrentLocation.Id);

            panels = new List<BattlePanel>();

            currentBattle.OnMonsterAdded += OnMonsterAdded;
			currentBattle.OnMonsterRemoved += OnMonsterRemoved;
			currentBattle.OnMonsterHealthUpdated += OnMonsterHealthUpdated;
			currentBattle.OnMonsterTurnedIntoCorpse += OnMonsterTurnedIntoCorpse;
			currentBattle.OnCorpseRemoved += OnCorpseRemoved;
			currentBattle.OnItemAdded += OnItemAdded;
            currentBattle.OnItemGainedAndRemoved += OnItemGainedAndRemoved;
			currentBattle.OnMonsterWhiteBarUpdated += OnMonsterWhiteBarUpdated;
            currentBattle.OnPlayerHealthUpdated += OnPlayerHealthUpdated;
			currentBattle.OnPlayerWhiteBarUpdated += OnPlayerWhiteBarUpdated;
			currentBattle.OnPlayerCritAttacked += OnPlayerCritAttacked;
			currentBattle.OnPlayerMissed += OnPlayerMissed;
			currentBattle.OnPlayerPoisonLevelChanged += OnPlayerPoisonLevelChanged;
			currentBattle.OnMonsterHealed += OnMonsterHealed;
			currentBattle.OnMonsterStoleLife += OnMonsterStoleLife;
			currentBattle.OnMonsterUseAbility += OnMonsterUsedAbility;
			currentBattle.OnMonsterRessurected += OnMonsterRessurected;
			currentBattle.OnMonsterMutatedToSecondShell += OnMonsterMutatedToDoubleShell;
			currentBattle.OnPlayerEmptyAttacked += OnPlayerEmptyAttacked;
			currentBattle.OnSkillCooldownUpdated += OnSkillCooldownUpdated;
			currentBattle.OnPlayerAttacked += OnPlayerAttacked;
			currentBattle.OnFreezePlayerWeapon += OnFreezePlayerWeapon;
			currentBattle.OnAllAbilitiesRemoved += OnMonsterAllAbilitiesRemoved;
			currentBattle.OnMonsterFreezed += OnMonsterFreezed;
			currentBattle.OnItemTurnToMoney += OnItemTurnToMoney;
			currentBattle.OnMonsterTurnToMoney += OnMonsterTurnToMoney;
			currentBattle.OnMonsterAttacked += OnMonsterAttacked;

			// Icon key is "unit_", the lowercased mercenary type and the level; a hypothetical
			// type Scout at level 2 gives "unit_scout2". The second argument is true only on the
			// SuperArmor map event.
			mercIcon.Init("unit_" + data.CurrentMerc.Type.ToString().ToLower() + data.CurrentMerc.Level, raidData.CurrentMapEvent == MapEvent.SuperArmor);
			weaponPanel.InitAds(adsManager, raidData.UsedVideoAdsReload);
		}	

		/// <summary>
		/// Must remove exactly the handlers Init added; a missed one would keep this viewer
		/// reacting to a previous battle. The panels are destroyed rather than returned to the
		/// pool.
		/// </summary>
		public void PrepareForNextUse()
		{
            currentBattle.OnMonsterAdded -= OnMonsterAdded;
			currentBattle.OnMonsterRemoved -= OnMonsterRemoved;
			currentBattle.OnMonsterHealthUpdated -= OnMonsterHealthUpdated;
			currentBattle.OnMonsterTurnedIntoCorpse -= OnMonsterTurnedIntoCorpse;
			currentBattle.OnCorpseRemoved -= OnCorpseRemoved;
			currentBattle.OnItemAdded -= OnItemAdded;
            currentBattle.OnItemGainedAndRemoved -= OnItemGainedAndRemoved;
			currentBattle.OnMonsterWhiteBarUpdated -= OnMonsterWhiteBarUpdated;
            currentBattle.OnPlayerHealthUpdated -= OnPlayerHealthUpdated;
			currentBattle.OnPlayerWhiteBarUpdated -= OnPlayerWhiteBarUpdated;
			currentBattle.OnPlayerCritAttacked -= OnPlayerCritAttacked;
			currentBattle.OnPlayerMissed -= OnPlayerMissed;
			currentBattle.OnPlayerPoisonLevelChanged -= OnPlayerPoisonLevelChanged;
			currentBattle.OnMonsterHealed -= OnMonsterHealed;
			currentBattle.OnMonsterStoleLife -= OnMonsterStoleLife;
			currentBattle.OnMonsterUseAbility -= OnMonsterUsedAbility;
			currentBattle.OnMonsterRessurected -= OnMonsterRessurected;
			currentBattle.OnMonsterMutatedToSecondShell -= OnMonsterMutatedToDoubleShell;
			currentBattle.OnPlayerEmptyAttacked -= OnPlayerEmptyAttacked;
			currentBattle.OnSkillCooldownUpdated -= OnSkillCooldownUpdated;
			currentBattle.OnPlayerAttacked -= OnPlayerAttacked;
			currentBattle.OnFreezePlayerWeapon -= OnFreezePlayerWeapon;	
            currentBattle.OnAllAbilitiesRemoved -= OnMonsterAllAbilitiesRemoved;
			currentBattle.OnMonsterFreezed -= OnMonsterFreezed;
			currentBattle.OnItemTurnToMoney -= OnItemTurnToMoney;
			currentBattle.OnMonsterTurnToMoney -= OnMonsterTurnToMoney;
			currentBattle.OnMonsterAttacked -= OnMonsterAttacked;

			foreach(var panel in panels)
			{
				Destroy(panel.gameObject);
			}
			panels.Clear();
		}

		void Start()
		{
			// Sound is switched off for feedback on these two buttons.
			playerIconButtonFeedback.useSoundFeedback = false;
			weaponPanelButtonFeedback.useSoundFeedback = false;
			playerIconButton.onClick.AddListener(OnPlayerButtonPressed);
		}

		private void OnPlayerButtonPressed()
		{
			// The ultra tutorial hint is hidden on the first press of the player icon.
			if (tutorialUltra.gameObject.activeSelf)
			{
				tutorialUltra.gameObject.SetActive(false);
			}

			OnPlayerPerkUsed();
		}

		private void OnItemTurnToMoney(int id, IngameItem.ItType item)
		{
			DoPanelTurnToItem(id, item);
		} 

		private void OnMonsterTurnToMoney(int id, IngameItem.ItType item)
		{
			DoPanelTurnToItem(id, item);
		}

		/// <summary>
		/// The existing panel is reinitialised as the item in place, keeping its list slot, so
		/// nothing moves.
		/// </summary>
		private void DoPanelTurnToItem(int panelId, IngameItem.ItType item)
		{
			var panel = panels.First(p => p.Id == panelId);
			panel.Init(item);
			panel.LongPressFeedback();
		}

		private void OnMonsterAttacked(int id, int damage, bool isCrit, bool isMiss)
		{
			var panel = panels.First(p => p.Id == id);

			// Adding the icon's offset inside the panel to the panel's own position gives the
			// icon's point in the panels' parent space; the same sum is used for the blood and
			// flying items.
			var xPos = panel.transform.localPosition.x + panel.contentIcon.transform.localPosition.x;
			var yPos = panel.transform.localPosition.y + panel.contentIcon.transform.localPosition.y;

			flyingObjsManager.SpawnText(new Vector3(xPos, yPos), damage, isCrit, isMiss);
		}

		private void OnSkillCooldownUpdated()
		{
			// Fill grows as the cooldown runs down: 3 of 4 turns left gives 1 - 0.75 = 0.25, and 0
			// left gives a full icon.
			perk.fillAmount = 1 - raidData.CurrentSkillCooldown / (float)raidData.MaxSkillCooldown;

			if (raidData.CanUsePerk)
			{
				// Any running tween is killed first, so two pulsing loops never fight over the
				// border; OnKill clears the field.
				if (perkTweener != null)
				{
					perkTweener.Kill();
				}

				perkBorder.color = new Color(1, 1, 1, 0);
				// From alpha 0 the border fades to 1 over 0.35 seconds and back, looping without
				// end (-1) until killed.
				perkTweener = perkBorder.DOFade(1f, 0.35f)
					.SetLoops(-1, LoopType.Yoyo)
					.OnKill(() => perkTweener = null);
			}
			else
			{
				if (perkTweener != null)
				{
					perkTweener.Kill();
				}

				// With the perk unavailable, the border is left fully transparent.
				perkBorder.color = new Color(1, 1, 1, 0);
			}
		}
			
		private void OnMonsterRemoved(int id)
		{
			var panel = panels.First(p => p.Id == id);
			// The death sound uses the monster's family, read while the panel is still in the
			// list.
			SoundManager.Instance.MonsterDead(Monster.GetFamily(panel.MonsterType));
			RemovePanel(id);
		}

		private void OnMonsterHealthUpdated(int id, int currentHealth, int maxHealth)
		{
			var panel = panels.First(p => p.Id == id);
			// Health fraction, so 30 of 120 gives 0.25.
			panel.SetHealthBar(currentHealth / (float)maxHealth);
		}

		private void OnMonsterTurnedIntoCorpse(int id)
		{
			var panel = panels.First(p => p.Id == id);
			SoundManager.Instance.MonsterDead(Monster.GetFamily(panel.MonsterType));
			// The panel stays in its slot as a corpse until OnCorpseRemoved takes it out.
			panel.InitCorpse();
		}

		private void OnCorpseRemoved(int id)
		{
			var panel = panels.First(p => p.Id == id);

			var xPos = panel.transform.localPosition.x + panel.contentIcon.transform.localPosition.x;
			var yPos = panel.transform.localPosition.y + panel.contentIcon.transform.localPosition.y;

			bloodParticleSystem.transform.localPosition = new Vector3(xPos, yPos);
			// Clear then Play restarts the blood burst at the new point without leftover
			// particles.
			bloodParticleSystem.Clear();
			bloodParticleSystem.Play();
            SoundManager.Instance.SearchItem();
			RemovePanel(id);
		}


		private void OnMonsterAdded(int id, Monster.MnType monsterType)
		{
			var panel = InitPanel(id);
			// Monster and item panels both go through InitPanel, which appends them to the end of
			// the stack.
			panel.Init(monsterType);
		}

        private void OnItemAdded(int id, IngameItem.ItType itemType)
        {
			var panel = InitPanel(id);
			panel.Init(itemType);
        }
        private void OnItemGainedAndRemoved(int id, IngameItem.ItType itemType)
        {
            var panel = panels.First(p => p.Id == id);

            // The item definition is looked up by type; First throws if the catalogue has no entry
            // for it.
            var item = Items.Instance.GetAll().First(i => i.Type == itemType);
			var itemKind = IngameItem.GetItemKind(itemType);

			var xPos = panel.transform.localPosition.x + panel.contentIcon.transform.localPosition.x;
			var yPos = panel.transform.localPosition.y + panel.contentIcon.transform.localPosition.y;

			flyingObjsManager.Spawn(itemKind, item.Type, xPos, yPos);

            weaponPanel.UpdateAmmo();
            SoundManager.Instance.ButtonClick();
			RemovePanel(id);
        }

		private void OnMonsterWhiteBarUpdated(int id, int damage, int maxHealth)
		{
			var panel = panels.First(p => p.Id == id);
			// The white bar shows the damage fraction, e.g. 40 of 160 gives 0.25.
			panel.SetWhiteBar(damage / (float)maxHealth);
		}

		private void OnPlayerHealthUpdated(int currentHealth, int maxHealth, bool useVisualEffects)
		{
			nymericHeroHealth.text = currentHealth.ToString();
			// A full bar is 46 units wide: 60 of 80 health gives 34.5 units, height unchanged.
			heroHealthBar.rectTransform.sizeDelta = new Vector2(46f * (currentHealth / (float)maxHealth), heroHealthBar.rectTransform.sizeDelta.y);

			var alpha = currentHealth / (float)maxHealth;
			// Above 20% health the overlay is invisible; at or below it, alpha is 0.8 minus the
			// fraction, so 0.2 gives 0.6, 0.1 gives 0.7 and 0 gives 0.8.
			bloodFade.color = new Color(1, 1, 1, alpha > 0.2f ? 0f : 0.8f - alpha);

			if (useVisualEffects)
			{
				// Heal label and medkit sound play only when the update asks for visual effects,
				// at fixed coordinates.
				FxLabelManager.Instance.ShowHeal(-103f, -56f);
			    SoundManager.Instance.UseMedkit();
			}
		}

		private void OnPlayerPoisonLevelChanged(int poisonLevel, int maxHealth)
		{
			// Poison uses the same 46-unit scale against max health, so both bars line up.
			heroPoisonBar.rectTransform.sizeDelta = new Vector2(46f * (poisonLevel / (float)maxHealth), heroPoisonBar.rectTransform.sizeDelta.y);
		}

		private void OnPlayerWhiteBarUpdated(int damage, int maxHealth)
		{
			heroHealthWhiteBar.SetWidth(46f * (damage / (float)maxHealth));
		}

		private void OnPlayerCritAttacked(int id, int damage)
		{
			var panel = panels.First(p => p.Id == id);
			SoundManager.Instance.CritAttack();
			// The crit label is placed using only the target panel's y.
			FxLabelManager.Instance.ShowCrit(panel.transform.localPosition.y);
		}

		private void OnPlayerAttacked(Weapon.WpType weaponType)
		{
			SoundManager.Instance.WeaponAttack(weaponType);
		}

		private void OnPlayerMissed(int id)
		{
			var panel = panels.First(p => p.Id == id);
			SoundManager.Instance.MissAttack();
			FxLabelManager.Instance.ShowMiss(panel.transform.localPosition.y);
		}

		private void OnPlayerEmptyAttacked()
		{
		  SoundManager.Instance.EmptyAttack();
		}

		private void OnMonsterHealed(int id)
		{
			var panel = panels.First(p => p.Id == id);
			FxLabelManager.Instance.ShowHeal(panel.transform.localPosition.y, -61f);
		}

		private void OnMonsterStoleLife(int id)
		{
			var panel = panels.First(p => p.Id == id);
			// Life stealing shows the same heal label as OnMonsterHealed at the panel's height.
			FxLabelManager.Instance.ShowHeal(panel.transform.localPosition.y, -61f);
		}

		private void OnMonsterUsedAbility(int id, Monster.AbilityType ability)
		{
			var panel = panels.First(p => p.Id == id);
			panel.BlickAbility(ability);
		}

		private void OnMonsterRessurected(int id)
		{
			var panel = panels.First(p => p.Id == id);
			// The panel is set up again with its own id, then with the monster type it already
			// had, and flashed, all in the same slot.
			panel.Init(id);

			panel.Init(panel.MonsterType);
			panel.LongPressFeedback();
		}

		private void OnMonsterMutatedToDoubleShell(int id, Monster.MnType secondShell)
		{
			var panel = panels.First(p => p.Id == id);
            
			panel.Init(id);
			// Same in-place setup as a resurrection, but with the second shell's type.
			panel.Init(secondShell);
			panel.LongPressFeedback();
		}

		private void OnFreezePlayerWeapon()
		{
			weaponPanel.UpdateFreezeState();
		}

		private void OnMonsterAllAbilitiesRemoved(int id)
		{
            var panel = panels.First(p => p.Id == id);
			panel.RemoveAbilities();
			panel.LongPressFeedback();
		}

		private void OnMonsterFreezed(int id, bool isFreezed)
		{
            var panel = panels.First(p => p.Id == id);
			panel.SetFreeze(isFreezed);
			panel.LongPressFeedback();
		}

        private void PanelPressed(int id, BattlePanel panel)
        {
            OnPanelPressed(id);
        }

        /// <summary>
        /// Opens the info menu for the panel's monster type; First throws if the monster catalogue
        /// has no such type.
        /// </summary>
        private void ContentIconPressed(int id, BattlePanel panel)
        {
            var menu = menuManager.OpenMenu<MonsterInfoMenu>() as MonsterInfoMenu;
            menu.monster = Monsters.Instance.GetAll().First(m => m.Type == panel.MonsterType);
        }

		private BattlePanel InitPanel(int id)
		{
			// SpawnPanel runs before Add, so it measures from the panel that was last before this
			// one.
			var panel = SpawnPanel();

			// Add must come before MovePanel, since GetFinalPos uses IndexOf; a panel not yet in
			// the list gets index -1.
			panels.Add(panel);

			panel.Init(id);

			SubscribeToPanel(panel);
			MovePanel(panel);

			return panel;
		}

		private BattlePanel SpawnPanel()
		{
			var panel = battlePanelObjectPool.Get().GetComponent<BattlePanel>();

			// Spawn height is upperPanelY + 33, or 33 above the last panel if that is higher:
			// upperPanelY 100 and last panel at 140 give max(133, 173) = 173.
			var yPos = upperPanelY + PanelHeight;	

			if (panels.Count > 0)
			{
				yPos = Mathf.Max(yPos, panels[panels.Count - 1].transform.localPosition.y + PanelHeight);
			}

			// With worldPositionStays false the panel keeps local coordinates, which the
			// localPosition below then sets.
			panel.transform.SetParent(panelsParent, false);
			panel.transform.localPosition = new Vector3(0, yPos, 0);
    
			return panel;
		}

        private void SubscribeToPanel(BattlePanel panel)
        {
			panel.OnPanelPressed += PanelPressed;
			panel.OnContentIconPressed += ContentIconPressed;
			panel.OnCompleteRemoving += PanelCompleteRemoving;
        }

		private void MovePanel(BattlePanel panel)
		{
			panel.Move(GetFinalPos(panel).y);
		}

		private Vector3 GetFinalPos(BattlePanel panel)
		{
			// Slot centre is lowerPanelY + 33 * index + 16.5; lowerPanelY -100 and index 2 give
			// -100 + 66 + 16.5 = -17.5.
			return new Vector3(0, lowerPanelY + (PanelHeight * panels.IndexOf(panel) + PanelHeight/2), 0);
		}

		/// <summary>
		/// Press handlers are dropped and the panel leaves the list at once, so it no longer takes
		/// taps or id lookups. OnCompleteRemoving stays attached until the removal animation
		/// reports completion.
		/// </summary>
		private void RemovePanel(int id)
		{
			var panel = panels.First(p => p.Id == id);
			panel.OnPanelPressed -= PanelPressed;
			panel.OnContentIconPressed -= ContentIconPressed;

			panels.RemoveAt(panels.IndexOf(panel));
			panel.Remove();
		}

		private void PanelCompleteRemoving(BattlePanel panel)
		{
			// Unsubscribing here keeps a pooled panel, when reused, from calling this handler
			// twice.
			panel.OnCompleteRemoving -= PanelCompleteRemoving;

			battlePanelObjectPool.ReturnObject(panel.gameObject);
		
			// Each remaining panel moves to the slot for its current index, closing the gap left
			// by the removed one.
			foreach(var p in panels)
			{
				MovePanel(p);
			}
		}	
    }
}
