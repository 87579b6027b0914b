/*
 * Tracks one quest's type, progress, goal, reward and target, and converts it to and from a
 * delimited row. ToString(separator) writes the five fields in the same order that the
 * string-array constructor reads them back.
 */
using System;


namespace AlvoRo
{
	public class Quest
	{
		/// <summary>
		/// Members have implicit numbers, so reordering them changes the integers that
		/// ToString(separator) writes.
		/// </summary>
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

		public bool IsComplAnimAdded;

        public Quest(QtType type, int maxProgress, int reward, int targetType = 0)
        {
            Type = type;
            CurrentProgress = 0;
            MaxProgress = maxProgress;
            Reward = reward;
            TargetType = targetType;
        }

        public Quest(string[] parsed)
        {
            // Enum.Parse accepts either a member name or the number written by
            // ToString(separator).
            Type = (QtType)Enum.Parse(typeof(QtType), parsed[0]);
            CurrentProgress = System.Convert.ToInt32(parsed[1]);
            MaxProgress = System.Convert.ToInt32(parsed[2]);
            Reward = System.Convert.ToInt32(parsed[3]);
            TargetType = System.Convert.ToInt32(parsed[4]);
        }

		public QtType Type { get; private set; }
		public int CurrentProgress { get; private set; }
		public int MaxProgress { get; private set; }
		public int TargetType { get; private set; }
		public int Reward { get; private set; }
        public bool IsCompleted
        {
            get
            {
                return CurrentProgress >= MaxProgress;
            }
        }

        public void changeType(int newType)
        {
            // Changes only TargetType; Type stays the same.
            TargetType = newType;
        }


        public string ToString(string separator)
        {
            return (int) Type + separator + CurrentProgress + separator + MaxProgress + separator + Reward + separator + TargetType;
        }

        public void IncreaseProgress(int value = 1)
        {
            CurrentProgress += value;
            // Progress is capped at MaxProgress, so overshooting still counts as exactly complete.
            // A negative value lowers progress and can undo completion.
            if (CurrentProgress > MaxProgress)
                CurrentProgress = MaxProgress;
        }

        public override string ToString()
        {  			
			return "[Q:" + 		Type.ToString () + "]"; 
        }
    }

}
