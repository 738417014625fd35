// Stand-in for the Unity engine's services: Debug, Application, Screen, PlayerPrefs (a readable JSON
// file whose path the host sets), Resources (TextAssets from the output's Resources/ folder),
// JsonUtility.FromJsonOverwrite, Input (the primary touch, fed by the host) and IMGUI's
// GUILayout.Button (pressed by the host). Also hooks the frame loop for the non-core stand-ins.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;
using UnityEngine.Video;
using SysType = System.Type;

namespace UnityEngine
{
    /// <summary>Connects the non-core stand-ins to the frame loop and to the host reset.</summary>
    internal static class EngineHooks
    {
#pragma warning disable CA2255 // the stand-ins hook the frame loop as soon as the assembly loads
        [System.Runtime.CompilerServices.ModuleInitializer]
#pragma warning restore CA2255
        internal static void Init()
        {
            Engine.Advancing += () =>
            {
                RenderTexture.active = null; // the cameras render to the screen
                Animator.AdvanceAll();
                VideoPlayer.AdvanceAll();
            };
            Engine.GuiDone += () => { Input.EndFrame(); GUILayout.EndFrame(); };
            Engine.Resetting += () =>
            {
                EventSystem.current = null;
                Input.ResetState();
                GUILayout.pending.Clear();
                GUILayout.missed.Clear();
                Social.Active = null;
                Camera.ResetAll();
                Animator.live.Clear();
                VideoPlayer.live.Clear();
                RenderTexture.active = null;
                GL.ResetMatrix();
            };
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard output with a "[log]" prefix, and LogError below with "[error]",
        /// unlike Unity, which writes to the editor console and player log.
        /// </summary>
        public static void Log(object message) => System.Console.WriteLine("[log] " + message);
        public static void LogError(object message) => System.Console.WriteLine("[error] " + message);
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    /// <summary>The values are settable by the host.</summary>
    public static class Application
    {
        /// <summary>
        /// These properties can be set here, unlike Unity, where productName, version, identifier
        /// and internetReachability are read-only and come from the build and the device.
        /// </summary>
        public static string productName { get; set; } = "Snake Arena";
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.example.snakearena";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Only prints the URL, unlike Unity, which opens it with the system's handler, such as the
        /// browser.
        /// </summary>
        public static void OpenURL(string url) => System.Console.WriteLine("[url] " + url);
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>Screen size in pixels (1920x1080 unless the host sets another).</summary>
    public static class Screen
    {
        /// <summary>
        /// Width and height are fixed numbers the host can set, unlike Unity, where they are
        /// read-only and report the actual window or display.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    /// <summary>Kept in memory and written to FilePath (a JSON object, floats always with a decimal point)
    /// after every change. Setting FilePath loads that file (empty when missing); null keeps prefs in memory.</summary>
    public static class PlayerPrefs
    {
        static readonly SortedDictionary<string, object> values = new SortedDictionary<string, object>(System.StringComparer.Ordinal);
        static string path;

        public static string FilePath
        {
            get { return path; }
            set { path = value; Load(); }
        }

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) { values[key] = value; Save(); }
        public static void SetFloat(string key, float value) { values[key] = value; Save(); }
        public static void SetString(string key, string value) { values[key] = value ?? ""; Save(); }

        public static void Save()
        {
            if (string.IsNullOrEmpty(path)) return;
            var opts = new JsonWriterOptions { Indented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (var ms = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(ms, opts))
                {
                    w.WriteStartObject();
                    foreach (var kv in values)
                    {
                        w.WritePropertyName(kv.Key);
                        if (kv.Value is int i) w.WriteNumberValue(i);
                        else if (kv.Value is float f) w.WriteRawValue(FloatText(f));
                        else w.WriteStringValue((string)kv.Value);
                    }
                    w.WriteEndObject();
                }
                string dir = Path.GetDirectoryName(Path.GetFullPath(path));
                Directory.CreateDirectory(dir);
                string tmp = path + ".tmp";
                File.WriteAllBytes(tmp, ms.ToArray());
                File.Move(tmp, path, true);
            }
        }

        static string FloatText(float f)
        {
            if (float.IsNaN(f) || float.IsInfinity(f)) return "0.0";
            string s = f.ToString("R", CultureInfo.InvariantCulture);
            return s.IndexOfAny(new[] { '.', 'E', 'e' }) < 0 ? s + ".0" : s;
        }

        static void Load()
        {
            values.Clear();
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
            try
            {
                using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
                    foreach (var p in doc.RootElement.EnumerateObject())
                    {
                        var v = p.Value;
                        if (v.ValueKind == JsonValueKind.String) values[p.Name] = v.GetString();
                        else if (v.ValueKind == JsonValueKind.Number)
                        {
                            string raw = v.GetRawText();
                            if (raw.IndexOfAny(new[] { '.', 'E', 'e' }) < 0 && v.TryGetInt32(out int i)) values[p.Name] = i;
                            else values[p.Name] = (float)v.GetDouble();
                        }
                    }
            }
            catch (System.Exception e) when (e is JsonException || e is IOException || e is System.InvalidOperationException)
            {
                System.Console.WriteLine("[error] PlayerPrefs: cannot read " + path + ": " + e.Message);
                values.Clear();
            }
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; objName = ""; }
        public string text { get; }
    }

    public static class Resources
    {
        /// <summary>A TextAsset from Resources/&lt;path&gt;.* beside the running assembly, or null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            // Any requested type that a TextAsset cannot be assigned to gives null in this stub,
            // unlike Unity, which also loads other asset types from Resources folders.
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
            string full = Path.Combine(System.AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            var found = Directory.GetFiles(dir, file + ".*");
            if (found.Length == 0) return null;
            System.Array.Sort(found, System.StringComparer.Ordinal);
            return (T)(Object)new TextAsset(File.ReadAllText(found[0])) { name = file };
        }
    }

    /// <summary>The engine's JSON form: serialized fields are public instance fields (not [NonSerialized],
    /// not readonly) and [SerializeField] private ones, through base classes; nested serializable classes,
    /// structs (Vector2 {x,y}, Color {r,g,b,a}...), arrays and List&lt;T&gt;; enums as numbers or names.
    /// Object references are left alone.</summary>
    public static class JsonUtility
    {
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (var doc = JsonDocument.Parse(json)) Overwrite(doc.RootElement, objectToOverwrite);
        }

        static void Overwrite(JsonElement e, object target)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (var f in Fields(target.GetType()))
                if (e.TryGetProperty(f.Name, out var v) && Read(v, f.FieldType, f.GetValue(target), out var nv))
                    f.SetValue(target, nv);
        }

        static IEnumerable<FieldInfo> Fields(SysType t)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var b = t; b != null && b != typeof(object) && b != typeof(System.ValueType) && b != typeof(MonoBehaviour)
                 && b != typeof(Behaviour) && b != typeof(Component) && b != typeof(Object); b = b.BaseType)
                foreach (var f in b.GetFields(flags))
                    if (!f.IsDefined(typeof(System.NonSerializedAttribute), false) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        yield return f;
        }

