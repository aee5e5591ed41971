// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform,
// Behaviour and MonoBehaviour, with coroutines and yield instructions. The player loop that
// drives them is in EngineHost.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a._destroyed, bNull = b is null || b._destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !(o is null) && !o._destroyed;

        public static void Destroy(Object obj, float t = 0f)
        {
            if (!(obj is null)) EngineHost.ScheduleDestroy(obj, t);
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        /// <summary>Copies the original's hierarchy as Unity serializes it; see EngineHost.Clone.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var clone = EngineHost.Clone(source, parent, out var map);
            return original is GameObject ? (T)(Object)clone : (T)map[original];
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            EngineHost.LiveObjects.Where(go => go.activeInHierarchy)
                .SelectMany(go => go._components.OfType<T>()).ToArray();

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject._keep = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _isAsset;
        internal bool _keep;

        public Transform transform { get; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws when the tag is not defined in
        /// its tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { _gameObject = this };
            _components.Add(transform);
            EngineHost.Register(this);
        }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy =>
            _activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == _activeSelf || _destroyed) return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            EngineHost.ActiveChanged(this, wasActive);
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            EngineHost.Hierarchy(this).Where(go => includeInactive || go.activeInHierarchy)
                .SelectMany(go => go._components.OfType<T>()).ToArray();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the type's required components first, as Unity does.</summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!_components.Any(c => required.type.IsInstanceOfType(c))) AddComponent(required.type);
            }
            var component = EngineHost.Attach(this, type);
            if (component is MonoBehaviour behaviour && EngineHost.IsRunning(this) && activeInHierarchy)
                EngineHost.AwakeAndEnable(behaviour);
            return component;
        }

        /// <summary>Calls the method, public or private, on every behaviour of an active object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            foreach (var behaviour in _components.OfType<MonoBehaviour>().ToArray())
                EngineHost.Call(behaviour, methodName, value);
        }

        /// <summary>
        /// The whole name is compared, so a name containing a slash is not read as a path under a
        /// parent, as Unity reads it.
        /// </summary>
        public static GameObject Find(string name) =>
            EngineHost.LiveObjects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;
        public string tag => _gameObject.tag;

        public override string name
        {
            get => _gameObject.name;
            set => _gameObject.name = value;
        }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public Transform root => _parent is null ? this : _parent.root;
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];

        /// <summary>Enumerates a copy, so children may be destroyed or added while looping.</summary>
        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        public Vector3 lossyScale => _parent is null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Quaternion rotation
        {
            get => _parent is null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
        }

        Vector3 TransformPoint(Vector3 local) => position + rotation * Vector3.Scale(lossyScale, local);

        Vector3 InverseTransformPoint(Vector3 world)
        {
            var unrotated = Quaternion.Inverse(rotation) * (world - position);
            var scale = lossyScale;
            return new Vector3(unrotated.x / scale.x, unrotated.y / scale.y, unrotated.z / scale.z);
        }

        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            _parent?._children.Remove(this);
            _parent = newParent;
            newParent?._children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                var parentScale = newParent is null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
            }
            EngineHost.ActiveChanged(gameObject, wasActive);
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour behaviour && EngineHost.IsRunning(gameObject) && gameObject.activeInHierarchy)
                {
                    if (value) EngineHost.AwakeAndEnable(behaviour);
                    else EngineHost.Disable(behaviour);
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _awoken, _onEnabled, _started;

        public static void print(object message) => Debug.Log(message);

        /// <summary>Runs the routine to its first yield at once; see Coroutine for the waits.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            if (coroutine.Step()) EngineHost.Coroutines.Add(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine._stopped = true;
        }

        public void StopAllCoroutines()
        {
            foreach (var coroutine in EngineHost.Coroutines.Where(c => c._owner == this)) coroutine._stopped = true;
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) => _seconds = seconds;
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSecondsRealtime(float time) => _seconds = time;
    }

    public class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) => _predicate = predicate;
    }

    /// <summary>
    /// A running routine. A yield resumes no earlier than the next frame: null then, WaitForSeconds
    /// on game time, WaitForSecondsRealtime on real time, WaitUntil once its predicate holds.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        readonly IEnumerator _routine;
        internal bool _stopped;
        int _yieldFrame;
        double _wakeTime, _wakeRealtime;
        Func<bool> _until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
        }

        internal bool Ready
        {
            get
            {
                if (EngineHost.FrameCount <= _yieldFrame) return false;
                if (_until != null) return _until();
                return Time._time >= _wakeTime && Time._unscaledTime >= _wakeRealtime;
            }
        }

        /// <summary>Runs to the next yield; false once the routine has ended or failed.</summary>
        internal bool Step()
        {
            try
            {
                if (!_routine.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
            _yieldFrame = EngineHost.FrameCount;
            // Only WaitUntil, WaitForSeconds and WaitForSecondsRealtime are recognised here, so a
            // yielded Coroutine or IEnumerator resumes on the next frame, while Unity waits until
            // that nested routine has finished.
            _until = (_routine.Current as WaitUntil)?._predicate;
            _wakeTime = _routine.Current is WaitForSeconds wait ? Time._time + wait._seconds : 0;
            _wakeRealtime = _routine.Current is WaitForSecondsRealtime real ? Time._unscaledTime + real._seconds : 0;
            return true;
        }
    }
}
