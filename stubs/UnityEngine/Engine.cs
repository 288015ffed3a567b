// Plain stand-in for Unity (the player loop that the host drives: scenes, frames, input, messages), written from what the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Pending
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public int frame;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> components = new List<Component>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Pending> invokes = new List<Pending>();
        internal static List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        internal static List<KeyValuePair<string, AsyncOperation>> loads = new List<KeyValuePair<string, AsyncOperation>>();
        internal static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        internal static string sceneName = "";
        internal static int sceneIndex = -1;
        private static bool building;
        private static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        public static bool QuitRequested;
        public static Action<string> Output = Console.WriteLine;
        public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            invokes.Clear();
            doomed.Clear();
            loads.Clear();
            scenes.Clear();
            Resources.assets.Clear();
            sceneName = "";
            sceneIndex = -1;
            building = false;
            QuitRequested = false;
            Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Time.time = Time.deltaTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Input.pending.Clear();
            Input.axes.Clear();
            Input.pendingTouches = new Touch[0];
            Input.pendingClick = null;
            Input.BeginFrame();
            Input.EndFrame();
            Input.EndFrame();
            PlayerPrefs.Load();
            EventSystem.current = null;
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static void RegisterAsset(string path, Object asset)
        {
            Resources.assets[path] = asset;
        }

        public static GameObject NewPrefab(string name)
        {
            return new GameObject(name) { prefab = true };
        }

        private static int SceneIndex(string name)
        {
            int i = scenes.FindIndex(s => s.Key == Path.GetFileNameWithoutExtension(name));
            if (i < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            }
            return i;
        }

        public static void LoadScene(string name)
        {
            int index = SceneIndex(name);
            if (index < 0)
            {
                return;
            }
            // Old roots are destroyed and the new scene is built within this call, whereas Unity's
            // SceneManager.LoadScene completes only in the next frame.
            foreach (GameObject root in Roots())
            {
                if (!root.kept)
                {
                    DestroyNow(root);
                }
            }
            sceneName = scenes[index].Key;
            sceneIndex = index;
            building = true;
            try
            {
                scenes[index].Value();
            }
            finally
            {
                building = false;
            }
            foreach (MonoBehaviour b in Live())
            {
                Sync(b);
            }
        }

        internal static AsyncOperation QueueLoad(string name)
        {
            if (SceneIndex(name) < 0)
            {
                return null;
            }
            var op = new AsyncOperation();
            loads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
            return op;
        }

        public static void Frame(float deltaTime = 1f / 30f)
        {
            Time.frameCount++;
            Input.BeginFrame();
            var due = loads.ToArray();
            loads.Clear();
            foreach (var load in due)
            {
                // A queued load finishes all at once at the start of the next Frame call, while
                // Unity's LoadSceneAsync can spread over several frames.
                LoadScene(load.Key);
                load.Value.isDone = true;
            }
            // Each frame advances by the length the caller passes (1/30 s by default) times
            // timeScale, not by measured real time as in Unity.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            // Layout groups arrange every frame here, before Start and Update; Unity rebuilds
            // layout only when it is marked dirty, just before canvases render after LateUpdate.
            foreach (var g in components.OfType<UI.LayoutGroup>().ToArray())
            {
                if (g.isActiveAndEnabled)
                {
                    g.Arrange();
                }
            }
            foreach (MonoBehaviour b in Live())
            {
                if (b.isOn && !b.started && !b.destroyed)
                {
                    b.started = true;
                    if (Call(b, "Start") is IEnumerator routine)
                    {
                        b.StartCoroutine(routine);
                    }
                }
            }
            // No FixedUpdate or physics step runs in this loop, unlike Unity, which calls
            // FixedUpdate ahead of Update.
            Each("Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (Object.Dead(c.owner))
                {
                    coroutines.Remove(c);
                }
                else if (coroutines.Contains(c) && c.Due)
                {
                    c.Step();
                }
            }
            foreach (Pending p in invokes.ToArray())
            {
                if (p.time <= Time.time && p.frame < Time.frameCount && invokes.Remove(p) && !Object.Dead(p.owner))
                {
                    Call(p.owner, p.method);
                }
            }
            Each("LateUpdate");
            Each("OnGUI");
            Input.EndFrame();
            foreach (var d in doomed.ToArray())
            {
                if (d.Value <= Time.time)
                {
                    doomed.Remove(d);
                    DestroyNow(d.Key);
                }
            }
        }

        public static void Wait(float seconds)
        {
            float end = Time.time + seconds - 0.0001f;
            while (Time.time < end && !QuitRequested)
            {
                Frame();
            }
        }

        public static List<GameObject> Roots()
        {
            return objects.Where(g => !g.destroyed && !g.prefab && g.transform.parent == null).ToList();
        }

        public static void PressKey(KeyCode key)
        {
            Input.pending.Add(key);
        }

        public static void SetAxis(string name, float value)
        {
            Input.axes[name] = value;
        }

        public static void SetTouches(params Touch[] touches)
        {
            Input.pendingTouches = touches;
        }

        public static void ClickAt(Vector2 screenPos)
        {
            Input.pendingClick = screenPos;
        }

        public static void Tap(GameObject go)
        {
            // Pointer events go straight to the given object, without the raycast Unity's
            // EventSystem uses to pick a target; only a dead or inactive object or a CanvasGroup
            // that blocks raycasts stops them.
            if (Object.Dead(go) || !go.activeInHierarchy || !CanvasGroup.Allows(go, g => g.blocksRaycasts))
            {
                return;
            }
            var data = new PointerEventData(EventSystem.current) { pointerPress = go };
            if (EventSystem.current != null && Owner<ISelectHandler>(go) != EventSystem.current.currentSelectedGameObject)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
            Execute<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            Execute<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            Execute<IPointerClickHandler>(go, h => h.OnPointerClick(data));
        }

        private static GameObject Owner<T>(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (EventSystem.Handlers<T>(t.gameObject).Count > 0)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        private static void Execute<T>(GameObject go, Action<T> action)
        {
            GameObject owner = Owner<T>(go);
            if (owner == null)
            {
                return;
            }
            foreach (T h in EventSystem.Handlers<T>(owner))
            {
                try
                {
                    action(h);
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
        }

        /// <summary>
        /// Any number of arguments is passed on here, whereas Unity's SendMessage carries at most
        /// one value.
        /// </summary>
        public static void Send(GameObject go, string method, params object[] args)
        {
            args = args ?? new object[0];
            bool any = false;
            foreach (Component c in go.components.ToArray())
            {
                if (Find(c.GetType(), method, args.Length) != null)
                {
                    any = true;
                    Call(c, method, args);
                }
            }
            if (!any)
            {
                Debug.LogError("SendMessage " + method + " has no receiver!");
            }
        }

        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            Output(e.ToString());
        }

        private static MethodInfo Find(Type type, string name, int count)
        {
            if (methods.TryGetValue((type, name, count), out MethodInfo m))
            {
                return m;
            }
            for (Type t = type; t != null && m == null; t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && !x.IsGenericMethod && x.GetParameters().Length == count);
            }
            if (m == null && count == 1)
            {
                m = Find(type, name, 0);
            }
            return methods[(type, name, count)] = m;
        }

        internal static object Call(object target, string method, params object[] args)
        {
            MethodInfo m = Find(target.GetType(), method, args.Length);
            if (m == null)
            {
                return null;
            }
            ParameterInfo[] ps = m.GetParameters();
            var a = new object[ps.Length];
            try
            {
                for (int i = 0; i < ps.Length; i++)
                {
                    Type t = ps[i].ParameterType;
                    object v = args[i];
                    a[i] = v == null || t.IsInstanceOfType(v) ? v
                        : t.IsEnum ? (v is string s ? Enum.Parse(t, s) : Enum.ToObject(t, v))
                        : Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
                }
                return m.Invoke(target, a);
            }
            catch (Exception e)
            {
                Report(e);
                return null;
            }
        }

        private static MonoBehaviour[] Live()
        {
            return components.OfType<MonoBehaviour>().ToArray();
        }

        private static void Each(string method)
        {
            foreach (MonoBehaviour b in Live())
            {
                if (b.isOn && b.started && !b.destroyed)
                {
                    Call(b, method);
                }
            }
        }

        internal static IEnumerable<Component> LiveComponents()
        {
            return components.Where(c => !c.destroyed && !c.gameObject.asset && c.gameObject.activeInHierarchy).ToArray();
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.gameObject = go;
            go.components.Add(c);
            components.Add(c);
        }

        internal static void Sync(MonoBehaviour b)
        {
            GameObject go = b.gameObject;
            if (building || b.destroyed)
            {
                return;
            }
            if (!b.awoken && go.activeInHierarchy && !go.asset)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            bool on = b.awoken && !b.destroyed && b._enabled && go.activeInHierarchy && !go.asset;
            if (on != b.isOn)
            {
                b.isOn = on;
                Call(b, on ? "OnEnable" : "OnDisable");
                if (!on && !go.activeInHierarchy)
                {
                    coroutines.RemoveAll(c => c.owner == b);
                }
            }
        }

        internal static void SyncTree(GameObject root)
        {
            if (!building)
            {
                foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    Sync(b);
                }
            }
        }

        internal static void QueueDestroy(Object o, float delay)
        {
            doomed.Add(new KeyValuePair<Object, float>(o, Time.time + delay));
        }

        internal static void DestroyNow(Object o)
        {
            // A Transform is skipped silently here; Unity also refuses to destroy one but logs an
            // error.
            if (Object.Dead(o) || o is Transform)
            {
                return;
            }
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform)
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    Kill(c);
                }
                go.transform.destroyed = true;
                go.transform.Link(null, -1);
                objects.Remove(go);
            }
            else if (o is Component comp)
            {
                Kill(comp);
                comp.gameObject.components.Remove(comp);
            }
            o.destroyed = true;
        }

        private static void Kill(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.isOn)
                {
                    b.isOn = false;
                    Call(b, "OnDisable");
                }
                if (b.awoken)
                {
                    Call(b, "OnDestroy");
                }
                coroutines.RemoveAll(r => r.owner == b);
                invokes.RemoveAll(p => p.owner == b);
            }
            if (!(c is Transform))
            {
                c.destroyed = true;
            }
            components.Remove(c);
        }
    }
}
