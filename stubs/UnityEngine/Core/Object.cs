// Stand-in for UnityEngine.Object (Unity engine; not rebuilt, plain working replacement): fake null after Destroy, Instantiate by cloning serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Destruction yields fake null, as in Unity: once EngineLoop carries out a queued Destroy, the
    /// object compares equal to null and converts to false. Instantiate clones a whole GameObject
    /// tree through Cloner and remaps references inside the tree. It then sends Awake and OnEnable
    /// through EngineLoop.Refresh.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) => objectName = value ?? "";

        public static implicit operator bool(Object exists) => !ReferenceEquals(exists, null) && !exists.destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null) || x.destroyed;
            bool yNull = ReferenceEquals(y, null) || y.destroyed;
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && destroyed) || (other is Object o && o.destroyed && destroyed);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // Destroy takes effect at the end of the current (or next) frame.
        public static void Destroy(Object obj) => EngineLoop.QueueDestroy(obj);

        /// <summary>
        /// This does nothing, unlike Unity, which moves the object into a scene that outlives scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in EngineLoop.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                var c = go.GetComponent(type);
                if (c != null && (!(c is Behaviour b) || b.enabled))
                {
                    return c;
                }
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, true);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays);
    }

    // Instantiate: new components (constructors run) with copies of the fields Unity serializes; references into the tree remapped.
    static class Cloner
    {
        static readonly Assembly Own = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldStays)
        {
            var map = new Dictionary<Object, Object>();
            // An original that is neither a Component nor a GameObject, such as a ScriptableObject
            // or TextAsset, fails this cast with InvalidCastException, whereas Unity can clone any
            // Object.
            var srcRoot = original is Component oc ? oc.gameObject : (GameObject)original;
            var pairs = new List<Component>();
            var root = CloneTree(srcRoot, map, pairs);
            for (int i = 0; i < pairs.Count; i += 2)
            {
                CopyFields(pairs[i], pairs[i + 1], map, 0);
                if (pairs[i] is Behaviour sb)
                {
                    ((Behaviour)pairs[i + 1]).enabledField = sb.enabledField;
                }
            }
            root.name = srcRoot.name + "(Clone)";
            if (parent == null || worldStays)
            {
                root.transform.localPosition = srcRoot.transform.position;
            }
            if (parent != null)
            {
                root.transform.Reparent(parent, worldStays);
            }
            EngineLoop.Refresh(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<Component> pairs)
        {
            var dst = new GameObject(src.name, src.transform is RectTransform);
            dst.activeSelfField = src.activeSelf;
            dst.tag = src.tag;
            dst.transform.CopyFrom(src.transform);
            map[src] = dst;
            map[src.transform] = dst.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                var copy = (Component)Create(c.GetType());
                dst.Attach(copy);
                map[c] = copy;
                pairs.Add(c);
                pairs.Add(copy);
            }
            foreach (var child in src.transform.children)
            {
                if (!child.destroyed)
                {
                    CloneTree(child.gameObject, map, pairs).transform.Reparent(dst.transform, false);
                }
            }
            return dst;
        }

        static object Create(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        static bool IsEngineBase(Type t) =>
            t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

        static bool IsSystem(Type t) => t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System.", StringComparison.Ordinal));

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer)
            {
                return false;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0]);
            }
            if (IsSystem(t))
            {
                return false;
            }
            return t.IsValueType || (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract);
        }

        // Fields of the project's types: public or [SerializeField]; of the stand-ins' own types: every field (not [NonSerialized]).
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (var t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                bool all = t.Assembly == Own;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !Serializable(f.FieldType))
                    {
                        continue;
                    }
                    if (!all && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                    {
                        continue;
                    }
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null reference to a [Serializable] class stays null in the clone, whereas Unity's
            // serializer would give the copy a fresh instance.
            if (v == null)
            {
                return null;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out var c) ? c : o;
            }
            var t = v.GetType();
            if (t.IsValueType || v is string)
            {
                return v;
            }
            if (depth >= 10)
            {
                return null;
            }
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                }
                return na;
            }
            if (v is IList list)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in list)
                {
                    nl.Add(CopyValue(e, map, depth + 1));
                }
                return nl;
            }
            var copy = Create(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
