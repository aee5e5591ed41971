// Stand-in for the Unity engine's player loop, scene loading and object lifecycle. The host
// program (example/) registers the scenes, builds them and runs frames through this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<(Object target, double due)> _destroyQueue = new List<(Object, double)>();
        static readonly Dictionary<int, Action> _scenes = new Dictionary<int, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        static int? _pendingScene;
        static bool _building;

        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        public static IEnumerable<GameObject> LiveObjects => _objects.Where(go => !go._destroyed);

        public static int FrameCount { get; private set; }

        /// <summary>The build index of the scene loaded last (-1 before any).</summary>
        public static int SceneIndex { get; private set; } = -1;

        /// <summary>The build's scene list: what SceneManager.LoadScene(index) builds.</summary>
        public static void RegisterScene(int index, Action build) => _scenes[index] = build;

        /// <summary>
        /// Makes a scene whole with the builder, then runs Awake and OnEnable on its active objects.
        /// </summary>
        public static void BuildScene(Action build)
        {
            int first = _objects.Count;
            _building = true;
            try { build(); }
            finally { _building = false; }
            foreach (var go in _objects.Skip(first).ToArray())
            {
                if (!go._destroyed && IsRunning(go) && go.activeInHierarchy)
                    foreach (var behaviour in go._components.OfType<MonoBehaviour>().ToArray()) AwakeAndEnable(behaviour);
            }
        }

        /// <summary>Takes the object and its children out of the scene as a prefab asset.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go._isAsset = true;
            foreach (var child in Hierarchy(go)) _objects.Remove(child);
            return go;
        }

        public static void PressKey(KeyCode key) => Input._keys.Add(key);

        public static void PressMouse(Vector3 screenPosition)
        {
            Input._mouseDown = true;
            Input.mousePosition = screenPosition;
        }

        /// <summary>Sends the message to every behaviour of every active object.</summary>
        public static void Broadcast(string methodName, object value = null)
        {
            foreach (var go in LiveObjects.ToArray()) go.SendMessage(methodName, value);
        }

        public static void Run(float seconds, float frameLength)
        {
            for (double end = Time._unscaledTime + seconds - frameLength / 2; Time._unscaledTime < end;) Frame(frameLength);
        }

        /// <summary>
        /// One frame: Start, the host's input event (a click, a collision), Update, coroutines,
        /// LateUpdate, then the end-of-frame work.
        /// </summary>
        public static void Frame(float length, Action input = null)
        {
            FrameCount++;
            Time.unscaledDeltaTime = length;
            // Nothing caps the step here, unlike Unity, which limits deltaTime to
            // Time.maximumDeltaTime.
            Time.deltaTime = length * Time.timeScale;
            Time._time += Time.deltaTime;
            Time._unscaledTime += length;

            foreach (var behaviour in Behaviours().Where(b => !b._started))
            {
                if (!Active(behaviour) || behaviour._started) continue;
                behaviour._started = true;
                Call(behaviour, "Start");
            }
            try { input?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            foreach (var behaviour in Behaviours().Where(b => b._started)) if (Active(behaviour)) Call(behaviour, "Update");
            foreach (var coroutine in Coroutines.ToArray())
            {
                if (coroutine._stopped || coroutine._owner._destroyed) Coroutines.Remove(coroutine);
                else if (coroutine.Ready && !coroutine.Step()) Coroutines.Remove(coroutine);
            }
            foreach (var behaviour in Behaviours().Where(b => b._started)) if (Active(behaviour)) Call(behaviour, "LateUpdate");

            Input._keys.Clear();
            Input._mouseDown = false;
            foreach (var entry in _destroyQueue.Where(e => e.due <= Time._time).ToArray())
            {
                _destroyQueue.Remove(entry);
                DestroyNow(entry.target);
            }
            if (_pendingScene is int index)
            {
                _pendingScene = null;
                foreach (var root in LiveObjects.Where(go => go.transform.parent is null && !go._keep).ToArray()) DestroyNow(root);
                SceneIndex = index;
                // A build index that was never registered throws KeyNotFoundException here, at the
                // end of the frame, where Unity's LoadScene logs an error for an index that is not
                // in the build.
                BuildScene(_scenes[index]);
            }
        }

        /// <summary>A fresh start: destroys everything, kept roots too, and clears saved prefs.</summary>
        public static void Reset()
        {
            foreach (var root in LiveObjects.Where(go => go.transform.parent is null).ToArray()) DestroyNow(root);
            _objects.Clear();
            _destroyQueue.Clear();
            Coroutines.Clear();
            _pendingScene = null;
            SceneIndex = -1;
            PlayerPrefs.DeleteAll();
            Time.timeScale = 1;
            Input._keys.Clear();
            Input._mouseDown = false;
        }

        internal static void LoadScene(int index) => _pendingScene = index;

        internal static void Register(GameObject go) => _objects.Add(go);

        internal static bool IsRunning(GameObject go) => !_building && !go.transform.root.gameObject._isAsset && !go._destroyed;

        internal static Component Attach(GameObject go, Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component._gameObject = go;
            go._components.Add(component);
            return component;
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject go) =>
            new[] { go }.Concat(go.transform._children.SelectMany(child => Hierarchy(child.gameObject)));

        static MonoBehaviour[] Behaviours() =>
            LiveObjects.SelectMany(go => go._components.OfType<MonoBehaviour>()).ToArray();

        static bool Active(MonoBehaviour b) => !b._destroyed && b._enabled && b.gameObject.activeInHierarchy;

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool active = go.activeInHierarchy;
            if (active == wasActive || !IsRunning(go)) return;
            var objects = Hierarchy(go).Where(o => o.activeInHierarchy == active).ToArray();
            foreach (var behaviour in objects.SelectMany(o => o._components.OfType<MonoBehaviour>()).ToArray())
            {
                if (active) AwakeAndEnable(behaviour);
                else
                {
                    Disable(behaviour);
                    behaviour.StopAllCoroutines();
                }
            }
        }

        internal static void AwakeAndEnable(MonoBehaviour behaviour)
        {
            if (!behaviour._awoken)
            {
                behaviour._awoken = true;
                Call(behaviour, "Awake");
            }
            if (behaviour._enabled && !behaviour._onEnabled && !behaviour._destroyed && behaviour.gameObject.activeInHierarchy)
            {
                behaviour._onEnabled = true;
                Call(behaviour, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour behaviour)
        {
            if (!behaviour._onEnabled) return;
            behaviour._onEnabled = false;
            Call(behaviour, "OnDisable");
        }

        internal static void ScheduleDestroy(Object target, float delay) => _destroyQueue.Add((target, Time._time + delay));

        static void DestroyNow(Object target)
        {
            if (target._destroyed) return;
            if (target is Component component && !(target is Transform))
            {
                if (component is MonoBehaviour behaviour) Retire(behaviour);
                component._destroyed = true;
                component.gameObject._components.Remove(component);
                return;
            }
            var go = target as GameObject ?? ((Component)target).gameObject;
            if (go._destroyed) return;
            var all = Hierarchy(go).ToArray();
            foreach (var behaviour in all.SelectMany(o => o._components.OfType<MonoBehaviour>()).ToArray()) Retire(behaviour);
            foreach (var o in all)
            {
                o._destroyed = true;
                o._components.ForEach(c => c._destroyed = true);
                _objects.Remove(o);
            }
            go.transform._parent?._children.Remove(go.transform);
        }

        static void Retire(MonoBehaviour behaviour)
        {
            Disable(behaviour);
            behaviour.StopAllCoroutines();
            if (behaviour._awoken) Call(behaviour, "OnDestroy");
        }

        /// <summary>
        /// Finds the message on the most derived class first (a private method there hides the
        /// base's) and calls it; a missing argument is its parameter's default.
        /// </summary>
        internal static void Call(MonoBehaviour behaviour, string message, object value = null)
        {
            var type = behaviour.GetType();
            if (!_messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message);
                _messages[(type, message)] = method;
            }
            if (method == null) return;
            var parameters = method.GetParameters();
            var args = parameters.Select((p, i) =>
                i == 0 && value != null ? Convert(value, p.ParameterType)
                : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
            try { method.Invoke(behaviour, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static object Convert(object value, Type type) =>
            type.IsInstanceOfType(value) || !(value is IConvertible) ? value
            : System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Copies the hierarchy as Unity serializes it: engine components whole, scripts' public and
        /// [SerializeField] fields (not delegates), references into the hierarchy pointed at the copies.
        /// </summary>
        internal static GameObject Clone(GameObject source, Transform parent, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            bool building = _building;
            _building = true;
            var root = CloneTree(source, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToArray())
            {
                CopyFields(pair.Key, pair.Value, map);
                if (pair.Key is Behaviour behaviour) ((Behaviour)pair.Value)._enabled = behaviour._enabled;
            }
            root.name = source.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, false);
            _building = building;
            ActiveChanged(root, false);
            return root;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, _activeSelf = source._activeSelf };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var component in source._components.Where(c => !(c is Transform)))
                map[component] = Attach(copy, component.GetType());
            foreach (Transform child in source.transform)
            {
                var childCopy = CloneTree(child.gameObject, map).transform;
                childCopy._parent = copy.transform;
                copy.transform._children.Add(childCopy);
            }
            return copy;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            bool engineType = source.GetType().Assembly == typeof(Object).Assembly && !(source is MonoBehaviour);
            for (var t = source.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Readonly fields pass this test and are copied, unlike Unity's serializer,
                    // which skips them.
                    bool serialized = (engineType || field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        && !field.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(field.FieldType)
                        && (t != typeof(MonoBehaviour)) && Serializable(field.FieldType);
                    if (serialized) field.SetValue(target, Remap(field.GetValue(source), map));
                }
            }
        }

        /// <summary>
        /// Every value type, and arrays of arrays or lists of lists, count as serializable here,
        /// unlike Unity, which needs [Serializable] on custom structs and skips nested arrays and
        /// lists.
        /// </summary>
        static bool Serializable(Type type) =>
            type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
            || (type.IsArray && Serializable(type.GetElementType()))
            || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && Serializable(type.GetGenericArguments()[0]))
            || type.IsDefined(typeof(SerializableAttribute), false);

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(Remap(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(Remap(item, map));
                    return newList;
                case string _: return value;
            }
            if (value.GetType().IsValueType) return value;
            var instance = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, instance, map);
            return instance;
        }
    }
}
