// Plain stand-in for Unity (time, input, application, prefs, resources, debug, scenes), written from what the scripts call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// This is static state that the engine loop advances each frame. It holds the clock and frame
    /// count, and input that is buffered, then exposed between BeginFrame and EndFrame. Preferences
    /// are kept in a JSON file under persistentDataPath. Assets are read from a Resources folder
    /// beside the program and cached by path and type.
    /// </summary>
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        JoystickButton0 = 330,
        JoystickButton14 = 344
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Touch[] pendingTouches = new Touch[0], current = new Touch[0];
        internal static Vector2? pendingClick;
        internal static bool mouseDown, mouseUp;

        public static Vector3 mousePosition { get; internal set; }

        public static Touch[] touches
        {
            get { return (Touch[])current.Clone(); }
        }

        public static int touchCount
        {
            get { return current.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return current[index];
        }

        public static bool GetKey(KeyCode key)
        {
            // A key counts as held only during the frame it was fed in, so GetKey answers like
            // GetKeyDown, where Unity keeps it true while the key stays pressed. GetKeyUp turns
            // true in the following frame.
            return down.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            return axes.TryGetValue(axisName, out float v) ? v : 0;
        }

        public static float GetAxisRaw(string axisName)
        {
            // This gives the same value as GetAxis, with no separate unsmoothed reading as in
            // Unity.
            return GetAxis(axisName);
        }

        public static bool GetMouseButton(int button)
        {
            // Only button 0 is tracked, so any other button always reads false.
            return button == 0 && mouseDown;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && mouseUp;
        }

        internal static void BeginFrame()
        {
            down = pending;
            pending = new HashSet<KeyCode>();
            current = pendingTouches;
            pendingTouches = new Touch[0];
            mouseDown = pendingClick.HasValue;
            if (mouseDown)
            {
                mousePosition = pendingClick.Value;
            }
            pendingClick = null;
        }

        internal static void EndFrame()
        {
            up = down;
            down = new HashSet<KeyCode>();
            current = new Touch[0];
            mouseUp = mouseDown;
            mouseDown = false;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        tvOS = 31
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static bool isEditor
        {
            get { return false; }
        }

        public static string productName
        {
            get { return "App"; }
        }

        public static RuntimePlatform platform
        {
            get { return Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), out RuntimePlatform p) ? p : RuntimePlatform.Android; }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unity-app-data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                string n = CultureInfo.CurrentCulture.EnglishName.Split(' ', '(')[0];
                return Enum.TryParse(n == "Hungarian" ? "Hugarian" : n, out SystemLanguage l) ? l : SystemLanguage.Unknown;
            }
        }

        public static NetworkReachability internetReachability
        {
            get { return Engine.Reachability; }
        }

        public static void OpenURL(string url)
        {
            // The URL is only written to output, and nothing is opened.
            Engine.Output("OpenURL: " + url);
        }

        public static void Quit()
        {
            Engine.Output("Quit");
            Engine.QuitRequested = true;
        }

        public static void LoadLevel(string name)
        {
            SceneManagement.SceneManager.LoadScene(name);
        }
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(file))
                {
                    File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                }
                return File.ReadAllText(file).Trim();
            }
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values = new Dictionary<string, object>();

        private static string File
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        internal static void Load()
        {
            values = new Dictionary<string, object>();
            if (!System.IO.File.Exists(File))
            {
                return;
            }
            foreach (var p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(File)))
            {
                JsonElement v = p.Value[1];
                switch (p.Value[0].GetString())
                {
                    case "i": values[p.Key] = v.GetInt32(); break;
                    case "f": values[p.Key] = v.GetSingle(); break;
                    default: values[p.Key] = v.GetString(); break;
                }
            }
        }

        public static void Save()
        {
            var data = values.ToDictionary(p => p.Key, p => new object[] { p.Value is int ? "i" : p.Value is float ? "f" : "s", p.Value });
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(data));
        }

        private static void Set(string key, object value)
        {
            values[key] = value;
            // Each set writes the whole file at once, where Unity writes preferences on Save or on
            // quit.
            Save();
        }

        private static T Get<T>(string key, T defaultValue)
        {
            return values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            values.Clear();
            Save();
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Output(message?.ToString() ?? "Null"); }
        /// <summary>
        /// Warnings and errors go out exactly like Log, with no severity kept.
        /// </summary>
        public static void LogWarning(object message) { Log(message); }
        public static void LogError(object message) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Log(string.Format(format, args)); }

        public static void Break()
        {
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            bytes = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] data)
        {
            bytes = data;
        }

        public byte[] bytes { get; private set; }

        public string text
        {
            get { return new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'); }
        }
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            if (assets.TryGetValue(path, out Object a) && type.IsInstanceOfType(a))
            {
                return a;
            }
            string key = path + "|" + type.Name;
            if (assets.TryGetValue(key, out a))
            {
                return a;
            }
            string baseName = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (string ext in new[] { ".json", ".txt", ".png", ".wav", ".ogg", ".mp3" })
            {
                if (!File.Exists(baseName + ext))
                {
                    continue;
                }
                byte[] data = File.ReadAllBytes(baseName + ext);
                if (ext.Length == 4 && ext != ".png")
                {
                    // The file's bytes are not handed to the clip, so audio loads as an empty
                    // AudioClip.
                    a = new AudioClip();
                }
                else if (ext != ".png")
                {
                    a = new TextAsset(data);
                }
                else
                {
                    var tex = new Texture2D(2, 2);
                    tex.LoadImage(data);
                    tex.name = Path.GetFileName(path);
                    a = type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
                }
                if (type.IsInstanceOfType(a))
                {
                    a.name = Path.GetFileName(path);
                    return assets[key] = a;
                }
            }
            return null;
        }
    }

    public static class GUI
    {
        public static bool Button(Rect position, string text)
        {
            return Input.mouseDown && position.Contains(Input.mousePosition);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.sceneName, buildIndex = Engine.sceneIndex };
        }

        public static void LoadScene(string sceneName)
        {
            LoadSceneAsync(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Engine.QueueLoad(sceneName);
        }
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            return buildIndex >= 0 && buildIndex < Engine.scenes.Count ? "Assets/Scenes/" + Engine.scenes[buildIndex].Key + ".unity" : "";
        }
    }
}
