/*
 * Starts scene loads as coroutines on the engine's main behaviour and keeps the most recent
 * AsyncOperation in a static field, so callers can poll async for progress or completion; each new
 * load replaces the stored operation.
 */
using System.Collections;
using UnityEngine;
using IceEngine.Core;

namespace IceEngine.Utils
{
    public sealed class AsyncUtil
    {
        private AsyncUtil() { }

        /// <summary>
        /// 异步资源
        /// </summary>
        private static AsyncOperation _async = null;
        /// <summary>
        /// Null until the first load starts; afterwards it refers only to the latest load.
        /// </summary>
        public static AsyncOperation async { get { return _async; } }

        /// <summary>
        /// 异步加载场景
        /// </summary>
        /// <param name="level"></param>
        public static void AsyncLoadLevel(string level)
        {
            IceEngineCore.MainBehaviour.StartCoroutine(loadLevel(level));
        }

        /// <summary>
        /// 异步加载场景
        /// </summary>
        /// <param name="level"></param>
        public static void AsyncLoadLevelAdditive(string level)
        {
            IceEngineCore.MainBehaviour.StartCoroutine(loadLevelAdditive(level));
        }

        /// <summary>
        /// 异步加载场景
        /// </summary>
        /// <param name="nextLevel"></param>
        /// <returns></returns>
        public static IEnumerator loadLevel(string nextLevel)
        {
            // The operation is stored before yielding, so async is set as soon as the coroutine's
            // first step runs.
            _async = Application.LoadLevelAsync(nextLevel);
            yield return _async;
        }

        /// <summary>
        /// 异步加载场景
        /// </summary>
        /// <param name="nextLevel"></param>
        /// <returns></returns>
        private static IEnumerator loadLevelAdditive(string nextLevel)
        {
            // Additive load: the new scene is added to the scenes already open instead of
            // replacing them.
            _async = Application.LoadLevelAdditiveAsync(nextLevel);
            yield return _async;
        }
    }
}
