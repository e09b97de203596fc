// Stand-in for the Unity engine: the player loop on a simulated clock, driven by the host one frame at a time.
// Start, Update, Invoke, coroutines, level loads and deferred Destroy, as the Unity player orders them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// A static, host-stepped player loop: each Frame call advances a fixed-step clock, then
    /// dispatches Start, Invoke, Update and coroutines by reflection over the shared objects list,
    /// then runs level loads and queued destroys.
    /// </summary>
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static int suspend;

        internal sealed class Invocation { public MonoBehaviour owner; public string method; public float at; public float repeat; }
        internal sealed class Routine { public MonoBehaviour owner; public Stack<IEnumerator> stack = new Stack<IEnumerator>(); public object wait; public Coroutine handle; }

        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        /// <summary>Runs one frame: clock, Start, Invoke, Update, coroutines, level loads, Destroy.</summary>
        public static void Frame()
        {
            Time.Advance();
            List<Behaviour> all = Behaviours();
            foreach (Behaviour b in all)
                if (!b.started && b.enabled && b.gameObject.activeInHierarchy) { b.started = true; Call(b, "Start"); }
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.at > Time.time || !invokes.Contains(i)) continue;
                if (i.repeat > 0) i.at += i.repeat; else invokes.Remove(i);
                if (i.owner) Call(i.owner, i.method);
                else invokes.Remove(i);
            }
            foreach (Behaviour b in Behaviours())
                if (b.started && b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) Call(b, "Update");
            foreach (Routine r in routines.ToArray())
                if (routines.Contains(r) && Ready(r.wait)) Step(r);
            Application.RunLoads();
            FlushDestroy();
            Input.EndFrame();
        }

        /// <summary>Builds a level: its objects wake only once the builder has made them all, as a scene loads.</summary>
        internal static void Build(Action builder)
        {
            int first = objects.Count;
            suspend++;
            try { builder(); }
            finally { suspend--; }
            foreach (GameObject go in objects.GetRange(first, objects.Count - first).ToArray())
                if (go.activeInHierarchy) go.Activated();
        }

        /// <summary>Destroys every object, kept ones too, and drops pending calls: a new player.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) DestroyNow(go);
            objects.Clear();
            invokes.Clear();
            routines.Clear();
            destroyQueue.Clear();
            Application.ResetLoads();
            Input.Clear();
        }

        private static List<Behaviour> Behaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is Behaviour) list.Add((Behaviour)c);
            return list;
        }

        internal static void UnloadScene()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.transform.root.gameObject.keep && !go.destroyed) DestroyNow(go);
        }

        private static void FlushDestroy()
        {
            Object[] queue = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (Object o in queue)
            {
                if (!o) continue;
                if (o is GameObject) DestroyNow((GameObject)o);
                else if (o is Component) DestroyComponent((Component)o);
                else o.destroyed = true;
            }
        }

        private static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            if (go.activeInHierarchy)
                go.ChangeActive(() => go.activeSelf_ = false);
            foreach (Transform t in go.transform.Subtree())
            {
                foreach (Component c in t.gameObject.components.ToArray()) DestroyComponent(c);
                t.gameObject.destroyed = true;
                objects.Remove(t.gameObject);
            }
            go.transform.Attach(null);
        }

        private static void DestroyComponent(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null)
            {
                if (b.enableFired) { b.enableFired = false; Call(b, "OnDisable"); }
                if (b.awoken) Call(b, "OnDestroy");
                routines.RemoveAll(r => ReferenceEquals(r.owner, b));
                invokes.RemoveAll(i => ReferenceEquals(i.owner, b));
            }
            c.destroyed = true;
            if (!(c is Transform)) c.gameObject.components.Remove(c);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + time, repeat = repeat });
        }

        /// <summary>Calls a method of any visibility by name, as Unity's messages do; exceptions are logged, not thrown.</summary>
        internal static void Call(Behaviour target, string name, object arg = null)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new object[] { arg };
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        private static MethodInfo Find(Type type, string name)
        {
            string key = type.FullName + "." + name;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
            methods[key] = m;
            return m;
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator e)
        {
            Routine r = new Routine { owner = owner, handle = new Coroutine() };
            r.stack.Push(e);
            routines.Add(r);
            Step(r);
            return r.handle;
        }

        private static bool Ready(object wait)
        {
            if (wait == null) return true;
            if (wait is WaitForSeconds) return Time.time >= ((WaitForSeconds)wait).until;
            if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
            if (wait is WWW) return ((WWW)wait).isDone;
            if (wait is Coroutine) return ((Coroutine)wait).done;
            return true;
        }

        private static void Step(Routine r)
        {
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; r.stack.Clear(); break; }
                if (!more) { r.stack.Pop(); continue; }
                object cur = top.Current;
                if (cur is IEnumerator) { r.stack.Push((IEnumerator)cur); continue; }
                if (cur is WaitForSeconds) ((WaitForSeconds)cur).until = Time.time + ((WaitForSeconds)cur).seconds;
                r.wait = cur;
                return;
            }
            r.handle.done = true;
            routines.Remove(r);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction { internal bool done; }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; } = 1f / 30f;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            // Each frame advances by a fixed step, 1/targetFrameRate or 1/30 s, with no link to
            // real time, unlike Unity's measured frame time.
            deltaTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
            time += deltaTime;
            frameCount++;
        }
    }
}
