/*
 * Stand-in for Unity's object model (not the real engine): Object with Unity's null semantics for
 * destroyed objects, Instantiate with Unity's copy rules, Destroy at the end of the frame,
 * ScriptableObject and the attributes that scripts carry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, DontSave = 52 }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        private string _name = string.Empty;
        internal bool _destroyed;
        public HideFlags hideFlags;

        public virtual string name { get => _name; set => _name = value; }
        public int GetInstanceID() => _id;
        public override string ToString() => name + " (" + GetType().Name + ")";
        /// <summary>
        /// Equals compares references, so a destroyed object does not equal null here, whereas
        /// Unity's Equals follows the same destroyed-is-null rule as ==.
        /// </summary>
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => _id;

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj, float t = 0f) { if (!IsNull(obj)) Host.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Host.DestroyNow(obj); }
        /// <summary>
        /// A child GameObject, or a component on one, marks its whole root as kept here, whereas
        /// Unity only warns that DontDestroyOnLoad works on root GameObjects.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject._keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var l_found = new List<T>();
            foreach (GameObject go in Host.Objects)
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) l_found.Add(g);
                foreach (Component c in go._components) if (c is T t && !c._destroyed) l_found.Add(t);
            }
            return l_found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Clone(original, parent, true, position, rotation);
        public static Object Instantiate(Object original) => Clone(original, null, false, null, null);

        private static T Clone<T>(T original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var l_copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, l_copy, new Dictionary<object, object>(), true);
                l_copy.name = original.name + "(Clone)";
                return (T)l_copy;
            }

            var l_map = new Dictionary<object, object>();
            GameObject l_clone = CloneHierarchy(source, l_map);
            foreach (var pair in l_map.ToList())
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(pair.Key, pair.Value, l_map, c.GetType().Assembly == typeof(Object).Assembly);
                }
            }
            l_clone.name = source.name + "(Clone)";
            Transform t = l_clone.transform, st = source.transform;
            if (parent != null)
            {
                t.SetParent(parent, false);
                // Only world position and rotation are restored here, whereas Unity also adjusts
                // the scale so the clone keeps the original's world scale.
                if (worldPositionStays && position == null)
                {
                    t.position = st.position;
                    t.rotation = st.rotation;
                }
            }
            if (position != null)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            if (!l_clone._asset) Host.Wake(l_clone);
            return original is GameObject ? (T)(Object)l_clone : (T)l_map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var l_go = new GameObject(source.name, source.transform is RectTransform);
            map[source] = l_go;
            map[source.transform] = l_go.transform;
            l_go._activeSelf = source._activeSelf;
            l_go.layer = source.layer;
            l_go.tag = source.tag;
            source.transform.CopyTo(l_go.transform);
            foreach (Component c in source._components)
            {
                if (c is Transform || c._destroyed) continue;
                var l_c = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)l_c)._enabled = b._enabled;
                l_go.Attach(l_c);
                map[c] = l_c;
            }
            foreach (Transform child in source.transform._children.ToList())
            {
                GameObject l_child = CloneHierarchy(child.gameObject, map);
                l_child.transform._parent = l_go.transform;
                l_go.transform._children.Add(l_child.transform);
            }
            return l_go;
        }

        private static readonly Dictionary<(Type, bool), FieldInfo[]> _fields = new Dictionary<(Type, bool), FieldInfo[]>();

        // Serialized fields: public or [SerializeField] of scripts; every field of the stand-in's own types.
        internal static FieldInfo[] SerializedFields(Type type, bool all)
        {
            if (!_fields.TryGetValue((type, all), out FieldInfo[] l_fields))
            {
                var l_list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly && !all) continue;
                        if (all || f.IsPublic || f.IsDefined(typeof(SerializeField))) l_list.Add(f);
                    }
                }
                _fields[(type, all)] = l_fields = l_list.ToArray();
            }
            return l_fields;
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map, bool all)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType(), all))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map, all));
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map, bool all)
        {
            // Delegates are shared with the clone here, whereas Unity does not serialize them, so
            // its clone keeps the field's initial value.
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is Delegate) return value;
            if (value is Object o) return map.TryGetValue(o, out object l_mapped) ? l_mapped : value;
            Type type = value.GetType();
            if (value is Array a)
            {
                Array l_array = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) l_array.SetValue(CopyValue(a.GetValue(i), map, all), i);
                return l_array;
            }
            if (value is IList list && type.IsGenericType)
            {
                var l_list = (IList)Activator.CreateInstance(type);
                foreach (object item in list) l_list.Add(CopyValue(item, map, all));
                return l_list;
            }
            // Dictionaries are copied here, whereas Unity's serializer skips them and leaves a
            // cloned script's dictionary at its initial value.
            if (value is IDictionary dict)
            {
                var l_dict = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in dict) l_dict[e.Key] = CopyValue(e.Value, map, all);
                return l_dict;
            }
            // A class without [Serializable] ends up shared by original and clone here, whereas
            // Unity skips such a field and leaves the clone its own initial value.
            if (type.IsValueType || !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            object l_copy = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, l_copy, map, all);
            return l_copy;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// Only the constructor runs here, whereas Unity's CreateInstance also calls Awake and
        /// OnEnable on the new ScriptableObject.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public abstract class PropertyAttribute : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute { public string fileName; public string menuName; public int order; }
    /// <summary>
    /// The type is discarded, so nothing adds the required component as Unity does when the script
    /// is added.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
