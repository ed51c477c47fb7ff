/*
 * Produces MD5 digests as hex strings through Format.FormatByteArrayToHex. Hasher wraps one MD5
 * instance and hashes either UTF-8 text or raw bytes. HashUtils creates a fresh Hasher for each
 * call, so no MD5 object is shared between calls.
 */
using System.Text;

namespace QUADARIO.SystemTest.Utils
{
    using System.Security.Cryptography;

    using Core.Utils;

    internal class Hasher
    {
        private MD5 _md5;

        public Hasher()
        {
            this._md5 = MD5.Create();
        }

        public string GetMD5Hash(string input)
        {
            return this.GetMD5Hash(Encoding.UTF8.GetBytes(input));
        }

        public string GetMD5Hash(byte[] input)
        {
            return Format.FormatByteArrayToHex(this._md5.ComputeHash(input), true);
        }
    }

    internal class HashUtils  
    {
		public static string GetMD5Hash(string input)
		{
			var hasher = new Hasher();
			return hasher.GetMD5Hash(input);
		}

        /// <summary>
        /// The UTF-8 bytes are followed by appendSize copies of appendValue before hashing, so a
        /// 3-byte input with appendSize 5 hashes 8 bytes. The new array is already zero-filled, so
        /// the fill loop runs only for a nonzero appendValue. An appendSize of 0 or less hashes the
        /// text unchanged.
        /// </summary>
        public static string GetMD5HashWithExtraAppend(string input, int appendSize, byte appendValue = 0)
        {
            var hasher = new Hasher();
            if (appendSize > 0)
            {
                var strBytes = Encoding.UTF8.GetBytes(input);

                var appendedBuffer = new byte[strBytes.Length + appendSize];
                strBytes.CopyTo(appendedBuffer, 0);
                if (appendValue != 0)
                {
                    for (var i = strBytes.Length; i < appendedBuffer.Length; i++)
                    {
                        appendedBuffer[i] = appendValue;
                    }
                }
                return hasher.GetMD5Hash(appendedBuffer);
            }
            
            return hasher.GetMD5Hash(input);
        }

    }
}
