// Stand-in for the Unity player loop (no engine here): frames of a fixed 0.02 s with Start, FixedUpdate, physics,
// Update, coroutines, Invoke timers and destroys; scene loading through builders that the host registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Always 0.02 in this stub, the same as fixedDeltaTime; in Unity deltaTime is the measured
        /// length of the last frame and varies.
        /// </summary>
        public static float deltaTime { get { return Engine.FrameStep; } }
        public static float fixedDeltaTime { get { return Engine.FrameStep; } }
        public static int frameCount { get; internal set; }
    }

    public static class Engine
    {
        internal const float FrameStep = 0.02f;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<(Object obj, float time)> pendingDestroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static string pendingScene;
        static bool building;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();

        /// <summary>Set by Application.Quit: the host ends its loop.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>The scene's objects, active or not (prefabs left out).</summary>
        public static IEnumerable<GameObject> AllObjects
        {
            get { return objects.Where(o => !o.isPrefab && !o.destroyed).ToList(); }
        }

        public static void RegisterScene(string name, Action build)
        {
            builders[name] = build;
        }

        /// <summary>Marks a hierarchy as a prefab: out of the scene, it gets no messages and no Find finds it.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            foreach (Transform child in go.transform)
            {
                MakePrefab(child.gameObject);
            }
            return go;
        }

        public static void PressKey(KeyCode key)
        {
            keysPressed.Add(key);
        }

        /// <summary>Destroys everything and clears time, pending work and the package stand-ins' records: a fresh world.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
            }
            objects.Clear();
            pendingDestroys.Clear();
            pendingScene = null;
            Errors.Clear();
            keysPressed.Clear();
            keysDown.Clear();
            QuitRequested = false;
            Time.time = 0;
            Time.frameCount = 0;
            SceneManager.Clear();
            Physics.Clear();
            AudioController.Reset();
            ControlFreak2.CF2Input.Reset();
            GooglePlayGames.PlayGamesPlatform.Reset();
            Advertisements.Advertisement.Reset();
            Monetization.Monetization.Reset();
            Purchasing.UnityPurchasing.Reset();
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameStep); i++)
            {
                Step();
            }
        }

        /// <summary>One frame: Start, FixedUpdate, physics, Update, coroutines, Invoke timers, destroys, a pending scene load.</summary>
        public static void Step()
        {
            keysDown.Clear();
            keysDown.UnionWith(keysPressed);
            keysPressed.Clear();
            Time.time += FrameStep;
            Time.frameCount++;
            ForEachScript(mb => mb.enabled && !mb.started, mb =>
            {
                mb.started = true;
                Send(mb, "Start");
            });
            // Exactly one FixedUpdate runs per frame here; Unity runs it zero or more times per
            // frame, depending on how much time has passed.
            ForEachScript(mb => mb.enabled && mb.started, mb => Send(mb, "FixedUpdate"));
            Physics.Simulate(FrameStep);
            // This loop sends no LateUpdate after Update, unlike Unity, which calls LateUpdate on
            // enabled scripts each frame after Update.
            ForEachScript(mb => mb.enabled && mb.started, mb => Send(mb, "Update"));
            ForEachScript(mb => true, RunTimers);
            foreach (GameObject go in Live())
            {
                foreach (Component c in go.components.ToList())
                {
                    if (go.InScene && (!(c is Behaviour b) || b.enabled))
                    {
                        Guard(c.EngineUpdate);
                    }
                }
            }
            foreach (var d in pendingDestroys.ToList())
            {
                if (d.time <= Time.time + 0.0001f)
                {
                    pendingDestroys.Remove(d);
                    DestroyNow(d.obj);
                }
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadNow(name);
            }
        }

        internal static void RequestScene(string name)
        {
            if (!builders.ContainsKey(name))
            {
                throw new ArgumentException("Scene '" + name + "' is not registered");
            }
            pendingScene = name;
        }

        static void LoadNow(string name)
        {
            foreach (GameObject go in objects.ToList())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            objects.RemoveAll(o => o.destroyed);
            pendingDestroys.Clear();
            Physics.Clear();
            var before = new HashSet<GameObject>(objects);
            building = true;
            try
            {
                builders[name]();
            }
            finally
            {
                building = false;
            }
            SceneManager.SetActive(name);
            foreach (GameObject go in objects.ToList())
            {
                if (!before.Contains(go) && go.InScene)
                {
                    Wake(go);
                }
            }
            SceneManager.Loaded(name);
        }

        static List<GameObject> Live()
        {
            return objects.Where(o => o.InScene).ToList();
        }

        static void ForEachScript(Func<MonoBehaviour, bool> which, Action<MonoBehaviour> act)
        {
            foreach (GameObject go in Live())
            {
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                {
                    if (mb.awoken && go.InScene && !mb.destroyed && which(mb))
                    {
                        act(mb);
                    }
                }
            }
        }

        static void RunTimers(MonoBehaviour mb)
        {
            foreach (Coroutine c in mb.coroutines.ToList())
            {
                if (mb.coroutines.Contains(c) && mb.gameObject.InScene && Time.time >= c.resumeAt - 0.0001f && Time.frameCount >= c.resumeFrame)
                {
                    Advance(mb, c);
                }
            }
            foreach (var invoke in mb.invokes.ToList())
            {
                if (mb.invokes.Contains(invoke) && mb.gameObject.InScene && Time.time >= invoke.time - 0.0001f)
                {
                    mb.invokes.Remove(invoke);
                    Send(mb, invoke.method);
                }
            }
        }

        /// <summary>Runs a coroutine to its next yield and notes when it resumes.</summary>
        internal static void Advance(MonoBehaviour mb, Coroutine c)
        {
            while (c.routines.Count > 0)
            {
                IEnumerator top = c.routines.Peek();
                bool more = false;
                Guard(() => more = top.MoveNext());
                if (!more)
                {
                    c.routines.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    c.routines.Push(nested);
                    continue;
                }
                // Any other yielded value waits exactly one frame here. That includes a Coroutine
                // returned by StartCoroutine, for which Unity instead waits until that coroutine
                // finishes.
                float wait = top.Current is WaitForSeconds w ? w.seconds : 0f;
                c.resumeAt = Time.time + wait;
                c.resumeFrame = Time.frameCount + 1;
                return;
            }
            mb.coroutines.Remove(c);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                }
                methods[(type, name)] = m;
            }
            return m;
        }

        /// <summary>Calls a message method found by name, as Unity does, with the argument when it takes one.</summary>
        internal static void Send(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null)
            {
                return;
            }
            object result = null;
            Guard(() => result = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null));
            if (result is IEnumerator routine)
            {
                mb.StartCoroutine(routine);
            }
        }

        /// <summary>As in Unity, a script's exception is logged and the frame goes on; the host can read them.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        internal static void Guard(Action act)
        {
            try
            {
                act();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException t ? t.InnerException : e;
                Errors.Add(inner);
                Console.Error.WriteLine(inner.GetType().Name + ": " + inner.Message + "\n" + inner.StackTrace);
            }
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        /// <summary>The objects of a hierarchy that are active in it now.</summary>
        internal static List<GameObject> ActiveTree(GameObject root)
        {
            var list = new List<GameObject>();
            Collect(root, list);
            return list.Where(o => o.InScene).ToList();
        }

        static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform)
            {
                Collect(child.gameObject, list);
            }
        }

        internal static void ActivationChanged(List<GameObject> before, List<GameObject> after)
        {
            if (building)
            {
                return;
            }
            foreach (GameObject go in before.Except(after))
            {
                Sleep(go);
            }
            foreach (GameObject go in after.Except(before))
            {
                Wake(go);
            }
        }

        static void Wake(GameObject go)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                if (!go.InScene)
                {
                    return;
                }
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Send(mb, "Awake");
                }
                if (mb.enabled && go.InScene)
                {
                    Send(mb, "OnEnable");
                }
            }
        }

        static void Sleep(GameObject go)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                mb.coroutines.Clear();
                mb.invokes.Clear();
                if (mb.enabled && mb.awoken)
                {
                    Send(mb, "OnDisable");
                }
            }
        }

        internal static void Added(Component c)
        {
            if (!building && c is MonoBehaviour mb && c.gameObject.InScene)
            {
                mb.awoken = true;
                Send(mb, "Awake");
                Send(mb, "OnEnable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!building && b is MonoBehaviour mb && b.gameObject.InScene)
            {
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Send(mb, "Awake");
                }
                Send(mb, b.enabled ? "OnEnable" : "OnDisable");
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (!ReferenceEquals(obj, null))
            {
                pendingDestroys.Add((obj, Time.time + t));
            }
        }

        /// <summary>
        /// No OnDestroy is sent here for a destroyed component or object; Unity calls OnDestroy on
        /// scripts that were awoken.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.enabled && mb.awoken && c.gameObject.InScene)
                {
                    Send(mb, "OnDisable");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            var go = (GameObject)obj;
            foreach (GameObject o in ActiveTree(go))
            {
                Sleep(o);
            }
            go.transform.SetParent(null, true);
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (GameObject o in all)
            {
                o.destroyed = true;
                foreach (Component comp in o.components)
                {
                    comp.destroyed = true;
                }
                objects.Remove(o);
            }
        }

        /// <summary>
        /// Instantiate: copies the whole hierarchy, every serialized field, arrays and lists copied, references inside
        /// the hierarchy pointing at the copy; the copy keeps the original's active state and enters the scene.
        /// </summary>
        internal static T Clone<T>(T original, (Vector3 position, Quaternion rotation)? place) where T : Object
        {
            if (ReferenceEquals(original, null) || original.destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original is Component oc ? oc.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            bool wasBuilding = building;
            building = true;
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.position = place.HasValue ? place.Value.position : source.transform.position;
            copy.transform.rotation = place.HasValue ? place.Value.rotation : source.transform.rotation;
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, pair.Value, map);
                }
            }
            building = wasBuilding;
            if (!building)
            {
                foreach (GameObject go in ActiveTree(copy))
                {
                    Wake(go);
                }
            }
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    var cc = (Component)Activator.CreateInstance(c.GetType());
                    cc.gameObject = copy;
                    copy.components.Add(cc);
                    map[c] = cc;
                    if (c is Behaviour b)
                    {
                        ((Behaviour)cc).enabled = b.enabled;
                    }
                }
            }
            foreach (Transform child in source.transform)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Here, fields of any type compiled into the same assembly as Engine count as
                    // serialized, even private ones, so clones copy that private state; Unity's
                    // Instantiate copies only public or SerializeField fields.
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Engine).Assembly;
                    if (serialized && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
                    {
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                    }
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (value != null && !(value is string) && value.GetType().IsClass && value.GetType().IsDefined(typeof(SerializableAttribute), false) && !(value.GetType().Namespace ?? "").StartsWith("System"))
            {
                object copy = Activator.CreateInstance(value.GetType());
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static string active = "";

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// A name that no builder was registered under throws ArgumentException in this stub, while
        /// Unity logs an error that the scene could not be loaded.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Engine.RequestScene(sceneName);
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = active };
        }

        internal static void SetActive(string name)
        {
            active = name;
        }

        internal static void Loaded(string name)
        {
            sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single);
        }

        internal static void Clear()
        {
            sceneLoaded = null;
            active = "";
        }
    }
}
