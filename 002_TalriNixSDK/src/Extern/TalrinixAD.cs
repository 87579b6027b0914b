namespace TalriNixSDK.Extern
{
	/// <summary>
	/// How a TalriNix banner moves in and where it sits.
	/// </summary>
	public static class TalrinixAD
	{
		public enum MoveType
		{
			NONE,
			SQUISH
		}

		public enum Align
		{
			BOTTOM_CENTER
		}
	}
}
