/*
 * Typed counterpart of ObjPool: static per-key stacks of T with optional size caps. Add pushes
 * unless present, Get pops the newest, GC trims to the cap from Init, and Clear empties. Static
 * fields of a generic class exist once per closed type, so SafeObjPool<A> and SafeObjPool<B> keep
 * separate dictionaries, and the same key in each names two different pools. T must be a reference
 * type so Get can return null when nothing is pooled.
 */
using UnityEngine;

using System;
using System.Text;
using System.Collections.Generic;

namespace IceEngine.Utils
{
    // 强制约束对象类型，用参数区分
    public sealed class SafeObjPool<T> where T : class
    {
        private SafeObjPool() { }
        /// <summary>
        /// Per-key lists; Clear(key) empties a list but keeps its key.
        /// </summary>
        private static readonly Dictionary<int, List<T>> _POOL = new Dictionary<int, List<T>>();
        /// <summary>
        /// Caps per key, written only by Init and untouched by either Clear.
        /// </summary>
        private static readonly Dictionary<int, int> _SIZE = new Dictionary<int, int>();

        #region public api

        /// <summary>
        /// <para> ::  从对象池中获取一个对象  :: </para>
        /// <para> :: 注意：应用层获取对象池中对象所使用的key应与传入对象池时的key保持一致！ :: </para>
        /// </summary>
        /// <param name="key"> 外部获取的key </param>
        /// <returns></returns>
        public static T Get(int key)
        {
            // Null for an unknown key or an empty list; otherwise removes and returns the last
            // element.
            T t = null;

            if (_POOL.ContainsKey(key))
            {
                List<T> list = _POOL[key];
                int l = list.Count - 1;		// 取最后一个对象
                if (l >= 0)                 // 不为空
                {
                    t = list[l];
                    list.RemoveAt(l);
                }
            }
            return t;
        }

        /// <summary>
        /// <para> ::  获取对象池  :: </para>
        /// </summary>
        /// <param name="key"> 外部获取的key </param>
        /// <returns></returns>
        public static List<T> GetPool(int key)
        {
            // Hands out the live list rather than a copy, so callers editing it edit the pool.
            if (_POOL.ContainsKey(key))
            {
                return _POOL[key];
            }
            return null;
        }

        /// <summary>
        /// <para> ::  添加一个对象到对象池中  :: </para>
        /// </summary>
        /// <param name="key"> 外部存储的key </param>
        /// <param name="obj"> 外部添加的对象 </param>
        public static void Add(int key, T obj)
        {
            // Creates the list on first use; the cap is not checked on insertion.
            if (!_POOL.ContainsKey(key))
            {
                _POOL.Add(key, new List<T>());
            }
            List<T> list = _POOL[key];

            // 强安全保证：API安全判断
            if (list == null)
            {
                _POOL.Add(key, new List<T>());
            }

            // 避免重复添加
            if (!list.Contains(obj))
            {
                // List.Contains uses T's default equality, so an equal object already pooled is
                // not added twice.
                list.Add(obj);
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
                // Clearing here always disposes, because clearFlag is only true inside this
                // branch.
                Clear(key, clearFlag);
            }
            // A later Init for the same key replaces the cap.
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
                _POOL.Add(key, new List<T>());       // 安全转换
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
                List<T> list = _POOL[key];
                if (list != null)
                {
                    int size = GetSize(key);
                    // Removes from the end until Count equals the cap: a cap of 2 with 5 pooled
                    // disposes and drops the last 3. A key without a cap reads int.MaxValue, so
                    // nothing is removed.
                    int c = list.Count - size;
                    int index = 0;
                    while (c-- > 0)
                    {
                        index = list.Count - 1;
                        _dispose(list[index]);
                        list.RemoveAt(index);
                    }
                }
            }
        }

        /// <summary>
        /// <para> :: 全局GC :: </para>
        /// </summary>
        public static void GC()
        {
            // Trimming alters only lists, not the key set, so this enumeration stays valid.
            foreach (int key in _POOL.Keys)
            {
                GC(key);
            }
        }

        /// <summary>
        /// <para> :: 清除对象池内key对象 :: </para>
        /// </summary>
        /// <param name="disposeFlag"> 释放标记 </param>
        public static void Clear(int key, bool disposeFlag = false)
        {
            // An unknown key is ignored, and the key survives with an empty list.
            if (_POOL.ContainsKey(key))
            {
                List<T> list = _POOL[key];
                if (disposeFlag)
                {
                    foreach (T obj in list)
                    {
                        _dispose(obj);
                    }
                }
                list.Clear();
            }
        }

        /// <summary>
        /// <para> :: 清除对象池内所有对象 :: </para>
        /// </summary>
        /// <param name="disposeFlag"> 释放标记 </param>
        public static void Clear(bool disposeFlag = false)
        {
            // Without disposeFlag the objects are just released; every key is then removed from
            // _POOL, but caps stay in _SIZE.
            if (disposeFlag)
            {
                foreach (List<T> list in _POOL.Values)
                {
                    foreach (T obj in list)
                    {
                        _dispose(obj);
                    }
                    list.Clear();
                }
            }
            _POOL.Clear();
        }

        /// <summary>
        /// <para> :: 获取key池子的SIZE大小 :: </para>
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static int GetSize(int key)
        {
            // A key with no cap reports int.MaxValue, which makes GC leave it untouched.
            if (_SIZE.ContainsKey(key))
            {
                return _SIZE[key];
            }
            return int.MaxValue;
        }
        #endregion

        #region private methods

        /// <summary>
        /// Disposes IDisposable objects and destroys GameObjects; other objects are just dropped.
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

        #endregion

        /// <summary>
        /// Hides object.ToString for static use; prints each key with its count under an "ObjPool"
        /// header, the same header as the untyped pool.
        /// </summary>
        public new static string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("=============================\nObjPool : {");
            foreach (int key in _POOL.Keys)
            {
                List<T> values = _POOL[key];
                sb.AppendLine(key + " : " + values.Count);
            }
            sb.AppendLine("}");
            return sb.ToString();
        }
    }
}
