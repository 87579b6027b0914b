/*
 * Keeps four lifetime counters in fields. The constructor loads each from PlayerPrefs with a
 * default of 0, and each setter writes the new value straight back. Getters read only the cached
 * field, so a read never touches PlayerPrefs after construction.
 */
using UnityEngine;

namespace AlvoRo
{
  public class StatManager : Singleton<StatManager>
  {
    private int totalKills;
    private int totalQuests;
    private int totalRoomsExplored;
    private int totalCasesOpened;

    public StatManager()
    {
      this.totalKills = PlayerPrefs.GetInt("StatManager.TotalKills", 0);
      this.totalQuests = PlayerPrefs.GetInt("StatManager.TotalQuests", 0);
      this.totalRoomsExplored = PlayerPrefs.GetInt("StatManager.TotalRoomsExplored", 0);
      this.totalCasesOpened = PlayerPrefs.GetInt("StatManager.TotalCasesOpened", 0);
    }

    /// <summary>
    /// An increment such as TotalKills++ does one get and one set, so it updates the field and the
    /// stored value together.
    /// </summary>
    public int TotalKills
    {
      get
      {
        return totalKills;
      }
      set
      {
        totalKills = value;
        PlayerPrefs.SetInt("StatManager.TotalKills", totalKills);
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
        PlayerPrefs.SetInt("StatManager.TotalQuests", totalQuests);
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
        PlayerPrefs.SetInt("StatManager.TotalRoomsExplored", totalRoomsExplored);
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
        PlayerPrefs.SetInt("StatManager.TotalCasesOpened", totalCasesOpened);
      }
    }
  }
}
