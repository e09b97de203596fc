// Stand-in for the Unity engine: Application (level loading), Input, PlayerPrefs, Resources, WWW and Ping.
// The host registers the levels and prefabs and sets the input; nothing here draws or plays anything.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate = -1;
        public static string dataPath = AppContext.BaseDirectory.TrimEnd('/');
        public static string loadedLevelName;
        /// <summary>What OpenURL was asked, in order.</summary>
        public static readonly List<string> openedURLs = new List<string>();
        public static bool quitRequested;

        private static string _persistentDataPath;
        /// <summary>From the setting UNITY_PERSISTENT_DATA_PATH, else a folder under the user's data folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                {
                    _persistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(_persistentDataPath))
                        _persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DeathMoto");
                }
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            // Unity's persistentDataPath cannot be set; here setting it also drops the loaded
            // PlayerPrefs so they are read again from the new folder.
            set { _persistentDataPath = value; PlayerPrefs.Reload(); }
        }

        /// <summary>
        /// Only records and logs the URL; unlike Unity, nothing is opened.
        /// </summary>
        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Debug.Log("Application.OpenURL(" + url + ")");
        }

        /// <summary>
        /// Only sets quitRequested and logs, unlike Unity, which ends the player; the program keeps
        /// running until its host checks the flag.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
            Debug.Log("Application.Quit()");
        }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        private static LogCallback logCallback;
        public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
        /// <summary>
        /// The stack trace passed is always empty, unlike Unity, which passes the trace of the log
        /// call.
        /// </summary>
        internal static void Logged(string text, LogType type) { if (logCallback != null) logCallback(text, string.Empty, type); }

        private sealed class Load { public string level; public bool additive; public AsyncOperation op; }
        private static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
        private static readonly List<Load> loads = new List<Load>();

        /// <summary>The host's part: the builder that makes a level's objects, standing in for its scene file.</summary>
        public static void RegisterLevel(string name, Action builder) { levels[name] = builder; }

        public static AsyncOperation LoadLevelAsync(string name) { return Queue(name, false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Queue(name, true); }

        /// <summary>Loads at once, as the player does with the first level.</summary>
        public static void LoadLevel(string name)
        {
            Load l = new Load { level = name, op = new AsyncOperation() };
            Finish(l);
        }

        private static AsyncOperation Queue(string name, bool additive)
        {
            if (!levels.ContainsKey(name)) throw new ArgumentException("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            Load l = new Load { level = name, additive = additive, op = new AsyncOperation() };
            loads.Add(l);
            return l.op;
        }

        /// <summary>Each frame a queued load gets further; at 90% the level is swapped in.</summary>
        internal static void RunLoads()
        {
            foreach (Load l in loads.ToArray())
            {
                if (l.op.progress < 0.9f) { l.op.progress = Math.Min(0.9f, l.op.progress + 0.3f); continue; }
                loads.Remove(l);
                Finish(l);
            }
        }

        private static void Finish(Load l)
        {
            if (!l.additive)
            {
                PlayerLoop.UnloadScene();
                loadedLevelName = l.level;
            }
            PlayerLoop.Build(levels[l.level]);
            l.op.progress = 1f;
            l.op.isDone = true;
        }

        internal static void ResetLoads() { loads.Clear(); }
    }

    public enum KeyCode { None, Escape, Home, Menu }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public float deltaTime;
        public TouchPhase phase;
    }

    /// <summary>The device's input, which the host sets: one touch, the accelerometer, keys and the mouse.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static Vector3 acceleration;
        private static Touch[] _touches = new Touch[0];
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static bool mouseDown, mouseUp;

        public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        /// <summary>
        /// Only button 0 is tracked; unlike Unity, any other button never reports down or up.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        /// <summary>A key pressed: down for the next frame.</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        /// <summary>A finger put down at a screen point; the mouse follows it, as on a phone.</summary>
        public static void BeginTouch(Vector2 position)
        {
            _touches = new[] { new Touch { position = position, phase = TouchPhase.Began, deltaTime = Time.deltaTime } };
            mousePosition = position;
            mouseDown = true;
        }

        public static void MoveTouch(Vector2 position)
        {
            if (_touches.Length == 0) return;
            _touches[0].deltaPosition = position - _touches[0].position;
            _touches[0].position = position;
            _touches[0].phase = TouchPhase.Moved;
            mousePosition = position;
        }

        public static void EndTouch()
        {
            if (_touches.Length == 0) return;
            _touches[0].phase = TouchPhase.Ended;
            mouseUp = true;
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            mouseDown = mouseUp = false;
            if (_touches.Length == 0) return;
            if (_touches[0].phase == TouchPhase.Ended) { _touches = new Touch[0]; return; }
            _touches[0].phase = TouchPhase.Stationary;
            _touches[0].deltaPosition = Vector2.zero;
            _touches[0].deltaTime = Time.deltaTime;
        }

        internal static void Clear()
        {
            _touches = new Touch[0];
            keysDown.Clear();
            mouseDown = mouseUp = false;
            acceleration = Vector3.zero;
        }
    }

    /// <summary>Ints, floats and strings by key; Save writes them under persistentDataPath, where the next run reads them.</summary>
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store store;
        private static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Store Data
        {
            get
            {
                if (store == null)
                    store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
                return store;
            }
        }

        internal static void Reload() { store = null; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { int v; return Data.ints.TryGetValue(key, out v) ? v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { float v; return Data.floats.TryGetValue(key, out v) ? v : defaultValue; }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { string v; return Data.strings.TryGetValue(key, out v) ? v : defaultValue; }

        public static void SetInt(string key, int value) { DeleteKey(key); Data.ints[key] = value; }
        public static void SetFloat(string key, float value) { DeleteKey(key); Data.floats[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); Data.strings[key] = value; }

        public static void DeleteKey(string key) { Data.ints.Remove(key); Data.floats.Remove(key); Data.strings.Remove(key); }
        public static void DeleteAll() { store = new Store(); }
        /// <summary>
        /// Unlike Unity, which also saves when the player quits, nothing is written until Save is
        /// called.
        /// </summary>
        public static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(Data)); }
    }

    /// <summary>Load(name): an object the host registered under that name, else a TextAsset from a file under Resources/ beside the program.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        /// <summary>The host's part: a prefab or clip under a name. A registered prefab is not part of the scene.</summary>
        public static void Register(string name, Object obj)
        {
            registered[name] = obj;
            GameObject go = obj as GameObject;
            if (go == null) return;
            foreach (Transform t in go.transform.Subtree())
            {
                t.gameObject.isAsset = true;
                PlayerLoop.objects.Remove(t.gameObject);
            }
        }

        public static Object Load(string path)
        {
            Object o;
            if (registered.TryGetValue(path, out o)) return o;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? string.Empty);
            if (!Directory.Exists(dir)) return null;
            // The first file with that base name, whatever its extension, comes back as a
            // TextAsset, even where Unity would load another asset type.
            foreach (string f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
            {
                byte[] bytes = File.ReadAllBytes(f);
                return new TextAsset { name = Path.GetFileName(path), bytes = bytes, text = Encoding.UTF8.GetString(bytes) };
            }
            return null;
        }
    }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    /// <summary>http(s) through HttpClient (which honours the proxy environment variables), file:// and jar:file://archive!/entry.</summary>
    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Task task;
        private string _error;
        private byte[] _bytes = new byte[0];
        public readonly string url;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Task.Run(() => Fetch(form));
        }

        private async Task Fetch(WWWForm form)
        {
            try
            {
                if (url.StartsWith("jar:file://"))
                {
                    string[] parts = url.Substring("jar:file://".Length).Split(new[] { "!/" }, 2, StringSplitOptions.None);
                    using (ZipArchive zip = ZipFile.OpenRead(parts[0]))
                    {
                        ZipArchiveEntry entry = zip.GetEntry(parts[1]);
                        if (entry == null) { _error = "404 Not Found"; return; }
                        using (MemoryStream ms = new MemoryStream())
                        {
                            using (Stream s = entry.Open()) s.CopyTo(ms);
                            _bytes = ms.ToArray();
                        }
                    }
                }
                else if (url.StartsWith("file://"))
                {
                    _bytes = File.ReadAllBytes(url.Substring("file://".Length));
                }
                else
                {
                    HttpResponseMessage r = form == null
                        ? await client.GetAsync(url)
                        : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                    if (!r.IsSuccessStatusCode) { _error = (int)r.StatusCode + " " + r.ReasonPhrase; return; }
                    _bytes = await r.Content.ReadAsByteArrayAsync();
                }
            }
            catch (Exception e)
            {
                _error = e.Message;
                _bytes = new byte[0];
            }
        }

        public bool isDone { get { return task.IsCompleted; } }
        public string error { get { return isDone ? _error : null; } }
        public byte[] bytes { get { return isDone ? _bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        /// <summary>
        /// Empty: unlike Unity's Dispose, it does not abort a running download.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>A real ICMP echo. The setting UNITY_PING_ADDRESS (default 127.0.0.1) replaces the address asked for,
    /// so that no run pings an address fixed in the code.</summary>
    public sealed class Ping
    {
        private System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
        public readonly string ip;
        public int time = -1;
        public bool isDone { get; private set; }

        /// <summary>
        /// Unlike Unity's Ping, ip reports the replacement address, not the one passed in.
        /// </summary>
        public Ping(string address)
        {
            string setting = Environment.GetEnvironmentVariable("UNITY_PING_ADDRESS");
            ip = string.IsNullOrEmpty(setting) ? "127.0.0.1" : setting;
            System.Net.NetworkInformation.Ping p = ping;
            p.SendPingAsync(ip, 2000).ContinueWith(t =>
            {
                if (t.IsCompletedSuccessfully && t.Result.Status == System.Net.NetworkInformation.IPStatus.Success)
                {
                    time = (int)t.Result.RoundtripTime;
                    isDone = true;
                }
            });
        }

        public void DestroyPing()
        {
            if (ping != null) ping.Dispose();
            ping = null;
        }
    }
}
