// Stand-in for Unity's object model (UnityEngine): objects, game objects, components, transforms
// and the script life cycle, as Unity documents them. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextInstanceId;
        private readonly int _instanceId = ++_nextInstanceId;
        internal bool _isDestroyed;

        public virtual string name { get; set; }

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o._isDestroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => _instanceId;
        public override string ToString() => name + " (" + GetType().Name + ")";

        /// <summary>A deep copy of the object's hierarchy; references inside it point at the copies.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var sourceObject = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = sourceObject.CloneHierarchy(null, map);
            copy.name = sourceObject.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component source)
                {
                    ((Component)pair.Value).CopyFieldsFrom(source, map);
                }
            }
            Engine.Activate(copy);
            return (T)map[original];
        }

        /// <summary>Destroyed at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Engine.DestroyLater(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var gameObject = target as GameObject ?? ((Component)target).gameObject;
            // Marks the root of whatever object is given; Unity applies DontDestroyOnLoad only to
            // root objects or components on them, and warns for any other object.
            gameObject.transform.root.gameObject._dontDestroyOnLoad = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _dontDestroyOnLoad;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var transformComponent = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transformComponent.gameObject = this;
            _components.Add(transformComponent);
            Engine.Objects.Add(this);
            foreach (var type in components.Where(a => !typeof(Transform).IsAssignableFrom(a)))
            {
                AddComponent(type);
            }
        }

        public Transform transform => (Transform)_components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            var wasActive = activeInHierarchy;
            _activeSelf = value;
            if (activeInHierarchy != wasActive)
            {
                if (value) Engine.Activate(this); else Engine.Deactivate(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            _components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.Behaviours.Add(behaviour);
                if (activeInHierarchy)
                {
                    Engine.Wake(behaviour);
                }
            }
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => _components.FirstOrDefault(a => !a._isDestroyed && type.IsInstanceOfType(a));
        public T[] GetComponents<T>() => _components.Where(a => !a._isDestroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        /// <summary>This object is always searched; its children only while active, unless asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>(GetComponents<T>());
            foreach (var child in transform._children.ToList())
            {
                child.gameObject.CollectComponents(result, includeInactive);
            }
            return result.ToArray();
        }

        private void CollectComponents<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            result.AddRange(GetComponents<T>());
            foreach (var child in transform._children.ToList())
            {
                child.gameObject.CollectComponents(result, includeInactive);
            }
        }

        /// <summary>Calls the method of that name, public or not, on every script of this object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            var receivers = _components.OfType<MonoBehaviour>().Where(a => Engine.FindMessage(a.GetType(), methodName) != null).ToList();
            if (receivers.Count == 0)
            {
                Debug.LogError(string.Format("SendMessage {0} has no receiver!", methodName));
            }
            receivers.ForEach(a => Engine.SendMessage(a, methodName, value));
        }

        /// <summary>An active object by name, or by a path of names separated by '/'.</summary>
        public static GameObject Find(string name)
        {
            return Engine.Objects.FirstOrDefault(a => a.activeInHierarchy
                && (a.name == name || a.transform.GetPath() == name || a.transform.GetPath().EndsWith("/" + name)));
        }

        internal GameObject CloneHierarchy(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name, transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy._activeSelf = _activeSelf;
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.CopyTransformFrom(transform);
            if (parent != null)
            {
                copy.transform.SetParentSilently(parent);
            }
            foreach (var component in _components.Skip(1).Where(a => !a._isDestroyed))
            {
                var componentCopy = (Component)Activator.CreateInstance(component.GetType());
                componentCopy.gameObject = copy;
                copy._components.Add(componentCopy);
                if (componentCopy is MonoBehaviour behaviour)
                {
                    behaviour._enabled = ((MonoBehaviour)component)._enabled;
                    Engine.Behaviours.Add(behaviour);
                }
                map[component] = componentCopy;
            }
            foreach (var child in transform._children.ToList())
            {
                child.gameObject.CloneHierarchy(copy.transform, map);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        private GameObject _gameObject;

        public GameObject gameObject
        {
            get => _gameObject;
            internal set { _gameObject = value; }
        }

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        /// <summary>Public fields are copied as Unity serializes them; references into the copied
        /// hierarchy are pointed at the copies.</summary>
        internal void CopyFieldsFrom(Component source, Dictionary<Object, Object> map)
        {
            for (var type = GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                // The stand-in's own components keep their state in private fields too.
                var flags = type.Assembly == typeof(Component).Assembly ? BindingFlags.Public | BindingFlags.NonPublic : BindingFlags.Public;
                // Only public fields of game scripts are copied here, whatever attributes they
                // carry, and values that are not Objects, such as class instances and most lists,
                // are shared with the source; Unity also copies SerializeField private fields,
                // skips NonSerialized ones and gives each copy its own instances of serializable
                // classes.
                foreach (var field in type.GetFields(flags | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(a => !a.IsInitOnly))
                {
                    field.SetValue(this, MapValue(field.GetValue(source), map));
                }
            }
        }

        private static object MapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out var copy) ? copy : o;
            }
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++) copy.SetValue(MapValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(MapValue(item, map));
                return copy;
            }
            return value;
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _enabled = true;
        internal bool _isAwake;
        internal bool _isEnabledCalled;
        internal bool _isStarted;
        internal readonly List<Coroutine> _coroutines = new List<Coroutine>();

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (gameObject.activeInHierarchy)
                {
                    if (value) Engine.Wake(this); else Engine.Disable(this, false);
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;

        /// <summary>Runs the routine until its first yield now, and the rest in later frames.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            if (!isActiveAndEnabled)
            {
                // This stub returns a Coroutine already marked done when the script is inactive;
                // Unity logs the same error but returns null.
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                coroutine.IsDone = true;
                return coroutine;
            }
            _coroutines.Add(coroutine);
            coroutine.Step(false);
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            _coroutines.ForEach(a => a.IsDone = true);
            _coroutines.Clear();
        }

        /// <summary>Cancels the invokes this script started by method name; it starts none.</summary>
        public void CancelInvoke()
        {
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition;

        public virtual Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        public Transform parent => _parent;
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];
        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            var inParent = localRotation * Vector3.Scale(localScale, point) + localPosition;
            return _parent == null ? inParent : _parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var inParent = _parent == null ? point : _parent.InverseTransformPoint(point);
            var unrotated = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(Divide(unrotated.x, localScale.x), Divide(unrotated.y, localScale.y), Divide(unrotated.z, localScale.z));
        }

        private static float Divide(float a, float b) => b == 0 ? 0 : a / b;

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var worldPosition = position;
            var wasActive = gameObject.activeInHierarchy;
            SetParentSilently(newParent);
            if (worldPositionStays)
            {
                // Only the world position is kept; Unity's SetParent with worldPositionStays also
                // keeps the world rotation and scale by changing the local ones.
                position = worldPosition;
            }
            if (gameObject.activeInHierarchy != wasActive)
            {
                if (wasActive) Engine.Deactivate(gameObject); else Engine.Activate(gameObject);
            }
        }

        internal void SetParentSilently(Transform newParent)
        {
            _parent?._children.Remove(this);
            _parent = newParent;
            _parent?._children.Add(this);
        }

        /// <summary>
        /// This stub matches only a direct child by its exact name; Unity's Transform.Find also
        /// accepts a path of names separated by '/', such as "Panel/Button".
        /// </summary>
        public Transform Find(string childName) => _children.FirstOrDefault(a => a.name == childName);

        internal string GetPath() => _parent == null ? name : _parent.GetPath() + "/" + name;

        internal virtual void CopyTransformFrom(Transform source)
        {
            _localPosition = source._localPosition;
            localRotation = source.localRotation;
            localScale = source.localScale;
        }
    }

    /// <summary>A rect laid out in its parent's rect by anchors, pivot, size and anchored position.</summary>
    public sealed class RectTransform : Transform
    {
        private float _z;

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchoredPosition { get; set; }

        private Rect ParentRect => parent is RectTransform rectParent ? rectParent.rect : new Rect(0, 0, 0, 0);

        public Rect rect
        {
            get
            {
                var size = Vector2.Scale(ParentRect.size, anchorMax - anchorMin) + sizeDelta;
                return new Rect(new Vector2(-pivot.x * size.x, -pivot.y * size.y), size);
            }
        }

        private Vector2 AnchorReference
        {
            get
            {
                var parentRect = ParentRect;
                var anchor = anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot);
                return parentRect.min + Vector2.Scale(parentRect.size, anchor);
            }
        }

        public override Vector3 localPosition
        {
            get { var xy = AnchorReference + anchoredPosition; return new Vector3(xy.x, xy.y, _z); }
            set { anchoredPosition = (Vector2)value - AnchorReference; _z = value.z; }
        }

        /// <summary>Bottom left, top left, top right, bottom right, in world space.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }

        internal override void CopyTransformFrom(Transform source)
        {
            base.CopyTransformFrom(source);
            var rectSource = (RectTransform)source;
            anchorMin = rectSource.anchorMin;
            anchorMax = rectSource.anchorMax;
            pivot = rectSource.pivot;
            sizeDelta = rectSource.sizeDelta;
            anchoredPosition = rectSource.anchoredPosition;
            _z = rectSource._z;
        }
    }
}
