/*
 * Shows one lifetime total from StatManager, chosen by the statType string set in the inspector.
 */
using AlvoRo.BusinessLogic;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class StatPanel : MonoBehaviour
    {
        [SerializeField]
        private string statType;

        [SerializeField]
        private Text barValue;


        /// <summary>
        /// Accepted keys are "monsters", "quests", "rooms" and "cases". Any other value leaves the
        /// text unchanged.
        /// </summary>
        public void UpdateState()
        {
            if (statType == "monsters")
            {
                barValue.text = Singleton<StatManager>.Instance.TotalKills.ToString();
            }

            if (statType == "quests")
            {
                barValue.text = Singleton<StatManager>.Instance.TotalQuests.ToString();
            }

            if(statType == "rooms")
            {
                barValue.text = Singleton<StatManager>.Instance.TotalRoomsExplored.ToString();
            }

            if(statType == "cases")
            {
                barValue.text = Singleton<StatManager>.Instance.TotalCasesOpened.ToString();
            }
        }
    }
}
