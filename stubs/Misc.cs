// Stand-in for the Unity engine (not Unity itself): Time, Input, KeyCode, Application, Debug, Random, JsonUtility and attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now, unscaledNow;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }

        internal static void Reset()
        {
            now = unscaledNow = 0;
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = 0f;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Mouse0 = 323, Mouse1,
    }

    // One-frame input: what the host sets holds until the end of the next frame.
    public static class Input
    {
        static bool mouseDown;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// Only button 0 can ever be down in this stub, unlike Unity, which also reports the right
        /// and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) || (key == KeyCode.Mouse0 && mouseDown);

        // Stand-in: a left click at a screen position.
        public static void SetMouseDown(Vector3 screenPos)
        {
            mousePosition = screenPos;
            mouseDown = true;
        }

        // Stand-in: a key pressed this frame.
        public static void PressKey(KeyCode key) => keys.Add(key);

        internal static void EndFrame()
        {
            mouseDown = false;
            keys.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }

    public static class Application
    {
        // Stand-in: set by Quit().
        public static bool quitRequested;

        public static bool isEditor => false;
        public static bool isPlaying => true;

        /// <summary>
        /// Read from GAME_DATA_PATH, or from a folder under local application data, and created on
        /// every read in this stub, unlike Unity, which gives a fixed per-platform folder.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    if (string.IsNullOrEmpty(root)) root = Path.GetTempPath();
                    path = Path.Combine(root, "UnityStandInGame");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Only sets the flag in this stub, unlike Unity, where Quit ends the running player.
        /// </summary>
        public static void Quit() => quitRequested = true;
    }

    public static class Debug
    {
        public static bool isDebugBuild { get; set; }

        // Stand-in: where log lines go (default: Console.Out).
        public static Action<string> logHandler = line => Console.Out.WriteLine(line);

        public static void Log(object message) => Write("", message);
        /// <summary>
        /// The context object is ignored in this stub, unlike Unity, which links the console entry
        /// to that object.
        /// </summary>
        public static void Log(object message, Object context) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);

        static void Write(string prefix, object message) => logHandler?.Invoke(prefix + (message == null ? "Null" : message.ToString()));
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) => rng = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) =>
            minInclusive >= maxExclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
        /// <summary>
        /// NextDouble stays below 1, so maxInclusive is never returned in this stub, unlike Unity,
        /// where the float maximum can come out.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);
        public static float value => (float)rng.NextDouble();
    }

    // Public fields only (no properties), as Unity's serializer sees them.
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions compact = Options(false), pretty = Options(true);

        static JsonSerializerOptions Options(bool indented)
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(info =>
            {
                if (info.Kind != JsonTypeInfoKind.Object) return;
                // Only public fields survive here, unlike Unity's serializer, which also writes
                // private fields marked SerializeField.
                for (int i = info.Properties.Count - 1; i >= 0; i--)
                    if (!(info.Properties[i].AttributeProvider is FieldInfo f) || f.IsDefined(typeof(NonSerializedAttribute), false)) info.Properties.RemoveAt(i);
            });
            return new JsonSerializerOptions
            {
                IncludeFields = true,
                WriteIndented = indented,
                NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
                TypeInfoResolver = resolver,
            };
        }

        public static string ToJson(object obj, bool prettyPrint = false) =>
            obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : compact);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, compact);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    // Inspector hints: they carry nothing here.
    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines, int maxLines) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    // AddComponent adds the required components first.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        public RequireComponent(Type requiredComponent) { types = new[] { requiredComponent }; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { types = new[] { requiredComponent, requiredComponent2 }; }
    }
}
