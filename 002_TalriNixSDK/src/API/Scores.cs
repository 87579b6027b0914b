using TalriNix.SDK;

namespace TalriNixSDK.API
{
	/// <summary>
	/// Score tables. They are kept on the server, which is never called: a submitted score goes nowhere and
	/// every table comes back empty.
	/// </summary>
	public static class Scores
	{
		public struct Score
		{
			public string Name;
			public int Position;
			public bool User;
		}

		public delegate void GetScoresCallBack(int error, Score[] scores);

		private static GetScoresCallBack getScoresCallBack;

		public static void RegisterGetScoresCallBack(GetScoresCallBack callback)
		{
			getScoresCallBack = callback;
			ProfileManager.registerGetScoresCallBack(OnScores);
		}

		public static void SubmitScores(int tableId, long score, SocialNetwork.SocialNetworkProfiler network,
			bool flag1, bool flag2)
		{
		}

		/// <summary>
		/// The numbers choose the part of the table; the answer comes through the registered callback.
		/// </summary>
		public static void GetScores(int tableId, SocialNetwork.SocialNetworkProfiler network, int value1, int value2,
			int value3, int value4, bool flag1, bool flag2)
		{
			Natives.profileGetScores(tableId, (int)network);
		}

		/// <summary>
		/// ProfileManager passes null for an empty table; the callback then gets an empty array.
		/// </summary>
		private static void OnScores(int result, TalriNix.SDK.Scores[] scores)
		{
			if (getScoresCallBack == null)
				return;
			Score[] table = new Score[scores == null ? 0 : scores.Length];
			for (int i = 0; i < table.Length; i++)
			{
				table[i].Name = scores[i].Name;
				table[i].Position = scores[i].Position;
				table[i].User = scores[i].User;
			}
			getScoresCallBack(result, table);
		}
	}
}
