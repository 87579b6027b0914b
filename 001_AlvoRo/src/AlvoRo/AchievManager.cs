/*
 * Tracks each achievement's progress as a percentage from 0 to 100, keyed by the Achiev enum
 * value, stores it in PlayerPrefs and unlocks finished ones through the Play Games achievements
 * client. Register methods turn game events into fixed percentage steps through IncreaseAchieve,
 * which clamps the value, saves it and reports whether anything changed. Rarer events sync with
 * the server at once, while frequent ones only raise the static readyToSync flag, so a later
 * checkSyncIsNeeded call does one batched sync. Init reloads local progress, then marks as
 * complete any achievements the server reports as unlocked.
 */
using System.Collections.Generic;
using AlvoRo;
using SA.Android.GMS.Games;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace AlvoRo
{
public class AchievManager : Singleton<AchievManager>
{
    public enum Achiev
    {
        FirstBlood = 0,
        BaptismWithFire = 1,
        FirstQuest = 2,
        RealFighter = 3,
        ShrapnelFighter = 4,
        UpgradeMerc = 5,
        AtAnyCost = 6,
        BoxDestroyer = 7,
        Butcher = 8,
        HellMachinegunner = 9,
        ToTheRest = 10,
        MasterOfKills = 11,
        GhostBuster = 12,
        DemonCrusher = 13,
        Weaponary = 14,
        DawnOfTheDead = 15,
        ForceMove = 16,
        NearDeath = 17,
        Undefeated = 18,
        ReadyToFight = 19,
        PathToSuccess = 20,
        SeriousMan = 21,
        GodOfWar = 22,
        HumanityChampion = 23
    }

    /// <summary>
    /// Static, so it is shared across instances; set by frequent events and cleared by
    /// checkSyncIsNeeded and Clear, so many increments collapse into one sync.
    /// </summary>
    public static bool readyToSync = true;

    /// <summary>
    /// Float percentage per Achiev value, clamped to 0..100; a missing key counts as 0 progress.
    /// </summary>
    private Dictionary<int, float> achievRealProgress;

    /// <summary>
    /// Indexed by the Achiev value, so this order must match the enum; IncreaseAchieve and
    /// SyncAchievs look ids up by that index.
    /// </summary>
    private string[] AchievIds = new string[]{
        "YOUR_ACHIEVEMENT_ID_00",
        "YOUR_ACHIEVEMENT_ID_01",
        "YOUR_ACHIEVEMENT_ID_02",
        "YOUR_ACHIEVEMENT_ID_03",
        "YOUR_ACHIEVEMENT_ID_04",
        "YOUR_ACHIEVEMENT_ID_05",
        "YOUR_ACHIEVEMENT_ID_06",
        "YOUR_ACHIEVEMENT_ID_07",
        "YOUR_ACHIEVEMENT_ID_08",
        "YOUR_ACHIEVEMENT_ID_09",
        "YOUR_ACHIEVEMENT_ID_10",
        "YOUR_ACHIEVEMENT_ID_11",
        "YOUR_ACHIEVEMENT_ID_12",
        "YOUR_ACHIEVEMENT_ID_13",
        "YOUR_ACHIEVEMENT_ID_14",
        "YOUR_ACHIEVEMENT_ID_15",
        "YOUR_ACHIEVEMENT_ID_16",
        "YOUR_ACHIEVEMENT_ID_17",
        "YOUR_ACHIEVEMENT_ID_18",
        "YOUR_ACHIEVEMENT_ID_19",
        "YOUR_ACHIEVEMENT_ID_20",
        "YOUR_ACHIEVEMENT_ID_21",
        "YOUR_ACHIEVEMENT_ID_22",
        "YOUR_ACHIEVEMENT_ID_23",
    };

    /// <summary>
    /// Returns true only when a pending sync was actually run, and clears the flag so the next call
    /// does nothing until a new event raises it.
    /// </summary>
    public bool checkSyncIsNeeded()
    {
        if (readyToSync)
        {
            SyncAchievs();
            readyToSync = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Linear search from a server id back to its enum position; returns -1 for ids not in the
    /// table, which Init then skips.
    /// </summary>
    private int getAchievementIndexById(string id){
        for (int i = 0; i < AchievIds.Length; i++) {
            string itId = AchievIds [i];
            if (itId == id)
                return i;
        }
        return -1;
    }

    public void Clear()
    {
        // Drops all progress in memory and cancels any pending sync; the stored PlayerPrefs string
        // is untouched until the next save.
        achievRealProgress = new Dictionary<int, float>();
        readyToSync = false;
    }

    public void Init()
    {
        LoadLocally();

        // The load is asynchronous, so local progress is already usable before this callback
        // arrives.
        AN_AchievementsClient achievementsClient = AN_Games.GetAchievementsClient();
        achievementsClient.Load(false, (AN_AchievementsLoadResult result) => {
             if (result.IsSucceeded) {
                Debug.Log(("Load Achievements Succeeded, count: " + result.Achievements.Count));

                foreach (AN_Achievement achievement in result.Achievements) {
                    Debug.Log("------------------------------------------------");
                    Debug.Log("achievement.AchievementId: " + achievement.AchievementId);
                    Debug.Log("achievement.Name: " + achievement.Name);
                    Debug.Log("achievement.State: " + achievement.State);

                    int achievIndex = getAchievementIndexById(achievement.AchievementId);
                    if (achievIndex < 0)
                        continue;

                    // Only the unlocked state is read, and it only raises local progress to 100;
                    // progress is never lowered here.
                    if (achievement.State == AN_Achievement.AchievementState.UNLOCKED) {
                        achievRealProgress[achievIndex] = 100;
                    }
                }
                Debug.Log("------------------------------------------------");
             }else {
                 Debug.Log("Load Achievements Failed: " + result.Error.FullMessage);
                DSPopup.CreateSystem("Achievements Loaded error: ", result.Error.FullMessage, false);
             }
        });
    }

    public void RegisterMercUpgrade() {
        // The single | makes both increments run even when the first returns true; at 5 per call,
        // ReadyToFight completes after 20 upgrades.
        if (IncreaseAchieve(Achiev.UpgradeMerc, 100) | IncreaseAchieve(Achiev.ReadyToFight, 5)) {
            SyncAchievs();    
        }
    }

    public void RegisterGatherCredits(int val) {
        // Scaled by the amount gathered: ToTheRest gains 0.02 per credit, so 5000 credits reach
        // 100, while SeriousMan needs 50000.
        if (IncreaseAchieve(Achiev.ToTheRest, 0.02f * val) | IncreaseAchieve(Achiev.SeriousMan, 0.002f * val)) {
            SyncAchievs();
        }
    }

    public void RegisterAllMercsOpened() {
        if (IncreaseAchieve(Achiev.GodOfWar, 100)) {
            SyncAchievs();    
        }
    }

    public void RegisterShrapnelFighter()
    {
        if (IncreaseAchieve(Achiev.ShrapnelFighter, 100)) {
            SyncAchievs();    
        }
    }

    public void RegisterOnePercentKill()
    {
        if (IncreaseAchieve(Achiev.NearDeath, 100)) {
            SyncAchievs();    
        }
    }

    public void RegisterNewWeapon()
    {
        // 10 per new weapon, so the tenth weapon completes it.
        if (IncreaseAchieve(Achiev.Weaponary, 10)) {
            SyncAchievs();   
        }
    }

    public void RegisterQuestComplete()
    {
        // PathToSuccess gains 1 per quest and completes after 100 quests.
        if (IncreaseAchieve(Achiev.FirstQuest, 100) | IncreaseAchieve(Achiev.PathToSuccess, 1)) {
            SyncAchievs();   
        }
    }

    public void RegisterBoxDestroy()
    {
        // Frequent event: 2 per box (50 boxes) only marks a deferred sync instead of calling the
        // server.
        if (IncreaseAchieve(Achiev.BoxDestroyer, 2)) {
            readyToSync = true;
        }
    }

    public void RegisterCorpseSearch()
    {
        // 0.667 per search reaches 100 after about 150 searches (150 × 0.667 = 100.05).
        if (IncreaseAchieve(Achiev.AtAnyCost, 0.667f)) {
            readyToSync = true;
        }
    }

    public void RegisterRaidComplete()
    {
        if (IncreaseAchieve(Achiev.BaptismWithFire, 100) | IncreaseAchieve(Achiev.ForceMove, 2)) {
            readyToSync = true;
        }
    }

    public void RegisterMonsterKill(Monster.MnFamily monsterFamily, bool isChaingun){
        // Every kill feeds all seven general counters, for example RealFighter at 4 needs 25 kills
        // and HumanityChampion at 0.005 needs about 20000; |= keeps every call running.
        bool wasIncreased = IncreaseAchieve(Achiev.FirstBlood, 100);
        wasIncreased |= IncreaseAchieve(Achiev.RealFighter, 4);
        wasIncreased |= IncreaseAchieve(Achiev.Butcher, 0.1f);
        wasIncreased |= IncreaseAchieve(Achiev.MasterOfKills, 0.04f);
        wasIncreased |= IncreaseAchieve(Achiev.DemonCrusher, 0.02f);
        wasIncreased |= IncreaseAchieve(Achiev.Undefeated, 0.01f);
        wasIncreased |= IncreaseAchieve(Achiev.HumanityChampion, 0.005f);

        if (monsterFamily == Monster.MnFamily.Zombies) {
            // 0.4 per zombie kill, so about 250 zombie kills.
            wasIncreased |= IncreaseAchieve(Achiev.DawnOfTheDead, 2.0f/5.0f);
        }

        if (monsterFamily == Monster.MnFamily.Ghosts) {
            wasIncreased |= IncreaseAchieve(Achiev.GhostBuster, 1);
        }

        if (isChaingun) {
            wasIncreased |= IncreaseAchieve(Achiev.HellMachinegunner, 2.0f/5.0f);
        }

        if (wasIncreased) {
            readyToSync = true;
        }
    }

    private bool IncreaseAchieve(Achiev ach, float val){
        // Creates the map when a Register call arrives before Init; this also clears readyToSync.
        if (achievRealProgress == null) {
            this.Clear();
        }

        // Completed achievements are skipped and return false, so they no longer trigger syncs.
        if (!IsAchievReached(ach)) {
            float curVal = achievRealProgress.ContainsKey((int)ach) ? achievRealProgress [(int)ach] : 0f;
            // The clamp caps overshoot, so 99 + 4 stores 100.
            achievRealProgress [(int)ach] = Mathf.Clamp (curVal + val, 0f, 100f);
            // Checked again after the update, so the popup shows only on the call that crosses
            // 100.
            if (IsAchievReached(ach)) {
                string id = AchievIds [(int)ach];
                string achievName = System.Enum.GetName (typeof(Achiev), getAchievementIndexById (id));

                DSPopup.CreateSystem("Achievement достигнут (локально): ", achievName + "\nCинхронизация с GPGS может занять некоторое время.", true);
            }

            // Every accepted increase rewrites the whole PlayerPrefs string.
            SaveLocally();

            return true;
        }
        return false;
    }

	private bool IsAchievReached(Achiev ach) {
        if (achievRealProgress == null) {
            return false;
        }

        if (!achievRealProgress.ContainsKey((int)ach)) {
            return false;
        }

        return achievRealProgress [(int)ach] >= 100;
    }

    public void SyncAchievs()
    {
        // With no connection, or when the player chose to continue without saving, nothing is sent
        // and progress stays local.
        if (!Integration.IsConnected || Integration.cloudIntegrationStatus == Integration.CloudIntegrationStatus.continueWithoutSaving) {
            return;
        }

        string message = string.Empty;
        AN_AchievementsClient achievementsClient = AN_Games.GetAchievementsClient();
        foreach (KeyValuePair<int, float> achievPair in achievRealProgress) {
            string achievementId = AchievIds [achievPair.Key];

            message += achievementId + "\n";

            // Floor, then clamp: 99.9 becomes 99 and is not unlocked; only entries at 100 call
            // UnlockImmediate, and they are sent again on every sync.
            int achivVal = Mathf.Clamp((int)Mathf.Floor(achievPair.Value), 0, 100);

            if (achivVal >= 100) {
                achievementsClient.UnlockImmediate(achievementId, (SA.Foundation.Templates.SA_Result result) =>
                {
                    string achievName = System.Enum.GetName (typeof(Achiev), getAchievementIndexById(achievementId));

                    if (result.IsSucceeded) {
                        DSPopup.CreateSystem ("Achievement Unlocked: " + result.IsSucceeded, achievementId + " / " + achievName, false);
                    }
                });
            }
        }
    }

    private void SaveLocally()
    {
        string data = string.Empty; 
        foreach (KeyValuePair<int, float> achievPair in achievRealProgress) {
            // Writes space-separated key_value pairs, so a map {0: 100, 3: 8} becomes '0_100 3_8',
            // the format LoadLocally splits.
            data += (string.IsNullOrEmpty(data) ? string.Empty : " ") + achievPair.Key + "_" + achievPair.Value;
        }
        PlayerPrefs.SetString ("AchievManager.data1", data);
    }

    private void LoadLocally()
    {
        // Starts from an empty map, so loaded values replace earlier ones instead of merging with
        // them.
        Clear ();

        string data = PlayerPrefs.GetString ("AchievManager.data1", string.Empty); 
        // With no saved data, every enum value is seeded at 0, so later saves and syncs see all
        // keys.
        if (string.IsNullOrEmpty (data)) {
            foreach (Achiev achievId in System.Enum.GetValues(typeof(Achiev))) {
                achievRealProgress [(int)achievId] = 0f;
            }
            LoadAchievementsRemote ();
        } else {
            string[] parsed = data.Split (new char[]{ ' ' });
            foreach (string keyValue in parsed) {
                string[] kv = keyValue.Split (new char[]{ '_' });
                // Add throws on a repeated key; strings written by SaveLocally come from a
                // dictionary, so each key appears once.
                achievRealProgress.Add (System.Convert.ToInt32 (kv [0]), System.Convert.ToSingle (kv [1]));
            }
        }
    }

    private void LoadAchievementsRemote()
    {
    }
}
}
