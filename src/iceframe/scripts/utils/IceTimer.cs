/*
 * A frame-driven repeating timer. Start creates a dedicated GameObject holding the timer, and
 * Update accumulates frame time, fires onTick once per elapsed interval, and after repeat ticks
 * disables itself, calls onComplete and, by default, destroys its GameObject.
 */
using System;
using UnityEngine;

namespace IceEngine.Utils
{
    /// <summary>
    /// 按帧计时：每 interval 秒触发 onTick，满 repeat 次后触发 onComplete
    /// </summary>
    public class IceTimer : MonoBehaviour
    {
        private float interval;
        private int repeat;
        private Action onTick;
        private Action onComplete;
        private bool autoDestroy;
        private float elapsed;
        private int count;

        public static IceTimer Start(float interval, int repeat, Action onTick, Action onComplete, bool autoDestroy = true)
        {
            IceTimer timer = new GameObject("IceTimer").AddComponent<IceTimer>();
            timer.interval = interval;
            timer.repeat = repeat;
            timer.onTick = onTick;
            timer.onComplete = onComplete;
            timer.autoDestroy = autoDestroy;
            return timer;
        }

        void Update()
        {
            elapsed += Time.deltaTime;
            if (elapsed < interval)
            {
                return;
            }
            // Subtracting the interval keeps the remainder: with an interval of 0.2 and a 0.25
            // second frame, 0.05 carries over. Only one tick fires per frame, even after a long
            // frame.
            elapsed -= interval;
            count++;
            if (onTick != null)
            {
                onTick();
            }
            // A repeat of 0 or less never completes, so the timer ticks until it is destroyed
            // elsewhere.
            if (repeat > 0 && count >= repeat)
            {
                enabled = false;
                if (onComplete != null)
                {
                    onComplete();
                }
                if (autoDestroy)
                {
                    Destroy(gameObject);
                }
            }
        }
    }
}
