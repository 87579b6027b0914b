/*
 * Tracks the spaceship's level, credits and one timed exploration, and keeps them across sessions
 * in PlayerPrefs encrypted with B64X. AddCredits can raise the level by one per call once the next
 * LevelCosts entry is reached. An exploration moves State from Normal to Exploring in
 * StartExploration. It becomes NeedTakeReward when OnUpdate (subscribed to GameManager.Updated) or
 * Load finds the finish time has passed, and returns to Normal in FinishExploration. LevelCosts
 * and LevelExploreTime come from the single "spaceship" table row, so they are null until
 * ParseLine runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AlvoRo.Client;

namespace AlvoRo.BusinessLogic
{
	public class Spaceship : Singleton<Spaceship>, IConfigParser
	{
		private const string EncriptionPassword = "ENCRYPTION_PASSWORD_PLACEHOLDER";
		
		public enum SpaceshipState
		{
			Normal,
			Exploring,
			NeedTakeReward,
			FinishedExploration
		}
		
		/// <summary>
		/// Each event starts with an empty handler, so raising it needs no null check.
		/// </summary>
		public event Action OnNextLevelGained = ()=>{};
		public event Action OnExplorationStarted = ()=>{};
		public event Action OnExplorationFinished = ()=>{};
		public event Action OnExplorationNeedTakeReward = ()=>{};
		
		public Spaceship()
		{
			Load();
			this.InitTableKey("spaceship");
			GameManager.Updated += OnUpdate;
		}
		
		#region IConfigParser implementation

		public string TableKey { get; set; }
		public int CurrentLevel { get; private set; }
		public int CurrentCredits { get; private set; }
		/// <summary>
		/// Levels run from 0 to 6, matching the seven entries per list that ParseLine reads.
		/// </summary>
		public bool IsLastLevelReached { get { return CurrentLevel == 6; } }
		public int MaxLevel { get { return 6; } }
		/// <summary>
		/// Valid only below level 6, since CurrentLevel + 1 would pass the last index. AddCredits
		/// checks IsLastLevelReached before reading it.
		/// </summary>
		public int NextLevelCredits { get { return LevelCosts[CurrentLevel + 1]; } }
		public int BaseCredits { get { return LevelCosts[CurrentLevel]; } }

		public List<int> LevelCosts { get; private set; }
		public List<int> LevelExploreTime { get; private set; }

		public DateTime StartExplorationTime { get; private set; }
		public DateTime FinishExplorationTime { get; private set; }
		public SpaceshipState State { get; private set; }



		public void InitTableKey(string key)
		{
			TableKey = key;
		}

		/// <summary>
		/// Credits accumulate and are never deducted. Example: at level 2 with LevelCosts[3] = 500
		/// and 450 credits, adding 100 gives 550 ≥ 500, so the level becomes 3. The level rises by
		/// only one per call, even if the credits cover several levels.
		/// </summary>
		public void AddCredits(int credits)
		{
			CurrentCredits += credits;

			if(!IsLastLevelReached && CurrentCredits >= NextLevelCredits)
			{
				CurrentLevel += 1;
				Quests.Instance.RegisterEvent(Quest.QtType.UpgradeSpaceship, 1);
				OnNextLevelGained();
			}
			
			SaveLevelAndCredits();
		}

		/// <summary>
		/// Ignored unless State is Normal. The duration is LevelExploreTime[CurrentLevel] in
		/// seconds, so the table must already be parsed.
		/// </summary>
		public void StartExploration()
		{
			if(State != SpaceshipState.Normal)
				return;

			Quests.Instance.RegisterEvent(Quest.QtType.SendSpaceship, 1);

			StartExplorationTime = DateTime.Now;
			FinishExplorationTime = StartExplorationTime.AddSeconds(LevelExploreTime[CurrentLevel]);
			State = SpaceshipState.Exploring;
			OnExplorationStarted();
			SaveExploration();

			NotificationManager.Instance.ScheduleExplorationFinished();
		}

		/// <summary>
		/// Only a reward-ready exploration can be closed. This resets State to Normal so
		/// StartExploration works again.
		/// </summary>
		public void FinishExploration()
		{
			if(State != SpaceshipState.NeedTakeReward)
				return;

			State = SpaceshipState.Normal;
			OnExplorationFinished();
			SaveLevelAndCredits();
			SaveExploration();
		}

		/// <summary>
		/// Expects one row of at least 14 fields: fields 0–6 are the costs for levels 0–6, and
		/// fields 7–13 are the exploration seconds for those levels. Each call replaces both lists.
		/// </summary>
		public void ParseLine(string[] parsed, string currentHeader)
		{
            this.LevelCosts = new List<int>();
            this.LevelExploreTime = new List<int>();
            
            for (int i = 0; i < 7; ++i)
            {
                this.LevelCosts.Add (Convert.ToInt32 (parsed[i]));
            }
            
            for (int j = 7; j < 14; ++j)
            {
                this.LevelExploreTime.Add (Convert.ToInt32 (parsed[j]));
            }
		}
		#endregion

		/// <summary>
		/// Polled on every GameManager update. The switch to NeedTakeReward is saved at once, so a
		/// restart does not return to Exploring.
		/// </summary>
		private void OnUpdate()
		{
			if(State != SpaceshipState.Exploring)
				return;
			
			if(DateTime.Compare(DateTime.Now, FinishExplorationTime) >= 0)
			{
				State = SpaceshipState.NeedTakeReward;
				OnExplorationNeedTakeReward();
				SaveExploration();
			}
		}
		
		private void SaveLevelAndCredits()
		{
			PlayerPrefs.SetString("Spaceship.data1", B64X.Encrypt(CurrentLevel.ToString(), EncriptionPassword));
			PlayerPrefs.SetString("Spaceship.data2", B64X.Encrypt(CurrentCredits.ToString(), EncriptionPassword));
		}
		
		private void SaveExploration()
		{
			// Writes the state name and both times as ToBinary ticks, separated by spaces, in the
			// layout Load splits back.
			PlayerPrefs.SetString("Spaceship.data3", B64X.Encrypt(string.Format("{0} {1} {2}", State, StartExplorationTime.ToBinary(), FinishExplorationTime.ToBinary()), EncriptionPassword));
		}
		
		/// <summary>
		/// Runs from the constructor, before the table is parsed. An undecryptable level or credit
		/// value resets that value to 0. A failed exploration parse returns early and keeps
		/// whatever fields were already assigned.
		/// </summary>
		private void Load()
		{
            string level = PlayerPrefs.GetString("Spaceship.data1", string.Empty);
            if (!string.IsNullOrEmpty(level))
			{
            	try
				{
					level = B64X.Decrypt(level, EncriptionPassword);
                	CurrentLevel = Convert.ToInt32(level);
				}
				catch
				{
					CurrentLevel = 0;
				}
			}
			
			string credits = PlayerPrefs.GetString("Spaceship.data2", string.Empty);
            if (!string.IsNullOrEmpty(credits))
			{
				try
				{
					credits = B64X.Decrypt(credits, EncriptionPassword);
					CurrentCredits = Convert.ToInt32(credits);
				}
				catch
				{
					CurrentCredits = 0;
				}
			}
			
			string explorationTimes = PlayerPrefs.GetString("Spaceship.data3", string.Empty);
            if (!string.IsNullOrEmpty(explorationTimes))
            {
				try
				{
					explorationTimes = B64X.Decrypt(explorationTimes, EncriptionPassword);
	            	var parsed = explorationTimes.Split(' ');
	            	State = (SpaceshipState)Enum.Parse(typeof(SpaceshipState), parsed[0]);
	                StartExplorationTime = DateTime.FromBinary(Convert.ToInt64(parsed[1]));
	                FinishExplorationTime = DateTime.FromBinary(Convert.ToInt64(parsed[2]));
				}
				catch
				{
					return;
				}
                if(State == SpaceshipState.Exploring)
				{
					// A start time later than now is pulled back to now.
					if(StartExplorationTime > DateTime.Now)
						StartExplorationTime = DateTime.Now;
					
					// Handles an exploration that ended while the game was closed. It is saved at
					// once, but no event is raised because listeners cannot have subscribed yet.
					if(DateTime.Compare(DateTime.Now, FinishExplorationTime) >= 0)
					{
						State = SpaceshipState.NeedTakeReward;
						SaveExploration();
					}
				}
            }
		}
	}
}
