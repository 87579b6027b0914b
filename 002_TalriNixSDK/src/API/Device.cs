namespace TalriNixSDK.API
{
	/// <summary>
	/// The device's state. No network address is ever called, so the device reports no connection.
	/// </summary>
	public static class Device
	{
		public struct ConnectionDetails
		{
			public bool connected;
			public int type;
			public int subtype;
		}

		public static ConnectionDetails ConnectionInfoType()
		{
			return new ConnectionDetails();
		}
	}
}
