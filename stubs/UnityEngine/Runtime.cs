// Stand-in for the Unity engine (UnityEngine): not Unity's code. Time, Random, Input, Camera,
// Debug, PlayerPrefs, Resources (JSON assets) and scene loading through builders the host registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;
        /// <summary>
        /// Fixed at 0.02 s per frame; in Unity deltaTime varies with the frame rate.
        /// </summary>
        public static float deltaTime { get; } = 0.02f;
        public static float time => (float)now;
        public static int frameCount { get; internal set; }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static float value => (float)(rng.Next() / (double)(int.MaxValue - 1));
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
    }

    public static class Input
    {
        static Vector3? pending;
        static int downFrame = -1;
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 is ever reported; Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && downFrame == Time.frameCount;

        /// <summary>Stand-in only: a left click at this screen point, seen on the next frame.</summary>
        public static void Click(Vector3 screenPoint) => pending = screenPoint;

        internal static void NextFrame()
        {
            if (pending == null) return;
            mousePosition = pending.Value;
            downFrame = Time.frameCount;
            pending = null;
        }
    }

    /// <summary>An orthographic camera on a 1920x1080 screen.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public int pixelWidth => 1920;
        public int pixelHeight => 1080;
        float PixelsPerUnit => pixelHeight / (2f * orthographicSize);

        /// <summary>
        /// Only the first Camera the engine finds is checked, so this gives null if that one isn't
        /// tagged MainCamera, whereas Unity looks for any enabled camera with the tag.
        /// </summary>
        public static Camera main => Engine.Find<Camera>() is Camera c && c.tag == "MainCamera" ? c : null;

        public Vector3 ScreenToWorldPoint(Vector3 p) =>
            transform.position + new Vector3((p.x - pixelWidth / 2f) / PixelsPerUnit, (p.y - pixelHeight / 2f) / PixelsPerUnit, p.z - transform.position.z);

        public Vector3 WorldToScreenPoint(Vector3 p) =>
            new Vector3((p.x - transform.position.x) * PixelsPerUnit + pixelWidth / 2f, (p.y - transform.position.y) * PixelsPerUnit + pixelHeight / 2f, p.z - transform.position.z);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory for the process; Unity's PlayerPrefs are saved to disk and
        /// outlast it.
        /// </summary>
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
    }

    /// <summary>
    /// Assets are the JSON files under Resources/ beside the game's assembly: fields by name, enums
    /// by name, and any other asset (Sprite, AudioClip...) given by its name as a blank placeholder.
    /// Each is loaded once and shared.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            if (cache.TryGetValue(typeof(T).Name + ":" + path, out var asset)) return (T)asset;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            using var json = JsonDocument.Parse(File.ReadAllText(file));
            var result = (T)Engine.New(typeof(T));
            Populate(result, json.RootElement);
            result.name = Path.GetFileName(path);
            return (T)(cache[typeof(T).Name + ":" + path] = result);
        }

        static void Populate(object target, JsonElement json)
        {
            var fields = Engine.SerializedFields(target.GetType()).ToList();
            foreach (var property in json.EnumerateObject())
            {
                var field = fields.Find(f => f.Name == property.Name)
                    ?? throw new InvalidDataException($"{target.GetType().Name} has no field {property.Name}");
                field.SetValue(target, Read(field.FieldType, property.Value));
            }
            Engine.FillNulls(target, 0);
        }

        static object Read(Type type, JsonElement json)
        {
            if (json.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return json.GetString();
            if (type.IsEnum) return Enum.Parse(type, json.GetString());
            if (type.IsPrimitive) return Convert.ChangeType(type == typeof(bool) ? json.GetBoolean() : json.GetDouble(), type);
            if (typeof(Object).IsAssignableFrom(type))
            {
                string key = type.Name + ":#" + json.GetString();
                if (!cache.TryGetValue(key, out var placeholder))
                {
                    placeholder = (Object)Engine.New(type);
                    placeholder.name = json.GetString();
                    cache[key] = placeholder;
                }
                return placeholder;
            }
            if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = json.EnumerateArray().Select(e => Read(itemType, e)).ToList();
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(itemType, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items) list.Add(item);
                return list;
            }
            object value = Engine.New(type);
            Populate(value, json);
            return value;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public GameObject[] GetRootGameObjects() => Engine.Roots.ToArray();
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Scene active;
        internal static string pending;

        /// <summary>Stand-in only: the code that builds a scene, in place of a scene file.</summary>
        public static void Register(string name, Action build) => builders[name] = build;

        public static Scene GetActiveScene() => active;

        /// <summary>Loads at the end of the frame: the scene's objects go, then the new scene is built and woken.</summary>
        public static void LoadScene(string name)
        {
            // Throws for an unknown name; Unity logs an error instead.
            if (!builders.ContainsKey(name)) throw new ArgumentException($"Scene '{name}' is not registered");
            pending = name;
        }

        internal static bool LoadPending()
        {
            if (pending == null) return false;
            string name = pending;
            pending = null;
            Engine.UnloadScene();
            active = new Scene { name = name };
            Engine.loading = true;
            try { builders[name](); }
            finally { Engine.loading = false; }
            foreach (var go in Engine.Roots.ToArray()) Engine.AwakeTree(go);
            return true;
        }
    }
}
