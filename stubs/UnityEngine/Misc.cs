// Stand-in for the Unity engine: screen, player prefs kept in memory, and JSON through System.Text.Json.
using System.Collections.Generic;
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

    // Values last for the run only; Save does nothing.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public static void SetFloat(string key, float value) { values[key] = value; }
        public static float GetFloat(string key, float defaultValue)
        {
            float v;
            return values.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void DeleteAll() { values.Clear(); }
        public static void Save() { }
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
