/*
 * Read-only settings for quest generation: drop chance, progress range, reward per progress point
 * and goldbox reward chance, all set once in the constructor.
 */
namespace AlvoRo
{
	public class QuestInfo
	{
        public QuestInfo(int dropChance, int minProgress, int maxProgress, int reward, int goldboxChance)
        {
            DropChance = dropChance;
            MinProgress = minProgress;
            MaxProgress = maxProgress;
            // The reward argument is stored as a per-point amount.
            RewardPerProgressPt = reward;         
            GoldboxRewardChance = goldboxChance;
        }

        public int DropChance { get; private set; }
        public int MinProgress { get; private set; }
        public int MaxProgress { get; private set; }
        public int RewardPerProgressPt { get; private set; }
        public int GoldboxRewardChance { get; private set; }
	}
}
