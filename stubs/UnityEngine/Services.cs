// Stand-in for the Unity engine: time, logging, preferences, application, screen, input, physics and XR.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>A fixed step: time in the stand-in is simulated.</summary>
        public static float deltaTime => EngineHost.frameStep;
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("[log] " + message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept in memory only, unlike Unity, which saves preferences to disk across runs.
        /// </summary>
        internal static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public static string GetString(string key) => values.TryGetValue(key, out string v) ? v : string.Empty;
        public static void SetString(string key, string value) => values[key] = value;
    }

    public static class Application
    {
        /// <summary>The folder in UNITY_PERSISTENT_DATA_PATH, else "PersistentData" in the working folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Path.GetFullPath(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") is string s && s != "" ? s : "PersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The scene is swapped at the end of the frame.</summary>
        public static void LoadLevel(string name) => EngineHost.RequestScene(name, false);

        /// <summary>Loading takes a frame: the scene is swapped at the end of the next one.</summary>
        public static AsyncOperation LoadLevelAsync(string name) => EngineHost.RequestScene(name, true);
    }

    public class YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<System.Collections.IEnumerator> stack = new Stack<System.Collections.IEnumerator>();
        internal object waitingOn;
        internal float resumeAt;
        internal int lastFrame;
        internal bool done;
    }

    public static class Resources
    {
        /// <summary>
        /// Nothing is unloaded and the operation is done at once here; in Unity it completes over
        /// later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        /// <summary>
        /// Width and height can be set here; in Unity they are read-only and come from the display.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.AutoRotation;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public sealed class Gyroscope
    {
        public bool enabled { get; set; }
        public Vector3 rotationRate { get; internal set; }
    }

    /// <summary>Fed by the host: keys pressed this frame, a drag, the gyroscope.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static bool mouseHeld;

        public static Gyroscope gyro { get; internal set; } = new Gyroscope();
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        /// <summary>
        /// Only button 0 can be held here; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
    }

    public class TouchScreenKeyboard { }

    public struct RaycastHit
    {
        public Transform transform => collider?.transform;
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest active sphere collider along the ray, within maxDistance. A ray that starts
        /// inside a sphere hits its far side.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            float best = float.MaxValue;
            // Unity does not hit a collider whose inside holds the ray's origin.
            foreach (SphereCollider sphere in EngineHost.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<SphereCollider>().Where(c => c.enabled))
            {
                Vector3 l = origin - sphere.transform.position;
                float b = Vector3.Dot(l, d), c = l.sqrMagnitude - sphere.radius * sphere.radius, disc = b * b - c;
                if (disc < 0f) continue;
                float root = MathF.Sqrt(disc), t = -b - root >= 0f ? -b - root : -b + root;
                if (t < 0f || t > maxDistance || t >= best) continue;
                best = t;
                hitInfo = new RaycastHit { collider = sphere };
            }
            return best < float.MaxValue;
        }
    }
}

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        internal static string pendingDevice;

        public static bool enabled { get; set; }
        public static string loadedDeviceName { get; internal set; } = string.Empty;
        public static float eyeTextureResolutionScale { get; set; } = 1f;

        /// <summary>The device is loaded at the end of the frame; "None" unloads it.</summary>
        public static void LoadDeviceByName(string deviceName) => pendingDevice = deviceName;
    }
}
