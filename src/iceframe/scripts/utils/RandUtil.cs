using System;
using System.Security.Cryptography;

namespace IceEngine.Utils
{
    public sealed class RandUtil
    {
        private RandUtil() { }

        #region api

        private static RNGCryptoServiceProvider rngp = new RNGCryptoServiceProvider();
        private static byte[] rb = new byte[4];

        /// <summary>
        /// 产生一个非负随机数，最小值为0；最大值为2147483647；
        /// </summary>
        /// <returns></returns>
        public static int Next()
        {
            rngp.GetBytes(rb);
            int value = BitConverter.ToInt32(rb, 0);
            // -(value + 1) maps int.MinValue to int.MaxValue without overflow, and -1 to 0.
            return value < 0 ? -(value + 1) : value;
        }

        /// <summary>
        /// 产生从零开始的随机数，最大值可设定
        /// </summary>
        /// <param name="max"> 不包含 </param>
        /// <returns></returns>
        public static int Next(int max)
        {
            rngp.GetBytes(rb);
            int value = BitConverter.ToInt32(rb, 0);
            // A max of 0 throws DivideByZeroException. The remainder keeps the sign of value, so
            // it is negated, giving 0 to max - 1 for a positive max.
            value %= max;
            return value < 0 ? -value : value;
        }

        /// <summary>
        /// 制定最小值与最大值获取值
        /// </summary>
        /// <param name="min"> 包含 </param>
        /// <param name="max"> 不包含 </param>
        /// <returns></returns>
        public static int Next(int min, int max)
        {
            // Gives min to max - 1; it needs max > min.
            int value = Next(max - min) + min;
            return value;
        }

        #endregion
    }
}
