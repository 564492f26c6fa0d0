// Stand-in for the Unity engine: the frame loop and messages (Engine is the stand-in's own API for the player and tests),
// Time, Input (set by the host each frame), Screen, Application and Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> mObjects = new List<GameObject>();
        internal static List<MonoBehaviour> mScripts = new List<MonoBehaviour>();
        internal static List<KeyValuePair<Object, float>> mPending = new List<KeyValuePair<Object, float>>();
        static Dictionary<string, MethodInfo> mMethods = new Dictionary<string, MethodInfo>();

        public static GameObject[] AllObjects { get { return mObjects.FindAll(o => !o.mDestroyed).ToArray(); } }

        /// <summary>
        /// Only Start and Update reach scripts here, whereas Unity's frame also sends FixedUpdate,
        /// LateUpdate, rendering and other messages.
        /// </summary>
        public static void RunFrame()
        {
            mScripts.RemoveAll(s => s.mDestroyed);
            foreach (MonoBehaviour s in mScripts.ToArray())
            {
                if (!Runs(s)) continue;
                if (!s.mStarted)
                {
                    s.mStarted = true;
                    Send(s, "Start");
                    if (!Runs(s)) continue;
                }
                Send(s, "Update");
            }
            float now = Time.time + 1e-4f;
            while (true)
            {
                List<KeyValuePair<Object, float>> due = mPending.FindAll(p => p.Value <= now);
                if (due.Count == 0) break;
                mPending.RemoveAll(p => p.Value <= now);
                foreach (KeyValuePair<Object, float> p in due) Object.DestroyImmediate(p.Key);
            }
            Time.mFrame++;
            Input.EndFrame();
            mObjects.RemoveAll(o => o.mDestroyed);
        }
        static bool Runs(MonoBehaviour s) { return !s.mDestroyed && s.enabled && s.gameObject.activeInHierarchy; }

        // A fresh world: every object destroyed (with OnDisable/OnDestroy), input, time and the quit flag reset.
        public static void Reset()
        {
            foreach (GameObject o in mObjects.ToArray())
                if (!o.mDestroyed && (object)o.transform.parent == null) Object.DestroyImmediate(o);
            mObjects.Clear();
            mScripts.Clear();
            mPending.Clear();
            Input.Reset();
            Time.mFrame = 0;
            Application.IsQuitting = false;
            Random.Reset();
            Resources.mCache.Clear();
        }

        // Sends a message to every live script, as Unity does with OnApplicationPause.
        public static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour s in mScripts.ToArray())
                if (!s.mDestroyed) Send(s, message, args);
        }

        internal static void Send(MonoBehaviour target, string message, params object[] args)
        {
            Type type = target.GetType();
            string key = type.FullName + "." + message + "/" + args.Length;
            MethodInfo m;
            if (!mMethods.TryGetValue(key, out m))
            {
                Type[] sig = Array.ConvertAll(args, a => a.GetType());
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, sig, null);
                mMethods[key] = m;
            }
            if (m == null) return;
            try { m.Invoke(target, args); }
            catch (Exception ex)
            {
                if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                string[] stack = (ex.StackTrace ?? "").Split('\n');
                Console.Error.WriteLine("Exception in " + type.Name + "." + message + ": " + ex.GetType().Name + ": " + ex.Message + " " + stack[0].Trim());
            }
        }
    }

    public static class Time
    {
        internal static int mFrame;
        /// <summary>
        /// Fixed at a thirtieth of a second in this stub, so time grows by exactly that much on
        /// each RunFrame; in Unity both deltaTime and time follow the measured frame time.
        /// </summary>
        public static float deltaTime { get { return 1f / 30f; } }
        public static float time { get { return mFrame / 30f; } }
        public static int frameCount { get { return mFrame; } }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Insert = 277
    }

    // The host sets the state for the next frame (Set*); the Down/Up edges last that one frame.
    public static class Input
    {
        static Vector3 mMouse;
        static bool[] mHeld = new bool[3], mDown = new bool[3], mUp = new bool[3];
        static HashSet<KeyCode> mKeys = new HashSet<KeyCode>(), mKeysDown = new HashSet<KeyCode>(), mKeysUp = new HashSet<KeyCode>();
        static string mString = "";

        public static Vector3 mousePosition { get { return mMouse; } }
        public static string inputString { get { return mString; } }
        public static bool anyKeyDown { get { return mKeysDown.Count > 0 || mDown[0] || mDown[1] || mDown[2]; } }
        public static bool GetMouseButton(int b) { return b >= 0 && b < 3 && mHeld[b]; }
        public static bool GetMouseButtonDown(int b) { return b >= 0 && b < 3 && mDown[b]; }
        public static bool GetMouseButtonUp(int b) { return b >= 0 && b < 3 && mUp[b]; }
        public static bool GetKey(KeyCode k) { return mKeys.Contains(k); }
        public static bool GetKeyDown(KeyCode k) { return mKeysDown.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return mKeysUp.Contains(k); }

        public static void SetMouse(Vector3 position) { mMouse = position; }
        public static void SetButton(int b, bool down)
        {
            if (down && !mHeld[b]) mDown[b] = true;
            if (!down && mHeld[b]) mUp[b] = true;
            mHeld[b] = down;
        }
        public static void SetKey(KeyCode k, bool down)
        {
            if (down && mKeys.Add(k)) mKeysDown.Add(k);
            if (!down && mKeys.Remove(k)) mKeysUp.Add(k);
        }
        public static void SetString(string s) { mString = s ?? ""; }

        internal static void EndFrame()
        {
            mDown = new bool[3];
            mUp = new bool[3];
            mKeysDown.Clear();
            mKeysUp.Clear();
            mString = "";
        }
        internal static void Reset()
        {
            EndFrame();
            mHeld = new bool[3];
            mKeys.Clear();
            mMouse = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1024 by 768 here, while Unity reports the real window or
        /// display size.
        /// </summary>
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
        static bool mShowCursor = true;
        public static bool showCursor { get { return mShowCursor; } set { mShowCursor = value; } }
        public static bool fullScreen { get; set; }
    }

    public static class Application
    {
        // Stand-in only: set by Quit, read by the host.
        public static bool IsQuitting;
        /// <summary>
        /// Always true in this stub, while Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static void Quit() { IsQuitting = true; Console.WriteLine("Application.Quit"); }
        public static string persistentDataPath
        {
            get
            {
                // This stub takes the folder from an environment variable or else the user's home
                // folder, and creates it on each read; Unity picks a platform-specific folder and
                // reads no environment variable.
                string dir = Environment.GetEnvironmentVariable("HIDDEN_ISLAND_SAVE_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".hiddenisland");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }
}
