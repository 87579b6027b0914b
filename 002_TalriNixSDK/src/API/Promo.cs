using System;
using System.Collections.Generic;

namespace TalriNixSDK.API
{
	/// <summary>
	/// Promo bonuses and codes, which the server gives and checks. It is never called: a check finds no
	/// bonuses, and the promo-code form is printed to stdout as one line.
	/// </summary>
	public static class Promo
	{
		public delegate void BonusesCallback(Dictionary<string, string> bonuses);

		private static BonusesCallback bonusesCallback;

		public static bool IsBonusesSupported()
		{
			return true;
		}

		public static void SetBonusesCallback(BonusesCallback callback)
		{
			bonusesCallback = callback;
		}

		public static void CheckBonuses(int value)
		{
			if (bonusesCallback != null) bonusesCallback(new Dictionary<string, string>());
		}

		public static void ShowPromocodeForm()
		{
			Console.WriteLine("TalriNixSDK promo-code form");
		}
	}
}
