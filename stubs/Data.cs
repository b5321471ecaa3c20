// Stand-in for the game engine's data services, written for this project from the scripts' calls:
// the application's folder and version, PlayerPrefs kept in a file there, JsonUtility over public
// and [SerializeField] fields, text assets and Resources.Load, screen and quality settings, and
// scenes loaded by build index from what the host registered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>The folder named by GAME_DATA_PATH, else the user's local data folder.</summary>
        public static string persistentDataPath
        {
            // Comes from GAME_DATA_PATH, else a "Program" folder under the local application data
            // folder, and the folder is created on every read; the engine instead gives a fixed
            // per-platform path built from the company and product names.
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>
        /// Fixed at "1.0" here, whereas the engine reports the version set in the project's player
        /// settings.
        /// </summary>
        public static string version => "1.0";
        public static bool quitRequested { get; private set; }
        /// <summary>
        /// Only raises quitRequested for the host to read; the engine would close the running
        /// player, and ignores the call in the editor.
        /// </summary>
        public static void Quit() { quitRequested = true; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();
        static string loadedFrom;

        static Dictionary<string, JsonElement> Values()
        {
            string file = Path.Combine(Application.persistentDataPath, "prefs.json");
            if (file != loadedFrom)
            {
                loadedFrom = file;
                values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new Dictionary<string, JsonElement>();
            }
            return values;
        }
        /// <summary>
        /// Every Set rewrites prefs.json at once, whereas the engine keeps changes in memory until
        /// Save is called or the application quits.
        /// </summary>
        static void Set(string key, object value)
        {
            Values()[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }
        public static void Save() => File.WriteAllText(Path.Combine(Application.persistentDataPath, "prefs.json"), JsonSerializer.Serialize(Values()));
        public static bool HasKey(string key) => Values().ContainsKey(key);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) =>
            Values().TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values().TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Values().TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object v)
        {
            switch (v)
            {
                case null: sb.Append("{}"); return;
                case string s: sb.Append(JsonSerializer.Serialize(s)); return;
                case bool b: sb.Append(b ? "true" : "false"); return;
                case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); return;
                case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); return;
                case Enum e: sb.Append(Convert.ToInt64(e)); return;
                case IConvertible c when v.GetType().IsPrimitive: sb.Append(c.ToString(CultureInfo.InvariantCulture)); return;
                case IList list:
                    sb.Append('[');
                    for (int i = 0; i < list.Count; i++) { if (i > 0) sb.Append(','); Write(sb, list[i]); }
                    sb.Append(']');
                    return;
            }
            sb.Append('{');
            bool first = true;
            foreach (var f in Fields(v.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                sb.Append('"').Append(f.Name).Append("\":");
                object value = f.GetValue(v);
                if (value == null && f.FieldType == typeof(string)) value = "";
                if (value == null && typeof(IList).IsAssignableFrom(f.FieldType)) value = new object[0];
                Write(sb, value);
            }
            sb.Append('}');
        }

        static IEnumerable<FieldInfo> Fields(Type t) =>
            t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
             .Where(f => !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))));

        /// <summary>Reads JSON into a new T.</summary>
        public static T FromJson<T>(string json)
        {
            json = (json ?? "").TrimEnd(' ', '\r', '\n');
            if (json.Length == 0) return default;
            using var doc = JsonDocument.Parse(json);
            return (T)Read(doc.RootElement, typeof(T));
        }

        static object Read(JsonElement e, Type t)
        {
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ToString();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = e.EnumerateArray().Select(x => Read(x, et)).ToList();
                if (t.IsArray)
                {
                    var a = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in items) l.Add(x);
                return l;
            }
            if (e.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON parse error: not an object");
            object o = Activator.CreateInstance(t, true);
            foreach (var f in Fields(t))
                if (e.TryGetProperty(f.Name, out var p)) f.SetValue(o, Read(p, f.FieldType));
            return o;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        /// <summary>What the host registered by name, as the engine's resource folders would hold it.</summary>
        public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static Object Load(string path) => assets.TryGetValue(path, out var o) ? o : null;
    }

    public struct Resolution
    {
        public int width, height;
        public override string ToString() => width + " x " + height;
    }

    public static class Screen
    {
        public static bool fullScreen { get; set; } = true;
        /// <summary>
        /// Always these three sizes, whereas the engine lists the modes the connected display
        /// supports.
        /// </summary>
        public static Resolution[] resolutions { get; } =
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 }
        };
        public static Resolution currentResolution { get; private set; } = resolutions[2];
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            currentResolution = new Resolution { width = width, height = height };
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        static int level = 2;
        public static int vSyncCount { get; set; }
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) { level = index; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int scene;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        internal static Scene active = new Scene { buildIndex = -1 };
        static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        public static Events.UnityAction<Scene> sceneUnloaded;
        public static Scene GetActiveScene() => active;

        /// <summary>Loads the scene at the end of the frame, as the engine does.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation { scene = sceneBuildIndex };
            loads.Add(op);
            return op;
        }

        /// <summary>
        /// One call moves a load straight to 0.9, and the next call with allowSceneActivation true
        /// finishes it; the engine raises progress gradually while loading and holds at 0.9 only
        /// while activation is off.
        /// </summary>
        internal static void Progress()
        {
            foreach (var op in loads.ToList())
            {
                if (op.progress < 0.9f) { op.progress = 0.9f; continue; }
                if (!op.allowSceneActivation) continue;
                loads.Remove(op);
                Engine.pendingScene = op.scene;
                op.progress = 1f;
                op.isDone = true;
            }
        }
    }
}
