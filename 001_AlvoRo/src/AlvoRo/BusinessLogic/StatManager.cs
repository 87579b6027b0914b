/*
 * Keeps four lifetime counters: kills, quests, explored rooms and opened cases. They are read from
 * PlayerPrefs once, at construction, with 0 as the default. Each setter writes the new value
 * straight back under its own key, so an increment such as TotalKills++ is persisted immediately.
 * No range checks are applied to the values.
 */
using AlvoRo.Client;


namespace AlvoRo.BusinessLogic
{
	public class StatManager : Singleton<StatManager>
	{
		private int totalKills;
		private int totalQuests;
		private int totalRoomsExplored;
		private int totalCasesOpened;
		
		public StatManager ()
		{
            // These keys must match the ones the setters below write, or counts will reset on the
            // next launch.
            this.totalKills = UnityEngine.PlayerPrefs.GetInt("StatManager.TotalKills", 0);
            this.totalQuests = UnityEngine.PlayerPrefs.GetInt("StatManager.TotalQuests", 0);
            this.totalRoomsExplored = UnityEngine.PlayerPrefs.GetInt("StatManager.TotalRoomsExplored", 0);
            this.totalCasesOpened = UnityEngine.PlayerPrefs.GetInt("StatManager.TotalCasesOpened", 0);
		}
		
		public int TotalKills
		{
			get
			{ 
				return totalKills; 
			}
			set
			{
				totalKills = value;
				UnityEngine.PlayerPrefs.SetInt("StatManager.TotalKills", totalKills);
			}
		}

		public int TotalQuests
		{
			get
			{ 
				return totalQuests; 
			}
			set
			{
				totalQuests = value;
				UnityEngine.PlayerPrefs.SetInt("StatManager.TotalQuests", totalQuests);
			}
		}

		public int TotalRoomsExplored
		{
			get
			{ 
				return totalRoomsExplored; 
			}
			set
			{
				totalRoomsExplored = value;
				UnityEngine.PlayerPrefs.SetInt("StatManager.TotalRoomsExplored", totalRoomsExplored);
			}
		}

		public int TotalCasesOpened
		{
			get
			{ 
				return totalCasesOpened; 
			}
			set
			{
				totalCasesOpened = value;
				UnityEngine.PlayerPrefs.SetInt("StatManager.TotalCasesOpened", totalCasesOpened);
			}
		}
	}
}
