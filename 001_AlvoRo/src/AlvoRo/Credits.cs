/*
 * Keeps the player's credit balance as an encrypted string in PlayerPrefs, loading it lazily on
 * first read or through Init. Each write through Value reports gains to quests and achievements,
 * raises OnChanged with the new balance and the difference, then persists it. SpendCredits logs an
 * analytics event and then subtracts through the same setter.
 */
using AlvoRo.Analytics;

using System;
using System.Collections.Generic;

using UnityEngine;


namespace AlvoRo
{
    public class Credits : Singleton<Credits>
    {
        public event Action<int, int> OnChanged = (a, b) => { };
        private const string EncriptionPassword = "ENCRYPTION_PASSWORD_PLACEHOLDER";
        private int startingValue = 5000;
        private string creditsValue;


        public void Init()
        {
            Load();
        }

        public int Value
        {
            get
            {
                if (creditsValue == null)
                {
                    Load();
                }
                return Convert.ToInt32(B64X.Decrypt(creditsValue, EncriptionPassword));
            }
            set
            {
                // Reading Value here may trigger Load. For example, a balance of 100 set to 150
                // gives a difference of 50 for quests, while spending gives a negative difference
                // and skips both registrations.
                int valueDifference = value - Value;
                if (valueDifference > 0)
                {
                    Singleton<Quests>.Instance.RegisterEvent(Quest.QtType.GatherCredits, valueDifference);
                    if (value != startingValue && Value != 0) //  No achiev if given on startup
                        Singleton<AchievManager>.Instance.RegisterGatherCredits(valueDifference);
                }
                creditsValue = B64X.Encrypt(value.ToString(), EncriptionPassword);
                OnChanged(value, valueDifference);
                Save();
            }
        }
        public void SpendCredits(int amount, string from, bool onlyAnalitics = false)
        {
            AnalyticsWrapper.Instance.LogEvent("Gold_Spend", new Dictionary<string, object>() {
                {"gold_amount",amount },
                {"type",from },
                {"level",PlayerProgressManager.Instance.CurrentRaidId }
            });
            if (!onlyAnalitics)
                Value -= amount;
        }

        private void Save()
        {
            PlayerPrefs.SetString("Credits.data", creditsValue);
        }
        private void Load()
        {
            string value = PlayerPrefs.GetString("Credits.data", string.Empty);

            // When a balance is stored, oldCredits becomes that balance, so the OnChanged call
            // below reports a difference of 0. An empty store falls back to startingValue without
            // saving it.
            int oldCredits = startingValue;
            if (!string.IsNullOrEmpty(value))
            {
                creditsValue = value;
                oldCredits = Value;
            }
            else
                creditsValue = B64X.Encrypt(startingValue.ToString(), EncriptionPassword);

            OnChanged(Value, Value - oldCredits);
        }
    }
}
