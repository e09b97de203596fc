/*
 * Holds one MonoBehaviour for running coroutines, set by InitBehaviour and readable anywhere; it
 * is null until the first call, and each later call replaces it.
 */
using UnityEngine;

namespace IceEngine.Core
{
    public sealed class IceEngineCore
    {
        private IceEngineCore() { }

        /// <summary>
        /// 运行协程的主行为
        /// </summary>
        public static MonoBehaviour MainBehaviour { get; private set; }

        public static void InitBehaviour(MonoBehaviour behaviour)
        {
            MainBehaviour = behaviour;
        }
    }
}
