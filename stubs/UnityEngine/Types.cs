// Stand-in for the Unity engine (not Unity itself): values, time, application, preferences and
// logging, with only the members that the game's scripts and the host call. Nothing is rendered.
using System;
using System.IO;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1, 0, 0, 1);
        public static Color green => new Color(0, 1, 0, 1);
    }

    public class Sprite : Object
    {
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay
    }

    public class Canvas : Component
    {
        public RenderMode renderMode;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    /// <summary>The editor's drawing aids: no renderer stands behind them, nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        internal static float time;
    }

    public enum RuntimePlatform
    {
        Android
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.Android;

        /// <summary>The device is not rebuilt: a host or test sets what the network would report.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>The host runs one frame of the given length.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            MonoBehaviour.RunFrame();
            SceneManagement.SceneManager.LoadPending();
        }

        /// <summary>Sends OnApplicationQuit to every component, then ends the world of objects.</summary>
        public static void Quit()
        {
            foreach (var gameObject in GameObject.objects.ToArray())
                gameObject.components.ForEach(c => c.Send("OnApplicationQuit"));
            foreach (var gameObject in GameObject.objects.ToArray())
                gameObject.Kill();
            MonoBehaviour.coroutines.Clear();
            MonoBehaviour.invokes.Clear();
            Object.pendingDestroy.Clear();
            SceneManagement.SceneManager.pending = null;
        }
    }

    /// <summary>The device's saved preferences: `key=value` lines in the file named by PLAYER_PREFS.</summary>
    public static class PlayerPrefs
    {
        public static int GetInt(string key, int defaultValue = 0)
        {
            string path = Environment.GetEnvironmentVariable("PLAYER_PREFS");
            if (path == null || !File.Exists(path))
                return defaultValue;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] pair = line.Split('=', 2);
                if (pair.Length == 2 && pair[0].Trim() == key && int.TryParse(pair[1].Trim(), out int value))
                    return value;
            }
            return defaultValue;
        }
    }
}
