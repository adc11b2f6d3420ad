// Stand-in for the Unity engine's object model (Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour): a plain scene graph that keeps the engine behaviour the game's scripts rely on.
// Written for this project; nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string mName;

        public virtual string name { get { return mName; } set { mName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a)) return IsNull(b);
            if (IsNull(b)) return false;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && IsNull(this)); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object o) { if (!IsNull(o)) EngineLoop.pendingDestroy.Add(o); }
        public static void DestroyImmediate(Object o) { if (!IsNull(o)) EngineLoop.DestroyNow(o); }
        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keptOnLoad = true;
        }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject) return Cloner.Clone((GameObject)original);
            if (original is Component) return Cloner.Clone(((Component)original).gameObject).GetComponent(original.GetType());
            // Any other Object, such as a ScriptableObject, comes back as the same instance in
            // this stub, whereas Unity's Instantiate makes a copy of it.
            return original;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfValue = true;
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal bool keptOnLoad;
        [NonSerialized] Transform mTransform;
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            mTransform = rect ? new RectTransform() : new Transform();
            mTransform.gameObject = this;
            components.Add(mTransform);
            EngineLoop.roots.Add(mTransform);
        }

        /// <summary>Host helper: a GameObject carrying a RectTransform, as UI objects do.</summary>
        public static GameObject CreateUI(string name) { return new GameObject(name, true); }

        public Transform transform { get { return mTransform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = mTransform; t != null; t = t.parent)
                    if (!t.gameObject.activeSelfValue) return false;
                return !mTransform.root.gameObject.isAsset && !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            List<Behaviour> before = EngineLoop.LiveBehaviours(this);
            activeSelfValue = value;
            List<Behaviour> after = EngineLoop.LiveBehaviours(this);
            foreach (Behaviour b in before)
                if (!after.Contains(b)) EngineLoop.Deactivated(b);
            foreach (Behaviour b in after)
                if (!before.Contains(b)) EngineLoop.Activated(b);
        }

        public Component GetComponent(Type t)
        {
            foreach (Component c in components)
                if (!c.destroyed && t.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return mTransform.GetComponentsInChildren<T>(includeInactive); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            Component c = (Component)Activator.CreateInstance(t);
            c.gameObject = this;
            components.Add(c);
            Behaviour b = c as Behaviour;
            if (b != null && activeInHierarchy) EngineLoop.Activated(b);
            return c;
        }

        /// <summary>Calls the named method on every behaviour of this object that has it.</summary>
        public void SendMessage(string method)
        {
            // Nothing is reported when no component has the method; Unity's SendMessage defaults
            // to SendMessageOptions.RequireReceiver and logs an error in that case.
            foreach (Component c in components.ToArray())
            {
                MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (c is MonoBehaviour && m != null)
                {
                    try { m.Invoke(c, null); }
                    catch (TargetInvocationException e) { EngineLoop.Report(e.InnerException); }
                }
            }
        }

        public static GameObject Find(string path)
        {
            string[] parts = path.TrimStart('/').Split('/');
            foreach (GameObject go in EngineLoop.AllSceneObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.name == parts[i];
                }
                if (match && (!path.StartsWith("/") || t.parent == null)) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject { get { return go; } internal set { go = value; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public Component GetComponent(Type t) { return go.GetComponent(t); }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool awoken, started, enabledNow;
        bool mEnabled = true;
        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value) return;
                mEnabled = value;
                if (go == null || !go.activeInHierarchy) return;
                if (value) EngineLoop.Activated(this); else EngineLoop.Deactivated(this);
            }
        }
        public bool isActiveAndEnabled { get { return mEnabled && go.activeInHierarchy; } }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator routine;
        internal object wait;
        internal float waitUntil;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (!go.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = this, routine = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            EngineLoop.Step(c);
            return c;
        }

        public void StopCoroutine(Coroutine c)
        {
            if (c == null) return;
            c.done = true;
            coroutines.Remove(c);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.routine == routine) StopCoroutine(c);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray()) StopCoroutine(c);
        }

    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentValue;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentValue; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.parentValue != null) t = t.parentValue; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int i) { return children[i]; }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentValue) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            List<Behaviour> before = EngineLoop.LiveBehaviours(gameObject);
            if (parentValue != null) parentValue.children.Remove(this); else EngineLoop.roots.Remove(this);
            parentValue = p;
            if (p != null) p.children.Add(this);
            else EngineLoop.roots.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            List<Behaviour> after = EngineLoop.LiveBehaviours(gameObject);
            foreach (Behaviour b in before) if (!after.Contains(b)) EngineLoop.Deactivated(b);
            foreach (Behaviour b in after) if (!before.Contains(b)) EngineLoop.Activated(b);
        }
        static float Div(float a, float b) { return b == 0f ? a : a / b; }

        public void SetAsFirstSibling() { MoveSibling(0); }
        public void SetAsLastSibling() { MoveSibling(-1); }
        void MoveSibling(int index)
        {
            List<Transform> list = parentValue != null ? parentValue.children : EngineLoop.roots;
            list.Remove(this);
            if (index < 0) list.Add(this); else list.Insert(index, this);
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScale;
                // Multiplies local scales axis by axis up the parent chain and ignores parent
                // rotations; Unity's lossyScale comes from the world matrix, so a rotated parent
                // with non-uniform scale gives different values there.
                for (Transform t = parentValue; t != null; t = t.parentValue) s = Vector3.Scale(s, t.localScale);
                return s;
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            for (Transform t = this; t != null; t = t.parentValue)
                p = t.localPosition + t.localRotation * Vector3.Scale(t.localScale, p);
            return p;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentValue != null) p = parentValue.InverseTransformPoint(p);
            p = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
        }

        public Vector3 position
        {
            get { return parentValue != null ? parentValue.TransformPoint(localPosition) : localPosition; }
            set { localPosition = parentValue != null ? parentValue.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return parentValue != null ? parentValue.rotation * localRotation : localRotation; }
            set { localRotation = parentValue != null ? Quaternion.Inverse(parentValue.rotation) * value : value; }
        }

        /// <summary>Relative path, inactive children included.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children)
                    if (c.name == part && !c.destroyed) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }

        public new T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !t.gameObject.activeSelfValue) return;
            foreach (Component c in t.gameObject.components)
                if (!c.destroyed && c is T) list.Add((T)(object)c);
            foreach (Transform ch in t.children.ToArray()) Collect(ch, list, includeInactive);
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        /// <summary>
        /// Treats the pivot as centred and the anchors as coinciding, so the rect is simply
        /// sizeDelta centred on zero; Unity's rect also depends on pivot and anchors.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }

    /// <summary>Copies a hierarchy as Instantiate does: components with their field values, references
    /// into the copied hierarchy pointing at the copies.</summary>
    static class Cloner
    {
        public static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            EngineLoop.suspendCallbacks++;
            GameObject copy;
            try
            {
                copy = CopyTree(original, null, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            }
            finally { EngineLoop.suspendCallbacks--; }
            copy.name = original.name + "(Clone)";
            foreach (Behaviour b in EngineLoop.LiveBehaviours(copy)) EngineLoop.Activated(b);
            return copy;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name, src.transform is RectTransform);
            dst.activeSelfValue = src.activeSelfValue;
            dst.layer = src.layer;
            map[src] = dst;
            map[src.transform] = dst.transform;
            if (parent != null)
            {
                EngineLoop.roots.Remove(dst.transform);
                dst.transform.parentValue = parent;
                parent.children.Add(dst.transform);
            }
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType());
                n.gameObject = dst;
                dst.components.Add(n);
                map[c] = n;
            }
            foreach (Transform ch in src.transform.children) CopyTree(ch.gameObject, dst.transform, map);
            return dst;
        }

        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Attributes.HasFlag(FieldAttributes.NotSerialized)) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            Object o = v as Object;
            if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            Type t = v.GetType();
            if (t.IsArray)
            {
                Array a = (Array)((Array)v).Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), map), i);
                return a;
            }
            if (v is IList && t.IsGenericType)
            {
                IList l = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) l.Add(CopyValue(e, map));
                return l;
            }
            if (t.IsClass && t != typeof(string) && (t.Attributes & TypeAttributes.Serializable) != 0 && !(v is Delegate))
            {
                object n = Activator.CreateInstance(t);
                // Copies every field of the nested object, private and NonSerialized ones
                // included, whereas Unity's serializer copies only the public and SerializeField
                // fields of such a class.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(n, CopyValue(f.GetValue(v), map));
                return n;
            }
            // Other values are handed over as they are, so a reference-type field such as a
            // Dictionary, or an instance of a class without Serializable, ends up shared by
            // original and clone; Unity does not serialize those fields, and its clone keeps what
            // its own constructor and field initializers set.
            return v;
        }
    }
}
