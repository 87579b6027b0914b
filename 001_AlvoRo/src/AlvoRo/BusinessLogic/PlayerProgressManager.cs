/*
 * Keeps the current raid id in a singleton and writes every assignment to PlayerPrefs. The
 * constructor reads the saved id back, defaulting to 1 when nothing is stored.
 */
using UnityEngine;

namespace AlvoRo.BusinessLogic
{
    public class PlayerProgressManager : Singleton<PlayerProgressManager>
    {
        private int currentRaid = 0;

        public int CurrentRaidId
        {
            get
            {
                return currentRaid;
            }
            set
            {
                currentRaid = value;
                PlayerPrefs.SetInt("PlayerProgressManager.CurrentRaidId", currentRaid);
            }
        }

        public PlayerProgressManager()
        {
            CurrentRaidId = PlayerPrefs.GetInt("PlayerProgressManager.CurrentRaidId", 1);
        }
    }
}
