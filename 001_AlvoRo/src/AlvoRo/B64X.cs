/*
 * Encodes strings by XORing their UTF-8 bytes with a repeating key and wrapping the result in
 * Base64. Decoding runs the same XOR on the Base64-decoded bytes, because XOR with the same key
 * undoes itself.
 */
using System.Text;
using System;

namespace AlvoRo {
    public class B64X {
        /// <summary>
        /// Sixteen random bytes made anew each run, so text from Encode only decodes within the
        /// same process.
        /// </summary>
        public static byte[] Key = Guid.NewGuid().ToByteArray();

        public static string Encode(string value) {
            return Convert.ToBase64String(Encode(Encoding.UTF8.GetBytes(value), Key));
        }

        public static string Decode(string value) {
            return Encoding.UTF8.GetString(Encode(Convert.FromBase64String(value), Key));
        }

        public static string Encrypt(string value, string key) {
            return Convert.ToBase64String(Encode(Encoding.UTF8.GetBytes(value), Encoding.UTF8.GetBytes(key)));
        }

        public static string Decrypt(string value, string key) {
            return Encoding.UTF8.GetString(Encode( Convert.FromBase64String(value), Encoding.UTF8.GetBytes(key)));
        }

        /// <summary>
        /// XORs the array in place and returns that same array. The key index wraps, so with a
        /// 16-byte key, data byte 16 meets key byte 0 again. An empty key fails on the first byte.
        /// </summary>
        private static byte[] Encode(byte[] bytes, byte[] key) {
            int kLen = 0;
            for (int i = 0; i < bytes.Length; ++i) {
                bytes[i] ^= key[kLen];
                if (++kLen == key.Length) kLen = 0;
            }
            return bytes;
        }
    }
}
