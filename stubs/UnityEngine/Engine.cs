// Stand-in for Unity's player loop (UnityEngine): scripts' messages, coroutines, deferred
// destruction and scene loading. Engine is the stand-in's own entry for the host: Step runs one
// frame at a fixed time step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> _toDestroy = new List<Object>();
        private static readonly List<(float Time, Action Action)> _posted = new List<(float, Action)>();
        private static readonly Dictionary<int, Action> _scenes = new Dictionary<int, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        private static int? _sceneToLoad;
        private static bool _isLoading;

        /// <summary>
        /// Every Step advances time by exactly this amount, so Time.time after 120 steps is 2 s. In
        /// Unity the frame time varies with the device's frame rate.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        /// <summary>Where the stand-ins write what they do; the console unless the host says otherwise.</summary>
        public static Action<string> Print = Console.WriteLine;

        /// <summary>The host registers how each scene in the build is made.</summary>
        public static void RegisterScene(int buildIndex, Action build) => _scenes[buildIndex] = build;

        /// <summary>Builds the scene with the life cycle held back, then wakes every object in it.</summary>
        public static void LoadScene(int buildIndex)
        {
            foreach (var root in Objects.Where(a => a.transform.parent == null && !a._dontDestroyOnLoad).ToList())
            {
                DestroyNow(root);
            }
            var before = new HashSet<GameObject>(Objects);
            _isLoading = true;
            try
            {
                _scenes[buildIndex]();
            }
            finally
            {
                _isLoading = false;
            }
            foreach (var root in Objects.Where(a => !before.Contains(a) && a.transform.parent == null).ToList())
            {
                Activate(root);
            }
        }

        internal static void LoadSceneLater(int buildIndex) => _sceneToLoad = buildIndex;

        /// <summary>Runs the action on the main thread at the start of a later frame, after the delay if any.</summary>
        public static void Post(Action action, float delay = 0)
        {
            lock (_posted)
            {
                _posted.Add((Time.time + delay, action));
            }
        }

        /// <summary>One frame: posted calls, Start, Update, coroutines, end of frame, destruction.</summary>
        public static void Step()
        {
            Time.Advance(FrameTime);
            List<(float Time, Action Action)> posted;
            lock (_posted)
            {
                posted = _posted.Where(a => a.Time <= Time.time).ToList();
                _posted.RemoveAll(posted.Contains);
            }
            posted.ForEach(a => Guard(a.Action));
            foreach (var behaviour in Behaviours.ToList().Where(a => !a._isStarted && a.isActiveAndEnabled && !a._isDestroyed))
            {
                behaviour._isStarted = true;
                SendMessage(behaviour, "Start");
            }
            // Only Start and Update are sent here, so scripts' LateUpdate and FixedUpdate never
            // run. Unity calls LateUpdate after every Update pass and FixedUpdate on its fixed
            // time step.
            foreach (var behaviour in Behaviours.ToList().Where(a => a._isStarted && a.isActiveAndEnabled && !a._isDestroyed))
            {
                SendMessage(behaviour, "Update");
            }
            RunCoroutines(false);
            Input.EndFrame();
            RunCoroutines(true);
            foreach (var obj in _toDestroy.ToList())
            {
                DestroyNow(obj);
            }
            _toDestroy.Clear();
            if (_sceneToLoad != null)
            {
                var index = _sceneToLoad.Value;
                _sceneToLoad = null;
                LoadScene(index);
            }
        }

        /// <summary>Tells every script that the application is paused or resumed.</summary>
        public static bool IsPaused { get; private set; }

        public static void Pause(bool isPaused)
        {
            IsPaused = isPaused;
            // Only OnApplicationPause is sent here. On mobile, Unity also sends OnApplicationFocus
            // when the app goes to or comes back from the background.
            Behaviours.ToList().Where(a => a.isActiveAndEnabled).ToList().ForEach(a => SendMessage(a, "OnApplicationPause", isPaused));
        }

        private static void RunCoroutines(bool isEndOfFrame)
        {
            foreach (var behaviour in Behaviours.ToList())
            {
                foreach (var coroutine in behaviour._coroutines.ToList())
                {
                    coroutine.Step(isEndOfFrame);
                }
            }
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (!_messages.TryGetValue((type, name), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                }
                _messages[(type, name)] = method;
            }
            return method;
        }

        internal static void SendMessage(MonoBehaviour behaviour, string name, object argument = null)
        {
            var method = FindMessage(behaviour.GetType(), name);
            if (method != null)
            {
                var arguments = method.GetParameters().Length == 0 ? null : new[] { argument };
                Guard(() => method.Invoke(behaviour, arguments));
            }
        }

        /// <summary>Awake and OnEnable for the scripts of an object that became active in the hierarchy.</summary>
        internal static void Activate(GameObject gameObject)
        {
            if (_isLoading || !gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (var behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (behaviour.gameObject.activeInHierarchy)
                {
                    Wake(behaviour);
                }
            }
        }

        internal static void Wake(MonoBehaviour behaviour)
        {
            if (_isLoading || behaviour._isDestroyed)
            {
                return;
            }
            if (!behaviour._isAwake)
            {
                behaviour._isAwake = true;
                SendMessage(behaviour, "Awake");
            }
            if (behaviour._enabled && !behaviour._isEnabledCalled && behaviour.gameObject.activeInHierarchy)
            {
                behaviour._isEnabledCalled = true;
                SendMessage(behaviour, "OnEnable");
            }
        }

        /// <summary>OnDisable for the scripts of an object that left the hierarchy's active part; their coroutines stop.</summary>
        internal static void Deactivate(GameObject gameObject)
        {
            foreach (var behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
            {
                Disable(behaviour, true);
            }
        }

        internal static void Disable(MonoBehaviour behaviour, bool stopCoroutines)
        {
            if (stopCoroutines)
            {
                behaviour.StopAllCoroutines();
            }
            if (behaviour._isEnabledCalled)
            {
                behaviour._isEnabledCalled = false;
                SendMessage(behaviour, "OnDisable");
            }
        }

        internal static void DestroyLater(Object obj)
        {
            if (!_toDestroy.Contains(obj))
            {
                _toDestroy.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj._isDestroyed)
            {
                return;
            }
            if (obj is GameObject gameObject)
            {
                foreach (var child in gameObject.transform._children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (var component in gameObject._components.Skip(1).ToList())
                {
                    DestroyNow(component);
                }
                gameObject.transform.SetParentSilently(null);
                gameObject.transform._isDestroyed = true;
                Objects.Remove(gameObject);
            }
            else if (obj is MonoBehaviour behaviour)
            {
                if (behaviour.gameObject.activeInHierarchy)
                {
                    Disable(behaviour, true);
                }
                behaviour.StopAllCoroutines();
                if (behaviour._isAwake)
                {
                    SendMessage(behaviour, "OnDestroy");
                }
                Behaviours.Remove(behaviour);
                behaviour.gameObject._components.Remove(behaviour);
            }
            else if (obj is Component component)
            {
                component.gameObject._components.Remove(component);
            }
            obj._isDestroyed = true;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _routines = new Stack<IEnumerator>();
        private object _waitFor;
        private float _resumeTime;
        private int _lastStepFrame = -1;

        internal bool IsDone { get; set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routines.Push(routine);
        }

        private bool IsReady(bool isEndOfFrame)
        {
            if (_waitFor is WaitForEndOfFrame)
            {
                return isEndOfFrame;
            }
            if (isEndOfFrame || _lastStepFrame == Time.frameCount)
            {
                return false;
            }
            switch (_waitFor)
            {
                case WaitForSeconds _:
                    return Time.time >= _resumeTime - 1e-4f;
                case Coroutine other:
                    return other.IsDone;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                default:
                    return true;
            }
        }

        internal void Step(bool isEndOfFrame)
        {
            if (IsDone || (_lastStepFrame >= 0 && !IsReady(isEndOfFrame)))
            {
                return;
            }
            _lastStepFrame = Time.frameCount;
            try
            {
                while (!IsDone)
                {
                    var routine = _routines.Peek();
                    if (!routine.MoveNext())
                    {
                        _routines.Pop();
                        if (_routines.Count == 0)
                        {
                            Finish();
                        }
                        continue;
                    }
                    var current = routine.Current;
                    if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                    {
                        _routines.Push(nested);
                        continue;
                    }
                    _waitFor = current;
                    if (current is WaitForSeconds wait)
                    {
                        _resumeTime = Time.time + wait.Seconds;
                    }
                    if (current is CustomYieldInstruction custom && !custom.keepWaiting)
                    {
                        continue;
                    }
                    return;
                }
            }
            catch (Exception e)
            {
                Finish();
                Debug.LogException(e);
            }
        }

        private void Finish()
        {
            IsDone = true;
            _owner._coroutines.Remove(this);
        }
    }
}
