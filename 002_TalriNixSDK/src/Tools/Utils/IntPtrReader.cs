using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TalriNix.SDK.Tools.Utils
{
	/// <summary>
	/// Reads what the native library hands over: a string is null-terminated UTF-8; an array is its
	/// element count (Int32) followed by the elements, each string of an array its byte count and bytes.
	/// </summary>
	public class IntPtrReader
	{
		private readonly IntPtr ptr;

		public IntPtrReader(IntPtr ptr)
		{
			this.ptr = ptr;
		}

		public string readString()
		{
			return Marshal.PtrToStringUTF8(ptr);
		}

		public byte[] readInt8Array()
		{
			byte[] result = new byte[Marshal.ReadInt32(ptr)];
			Marshal.Copy(ptr + sizeof(int), result, 0, result.Length);
			return result;
		}

		public int[] readInt32Array()
		{
			int[] result = new int[Marshal.ReadInt32(ptr)];
			Marshal.Copy(ptr + sizeof(int), result, 0, result.Length);
			return result;
		}

		public string[] readStringArray()
		{
			string[] result = new string[Marshal.ReadInt32(ptr)];
			int offset = sizeof(int);
			for (int i = 0; i < result.Length; i++)
			{
				byte[] bytes = new byte[Marshal.ReadInt32(ptr, offset)];
				Marshal.Copy(ptr + offset + sizeof(int), bytes, 0, bytes.Length);
				result[i] = Encoding.UTF8.GetString(bytes);
				offset += sizeof(int) + bytes.Length;
			}
			return result;
		}
	}
}
