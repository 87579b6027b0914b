using System.Collections.Generic;

namespace TalriNix.SDK
{
	/// <summary>
	/// A user of a social network, as the native library lists friends.
	/// </summary>
	public struct SNUser
	{
		public string name;
		public string avatarUrl;
		public string id;
		public string scores;
	}

	/// <summary>
	/// A line of a score table; User marks the player's own line.
	/// </summary>
	public struct Scores
	{
		public string Name;
		public int Position;
		public string Score;
		public bool User;
	}

	/// <summary>
	/// An offer from the server, with its bonuses by name.
	/// </summary>
	public class Offers
	{
		public string id;
		public string description;
		public string url;
		public string image;
		public Dictionary<string, string> bonuses;
	}
}
