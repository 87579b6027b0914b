/*
 * Acts as the scene's entry point and singleton. On Awake it hooks rewarded-video events from
 * AdsManager, stores the build version and picks a start type from the player's current raid id.
 * Start then either opens the main menu or builds a scripted first raid. Raid state lives in one
 * RaidSession created by InitSession, which StartSession, EndSession and GetRaidData use
 * afterwards, so InitSession must run first. Every frame is forwarded to the static Updated event,
 * and pausing the app saves PlayerPrefs and queues local reminder notifications, while resuming
 * triggers a delayed cloud load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using AlvoRo;
using Helpers;
using UnityEngine;

namespace AlvoRo
{
	public class GameManager : MonoBehaviour
	{
		/// <summary>
		/// Assigned in Awake; reads before any Awake return null, and each later GameManager Awake
		/// overwrites it.
		/// </summary>
		private static GameManager instance;
		public static GameManager Instance
		{
			get { return instance; }
		}

		[SerializeField] private MenuManager menuManager;
		[SerializeField] private AdsManager adsManager;
		[SerializeField] private ScreenManager screenManager;
		[SerializeField] private GameObject fpsDebugLabel; 

		/// <summary>
		/// True from OnRewardedVideoStart until OnRewardedVideoEnded, the same span during which
		/// LoadingAdMenu is open.
		/// </summary>
		public bool IsRewardVideoShowWaiting { get; private set; }

		/// <summary>
		/// Null until InitSession runs; the session methods below dereference it directly.
		/// </summary>
		private RaidSession raidSession;

		/// <summary>
		/// Static so other code can read the choice made in Awake; Start and OnScreenDeactivated
		/// branch on it.
		/// </summary>
		public static GameStartType startType;

		public RaidData GetRaidData()
		{
			return raidSession.Data;
		}

		public void InitSession(RaidData data)
		{
			raidSession = new RaidSession(data, screenManager, menuManager);
		}

		public void StartSession()
		{
			raidSession.Start();
		}

		public void EndSession()
		{
			raidSession.End();
		}

		private void Awake()
		{
			// Removing before adding keeps each handler attached only once if Awake runs again
			// against the same AdsManager.
			adsManager.OnRewardedVideoStart -= OnRewardedVideoStart;
			adsManager.OnRewardedVideoEnded -= OnRewardedVideoEnded;
			adsManager.OnRewardedVideoStart += OnRewardedVideoStart;
			adsManager.OnRewardedVideoEnded += OnRewardedVideoEnded;

			PlayerPrefs.SetString("Game.version", BuildConfiguration.CurrentVersion);

			instance = this;

			// A raid id of 1 selects the scripted first raid; any other id starts normally.
			if (Singleton<PlayerProgressManager>.Instance.CurrentRaidId == 1)
			{
				startType = GameStartType.FirstRaid;
			}
			else
			{
				startType = GameStartType.NormalStart;
			}
			
			if (BuildConfiguration.Release)
			{
				fpsDebugLabel.SetActive(false);
			}
			
			SoundManager.Instance.PlayMusic();
		}

		private void Start()
		{
			// The raid id is checked again, so an id above 1 opens the main menu even if startType
			// was set to FirstRaid from outside.
			if (startType == GameStartType.NormalStart || Singleton<PlayerProgressManager>.Instance.CurrentRaidId > 1)
			{
				NormalStart();
			}
			else
			{
				StartFirstRaid();
			}
		}

		/// <summary>
		/// Starting with an empty delegate means Invoke works even when nothing has subscribed.
		/// </summary>
		public static event Action Updated = () => { };

		private void Update()
		{
			Updated.Invoke();
		}
		
		public static event Action<bool> Paused = _ => { };

		private void OnDestroy()
		{
			adsManager.OnRewardedVideoStart -= OnRewardedVideoStart;
			adsManager.OnRewardedVideoEnded -= OnRewardedVideoEnded;
		}

		public void NormalStart()
		{
			menuManager.OpenMenu<MainMenu>();
		}

		/// <summary>
		/// Builds the tutorial raid from location id 1, the Trooper mercenary with its start
		/// weapon, and three monsters drawn by weight from those unlocked by unlockMonsters1, each
		/// paired with 100. First throws if no location, mercenary or monster matches. The session
		/// is created before ad-based reload is switched on for its data, then the tutorial flag is
		/// saved and the loading menu opened.
		/// </summary>
		public void StartFirstRaid()
		{
			Location location = Singleton<Locations>.Instance.GetAll().First(l => l.Id == 1);
			Mercenarie selectedTemplate = Singleton<Mercenaries>.Instance.GetAll().First(m => m.Type == Mercenarie.MercType.Trooper);
			List<Pair<float, Monster>> monsters = new List<Pair<float, Monster>>();

			Singleton<Monsters>.Instance.unlockMonsters1();

			Singleton<Mercenaries>.Instance.EquipStartWeapon(selectedTemplate.Type,true);
			
			for (int i = 0; i < 3; i++)
			{
				Monster.MnType randomMonster = Singleton<Monsters>.Instance.GetRandomUnlockedMonsterTypeConsideringWeight(1, null);

				monsters.Add(new Pair<float, Monster>(100,
					Singleton<Monsters>.Instance.GetAll().First(m => m.Type == randomMonster)));
			}

			InitSession(new RaidData(location, selectedTemplate, monsters, null));

			raidSession.Data.UseVideoAdsForReload();

			PlayerPrefs.SetInt("Tutorial1.passed", 1);

			menuManager.OpenMenu<LoadingMapMenu>();
		}

		private void OnScreenDeactivated(CommonScreen screen)
		{
			if (screen is IntroScreen)
			{
				SoundManager.Instance.PlayMusic();
				if (startType == GameStartType.NormalStart)
				{
					NormalStart();
				}
				else
				{
					StartFirstRaid();
				}
			}
		}

		public void OnApplicationPause(bool pause)
		{
			Debug.Log("Application pause " + pause + " on " + Time.time + " seconds");

			// Runs on both pause and resume, so reminders are pending only while the app is in the
			// background.
			NotificationManager.CancelAllNotifications();

			if (pause)
			{
				PlayerPrefs.Save();
				SendNotifications();
			}
			else
			{
				// Waits one second before loading from the cloud; the final true makes the DOTween
				// delay ignore Time.timeScale.
				DOVirtual.DelayedCall(1f, () => Singleton<CloudSaver>.Instance.Load(false), true);
			}
		}

		private void OnApplicationQuit()
		{
			Debug.Log("Application ending on " + Time.time + " seconds");
		}

		private void SendNotifications()
		{
			Debug.Log("<color=cyan> Send Notifications </color>");
			// Reminders are queued at 1, 3, 7 and 14 days, each built as a multiple of one day's
			// ticks.
			if(!NotificationManager.IsEnabled) return;
			var timeSpan = TimeSpan.FromDays(1);
			NotificationManager.SendNotification("notification.launchreminder_1day", timeSpan);
			NotificationManager.SendNotification("notification.launchreminder_3day", TimeSpan.FromTicks(timeSpan.Ticks * 3));
			NotificationManager.SendNotification("notification.launchreminder_7day", TimeSpan.FromTicks(timeSpan.Ticks * 7));
			NotificationManager.SendNotification("notification.launchreminder_14day", TimeSpan.FromTicks(timeSpan.Ticks * 14));
			if (Singleton<Spaceship>.Instance.State == Spaceship.SpaceshipState.Exploring)
			{
				// Fires when the remaining exploration time, measured against local time, runs
				// out.
				var galaxyOpenTimeSpan = Singleton<Spaceship>.Instance.FinishExplorationTime - DateTime.Now;
				NotificationManager.SendNotification("notification.explorationended", galaxyOpenTimeSpan);
			}
			// Only the longest respawn among unlocked mercenaries is kept, so one notification
			// marks the moment all are restored; 0 means none is waiting.
			int maxTimeRestoreMercs = 0;
			foreach (Mercenarie mercenarie in Singleton<Mercenaries>.Instance.GetAllUnlocked())
			{
				int time = Singleton<Timers>.Instance.secondsTillRespawn(mercenarie.Type);
				if (time > maxTimeRestoreMercs) maxTimeRestoreMercs = time;
			}
			if (maxTimeRestoreMercs > 0)
			{
				int boostTimeLeft = Singleton<Timers>.Instance.speedTimeLeft;
				// Example: 600 s to respawn with 400 s of boost gives 600 < 800, so 300 s; 1000 s
				// with 400 s of boost gives 1000 - 400 = 600 s.
				if (boostTimeLeft > 0)
				{
					// if boosted time was added in normal time, it will reduce this time to real time, in wrong case - will keep original time
					if (maxTimeRestoreMercs < boostTimeLeft * 2)
					{
						maxTimeRestoreMercs = maxTimeRestoreMercs / 2;
					}
					else
					{
						maxTimeRestoreMercs = maxTimeRestoreMercs - boostTimeLeft;
					}

					var boostTimeSpan = TimeSpan.FromSeconds(boostTimeLeft);
					NotificationManager.SendNotification("notification.cloning_boost", boostTimeSpan);
				}
				var restoreTimeSpan = TimeSpan.FromSeconds(maxTimeRestoreMercs);
            	NotificationManager.SendNotification("notification.energyrestored", restoreTimeSpan);
            }
            Debug.Log("<color=cyan> Time before mercs respawn </color> " + maxTimeRestoreMercs + "\nspan = " + timeSpan.TotalMinutes);
		}

		private void OnRewardedVideoStart()
		{
			IsRewardVideoShowWaiting = true;
			menuManager.OpenMenuSavingOthers<LoadingAdMenu>();
		}

		private void OnRewardedVideoEnded(bool isSuccess)
		{
			// Runs for success and failure alike; isSuccess is not read.
			menuManager.CloseMenu<LoadingAdMenu>();
			IsRewardVideoShowWaiting = false;
		}

	}
}
