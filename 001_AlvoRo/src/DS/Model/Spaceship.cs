/*
 * Holds the ship's level, cumulative credits and a one-hour timed exploration as a singleton, and
 * stores them encrypted in PlayerPrefs. The constructor fills the level cost table, restores saved
 * values and subscribes to the game's update tick, which polls the exploration timer. Exploration
 * moves from Normal to Exploring through StartExploration, to NeedTakeReward on the first tick at
 * or after the finish time, and back to Normal through FinishExploration. Each of these changes
 * and each level-up raises its event and saves at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DS.Utils;

namespace DS.Model
{
    public class Spaceship : Singleton<Spaceship>
    {
        private const string EncriptionPassword = "ENCRYPTION_PASSWORD_PLACEHOLDER";

        public enum SpaceshipState
        {
            Normal,
            Exploring,
            NeedTakeReward,
            FinishedExploration
        }

        #region Events

        /// <summary>
        /// The empty handlers let these events be raised with no subscribers and no null check.
        /// </summary>
        public event Action OnNextLevelGained = () => {};
        public event Action OnExplorationStarted = () => {};
        public event Action OnExplorationFinished = () => {};
        public event Action OnExplorationNeedTakeReward = () => {};

        #endregion

        public Spaceship()
        {
            Init();
            Load();

            // Subscribing after Load means the first tick sees the restored state. An exploration
            // whose saved finish time has already passed switches to NeedTakeReward on that tick.
            Game.Updated += OnUpdate;
        }

        #region Public Accessors
        // levels
        public int CurrentLevel { get; private set; }
        public int CurrentCredits { get; private set; }
        /// <summary>
        /// With seven costs the last level is index 6.
        /// </summary>
        public bool IsLastLevelReached { get { return CurrentLevel == (LevelCosts.Count - 1); } }
        /// <summary>
        /// Only valid below the last level, because index CurrentLevel + 1 would be past the end.
        /// AddCredits checks IsLastLevelReached first.
        /// </summary>
        public int NextLevelCredits { get { return LevelCosts[CurrentLevel + 1]; } }
        public int BaseCredits { get { return LevelCosts[CurrentLevel]; } }
        public List<int> LevelCosts { get; private set; }

        // exploring
        public DateTime StartExplorationTime { get; private set; }
        public DateTime FinishExplorationTime { get; private set; }
        public SpaceshipState State { get; private set; }
        #endregion

        #region Public Functions
        public void AddCredits(int credits)
        {
            CurrentCredits += credits;

            // This gives at most one level per call. At level 0, adding 1200 gives credits 1200 ≥
            // 250 and level 1, even though 1200 also reaches 1000. The next call, even with 0,
            // raises it to 2. Credits are never deducted.
            if (!IsLastLevelReached && CurrentCredits >= NextLevelCredits)
            {
                CurrentLevel++;
                OnNextLevelGained();
            }

            SaveLevelAndCredits();
        }

        public void StartExploration()
        {
            // A second start while exploring or awaiting the reward is ignored.
            if (State != SpaceshipState.Normal) return;

            StartExplorationTime = DateTime.Now;
            // 3600 seconds is one hour, measured on the local clock.
            FinishExplorationTime = StartExplorationTime.AddSeconds(3600);
            State = SpaceshipState.Exploring;

            OnExplorationStarted();

            SaveExploration();
        }

        public void FinishExploration()
        {
            // This only works once the timer has moved the state to NeedTakeReward, so it cannot
            // cut an exploration short.
            if (State != SpaceshipState.NeedTakeReward) return;

            State = SpaceshipState.Normal;

            OnExplorationFinished();
            // Level, credits and the Normal state are all written, so a reload does not restore
            // the pending reward.
            SaveLevelAndCredits();
            SaveExploration();
        }
        #endregion

        #region Private Functions
        private void Init()
        {
            LevelCosts = new List<int>();
            LevelCosts.Add(0);
            LevelCosts.Add(250);
            LevelCosts.Add(1000);
            LevelCosts.Add(2500);
            LevelCosts.Add(5000);
            LevelCosts.Add(10000);
            LevelCosts.Add(25000);
        }

        private void OnUpdate()
        {
            if (State == SpaceshipState.Exploring)
            {
                int comparing = DateTime.Compare(DateTime.Now, FinishExplorationTime);
                // A result of zero or more means the current time is at or past the finish time.
                if (comparing >= 0)
                {
                    State = SpaceshipState.NeedTakeReward;
                    OnExplorationNeedTakeReward();

                    // This save lets a reload resume in NeedTakeReward instead of Exploring.
                    SaveExploration();
                }
            }
        }

        #region Save&Load
        private void SaveLevelAndCredits()
        {
            // Level and credits are saved as encrypted decimal strings under separate keys.
            PlayerPrefs.SetString("Spaceship.data1", AES.Encrypt(CurrentLevel.ToString(), EncriptionPassword));
            PlayerPrefs.SetString("Spaceship.data2", AES.Encrypt(CurrentCredits.ToString(), EncriptionPassword));
        }

        private void SaveExploration()
        {
            // Stored as "State start finish". Enum names contain no spaces, so splitting on ' ' in
            // Load gives exactly three parts. ToBinary keeps the DateTime kind.
            PlayerPrefs.SetString("Spaceship.data3", AES.Encrypt(State + " "
                + StartExplorationTime.ToBinary() + " "
                + FinishExplorationTime.ToBinary(), EncriptionPassword));
        }

        private void Load()
        {
            // Each missing key leaves its default: level 0, credits 0, state Normal and default
            // times.
            string data1 = PlayerPrefs.GetString("Spaceship.data1", string.Empty);
            if (!string.IsNullOrEmpty(data1))
            {
                data1 = AES.Decrypt(data1, EncriptionPassword);
                CurrentLevel = Convert.ToInt32(data1);
            }

            string data2 = PlayerPrefs.GetString("Spaceship.data2", string.Empty);
            if (!string.IsNullOrEmpty(data2))
            {
                data2 = AES.Decrypt(data2, EncriptionPassword);
                CurrentCredits = Convert.ToInt32(data2);
            }


            string data3 = PlayerPrefs.GetString("Spaceship.data3", string.Empty);
            if (!string.IsNullOrEmpty(data3))
            {
                data3 = AES.Decrypt(data3, EncriptionPassword);
                string[] stateAndTime = data3.Split(' ');

                // Enum.Parse throws if the stored name is not a SpaceshipState member.
                State = (SpaceshipState)Enum.Parse(typeof(SpaceshipState), stateAndTime[0]);
                StartExplorationTime = DateTime.FromBinary(Convert.ToInt64(stateAndTime[1]));
                FinishExplorationTime = DateTime.FromBinary(Convert.ToInt64(stateAndTime[2]));
            }
        }
        #endregion
        #endregion
    }
}
