/*
 * Tracks the player's achievement progress, saves it in PlayerPrefs and sends it to the social
 * network SDK. Game events come in through the Register methods, which add fractional percentages
 * to a float table keyed by achievement number. SyncAchievs floors that table into an integer
 * table, saves it and uploads it, and the SDK callback merges server values back in. Increments
 * count only for keys already in the integer table, and that table is filled by the first
 * logged-in sync.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalriNixSDK;
using TalriNixSDK.API;
using static AlvoRo.BusinessLogic.Monster;
using AlvoRo.Client;

namespace AlvoRo.BusinessLogic
{
	public class AchievManager : Singleton<AchievManager>
	{
		/// <summary>
		/// Each member's ordinal, from 0 to 23, is the key in both tables, in the saved string and
		/// in the upload, so reordering members reassigns stored progress.
		/// </summary>
		public enum Achiev
		{
			FirstBlood,
			BaptismWithFire,
			FirstQuest,
			RealFighter,
			ShrapnelFighter,
			UpgradeMerc,
			AtAnyCost,
			BoxDestroyer,
			Butcher,
			HellMachinegunner,
			ToTheRest,
			MasterOfKills,
			GhostBuster,
			DemonCrusher,
			Weaponary,
			DawnOfTheDead,
			ForceMove,
			NearDeath,
			Undefeated,
			ReadyToFight,
			PathToSuccess,
			SeriousMan,
			GodOfWar,
			HumanityChampion
		}

		/// <summary>
		/// Holds whole percents as last synced or received from the server; exactly 100 marks an
		/// achievement as reached.
		/// </summary>
		private Dictionary<int, int> achievProgress;
		/// <summary>
		/// Accumulated float percents, so small steps such as 0.04 per kill add up between syncs;
		/// this is the table that is saved.
		/// </summary>
		private Dictionary<int, float> achievRealProgress;

		/// <summary>
		/// Load must run first because SyncAchievs and the callback both read the float table.
		/// </summary>
		public AchievManager() : base()
		{
			achievProgress = new Dictionary<int, int>();
			achievRealProgress = new Dictionary<int, float>();

			Load();

			TalriNixSDK.API.SocialNetwork.RegisterSynchAchievementsCallBack(SyncAchievCallback);
			
			//это надо если вдруг пользователь залогинен до запуска игры
			SyncAchievs();
		}

		public void RegisterMercUpgrade()
		{
			if (!SocialManager.Instance.IsLogined()) return;

			bool isUpdate = IncreaseAchieve(Achiev.UpgradeMerc, 100);
			// The increase call comes before || so it always runs; if isUpdate came first,
			// short-circuiting would skip it. Each upgrade adds 5, so 20 upgrades reach 100.
			isUpdate = IncreaseAchieve(Achiev.ReadyToFight, 100f/20f) || isUpdate;
			if (isUpdate) SyncAchievs();
		}

		public void RegisterGatherCredits(int val)
		{
			if (!SocialManager.Instance.IsLogined()) return;

			// Multiplying by 100f first keeps the division in floats: 250 credits add 5 to
			// ToTheRest and 0.5 to SeriousMan.
			bool isUpdate = IncreaseAchieve(Achiev.ToTheRest, 100f * val/5000);
			isUpdate = IncreaseAchieve(Achiev.SeriousMan, 100f * val / 50000) || isUpdate;
			if (isUpdate) SyncAchievs();
		}

		public void RegisterAllMercsOpened()
		{
			if (!SocialManager.Instance.IsLogined()) return;

			if (IncreaseAchieve(Achiev.GodOfWar, 100)) SyncAchievs();
		}

		public void RegisterShotgunKill()
		{
			if (!SocialManager.Instance.IsLogined()) return;

			if (IncreaseAchieve(Achiev.ShrapnelFighter, 100)) SyncAchievs();
		}

		public void RegisterOnePercentKill()
		{
			if (!SocialManager.Instance.IsLogined()) return;

			if (IncreaseAchieve(Achiev.NearDeath, 100)) SyncAchievs();
		}

		public void RegisterNewWeapon()
		{
			if (!SocialManager.Instance.IsLogined()) return;

			if (IncreaseAchieve(Achiev.Weaponary, 100f/10)) SyncAchievs();
		}

		public void RegisterQuestComplete()
		{

			if (!SocialManager.Instance.IsLogined()) return;

			bool isUpdate = IncreaseAchieve(Achiev.FirstQuest, 100);
			isUpdate = IncreaseAchieve(Achiev.PathToSuccess, 100f/100f) || isUpdate;
			if (isUpdate) SyncAchievs();
		}

		public void RegisterBoxDestroy()
		{
			if (!SocialManager.Instance.IsLogined()) return;

			if (IncreaseAchieve(Achiev.BoxDestroyer, 100f/50)) SyncAchievs();
		}

		public void RegisterCorpseSearch()
		{

			if (!SocialManager.Instance.IsLogined()) return;

			// 150 searches give about 100.05, which floors to 100, while 149 give about 99.38,
			// which floors to 99.
			if (IncreaseAchieve(Achiev.AtAnyCost, 0.667f)) SyncAchievs();
		}

		public void RegisterRaidComplete()
		{
			if (!SocialManager.Instance.IsLogined()) return;

			bool isUpdate = IncreaseAchieve(Achiev.BaptismWithFire, 100);
			isUpdate = IncreaseAchieve(Achiev.ForceMove, 100f/50) || isUpdate;
			if (isUpdate) SyncAchievs();
		}

		public void RegisterMonsterKill(MnFamily monsterFamily, bool isChaingun)
		{
			if (!SocialManager.Instance.IsLogined()) return;

			// Each share is 100 divided by the kill count needed, so RealFighter gets 4 per kill.
			bool isUpdate = IncreaseAchieve(Achiev.FirstBlood, 100);
			isUpdate = IncreaseAchieve(Achiev.RealFighter, 100f/25) || isUpdate;
			isUpdate = IncreaseAchieve(Achiev.Butcher, 100f/1000) || isUpdate;
			isUpdate = IncreaseAchieve(Achiev.MasterOfKills, 100f/2500) || isUpdate;
			isUpdate = IncreaseAchieve(Achiev.DemonCrusher, 100f/5000) || isUpdate;
			isUpdate = IncreaseAchieve(Achiev.Undefeated, 100f/10000) || isUpdate;
			isUpdate = IncreaseAchieve(Achiev.HumanityChampion, 100f/20000) || isUpdate;
			
			if (monsterFamily == MnFamily.Zombies) 
				isUpdate = IncreaseAchieve(Achiev.DawnOfTheDead, 100f/250) || isUpdate;
			if (monsterFamily == MnFamily.Ghosts) 
				isUpdate = IncreaseAchieve(Achiev.GhostBuster, 100f/100) || isUpdate;
			if (isChaingun)
				isUpdate = IncreaseAchieve(Achiev.HellMachinegunner, 100f/250) || isUpdate;

			if (isUpdate) SyncAchievs();
		}

		private bool IncreaseAchieve(Achiev ach, float val)
		{
			// Returns false, so no sync is triggered, once the synced value is 100 or when the key
			// is not yet in the synced table.
			if (!IsAchievReached(ach) && achievProgress.ContainsKey((int) ach))
			{
				achievRealProgress[(int) ach] += val;
				return true;
			}
			return false;
		}

		private bool IsAchievReached(Achiev ach)
		{
			// Reads the integer table, so an achievement counts as reached only after a sync has
			// floored it to 100.
			return achievProgress.ContainsKey((int)ach) && achievProgress[(int)ach] == 100;
		}

		private void SyncAchievs()
		{
			if (!SocialManager.Instance.IsLogined()) return;

			// Floors every float entry into the integer table and adds any missing keys, which
			// lets later increments count.
			foreach (KeyValuePair<int, float> pair in  achievRealProgress)
			{
				if (achievProgress.ContainsKey(pair.Key))
				{
					achievProgress[pair.Key] = (int) Math.Floor(pair.Value);
				}
				else
				{
					achievProgress.Add(pair.Key, (int)Math.Floor(pair.Value));
				}
			}
			Save();
			TalriNixSDK.API.SocialNetwork.ProfileSyncAchievements(SocialManager.Instance.ActualSocialNetwork, achievProgress, false, false);
		}
		
		/// <summary>
		/// Accepts the reply only when it has as many entries as the local table. It then replaces
		/// the integer table outright and only ever raises local float values.
		/// </summary>
		private void SyncAchievCallback(int result, Dictionary<int, int> achievs)
		{
			if (achievs != null && achievs.Count == achievRealProgress.Count)
			{
				achievProgress = achievs;

				bool isUpdate = false;

				foreach (var pair in achievs)
				{
					if (achievRealProgress[pair.Key] < pair.Value)
					{
						achievRealProgress[pair.Key] = pair.Value;
						isUpdate = true;
					}
				}
				if (isUpdate) Save();


			}
		} 

		private void Save()
		{
			string data = String.Empty;
			foreach (var pair in achievRealProgress)
			{
				// Builds space-separated key_value pairs such as "0_100 5_12.5", which Load splits
				// back apart.
				data += (String.IsNullOrEmpty(data) ? String.Empty : " ") + pair.Key + "_" + pair.Value;
			}
			PlayerPrefs.SetString("AchievManager.data1", data);
		}

		private void Load()
		{
			//пока нет сейва, сперва надо его создать (после первого сохр всегда будет хоть 1 ачивка)
			
			string data = PlayerPrefs.GetString("AchievManager.data1", String.Empty);
			
			// With nothing saved, adds a zero entry for each enum member, keys 0 to 23.
			if (String.IsNullOrEmpty(data))
			{
				achievRealProgress.Add(0, 0);
				achievRealProgress.Add(1, 0);
				achievRealProgress.Add(2, 0);
				achievRealProgress.Add(3, 0);
				achievRealProgress.Add(4, 0);
				achievRealProgress.Add(5, 0);
				achievRealProgress.Add(6, 0);
				achievRealProgress.Add(7, 0);
				achievRealProgress.Add(8, 0);
				achievRealProgress.Add(9, 0);
				achievRealProgress.Add(10, 0);
				achievRealProgress.Add(11, 0);
				achievRealProgress.Add(12, 0);
				achievRealProgress.Add(13, 0);
				achievRealProgress.Add(14, 0);
				achievRealProgress.Add(15, 0);
				achievRealProgress.Add(16, 0);
				achievRealProgress.Add(17, 0);
				achievRealProgress.Add(18, 0);
				achievRealProgress.Add(19, 0);
				achievRealProgress.Add(20, 0);
				achievRealProgress.Add(21, 0);
				achievRealProgress.Add(22, 0);
				achievRealProgress.Add(23, 0);
				return;
			}

			string[] achievStrings = data.Split(' ');
			foreach (string s in achievStrings)
			{
				string[] parts = s.Split('_');
				achievRealProgress.Add(Convert.ToInt32(parts[0]), Convert.ToSingle(parts[1]));
			}
		}
	}
}
