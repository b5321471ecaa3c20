// Stand-in for the game engine's object model and frame loop, written for this project from the
// scripts' calls: objects, components, the life cycle callbacks, coroutines, Invoke, messages,
// Instantiate and Destroy. The host (example, tests) builds scenes and runs frames through Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class Object
    {
        string objectName = "";
        internal bool destroyed;
        public virtual string name { get => objectName; set => objectName = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o == null);
        public override bool Equals(object o) => o is Object u ? this == u : o is null && this == null;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// Gives the short type name, as "Door (GameObject)"; Unity writes the full name, as "Door
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Clone(original, null, (position, rotation));
        public static void Destroy(Object obj) { if (obj) Engine.destroyQueue.Add(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.keepOnLoad = true;
        }
        /// <summary>
        /// Only components are searched, so FindObjectOfType&lt;GameObject&gt;() gives null here,
        /// while Unity returns an active GameObject.
        /// </summary>
        public static T FindObjectOfType<T>() where T : class => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : class =>
            Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Creates the object without calling Awake or OnEnable, which Unity calls on a new
        /// ScriptableObject instance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, keepOnLoad;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; internal set; }
        public GameObject gameObject => this;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (Engine.loading > 0) Engine.created.Add(c);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy && Engine.loading == 0)
            {
                if (value) Engine.Activate(this); else Engine.Deactivate(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            if (c is RectTransform rt)
            {
                rt.CopyFrom(transform);
                components[components.IndexOf(transform)] = rt;
                rt.gameObject = this;
                transform = rt;
                return rt;
            }
            Attach(c);
            Engine.Normalize(c);
            if (Engine.loading == 0 && activeInHierarchy) Engine.ActivateComponent(c);
            return c;
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                list.AddRange(GetComponents<T>());
                foreach (Transform child in transform) list.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            }
            return list.ToArray();
        }
        public bool CompareTag(string t) => tag == t;

        /// <summary>
        /// A tag that is not defined just finds nothing and gives null here; Unity throws a
        /// UnityException for it.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string t) =>
            Engine.objects.FirstOrDefault(g => !g.destroyed && g.tag == t && g.activeInHierarchy);

        /// <summary>
        /// A method with no receiver is ignored here; Unity's default option for SendMessage logs
        /// an error when no script has the method.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (var c in components.OfType<MonoBehaviour>().ToArray()) Engine.Call(c, methodName);
        }
        public void BroadcastMessage(string methodName)
        {
            if (!activeInHierarchy) return;
            SendMessage(methodName);
            foreach (Transform child in transform.Children()) child.gameObject.BroadcastMessage(methodName);
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public bool CompareTag(string t) => gameObject.tag == t;
        public void BroadcastMessage(string methodName) => gameObject.BroadcastMessage(methodName);
        internal virtual void EngineUpdate() { }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool onEnableCalled, started;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (awoken && gameObject.activeInHierarchy && Engine.loading == 0)
                {
                    if (value) Engine.ActivateComponent(this); else Engine.DisableComponent(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>
        /// Starts even when the object is inactive; Unity refuses with an error for a coroutine on
        /// an inactive GameObject.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { routine = routine, owner = this };
            coroutines.Add(c);
            Engine.Step(c);
            return c;
        }
        public void StopCoroutine(Coroutine c) { if (c != null) c.done = true; }
        public void StopAllCoroutines() { foreach (var c in coroutines) c.done = true; }
        public void Invoke(string methodName, float time) =>
            Engine.invokes.Add((this, methodName, Time.time + time));
        public bool IsInvoking(string methodName) => Engine.invokes.Exists(i => i.target == this && i.method == methodName);
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal object wait;
        internal float until;
        internal int frame;
        internal bool started;
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class Debug
    {
        /// <summary>Where the log goes; the host may point it elsewhere.</summary>
        public static System.IO.TextWriter output = Console.Error;
        public static void Log(object message) => output?.WriteLine(message);
        public static void LogError(object message) => output?.WriteLine("Error: " + message);
        public static void LogException(Exception e) => output?.WriteLine("Exception: " + e);
        /// <summary>
        /// Draws nothing here; in Unity the ray shows in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// The header text is dropped, as is the menu path of AddComponentMenu below; Unity shows them
    /// in the Inspector and in the Add Component menu.
    /// </summary>
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    /// <summary>The host's side of the stand-in: scenes by build index, and the frames it runs.</summary>
    public static class Host
    {
        public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();

        /// <summary>Builds objects as a scene does: fields first, then Awake and OnEnable.</summary>
        public static void Build(Action build)
        {
            Engine.loading++;
            try { build(); }
            finally { Engine.loading--; }
            Engine.FinishLoading();
        }

        /// <summary>Replaces the open scene by the one registered under that build index, now.</summary>
        public static void Load(int buildIndex)
        {
            SceneManagement.Scene old = SceneManagement.SceneManager.GetActiveScene();
            foreach (var g in Engine.objects.Where(g => g.transform.parent == null && !g.keepOnLoad && !g.destroyed).ToList())
                Engine.DestroyNow(g);
            SceneManagement.SceneManager.sceneUnloaded?.Invoke(old);
            SceneManagement.SceneManager.active = new SceneManagement.Scene { buildIndex = buildIndex };
            Build(scenes[buildIndex]);
        }

        /// <summary>Ends every object, scene, key, timer and resource: a new start for a test.</summary>
        public static void Reset()
        {
            foreach (var g in Engine.objects.Where(g => g.transform.parent == null).ToList()) Engine.DestroyNow(g);
            Engine.objects.Clear();
            Engine.invokes.Clear();
            Engine.destroyQueue.Clear();
            Engine.pendingScene = null;
            Engine.created.Clear();
            scenes.Clear();
            Resources.assets.Clear();
            Input.Clear();
            Time.timeScale = 1f;
            Screen.SetResolution(Screen.resolutions[2].width, Screen.resolutions[2].height, true);
            QualitySettings.SetQualityLevel(2);
            QualitySettings.vSyncCount = 0;
            XR.InputDevices.features.Clear();
            SceneManagement.SceneManager.active = new SceneManagement.Scene { buildIndex = -1 };
            SceneManagement.SceneManager.sceneUnloaded = null;
        }

        public static void Frames(int count, float dt = 0.02f)
        {
            for (int i = 0; i < count; i++) Frame(dt);
        }

        public static void Frame(float dt = 0.02f)
        {
            Time.deltaTime = dt * Time.timeScale;
            Time.realtimeSinceStartup += dt;
            Input.BeginFrame();
            Engine.RunStarts();
            Engine.fixedTime += Time.deltaTime;
            while (Engine.fixedTime >= Time.fixedDeltaTime - 1e-6f)
            {
                Engine.fixedTime -= Time.fixedDeltaTime;
                Engine.Broadcast("FixedUpdate");
                Physics.Step();
            }
            Time.time += Time.deltaTime;
            Engine.RunStarts();
            Engine.Broadcast("Update");
            foreach (var inv in Engine.invokes.Where(i => i.at <= Time.time).ToList())
            {
                Engine.invokes.Remove(inv);
                if (inv.target) Engine.Call(inv.target, inv.method);
            }
            foreach (var b in Engine.Live<Behaviour>().Where(b => b.enabled && b.gameObject.activeInHierarchy).ToList())
                b.EngineUpdate();
            foreach (var m in Engine.Live<MonoBehaviour>().ToList())
                foreach (var c in m.coroutines.ToList()) Engine.Step(c);
            Engine.Broadcast("LateUpdate");
            Engine.EndFrame();
            Engine.frameCount++;
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<(MonoBehaviour target, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<Component> created = new List<Component>();
        internal static int loading, frameCount;
        internal static float fixedTime;
        internal static int? pendingScene;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Assembly engineAssembly = typeof(Engine).Assembly;

        internal static IEnumerable<T> Live<T>() where T : Component =>
            objects.ToList().Where(g => !g.destroyed).SelectMany(g => g.components.ToList()).OfType<T>().Where(c => !c.destroyed);

        static MethodInfo Find(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a script's message by name, as the engine does; an exception is logged.</summary>
        internal static void Call(Component c, string name, params object[] args)
        {
            MethodInfo m = Find(c.GetType(), name, args.Length);
            if (m == null) return;
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Broadcast(string name)
        {
            foreach (var b in Live<MonoBehaviour>().ToList())
                if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, name);
        }

        internal static void RunStarts()
        {
            foreach (var b in Live<MonoBehaviour>().ToList())
                if (!b.started && b.awoken && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    Call(b, "Start");
                }
        }

        internal static void ActivateComponent(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour) Call(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !b.onEnableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.onEnableCalled = true;
                if (b is MonoBehaviour) Call(b, "OnEnable");
            }
        }

        internal static void DisableComponent(Behaviour b)
        {
            if (!b.onEnableCalled) return;
            b.onEnableCalled = false;
            if (b is MonoBehaviour) Call(b, "OnDisable");
        }

        internal static void Activate(GameObject g)
        {
            foreach (var c in g.components.ToList())
            {
                if (!g.activeInHierarchy) return;
                ActivateComponent(c);
            }
            foreach (Transform child in g.transform.Children())
                if (child.gameObject.active) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject g)
        {
            foreach (var c in g.components.ToList())
            {
                if (c is Behaviour b) DisableComponent(b);
                if (c is MonoBehaviour m) m.StopAllCoroutines();
            }
            foreach (Transform child in g.transform.Children())
                if (child.gameObject.active) Deactivate(child.gameObject);
        }

        internal static void FinishLoading()
        {
            if (loading > 0) return;
            var list = created.ToList();
            created.Clear();
            foreach (var c in list) Normalize(c);
            foreach (var c in list)
                if (!c.destroyed && c.gameObject.activeInHierarchy) ActivateComponent(c);
        }

        internal static void Step(Coroutine c)
        {
            if (c.done || !c.owner) { c.done = true; c.owner?.coroutines.Remove(c); return; }
            if (c.started && c.frame == frameCount) return;
            c.started = true;
            c.frame = frameCount;
            switch (c.wait)
            {
                case WaitForSeconds _: if (Time.time < c.until) return; break;
                case WaitForSecondsRealtime _: if (Time.realtimeSinceStartup < c.until) return; break;
                case Coroutine other: if (!other.done) return; break;
                case AsyncOperation op: if (!op.isDone) return; break;
            }
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || c.done) { c.done = true; c.owner.coroutines.Remove(c); return; }
            c.wait = c.routine.Current;
            if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
            if (c.wait is WaitForSecondsRealtime r) c.until = Time.realtimeSinceStartup + r.seconds;
            if (c.wait is IEnumerator nested) c.wait = c.owner.StartCoroutine(nested);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) Deactivate(g);
                foreach (Transform child in g.transform.Children()) DestroyNow(child.gameObject);
                foreach (var c in g.components.ToList())
                {
                    if (c.awoken && c is MonoBehaviour) Call(c, "OnDestroy");
                    c.destroyed = true;
                }
                g.transform.SetParentRaw(null);
                g.destroyed = true;
                objects.Remove(g);
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is Behaviour b && c.gameObject.activeInHierarchy) DisableComponent(b);
                if (c.awoken && c is MonoBehaviour) Call(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        internal static void EndFrame()
        {
            var list = destroyQueue.ToList();
            destroyQueue.Clear();
            foreach (var o in list) DestroyNow(o);
            SceneManagement.SceneManager.Progress();
            if (pendingScene is int index)
            {
                pendingScene = null;
                Host.Load(index);
            }
        }

        // ---- serialized fields: made non-null as the engine's loader does, and copied by Instantiate

        static bool IsEngineType(Type t) => t.Assembly == engineAssembly;

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Transform) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && (IsEngineType(type) || f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.Name.Contains("k__BackingField"))
                        yield return f;
        }

        static bool IsData(Type t) => t.IsDefined(typeof(SerializableAttribute)) && !t.IsPrimitive && !t.IsEnum && !typeof(Object).IsAssignableFrom(t) && t != typeof(string);

        internal static void Normalize(object o, int depth = 0)
        {
            if (o == null || depth > 6 || IsEngineType(o.GetType()) && depth == 0) return;
            foreach (var f in SerializedFields(o.GetType()))
            {
                object v = f.GetValue(o);
                object n = Normalized(v, f.FieldType, depth);
                if (!ReferenceEquals(n, v) || f.FieldType.IsValueType) f.SetValue(o, n);
            }
        }

        static object Normalized(object v, Type t, int depth)
        {
            if (t == typeof(string)) return v ?? "";
            if (t.IsArray)
            {
                var a = (Array)v ?? Array.CreateInstance(t.GetElementType(), 0);
                for (int i = 0; i < a.Length; i++) a.SetValue(Normalized(a.GetValue(i), t.GetElementType(), depth + 1), i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return v ?? Activator.CreateInstance(t);
            if (typeof(Events.UnityEventBase).IsAssignableFrom(t)) return v ?? Activator.CreateInstance(t);
            if (IsData(t) && !IsEngineType(t))
            {
                if (v == null) v = Activator.CreateInstance(t, true);
                Normalize(v, depth + 1);
            }
            return v;
        }

        internal static T Clone<T>(T original, Transform parent, (Vector3, Quaternion)? pose) where T : Object
        {
            // Only GameObjects and components can be cloned here: for a Material, ScriptableObject
            // or other Object, source is null and CloneTree throws, where Unity returns a copy.
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<Object, Object>();
            loading++;
            GameObject copy;
            try
            {
                copy = CloneTree(source, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c && !(c is Transform) || pair.Key is RectTransform)
                        foreach (var f in SerializedFields(pair.Key.GetType()))
                            f.SetValue(pair.Value, Copy(f.GetValue(pair.Key), map, 0));
                if (parent != null) copy.transform.SetParent(parent, false);
                if (pose is (Vector3 p, Quaternion r)) { copy.transform.position = p; copy.transform.rotation = r; }
            }
            finally { loading--; }
            FinishLoading();
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            // The copy keeps the source's name; Unity adds "(Clone)" to the name of the copied
            // root.
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, active = src.active };
            if (src.transform is RectTransform) go.AddComponent<RectTransform>();
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                Component n = go.AddComponent(c.GetType());
                if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
                map[c] = n;
            }
            foreach (Transform child in src.transform.Children())
                CloneTree(child.gameObject, map).transform.SetParentRaw(go.transform);
            return go;
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || depth > 6) return v;
            Type t = v.GetType();
            if (v is Object u) return map.TryGetValue(u, out var m) ? m : u;
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Events.UnityEventBase ev) return ev.Copy(o => o is Object k && map.TryGetValue(k, out var n) ? n : o);
            if (v is Array a)
            {
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (v is IList list && t.IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var e in list) n.Add(Copy(e, map, depth + 1));
                return n;
            }
            if (t.IsValueType || IsData(t))
            {
                object n = t.IsValueType ? v : Activator.CreateInstance(t, true);
                foreach (var f in SerializedFields(t)) f.SetValue(n, Copy(f.GetValue(v), map, depth + 1));
                return n;
            }
            return v;
        }
    }
}
