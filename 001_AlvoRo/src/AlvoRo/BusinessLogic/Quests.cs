/*
 * Keeps up to MaxActiveQuests active quests, generated from weighted config rows and stored one
 * per PlayerPrefs slot. ParseLine must fill questInfo before Load, because Load generates a quest
 * for each empty slot. The Register methods advance matching incomplete quests; on completion they
 * bump stats, notify achievements, raise OnQuestCompleted and rewrite every slot.
 * GainRewardForQuest pays a completed quest and swaps a freshly generated one into its slot.
 */
using System.Collections.Generic;

using UnityEngine;

namespace AlvoRo.BusinessLogic
{
    public class Quests : Singleton<Quests>, IConfigParser
    {
        public string TableKey { get; set; }
        /// <summary>
        /// Starting with an empty delegate means Invoke works with no subscribers.
        /// </summary>
        public event System.Action<Quest> OnQuestCompleted = delegate { };
        public const int MaxActiveQuests = 3;

        /// <summary>
        /// Item i is stored under "Quests.data" + (i + 1), so list order must stay aligned with the
        /// slots.
        /// </summary>
        public List<Quest> ActualQuests { get; private set; }

        private Dictionary<Quest.QtType, QuestInfo> questInfo;

        public Quests()
        {
            InitTableKey("quests");
            ActualQuests = new List<Quest>();
            questInfo = new Dictionary<Quest.QtType, QuestInfo>();
        }

        public void InitTableKey(string key)
        {
            TableKey = key;
        }

