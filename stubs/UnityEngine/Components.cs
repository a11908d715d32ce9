// Stand-in for the Unity engine: the components, values and services that the game's scripts use.
// Not the real engine: nothing is drawn, played or simulated.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Component
    {
        // Set by the host: the scene's main camera.
        public static Camera main;
        public float orthographicSize;
    }

    public class AudioSource : Component
    {
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic }

    public class Rigidbody2D : Component
    {
        public float gravityScale = 1f;
        public Vector2 velocity;
        public RigidbodyType2D bodyType;
    }

    public struct Vector2
    {
        public float x, y;
        public static Vector2 zero { get { return new Vector2(0f, 0f); } }

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator /(Vector2 v, float d)
        {
            return new Vector2(v.x / d, v.y / d);
        }

        public override string ToString()
        {
            return "(" + x.ToString("F2") + ", " + y.ToString("F2") + ")";
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public override string ToString()
        {
            return "(" + x.ToString("F2") + ", " + y.ToString("F2") + ", " + z.ToString("F2") + ")";
        }
    }

    public static class Mathf
    {
        public static int Abs(int value)
        {
            return Math.Abs(value);
        }

        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public enum SystemLanguage { English, Japanese, Korean }
    public enum RuntimePlatform { Android, IPhonePlayer }

    // The device's values are set by the host at start.
    public static class Application
    {
        public static int targetFrameRate;
        public static SystemLanguage systemLanguage;
        public static RuntimePlatform platform;
        public static string persistentDataPath;

        /// <summary>
        /// In a built Unity player this closes the application. Here it only sets a flag that ends
        /// the host's input loop.
        /// </summary>
        public static void Quit()
        {
            FrameLoop.quit = true;
        }
    }

    public static class Screen
    {
        public static int width, height;
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float time;
        public static float deltaTime { get { return timeScale / 60f; } }
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        // Set by the host for one frame.
        public static KeyCode keyDown;

        /// <summary>
        /// Unlike Unity, only one key can be down per frame, and only the key the host assigned.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return key == keyDown;
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    // Kept in PlayerPrefs.txt in Application.persistentDataPath, one "key<TAB>value" a line.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> prefs;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs == null)
                {
                    prefs = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] pair = line.Split('\t', 2);
                            prefs[pair[0]] = pair[1];
                        }
                    }
                }
                return prefs;
            }
        }

        /// <summary>
        /// In Unity, GetInt on a key saved with SetString returns defaultValue. This stub runs
        /// int.Parse on the stored text, which throws for non-numeric text.
        /// </summary>
        public static int GetInt(string key, int defaultValue)
        {
            return Prefs.TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Prefs[key] = value.ToString();
        }

        public static string GetString(string key, string defaultValue)
        {
            return Prefs.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Prefs[key] = value;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Prefs.Select(pair => pair.Key + "\t" + pair.Value));
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }
}

// Named only in using lines.
namespace UnityEngine.SceneManagement
{
    static class SceneManager { }
}

namespace UnityEngine.UI.Extensions
{
    static class Extensions { }
}
