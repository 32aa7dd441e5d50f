// Stand-in for Unity's static services (Time, Input, Screen, Application, PlayerPrefs, Debug,
// RenderSettings, Physics, QualitySettings, AudioListener) and the Camera and Light components:
// plain stored values, a 1080 x 1920 screen, settings kept in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => 1f / 60f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; internal set; }
    }

    public static class Input
    {
        internal static bool pressed;

        public static bool GetButtonDown(string buttonName) => pressed && buttonName == "Fire1";
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The folder named by GAME_DATA_DIR, else one under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unity-game-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    /// <summary>Integer settings, kept in PlayerPrefs.txt in the data folder as "key=value" lines.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, int> values;
        static string file;

        static Dictionary<string, int> Values()
        {
            string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
            if (values == null || path != file)
            {
                file = path;
                values = File.Exists(path)
                    ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                    : new Dictionary<string, int>();
            }
            return values;
        }

        public static bool HasKey(string key) => Values().ContainsKey(key);

        public static int GetInt(string key) => Values().TryGetValue(key, out int value) ? value : 0;

        public static void SetInt(string key, int value)
        {
            Values()[key] = value;
            File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
    }

    public static class AudioListener
    {
        public static bool pause { get; set; }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>The first active camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                return PlayerLoop.SceneObjects().Where(go => go.tag == "MainCamera" && go.activeInHierarchy)
                    .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null);
            }
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }
}
