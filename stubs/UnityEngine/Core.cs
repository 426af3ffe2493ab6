// Stand-in for the Unity engine (objects, components, lifecycle, coroutines, frames): only what
// the project's scripts, the other stand-ins, the example host and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable 660, 661
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => !a ? !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => PlayerLoop.Clone(original);
        public static void Destroy(Object obj) { if (obj) PlayerLoop.destroyQueue.Add(obj); }
        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).keep = true;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep, asset, active = true;
        public Transform transform { get; }

        public GameObject(string name) : this(name, false) { }
        GameObject(string name, bool asset)
        {
            this.name = name;
            this.asset = asset;
            // Every object here gets a RectTransform. In Unity a new GameObject gets a plain
            // Transform, so a cast to RectTransform that fails in Unity succeeds here.
            transform = Attach(new RectTransform());
            if (!asset) PlayerLoop.objects.Add(this);
        }

        /// <summary>Stand-in only: the root of a prefab that an AssetBundle holds; it and its children never run scripts.</summary>
        public static GameObject CreatePrefab(string name) => new GameObject(name, true);

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !asset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal T Attach<T>(T c) where T : Component
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour m) PlayerLoop.behaviours.Add(m);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            var c = Attach((T)Activator.CreateInstance(typeof(T)));
            if (c is MonoBehaviour m && activeInHierarchy) PlayerLoop.Awaken(m);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) PlayerLoop.Activate(this, value);
        }

        /// <summary>
        /// Only the object's own name is matched. Unity treats a name that contains '/' as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => PlayerLoop.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public void SendMessage(string methodName, object value = null)
        {
            // A message that no script on the object defines is dropped without a word. Unity's
            // SendMessage logs an error for a missing receiver by default.
            foreach (var m in components.OfType<MonoBehaviour>().ToList()) PlayerLoop.Call(m, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        [NonSerialized] Transform _parent;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 localEulerAngles;

        public Transform parent => _parent;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p)
        {
            // The local position, rotation and scale stay unchanged. Unity's SetParent keeps the
            // world transform by default, so it changes the local values.
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var n in path.Split('/')) t = t?.children.FirstOrDefault(c => c.name == n);
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition, sizeDelta;
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour m && m.awoken && gameObject.activeInHierarchy)
                {
                    if (value) PlayerLoop.Awaken(m); else PlayerLoop.Disable(m);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, onEnabled, started;

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy && !destroyed;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The coroutine starts even when the object is inactive. Unity refuses in that case
            // and logs an error.
            var c = new Coroutine { owner = this, routine = routine };
            PlayerLoop.coroutines.Add(c);
            PlayerLoop.Step(c);
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in PlayerLoop.coroutines) if (ReferenceEquals(c.owner, this)) c.done = true;
        }

        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    /// <summary>Stand-in only: the host drives the engine with Frame; tests start afresh with Reset.</summary>
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Action> posted = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Runs an action at the start of the next frame, as native code's messages arrive.</summary>
        public static void Post(Action action) { lock (posted) posted.Add(action); }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            Action[] now;
            lock (posted) { now = posted.ToArray(); posted.Clear(); }
            foreach (var a in now)
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
            foreach (var m in behaviours.ToList())
            {
                if (m.started || !m.awoken || !m.isActiveAndEnabled) continue;
                m.started = true;
                if (Call(m, "Start") is IEnumerator routine) m.StartCoroutine(routine);
            }
            foreach (var m in behaviours.ToList()) if (m.started && m.isActiveAndEnabled) Call(m, "Update");
            foreach (var c in coroutines.ToList()) if (!c.done && !(c.wait is WaitForEndOfFrame) && Ready(c)) Step(c);
            foreach (var c in coroutines.ToList()) if (!c.done && c.wait is WaitForEndOfFrame) Step(c);
            coroutines.RemoveAll(c => c.done);
            var queue = destroyQueue.ToList();
            destroyQueue.Clear();
            foreach (var o in queue) DestroyNow(o);
        }

        /// <summary>Destroys every object, kept ones too, and forgets pending work and log listeners.</summary>
        public static void Reset()
        {
            for (int i = 0; i < 3; i++) foreach (var g in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(g);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            lock (posted) posted.Clear();
            Application.ClearListeners();
        }

        static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case WaitForSeconds _: return Time.time >= c.until;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case Coroutine other: return other.done;
                default: return c.frame < Time.frameCount;
            }
        }

        internal static void Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e) { c.done = true; Debug.LogException(e); return; }
            c.wait = c.routine.Current;
            c.frame = Time.frameCount;
            if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
        }

        /// <summary>Calls a message method found by name, public or not, along the base types; exceptions are logged.</summary>
        internal static object Call(MonoBehaviour m, string name, params object[] args)
        {
            var type = m.GetType();
            if (!methods.TryGetValue((type, name), out var method))
            {
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (var t = type; method == null && t != null; t = t.BaseType) method = t.GetMethods(all).FirstOrDefault(x => x.Name == name);
                methods[(type, name)] = method;
            }
            if (method == null) return null;
            var a = new object[method.GetParameters().Length];
            Array.Copy(args, a, Math.Min(args.Length, a.Length));
            try { return method.Invoke(m, a); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Awaken(MonoBehaviour m)
        {
            if (!m.awoken) { m.awoken = true; Call(m, "Awake"); }
            if (m.enabled && !m.onEnabled && m.gameObject.activeInHierarchy) { m.onEnabled = true; Call(m, "OnEnable"); }
        }

        internal static void Disable(MonoBehaviour m)
        {
            if (m.onEnabled) { m.onEnabled = false; Call(m, "OnDisable"); }
        }

        internal static void Activate(GameObject go, bool on)
        {
            foreach (var m in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (on) Awaken(m);
                else { Disable(m); m.StopAllCoroutines(); }
            }
            foreach (var c in go.transform.children.ToList()) if (c.gameObject.active) Activate(c.gameObject, on);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (var c in g.components.ToList()) DestroyNow(c);
                foreach (var child in g.transform.children.ToList()) DestroyNow(child.gameObject);
                g.transform.SetParent(null);
                objects.Remove(g);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour m)
                {
                    Disable(m);
                    m.StopAllCoroutines();
                    if (m.awoken) Call(m, "OnDestroy");
                    behaviours.Remove(m);
                }
                c.gameObject.components.Remove(c);
            }
            o.destroyed = true;
        }

        /// <summary>Copies a hierarchy: components made anew take the original's public, [SerializeField]
        /// and engine fields, with references into the hierarchy pointed at the copies.</summary>
        internal static T Clone<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var root = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copy = CloneTree(root, null, map);
            copy.name = root.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (!(pair.Key is Component src)) continue;
                for (var t = src.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly)) continue;
                        var v = f.GetValue(src);
                        // Values that are not engine objects, such as lists and arrays, are copied
                        // by reference, so the copy shares them with the original. Unity's
                        // Instantiate serializes such fields, so the copy gets its own list.
                        f.SetValue(pair.Value, v is Object o && map.TryGetValue(o, out var mapped) ? mapped : v);
                    }
                }
            }
            if (copy.activeInHierarchy) Activate(copy, true);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { active = src.active };
            go.transform.SetParent(parent);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components.Skip(1)) map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (var child in src.transform.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }
    }
}
