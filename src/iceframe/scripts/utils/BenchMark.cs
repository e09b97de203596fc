/*
 * Times count back-to-back calls of a delegate with a Stopwatch and logs the total in whole
 * milliseconds; a count of zero or less skips the loop and logs about 0.
 */
using System.Diagnostics;
using UnityEngine;

using IceEngine.Core;

namespace IceEngine.Utils
{
    public sealed class BenchMark
    {
        private BenchMark() { }

        #region public methods

        public static void Test(int count, IceDelegates.VOID_NON_PARAMS_FUNC f)
        {
            Stopwatch stopWatch = Stopwatch.StartNew();
            for (int i = 0; i < count; i++)
            {
                f();
            }
            stopWatch.Stop();
            UnityEngine.Debug.Log(f.ToString() + " cost : " + stopWatch.ElapsedMilliseconds + " ms.");
        }

        #endregion
    }
}
