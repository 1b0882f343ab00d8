// Stand-in for the Unity engine: log, application, device and value types.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public sealed class Logger
        {
            public bool logEnabled = true;
        }

        public static readonly Logger logger = new Logger();

        static void Write(string kind, object message)
        {
            if (logger.logEnabled)
            {
                Console.Out.WriteLine(kind + message);
            }
        }

        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogWarning(object message)
        {
            Write("[Warning] ", message);
        }

        public static void LogError(object message)
        {
            Write("[Error] ", message);
        }

        public static void LogException(Exception exception)
        {
            Write("[Exception] ", exception);
        }
    }

    public static class Application
    {
        static string dataPath;

        // Set by Quit(); the player stops running frames.
        public static bool quitRequested;

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// A fixed id here; Unity reads the bundle identifier from the player settings.
        /// </summary>
        public static string identifier => "com.friendpokerol.play";

        /// <summary>
        /// Settable here and backed by a temp folder that the getter creates; Unity's property is
        /// read-only.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = dataPath ?? Path.Combine(Path.GetTempPath(), identifier);
                Directory.CreateDirectory(path);
                return path;
            }
            set { dataPath = value; }
        }

        public static void Quit()
        {
            quitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("[OpenURL] " + url);
        }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Caching
    {
        /// <summary>
        /// Clears nothing and always returns true; Unity empties the cache and returns false while
        /// the cache is in use.
        /// </summary>
        public static bool CleanCache()
        {
            return true;
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            Console.Out.WriteLine("[Vibrate]");
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in Device";

        public static string operatingSystem => "Android OS 8.0.0 / API-26";
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>
        /// NextDouble stays below 1, so max is never returned; Unity's float Range includes max.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public enum FilterMode
    {
        Bilinear
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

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

        public static Vector3 one => new Vector3(1, 1, 1);
    }
}

namespace UnityEngine.SceneManagement
{
    static class Namespace
    {
    }
}

namespace UnityEngine.UI
{
    static class Namespace
    {
    }
}
