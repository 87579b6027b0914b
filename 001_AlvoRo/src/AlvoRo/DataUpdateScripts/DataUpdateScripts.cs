/*
 * One-off migrations of saved PlayerPrefs data, each tagged with a DataVersion from 1 to 4 and a
 * Priority through IDataUpdateScript. The second clears stored notification keys, and the third
 * turns the old on/off sound flags into float volumes. The fourth reads the achievement progress
 * string, recomputes each unfinished achievement from current game stats, and writes the string
 * back in the same format. The classes share no state. Each reads and writes PlayerPrefs and, in
 * the fourth, game singletons directly.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace AlvoRo.DataUpdateScripts
{
  public class _1IosPremiumTransfer : IDataUpdateScript
  {
    public int DataVersion
    {
      get { return 1; }
    }

    public int Priority
    {
      get { return 0; }
    }

    public void Run()
    {
    }
  }

  public class _2AndroidCancelOldNotifs : IDataUpdateScript
  {
    public int DataVersion
    {
      get { return 2; }
    }

    public int Priority
    {
      get { return 0; }
    }

    public void Run()
    {
      // The stored counter defaults to 1, so a missing key gives lastDisplayed 0 and
      // firstDisplayed -5. For a stored 10 the loop walks ids 4 through 9. For a stored 3 it
      // starts at -3 and stops at once, because any id below 1 ends the loop.
      int lastDisplayed = PlayerPrefs.GetInt("NotificationManager.lastNotificationId", 1) - 1;
      int firstDisplayed = lastDisplayed - 5;

      for (int i = firstDisplayed; i <= lastDisplayed; ++i)
      {
        if (i < 1)
          break;

      }

      // The counter and every reminder key are deleted unconditionally, so a later read of any of
      // them falls back to its default.
      PlayerPrefs.DeleteKey("NotificationManager.lastNotificationId");

      PlayerPrefs.DeleteKey("NotificationManager.LaunchReminder1Day");
      PlayerPrefs.DeleteKey("NotificationManager.LaunchReminder3Day");
      PlayerPrefs.DeleteKey("NotificationManager.LaunchReminder7Day");
      PlayerPrefs.DeleteKey("NotificationManager.LaunchReminder14Day");
      PlayerPrefs.DeleteKey("NotificationManager.ExplorationEnded");
      PlayerPrefs.DeleteKey("NotificationManager.EnergyRestored");
    }
  }
    
    public class _3SoundSettingsTransfer : IDataUpdateScript
    {
        public int DataVersion
        {
            get { return 3; }
        }

        public int Priority
        {
            get { return 0; }
        }

        public void Run()
        {
            // The old flag defaulted to 1 (on), so a missing key becomes full volume 1f. Any
            // stored value other than 1 becomes 0f. The old int keys are left in place.
            float isMusic = (PlayerPrefs.GetInt("SoundManager.isMusic", 1) == 1) ? 1f : 0f;
            PlayerPrefs.SetFloat("SoundManager.MusicVolume", isMusic);

            float isSound = (PlayerPrefs.GetInt("SoundManager.isSound", 1) == 1) ? 1f : 0f;
            PlayerPrefs.SetFloat("SoundManager.SoundVolume", isSound);
        }
    }
  /**
    * Обновляет ачивки под новый способ подсчета прогресса
    */
  public class _4AchievementsFix : IDataUpdateScript
  {
    /// <summary>
    /// Maps an achievement id to its progress in percent, where 100 or more counts as complete.
    /// </summary>
    private Dictionary<int, float> achievSavedProgress = new Dictionary<int, float>();

    public int DataVersion
    {
      get { return 4; }
    }

    public int Priority
    {
      get { return 1; }
    }

    public void Run()
    {
      // The stored format is space-separated "id_progress" pairs. An empty or missing string
      // leaves nothing to migrate, so the key is not rewritten.
      var data = PlayerPrefs.GetString("AchievManager.data1", string.Empty);
      if (string.IsNullOrEmpty(data))
        return;

      // "3_50 7_100" parses to {3: 50, 7: 100}. A repeated id makes Add throw, and a token without
      // '_' fails at kv[1].
      var achievKVs = data.Split(new[]{' '});
      foreach (var t in achievKVs)
      {
        var kv = t.Split(new[]{'_'});
        achievSavedProgress.Add(Convert.ToInt32(kv[0]), Convert.ToSingle(kv[1]));
      }

      FixAchievs();

      // Serializes back in the parsed format, with a space only between entries: {3: 50, 7: 100}
      // gives "3_50 7_100".
      var achievStrForSave = String.Empty;
      foreach (var kv in achievSavedProgress)
        achievStrForSave += (string.IsNullOrEmpty(achievStrForSave) ? string.Empty : " ") + kv.Key + "_" + kv.Value;

      PlayerPrefs.SetString("AchievManager.data1", achievStrForSave);
    }

    private void FixAchievs()
    {
      // All counters are read once before the loop, so every achievement is scored against the
      // same snapshot.
      var statKills = Singleton<StatManager>.Instance.TotalKills;
      // Квесты, попытки
      var statQuests = Singleton<StatManager>.Instance.TotalQuests;
      // Кредиты, чё уж там
      var goldCredits = Singleton<Credits>.Instance.Value;
      // Номер рейда
      var raidId = Singleton<PlayerProgressManager>.Instance.CurrentRaidId - 1;
      // Количество палок
      var totalWeaponCount = 0;
      // Sums the counts of every weapon in the inventory, not the number of distinct weapon types.
      foreach (var kv in Singleton<GlobalInventory>.Instance.GetWeapons())
        totalWeaponCount += kv.Value;
      // Прокачка перков, чё уж там
      var totalLevelUp = 0;
      foreach (var mercenarie in Singleton<Mercenaries>.Instance.GetAll())
      {
        foreach (var kv in mercenarie.PerkLevels)
          totalLevelUp += kv.Value;
      }

      // Every enum value must already have an entry parsed from the saved string, otherwise the
      // indexer below throws KeyNotFoundException.
      foreach (var achiev in (AchievManager.Achiev[])Enum.GetValues(typeof(AchievManager.Achiev)))
      {
        var savedValue = achievSavedProgress[(int) achiev];
        // Completed achievements are left untouched.
        if (savedValue >= 100)
          continue;

        // An achievement without a case keeps newValue 0, so it changes only if its saved value
        // was negative.
        var newValue = 0f;
        switch (achiev)
        {
          case AchievManager.Achiev.FirstBlood:
            newValue = statKills > 0 ? 100 : 0;
            break;
          case AchievManager.Achiev.RealFighter:
            // Each multiplier scales a raw count so that the target count reaches 100. RealFighter
            // needs 25 kills (25 × 4), Butcher needs 1000 (1000 × 0.1), and HumanityChampion needs
            // 20000 (20000 × 0.005).
            newValue = statKills*4;
            break;
          case AchievManager.Achiev.Butcher:
            newValue = statKills*0.1f;
            break;
          case AchievManager.Achiev.MasterOfKills:
            newValue = statKills*0.04f;
            break;
          case AchievManager.Achiev.DemonCrusher:
            newValue = statKills*0.02f;
            break;
          case AchievManager.Achiev.Undefeated:
            newValue = statKills*0.01f;
            break;
          case AchievManager.Achiev.HumanityChampion:
            newValue = statKills*0.005f;
            break;
          case AchievManager.Achiev.FirstQuest:
            newValue = statQuests > 0 ? 100 : 0;
            break;
          case AchievManager.Achiev.PathToSuccess:
            newValue = statQuests*1;
            break;
          case AchievManager.Achiev.ToTheRest:
            // 5000 credits × 0.02 = 100, and 50000 credits × 0.002 = 100.
            newValue = goldCredits*0.02f;
            break;
          case AchievManager.Achiev.SeriousMan:
            newValue = goldCredits*0.002f;
            break;
          case AchievManager.Achiev.BaptismWithFire:
            // raidId is CurrentRaidId minus 1, so a player still on raid 1 scores 0 here and on
            // ForceMove.
            newValue = raidId > 0 ? 100 : 0;
            break;
          case AchievManager.Achiev.ForceMove:
            newValue = raidId*2;
            break;
          case AchievManager.Achiev.Weaponary:
            newValue = totalWeaponCount*10;
            break;
          case AchievManager.Achiev.UpgradeMerc:
            newValue = totalLevelUp > 0 ? 100 : 0;
            break;
          case AchievManager.Achiev.ReadyToFight:
            newValue = totalLevelUp*5;
            break;
          case AchievManager.Achiev.GodOfWar:
            newValue = Singleton<Mercenaries>.Instance.IsExistLockedMercenarie() ? 0 : 100;
            break;
        }

        // Progress is clamped to 100 and can only rise. With a saved 40, a computed 150 stores
        // 100, while a computed 30 keeps 40.
        newValue = Mathf.Min(newValue, 100);
        if (newValue > savedValue)
          achievSavedProgress[(int) achiev] = newValue;
      }
    }
  }
}
