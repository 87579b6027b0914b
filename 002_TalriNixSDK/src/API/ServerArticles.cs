namespace TalriNixSDK.API
{
	/// <summary>
	/// The news articles of the server, which is never called: there are none, so neither the articles
	/// window nor its button is ever shown.
	/// </summary>
	public static class ServerArticles
	{
		public enum Anchor
		{
			TOP_LEFT
		}

		public delegate void InitCallBack(int channel, int quantity);

		public static bool IsSupported()
		{
			return true;
		}

		/// <summary>
		/// Answers at once with the channel and its article count, 0.
		/// </summary>
		public static void Init(int channel, InitCallBack callback)
		{
			callback(channel, 0);
		}

		public static void Show()
		{
		}

		public static void Hide()
		{
		}

		public static void ShowButton(int x, int y, Anchor anchor)
		{
		}

		public static void HideButton()
		{
		}

		public static bool IsShown()
		{
			return false;
		}

		public static int GetQuantity(bool flag)
		{
			return 0;
		}
	}
}
