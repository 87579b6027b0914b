/*
 * Keeps the player's credits as an encrypted string in memory and in PlayerPrefs, and decrypts it
 * on each read. Init loads the stored string, or an encrypted zero when none is saved, and should
 * run before Value is used.
 */
using System;
using UnityEngine;

namespace AlvoRo.BusinessLogic
{
	public class Credits : Singleton<Credits> 
	{
        public Credits() { }

	    public event Action<int,int> OnChanged = delegate { };

        public void Init()
	    {
			Load();
        }

		public int Value {
			get { 
				return Convert.ToInt32(B64X.Decrypt(this.creditsValue, EncriptionPassword));
			}
			set {
				// The delta comes from reading the current value first: going from 100 to 120
				// gives 20, which is sent to quests and achievements. A drop gives a negative
				// delta that only OnChanged receives.
				int delta = value - Value;
				if (delta > 0){
					Singleton<Quests>.Instance.RegisterEvent(Quest.QtType.GatherCredits, delta);
					Singleton<AchievManager>.Instance.RegisterGatherCredits(delta);
				}
				creditsValue = B64X.Encrypt(value.ToString(), EncriptionPassword);
				OnChanged(value, delta);
				Save();
			}
		}

	    private const string EncriptionPassword = "as!@23S1Sa@df1@3";
		private string creditsValue;	// зашифрованное значение кредитов


        private void Save()
		{
			PlayerPrefs.SetString("Credits.data", creditsValue);
		}

	    private void Load()
	    {
            var data = PlayerPrefs.GetString("Credits.data", string.Empty);
            creditsValue = !string.IsNullOrEmpty(data) ? data : B64X.Encrypt("0", EncriptionPassword);
        }
	}
}
