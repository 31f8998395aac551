// Stand-in for the Unity engine's runtime services: Time, Input, Screen, Application, Debug,
// PlayerPrefs (one JSON file under persistentDataPath), Resources (JSON beside the program) and
// the script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Fixed at 1/60 s here; Unity measures it from the real time between frames.
        /// </summary>
        public static float deltaTime { get { return 1f / 60f; } }
    }

    public static class Input
    {
        static bool button;
        static bool previous;

        public static Vector3 mousePosition { get; internal set; }

        internal static void SetButton(bool down)
        {
            button = down;
        }

        internal static void EndFrame()
        {
            previous = button;
        }

        internal static void Reset()
        {
            button = previous = false;
            mousePosition = Vector3.zero;
        }

        public static bool GetMouseButton(int index) { return index == 0 && button; }
        public static bool GetMouseButtonDown(int index) { return index == 0 && button && !previous; }
        public static bool GetMouseButtonUp(int index) { return index == 0 && !button && previous; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 here; Unity reports the device's actual screen size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
    }

    public enum RuntimePlatform
    {
        IPhonePlayer,
        Android
    }

    public static class Application
    {
        static string dataPath;

        public static RuntimePlatform platform { get { return RuntimePlatform.IPhonePlayer; } }
        public static int targetFrameRate { get; set; }
        public static string version { get { return "1.0"; } }

        public static string persistentDataPath
        {
            get
            {
                return dataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "WallClean");
            }
            // Settable here, which also drops the loaded PlayerPrefs; Unity's persistentDataPath
            // is read-only.
            set
            {
                dataPath = value;
                PlayerPrefs.Unload();
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { PlayerLoop.Output.WriteLine(message); }
        public static void LogWarning(object message) { PlayerLoop.Output.WriteLine("Warning: " + message); }
        public static void LogError(object message) { PlayerLoop.Output.WriteLine("Error: " + message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
    }

    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Store Data
        {
            get
            {
                if (store == null)
                {
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                }
                return store;
            }
        }

        internal static void Unload()
        {
            store = null;
        }

        static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        }

        public static int GetInt(string key, int defaultValue = 0) { return Data.ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Data.strings.TryGetValue(key, out var v) ? v : defaultValue; }

        /// <summary>
        /// Each set writes the file at once here; Unity keeps changes in memory until
        /// PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetInt(string key, int value) { Data.strings.Remove(key); Data.ints[key] = value; Save(); }
        public static void SetString(string key, string value) { Data.ints.Remove(key); Data.strings[key] = value; Save(); }

        public static bool HasKey(string key)
        {
            return Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (HasKey(key))
            {
                Data.ints.Remove(key);
                Data.strings.Remove(key);
                Save();
            }
        }

        public static void DeleteAll()
        {
            store = new Store();
            Save();
        }
    }

    public static class Resources
    {
        /// <summary>A ScriptableObject of T filled from Resources/path.json beside the program, or null.</summary>
        public static T Load<T>(string path) where T : ScriptableObject, new()
        {
            // Only JSON files beside the program, for ScriptableObject types, are read here; Unity
            // loads any asset type built from Resources folders.
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file))
            {
                return null;
            }
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = Path.GetFileName(path);
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
            return asset;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}
