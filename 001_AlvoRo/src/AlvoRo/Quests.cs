/*
 * Keeps up to MaxActiveQuests active quests, drawn with weights from the "quests" table, advances
 * them on game events and stores each one in PlayerPrefs. Clear creates the empty quest list and
 * rule table, ParseLine fills the rules, and Load then restores every slot, replacing missing or
 * disallowed entries through GenerateQuest, so the calls must come in that order. The Register
 * methods add progress to matching unfinished quests. On the step that completes a quest, they
 * raise the StatManager and AchievManager counts, fire OnQuestCompleted and save all slots.
 * GainRewardForQuest pays out a completed quest and overwrites its slot with a fresh one.
 */
using System.Collections.Generic;
using AlvoRo;
using System;
using UnityEngine;
using System.Linq;

namespace AlvoRo
{
    public class Quests : Singleton<Quests>, IConfigParser
    {
        /// <summary>
        /// Starts with a no-op handler so the event can be raised without a null check.
        /// </summary>
        public event Action<Quest> OnQuestCompleted = a => { };
        public const int MaxActiveQuests = 3;
        /// <summary>
        /// One parsed rule per quest type; its keys are the only types GenerateQuest can offer, and
        /// GenerateQuest indexes it by the drawn type.
        /// </summary>
        private Dictionary<Quest.QtType, QuestInfo> questInfo;
        public void Clear()
        {
            ActualQuests = new List<Quest>();
            questInfo = new Dictionary<Quest.QtType, QuestInfo>();
        }
        public Quests()
        {
            InitTableKey("quests");
        }


        public string TableKey { get; set; }
        public List<Quest> ActualQuests { get; private set; }

        public void InitTableKey(string key)
        {
            TableKey = key;
        }


        public void RegisterGatherAmmo(int ammoCount, IngameItem.AmmoType ammoType)
        {
            foreach (var quest in ActualQuests)
            {
                if (quest.Type==Quest.QtType.GatherAmmo && !quest.IsCompleted)
                {
                    // For GatherAmmo, TargetType holds the AmmoType as an int, so only quests for
                    // the ammo just gathered advance.
                    if ((int)ammoType != quest.TargetType)
                        continue;
                    quest.IncreaseProgress(ammoCount);
                    if (quest.IsCompleted)
                    {
                        Singleton<StatManager>.Instance.TotalQuests++;
                        Singleton<AchievManager>.Instance.RegisterQuestComplete();
                        OnQuestCompleted(quest);
                    }
                    // Saves every slot, not just this quest, and does so once for each matching
                    // quest.
                    Save();
                }
            }
        }

        public bool IsQuestMonster(Monster.MnType monsterType) 
        {
            foreach (var quest in ActualQuests)
            {
                // Tells whether killing this monster would count toward an unfinished KillMonster
                // quest.
                if ((int)quest.Type == (int)Quest.QtType.KillMonster && quest.TargetType == (int)monsterType && !quest.IsCompleted)
                {
                    return true;
                }
            }
            return false;
        }

        public void RegisterMonsterKill(Monster.MnType monsterType)
        {
            foreach (var quest in ActualQuests)
            {
                if (quest.Type == Quest.QtType.KillMonster && ! quest.IsCompleted && quest.TargetType == (int)monsterType)
                {
                    quest.IncreaseProgress(1);
                    if (quest.IsCompleted)
                    {
                        Singleton<StatManager>.Instance.TotalQuests++;
                        Singleton<AchievManager>.Instance.RegisterQuestComplete();
                        OnQuestCompleted(quest);
                    }
                    Save();
                }
            }
        }

        public void RegisterEvent(Quest.QtType questType, int value = 1)
        {
            foreach (var quest in ActualQuests)
            {
                // Matches on type alone with no TargetType check, so every unfinished quest of
                // that type advances by value.
                if (quest.Type == questType && !quest.IsCompleted)
                {
                    quest.IncreaseProgress(value);
                    if (quest.IsCompleted)
                    {
                        Singleton<StatManager>.Instance.TotalQuests++;
                        Singleton<AchievManager>.Instance.RegisterQuestComplete();
                        OnQuestCompleted(quest);
                    }
                    Save();
                }
            }
        }

