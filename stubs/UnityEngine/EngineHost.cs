// Stand-in for the Unity engine's player loop and scene loading, with a small host API of its own
// (not a Unity name): register scene builders, load a scene, step frames, run until idle, feed input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.XR;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal sealed class PendingInvoke
        {
            internal readonly MonoBehaviour owner;
            internal readonly string method;
            internal readonly float due;
            internal PendingInvoke(MonoBehaviour owner, string method, float due) { this.owner = owner; this.method = method; this.due = due; }
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        internal static string pendingScene;
        internal static int pendingSceneFrame;
        internal static AsyncOperation pendingSceneOperation;
        internal static float frameStep = 1f / 30f;
        static int frame;

        /// <summary>Every live object, in creation order.</summary>
        public static IReadOnlyList<GameObject> Objects => objects;

        public static string CurrentScene { get; private set; }

        /// <summary>Exceptions thrown by scripts, logged as Unity logs them.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static void RegisterScene(string name, Action builder) => sceneBuilders[name] = builder;

        /// <summary>Replaces the current scene's objects with those the scene's builder makes.</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject g in objects.ToList()) DestroyNow(g);
            coroutines.Clear();
            invokes.Clear();
            CurrentScene = name;
            sceneBuilders[name]();
        }

        public static bool IsIdle => coroutines.Count == 0 && invokes.Count == 0 && pendingScene == null && XRSettings.pendingDevice == null && !WWW.AnyPending
            && !behaviours.Any(b => b.isActiveAndEnabled && !b.started);

        /// <summary>Runs frames until nothing is pending, at most maxSeconds of simulated time.</summary>
        public static void RunUntilIdle(float maxSeconds = 5f)
        {
            float end = Time.time + maxSeconds;
            do Step(); while (!IsIdle && Time.time < end);
        }

        public static void Step()
        {
            // Time is simulated, but a frame waits in real time while a web request is pending.
            for (int i = 0; WWW.AnyPending && i < 3000; i++) Thread.Sleep(10);
            frame++;
            Time.time += frameStep;
            Input.keysDown.UnionWith(keysPressed);
            keysPressed.Clear();

            foreach (MonoBehaviour b in behaviours.ToList())
            {
                bool on = b.isActiveAndEnabled;
                // Only the switch to enabled is acted on: no OnDisable is ever sent when a
                // behaviour goes off, unlike Unity.
                if (on && !b.wasEnabled) Call(b, "OnEnable");
                b.wasEnabled = on;
            }
            foreach (MonoBehaviour b in behaviours.ToList().Where(b => b.isActiveAndEnabled && !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in behaviours.ToList().Where(b => b.isActiveAndEnabled && b.started)) Call(b, "Update");

            foreach (Coroutine c in coroutines.ToList())
            {
                // As in Unity, a coroutine ends when its object is deactivated or destroyed.
                if (!c.owner.gameObject.activeInHierarchy) c.done = true;
                if (!c.done && c.lastFrame != frame && Ready(c)) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);

            foreach (PendingInvoke invoke in invokes.Where(i => i.due <= Time.time).ToList())
            {
                invokes.Remove(invoke);
                if (invoke.owner != null) Call(invoke.owner, invoke.method);
            }

            Camera camera = Camera.main;
            if (camera != null)
            {
                var source = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.Default);
                foreach (MonoBehaviour b in camera.gameObject.components.OfType<MonoBehaviour>().Where(b => b.isActiveAndEnabled).ToList())
                {
                    // Each behaviour gets all three calls before the next behaviour starts, with
                    // OnRenderImage before OnPostRender, a blank source texture and a null
                    // destination. Unity calls OnPreCull on every script first and calls
                    // OnPostRender before OnRenderImage.
                    Call(b, "OnPreCull");
                    Call(b, "OnRenderImage", source, null);
                    Call(b, "OnPostRender");
                }
            }

            // Destruction runs after the render callbacks, so an object destroyed this frame still
            // gets OnPreCull and the calls after it. Unity destroys objects before rendering.
            foreach (Object o in toDestroy.ToList()) DestroyNow(o);
            toDestroy.Clear();
            if (XRSettings.pendingDevice != null)
            {
                XRSettings.loadedDeviceName = XRSettings.pendingDevice == "None" ? string.Empty : XRSettings.pendingDevice;
                XRSettings.pendingDevice = null;
            }
            if (pendingScene != null && frame >= pendingSceneFrame)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
                pendingSceneOperation.isDone = true;
            }
            Input.keysDown.Clear();
            Input.axes.Clear();
            Input.mouseHeld = false;
        }

        /// <summary>A load is done at the end of this frame; an asynchronous one takes one more frame.</summary>
        internal static AsyncOperation RequestScene(string name, bool async)
        {
            pendingScene = name;
            pendingSceneFrame = frame + (async ? 1 : 0);
            return pendingSceneOperation = new AsyncOperation();
        }

        /// <summary>Presses a key: GetKeyDown is true during the next frame.</summary>
        public static void PressKey(KeyCode key) => keysPressed.Add(key);

        /// <summary>Touches an object: its behaviours get OnMouseDown.</summary>
        public static void Tap(GameObject target)
        {
            foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().Where(b => b.isActiveAndEnabled).ToList()) Call(b, "OnMouseDown");
        }

        /// <summary>
        /// Turns the head (the main camera) to a pitch (positive looks down) and a yaw, inside its
        /// container, as head tracking does.
        /// </summary>
        public static void Head(float pitch, float yaw) => Camera.main.transform.localEulerAngles = new Vector3(pitch, yaw, 0f);

        public static void LookAt(GameObject target) => Camera.main.transform.LookAt(target.transform);

        /// <summary>A drag over the next frame: the mouse button is held and the mouse axes move.</summary>
        public static void Drag(float dx, float dy)
        {
            Input.mouseHeld = true;
            Input.axes["Mouse X"] = dx;
            Input.axes["Mouse Y"] = dy;
        }

        public static void Gyro(Vector3 rotationRate) => Input.gyro.rotationRate = rotationRate;

        /// <summary>The player's start-up XR state.</summary>
        public static void StartXR(bool enabled, string deviceName)
        {
            XRSettings.enabled = enabled;
            XRSettings.loadedDeviceName = deviceName;
        }

        /// <summary>Clears every object, script, preference and input, and the clock.</summary>
        public static void Reset()
        {
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            toDestroy.Clear();
            keysPressed.Clear();
            PlayerPrefs.values.Clear();
            Input.gyro = new Gyroscope();
            XRSettings.pendingDevice = null;
            StartXR(false, string.Empty);
            pendingScene = null;
            CurrentScene = null;
            Errors.Clear();
            Time.time = 0f;
            frame = 0;
        }

        internal static void ScheduleDestroy(Object o)
        {
            if (o != null) toDestroy.Add(o);
        }

        static void DestroyNow(Object o)
        {
            // Neither OnDisable nor OnDestroy is called here, though Unity sends both to a
            // destroyed behaviour.
            if (o is Component c && !(o is Transform))
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour mb) behaviours.Remove(mb);
                return;
            }
            GameObject g = o is Transform t ? t.gameObject : o as GameObject;
            if (g == null) return;
            g.transform.SetParent(null, false);
            DestroyTree(g);
        }

        static void DestroyTree(GameObject g)
        {
            g.destroyed = true;
            objects.Remove(g);
            foreach (Component c in g.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) behaviours.Remove(mb);
            }
            foreach (Transform child in g.transform.children) DestroyTree(child.gameObject);
        }

        /// <summary>
        /// The coroutine starts even when its owner is inactive, which Unity refuses with an error.
        /// As in Unity, it runs to its first yield at once.
        /// </summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, lastFrame = frame };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static bool Ready(Coroutine c)
        {
            switch (c.waitingOn)
            {
                case WWW www: return www.isDone;
                case AsyncOperation op: return op.isDone;
                case WaitForSeconds _: return Time.time >= c.resumeAt;
                case Coroutine other: return other.done;
                default: return true;
            }
        }

        /// <summary>Runs the coroutine to its next yield; a yielded IEnumerator runs nested.</summary>
        static void Advance(Coroutine c)
        {
            c.lastFrame = frame;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    LogError(c.owner, e);
                    c.done = true;
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    c.done = c.stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitingOn = top.Current;
                if (top.Current is WaitForSeconds wait) c.resumeAt = Time.time + wait.seconds;
                return;
            }
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Calls a method by name, of any visibility, if the behaviour has it; logs what it throws.</summary>
        internal static object Call(MonoBehaviour target, string method, params object[] args)
        {
            var key = (target.GetType(), method, args.Length);
            if (!methodCache.TryGetValue(key, out MethodInfo info))
            {
                for (Type t = target.GetType(); info == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    info = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
                }
                methodCache[key] = info;
            }
            if (info == null) return null;
            try { return info.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                LogError(target, e.InnerException);
                return null;
            }
        }

        static void LogError(MonoBehaviour source, Exception e)
        {
            Errors.Add(e);
            Console.Error.WriteLine("[error] " + source.GetType().Name + ": " + e);
        }
    }
}
