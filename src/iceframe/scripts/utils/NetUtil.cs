/*
 * Checks connectivity by pinging one of the two PING_IPS entries at random and reading the result
 * through IceTimer; the outcome is kept in isConnectOk.
 */
using System;
using UnityEngine;

namespace IceEngine.Utils
{
    public sealed class NetUtil
    {
        private NetUtil() { }

        #region fields

        private static bool _isConnectOk = false;
        private static readonly string[] PING_IPS = new string[] {
            "8.8.8.8",
            "8.8.4.4",
        };

        #endregion

        #region public methods

        public static bool isConnectOk { get { return _isConnectOk; } }

        public static void checkConnection(Action<bool> onResult = null, int pingCount = 3)
        {
            var p = new Ping(PING_IPS[UnityEngine.Random.Range(0, PING_IPS.Length)]);
            IceTimer.Start(1, 1, null, () =>
            {
                _isConnectOk = p.isDone;

                // pingCount is tested before it is decreased, so the default 3 allows three
                // retries, four pings in all, before onResult gets false; each retry picks its
                // address again.
                if (!_isConnectOk && pingCount-- > 0)
                {
                    checkConnection(onResult, pingCount);
                }
                else
                {
                    if (onResult != null)
                        onResult(_isConnectOk);
                }

                p.DestroyPing();
            }, true);
        }

        #endregion
    }
}
