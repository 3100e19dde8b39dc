// Stand-in for Unity's runtime services: Time, Debug, Application, Screen, Input, Resources, PlayerPrefs, SystemInfo,
// WWW and the platform enums. Settings come from environment variables (see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1f;
        internal static int frameCount { get; set; }
        internal static float realtimeSinceStartup { get; set; }
        /// <summary>Seconds since the last Application.LoadLevel (or the start).</summary>
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        internal static float levelLoadTime;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        /// <summary>
        /// DrawLine, DrawRay and Break have empty bodies here, whereas Unity draws the lines in the
        /// Scene view and Break pauses the Editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void Break() { }
    }

    public enum RuntimePlatform { Android, IPhonePlayer }
    public enum SystemLanguage { English, Chinese, Japanese, Korean, Russian, German, Italian, Portuguese }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static int targetFrameRate = -1;
        /// <summary>
        /// This is always Android here, whereas Unity reports the platform the player is running
        /// on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get; private set; }
        public static NetworkReachability internetReachability { get; private set; }
        public static string persistentDataPath { get; private set; }
        public static string loadedLevelName { get; private set; } = "";

        static Application() { ReadSettings(); }

        /// <summary>STANDIN_DATA_PATH, STANDIN_LANGUAGE (a SystemLanguage name) and STANDIN_NETWORK (none, carrier or wifi).</summary>
        internal static void ReadSettings()
        {
            persistentDataPath = Environment.GetEnvironmentVariable("STANDIN_DATA_PATH")
                ?? Path.Combine(Path.GetTempPath(), "standin-data");
            Directory.CreateDirectory(persistentDataPath);
            string lang = Environment.GetEnvironmentVariable("STANDIN_LANGUAGE");
            systemLanguage = lang != null && Enum.TryParse(lang, true, out SystemLanguage l) ? l : SystemLanguage.English;
            switch ((Environment.GetEnvironmentVariable("STANDIN_NETWORK") ?? "wifi").ToLowerInvariant())
            {
                case "none": internetReachability = NetworkReachability.NotReachable; break;
                case "carrier": internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork; break;
                default: internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; break;
            }
        }

        /// <summary>There are no scenes: the level is recorded and, at the end of the frame, every object not kept is destroyed.</summary>
        public static void LoadLevel(string name)
        {
            loadedLevelName = name;
            Engine.levelToLoad = name;
            Time.levelLoadTime = Time.time;
        }

        /// <summary>An additive load adds nothing here; the operation is done at once.</summary>
        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            loadedLevelName = name;
            return new AsyncOperation();
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool isDone { get { return true; } }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        static int pendingWidth, pendingHeight;
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }

        static Screen() { ReadSettings(); }

        /// <summary>STANDIN_SCREEN as WIDTHxHEIGHT, 960x640 by default.</summary>
        internal static void ReadSettings()
        {
            string[] parts = (Environment.GetEnvironmentVariable("STANDIN_SCREEN") ?? "960x640").Split('x');
            width = int.Parse(parts[0]);
            height = int.Parse(parts[1]);
            pendingWidth = 0;
        }

        /// <summary>As in Unity, the new size holds from the end of the frame.</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The fullscreen argument is ignored here, whereas Unity switches fullscreen mode with
            // it.
            pendingWidth = width;
            pendingHeight = height;
        }

        internal static void ApplyResolution()
        {
            if (pendingWidth == 0) return;
            width = pendingWidth;
            height = pendingHeight;
            pendingWidth = 0;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None, Space, F }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    /// <summary>No device: the touches and keys the frame driver was given for this frame (Engine.Touch, Engine.Press).</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static Touch[] touches { get; internal set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    }

    public enum iPhoneGeneration { Unknown, iPhone3GS }
    public static class iPhoneSettings
    {
        /// <summary>
        /// This is always Unknown here, whereas Unity reports the device's generation.
        /// </summary>
        public static iPhoneGeneration generation { get { return iPhoneGeneration.Unknown; } }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            // One data folder is one device: its save and PlayerPrefs are that device's.
            get { return BitConverter.ToString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + Application.persistentDataPath))).Replace("-", "").ToLowerInvariant(); }
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class AudioClip : Object { }

    /// <summary>Serves the files under Resources/ beside the program: a TextAsset for any file at that path, whatever its extension.</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path)
        {
            if (cache.TryGetValue(path, out Object found)) return found;
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)).OrderBy(f => f).FirstOrDefault()
                : null;
            if (file == null) return null;
            TextAsset asset = new TextAsset { text = File.ReadAllText(file) };
            asset.name = Path.GetFileName(path);
            cache[path] = asset;
            return asset;
        }

        public static Object Load(string path, Type type)
        {
            Object o = Load(path);
            // Load only ever makes TextAssets, so asking for Texture2D or AudioClip gives null
            // even when the file exists, whereas Unity would load an asset of that type.
            return o != null && type.IsInstanceOfType(o) ? o : null;
        }

        /// <summary>
        /// Nothing is unloaded here and the cache keeps every asset, whereas Unity frees the assets
        /// that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    /// <summary>Kept as JSON in PlayerPrefs.json under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        internal static void Reload() { values = null; }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static string GetString(string key) { return Values.TryGetValue(key, out string v) ? v : ""; }
        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // The file is rewritten on every SetString, whereas Unity keeps changes in memory
            // until PlayerPrefs.Save or quit.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    /// <summary>A real HTTP request; yielding it in a coroutine waits until it ends.</summary>
    public sealed class WWW : YieldInstruction
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        readonly Task task;
        string body = "", failure;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            task = Fetch(ToStandIn(url), form);
        }

        /// <summary>STANDIN_GAME_SERVER (http://HOST:PORT), when set, takes the requests addressed to the game's server.</summary>
        static string ToStandIn(string url)
        {
            string standIn = Environment.GetEnvironmentVariable("STANDIN_GAME_SERVER");
            Uri uri = new Uri(url);
            return standIn != null && uri.Host == "game-server.example" ? new Uri(new Uri(standIn), uri.PathAndQuery).ToString() : url;
        }

        async Task Fetch(string url, WWWForm form)
        {
            try
            {
                HttpResponseMessage response = form == null
                    ? await client.GetAsync(url)
                    : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                body = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception ex)
            {
                failure = ex.InnerException?.Message ?? ex.Message;
            }
        }

        internal bool isDone { get { return task.IsCompleted; } }
        public string text { get { return isDone ? body : ""; } }
        public string error { get { return isDone ? failure : null; } }
    }

    public static class GUI
    {
        internal static string clicked;

        /// <summary>Nothing is drawn: true for the first button drawn with the text clicked this frame (Engine.Click).</summary>
        public static bool Button(Rect position, string text)
        {
            if (text == null || text != clicked) return false;
            clicked = null;
            return true;
        }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