        public void GainRewardForQuest(Quest quest)
        {
            if (quest.IsCompleted)
            {
                // A Reward of -1 means a gold box instead of credits; GenerateQuest chooses it
                // using GoldboxRewardChance.
                if (quest.Reward == -1)
                {
                    Singleton<GlobalInventory>.Instance.GoldBoxes++;
                    SingletonMonoBehaviour<SoundManager>.Instance.GoldcardTouched();
                }
                else
                {
                    Singleton<Credits>.Instance.Value += quest.Reward;
                }
                // An incomplete quest is left untouched and pays nothing.
                resetQuestAtPosition(quest);
            }
        }

        public void resetQuestAtPosition(Quest quest)
        {
            if (ActualQuests.Contains(quest))
            {
                // GenerateQuest runs while the old quest still sits in ActualQuests, so its type
                // is left out of the draw unless it is KillMonster. The new quest keeps the same
                // slot index.
                ActualQuests[ActualQuests.IndexOf(quest)] = GenerateQuest();
                Save();
            }
        }

        #region Save and Load

        private void Save()
        {
            // Slots are saved under 1-based keys, "Quests.data1" upward, each holding the quest's
            // fields joined by spaces.
            for (int i = 0; i < ActualQuests.Count; i++)
                Save(i + 1);
        }

        private void Save(int questId)
        {
            var quest = ActualQuests[questId - 1];
            PlayerPrefs.SetString("Quests.data" + questId, quest.ToString(" "));
        }

        public void Load()
        {
            string log = string.Empty;
            ActualQuests = new List<Quest>();

            // Each Load(i) appends to ActualQuests, so slot i lands at index i - 1, and a quest
            // generated here already sees the slots loaded before it.
            for (int i = 1; i <= MaxActiveQuests; ++i)
            {
                Quest quest = Load(i);
                log += quest.ToString(" ") + "\n";
            }

            // Flushes to disk the values that each Load(i) wrote back.
            PlayerPrefs.Save();
        }


        private Quest Load(int questId)
        {
            string s = PlayerPrefs.GetString("Quests.data" + questId, string.Empty);
            Quest quest;
            if (!string.IsNullOrEmpty(s))
            {
                // The saved text is split on the same space separator that Save joined with.
                quest = new Quest(s.Split(' '));
                if (!isQuestAllowed(quest))
                    quest = GenerateQuest();
                // Runs both on saved quests that were kept and on their replacements.
                quest = checkMonsterQuest(quest);
            }
            else
            {
                quest = GenerateQuest();
            }
            ActualQuests.Add(quest);
            // Writes the slot back at once, so a newly generated quest is persisted.
            Save(questId);
            return quest;
        }


        private bool isQuestAllowed(Quest quest)
        {
            if (quest == null)
                return false;
            // Saved SellWeapons quests are always dropped, and UpgradeSpaceship quests are dropped
            // once the spaceship has reached its last level.
            if (quest.Type == Quest.QtType.SellWeapons)
                return false;
            if (quest.Type == Quest.QtType.UpgradeSpaceship && Singleton<Spaceship>.Instance.IsLastLevelReached)
                return false;
            return true;
        }
        
        private Quest checkMonsterQuest(Quest quest)
        {
            // Only while PlayerProfile.firstLaunchAfterUpdate10140 is set does an unfinished
            // KillMonster quest get its target re-drawn from the monsters unlocked for the current
            // raid.
            if (!PlayerProfile.firstLaunchAfterUpdate10140)
                return quest;
            if (quest.Type == Quest.QtType.KillMonster && !quest.IsCompleted)
            {
                var unlockedType = Singleton<Monsters>.Instance.GetRandomUnlockedMonsterTypeConsideringWeight(Singleton<PlayerProgressManager>.Instance.CurrentRaidId, GetMonstersInActiveQuests(true));
                quest.changeType((int)unlockedType);
            }
            return quest;
        }

        #endregion


