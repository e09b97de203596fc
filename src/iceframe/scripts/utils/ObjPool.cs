/*
 * Keeps static pools of reusable objects grouped by an int key, plus an optional size cap per key.
 * Each pool is an ArrayList used as a stack. Add pushes an object unless it is already present,
 * and Get pops the newest one. GC trims a pool down to the cap set by Init, disposing what it
 * removes. Clear empties pools, optionally disposing their contents. Because the state is static,
 * all code using the same key shares one pool.
 */
using UnityEngine;

using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

namespace IceEngine.Utils
{
    public sealed class ObjPool
    {
        private ObjPool() { }
        /// <summary>
        /// Pooled objects per key; after Clear(key) the key stays with an empty list.
        /// </summary>
        private static readonly Dictionary<int, ArrayList> _POOL = new Dictionary<int, ArrayList>();
        /// <summary>
        /// Size caps per key, set only by Init; Clear(bool) leaves them in place.
        /// </summary>
        private static readonly Dictionary<int, int> _SIZE = new Dictionary<int, int>();

        /// <summary>
        /// Disposable objects are disposed and GameObjects destroyed; anything else is only dropped
        /// from the pool.
        /// </summary>
        private static void _dispose(object obj)
        {
            if (obj != null)
            {
                if (obj is IDisposable)
                {
                    (obj as IDisposable).Dispose();
                }
                else if (obj is GameObject)
                {
                    UnityEngine.Object.Destroy(obj as GameObject);
                }
            }
        }

        #region public api

        /// <summary>
        /// <para> ::  获取对象池  :: </para>
        /// </summary>
        /// <param name="key"> 外部获取的key </param>
        /// <returns></returns>
        public static ArrayList GetPool(int key)
        {
            // Returns the stored list itself, so changes to it change the pool; null for an
            // unknown key.
            if (_POOL.ContainsKey(key)) return _POOL[key];
            return null;
        }

        /// <summary>
        /// <para> ::  从对象池中获取一个对象  :: </para>
        /// <para> :: 注意：应用层获取对象池中对象所使用的key应与传入对象池时的key保持一致！ :: </para>
        /// </summary>
        /// <param name="key"> 外部获取的key </param>
        /// <returns></returns>
        public static object Get(int key)
        {
            // Pops from the end, so the last object added is the first returned; null for an
            // unknown key or an empty pool.
            object obj = null;
            if (_POOL.ContainsKey(key))
            {
                ArrayList values = _POOL[key];

                int l = values.Count - 1;		// 取最后一个对象
                if (l < 0)                      // 为空
                {
                    return null;
                }
                obj = values[l];

                values.RemoveAt(l);
            }
            return obj;
        }

        /// <summary>
        /// <para> ::  添加一个对象到对象池中  :: </para>
        /// <para> :: 注意：应用层添加对象到对象池时，存在效率问题 :: </para>
        /// </summary>
        /// <param name="key"> 外部存储的key </param>
        /// <param name="obj"> 外部添加的对象 </param>
        public static void Add(int key, object obj)
        {
            // The size cap is not checked here; an over-full pool is only trimmed when GC runs.
            if (!_POOL.ContainsKey(key))
            {
                _POOL.Add(key, new ArrayList());
            }
            ArrayList values = _POOL[key];

            // 强安全保证：API安全判断
            if (values == null)
            {
                _POOL.Add(key, new ArrayList());
            }

            // 避免重复添加
            if (!values.Contains(obj))
            {
                // Contains compares with Equals, so an object equal to one already pooled is
                // skipped.
                values.Add(obj);
            }
        }

        /// <summary>
        /// <para> :: 初始化对象池 :: </para>
        /// </summary>
        /// <param name="key"> 对象池key </param>
        /// <param name="size"> 对象池size </param>
        /// <param name="clearFlag"> 对象池重刷标记 </param>
        public static bool Init(int key, int size, bool clearFlag = true)
        {
            // NOTE: 重刷操作由应用层调用者自己决定是否释放原数据
            if (clearFlag)
            {
                // The flag is passed on as the dispose flag, so re-initialising with clearFlag
                // true disposes everything already pooled under key.
                Clear(key, clearFlag);
            }
            // Repeated calls overwrite the cap; the method returns true on every call.
            if (_SIZE.ContainsKey(key))
            {
                _SIZE[key] = size;
            }
            else
            {
                _SIZE.Add(key, size);
            }
            if (!_POOL.ContainsKey(key))
            {
                _POOL.Add(key, new ArrayList());       // 安全转换
            }
            return true;
        }

        /// <summary>
        /// 释放对象池里key对象的数量
        /// </summary>
        /// <param name="key"> 对象池的key</param>
        public static void GC(int key)
        {
            bool hasKey = _POOL.ContainsKey(key);

            if (hasKey)
            {
                ArrayList values = _POOL[key];
                if (values != null)
                {
                    int size = GetSize(key);
                    // Removes from the end until Count equals the cap: a cap of 5 with 8 pooled
                    // disposes the last 3. A key with no cap gets int.MaxValue, so c is negative
                    // and nothing is removed.
                    int c = values.Count - size;
                    int index = 0;
                    while (c-- > 0)
                    {
                        index = values.Count - 1;
                        _dispose(values[index]);
                        values.RemoveAt(index);
                    }
                }
            }
        }

        /// <summary>
        /// <para> :: 全局GC :: </para>
        /// </summary>
        public static void GC()
        {
            // GC(key) changes only the lists, never the key set, so iterating the keys here is not
            // disturbed.
            foreach (int key in _POOL.Keys)
            {
                GC(key);
            }
        }

        /// <summary>
        /// 清除对象池内所有对象
        /// </summary>
        /// <param name="disposeFlag"> 释放标记 </param>
        public static void Clear(bool disposeFlag = false)
        {
            // With disposeFlag false the objects are simply released. Either way every key is
            // removed from _POOL, while the caps remain in _SIZE.
            if (disposeFlag)
            {
                foreach (ArrayList values in _POOL.Values)
                {
                    foreach (var obj in values)
                    {
                        _dispose(obj);
                    }
                    values.Clear();
                }
            }
            _POOL.Clear();
        }

        /// <summary>
        /// <para> :: 清除对象池内key对象 :: </para>
        /// </summary>
        /// <param name="disposeFlag"> 释放标记 </param>
        public static void Clear(int key, bool disposeFlag = false)
        {
            // Unlike Clear(bool), the key stays registered, so later Add and Get calls reuse the
            // same emptied list.
            if (_POOL.ContainsKey(key)){
                ArrayList values = _POOL[key];
                if (disposeFlag){
                    foreach (var obj in values)
                    {
                        _dispose(obj);
                    }
                }
                values.Clear();
            }
        }

        /// <summary>
        /// <para> :: 获取key池子的SIZE大小 :: </para>
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static int GetSize(int key){
            if (_SIZE.ContainsKey(key)){
                return _SIZE[key];
            }
            return int.MaxValue;
        }

        /// <summary>
        /// new hides object.ToString for this static use; prints each key with its pool count.
        /// </summary>
        public new static string ToString() {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("=============================\nObjPool : {");
            foreach (int key in _POOL.Keys)
            {
                ArrayList values = _POOL[key];
                sb.AppendLine(key + " : " + values.Count);
            }
            sb.AppendLine("}");
            return sb.ToString();
        }

        #endregion
    }
}
