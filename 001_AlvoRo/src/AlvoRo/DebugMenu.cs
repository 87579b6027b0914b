/*
 * Provides a two-page developer menu whose handlers change game state directly through the shared
 * singletons. These cover currency, unlocks, raid level, avatar health, weapons, ads, cloud save,
 * notifications, achievements and daily rewards. Start wires the button listeners, opens page 1
 * and labels several buttons from current state. Some public methods carry no listener here and
 * are meant to be bound elsewhere. Progress reset and logout both end by quitting the application
 * after a short tween delay.
 */
using AlvoRo.Analytics;
using DG.Tweening;
using SA.Android.GMS.Auth;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo {
	public class DebugMenu : CommonMenu {
		[SerializeField]
		private Button page1Button;
		[SerializeField]
		private Button page2Button;
		[SerializeField]
		private RectTransform page1Panel;
		[SerializeField]
		private RectTransform page2Panel;
		[SerializeField]
		private Text currentPlayerName;
		[SerializeField]
		private Button backButton;
		[SerializeField]
		private Button unlockUnitsButton;
		[SerializeField]
		private Button unlockMonstersButton;
		[SerializeField]
		private Button getCreditsButton;
		[SerializeField]
		private Button getEnergyButton;
		[SerializeField]
		private Button getGoldboxButton;
		[SerializeField]
		private Button resetProgressButton;
		[SerializeField]
		private Button sendNotificationButton;
		[SerializeField]
		private Button setHealthButton;
		[SerializeField]
		private Button increaseLevelButton;
		[SerializeField]
		private Button resetMercsButton;
		[SerializeField]
		private Button midGameButton;
		[SerializeField]
		private Button increaseMercsLevelsButton;
		[SerializeField]
		private Button increaseDna;
		[SerializeField]
		private Text setHealthInput;
		[SerializeField]
		private InputField addRemoveWeapon;
		[SerializeField]
		private Button freePremiumButton;
		[SerializeField]
		private Image accountImage;

		/// <summary>
		/// Static, so the visibility choice outlives this menu instance and is shared by every
		/// DebugMenu.
		/// </summary>
		public static bool debugInfoVisible = true;
		/// <summary>
		/// Cached DebugInfo found on the first toggle; it stays null if none exists in the scene.
		/// </summary>
		private static DebugInfo di;

		private void Start() {
			backButton.onClick.AddListener(OnBackButtonClicked);
			unlockUnitsButton.onClick.AddListener(OnUnlockUnitsButtonClicked);
			getCreditsButton.onClick.AddListener(OnGetCreditsButtonClicked);
			getEnergyButton.onClick.AddListener(OnGetEnergyButtonClicked);
			getGoldboxButton.onClick.AddListener(OnGetGoldboxButtonClicked);
			resetProgressButton.onClick.AddListener(OnResetProgressButtonClicked);
			unlockMonstersButton.onClick.AddListener(OnUnlockMonstersButtonClicked);
			sendNotificationButton.onClick.AddListener(OnSendNotificationButtonClicked);
			setHealthButton.onClick.AddListener(OnSetHealthButtonClicked);
			increaseDna.onClick.AddListener(OnIncreaseDnaButtonClicked);
			increaseLevelButton.onClick.AddListener(OnIncreaseLevelButtonClicked);
			resetMercsButton.onClick.AddListener(OnResetMercsButtonPressed);
			midGameButton.onClick.AddListener(OnMidGameButtonPressed);
			increaseMercsLevelsButton.onClick.AddListener(OnIncreaseMercsLevelsButtonPressed);
			page1Button.onClick.AddListener(OnPage1Clicked);
			page2Button.onClick.AddListener(OnPage2Clicked);
			// Start always opens on page 1 and hides page 2.
			OnPage1Clicked();
			// Appends a marker to the page-1 label on each Start: "!" when endless energy is
			// owned, "-" otherwise.
			page1Button.GetComponentInChildren <Text>().text += PlayerProfile.EndlessEnergy ? "!" : "-";
			refreshFreePremiumButton();
			currentPlayerName.text = Integration.CurrentDisplayName + " : <color=orange>" + Integration.CurrentId + "</color> *";
			refreshLevel();
		}

		private void OnPage1Clicked() {
			page1Panel.gameObject.SetActive(true);
			page2Panel.gameObject.SetActive(false);
		}

		private void OnPage2Clicked() {
			page1Panel.gameObject.SetActive(false);
			page2Panel.gameObject.SetActive(true);
		}

		private void OnResetMercsButtonPressed() {
			Mercenaries.Instance.ResetAllDebug();
		}

		private void OnMidGameButtonPressed() {
			Locations.Instance.UnlockAll();
			// The Sniper check keeps the unlocks and the raid id jump to 72 from repeating. The
			// ammo below is granted on every press.
			if (!Mercenaries.Instance.IsUnlocked(Mercenarie.MercType.Sniper)) {
				Mercenaries.Instance.Unlock(Mercenarie.MercType.Medic, true);
				Mercenaries.Instance.Unlock(Mercenarie.MercType.DeltaScout, true);
				Mercenaries.Instance.Unlock(Mercenarie.MercType.Scout, true);
				Mercenaries.Instance.Unlock(Mercenarie.MercType.Sniper, true);
				PlayerProgressManager.Instance.CurrentRaidId = 72;
			}
			GlobalInventory.Instance.AddAmmo(IngameItem.AmmoType.PistolAmmo, 77);
			GlobalInventory.Instance.AddAmmo(IngameItem.AmmoType.Shrapnel, 77);
			GlobalInventory.Instance.AddAmmo(IngameItem.AmmoType.ChaingunAmmo, 77);
			GlobalInventory.Instance.AddAmmo(IngameItem.AmmoType.Rocket, 20);
		}

		private void OnIncreaseMercsLevelsButtonPressed() {
			Mercenaries.Instance.IncreaseOneRandomLevelDebug();
		}

		protected override void OnEnable() {
			base.OnEnable();
			AndroidInputManager.addEvent(OnBackButtonClicked);
		}

		protected override void OnDisable() {
			base.OnDisable();
			AndroidInputManager.removeEvent(OnBackButtonClicked);
		}

		private void OnBackButtonClicked() {
			menuManager.CloseMenu <DebugMenu>();
		}

		private void OnUnlockUnitsButtonClicked() {
			Mercenaries.Instance.UnlockAll();
		}

		private void OnGetCreditsButtonClicked() {
			Credits.Instance.Value += 5000;
		}

		private void OnGetEnergyButtonClicked() {
		}

		private void OnGetGoldboxButtonClicked() {
			GlobalInventory.Instance.GoldBoxes += 1;
		}

		private void OnResetProgressButtonClicked() {
			float volume = SoundManager.Instance.MusicVolume;
			// Wipes every PlayerPrefs key, then clears the back-key handlers before quitting 0.1 s
			// later.
			PlayerPrefs.DeleteAll();
			AndroidInputManager.Clear();
			DOVirtual.DelayedCall(0.1f, delegate {
				Application.Quit();
			});
		}

		private void OnUnlockMonstersButtonClicked() {
			Monsters.Instance.UnlockAll();
			Monsters.Instance.MidGameDebug();
		}

		private void OnSendNotificationButtonClicked() {
			NotificationManager.CancelAllNotifications();
			// Cancels pending notifications first, then schedules two, at 5 s and at 10 s, to test
			// that several can queue.
			NotificationManager.SendNotification("gdpr_title", TimeSpan.FromSeconds(5));
			NotificationManager.SendNotification("gdpr_body", TimeSpan.FromSeconds(10));
			DSPopup.CreateSystem("Hello",
				"Пожалуйста не сворачивайте приложение 10 секунд. После этого должно появиться 2 тестовые нотификации. Быстрое тестирование двух и более нотификаций.");
		}

		private void OnIncreaseDnaButtonClicked() {
			DNAs.Instance.Value += 3;
		}

		private void OnIncreaseLevelButtonClicked() {
			PlayerProgressManager.Instance.CurrentRaidId++;
			refreshLevel();
		}

		private void refreshLevel() {
			increaseLevelButton.GetComponentInChildren <Text>(true).text = PlayerProgressManager.Instance.CurrentRaidId.ToString() + "  Increase Level";
		}

		/// <summary>
		/// Adds 2 and then lets the regular handler add 1 and refresh the label, so the raid id
		/// rises by 3 in all.
		/// </summary>
		public void IncreaseLevelPlus3() {
			PlayerProgressManager.Instance.CurrentRaidId += 2;
			OnIncreaseLevelButtonClicked();
		}

		private void OnSetHealthButtonClicked() {
			RaidData data = GameManager.Instance.GetRaidData();
			int newHealth;
			// Text that does not parse as an integer is ignored.
			if (Int32.TryParse(setHealthInput.text, out newHealth)) {
				// The avatar is moved to the typed value by the difference. With current health 40
				// and input 25, DecreaseHealth(15) is called. With input 60, IncreaseHealth(20) is
				// called.
				if (newHealth >= data.CurrentAvatar.CurrentHealth) {
					data.CurrentAvatar.IncreaseHealth(newHealth - data.CurrentAvatar.CurrentHealth);
				} else {
					data.CurrentAvatar.DecreaseHealth(data.CurrentAvatar.CurrentHealth - newHealth);
				}
			}
		}

		public void addWeapon() {
			// Enum.Parse is case-sensitive and throws if the text names no WpType member.
			Weapon.WpType wpType = (Weapon.WpType)Enum.Parse(typeof(Weapon.WpType), addRemoveWeapon.text);
			GlobalInventory.Instance.AddWeapon(wpType, true, 1);
		}

		public void removeWeapon() {
			Weapon.WpType wpType = (Weapon.WpType)Enum.Parse(typeof(Weapon.WpType), addRemoveWeapon.text);
			GlobalInventory.Instance.RemoveWeapon(wpType, 1);
		}

		public void ShowInterstitial() {
			AdsManager.Instance.ShowAds(0);
		}

		public void ShowRewarded() {
			AdsManager.Instance.ShowVideoAds(0);
		}

		public void CloudSave() {
			CloudSaver.Instance.Save();
		}

		public void CloudLoad() {
			CloudSaver.Instance.Load(false);
		}

		public void EndlessEnergy() {
			// Purchase and consume requests are only sent while InternetChecker reports a
			// connection.
			if (InternetChecker.InternetIsON) {
				ShopHandler.Instance.PurchaseEndlessEnergy();
			}
		}

		public void EndlessEnergyConsume() {
			if (InternetChecker.InternetIsON) {
				ShopHandler.Instance.ConsumeEndlessEnergy();
			}
		}

		public void ResetAchievements() {
			DSPopup.CreateSystem("oops", "Сейчас эта функция не работает.");
		}

		public void FreePremiumButtonPressed() {
			PlayerProfile.AdsLocked = !PlayerProfile.AdsLocked;
			refreshFreePremiumButton();
		}

		private void refreshFreePremiumButton() {
			Debug.Log("PlayerProfile.AdsLocked? " + PlayerProfile.AdsLocked);
			// Locked gives full white. Unlocked adds white/5 to opaque black, giving a dark grey,
			// so the button shows the current state.
			freePremiumButton.image.color = Color.black + (PlayerProfile.AdsLocked ? Color.white : Color.white / 5);
		}

		public void ToggleDebugInfo() {
			debugInfoVisible = !debugInfoVisible;
			// Looked up lazily. The flag flips even if no DebugInfo is found.
			if (di == null) {
				di = FindObjectOfType <DebugInfo>();
			}
			if (di != null) {
				di.gameObject.SetActive(debugInfoVisible);
			}
		}

		public void NextDailyReward() {
			DailyRewards.Instance.setDayPassed();
			menuManager.OpenMenu <DailyRewardMenu>();
		}

		public void Logout() {
			// Builds the default games sign-in options so the client that revokes access matches
			// that sign-in.
			var gp = new AN_GoogleSignInOptions.Builder(AN_GoogleSignInOptions.DEFAULT_GAMES_SIGN_IN).Build();
			var client = AN_GoogleSignIn.GetClient(gp);
			DSPopup.CreateSystem("Disconnecting", "Please Wait");
			// Runs once access is revoked: borders collapse, music volume is saved and then muted,
			// and the app quits a second later.
			client.RevokeAccess(delegate {
				StartupBorders.Instance.animateHeightTo(0, false);
				SoundManager.Instance.SaveMusicSoundVolume();
				SoundManager.Instance.SetMusicSoundVolumeTo0(false);
				DOVirtual.DelayedCall(1, delegate {
					Application.Quit();
				});
			});
		}

		/// <summary>
		/// Indexes 1 to 5 each play a sound and register one achievement. Any other index registers
		/// nothing but still marks the manager ready and asks it to sync.
		/// </summary>
		public void registerAchievement(int index) {
			switch (index) {
			case 1:
				SoundManager.Instance.GoldcardTouched();
				AchievManager.Instance.RegisterShrapnelFighter();
				break;
			case 2:
				SoundManager.Instance.BoxAttack();
				AchievManager.Instance.RegisterBoxDestroy();
				break;
			case 3:
				SoundManager.Instance.MissAttack();
				AchievManager.Instance.RegisterRaidComplete();
				break;
			case 4:
				SoundManager.Instance.QuestComplete();
				AchievManager.Instance.RegisterOnePercentKill();
				break;
			case 5:
				SoundManager.Instance.SearchItem();
				AchievManager.Instance.RegisterCorpseSearch();
				break;
			}
			AchievManager.readyToSync = true;
			AchievManager.Instance.checkSyncIsNeeded();
		}
	}
}
