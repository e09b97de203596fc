/*
 * Small float helpers: a tolerance comparison and a wrap of a value into the range from -round to
 * round.
 */
using UnityEngine;

namespace IceEngine.Utils
{
    public sealed class MathUtil
    {
        private MathUtil() { }

        #region fields

        #endregion

        #region public methods

        /// <summary>
        /// 浮点数是否相等(可以超过threshold)
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="threshold"></param>
        /// <returns></returns>
        public static bool Approximately(float a, float b, float threshold = 1f)
        {
            float ab = a - b;
            // Both bounds are strict, so a difference equal to threshold counts as unequal: with
            // the default 1, 2.5 and 2 match but 3 and 2 do not.
            return ab < threshold && ab > -threshold;
        }

        /// <summary>
        /// 将current循环取值到round范围内(建议:将更大的数放在第一参数)
        /// </summary>
        /// <param name="current"></param>
        /// <param name="round"></param>
        /// <returns></returns>
        public static float RoundBetween(float current, float round)
        {
            round = round < 0 ? -round : round;
            if (current > round || current < -round)
            {
                // The cast truncates toward zero, so the result keeps the sign of current: 7.5
                // with round 2 gives 1.5, and -7.5 gives -1.5.
                int cnt = (int)(current / round);
                return current - round * cnt;
            }
            return current;
        }

        #endregion
    }
}
