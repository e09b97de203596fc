/*
 * Hashes a string's UTF-8 bytes with MD5 and returns the digest as 32 uppercase hex characters.
 */
using System.IO;
using UnityEngine;
using System.Text;
using System.Security.Cryptography;

namespace IceEngine.Utils
{
    public sealed class MCryptUtil
    {
        private MCryptUtil() { }

        #region public methods

        public static string Md5(string input) {
            MD5 md5Hasher = MD5.Create();
            byte[] data = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(input));
            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                // X2 pads each byte to two digits, so 0x0A becomes 0A.
                sBuilder.Append(data[i].ToString("X2"));
            }
            return sBuilder.ToString();
        }

        #endregion
    }
}
