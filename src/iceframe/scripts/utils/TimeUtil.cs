/*
 * Formats a millisecond count as minutes and seconds text.
 */
using System;

namespace IceEngine.Utils
{
    public sealed class TimeUtil
    {
        private TimeUtil() { }

        /// <summary>
        /// 毫秒转为 分:秒，showFraction 时再加 digits 位的秒小数
        /// </summary>
        public static string FormatMilliSecondsToString(int milliSeconds, int digits, bool showFraction = true)
        {
            int seconds = milliSeconds / 1000;
            string str = string.Format("{0:D2}:{1:D2}", seconds / 60, seconds % 60);
            digits = Math.Min(3, digits);
            if (showFraction && digits > 0)
            {
                // For example, 83456 ms with 2 digits gives 83 seconds, so "01:23", then 456 / 10
                // = 45, giving "01:23.45". Minutes are not wrapped at 60.
                int fraction = milliSeconds % 1000 / (int)Math.Pow(10, 3 - digits);
                str += "." + fraction.ToString("D" + digits);
            }
            return str;
        }
    }
}
