using System.Text;
using System;

namespace GALRALIX.Utils
{
	public class B64X
	{
		/// <summary>
		/// A fresh random key is made for each process, so Encode output decodes only within the
		/// same run.
		/// </summary>
		public static byte[] Key = Guid.NewGuid().ToByteArray();

		public static string Encode(string value)
		{
			return Convert.ToBase64String(Encode(Encoding.UTF8.GetBytes(value), Key));
		}

		public static string Decode(string value)
		{
			return Encoding.UTF8.GetString(Encode(Convert.FromBase64String(value), Key));
		}

		public static string Encrypt(string value, string key)
		{
			return Convert.ToBase64String(Encode(Encoding.UTF8.GetBytes(value), Encoding.UTF8.GetBytes(key)));
		}

		public static string Decrypt(string value, string key)
		{
			return Encoding.UTF8.GetString(Encode(Convert.FromBase64String(value), Encoding.UTF8.GetBytes(key)));
		}
		
		static private byte[] Encode(byte[] bytes, byte[] key)
		{
			var index = 0;
			for (var i = 0; i < bytes.Length; i++)
			{
				bytes[i] ^= key[index];
				if (++index == key.Length) index = 0;
			}
			return bytes;
		}
	}
}
