// Plain stand-in for Unity (Object, GameObject, components, coroutine yields, attributes), written from what the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Objects here are plain managed instances, so destroying one only sets a flag, and the
    /// overloaded equality and bool conversion treat a flagged object as null. Each GameObject
    /// registers itself with the engine and keeps its transform as component zero. Adding a
    /// MonoBehaviour, enabling one or changing activity reports the change to the engine. A
    /// coroutine steps a stack of enumerators until a yield that must wait. Instantiate rebuilds
    /// the hierarchy, then copies serializable fields and redirects references into the copy.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        private string _name = "";

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        internal static bool Dead(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !Dead(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            if (Dead(a) || Dead(b))
            {
                return Dead(a) && Dead(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object o)
        {
            return o is Object u ? this == u : o == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent);
        }

        public static void Destroy(Object obj, float t = 0)
        {
            Engine.QueueDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
            {
                return;
            }
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.LiveComponents().OfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.LiveComponents().OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true, kept, prefab;

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            Engine.objects.Add(this);
            // Every GameObject gets a RectTransform here, where Unity gives a new GameObject a
            // plain Transform.
            Engine.Attach(this, new RectTransform());
            foreach (Type t in types)
            {
                AddComponent(t);
            }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        internal bool asset
        {
            get { return transform.root.gameObject.prefab; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            active = value;
            Engine.SyncTree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Engine.Attach(this, c);
            if (c is MonoBehaviour b)
            {
                Engine.Sync(b);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            // The object's own components are always taken, even when it is inactive and
            // includeInactive is false, and only children are filtered. Unity leaves out an
            // inactive object's own components too.
            var list = new List<T>(components.OfType<T>());
            foreach (Transform child in transform)
            {
                Collect(child.gameObject, includeInactive, list);
            }
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool all, List<T> list)
        {
            if (!all && !go.activeInHierarchy)
            {
                return;
            }
            list.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform)
            {
                Collect(child.gameObject, all, list);
            }
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null && (includeInactive || t.gameObject.activeInHierarchy))
                {
                    return c;
                }
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.destroyed || go.asset || !go.activeInHierarchy)
                {
                    continue;
                }
                Transform t = go.transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.name == parts[i])
                {
                    t = t.parent;
                    i--;
                }
                if (i < 0 && (!name.StartsWith("/") || t == null))
                {
                    return go;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject != null ? gameObject.name : base.name; }
            set { if (gameObject != null) gameObject.name = value; else base.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInParent<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                if (this is MonoBehaviour b && gameObject != null)
                {
                    Engine.Sync(b);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && gameObject != null && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, isOn;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.coroutines.RemoveAll(c => c.owner == this && c.routine == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.coroutines.Remove(routine);
        }

        public void StopAllCoroutines()
        {
            Engine.coroutines.RemoveAll(c => c.owner == this);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.Pending { owner = this, method = methodName, time = Time.time + time, frame = Time.frameCount });
        }

        public void CancelInvoke()
        {
            Engine.invokes.RemoveAll(p => p.owner == this);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(p => p.owner == this && p.method == methodName);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            // This only constructs the object. Unity's CreateInstance also calls Awake and
            // OnEnable.
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        internal bool Due
        {
            get
            {
                if (wait is WaitForSeconds)
                {
                    return Time.time >= until && Time.frameCount > frame;
                }
                if (wait is AsyncOperation op)
                {
                    return op.isDone;
                }
                if (wait is Coroutine c)
                {
                    return c.done;
                }
                return Time.frameCount > frame;
            }
        }

        internal void Step()
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                    more = false;
                    stack.Clear();
                }
                if (!more)
                {
                    if (stack.Count > 0)
                    {
                        stack.Pop();
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                wait = y;
                frame = Time.frameCount;
                until = Time.time + ((y as WaitForSeconds)?.seconds ?? 0);
                return;
            }
            done = true;
            Engine.coroutines.Remove(this);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }

    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // An object that is neither a GameObject nor a component is copied field by field.
                // Its name is kept as it is, without the "(Clone)" suffix that Unity adds.
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(original, null);
                copy.destroyed = false;
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = Copy(src, parent, map);
            root.name = src.name + "(Clone)";
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, (Component)pair.Value, map);
                }
            }
            Engine.SyncTree(root);
            return map[original];
        }

        private static GameObject Copy(GameObject s, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.name) { active = s.active };
            map[s] = g;
            map[s.transform] = g.transform;
            ((RectTransform)g.transform).CopyFrom((RectTransform)s.transform);
            if (parent != null)
            {
                g.transform.Link(parent, -1);
            }
            foreach (Component c in s.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                Engine.Attach(g, n);
                map[c] = n;
            }
            foreach (Transform child in s.transform)
            {
                Copy(child.gameObject, g.transform, map);
            }
            return g;
        }

        private static void CopyFields(Component s, Component d, Dictionary<Object, Object> map)
        {
            if (s is Behaviour b)
            {
                ((Behaviour)d)._enabled = b._enabled;
            }
            Assembly engine = typeof(Object).Assembly;
            for (Type t = s.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = t.Assembly == engine || f.IsPublic || f.IsDefined(typeof(SerializeField));
                    Type ft = f.FieldType;
                    bool skip = f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(ft)
                        || (ft.IsGenericType && ft.GetGenericTypeDefinition() != typeof(List<>) && !ft.IsValueType && !typeof(Events.UnityEventBase).IsAssignableFrom(ft));
                    if (serialized && !skip)
                    {
                        f.SetValue(d, Remap(f.GetValue(s), map));
                    }
                }
            }
        }

        private static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o)
            {
                return map.TryGetValue(o, out Object n) ? n : o;
            }
            if (v is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(Remap(a.GetValue(i), map), i);
                }
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in list)
                {
                    copy.Add(Remap(e, map));
                }
                return copy;
            }
            if (v is Events.UnityEventBase ev)
            {
                var copy = (Events.UnityEventBase)Activator.CreateInstance(ev.GetType(), true);
                foreach (Delegate d in ev.calls)
                {
                    copy.calls.Add(RemapDelegate(d, map));
                }
                return copy;
            }
            if (v is UI.Navigation nav)
            {
                nav.selectOnUp = (UI.Selectable)Remap(nav.selectOnUp, map);
                nav.selectOnDown = (UI.Selectable)Remap(nav.selectOnDown, map);
                nav.selectOnLeft = (UI.Selectable)Remap(nav.selectOnLeft, map);
                nav.selectOnRight = (UI.Selectable)Remap(nav.selectOnRight, map);
                return nav;
            }
            // Any other value is shared by reference between the original and the clone, including
            // an instance of a plain serializable class. Unity's copy gives the clone its own
            // instance.
            return v;
        }

        private static Delegate RemapDelegate(Delegate d, Dictionary<Object, Object> map)
        {
            object target = d.Target;
            if (target is Object o)
            {
                target = Remap(o, map);
            }
            else if (target != null && target.GetType().Name.Contains("<>"))
            {
                target = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, null);
                foreach (FieldInfo f in target.GetType().GetFields())
                {
                    f.SetValue(target, Remap(f.GetValue(target), map));
                }
            }
            return target == d.Target ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method);
        }
    }
}
