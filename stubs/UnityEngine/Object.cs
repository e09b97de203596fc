// Stand-in for the Unity engine (UnityEngine): objects, components and the scene graph.
// A plain replacement that lets the game's scripts run; no renderer, physics or audio device behind it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string _name = string.Empty;
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        /// <summary>
        /// Gives the short type name, e.g. "Car0 (GameObject)", whereas Unity prints the namespace
        /// as well, as in "Car0 (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject ?? ((Component)original).gameObject;
            GameObject copy = go.Clone();
            return original is GameObject ? (Object)copy : copy.GetComponent(original.GetType());
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            // The delay t is ignored in this stub: the object is queued at once, whereas Unity
            // destroys it only after t seconds.
            if (!IsNull(obj)) PlayerLoop.destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keep = true;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in PlayerLoop.objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in PlayerLoop.objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                Component c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf_ = true;
        internal bool isAsset;
        internal bool keep;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            PlayerLoop.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public bool activeSelf { get { return activeSelf_; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset || !activeSelf_) return false;
                Transform p = transform.parentRaw;
                return ReferenceEquals(p, null) || p.gameObject.activeInHierarchy;
            }
        }

        /// <summary>Unity 4: set changes this object's own flag, get tells whether it is active in the hierarchy.</summary>
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            ChangeActive(() => activeSelf_ = value);
        }

        public void SetActiveRecursively(bool state)
        {
            ChangeActive(() => { foreach (Transform t in transform.Subtree()) t.gameObject.activeSelf_ = state; });
        }

        internal void ChangeActive(Action change)
        {
            List<Transform> tree = transform.Subtree();
            bool[] before = new bool[tree.Count];
            for (int i = 0; i < tree.Count; i++) before[i] = tree[i].gameObject.activeInHierarchy;
            change();
            for (int i = 0; i < tree.Count; i++)
            {
                GameObject go = tree[i].gameObject;
                bool now = go.activeInHierarchy;
                if (now && !before[i]) go.Activated();
                else if (!now && before[i]) go.Deactivated();
            }
        }

        internal void Activated()
        {
            if (PlayerLoop.suspend > 0) return;
            foreach (Component c in components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && !b.awoken && activeInHierarchy) { b.awoken = true; PlayerLoop.Call(b, "Awake"); }
            }
            foreach (Component c in components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.enabled && !b.enableFired && activeInHierarchy) { b.enableFired = true; PlayerLoop.Call(b, "OnEnable"); }
            }
        }

        internal void Deactivated()
        {
            foreach (Component c in components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.enableFired) { b.enableFired = false; PlayerLoop.Call(b, "OnDisable"); }
            }
            PlayerLoop.routines.RemoveAll(r => ReferenceEquals(r.owner.gameObject, this));
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Behaviour b = c as Behaviour;
            if (b != null && activeInHierarchy && PlayerLoop.suspend == 0) Activated();
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }

        public T[] GetComponents<T>() where T : class
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
                if (!c.destroyed && c is T) list.Add(c as T);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>() where T : class { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
        {
            List<T> list = new List<T>();
            foreach (Transform t in transform.Subtree())
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                list.AddRange(t.gameObject.GetComponents<T>());
            }
            return list.ToArray();
        }
        public T GetComponentInChildren<T>() where T : class
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) PlayerLoop.Call((Behaviour)c, methodName, value);
        }
        public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null); }
        public void SendMessageUpwards(string methodName, object value)
        {
            for (Transform t = transform; !ReferenceEquals(t, null); t = t.parentRaw)
                t.gameObject.SendMessage(methodName, value);
        }

        /// <summary>"/A/B" from a root, "A/B" or "B" anywhere; active objects only.</summary>
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in PlayerLoop.objects.ToArray())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parentRaw;
                    match = !ReferenceEquals(t, null) && t.name == parts[i];
                }
                if (match && rooted && !ReferenceEquals(t.parentRaw, null)) match = false;
                if (match) return go;
            }
            return null;
        }

        internal GameObject Clone()
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject copy;
            PlayerLoop.suspend++;
            try
            {
                copy = CloneTree(this, null, map);
                foreach (KeyValuePair<object, object> pair in map)
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            finally { PlayerLoop.suspend--; }
            copy.name = name + "(Clone)";
            if (copy.activeInHierarchy)
                foreach (Transform t in copy.transform.Subtree()) t.gameObject.Activated();
            return copy;
        }

        private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.name);
            go.tag = src.tag;
            go.activeSelf_ = src.activeSelf_;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyLocal(src.transform);
            if (!ReferenceEquals(parent, null)) go.transform.Attach(parent);
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        private static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            // Copies every instance field, private and non-serializable ones included, whereas
            // Unity's Instantiate copies only serialized fields and leaves the others at their
            // defaults.
            for (Type t = src.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                                              | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(src);
                    object mapped;
                    if (v != null && map.TryGetValue(v, out mapped)) v = mapped;
                    f.SetValue(dst, v);
                }
            }
            if (src is Behaviour) ((Behaviour)dst).enabledRaw = ((Behaviour)src).enabledRaw;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public Collider collider { get { return gameObject.collider; } }
        public Renderer renderer { get { return gameObject.renderer; } }

        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() where T : class { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : class { return gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
        public void SendMessageUpwards(string methodName) { gameObject.SendMessageUpwards(methodName); }
        public void SendMessageUpwards(string methodName, object value) { gameObject.SendMessageUpwards(methodName, value); }
    }

    public class Behaviour : Component
    {
        internal bool enabledRaw = true;
        internal bool awoken, enableFired, started;

        public bool enabled
        {
            get { return enabledRaw; }
            set
            {
                if (enabledRaw == value) return;
                enabledRaw = value;
                if (!awoken || PlayerLoop.suspend > 0 || !gameObject.activeInHierarchy) return;
                if (value && !enableFired) { enableFired = true; PlayerLoop.Call(this, "OnEnable"); }
                else if (!value && enableFired) { enableFired = false; PlayerLoop.Call(this, "OnDisable"); }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke(string methodName) { PlayerLoop.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName); }
        public bool IsInvoking(string methodName) { return PlayerLoop.invokes.Exists(i => ReferenceEquals(i.owner, this) && i.method == methodName); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return new Coroutine();
            }
            return PlayerLoop.StartRoutine(this, routine);
        }
    }

    public sealed class Transform : Component, IEnumerable
    {
        internal Transform parentRaw;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        private Vector3 localEuler;

        internal List<Transform> Subtree()
        {
            List<Transform> list = new List<Transform>();
            list.Add(this);
            for (int i = 0; i < list.Count; i++) list.AddRange(list[i].children);
            return list;
        }

        internal void CopyLocal(Transform src)
        {
            localPosition = src.localPosition;
            localScale = src.localScale;
            localEuler = src.localEuler;
        }

        internal void Attach(Transform parent)
        {
            if (!ReferenceEquals(parentRaw, null)) parentRaw.children.Remove(this);
            parentRaw = parent;
            if (!ReferenceEquals(parent, null)) parent.children.Add(this);
        }

        /// <summary>Setting the parent keeps the world pose, as Unity does.</summary>
        public Transform parent
        {
            get { return parentRaw; }
            set
            {
                if (ReferenceEquals(parentRaw, value)) return;
                Vector3 pos = position;
                Quaternion rot = rotation;
                Vector3 scale = lossyScale;
                gameObject.ChangeActive(() =>
                {
                    Attach(value);
                    position = pos;
                    rotation = rot;
                    Vector3 ps = ReferenceEquals(value, null) ? Vector3.one : value.lossyScale;
                    localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                });
            }
        }

        private static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (!ReferenceEquals(t.parentRaw, null)) t = t.parentRaw;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in t.children)
                    if (c.name == part && !c.destroyed) { found = c; break; }
                if (ReferenceEquals(found, null)) return null;
                t = found;
            }
            return t;
        }
        public Transform FindChild(string name) { return Find(name); }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScale;
                for (Transform p = parentRaw; !ReferenceEquals(p, null); p = p.parentRaw) s = Vector3.Scale(s, p.localScale);
                return s;
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = ReferenceEquals(parentRaw, null) ? localPosition : parentRaw.TransformPoint(localPosition);
            return local + rotation * Vector3.Scale(lossyScale, p);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        public Vector3 position
        {
            get { return ReferenceEquals(parentRaw, null) ? localPosition : parentRaw.TransformPoint(localPosition); }
            set { localPosition = ReferenceEquals(parentRaw, null) ? value : parentRaw.InverseTransformPoint(value); }
        }

        private bool ParentUnrotated { get { return ReferenceEquals(parentRaw, null) || parentRaw.rotation == Quaternion.identity; } }

        public Vector3 localEulerAngles
        {
            get { return Quaternion.NormalizeAngles(localEuler); }
            set { localEuler = value; }
        }
        public Quaternion localRotation
        {
            get { return Quaternion.Euler(localEuler); }
            set { localEuler = value.eulerAngles; }
        }
        public Quaternion rotation
        {
            get { return ReferenceEquals(parentRaw, null) ? localRotation : parentRaw.rotation * localRotation; }
            set { localRotation = ReferenceEquals(parentRaw, null) ? value : Quaternion.Inverse(parentRaw.rotation) * value; }
        }
        public Vector3 eulerAngles
        {
            get { return ParentUnrotated ? localEulerAngles : rotation.eulerAngles; }
            set { if (ParentUnrotated) localEuler = value; else rotation = Quaternion.Euler(value); }
        }

        public void Translate(Vector3 translation) { position += rotation * translation; }
    }
}
