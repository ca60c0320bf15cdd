// Stand-in for the Unity engine: screen, player prefs kept in a file, and JSON through System.Text.Json.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    // The display is 1920x1080; the window starts full screen at that size.
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution
        {
            get { return new Resolution { width = 1920, height = 1080 }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    // Save writes the values to PlayerPrefs.json in the game's folder (where save/ goes); they are read from there
    // when the game's folder is first used.
    public static class PlayerPrefs
    {
        static Dictionary<string, float> values;
        static string loadedPath;

        static Dictionary<string, float> Values
        {
            get
            {
                string path = Path.Combine(Path.GetDirectoryName(Application.dataPath), "PlayerPrefs.json");
                if (path != loadedPath)
                {
                    loadedPath = path;
                    values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, float>>(File.ReadAllText(path)) : new Dictionary<string, float>();
                }
                return values;
            }
        }

        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static float GetFloat(string key, float defaultValue)
        {
            float v;
            return Values.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void DeleteAll() { Values.Clear(); }
        public static void Save()
        {
            string json = JsonSerializer.Serialize(Values);
            File.WriteAllText(loadedPath, json);
        }
    }

    // Public fields, as Unity's JsonUtility writes them.
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions compact = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            return JsonSerializer.Serialize(obj, obj.GetType(), compact);
        }

        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, compact); }
    }
}
