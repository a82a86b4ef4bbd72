// Stand-in for the Unity engine's player loop and services: frames, messages, coroutines, Invoke,
// scenes, resources, PlayerPrefs, input events, time and logging. The host drives it with
// Engine.Frame; nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using DG.Tweening;

namespace UnityEngine
{
    /// <summary>The frame loop the host drives, and the registries of scenes and prefabs.</summary>
    public static class Engine
    {
        internal class Timer { public MonoBehaviour owner; public string method; public float at; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Timer> invokes = new List<Timer>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        static readonly Dictionary<string, Func<string, GameObject>> prefabMakers = new Dictionary<string, Func<string, GameObject>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int suspended;
        internal static string pendingScene;

        public static int frame { get; private set; }
        public static string sceneName { get; private set; }
        public static bool quit { get; internal set; }
        public const float frameTime = 1f / 30f;

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Every part of type T in the scene, active or not.</summary>
        public static List<T> Find<T>() { return objects.SelectMany(o => o.GetComponents<T>()).ToList(); }

        /// <summary>
        /// Registers the prefab made by make for a path, or for every path of a folder when the path
        /// ends in "/*" (make gets the file's name). It is made on first use.
        /// </summary>
        public static void RegisterPrefab(string path, Func<string, GameObject> make) { prefabMakers[path] = make; }

        internal static Object Prefab(string path)
        {
            if (prefabs.TryGetValue(path, out Object found))
                return found;
            int slash = path.LastIndexOf('/');
            if (!prefabMakers.TryGetValue(path, out var make) && !(slash > 0 && prefabMakers.TryGetValue(path.Substring(0, slash) + "/*", out make)))
                return null;
            suspended++;
            GameObject go = make(path.Substring(slash + 1));
            suspended--;
            if (go != null)
                MakeAsset(go);
            return prefabs[path] = go;
        }

        static void MakeAsset(GameObject go)
        {
            go.isAsset = true;
            objects.Remove(go);
            behaviours.RemoveAll(b => b.gameObject == go);
            foreach (Transform child in go.transform.children)
                MakeAsset(child.gameObject);
        }

        /// <summary>Clears every object, timer and tween and loads the named scene.</summary>
        public static void Start(string scene)
        {
            // Objects of the old scene are only flagged as destroyed. Unlike Unity, no OnDisable
            // or OnDestroy runs on their scripts.
            foreach (GameObject go in objects.ToList())
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            prefabs.Clear();
            DOTween.Clear();
            Time.time = 0;
            quit = false;
            Load(scene);
        }

