// Stand-in for the Unity player loop: the running scene, script messages, coroutines, invokes, Destroy and
// Instantiate, frame by frame with a fixed deltaTime. The console host and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static float FrameRate = 60f;
        /// <summary>Every line that the stand-ins printed, in order.</summary>
        public static readonly List<string> Output = new List<string>();
        /// <summary>Exceptions thrown by scripts; as in Unity they are logged and the frame goes on.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<(Object obj, double time)> destroyQueue = new List<(Object, double)>();
        static readonly Dictionary<int, Action> sceneBuilders = new Dictionary<int, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static int building;
        static bool inEndOfFrame;
        static bool inBackground;
        public static bool InBackground => inBackground;
        internal static int pendingScene = -1;
        internal static readonly List<AsyncOperation> sceneOperations = new List<AsyncOperation>();
        internal static readonly HashSet<string> keysDown = new HashSet<string>();
        internal static event Action OnFrame;
        internal static event Action OnReset;

        public static IEnumerable<GameObject> LiveObjects => objects.Where(g => !g.destroyed);

        /// <summary>Forgets every object, scene, coroutine and time, and reseeds Random, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
            sceneBuilders.Clear(); sceneOperations.Clear(); keysDown.Clear(); Output.Clear(); Exceptions.Clear();
            Rigidbody.all.Clear(); GUI.Drawn.Clear(); Social.Active = new SocialPlatforms.Local();
            pendingScene = -1; building = 0; inBackground = false;
            Time.Reset();
            // Random starts from the same seed after every Reset here, so runs repeat; Unity seeds
            // it afresh each time the player starts.
            Random.InitState(0);
            SceneManager.active = default;
            OnReset?.Invoke();
        }

        public static void Print(string line)
        {
            Output.Add(line);
            Console.WriteLine(line);
        }

        public static void RegisterScene(int buildIndex, Action build) => sceneBuilders[buildIndex] = build;

        /// <summary>Runs build with Awake and OnEnable held back, then wakes every object it made, as a scene load does.</summary>
        public static void Build(Action build)
        {
            building++;
            try { build(); }
            finally { building--; }
            if (building == 0)
                foreach (GameObject go in objects.ToList())
                    if (go.transform.parentTransform == null && go.activeSelf && !go.destroyed) ActivateTree(go);
        }

        /// <summary>Takes an object (and its children) out of the running scene, as a prefab: it gets no calls.</summary>
        public static GameObject Prefab(GameObject go)
        {
            foreach (GameObject g in Tree(go))
            {
                g.live = false;
                objects.Remove(g);
                foreach (Component c in g.components) if (c is MonoBehaviour mb) behaviours.Remove(mb);
            }
            return go;
        }

        public static void PressKey(string key) => keysDown.Add(key);

        /// <summary>Sends OnApplicationPause to the running scripts, as the phone does when the game goes to the background and back; no frames run while it is in the background.</summary>
        public static void ApplicationPause(bool paused)
        {
            inBackground = paused;
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (!mb.destroyed && mb.isActiveAndEnabled) Call(mb, "OnApplicationPause", paused);
        }

        public static void RunSeconds(float seconds)
        {
            int frames = (int)Math.Round(seconds * FrameRate);
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void Frame()
        {
            if (inBackground) return;
            Time.Advance(1f / FrameRate);
            Physics.Step();
            StartPending();
            ForEachRunning("Update");
            foreach (Invocation inv in invokes.ToList()) inv.Tick();
            foreach (Coroutine co in coroutines.ToList()) if (!co.endOfFrame && co.Ready()) co.Step();
            OnFrame?.Invoke();
            ForEachRunning("LateUpdate");
            foreach (AsyncOperation op in sceneOperations.ToList()) op.Tick();
            GUI.BeginFrame();
            // OnGUI gets one call per frame here; Unity calls it more than once a frame, at least
            // for layout and repaint, and again for input events.
            ForEachRunning("OnGUI");
            inEndOfFrame = true;
            foreach (Coroutine co in coroutines.ToList()) if (co.endOfFrame && co.frame <= Time.frameCount) co.Step();
            inEndOfFrame = false;
            DestroyDue();
            if (pendingScene >= 0) LoadNow();
            keysDown.Clear();
        }

        static void StartPending()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var due = behaviours.Where(mb => !mb.started && mb.awoken && !mb.destroyed && mb.isActiveAndEnabled).ToList();
                if (due.Count == 0) return;
                foreach (MonoBehaviour mb in due)
                    if (!mb.started && !mb.destroyed && mb.isActiveAndEnabled) { mb.started = true; Call(mb, "Start"); }
            }
        }

        static void ForEachRunning(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Call(mb, message);
        }

        // ---- script messages ----

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (methods.TryGetValue((type, name, argCount), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
            return methods[(type, name, argCount)] = found;
        }

        internal static object Call(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, args.Length);
            if (m == null) return null;
            try
            {
                object result = m.Invoke(mb, args);
                // Any message whose method returns an IEnumerator is run as a coroutine here;
                // Unity allows this for Start and some event messages but not for Update.
                if (result is IEnumerator routine) mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return null;
        }

        public static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        // ---- the running scene ----

        internal static void Register(GameObject go)
        {
            if (go.live) return;
            go.live = true;
            objects.Add(go);
            foreach (Component c in go.components) if (c is MonoBehaviour mb) behaviours.Add(mb);
        }

        internal static void ComponentAdded(Component c)
        {
            if (!c.gameObject.live) return;
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (building == 0 && c.gameObject.activeInHierarchy) ActivateComponent(c);
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
                foreach (GameObject g in Tree(child.gameObject)) yield return g;
        }

        internal static void HierarchyActivityChanged(GameObject go, bool wasActive)
        {
            if (!go.live || building > 0) return;
            bool now = go.activeInHierarchy;
            if (!wasActive && now) ActivateTree(go);
            else if (wasActive && !now) DeactivateTree(go);
        }

        static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToList()) ActivateComponent(c);
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) ActivateTree(child.gameObject);
        }

        static void ActivateComponent(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.onEnableCalled && mb.gameObject.activeInHierarchy) { mb.onEnableCalled = true; Call(mb, "OnEnable"); }
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToList())
                if (c is MonoBehaviour mb) { Disable(mb); StopCoroutines(mb); }
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) DeactivateTree(child.gameObject);
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.onEnableCalled) return;
            mb.onEnableCalled = false;
            Call(mb, "OnDisable");
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.gameObject.live || building > 0 || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) ActivateComponent(mb);
            else Disable(mb);
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object obj, float t) => destroyQueue.Add((obj, Time.timeAsDouble + t));

        static void DestroyDue()
        {
            var due = destroyQueue.Where(d => d.time <= Time.timeAsDouble).ToList();
            destroyQueue.RemoveAll(d => d.time <= Time.timeAsDouble);
            foreach (var (obj, _) in due)
            {
                if (obj.destroyed) continue;
                if (obj is GameObject go) DestroyObject(go, true);
                else if (obj is Component c) DestroyComponent(c);
                else obj.destroyed = true;
            }
        }

        static void DestroyObject(GameObject go, bool detach)
        {
            if (go.activeInHierarchy && go.live) DeactivateTree(go);
            foreach (Transform child in go.transform.children.ToList()) DestroyObject(child.gameObject, false);
            foreach (Component c in go.components.ToList()) DestroyComponent(c);
            if (detach) go.transform.parentTransform?.children.Remove(go.transform);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (c.gameObject.live) { Disable(mb); StopCoroutines(mb); if (mb.awoken) Call(mb, "OnDestroy"); }
                behaviours.Remove(mb);
                invokes.RemoveAll(i => i.owner == mb);
            }
            if (!(c is Transform)) c.gameObject.components.Remove(c);
            c.destroyed = true;
        }

        // ---- Instantiate ----

        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            // Only a GameObject or a component can be cloned here: any other Object, such as a
            // ScriptableObject, leaves source null, whereas Unity copies it.
            GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from) CopyFields(from, pair.Value, from.GetType(), map);
            if (parent != null) copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            foreach (GameObject g in Tree(copy)) Register(g);
            if (building == 0 && copy.activeInHierarchy) ActivateTree(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform)
            {
                activeSelfFlag = source.activeSelfFlag
            };
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
            && !typeof(Delegate).IsAssignableFrom(f.FieldType);

        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                // A null field stays null in the copy here; Unity's serializer gives a null array
                // or list an empty one and a null serializable class field a new instance.
                case null: return null;
                case Object o: return map.TryGetValue(o, out object mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            Type type = value.GetType();
            if (type.IsClass && type.IsSerializable)
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, type, map);
                return copy;
            }
            // Anything else, including an instance of a class without [Serializable], is shared by
            // reference here; Unity does not serialize such a field, so its clone keeps the value
            // its constructor gave.
            return value;
        }

        // ---- coroutines and invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        internal static void StopCoroutine(Coroutine co) { if (co != null) { co.done = true; coroutines.Remove(co); } }
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == owner).ToList()) StopCoroutine(co);
        }
        internal static void Finished(Coroutine co) => coroutines.Remove(co);
        internal static bool InEndOfFrame => inEndOfFrame;

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            MethodInfo m = FindMethod(owner.GetType(), method, 0);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called."); return; }
            invokes.Add(new Invocation { owner = owner, method = method, next = Time.timeAsDouble + time, repeat = repeat });
        }

        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double next;
            public float repeat;
            public void Tick()
            {
                if (owner.destroyed || !owner.gameObject.activeInHierarchy || Time.timeAsDouble < next) return;
                next += repeat;
                Call(owner, method);
            }
        }

        // ---- scenes ----

        internal static void LoadNow()
        {
            int index = pendingScene;
            pendingScene = -1;
            if (!sceneBuilders.TryGetValue(index, out Action build)) { Debug.LogError("Scene " + index + " couldn't be loaded: it is not in the build settings."); return; }
            foreach (GameObject go in objects.Where(g => g.transform.parentTransform == null && !g.dontDestroyOnLoad).ToList())
                DestroyObject(go, true);
            destroyQueue.RemoveAll(d => d.obj.destroyed);
            Time.LevelLoaded();
            SceneManager.active = new Scene { buildIndex = index };
            Build(build);
            foreach (AsyncOperation op in sceneOperations.Where(o => o.sceneIndex == index).ToList()) op.Loaded();
        }
    }
}