        /// <summary>
        /// Only incomplete GatherAmmo quests whose TargetType equals the ammo enum value advance.
        /// </summary>
        public void RegisterGatherAmmo(int ammoCount, IngameItem.AmmoType ammoType)
        {
            foreach (Quest quest in ActualQuests)
            {
                if (quest.Type != Quest.QtType.GatherAmmo || quest.IsCompleted)
                    continue;
		if ((int)ammoType != quest.TargetType)
			continue;

		quest.IncreaseProgress(ammoCount);

		if (quest.IsCompleted)
		{
			Singleton<StatManager>.Instance.TotalQuests++;
			Singleton<AchievManager>.Instance.RegisterQuestComplete();
			OnQuestCompleted.Invoke(quest);
		}

		Save();
	}
}

/// <summary>
/// True if any incomplete KillMonster quest targets this type.
/// </summary>
public bool IsQuestMonster(Monster.MnType monsterType)
{
    foreach (Quest quest in ActualQuests)
    {
	if (quest.Type != Quest.QtType.KillMonster)
	    continue;

	if (quest.TargetType != (int)monsterType)
	    continue;

	if (quest.IsCompleted)
	    continue;

	return true;
    }

    return false;
}

public void RegisterMonsterKill(Monster.MnType monsterType)
{
    foreach (Quest quest in ActualQuests)
    {
	if (quest.Type != Quest.QtType.KillMonster)
	    continue;
	if (quest.IsCompleted)
	    continue;
	if (quest.TargetType != (int)monsterType)
	    continue;

	quest.IncreaseProgress(1);

	if (quest.IsCompleted)
	{
	    Singleton<StatManager>.Instance.TotalQuests++;
	    Singleton<AchievManager>.Instance.RegisterQuestComplete();
	    OnQuestCompleted.Invoke(quest);
	}

	Save();
    }
}

/// <summary>
/// Matches on quest type alone, ignoring TargetType.
/// </summary>
public void RegisterEvent(Quest.QtType questType, int value = 1)
{
    foreach (Quest quest in ActualQuests)
    {
	if (quest.Type != questType || quest.IsCompleted)
	    continue;

	quest.IncreaseProgress(value);

	if (quest.IsCompleted)
	{
	    Singleton<StatManager>.Instance.TotalQuests++;
	    Singleton<AchievManager>.Instance.RegisterQuestComplete();
	    OnQuestCompleted.Invoke(quest);
	}

	Save();
    }
}

/// <summary>
/// Quests that are not completed are ignored.
/// </summary>
public void GainRewardForQuest(Quest quest)
{
    if (quest.IsCompleted)
    {
	// -1 marks a gold-box reward instead of credits.
	if (quest.Reward == -1)
	{
	    Singleton<GlobalInventory>.Instance.GoldBoxes++;
	    AlvoRo.Client.SoundManager.Instance.GoldcardTouched();
	}
	else
	{
	    Singleton<Credits>.Instance.Value += quest.Reward;
	}
	// The old quest is still in the list while GenerateQuest runs, so its type is excluded from
	// the draw (KillMonster aside) and its monster is avoided.
	ActualQuests[ActualQuests.IndexOf(quest)] = GenerateQuest();
	Save();
    }
}

private void Save()
{
    for (int i = 0; i < ActualQuests.Count; i++)
	Save(i + 1);
}

/// <summary>
/// questId is 1-based, matching the slot key suffix.
/// </summary>
private void Save(int questId)
{
    Quest quest = ActualQuests[questId - 1];
    PlayerPrefs.SetString("Quests.data" + questId, quest.ToString(" "));
}

public void Load()
{
    for (int i = 1; i <= MaxActiveQuests; i++)
	Load(i);
}

/// <summary>
/// Load calls this for slots 1 to 3 in order, so appending keeps list index and slot aligned. A
/// missing slot gets a new quest that is saved at once.
/// </summary>
private void Load(int questId)
{
    string saveStr = PlayerPrefs.GetString("Quests.data" + questId, string.Empty);

    if (string.IsNullOrEmpty(saveStr))
    {
	ActualQuests.Add(GenerateQuest());
	Save(questId);
	return;
    }

    ActualQuests.Add(new Quest(saveStr.Split(' ')));
}

public void ParseLine(string[] parsed, string currentHeader)
{
    var type = (Quest.QtType)System.Enum.Parse(typeof(Quest.QtType), parsed[0]);
    var dropChance = System.Convert.ToInt32(parsed[1]);
    var minProgress = System.Convert.ToInt32(parsed[2]);
    var maxProgress = System.Convert.ToInt32(parsed[3]);
    var rewardPerProgress = System.Convert.ToInt32(parsed[4]);
    var chanceToGainGoldbox = System.Convert.ToInt32(parsed[5]);

    questInfo.Add(type, new QuestInfo(dropChance, minProgress, maxProgress, rewardPerProgress, chanceToGainGoldbox));
}

/// <summary>
/// Each configured type is weighted by its DropChance; types already active are skipped, except
/// KillMonster, which may repeat with other targets, and UpgradeSpaceship is skipped once the ship
/// is at its last level.
/// </summary>
private Quest GenerateQuest()
{
    var generatingList = new List<Pair<float, Quest.QtType>>();
    foreach (KeyValuePair<Quest.QtType, QuestInfo> keyVal in questInfo)
    {
	bool alreadyIsInList = false;
	foreach (Quest q in ActualQuests)
	{
	    if (q.Type == keyVal.Key && keyVal.Key != Quest.QtType.KillMonster)
	    {
		alreadyIsInList = true;
		break;
	    }
	}

	if (alreadyIsInList)
	    continue;

	if (keyVal.Key == Quest.QtType.UpgradeSpaceship && Singleton<Spaceship>.Instance.IsLastLevelReached)
	    continue;

	generatingList.Add(new Pair<float, Quest.QtType>(keyVal.Value.DropChance, keyVal.Key));
    }

    Quest.QtType questType = DropManager<Quest.QtType>.GenerateDrop(generatingList);

    var info = questInfo[questType];
    int target = 0;
    // The +1 makes MaxProgress reachable: min 2 and max 5 give 2..5.
    int progress = Random.Range(info.MinProgress, info.MaxProgress + 1);
    // The roll is 0..99; a roll above GoldboxRewardChance pays progress times RewardPerProgressPt,
    // otherwise the reward is -1. With a chance of 20, rolls 0..20 (21 of 100) give a gold box.
    int reward = Random.Range(0, 100) > info.GoldboxRewardChance ? progress * info.RewardPerProgressPt : -1;

    // This runs after the reward is computed, so the x100 scaling does not raise the credit
    // reward.
    if (questType == Quest.QtType.GatherCredits)
	progress *= 100;
    if (questType == Quest.QtType.KillMonster)
	target = (int)Singleton<Monsters>.Instance.GetRandomUnlockedMonsterWithout(GetMonstersInActiveQuests());
    if (questType == Quest.QtType.GatherAmmo)
	target = (int)Singleton<Items>.Instance.GetRandomAmmo().GetAmmoType();
    return new Quest(questType, progress, reward, target);
}

/// <summary>
/// Completed KillMonster quests are included too, so their targets are also excluded.
/// </summary>
private List<Monster.MnType> GetMonstersInActiveQuests()
{
    List<Monster.MnType> monsters = new List<Monster.MnType>();
    foreach (Quest quest in ActualQuests)
    {
	if (quest.Type == Quest.QtType.KillMonster)
	    monsters.Add((Monster.MnType)quest.TargetType);
    }

    return monsters;
}
}
}