        static void Load(string scene)
        {
            pendingScene = null;
            foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.keep).ToList())
                DestroyNow(go);
            sceneName = scene;
            suspended++;
            scenes[scene]();
            suspended--;
            foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList())
                Refresh(go);
        }

        /// <summary>
        /// One frame of 1/30 s: Start, triggers, Update, Invoke timers, coroutines, tweens,
        /// animations, OnGUI with the key event if any, then destroys and a pending scene switch.
        /// </summary>
        public static void Frame(Event key = null)
        {
            frame++;
            Time.deltaTime = frameTime;
            Time.time += frameTime;
            foreach (MonoBehaviour b in behaviours.ToList())
                if (b.live && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            Physics2D.Step();
            foreach (MonoBehaviour b in behaviours.ToList())
                if (b.live && b.started)
                    Send(b, "Update");
            foreach (Timer t in invokes.Where(t => t.at <= Time.time).ToList())
            {
                invokes.Remove(t);
                if (t.owner)
                    Send(t.owner, t.method);
            }
            foreach (Coroutine c in coroutines.ToList())
            {
                // A coroutine is dropped for good once its script is disabled or its object is
                // inactive. Unity stops coroutines when the object is deactivated but keeps them
                // running while only the script is disabled.
                if (c.owner.isActiveAndEnabled)
                    c.Step();
                if (c.done || !c.owner.isActiveAndEnabled)
                    coroutines.Remove(c);
            }
            DOTween.Step(Time.deltaTime);
            foreach (GameObject go in objects.ToList())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToList())
                        if (!(c is Behaviour b) || b.enabled)
                            c.Tick(Time.deltaTime);
            // OnGUI runs only on frames given a key event, and only once. Unity calls OnGUI
            // several times each frame, for layout and repaint events as well as input.
            if (key != null)
            {
                Event.current = key;
                foreach (MonoBehaviour b in behaviours.ToList())
                    if (b.live)
                        Send(b, "OnGUI");
                Event.current = null;
            }
            foreach (Object o in destroyQueue.ToList())
                DestroyNow(o);
            destroyQueue.Clear();
            if (pendingScene != null)
                Load(pendingScene);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed)
                return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList())
                    DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList())
                    DestroyNow(c);
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
                return;
            }
            var comp = (Component)o;
            if (comp is Behaviour b && b.live)
            {
                b.live = false;
                // Only OnDisable is sent here. Unity also calls OnDestroy on a script being
                // destroyed, and this method does not send it.
                Send(b, "OnDisable");
            }
            comp.destroyed = true;
            if (!(comp is Transform))
                comp.gameObject.components.Remove(comp);
            if (comp is MonoBehaviour mb)
                behaviours.Remove(mb);
        }

        /// <summary>Runs OnEnable or OnDisable on each script of the tree whose active state changed.</summary>
        internal static void Refresh(GameObject go)
        {
            if (suspended > 0 || go == null || go.isAsset)
                return;
            foreach (Component c in go.components.ToList())
                if (c is Behaviour b && b.isActiveAndEnabled != b.live)
                {
                    b.live = !b.live;
                    if (b is MonoBehaviour)
                        Send(b, b.live ? "OnEnable" : "OnDisable");
                }
            foreach (Transform child in go.transform.children.ToList())
                Refresh(child.gameObject);
        }

        /// <summary>
        /// Calls a message method found by name on the script's class, else on its nearest base
        /// class, private ones too. An exception is logged, as the engine does.
        /// </summary>
        internal static void Send(Component target, string name, object value = null)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                methods[(type, name)] = m;
            }
            if (m == null)
                return;
            object[] args = null;
            if (m.GetParameters().Length == 1)
            {
                Type p = m.GetParameters()[0].ParameterType;
                args = new[] { value == null || p.IsInstanceOfType(value) ? value : Convert.ChangeType(value, p) };
            }
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// A running coroutine: yield null waits a frame, WaitForSeconds game time, an AsyncOperation or
    /// WWW until done, a Coroutine until it ends.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        static readonly object go = new object();
        readonly IEnumerator routine;
        object waiting = go;
        int waitFrame;
        float waitUntil;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        bool Ready()
        {
            switch (waiting)
            {
                case null: return Engine.frame > waitFrame;
                case WaitForSeconds _: return Time.time >= waitUntil;
                case AsyncOperation op: return op.isDone;
                case WWW www: return www.isDone;
                case Coroutine c: return c.done;
                // Any other yielded value, such as 0, lets the routine go on at once in the same
                // frame. Unity waits one frame for such a value.
                default: return true;
            }
        }

        internal void Step()
        {
            while (Ready())
            {
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (!more)
                {
                    done = true;
                    return;
                }
                waiting = routine.Current;
                waitFrame = Engine.frame;
                if (waiting is WaitForSeconds w)
                    waitUntil = Time.time + w.seconds;
            }
        }
    }

    public abstract class AsyncOperation : YieldInstruction
    {
        public abstract bool isDone { get; }
        public virtual float progress { get { return isDone ? 1f : 0f; } }
        public virtual bool allowSceneActivation { get; set; } = true;
    }

    /// <summary>Done on the frame after it was asked for.</summary>
    public class ResourceRequest : AsyncOperation
    {
        readonly int readyFrame = Engine.frame + 1;
        readonly Object loaded;
        internal ResourceRequest(Object loaded) { this.loaded = loaded; }
        public override bool isDone { get { return Engine.frame >= readyFrame; } }
        public Object asset { get { return isDone ? loaded : null; } }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>
    /// Text assets are the files under Resources/ beside the build (any extension); a sprite at any
    /// path is a blank placeholder; a prefab is what the host registered for the path.
    /// </summary>
    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            // A sprite is never null here, even for a path with no asset. Unity's Resources.Load
            // returns null when nothing is found.
            if (type == typeof(Sprite))
                return Sprite.Blank(path);
            Object prefab = Engine.Prefab(path);
            if (prefab != null || type == typeof(GameObject))
                return prefab;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            // Any type other than Sprite and GameObject gets a TextAsset when a file matches,
            // whatever type was asked for. So Load<T> of another type throws an invalid cast,
            // where Unity returns null for an asset not of that type.
            return file == null ? null : new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
        }

        public static ResourceRequest LoadAsync(string path) { return new ResourceRequest(Load(path)); }
    }

    /// <summary>Kept in a JSON file (PlayerPrefs.path) so a restart keeps them; written on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string file;
        public static string path
        {
            get { return file; }
            set { file = value; values = null; }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = file != null && File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                        : new Dictionary<string, string>();
                return values;
            }
        }

        /// <summary>
        /// The stored text is parsed, so a key set through SetString to a number reads back as that
        /// int, and a non-numeric one throws. Unity keeps int and string values apart.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            if (file != null)
                File.WriteAllText(file, JsonSerializer.Serialize(Values));
        }
    }

    public enum RuntimePlatform { WindowsPlayer = 2, WindowsEditor = 7, Android = 11 }

    public static class Application
    {
        /// <summary>The game's platform; never Windows.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>
        /// The value is only stored. Frames come solely from Engine.Frame at a fixed 1/30 s, while
        /// Unity uses this value to pace frames.
        /// </summary>
        public static int targetFrameRate { get; set; }
        /// <summary>Ends the host after this frame.</summary>
        public static void Quit() { Engine.quit = true; }
    }

    /// <summary>Game time, moved 1/30 s a frame by the frame loop.</summary>
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// This is game time, not wall-clock time as in Unity. It moves only when Engine.Frame runs
        /// and goes back to 0 with Engine.Start.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
    }

    /// <summary>Writes to standard error.</summary>
    public static class Debug
    {
        public static bool quiet;
        public static void Log(object message) { if (!quiet) Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("ERROR " + message); }
        public static void LogException(Exception e) { Console.Error.WriteLine("EXCEPTION " + e); }
    }

    public enum EventType { KeyDown = 4, KeyUp = 5 }

    /// <summary>The engine's numbers for the keys the game maps (none is 10).</summary>
    public enum KeyCode
    {
        Return = 13, Escape = 27, A = 97, D = 100, S = 115, W = 119, Delete = 127, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, End = 279, PageDown = 281,
        Menu = 319, JoystickButton0 = 330
    }

    /// <summary>The key event that OnGUI sees during a frame.</summary>
    public class Event
    {
        public static Event current { get; internal set; }
        public EventType type;
        public KeyCode keyCode;
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Scenes are made by the builders the host registered with Engine.RegisterScene.</summary>
    public static class SceneManager
    {
        /// <summary>Switches at the end of the frame.</summary>
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return new SceneLoad(sceneName); }

        /// <summary>Progress stays at 0.9 until allowSceneActivation is set, then the scene loads.</summary>
        class SceneLoad : AsyncOperation
        {
            readonly string scene;
            /// <summary>
            /// This starts false, so nothing loads until allowSceneActivation is set to true.
            /// Unity's default is true, and there the load goes ahead on its own.
            /// </summary>
            bool allowed;
            public SceneLoad(string scene) { this.scene = scene; }
            public override bool isDone { get { return allowed && Engine.sceneName == scene && Engine.pendingScene == null; } }
            public override float progress { get { return isDone ? 1f : 0.9f; } }
            public override bool allowSceneActivation
            {
                get { return allowed; }
                set
                {
                    allowed = value;
                    if (value)
                        LoadScene(scene);
                }
            }
        }
    }
}
