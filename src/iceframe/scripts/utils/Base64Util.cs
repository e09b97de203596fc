/*
 * Converts strings to and from Base64 text through the platform's default encoding, so text
 * encoded on one platform may decode differently on another.
 */
using System;
using System.Text;

namespace IceEngine.Utils
{
    public sealed class Base64Util
    {
        private Base64Util() { }

        #region public methods

        public static string Encode(string source)
        {
            return Convert.ToBase64String(Encoding.Default.GetBytes(source));
        }

        public static string Decode(string str)
        {
            return Encoding.Default.GetString(Convert.FromBase64String(str));
        }

        #endregion
    }
}
