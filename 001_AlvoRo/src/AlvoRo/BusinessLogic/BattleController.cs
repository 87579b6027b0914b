/*
 * Runs one raid fight by linking a Battle model with a BattleViewer and its weapon panel. The
 * constructor builds and initializes the model from the raid data. Init binds the viewer, wires
 * events in both directions, then starts the model with the stored monsters. Viewer input (panel
 * presses, perk use, weapon switch, reloads) becomes model calls and sounds. Model events (battle
 * end, cooldown update, player death) drive the viewer and two one-time tutorials flagged in
 * PlayerPrefs. PrepareForNextUse removes exactly the subscriptions Init added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AlvoRo.Client;

namespace AlvoRo.BusinessLogic
{
    public class BattleController
    {
		/// <summary>
		/// Raised only after cleanup has already run, so listeners see an unsubscribed controller
		/// and a reset viewer; the empty delegates let both events fire with no null check.
		/// </summary>
		public event Action OnBattleEnded = delegate {};
        public event Action PlayerDied = delegate {};

		private RaidData raidData;
		private Battle model;
		private BattleViewer viewer;
		/// <summary>
		/// Held until Init, where it is handed to model.Start.
		/// </summary>
		private List<Monster.MnType> monsters; 

		public BattleController(RaidData data, List<Monster.MnType> startMonsters)
		{
			raidData = data;
			monsters = startMonsters;
			model = new Battle();
			model.Init(data);
		}

		/// <summary>
		/// The viewer gets the model before subscribing, and model.Start runs last so any event
		/// raised while starting already has handlers; calling Init twice without PrepareForNextUse
		/// attaches every handler twice.
		/// </summary>
		public void Init(BattleViewer viewer)
		{
			this.viewer = viewer;
			this.viewer.Init(model, raidData);
			this.viewer.weaponPanel.Init(raidData);
            Subscribe();
			model.Start(monsters);
		}

		/// <summary>
		/// Needs Init to have run first, since viewer is null until then.
		/// </summary>
		public void PrepareForNextUse()
		{
            Unsubscribe();
			viewer.PrepareForNextUse();
			viewer.weaponPanel.PrepareForNextUse();
		}

        /// <summary>
        /// Cleanup comes before the outward event, so a listener that reuses the viewer finds it
        /// already detached.
        /// </summary>
        private void BattleEnded()
        {
            PrepareForNextUse();
            OnBattleEnded();
        }

        private void Subscribe()
        {
            model.OnBattleEnded += BattleEnded;
            model.OnSkillCooldownUpdated += OnSkillCooldownUpdated;
            model.OnPlayerDied += OnPlayerDied;
            viewer.OnPanelPressed += OnPanelPressed;
            viewer.OnPlayerPerkUsed += OnPlayerPerkUsed;
            viewer.weaponPanel.OnWeaponChanged += OnWeaponChanged;
            viewer.weaponPanel.OnTryToReload += OnTryToReload;
            viewer.weaponPanel.OnReloadVideoAdsViewed += OnReloadVideoAdsViewed;
        }

        /// <summary>
        /// Must mirror Subscribe one for one; a handler added there and not removed here stays
        /// attached to a reused viewer.
        /// </summary>
        private void Unsubscribe()
        {
            model.OnBattleEnded -= BattleEnded;
            model.OnSkillCooldownUpdated -= OnSkillCooldownUpdated;
            model.OnPlayerDied -= OnPlayerDied;
            viewer.OnPanelPressed -= OnPanelPressed;
            viewer.OnPlayerPerkUsed -= OnPlayerPerkUsed;
            viewer.weaponPanel.OnWeaponChanged -= OnWeaponChanged;
            viewer.weaponPanel.OnTryToReload -= OnTryToReload;
            viewer.weaponPanel.OnReloadVideoAdsViewed -= OnReloadVideoAdsViewed;
        }

		/// <summary>
		/// The tutorial check runs after the action so it sees ammo state changed by that action.
		/// </summary>
		private void OnPanelPressed(int panelId)
		{
			model.ActionOnPanel(panelId);
            CheckSwapWeaponTutorial();
		}

        /// <summary>
        /// The quest counts a perk use only when CanUsePerk allows it, before the perk is applied;
        /// a refused use just plays the empty-attack sound.
        /// </summary>
        private void OnPlayerPerkUsed()
        {
			if (model.CanUsePerk())
            {
                Singleton<Quests>.Instance.RegisterEvent(Quest.QtType.UseSpecialPerk, 1); // Quest

                model.TryUsedPerk();
                SoundManager.Instance.ActivePerk();
            }
            else
            {
                SoundManager.Instance.EmptyAttack();
            }
        }

        /// <summary>
        /// The second-life menu takes priority; the outward PlayerDied event fires only when that
        /// menu cannot be offered.
        /// </summary>
        private void OnPlayerDied()
        {
            if (viewer.CanShowSecondLifeMenu())
            {
                viewer.ShowSecondLifeMenu();
            }
            else
            {
                viewer.PlayerDied();
                PlayerDied();
            }
        }

        private void OnSkillCooldownUpdated()
        {
			if (!raidData.CurrentAvatar.IsAlive) return;
            // A missing key reads as 0, so the tutorial shows the first time the perk is usable,
            // and writing 1 keeps it from showing again while the key is stored.
            bool tutorialUltra = PlayerPrefs.GetInt("TutorialUltra.passed", 0) == 0;
            if (model.CanUsePerk() && tutorialUltra)
            {
                viewer.ShowTutorialUltra();
                PlayerPrefs.SetInt("TutorialUltra.passed", 1);
            }
        }

        private void CheckSwapWeaponTutorial()
        {
			if (!raidData.CurrentAvatar.IsAlive) return;
            bool tutorialWeapon = PlayerPrefs.GetInt("TutorialSwapWeapon.passed", 0) == 0;
            if (raidData.CurrentAvatar.IsMissingAmmo() && tutorialWeapon)
            {
                viewer.ShowTutorialSwapWeapon();
                PlayerPrefs.SetInt("TutorialSwapWeapon.passed", 1);
            }
        }

        private void OnWeaponChanged(int weaponId)
        {
			raidData.CurrentAvatar.ChangeWeapon(weaponId);
            // White bars are recomputed after the switch so they reflect the newly selected
            // weapon.
            model.UpdateWhiteBars();
        }

        private void OnTryToReload()
        {
			if (model.ReloadWeapon())
            {
                SoundManager.Instance.ReloadWeapon();
            }
        }

        private void OnReloadVideoAdsViewed()
        {
            // The ad use is recorded before the reload attempt, whether or not the reload then
            // succeeds.
            raidData.UseVideoAdsForReload();
			if (model.AdsReloadWeapon())
            {
                SoundManager.Instance.ReloadWeapon();
            }
        }
	}
}