        public void ParseLine(string[] parsed, string currentHeader)
        {
            // Columns are 0 type, 1 drop chance, 2 min progress, 3 max progress, 4 reward and 5
            // gold-box chance. Dictionary.Add throws if a type appears on two rows.
            var type = (Quest.QtType) Enum.Parse(typeof (Quest.QtType), parsed[0]);
            int dropChance = Convert.ToInt32(parsed[1]);
            int minProgress = Convert.ToInt32(parsed[2]);
            int maxProgress = Convert.ToInt32(parsed[3]);
            int reward = Convert.ToInt32(parsed[4]);
            int goldboxRewardChance = Convert.ToInt32(parsed[5]);

            questInfo.Add(type, new QuestInfo(dropChance, minProgress, maxProgress, reward, goldboxRewardChance));
        }

        public Quest GenerateQuest()
        {
            var drops = new List<Pair<float, Quest.QtType>>();
            foreach (var info in questInfo)
            {
                // A type that is already active is left out of the draw, except KillMonster, which
                // may fill several slots with different targets.
                bool alreadyActive = false;
                foreach (var quest in ActualQuests)
                {
                    if (quest.Type == info.Key && info.Key != Quest.QtType.KillMonster)
                    {
                        alreadyActive = true;
                        break;
                    }
                }
                if (!alreadyActive)
                {
                    if (info.Key == Quest.QtType.UpgradeSpaceship && Singleton<Spaceship>.Instance.IsLastLevelReached)
                        continue;
                    drops.Add(new Pair<float, Quest.QtType>(info.Value.DropChance, info.Key));
                }
            }

            var type = DropManager<Quest.QtType>.GenerateDrop(drops);
            var typeInfo = questInfo[type];
            int targetType = 0;
            // Integer Random.Range excludes its upper bound, so the +1 makes MaxProgress
            // reachable; with min 3 and max 5 the result is 3, 4 or 5.
            int progress = UnityEngine.Random.Range(typeInfo.MinProgress, typeInfo.MaxProgress + 1);
            // Random.Range(0, 100) yields 0 to 99, so a GoldboxRewardChance of 10 hits on 11
            // values, an 11% gold-box chance. Otherwise the credits are progress times
            // RewardPerProgressPt.
            int reward = UnityEngine.Random.Range(0, 100) <= typeInfo.GoldboxRewardChance ? -1 : progress * typeInfo.RewardPerProgressPt;

            // This scaling happens after the reward is computed, so progress 5 at 20 per point
            // pays 100 credits for gathering 500.
            if (type == Quest.QtType.GatherCredits)
                progress *= 100;
            // Monsters already targeted by active quests, plus older unlocked monsters, go in as
            // the picker's second argument.
            if (type == Quest.QtType.KillMonster)
                targetType = (int)Singleton<Monsters>.Instance.GetRandomUnlockedMonsterTypeConsideringWeight(Singleton<PlayerProgressManager>.Instance.CurrentRaidId, GetMonstersInActiveQuests(true));
            if (type == Quest.QtType.GatherAmmo)
                targetType = (int)Singleton<Items>.Instance.GetRandomAmmo().GetAmmoType();
            if (type == Quest.QtType.UpgradeSpaceship && Singleton<Spaceship>.Instance.IsLastLevelReached)
                return GenerateQuest();

            return new Quest(type, progress, reward, targetType);
        }

        private List<Monster.MnType> GetMonstersInActiveQuests(bool includingOlderMonsters = false)
        {
            var monsters = new List<Monster.MnType>();
            foreach (var quest in ActualQuests)
            {
                if (quest.Type == Quest.QtType.KillMonster)
                    monsters.Add((Monster.MnType)quest.TargetType);
            }
            if (includingOlderMonsters)
            {
                var unlocked = Singleton<Monsters>.Instance.GetAllUnlocked();
                // Takes every unlocked monster except the last ten in the order GetAllUnlocked
                // returns them. With 14 unlocked the first 4 are added; with 10 or fewer, none
                // are.
                var olderMonsters = unlocked.Take(Math.Max(0, unlocked.Count() - 10)).ToList();
                monsters.AddRange(olderMonsters);
            }
            return monsters;
        }
    }
}
