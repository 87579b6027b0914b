/*
 * Exercises the SDK's promo features. CheckBonuses registers BonusesCB and then requests a bonus
 * check, and the result arrives later as a dictionary shown in a popup.
 */
using System.Collections.Generic;
using UnityEngine;
using TalriNixSDK.API;

namespace Assets.Example.Scripts
{
    public class Promo : MonoBehaviour
    {
        /// <summary>
        /// Builds one line per entry, e.g. {"a":"1"} gives "key = a value = 1\n"; an empty
        /// dictionary produces an empty popup text.
        /// </summary>
        private void BonusesCB(Dictionary<string, string> bonuses)
        {
            if (bonuses == null)
            {
                TalriNixSDK.API.GUI.ShowPopUp("BonusesCB: bonuses == null");
            }
            else
            {
                string str = string.Empty;
                foreach (KeyValuePair<string, string> kvp in bonuses)
                {
                    str += "key = " + kvp.Key + " value = " + kvp.Value + "\n";
                }

                TalriNixSDK.API.GUI.ShowPopUp(str);
            }
        }

        public void IsBonusesSupported()
        {
            bool result = TalriNixSDK.API.Promo.IsBonusesSupported();
            TalriNixSDK.API.GUI.ShowPopUp("IsBonusesSupported return " + result);
        }

        public void CheckBonuses()
        {
            // The callback is registered before the check starts, so the result has somewhere to
            // go when it arrives.
            TalriNixSDK.API.Promo.SetBonusesCallback(BonusesCB);
            TalriNixSDK.API.Promo.CheckBonuses(0);
        }

        public void ShowPromoForm()
        {
            TalriNixSDK.API.Promo.ShowPromocodeForm();
        }
    }
}
