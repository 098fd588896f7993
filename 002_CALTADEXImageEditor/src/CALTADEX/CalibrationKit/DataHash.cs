using System;
using System.Security.Cryptography;
using System.Text;

namespace CALTADEX.Utilities
{
    /// <summary>
    /// Hashes image pixel data.
    /// </summary>
    public static class DataHash
    {
        /// <summary>
        /// The SHA-256 of the pixels (little-endian bytes) as lower-case hex.
        /// </summary>
        public static string of(ushort[] data)
        {
            var bytes = new byte[data.Length * sizeof(ushort)];
            Buffer.BlockCopy(data, 0, bytes, 0, bytes.Length);
            using (var sha = SHA256.Create())
            {
                var sb = new StringBuilder();
                foreach (byte b in sha.ComputeHash(bytes))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
