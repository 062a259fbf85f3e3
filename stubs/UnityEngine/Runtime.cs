// Stand-in for Unity's runtime services (UnityEngine): time, input, screen, application, logging,
// PlayerPrefs, web requests and scene loading. Input and the screen size are set by the host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// With no timeScale in this stub, the unscaled step always equals deltaTime; in Unity they
        /// differ whenever Time.timeScale is not 1.
        /// </summary>
        public static float unscaledDeltaTime => deltaTime;
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            deltaTime = step;
            time += step;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    /// <summary>The host presses and releases keys and the mouse; each state lasts one frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        private static readonly HashSet<int> _mouseUp = new HashSet<int>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => _up.Contains(key);
        public static bool GetMouseButtonUp(int button) => _mouseUp.Contains(button);

        public static void PressKey(KeyCode key) => _down.Add(key);
        public static void ReleaseKey(KeyCode key) => _up.Add(key);
        public static void ReleaseMouseButton(int button) => _mouseUp.Add(button);

        internal static void EndFrame()
        {
            _down.Clear();
            _up.Clear();
            _mouseUp.Clear();
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 2436;
        public static int height { get; private set; } = 1125;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The new size applies at once and fullscreen is ignored; Unity switches resolution
            // only when the current frame ends.
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum SystemLanguage
    {
        English,
        French,
        German,
        Italian,
        Unknown
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceivedThreaded;

        public static int targetFrameRate { get; set; }

        /// <summary>
        /// Fixed here; Unity reads the version from the player settings.
        /// </summary>
        public static string version => "1.0";

        /// <summary>The setting UNITY_PERSISTENT_DATA_PATH points it anywhere; else a folder in the user's data.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "tripeaks-game");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                // Only four languages are known, so any other locale, such as es-ES, gives
                // Unknown, where Unity would name that language.
                switch (PreciseLocaleId.Substring(0, 2))
                {
                    case "en": return SystemLanguage.English;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "it": return SystemLanguage.Italian;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        /// <summary>This machine's language as an id like en-US, from the locale settings; en-US where none is set.</summary>
        internal static string PreciseLocaleId
        {
            get
            {
                var locale = new[] { "LC_ALL", "LC_MESSAGES", "LANG" }.Select(Environment.GetEnvironmentVariable).FirstOrDefault(a => !string.IsNullOrEmpty(a));
                locale = locale?.Split('.', '@')[0].Replace('_', '-');
                return string.IsNullOrEmpty(locale) || locale.Length < 2 || locale == "C" || locale == "POSIX" ? "en-US" : locale;
            }
        }

        /// <summary>
        /// Only prints the URL; Unity opens it in the browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Engine.Print("Application. OpenURL: " + url);

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
    }

    public static class SystemInfo
    {
        public static string deviceModel => RuntimeInformation.OSArchitecture + " " + Environment.MachineName;
        public static string deviceName => Environment.MachineName;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        /// <summary>
        /// A hash of the machine name, not a hardware id as in Unity, so machines with the same
        /// name share it.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName.Aggregate(17, (hash, a) => hash * 31 + a).ToString("x8");
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message?.ToString(), string.Empty, LogType.Log);
        public static void LogError(object message) => Write(message?.ToString(), Environment.StackTrace, LogType.Error);
        public static void LogException(Exception exception) => Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);

        private static void Write(string message, string stackTrace, LogType type)
        {
            Engine.Print(type == LogType.Log ? message : type + ": " + message + (type == LogType.Exception ? "\n" + stackTrace : string.Empty));
            Application.RaiseLog(message, stackTrace, type);
        }
    }

    /// <summary>Kept in a JSON file in the persistent data path, written on every change.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => HasKey(key) ? int.Parse(Values[key], CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => HasKey(key) ? float.Parse(Values[key], CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => HasKey(key) ? Values[key] : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, value ?? string.Empty);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Save();
            }
        }

        private static void Set(string key, string value)
        {
            // Every change is written to disk at once, while Unity keeps changes in memory until
            // Save or quitting.
            Values[key] = value;
            Save();
        }

        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
    }

    /// <summary>Reads a file or an http(s) URL; http requests run in the background.</summary>
    public sealed class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Task<byte[]> _task;
        private readonly string _url;

        public WWW(string url)
        {
            _url = url;
            _task = url.StartsWith("http://") || url.StartsWith("https://")
                ? _client.GetByteArrayAsync(url)
                : ReadFile(FilePath(url));
        }

        private static Task<byte[]> ReadFile(string path)
        {
            try
            {
                return Task.FromResult(File.ReadAllBytes(path));
            }
            catch (Exception e)
            {
                return Task.FromException<byte[]>(e);
            }
        }

        /// <summary>A relative file URL, like file:Resources/a.json, is read from the game's folder.</summary>
        private static string FilePath(string url)
        {
            var path = url.StartsWith("file://") ? new Uri(url).LocalPath : url.StartsWith("file:") ? url.Substring(5) : url;
            return Path.IsPathRooted(path) ? path : Path.Combine(AppContext.BaseDirectory, path);
        }

        public override bool keepWaiting => !_task.IsCompleted;
        public string error => _task.IsFaulted ? _task.Exception.GetBaseException().Message : null;
        public byte[] bytes => _task.IsCompletedSuccessfully ? _task.Result : null;
        public string text => bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes);
        /// <summary>
        /// Gives a new placeholder named after the URL on each read; Unity decodes the downloaded
        /// bytes into an image.
        /// </summary>
        public Texture2D texture => new Texture2D { name = _url };
    }

    public class AsyncOperation : YieldInstruction
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenuAttribute : Attribute
    {
        public AddComponentMenuAttribute(string menuName) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene the host registered for this build index, loaded at the end of the frame.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            Engine.LoadSceneLater(sceneBuildIndex);
            // The returned operation has no progress or isDone, unlike Unity's.
            return new AsyncOperation();
        }
    }
}
