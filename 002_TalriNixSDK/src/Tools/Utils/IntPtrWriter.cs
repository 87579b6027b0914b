using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TalriNix.SDK.Tools.Utils
{
	/// <summary>
	/// Writes what goes to the native library, in the layout IntPtrReader reads.
	/// </summary>
	public class IntPtrWriter
	{
		private IntPtr memory = IntPtr.Zero;

		/// <summary>
		/// Allocates size bytes, zeroed when clear is true.
		/// </summary>
		public void allocate(int size, bool clear)
		{
			memory = Marshal.AllocHGlobal(size);
			if (clear)
			{
				Marshal.Copy(new byte[size], 0, memory, size);
			}
		}

		public void allocateString(string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
			allocate(bytes.Length + 1, true);
			Marshal.Copy(bytes, 0, memory, bytes.Length);
		}

		public void writeInt8Array(byte[] data)
		{
			Marshal.WriteInt32(memory, data.Length);
			Marshal.Copy(data, 0, memory + sizeof(int), data.Length);
		}

		public IntPtr ptr()
		{
			return memory;
		}

		public void release()
		{
			Marshal.FreeHGlobal(memory);
			memory = IntPtr.Zero;
		}
	}
}
