/*
 * Syncs a fixed set of PlayerPrefs entries with one named Google Play Games snapshot through the
 * AN_Games snapshots client. Init builds the key lists and checks which snapshots exist, which
 * sets the static availability flags that Load depends on. Save turns the present keys into "key :
 * value | " text and writes it only when the local and cloud progress counters agree.
 * VerifyCloudIsSaved then re-reads the snapshot before the local counter is advanced. Load reads
 * the snapshot when the cloud counter is ahead; parseLoad writes the pairs back into PlayerPrefs
 * and refreshEverything makes the game singletons reread them. Callers can poll the busy and error
 * properties while the asynchronous callbacks run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using SA.Android.GMS.Games;

using AlvoRo.Analytics;
using SA.Android.GMS.Common;

namespace AlvoRo
{
	// THIS CLASS IS USING SINGLETON !!!!
	//
	public class CloudSaver: Singleton<CloudSaver>
	{
		/// <summary>
		/// Moment of the last save, stored in PlayerPrefs as the string form of DateTime.ToBinary;
		/// the same string goes into the cloud text under cloudTimeStampTag.
		/// </summary>
		private System.DateTime currentTimeStamp {
			get {
				return Timers.loadTimePref(cloudTimeStampTag);
			}
			set {
				PlayerPrefs.SetString(cloudTimeStampTag,value.ToBinary().ToString());
			}
		}

		/// <summary>
		/// Local copy of the snapshot's progress value, kept as a string in PlayerPrefs; when the
		/// key is absent it reads as defaultProgress (-1), which marks a device that has never
		/// synced.
		/// </summary>
		private long currentProgress {
			get {
				return System.Convert.ToInt64 (PlayerPrefs.GetString(cloudProgressTag, defaultProgress.ToString()));
			}
			set {
				PlayerPrefs.SetString(cloudProgressTag,value.ToString());
			}
		}

		public bool savingRightNow{ //needed this to know if it's save or load
			get;set;}

		/// <summary>
		/// True from the moment Load opens the snapshot until its open callback finishes, whether
		/// the open succeeded or failed.
		/// </summary>
		public bool loadingRightNow{
			get; private set;
		}

		/// <summary>
		/// Set by any failed open, commit, verification or rejected save, and cleared at the start
		/// of each Load and Save.
		/// </summary>
		public bool errorOnLastOperation{
			get; private set;
		}

		/// <summary>
		/// When true, Init adds one per-mercenary string key to the synced set, so this must be set
		/// before Init runs.
		/// </summary>
		public static bool includeMercsPersonalData = true;

		/// <summary>
		/// Resets the static availability flags and all three status properties to false, so a
		/// later Init and Load start from scratch.
		/// </summary>
		public void Clear()
		{
			checkedCloudSavesAvailability = cloudSaveAvailableOnStart = false;
			firstCloudResultLoaded = cloudSuccessfullyLoaded = false;
			bool error = false;
			errorOnLastOperation = error;
			savingRightNow = error;

			loadingRightNow = error;
		}

		/// <summary>
		/// Names of the PlayerPrefs keys that are synced; each list in Init decides whether a key
		/// is read and written as string, int or float.
		/// </summary>
		public const string accountId = "AccoundId";
		public const string accountName = "AccountName";

		public const string weapons = "GlobalInventory.weapons";
		public const string levels = "GlobalInventory.levels";

		public const string credits = "Credits.data"; 
		public const string dna = "DNA.data";

		public const string inventory1 = "GlobalInventory.data1";
		public const string inventory2 = "GlobalInventory.data2";

		public const string mercUnlocks = "Mercenaries.data";
		public const string mercsData = "GlobalInventory.data4";

		public const string equipped = "GlobalInventory.equipped"; 
		public const string monsters1 = "Monsters.data";
		public const string monsters2 = "Monsters.data2";

		public const string achiev = "AchievManager.data1";
		public const string quests1 = "Quests.data1";
		public const string quests2 = "Quests.data2";
		public const string quests3 = "Quests.data3";
        public const string deathTimes = "Timers.deathTimes";


        public const string doubleExpTime = "Timers.doubleExpTime";
		public const string speedUpTime = "Timers.speedUpTime";
        public const string speedUpCacheTime = "Timers.lastSpeedUpCacheTime";


        public const string map1 = "WorldMapController.data1";
		public const string map2 = "WorldMapController.data2";
		public const string map3 = "WorldMapController.data3";
		public const string points = "WorldMapController.data4";
		public const string mapMenu = "WorldMapMenu.data";

		public const string spaceship1 = "Spaceship.data1";
		public const string spaceship2 = "Spaceship.data2";
		public const string spaceship3 = "Spaceship.data3";

		public const string locations = "Locations.data";

		public const string lastDailyRewardTime = "DailyRewards.data1";

		/// <summary>
		/// Both keys are used for local bookkeeping, and the timestamp key is also the first pair
		/// written to the cloud text.
		/// </summary>
		public const string cloudTimeStampTag = "CloudTimeStamp";
		public const string cloudProgressTag = "CloudProgress";

		public const string totalRoomsExplored = "StatManager.TotalRoomsExplored";
		public const string totalKills = "StatManager.TotalKills";
		public const string totalQuests = "StatManager.TotalQuests";
		public const string totalCasesOpened = "StatManager.TotalCasesOpened";

		public const string premuimGoldBoxes = "Game.PremuimGoldBoxes";

		public const string currentScullIdTag = "PlayerProgressManager.CurrentScullId";
		public const string currentRaidIdTag = "PlayerProgressManager.CurrentRaidId";

		public const string updateDnaRewarded = "UpdateDnaRewarded";
		public const string updateGoldRewarded = "UpdateGoldRewarded";

		public const string endlessEnergy = "EndlessEnergy";
		public const string adsLocked = "AdsLocked";
		public const string gameWasRated = "GameWasRated";


		public const string nextDailyRewardId = "DailyRewards.data2";

		public const string launchCount = "Game.LaunchCount";

		public const string upd10130 = "FirstLaunchAfrerUpdate1.1.30";
		public const string upd10140 = "FirstLaunchAfrerUpdate1.1.40";
		public const string upd10229 = "FirstLaunchAfrerUpdate1.2.29";
		public const string InitialVersionUser = "InitialVersionUser";

		public const string UnlockedAll = "UnlockedAll";

		public const string tutorialUltra = "TutorialUltra.passed";

		public const string tutorialSwapWeapon = "TutorialSwapWeapon.passed";

		public const string purchasesTotal = "PurchasesThisInstall";

		public const string musicVolume = "SoundManager.MusicVolume";
		public const string soundVolume = "SoundManager.SoundVolume";

		/// <summary>
		/// Title of the one snapshot this class keeps; Init deletes snapshots under any other
		/// title.
		/// </summary>
		private string cloudName = "AlvoRoCloudSave";


		/// <summary>
		/// Each pair is written as key + smallSeparator + value + bigSeparator, so a value that
		/// contains either separator will split into extra pieces when it is parsed.
		/// </summary>
		private string bigSeparator = " | ";
		private string smallSeparator = " : ";

		/// <summary>
		/// Not read or written by any method shown here.
		/// </summary>
		private string lastCloudMessage = string.Empty;

		private List<string> stringKeys;
		private List<string> intKeys;
		private List<string> floatKeys;

		//This variables are used to determine cloud save availability
		public static bool cloudSaveAvailableOnStart = false;
		/// <summary>
		/// Set once the snapshot list has come back, whether or not that load succeeded.
		/// </summary>
		public static bool checkedCloudSavesAvailability = false;
		public static bool firstCloudResultLoaded = false;//if this is the same session
		public static bool cloudSuccessfullyLoaded = false;

		/// <summary>
		/// -1 means "never synced"; each successful save moves the progress value forward by
		/// incrementor (3).
		/// </summary>
		private int defaultProgress = -1;
		private int incrementor = 3;


		/// <summary>
		/// Builds the three key lists that Save, insert and DeleteAll depend on, then asks for the
		/// snapshot metadata list to find out whether a cloud save exists.
		/// </summary>
		public void Init()
		{
			Debug.Log("Cloud Saver Init !!!!");

			stringKeys = new List<string>() {
				accountId,

				weapons, levels,
				credits, dna,
				inventory1, inventory2,
				mercUnlocks, mercsData,
				equipped,
				monsters1, monsters2,
                achiev, 
				doubleExpTime, speedUpTime, speedUpCacheTime, 
				quests1, quests2, quests3,

                deathTimes,

                map1,map2,map3,points,mapMenu,
				spaceship1,spaceship2,spaceship3,
				locations,

				lastDailyRewardTime};

			//add mercs data: changes
			if (includeMercsPersonalData)
			{
				// Adds a key such as "GlobalInventory.<type>" for each mercenary type, in lower
				// case, so every mercenary's own data travels with the save.
				foreach (var m in Mercenaries.Instance.GetAll())
				{
					stringKeys.Add("GlobalInventory." + m.Type.ToString().ToLower());
				}
			}

			intKeys = new List<string>() {
				totalRoomsExplored,
				totalKills,
				totalQuests,
				totalCasesOpened,
				premuimGoldBoxes,
				currentScullIdTag,
				currentRaidIdTag,

				updateDnaRewarded,
				updateGoldRewarded,
				endlessEnergy,
				adsLocked,
				gameWasRated,

				nextDailyRewardId,

				launchCount,
				upd10130,
				upd10140,
				upd10229,
				InitialVersionUser,
				UnlockedAll,
				tutorialSwapWeapon,
				tutorialUltra,
				purchasesTotal
            };

			floatKeys = new List<string>() {
				musicVolume,
				soundVolume
			};

			DSPopup.CreateSystem("Cloud Saver Init","AN_Games.GetSnapshotsClient().Load()", false);

			// The callback runs later, so cloudSaveAvailableOnStart stays false until it fires and
			// any Load called before then returns at once.
			var snaphostClient = AN_Games.GetSnapshotsClient();
			snaphostClient.Load((AN_SnapshotsMetadataResult result) =>
				{
					checkedCloudSavesAvailability = true;
					if(result.IsSucceeded)
					{
						Debug.Log("Load Snapshots Succeeded, count: " + result.Snapshots.Count);
						foreach(AN_SnapshotMetadata meta in result.Snapshots)
						{
							PrintMeta(meta);
							DSPopup.CreateSystem(meta.Title,"cloud meta description:\n" + meta.Description, false);

							// Only the snapshot titled cloudName counts as the save; every other
							// snapshot on the account is deleted, so one title is left.
							if(meta.Title.Equals(cloudName))
							{
								cloudSaveAvailableOnStart = true;
								DSPopup.CreateSystem(cloudName,"there is cloud save " + cloudName + " available for this user " + Integration.CurrentDisplayName + "\nCloudSaver.cloudSaveAvailableOnStart=" + cloudSaveAvailableOnStart, false);
							}
							else
							{
								snaphostClient.Delete(meta, (AN_SnapshotsDeleteResult deleteResult)=>{
									if (deleteResult.IsSucceeded)
									{
										Debug.Log("deleteResult.SnapshotId: " + deleteResult.SnapshotId);
									}
									else
									{
										Debug.Log(deleteResult.Error.FullMessage);
									}
								});
							}
						}

						//if cloud save doesn't exist, the callback is executed in integration
						SingletonMonoBehaviour<Integration>.Instance.checkNames();
					}
					else
					{
						Debug.Log("Load Snapshots Failed: " + result.Error.FullMessage);
					}


					DSPopup.CreateSystem("checkedCloudSavesAvailability","CloudSaver.cloudSaveAvailableOnStart " + cloudSaveAvailableOnStart ,true);
				}
			);

		}

		/// <summary>
		/// Writes the title, device name and progress value of a snapshot to the log.
		/// </summary>
		private void PrintMeta(AN_SnapshotMetadata meta)
		{
			string text = string.Empty;
			text+= "meta.Title: "                + meta.Title                + "\n";
			text+= "meta.DeviceName: "           + meta.DeviceName           + "\n";
			text+= "meta.ProgressValue: "        + meta.ProgressValue        + "\n";
			text+= "------------------------------------------------";

			Debug.Log(text);
		}

		/// <summary>
		/// Returns without doing anything when there is no connection, cloud use is off or Init did
		/// not find a save. The forced argument is not read.
		/// </summary>
		public void Load(bool forced=false)
		{
			if(!InternetChecker.InternetIsON)
				return;

			if(!Integration.cloudEnabled)
				return;
			
			if(!cloudSaveAvailableOnStart)
				return;
			
			loadingRightNow = true;
			errorOnLastOperation = false;

			var snaphostClient = AN_Games.GetSnapshotsClient();
			// Opens the existing snapshot without creating it (the false argument); LastKnownGood
			// is the policy used if the snapshot has conflicting versions.
			snaphostClient.Open(cloudName, false, AN_SnapshotsClient.ResolutionPolicy.LastKnownGood, (AN_LinkedObjectResult<AN_Snapshot> result)=>{
				if(result.IsSucceeded)
				{
					cloudSuccessfullyLoaded = true;
					Debug.Log("We have snapshot, reading data...");
					AN_Snapshot snapshot = result.Data;

					byte[] loadedData = snapshot.ReadFully();

					//deserialize
					string loadedMessage = System.Text.Encoding.Default.GetString(loadedData);

					// The snapshot's progress value decides the direction of sync: only a cloud
					// value strictly above the local one is applied. For example, cloud 9 and
					// local 6 parse the data, while 6 and 6 do nothing.
					long cloudProgress = snapshot.GetMetadata().ProgressValue;

					Debug.Log("Snapshot data: " + loadedMessage);
					Debug.Log("Snapshot progress: " + cloudProgress);

					if(cloudProgress > currentProgress)
					{
						DSPopup.CreateSystem("Loaded: " + snapshot.GetMetadata().Title + " " + cloudSuccessfullyLoaded, "progress " + cloudProgress + "\n parsing",true);
						parseLoad(loadedMessage,cloudProgress);
					}
					else
					{
						DSPopup.CreateSystem("NO Cloud Action ",cloudProgress + " <= current " + currentProgress,true);
					}

					// The snapshot is closed with an empty metadata change on every successful
					// open, whether or not the data was applied, so it does not stay open.
					snaphostClient.CommitAndClose(snapshot, AN_SnapshotMetadataChange.EMPTY_CHANGE, (AN_SnapshotMetadataResult commitResult)=>{
						if (commitResult.IsSucceeded)
						{
							PrintMeta(commitResult.Metadata);

							Analytics.AnalyticsWrapper.Instance.LogEvent("Cloud_Loaded",
								new Dictionary<string, object>{
									{"level",  PlayerProgressManager.Instance.CurrentRaidId}
								}
							);

						}
						else
						{
							Debug.Log("Commit And Close Snapshots While Loading Failed: " + commitResult.Error.FullMessage);
							errorOnLastOperation = true;
							cloudSuccessfullyLoaded = false;
						}
					});
				}
				else
				{
					cloudSuccessfullyLoaded = false;
					errorOnLastOperation = true;
					Debug.Log("Open Snapshots Failed: " + result.Error.FullMessage);
				}


				// The "Loaded Cloud" popup appears only for the first open result of a session;
				// both flags are set after success and after failure.
				if (!firstCloudResultLoaded)
				{
					DSPopup.CreateSystem("Loaded Cloud" , "Level : " + PlayerProgressManager.Instance.CurrentRaidId, true);
				}

				firstCloudResultLoaded = true;
				loadingRightNow = false;
			});

		}

		/// <summary>
		/// Splits the cloud text into key/value pairs and collects all of them before writing any,
		/// so a rejected save leaves PlayerPrefs untouched. A save is rejected when its account id
		/// differs from the signed-in one or its raid id is below the current one.
		/// </summary>
		private void parseLoad(string message,long cloudProgress)
		{
			string[] parts = message.Split(new string[] { bigSeparator }, StringSplitOptions.None);
			List<KeyValuePair<string,string>> pairList = new List<KeyValuePair<string,string>>();
			bool started = false;

			if (parts.Length > 0)
			{
				foreach (string part in parts)
				{
					string[] smallParts = part.Split(new string[] { smallSeparator }, StringSplitOptions.None);
					if (smallParts.Length > 1)
					{
						// Normally each part is "key : value" and gives one pair; stepping by two
						// handles a part that holds several pairs, and an odd last piece is
						// dropped.
						for (int i = 0; i < smallParts.Length - 1; i += 2)
						{
							string key = smallParts[i];
							string value = smallParts[i + 1];

							pairList.Add(new KeyValuePair<string, string>(key, value));

							if(key == accountId)
							{
								if(!Integration.CurrentId.Equals(value))
								{
									DSPopup.CreateSystem("Incompatible " + Integration.CurrentDisplayName,"PARSELOAD: This save belongs to different user.  Not accepting" + value,false);
									errorOnLastOperation = true;
									return ;
								}
							}

							if(key == currentRaidIdTag)
							{
								Debug.Log("PARSELOAD: !currentRaidId! in loaded save file : " + value);

								int cloudRaid = 1;
								// If parsing fails, TryParse sets cloudRaid to 0, not 1, so such a
								// save always counts as older than any positive current raid.
								int.TryParse(value,out cloudRaid);

								if(cloudRaid < PlayerProgressManager.Instance.CurrentRaidId)
								{
									errorOnLastOperation = true;
									DSPopup.CreateSystem("Incompatible " + cloudRaid, "Loaded level is less than current " + PlayerProgressManager.Instance.CurrentRaidId, false);
									return ;
								}
							}


							// The data counts as valid only if the timestamp key is present; Save
							// writes it first. Seeing it also adopts the cloud progress as the
							// local progress, before the pairs are inserted.
							if(key == cloudTimeStampTag)
								if(!started)
							{
								started = true;

								currentProgress = cloudProgress;

							}
						}
					}
				}
			}

			// Text that has no timestamp pair is ignored completely.
			if(!started)
				return ;

			foreach(var pair in pairList)
			{
				insert(pair.Key,pair.Value);
			}

			refreshEverything();

			Debug.Log("CLOUDSAVER: Cloud Loaded. Credits " + Credits.Instance.Value + "\n raid id = " + PlayerProgressManager.Instance.CurrentRaidId);
			// Writes the inserted values to storage at once rather than waiting for PlayerPrefs to
			// do it later.
			PlayerPrefs.Save();

		}

		/// <summary>
		/// Makes each game singleton reload its state from PlayerPrefs after a cloud load has
		/// overwritten the keys. Volumes fall back to 1 when their keys are missing, and the
		/// SoundManager step is skipped when it does not exist.
		/// </summary>
		public void refreshEverything()
		{
			Credits.Instance.Init();
			DNAs.Instance.Init();
			GlobalInventory.Instance.Init();
			// Assigning the property to itself runs its setter with the value just reloaded.
			GlobalInventory.Instance.GoldBoxes = GlobalInventory.Instance.GoldBoxes;
			Timers.Instance.Init();

			Mercenaries.Instance.Load();
			GlobalInventory.Instance.LoadPrevouslyEquippedWeapons();
			Spaceship.Instance.Load();
			Quests.Instance.Load();

			Monsters.Instance.CheckConsistency();

			Loader.CheckConsistencyShort();

			if (SoundManager.Instance != null)
			{
				SoundManager.Instance.MusicVolume = PlayerPrefs.GetFloat(musicVolume, 1);
				SoundManager.Instance.SoundVolume = PlayerPrefs.GetFloat(soundVolume, 1);
			}
		}

		/// <summary>
		/// Collects every synced key that exists in PlayerPrefs into one text, opens or creates the
		/// snapshot, and writes the text only if the progress counters allow it. Unlike Load, this
		/// does not require cloudSaveAvailableOnStart.
		/// </summary>
		public void Save()
		{
			if(!InternetChecker.InternetIsON)
				return;

			if(!Integration.cloudEnabled)
				return;

			errorOnLastOperation = false;

			Debug.Log("Saving Cloud ... Current progress is" + currentProgress);

			// The key lists are built in Init, so they are created here if Init has not run yet.
			if (stringKeys == null)
			{
				Init();
			}

			// A mismatch is only logged; the save goes on.
			if(!Integration.CurrentId.Equals(PlayerProfile.accountId))
			{
				Debug.Log("This save belongs to different player");
			}
				
			savingRightNow = true;
			// The new timestamp is stored locally and written as the first pair, and the raid id
			// is written second. parseLoad needs the timestamp pair, and getLevelFromData reads
			// the raid pair.
			currentTimeStamp = DateTime.Now;
			string collectedPrefs = cloudTimeStampTag + separate(currentTimeStamp.ToBinary().ToString());
			collectedPrefs+=  currentRaidIdTag + separate(PlayerProgressManager.Instance.CurrentRaidId.ToString());

			foreach(string key in floatKeys)
			{
				if (PlayerPrefs.HasKey(key))
				{
					collectedPrefs+=  key + separate(PlayerPrefs.GetFloat(key).ToString());
				}
			}

			foreach(string key in stringKeys)
			{
				if (PlayerPrefs.HasKey(key))
				{
					collectedPrefs+=  key + separate(PlayerPrefs.GetString(key));
				}
			}
			foreach (string key in intKeys)
			{
				if (PlayerPrefs.HasKey(key))
				{
					collectedPrefs+=  key + separate(PlayerPrefs.GetInt(key).ToString());
				}
			}

			DSPopup.CreateSystem("To the Cloud",collectedPrefs,false);

			var snaphostClient = AN_Games.GetSnapshotsClient();
			// The true argument creates the snapshot if it is missing; HighestProgress is the
			// conflict policy used when opening for a save.
			snaphostClient.Open(cloudName, true, AN_SnapshotsClient.ResolutionPolicy.HighestProgress, (AN_LinkedObjectResult<AN_Snapshot> result)=>{
				if(result.IsSucceeded)
				{
					Debug.Log("Snaphot to be resaved... reading data");

					AN_Snapshot snapshot = result.Data;


					long cloudProgress = snapshot.GetMetadata().ProgressValue;

					Debug.Log("Snapshot progress: " + cloudProgress);

					var builder = new AN_SnapshotMetadataChange.Builder();
					AN_SnapshotMetadataChange change = null;
					bool changesMade = false;

					bool loadAfterClose = false;

					long expectedProgress = 0;
					byte[] dataToSave = null;
					// A write is allowed when the counters match, when this device never synced
					// (local <= -1) or when the cloud has no progress (-1). For example, local 6
					// and cloud 6 give expectedProgress 9; local 6 and cloud 9 take the conflict
					// branch below.
					if(cloudProgress == currentProgress ||
						currentProgress <= defaultProgress ||
							cloudProgress == defaultProgress) {

						byte[] _someBytes = collectedPrefs.ToBytes();
						dataToSave = _someBytes;

						expectedProgress = currentProgress + incrementor;
						// The raid id is read from the data already stored in the cloud, so a
						// newer cloud raid is not overwritten.
						int cloudKaput = getLevelFromData(snapshot.ReadFully());
						if(cloudKaput <= PlayerProgressManager.Instance.CurrentRaidId)
						{
							Debug.Log("Everything is good. Cloud is close to user progress. Updating... expected progress " + expectedProgress);
							builder.SetProgressValue(expectedProgress);

							snapshot.WriteBytes(_someBytes);
							change = builder.Build();
							changesMade=true;
						}
						else
						{
							// On a raid conflict the snapshot is closed unchanged, and
							// errorOnLastOperation is not set.
							change = AN_SnapshotMetadataChange.EMPTY_CHANGE;
							DSPopup.CreateSystem(
								"oooops ooo",
								"=== There's a confict. Current Raid id " + PlayerProgressManager.Instance.CurrentRaidId + " < Cloud Raid Id " + cloudKaput + " ===",
								true
								);
						}
					}
					else
					{
						Debug.Log("=== There's a confict. Your local data is probably outdated. Please update before you'll be able to save ===\n");
						change = AN_SnapshotMetadataChange.EMPTY_CHANGE;
						DSPopup.CreateSystem(
							"oops",
							"=== There's a confict. Your local data is probably outdated. Please update before you'll be able to save ===\n cloudProgress = "+ cloudProgress + " currentProgress = " + currentProgress
							,true);
						
						// Outdated local data is marked as an error, and a Load is started so that
						// the newer cloud data can be pulled.
						errorOnLastOperation = true;
						loadAfterClose = true;
					}

					// savingRightNow is cleared only in this commit callback or when the open
					// fails, so it stays true while the commit is pending.
					snaphostClient.CommitAndClose(snapshot, change, (AN_SnapshotMetadataResult commitResult)=>{
						savingRightNow = false;
						if (commitResult.IsSucceeded)
						{
							if(changesMade)
							{
								// Verification runs only after a commit that carried new data; the
								// local progress counter is not advanced until verification
								// passes.
								VerifyCloudIsSaved(expectedProgress,dataToSave);
							}
						}
						else
						{
							Debug.Log("Commit And Close Snapshots While Saving Failed: " + commitResult.Error.FullMessage);
							errorOnLastOperation = true;
						}
					});

					if (loadAfterClose)
					{
						Load();
					}
				}
				else
				{
					Debug.Log("Open Snapshots Failed: " + result.Error.FullMessage);
					savingRightNow = false;
					errorOnLastOperation = true;
				}
			});
		}

		/// <summary>
		/// Reopens the snapshot and checks that both the progress value and the exact bytes match
		/// what Save wrote. Only then is currentProgress set to expectedProgress, so a save that
		/// did not land leaves the counters unequal for the next Save.
		/// </summary>
		private void VerifyCloudIsSaved(long expectedProgress,byte[] dataToSave)
		{
			var snaphostClient = AN_Games.GetSnapshotsClient();
			snaphostClient.Open(cloudName, true, AN_SnapshotsClient.ResolutionPolicy.LastKnownGood, (AN_LinkedObjectResult<AN_Snapshot> result)=>{
				if(result.IsSucceeded)
				{
					AN_Snapshot snapshot = result.Data;


					long cloudProgress = snapshot.GetMetadata().ProgressValue;
					Debug.Log("Verify fresh save....  cloudProgress " + cloudProgress);

					if(cloudProgress == expectedProgress)
					{
						byte[] saveData  = snapshot.ReadFully();

						if(equalBytes(saveData,dataToSave))
						{
							Debug.Log("Cloud definitely was saved. new Progress " + currentProgress);
							currentProgress = expectedProgress;
							Analytics.AnalyticsWrapper.Instance.LogEvent("Cloud_Saved",
								new Dictionary<string, object>{
									{"level",  PlayerProgressManager.Instance.CurrentRaidId}
								}
							);
							this.errorOnLastOperation = false;
						}
						else
						{
							DSPopup.CreateSystem("Verification failed","expectedProgress " + expectedProgress + "is valid. But data is wrong",false) ;
							errorOnLastOperation = true;
						}
					}
					else
					{
						DSPopup.CreateSystem("Verification failed","Cloud Saved Successed but Verification failed. Expected progress " + expectedProgress + " but received " + cloudProgress + " Aborting",false);
						errorOnLastOperation = true;
					}


					// Closes the verification handle with no metadata change, whatever the result
					// of the checks.
					snaphostClient.CommitAndClose(snapshot, AN_SnapshotMetadataChange.EMPTY_CHANGE, (AN_SnapshotMetadataResult commitResult)=>{
						if (commitResult.IsSucceeded)
						{
							PrintMeta(commitResult.Metadata);

						}
						else
						{
							Debug.Log("Commit And Close Snapshots While Verifying Failed: " + commitResult.Error.FullMessage);
							errorOnLastOperation = true;
						}
					});
				}
				else
				{
					Debug.Log("Verification failed: " + result.Error.FullMessage);
					errorOnLastOperation = true;
				}
			});
		}

		/// <summary>
		/// Compares two byte arrays by length first, then element by element; it returns false at
		/// the first difference.
		/// </summary>
		private bool equalBytes(byte[] data1,byte[] data2)
		{
			if(data1.Length != data2.Length)
				return false;

			for(int i = 0;i<data1.Length;i++)
				if(data1[i] != data2[i])
					return false;
			return true;
		}

		/// <summary>
		/// Reads the raid id from stored cloud text by the same splitting as parseLoad. It returns
		/// 1 when no raid pair exists and 0 when the value cannot be parsed.
		/// </summary>
		private int getLevelFromData(byte[] data)
		{
			string message = System.Text.Encoding.Default.GetString(data);
			string[] parts = message.Split(new string[] { bigSeparator }, StringSplitOptions.None);
			if (parts.Length > 0)
			{
				foreach (string part in parts)
				{
					string[] smallParts = part.Split(new string[] { smallSeparator }, StringSplitOptions.None);
					if (smallParts.Length > 1)
					{
						for (int i = 0; i < smallParts.Length - 1; i += 2)
						{
							string key = smallParts[i];
							string value = smallParts[i + 1];
							if(key == currentRaidIdTag)
							{
								int ret = 1;
								int.TryParse(value,out ret);
								return ret;
							}
						}
					}
				}
			}
			return 1;
		}

		/// <summary>
		/// Makes the " : value | " tail of one pair; the argument is the value, though the
		/// parameter is named key.
		/// </summary>
		private string separate(string key)
		{
			return smallSeparator + key + bigSeparator;
		}


		/// <summary>
		/// Writes one loaded pair with the PlayerPrefs type chosen by list membership. Keys in
		/// neither list, including the timestamp and mercenary keys, are stored as strings. Int or
		/// float text that fails to parse is stored as 0.
		/// </summary>
		private string insert(string key,string value)
		{
			int intValue = 0;
			float floatValue = 0;

			if (intKeys.Contains(key))
			{
				int.TryParse(value,out intValue);
				PlayerPrefs.SetInt(key,intValue);

			}
			else if (floatKeys.Contains(key))
			{
				float.TryParse(value, out floatValue);
				PlayerPrefs.SetFloat(key, floatValue);

			}
			else
			{
				PlayerPrefs.SetString(key,value);
			}

			return key;



		}


		// TEST ONLY

		public void DeleteSnapshot()
		{
			var snaphostClient = AN_Games.GetSnapshotsClient();
			snaphostClient.Load((AN_SnapshotsMetadataResult result) =>
				{
					if (result.IsSucceeded)
					{
						if(result.Snapshots.Count == 0)
						{
							Debug.LogWarning("There are no spanpshot's. Can't test delete action");
							return;
						}


						foreach(AN_SnapshotMetadata meta in result.Snapshots)
						{
							snaphostClient.Delete(meta, (AN_SnapshotsDeleteResult deleteResult)=>{
								if (deleteResult.IsSucceeded)
								{
									Debug.Log("deleteResult.SnapshotId: " + deleteResult.SnapshotId);
								}
								else
								{
									Debug.Log(deleteResult.Error.FullMessage);
								}
							});
						}
					}
				}
			);

		}

		/// <summary>
		/// Clears both busy flags, for example after an operation whose callback never arrives, and
		/// sets the error state to the given value.
		/// </summary>
		public void Reset(bool error = false)
		{
			loadingRightNow = savingRightNow = false;
			errorOnLastOperation = error;
		}

		/// <summary>
		/// Removes every synced key from PlayerPrefs. The lists must already exist, so Init (or a
		/// Save) has to run first.
		/// </summary>
		public void DeleteAll()
		{
			foreach(string key in floatKeys)
			{
				PlayerPrefs.DeleteKey(key);
			}

			foreach(string key in stringKeys)
			{
				PlayerPrefs.DeleteKey(key);
			}

			foreach(string key in intKeys)
			{
				PlayerPrefs.DeleteKey(key);
			}

		}

	
	}
}
