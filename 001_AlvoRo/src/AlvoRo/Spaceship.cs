/*
 * Tracks the ship's level, its credit total and a timed exploration cycle. AddCredits can raise
 * the level when the total reaches the next threshold in LevelCosts. StartExploration sets a
 * finish time from LevelExploreTime. OnUpdate, which is hooked to GameManager.Updated, marks the
 * run as needing its reward once that time passes, and RewardTaken returns the ship to Normal.
 * Every change is stored in PlayerPrefs as a B64X-encrypted string. Load restores these values, so
 * ParseLine must have filled LevelCosts before Load runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;

namespace AlvoRo
{
  public class Spaceship : Singleton<Spaceship>, IConfigParser
  {
    /// <summary>
    /// Save and Load must use the same key; a value saved under another key won't decrypt back to
    /// its value.
    /// </summary>
    private const string EncriptionPassword = "ENCRYPTION_PASSWORD_PLACEHOLDER";

    public enum SpaceshipState
    {
      Normal,
      Exploring,
      NeedTakeReward,
      FinishedExploration,
    }

    /// <summary>
    /// Each event starts with an empty delegate, so it can be raised without a null check.
    /// </summary>
    public event Action OnNextLevelGained = delegate { };
    public event Action BeforeNextLevel = delegate { };
    public event Action OnExplorationStarted = delegate { };
    public event Action OnExplorationFinished = delegate { };
    public event Action OnExplorationNeedTakeReward = delegate { };

    public Spaceship()
    {
      InitTableKey("spaceship");

      GameManager.Updated += OnUpdate;
    }

    public void Clear()
    {
      
    }

    public string TableKey
    {
      get;
      set;
    }

    public int CurrentLevel
    {
      get;
      private set;
    }

    public int CurrentCredits
    {
      get;
      private set;
    }

    public bool IsLastLevelReached
    {
      get { return CurrentLevel >= MaxLevel; }
    }

    public int MaxLevel
    {
      get { return 6; }
    }

    /// <summary>
    /// LevelCosts is indexed directly by level, so index 0 is a slot that level lookups never
    /// reach. Reaching level 5 needs an entry at index 6, which means at least seven entries.
    /// </summary>
    public int NextLevelCredits
    {
      get { return LevelCosts[CurrentLevel + 1]; }
    }

    public int BaseCredits
    {
      get { return LevelCosts[CurrentLevel]; }
    }

    public List<int> LevelCosts
    {
      get;
      private set;
    }

    public List<int> LevelExploreTime
    {
      get;
      private set;
    }

    public DateTime StartExplorationTime
    {
      get;
      private set;
    }

    public DateTime FinishExplorationTime
    {
      get;
      private set;
    }

    public SpaceshipState State
    {
      get;
      private set;
    }

    public int OnExplorationEndCounts
    {
      get;
      private set;
    }

    public void InitTableKey(string key)
    {
      TableKey = key;
    }

    /// <summary>
    /// Credits are a running total compared against the cost of the next level; they are not spent.
    /// A call raises at most one level. For example, at level 1 with costs[2]=100 and costs[3]=300,
    /// going from 50 to 350 credits only reaches level 2. BeforeNextLevel fires while CurrentLevel
    /// still holds the old value.
    /// </summary>
    public void AddCredits(int credits)
    {
      CurrentCredits += credits;
      if (!IsLastLevelReached && CurrentCredits >= NextLevelCredits)
      {
        BeforeNextLevel();
        CurrentLevel++;
        OnNextLevelGained();

        Quests.Instance.RegisterEvent(Quest.QtType.UpgradeSpaceship, 1);
      }

      SaveLevelAndCredits();
    }

    /// <summary>
    /// The call is ignored unless the ship is in the Normal state. The finish time uses the local
    /// clock plus the explore seconds for the current level.
    /// </summary>
    public void StartExploration()
    {
      if (State != SpaceshipState.Normal)
      {
        return;
      }

      Quests.Instance.RegisterEvent(Quest.QtType.SendSpaceship, 1);
      
      StartExplorationTime = DateTime.Now;
      FinishExplorationTime = StartExplorationTime.AddSeconds(LevelExploreTime[CurrentLevel]);
      State = SpaceshipState.Exploring;

      OnExplorationStarted();

      SaveExploration();
      CloudSaver.Instance.Save();
    }

    /// <summary>
    /// OnExplorationEndCounts is set to 1 only by Load and otherwise stays 0. Because Math.Max
    /// clamps it at 0, a single call in NeedTakeReward always returns the ship to Normal.
    /// </summary>
    public void RewardTaken()
    {
      if (State != SpaceshipState.NeedTakeReward)
      {
        return;
      }

      OnExplorationEndCounts = Math.Max(0, OnExplorationEndCounts - 1);
      if (OnExplorationEndCounts == 0)
      {
        State = SpaceshipState.Normal;
        OnExplorationFinished();
      }

      SaveLevelAndCredits();
      SaveExploration();
    }

    /// <summary>
    /// Columns 0 to 6 are level costs and columns 7 to 13 are explore seconds, so a row needs at
    /// least 14 columns. Empty cells are skipped, which shifts later values to lower indices. Both
    /// lists are rebuilt on every call, so the last parsed row wins.
    /// </summary>
    public void ParseLine(string[] parsed, string currentHeader)
    {
      LevelCosts = new List<int>();
      LevelExploreTime = new List<int>();

      string data = string.Empty;

      int i;
      for (i = 0; i < 7; i++)
      {
        data = parsed[i];
        if (data.Equals(string.Empty))
        {
          continue;
        }

        LevelCosts.Add(System.Convert.ToInt32(data));
      }

      for (i = 7; i < 14; i++)
      {
        data = parsed[i];
        if (data.Equals(string.Empty))
        {
          continue;
        }

        LevelExploreTime.Add(System.Convert.ToInt32(data));
      }
    }

    /// <summary>
    /// Only the Exploring state is checked. After the finish time passes, the state becomes
    /// NeedTakeReward, so the event and the save happen once per exploration.
    /// </summary>
    void OnUpdate()
    {
      if (State == SpaceshipState.Exploring)
      {
        int compareResult = DateTime.Compare(DateTime.Now, FinishExplorationTime);
        if (compareResult >= 0)
        {
          State = SpaceshipState.NeedTakeReward;
          OnExplorationNeedTakeReward();
          SaveExploration();

          return;
        }
      }
    }

    void SaveLevelAndCredits()
    {
      PlayerPrefs.SetString("Spaceship.data1", B64X.Encrypt(CurrentLevel.ToString(), EncriptionPassword));
      PlayerPrefs.SetString("Spaceship.data2", B64X.Encrypt(CurrentCredits.ToString(), EncriptionPassword));
    }
    void SaveExploration()
    {
      // Stored as "State start finish", separated by spaces, with the times in DateTime.ToBinary
      // form. Load splits the string in the same order.
      PlayerPrefs.SetString("Spaceship.data3", B64X.Encrypt(State + " " + StartExplorationTime.ToBinary() + " " + FinishExplorationTime.ToBinary(), EncriptionPassword));
    }

    /// <summary>
    /// Starts from level 1 with LevelCosts[1] credits, then overrides each value whose key exists
    /// and decrypts. A failure on data3 returns early, which skips the log and leaves the
    /// exploration fields as they were.
    /// </summary>
    public void Load()
    {
      string source = PlayerPrefs.GetString("Spaceship.data1", string.Empty);
      
      CurrentLevel = 1;
      CurrentCredits = LevelCosts[1];
      if (!string.IsNullOrEmpty(source))
      {
        string sourceEncrypted = source;
        try
        {
          source = B64X.Decrypt(sourceEncrypted, EncriptionPassword);
          CurrentLevel = Convert.ToInt32(source);
        }
        catch
        {
          CurrentLevel = 1;
        }
      }
      
      source = PlayerPrefs.GetString("Spaceship.data2", string.Empty);
      if (!string.IsNullOrEmpty(source))
      {
        string sourceEncrypted = source;
        try
        {
          source = B64X.Decrypt(sourceEncrypted, EncriptionPassword);
          CurrentCredits = Convert.ToInt32(source);
        }
        catch
        {
          CurrentCredits = LevelCosts[1];
        }
      }
      
      source = PlayerPrefs.GetString("Spaceship.data3", string.Empty);
      if (!string.IsNullOrEmpty(source))
      {
        string sourceEncrypted = source;
        try
        {
          source = B64X.Decrypt(sourceEncrypted, EncriptionPassword);
          string[] parsed = source.Split(' ');

          State = (SpaceshipState)Enum.Parse(typeof(SpaceshipState), parsed[0]);
          StartExplorationTime = DateTime.FromBinary(Convert.ToInt64(parsed[1]));
          FinishExplorationTime = DateTime.FromBinary(Convert.ToInt64(parsed[2]));
          // Set to 1 so that the next RewardTaken call clears the restored exploration.
          OnExplorationEndCounts = 1;
        }
        catch
        {
          return;
        }
      }
      Debug.Log("Loaded Spaceship " + CurrentLevel);
    }
  }
}
