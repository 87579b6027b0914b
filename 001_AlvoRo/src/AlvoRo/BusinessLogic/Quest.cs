using System;

namespace AlvoRo.BusinessLogic
{
	/// <summary>
	///	Wrapper class for DailyQuest table line 
	/// </summary>
	public class QuestInfo
	{
		public QuestInfo(int dropChance, int minProgress, int maxProgress, int reward, int goldboxChance)
		{
			DropChance = dropChance;
			MinProgress = minProgress;
			MaxProgress = maxProgress;
			RewardPerProgressPt = reward;
			GoldboxRewardChance = goldboxChance;
		}

		public int DropChance { get; private set; }
		public int MinProgress { get; private set; }
		public int MaxProgress { get; private set; }
		public int RewardPerProgressPt { get; private set; }
		public int GoldboxRewardChance { get; private set; }
	}
	
	/// <summary>
	///	Quest is prepared for player in the beginning of the day. It can be unlocked after some play time.
	/// </summary>
	public class Quest
	{
		// quest types, which can be defined by it's ID
		public enum QtType
		{
			KillMonster,
			PassSector,
			SearchCorpse,
			DestroyBox,
			UpgradeMercenarie,
			SendSpaceship,
			UseSpecialPerk,
			GatherCredits,
			SellWeapons,
			GatherAmmo,
			UpgradeSpaceship
		}
		
		/// <summary>
		/// This contructor created new quest for the user
		/// </summary>
		public Quest(QtType type, int maxProgress, int reward, int targetType = 0)
		{
			Type = type;
			CurrentProgress = 0;
			MaxProgress = maxProgress;
			Reward = reward;
			TargetType = targetType;
		}
		
		/// <summary>
		/// Parses quest string taked from daily quests file
		/// </summary>	
		public Quest(string[] parsed)
		{
			Type = (QtType)Enum.Parse(typeof(QtType), parsed[0]);
			CurrentProgress = Convert.ToInt32(parsed[1]);
			MaxProgress = Convert.ToInt32(parsed[2]);
			Reward = Convert.ToInt32(parsed[3]);
			TargetType = Convert.ToInt32(parsed[4]);
		}

		/// <summary>
		/// This property returns quest type.
		/// </summary>
		public QtType Type { get; private set; }
		
		/// <summary>
		/// This property returns current quest progress.
		/// </summary>
		public int CurrentProgress { get; private set; }
		
		/// <summary>
		/// This property returns max quest progress.
		/// </summary>
		public int MaxProgress { get; private set; }
		
		/// <summary>
		/// This property returns target type (for example if quest type is SearchCorpse, than target is type of corpse).
		/// </summary>
		public int TargetType { get; private set; }
		
		/// <summary>
		/// This property returns reward for completing the quest.
		/// </summary>
		public int Reward { get; private set; }
		
		/// <summary>
		/// "true" if quest is completed, false otherwise.
		/// </summary>
		public bool IsCompleted 
		{ get { return CurrentProgress >= MaxProgress; } }
		
		public string ToString(string separator)
		{
			return ((int)Type) + separator + CurrentProgress
			+ separator + MaxProgress + separator + Reward + separator + TargetType;
		}
		
		/// <summary>
		/// Progress is capped at MaxProgress, so completed quests stay exactly at the maximum. A
		/// negative value is not guarded.
		/// </summary>
		public void IncreaseProgress(int value = 1)
		{
			CurrentProgress += value;
			// avoid excess values
			if (CurrentProgress > MaxProgress)
			{
				CurrentProgress = MaxProgress;
			}
		}
	}
}
