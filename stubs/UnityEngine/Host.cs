/*
 * The host-facing entry of the Unity stand-in; this part is not Unity API. The program that plays
 * the engine's part (the example, the tests) registers scene builders and prefabs here, presses keys
 * and pointers, and runs frames. Each frame runs Unity's order: Start, FixedUpdate and the physics
 * step (as many fixed steps as the frame's time holds), Update, invokes and coroutines, LateUpdate,
 * OnRenderImage, end-of-frame coroutines, destruction, then a requested scene load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class Host
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
        private static readonly List<(Object obj, double time)> _destroy = new List<(Object, double)>();
        private static readonly List<(MonoBehaviour target, string method, double time)> _invokes = new List<(MonoBehaviour, string, double)>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<(Action action, double time)> _later = new List<(Action, double)>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        private static int _loading;
        private static string _sceneToLoad;
        private static float _fixedTime;
        internal static readonly HashSet<KeyCode> PressedKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _nextKeys = new HashSet<KeyCode>();

        /// <summary>Seconds a frame lasts.</summary>
        public static float FrameTime = 1f / 60f;
        /// <summary>The folder Application.persistentDataPath gives.</summary>
        public static string PersistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "unity-player");
        /// <summary>The folder holding Resources/ (the game's Assets folder beside the binaries).</summary>
        public static string AssetsPath = Path.Combine(AppContext.BaseDirectory, "Assets");
        /// <summary>The scene loaded last.</summary>
        public static string ActiveScene { get; private set; }

        static partial void SimulatePhysics(float step);
        static partial void Render();

        public static void RegisterScene(string name, Action build) => _scenes[name] = build;

        /// <summary>A prefab asset, found by Resources under that name: its components never wake.</summary>
        public static GameObject CreatePrefab(string name, bool rectTransform = false)
        {
            var l_go = new GameObject(name, rectTransform);
            MakeAsset(l_go);
            Prefabs[name] = l_go;
            return l_go;
        }

        /// <summary>Creates scene objects as a scene file would: they wake together once the build is done.</summary>
        public static void Build(Action build)
        {
            int l_first = Objects.Count;
            _loading++;
            try { build(); }
            finally { _loading--; }
            if (_loading == 0) foreach (GameObject go in Objects.Skip(l_first).ToList()) WakeObject(go);
        }

        /// <summary>Loads a registered scene now, as SceneManager.LoadScene does at the end of a frame.</summary>
        public static void LoadScene(string name)
        {
            if (!_scenes.TryGetValue(name, out Action l_build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in Objects.Where(o => o.transform.parent == null && !o._keep).ToList()) DestroyNow(go);
            ActiveScene = name;
            Build(l_build);
        }

        internal static void RequestScene(string name)
        {
            if (_scenes.ContainsKey(name)) _sceneToLoad = name;
            else LoadScene(name);
        }

        /// <summary>Destroys every object, kept ones too, and forgets pending invokes, coroutines and keys.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Objects.Where(o => o.transform.parent == null).ToList()) DestroyNow(go);
            _destroy.Clear();
            _invokes.Clear();
            _coroutines.Clear();
            _later.Clear();
            _nextKeys.Clear();
            PressedKeys.Clear();
            _sceneToLoad = null;
            Resources.ClearCache();
        }

        public static void PressKey(KeyCode key) => _nextKeys.Add(key);

        /// <summary>A pointer press on the object: its IPointerDownHandler components receive it.</summary>
        public static void PointerDown(GameObject target)
        {
            foreach (IPointerDownHandler h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(new PointerEventData());
        }

        public static void Run(float seconds)
        {
            double l_end = Time.timeAsDouble + seconds - FrameTime / 2f;
            while (Time.timeAsDouble < l_end) Frame();
        }

        /// <summary>Runs frames until the condition holds or the time is up; tells whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            double l_end = Time.timeAsDouble + maxSeconds;
            while (!condition())
            {
                if (Time.timeAsDouble >= l_end) return false;
                Frame();
            }
            return true;
        }

        public static void Frame()
        {
            PressedKeys.Clear();
            PressedKeys.UnionWith(_nextKeys);
            _nextKeys.Clear();
            Time.frameCount++;
            Time.deltaTime = FrameTime;
            Time.timeAsDouble += FrameTime;
            StartAll();
            _fixedTime += FrameTime;
            while (_fixedTime >= Time.fixedDeltaTime - 1E-6f)
            {
                _fixedTime -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Call("FixedUpdate");
                SimulatePhysics(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            StartAll();
            Call("Update");
            RunInvokes();
            RunCoroutines(false);
            Call("LateUpdate");
            Render();
            RunCoroutines(true);
            // Destructions whose time has come run only here, after rendering and end-of-frame
            // coroutines, so an object passed to Destroy stays in the scene through that frame's
            // LateUpdate and render; Unity carries out a plain Destroy after the current Update
            // loop, before rendering.
            foreach (var d in _destroy.ToList())
            {
                if (d.time <= Time.timeAsDouble)
                {
                    _destroy.Remove(d);
                    if (!Object.IsNull(d.obj)) DestroyNow(d.obj);
                }
            }
            if (_sceneToLoad != null)
            {
                string l_scene = _sceneToLoad;
                _sceneToLoad = null;
                LoadScene(l_scene);
            }
        }

        // Lifecycle

        internal static void MakeAsset(GameObject go)
        {
            go._asset = true;
            Objects.Remove(go);
            foreach (Transform child in go.transform._children) MakeAsset(child.gameObject);
        }

        internal static void Wake(GameObject go)
        {
            if (_loading > 0 || !go.Live) return;
            WakeObject(go);
            foreach (Transform child in go.transform._children.ToList()) Wake(child.gameObject);
        }

        private static void WakeObject(GameObject go)
        {
            if (!go.Live) return;
            foreach (Component c in go._components.ToList()) WakeComponent(c);
        }

        internal static void WakeComponent(Component c)
        {
            if (_loading > 0 || c._destroyed || !c._gameObject.Live) return;
            if (!c._awoken)
            {
                c._awoken = true;
                Send(c, "Awake");
            }
            if ((!(c is Behaviour b) || b._enabled) && !c._onEnabled && !c._destroyed && c._gameObject.Live)
            {
                c._onEnabled = true;
                Send(c, "OnEnable");
            }
        }

        internal static void Disable(GameObject go)
        {
            foreach (Component c in go._components.ToList())
            {
                if (c._onEnabled)
                {
                    c._onEnabled = false;
                    Send(c, "OnDisable");
                }
            }
            _coroutines.RemoveAll(co => co.owner.gameObject == go);
            foreach (Transform child in go.transform._children.ToList()) if (child.gameObject._activeSelf) Disable(child.gameObject);
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (value && !b._onEnabled)
            {
                b._onEnabled = true;
                Send(b, "OnEnable");
            }
            else if (!value && b._onEnabled)
            {
                b._onEnabled = false;
                Send(b, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float t) => _destroy.Add((obj, Time.timeAsDouble + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform._children.ToList()) DestroyNow(child.gameObject);
                if (go.Live) Disable(go);
                foreach (Component c in go._components.ToList()) DestroyComponent(c);
                go.transform._parent?._children.Remove(go.transform);
                go.transform._parent = null;
                Objects.Remove(go);
            }
            else if (obj is Transform t)
            {
                DestroyNow(t.gameObject);
                return;
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c._gameObject._components.Remove(c);
            }
            obj._destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c._onEnabled)
            {
                c._onEnabled = false;
                Send(c, "OnDisable");
            }
            if (c._awoken) Send(c, "OnDestroy");
            c._destroyed = true;
            _invokes.RemoveAll(i => i.target == c);
            _coroutines.RemoveAll(co => co.owner == c);
        }

        private static void StartAll()
        {
            foreach (GameObject go in Objects.ToList())
            {
                if (!go.Live) continue;
                foreach (Component c in go._components.ToList())
                {
                    if (c is MonoBehaviour mb && mb._awoken && !mb._started && mb._enabled && !mb._destroyed && go.Live)
                    {
                        mb._started = true;
                        Send(mb, "Start");
                    }
                }
            }
        }

        private static void Call(string message)
        {
            foreach (GameObject go in Objects.ToList())
            {
                if (!go.Live) continue;
                foreach (Component c in go._components.ToList())
                {
                    if (c is MonoBehaviour mb && mb._started && mb._enabled && !mb._destroyed && go.Live) Send(mb, message);
                }
            }
        }

        // Messages

        private static MethodInfo Find(Type type, string name)
        {
            if (!_methods.TryGetValue((type, name), out MethodInfo l_method))
            {
                for (Type t = type; t != null && l_method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    l_method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                }
                _methods[(type, name)] = l_method;
            }
            return l_method;
        }

        internal static void Send(Component c, string name, params object[] args)
        {
            if (!(c is MonoBehaviour)) return;
            MethodInfo l_method = Find(c.GetType(), name);
            if (l_method == null) return;
            int l_count = l_method.GetParameters().Length;
            try
            {
                l_method.Invoke(c, args.Take(l_count).Concat(Enumerable.Repeat<object>(null, l_count - Math.Min(l_count, args.Length))).ToArray());
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>Calls a message on every component of the object (disabled ones too, as collision messages are).</summary>
        public static void SendMessage(GameObject go, string name, params object[] args)
        {
            if (go._destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go._components.ToList()) if (!c._destroyed) Send(c, name, args);
        }

        // Invoke and coroutines

        internal static void AddInvoke(MonoBehaviour target, string method, float time) => _invokes.Add((target, method, Time.timeAsDouble + time));
        internal static void CancelInvoke(MonoBehaviour target, string method) => _invokes.RemoveAll(i => i.target == target && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour target, string method) => _invokes.Any(i => i.target == target && i.method == method);

        /// <summary>Runs an action of a stand-in (an ads or store callback) that many seconds later, with the invokes.</summary>
        internal static void Later(float seconds, Action action) => _later.Add((action, Time.timeAsDouble + seconds));

        private static void RunInvokes()
        {
            foreach (var l in _later.Where(l => l.time <= Time.timeAsDouble + 1E-5).ToList())
            {
                _later.Remove(l);
                l.action();
            }
            foreach (var i in _invokes.Where(i => i.time <= Time.timeAsDouble + 1E-5).OrderBy(i => i.time).ToList())
            {
                _invokes.Remove(i);
                if (!i.target._destroyed) Send(i.target, i.method);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var l_co = new Coroutine { owner = owner, routine = routine };
            Step(l_co);
            return l_co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Coroutine routine)
        {
            _coroutines.RemoveAll(co => co.owner == owner && (routine == null || co == routine));
            if (routine != null) routine.done = true;
        }

        private static void Step(Coroutine co)
        {
            _coroutines.Remove(co);
            if (!co.routine.MoveNext())
            {
                co.done = true;
                return;
            }
            co.wait = co.routine.Current;
            co.frame = Time.frameCount;
            if (co.wait is WaitForSeconds w) co.resumeTime = Time.timeAsDouble + w.seconds;
            else if (co.wait is IEnumerator e) co.wait = StartCoroutine(co.owner, e);
            _coroutines.Add(co);
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in _coroutines.ToList())
            {
                if (!_coroutines.Contains(co)) continue;
                if (co.owner._destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    _coroutines.Remove(co);
                    continue;
                }
                bool l_ready = co.wait switch
                {
                    WaitForEndOfFrame _ => endOfFrame,
                    WaitForSeconds _ => !endOfFrame && Time.timeAsDouble >= co.resumeTime - 1E-5,
                    Coroutine c => !endOfFrame && c.done,
                    AsyncOperation op => !endOfFrame && op.isDone,
                    _ => !endOfFrame && Time.frameCount > co.frame,
                };
                if (l_ready) Step(co);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int frame;
        internal double resumeTime;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; protected set; }
    }

    public static class Time
    {
        private static float _deltaTime;
        internal static bool inFixedStep;
        public static double timeAsDouble { get; internal set; }
        public static float time => (float)timeAsDouble;
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime { get => inFixedStep ? fixedDeltaTime : _deltaTime; internal set => _deltaTime = value; }
        /// <summary>
        /// Gives the last frame's deltaTime unchanged, with no smoothing, and gives it even inside
        /// a fixed step; Unity's smoothDeltaTime is a smoothed value taken over recent frame times.
        /// </summary>
        public static float smoothDeltaTime => _deltaTime;
    }
}
