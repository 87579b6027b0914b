/*
 * Holds the player's credit balance as an encrypted string in memory and persists it to
 * PlayerPrefs with a second AES layer. Every assignment to Value raises OnChanged. When no saved
 * value exists, the balance is seeded through the Value setter, which also saves it.
 */
using System;
using DS.Utils;
using UnityEngine;

namespace DS.Model
{
	public class Credits : Singleton<Credits>
	{
		private const string EncriptionPassword = "CREDITS_ENCRYPTION_PASSWORD";
		
		public event Action<int> OnChanged = (a) => { };

		private string creditsValue;
		
		public Credits()
		{
			this.Load();
		}
		
		public int Value
		{
			// Each read decrypts and parses again, so the plain number is never held in a field.
			get { return Convert.ToInt32(B64X.Decrypt(creditsValue, EncriptionPassword)); }
			set
			{
				creditsValue = B64X.Encrypt(value.ToString(), EncriptionPassword);
				OnChanged(value);
				this.Save();
			}
		}

		private void Save()
		{
			PlayerPrefs.SetString("Credits.data", AES.Encrypt(this.creditsValue, EncriptionPassword));
		}

		private void Load()
		{
			var data = PlayerPrefs.GetString("Credits.data", string.Empty);
			
			if(!string.IsNullOrEmpty(data))
				creditsValue = AES.Decrypt(data, EncriptionPassword);
			else
				this.Value = 999988888;
		}
	}
}
