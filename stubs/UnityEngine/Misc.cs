// Stand-in for the rest of the Unity engine's API that the game calls (the engine does not run
// here): assets, audio without sound, PlayerPrefs and persistentDataPath in one folder, Debug on
// stderr, WWW on HttpClient (which honours the http_proxy variable).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; } = string.Empty;
    }

    /// <summary>空白占位图</summary>
    public class Sprite : Object { }

    /// <summary>空白占位音频</summary>
    public class AudioClip : Object
    {
    }

    /// <summary>不出声的音源：播放立即结束</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool playOnAwake = true;
        public bool loop;
        /// <summary>
        /// The stub never reports playing and Play does nothing, whereas a Unity source that is
        /// playing reports true until its clip ends.
        /// </summary>
        public bool isPlaying => false;
        public void Play() { }
        public void Stop() { }
    }

    public static class Resources
    {
        /// <summary>Resources 文件夹：随程序输出复制的 Assets/Resources</summary>
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path) => Load(path, null);

        public static Object Load(string path, Type type)
        {
            string file = FindFile(path);
            // With no type given, any matching file loads as a TextAsset and a path with no file
            // gives a blank GameObject.
            if (type == typeof(TextAsset) || (type == null && file != null))
            {
                if (file == null) return null;
                return new TextAsset { name = System.IO.Path.GetFileName(path), text = File.ReadAllText(file) };
            }
            // A path with no matching file still yields a blank object of the requested type here,
            // whereas Unity's Resources.Load returns null for a missing asset.
            return Blank(type ?? typeof(GameObject), System.IO.Path.GetFileName(path));
        }

        private static string FindFile(string path)
        {
            var dir = System.IO.Path.GetDirectoryName(System.IO.Path.Combine(Root, path));
            if (!Directory.Exists(dir)) return null;
            // The first file whose name matches, with any extension, is taken.
            foreach (var f in Directory.GetFiles(dir, System.IO.Path.GetFileName(path) + ".*")) return f;
            return null;
        }

        // 预制件为场景外的空物体，图与声音为空白占位
        internal static Object Blank(Type type, string name)
        {
            // A blank prefab is kept out of the scene, so its scripts never run until Instantiate
            // makes a clone in the scene.
            if (type == typeof(GameObject)) return new GameObject(name, false);
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }
    }

    public static class Application
    {
        /// <summary>本机的存档目录：HEADMASTER_DATA，否则用户目录下的 .headmaster</summary>
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("HEADMASTER_DATA");
                if (string.IsNullOrEmpty(dir))
                    dir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".headmaster");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
    }

    public enum RuntimePlatform { LinuxPlayer = 13, IPhonePlayer = 8 }

    public static class PlayerPrefs
    {
        private static string _file;
        private static Dictionary<string, JsonElement> _data;

        private static Dictionary<string, JsonElement> Data
        {
            get
            {
                var file = System.IO.Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (_data == null || _file != file)
                {
                    _file = file;
                    _data = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
                        : new Dictionary<string, JsonElement>();
                }
                return _data;
            }
        }

        private static void Set(string key, object value)
        {
            // Every set writes the whole file at once, whereas Unity writes PlayerPrefs to disk
            // only on Save or on quit.
            Data[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static bool HasKey(string key) => Data.ContainsKey(key);

        public static int GetInt(string key, int default_value = 0) =>
            Data.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : default_value;

        public static string GetString(string key, string default_value = "") =>
            Data.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : default_value;

        public static void DeleteKey(string key)
        {
            Data.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Data.Clear();
            Save();
        }

        public static void Save()
        {
            var data = Data;
            File.WriteAllText(_file, JsonSerializer.Serialize(data));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public static Color red => new Color(1, 0, 0);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();
        public static int Range(int min, int max) => max <= min ? min : _random.Next(min, max);
        public static float Range(float min, float max) => min + (float)_random.NextDouble() * (max - min);
    }

    public class NetworkPlayer
    {
        /// <summary>
        /// The address is fixed to loopback here, unlike Unity, which reports the machine's own
        /// address.
        /// </summary>
        public string ipAddress => "127.0.0.1";
    }

    public static class Network
    {
        public static NetworkPlayer player { get; } = new NetworkPlayer();
    }

    public static class SystemInfo
    {
        /// <summary>本机的标识：存档目录下 device.id 中的 GUID</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var file = System.IO.Path.Combine(Application.persistentDataPath, "device.id");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }
    }

    /// <summary>GET 请求：HttpClient 在后台完成，协程等 isDone</summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Task<string> _task;

        public WWW(string url)
        {
            this.url = url;
            _task = _client.GetStringAsync(url);
        }

        public string url { get; }
        public bool isDone => _task.IsCompleted;
        public string text => _task.IsCompletedSuccessfully ? _task.Result : string.Empty;
        public string error => !_task.IsCompleted ? null : _task.IsCompletedSuccessfully ? null : _task.Exception?.GetBaseException().Message ?? "canceled";

        public static string EscapeURL(string s) => System.Net.WebUtility.UrlEncode(s);

        public void Dispose() { }
    }
}
