// Stand-in for Unity's player loop and its static services (time, input, cursor, application, debug log, scene loading).
// Engine is the host's side: the start program registers the scene builders, loads a scene and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame is exactly this long, so Time.deltaTime never changes here, unlike Unity,
        /// where it is the measured time of the last frame.
        /// </summary>
        public const float FrameLength = 0.02f;

        // Builders of the scenes by name, as the scene files would hold them.
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static bool Quitting { get; internal set; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<(MonoBehaviour owner, IEnumerator routine, int frame, float time)> _routines = new List<(MonoBehaviour, IEnumerator, int, float)>();
        private static readonly List<(Object target, float time)> _destroys = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        private static int _frameCount;
        private static bool _loading;
        internal static string pendingScene;

        public static IEnumerable<GameObject> Objects => objects;

        // Takes a prefab out of the scene: an asset gets no messages and is only copied.
        public static void MakeAsset(GameObject prefab)
        {
            foreach (var t in prefab.transform.Subtree())
            {
                t.gameObject.isAsset = true;
                objects.Remove(t.gameObject);
            }
        }

        // Destroys the scene that is open and builds the named one; its Awake and OnEnable all run before any Start.
        public static void Load(string name)
        {
            Application.isPlaying = true;
            Quitting = false;
            TearDown(objects.ToArray());
            objects.Clear();
            _routines.Clear();
            _destroys.Clear();
            _loading = true;
            try { Scenes[name](); }
            finally { _loading = false; }
            foreach (var o in objects.ToArray()) Refresh(o);
        }

        public static void Run(float seconds)
        {
            for (var i = Math.Max(1, (int)Math.Round(seconds / FrameLength)); i > 0 && !Quitting; i--) Frame();
        }

        public static void Frame()
        {
            _frameCount++;
            Time.deltaTime = FrameLength;
            Time.time += FrameLength;
            var behaviours = Behaviours(objects.Where(o => o.activeInHierarchy).ToArray()).ToArray();
            foreach (var b in behaviours.Where(b => !b.started && b.awoken && Live(b)))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (var b in behaviours.Where(b => b.started && Live(b))) Send(b, "Update");
            foreach (var r in _routines.Where(r => !Live(r.owner) || _frameCount >= r.frame && Time.time >= r.time).ToArray())
            {
                _routines.Remove(r);
                if (Live(r.owner)) Step(r.owner, r.routine);
            }
            foreach (var d in _destroys.Where(d => d.time <= Time.time).ToArray())
            {
                _destroys.Remove(d);
                DestroyNow(d.target);
            }
            Input.EndFrame();
            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                Load(name);
            }
        }

        private static bool Live(MonoBehaviour b) => b && b.gameObject.activeInHierarchy;

        private static IEnumerable<MonoBehaviour> Behaviours(IEnumerable<GameObject> gameObjects) =>
            gameObjects.SelectMany(o => o.components.OfType<MonoBehaviour>().ToArray());

        // Calls a message method by name, private or not, as Unity does; an exception is logged and the frame goes on.
        internal static void Send(Component target, string message, object argument = null)
        {
            var key = (target.GetType(), message);
            if (!_messages.TryGetValue(key, out var method))
            {
                _messages[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            if (method == null) return;
            try { method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { argument }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        // Awake (the first time) and OnEnable for an object that is active now, OnDisable for one that is not.
        internal static void Refresh(GameObject o)
        {
            if (_loading || o.isAsset || o.destroyed) return;
            foreach (var b in o.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!o.activeInHierarchy)
                {
                    Disable(b);
                    continue;
                }
                if (!b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
                if (!b.enabledCalled && !b.destroyed && o.activeInHierarchy)
                {
                    b.enabledCalled = true;
                    Send(b, "OnEnable");
                }
            }
        }

        private static void Disable(MonoBehaviour b)
        {
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            Send(b, "OnDisable");
        }

        // OnDisable for all, then OnDestroy for all that woke, before they are gone.
        private static void TearDown(GameObject[] gameObjects)
        {
            foreach (var b in Behaviours(gameObjects)) Disable(b);
            foreach (var b in Behaviours(gameObjects).Where(b => b.awoken)) Send(b, "OnDestroy");
            foreach (var o in gameObjects)
            {
                o.destroyed = true;
                foreach (var c in o.components) c.destroyed = true;
                objects.Remove(o);
            }
        }

        internal static void Destroy(Object target, float delay) => _destroys.Add((target, Time.time + delay));

        private static void DestroyNow(Object target)
        {
            if (!target) return;
            if (target is MonoBehaviour b)
            {
                Disable(b);
                if (b.awoken) Send(b, "OnDestroy");
                b.gameObject.components.Remove(b);
                b.destroyed = true;
                return;
            }
            // Any other target is cast to GameObject, so destroying a Collider or another
            // non-MonoBehaviour component throws InvalidCastException here; Unity removes that
            // component.
            var root = ((GameObject)target).transform;
            TearDown(root.Subtree().Select(t => t.gameObject).ToArray());
            root.SetParent(null, false);
        }

        // Copies a game object with its components and children; references inside the copy point into the copy.
        internal static GameObject Clone(GameObject original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(original, map);
            copy.name += "(Clone)";
            foreach (var component in map.Values.OfType<MonoBehaviour>())
            {
                for (var type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Only a field holding one Object is remapped; an array or list of them in
                        // the copy still points at the originals, where Unity remaps those as
                        // well.
                        if (field.GetValue(component) is Object value && map.TryGetValue(value, out var mapped)) field.SetValue(component, mapped);
                    }
                }
            }
            copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            foreach (var t in copy.transform.Subtree()) Refresh(t.gameObject);
            return copy;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { layer = original.layer };
            copy.SetActive(original.activeSelf);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var component in original.components.Skip(1))
            {
                var c = (Component)component.Copy();
                c.gameObject = copy;
                if (c is MonoBehaviour b) b.awoken = b.enabledCalled = b.started = false;
                copy.components.Add(c);
                map[component] = c;
            }
            foreach (var child in original.transform.children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        // Runs a coroutine to its first yield; later steps run after the Updates of the frames it waits for.
        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine) => Step(owner, routine);

        private static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            try
            {
                if (!routine.MoveNext()) return;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return;
            }
            // Only WaitForSeconds waits for time; any other yielded value, a nested IEnumerator
            // included, waits one frame, where Unity runs a nested one to its end first.
            var wait = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
            _routines.Add((owner, routine, _frameCount + 1, wait));
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    /// <summary>
    /// Only six keys, numbered in order: Space is 1 here but 32 in Unity.
    /// </summary>
    public enum KeyCode { None, Space, B, C, V, Escape, LeftShift }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

        /// <summary>
        /// An axis never set gives 0 here, where Unity throws ArgumentException for a name not set
        /// up in its input manager.
        /// </summary>
        public static float GetAxis(string axisName) => _axes.TryGetValue(axisName, out var value) ? value : 0f;
        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);

        // The host's side: keys go down and up, axes are set.
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (!pressed) _held.Remove(key);
            else if (_held.Add(key)) _down.Add(key);
        }

        public static void SetAxis(string axisName, float value) => _axes[axisName] = value;

        internal static void EndFrame() => _down.Clear();
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }

    public static class Application
    {
        public static bool isPlaying { get; internal set; }
        public static void Quit() => Engine.Quitting = true;
        // There is no browser: the address is printed.
        public static void OpenURL(string url) => Console.WriteLine("[url] " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("[log] " + message);
        public static void LogWarning(object message) => Console.WriteLine("[warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[error] " + message);
        /// <summary>
        /// Only the type name and message are printed, with no stack trace, which Unity's console
        /// shows.
        /// </summary>
        public static void LogException(Exception exception) => Console.WriteLine("[exception] " + exception.GetType().Name + ": " + exception.Message);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene changes at the end of the frame.
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    }
}
