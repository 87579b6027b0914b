/*
 * Keeps the DNA currency encrypted with B64X, both in memory and in PlayerPrefs under "DNA.data",
 * and decrypts it on every read. Setting Value re-encrypts, raises OnChanged with the new value
 * and the difference, then saves. SpendDna also logs an analytics event, plays a panel effect and
 * triggers a cloud save.
 */
using System;
using UnityEngine;
using DG.Tweening;
using AlvoRo.Analytics;
using System.Collections.Generic;

namespace AlvoRo
{
    public class DNAs : Singleton<DNAs>
    {
        /// <summary>
        /// Starts with an empty handler, so OnChanged can be invoked without a null check.
        /// </summary>
        public event Action<int, int> OnChanged = (a, b) => { };

        private const string EncriptionPassword = "<DNA_ENCRYPTION_KEY>";

        private string dnasValue;
        private float delay = 0;
        public DNAs(){}
		
        public void Init()
        {
            Load();
        }

        public int Value
        {
            get
            {
                if (dnasValue == null)
                {
                    Load();
                }
                return Convert.ToInt32(B64X.Decrypt(dnasValue, EncriptionPassword));
            }
            set
            {
                int diff = value - Value;

                dnasValue = B64X.Encrypt(value.ToString(), EncriptionPassword);
                OnChanged(value, diff);
                Save();
            }
        }

        public void SpendDna(int amount, string from)
        {
            AnalyticsWrapper.Instance.LogEvent("DNA_Spend", new Dictionary<string, object> { { "dna_amount", amount }, { "type", from }, { "level", PlayerProgressManager.Instance.CurrentRaidId } });
            Value -= amount;

			SharedPanel.Instance.SpendDnaEffect();

			CloudSaver.Instance.Save();
        }

        /// <summary>
        /// Stores and saves the value at once without raising OnChanged. After the delay, the Value
        /// setter runs with the same number, so subscribers get (value, 0). For example,
        /// setValue(20, 1f) fires (20, 0) one second later.
        /// </summary>
        public void setValue(int value, float _delay)
        {
            delay = _delay;
            dnasValue = B64X.Encrypt(value.ToString(), EncriptionPassword);
            Save();

            DOVirtual.DelayedCall(delay, () => Value = value);
        }

        void Save()
        {
            PlayerPrefs.SetString("DNA.data", dnasValue);
        }

        /// <summary>
        /// With no saved data, the balance starts at 5 and oldValue is also 5, so OnChanged reports
        /// a difference of 0 in both branches. The getter's lazy Load depends on dnasValue being
        /// set here before Value is read.
        /// </summary>
        void Load()
        {
            string data = PlayerPrefs.GetString("DNA.data", string.Empty);
            int oldValue = 5;
            if (!string.IsNullOrEmpty(data))
            {
                dnasValue = data;
                oldValue = Value;
            }
            else
            {
                dnasValue = B64X.Encrypt(oldValue.ToString(), EncriptionPassword);
            }

            int newValue = Value;
            OnChanged.Invoke(newValue, newValue - oldValue);
        }
    }
}