        static bool Read(JsonElement v, SysType t, object current, out object result)
        {
            result = current;
            if (typeof(Object).IsAssignableFrom(t) || typeof(System.Delegate).IsAssignableFrom(t)) return false;
            if (t == typeof(string))
            {
                if (v.ValueKind != JsonValueKind.String && v.ValueKind != JsonValueKind.Null) return false;
                result = v.ValueKind == JsonValueKind.Null ? null : v.GetString();
                return true;
            }
            if (t.IsEnum)
            {
                if (v.ValueKind == JsonValueKind.String) result = System.Enum.Parse(t, v.GetString(), true);
                else if (v.ValueKind == JsonValueKind.Number) result = System.Enum.ToObject(t, v.GetInt64());
                else return false;
                return true;
            }
            if (t == typeof(bool))
            {
                if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) result = v.GetBoolean();
                else if (v.ValueKind == JsonValueKind.Number) result = v.GetDouble() != 0;
                else return false;
                return true;
            }
            if (t.IsPrimitive)
            {
                if (v.ValueKind != JsonValueKind.Number) return false;
                if (t == typeof(float) || t == typeof(double)) result = System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
                else result = System.Convert.ChangeType(v.GetDecimal(), t, CultureInfo.InvariantCulture);
                return true;
            }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                if (v.ValueKind != JsonValueKind.Array) return false;
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                if (typeof(Object).IsAssignableFrom(et)) return false;
                var old = current as IList;
                var items = new List<object>();
                int i = 0;
                foreach (var item in v.EnumerateArray())
                {
                    object cur = old != null && i < old.Count ? old[i] : (et.IsValueType ? System.Activator.CreateInstance(et) : null);
                    Read(item, et, cur, out var x);
                    items.Add(x);
                    i++;
                }
                var list = t.IsArray ? (IList)System.Array.CreateInstance(et, items.Count) : (IList)System.Activator.CreateInstance(t);
                for (i = 0; i < items.Count; i++) { if (t.IsArray) list[i] = items[i]; else list.Add(items[i]); }
                result = list;
                return true;
            }
            if (t.IsValueType || (t.IsDefined(typeof(System.SerializableAttribute), false) && !t.IsAbstract && !(t.Namespace ?? "").StartsWith("System")))
            {
                if (v.ValueKind != JsonValueKind.Object) return false;
                object inst = current ?? System.Activator.CreateInstance(t, true);
                Overwrite(v, inst);
                result = inst;
                return true;
            }
            return false;
        }
    }

    /// <summary>The primary touch as mouse button 0, fed by the host with Press/Move/Release; the
    /// Down and Up flags last until the end of the frame that follows them.</summary>
    public static class Input
    {
        static bool held, down, up;
        static Vector3 pos;

        public static Vector3 mousePosition => pos;
        /// <summary>
        /// Only button 0, the primary touch fed by the host, can report, so buttons 1 and 2 always
        /// give false, unlike Unity, where they are the right and middle mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        /// <summary>Host: the finger touches the screen at position (pixels from the bottom left).</summary>
        public static void Press(Vector2 position) { pos = position; held = down = true; }
        /// <summary>Host: the finger moves.</summary>
        public static void Move(Vector2 position) { pos = position; }
        /// <summary>Host: the finger lifts at position.</summary>
        public static void Release(Vector2 position) { pos = position; if (held) up = true; held = false; }

        internal static void EndFrame() { down = up = false; }
        internal static void ResetState() { held = down = up = false; pos = Vector3.zero; }
    }

    /// <summary>IMGUI's automatic layout: Button(label) returns true once after the host presses that label.</summary>
    public static class GUILayout
    {
        internal static readonly HashSet<string> pending = new HashSet<string>();
        internal static readonly HashSet<string> missed = new HashSet<string>();

        /// <summary>
        /// Draws nothing and returns true only when the host has pressed this label, and then only
        /// once, unlike Unity, which draws a button in the layout and returns true when the user
        /// clicks it.
        /// </summary>
        public static bool Button(string text) => pending.Remove(text);

        /// <summary>Host: the next Button(label) drawn in this frame's OnGUI returns true (once).
        /// Pending presses are dropped after the OnGUI phase.</summary>
        public static void Press(string label) => pending.Add(label);

        /// <summary>Host: whether a label pressed before the last OnGUI phase was drawn by no Button.</summary>
        public static bool Missed(string label) => missed.Contains(label);

        internal static void EndFrame() { missed.Clear(); missed.UnionWith(pending); pending.Clear(); }
    }
}
