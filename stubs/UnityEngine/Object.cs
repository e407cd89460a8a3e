// A plain stand-in for the Unity engine, written for this project: objects, components, the
// transform hierarchy and Instantiate. Engine.cs sends the messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum HideFlags
    {
        None,
        DontSaveInEditor
    }

    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>Kept, not acted on: nothing is saved or shown in an editor here.</summary>
        public HideFlags hideFlags;

        /// <summary>A destroyed object reads as null and as false, as in the engine.</summary>
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Compares references only, so a destroyed object's Equals(null) gives false, unlike
        /// Unity, whose Equals treats a destroyed object as equal to null just as == does.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>Destroys at once; src/ destroys only materials this way, which hold no components.</summary>
        public static void DestroyImmediate(Object obj) => obj.destroyed = true;

        /// <summary>
        /// Copies the whole hierarchy: a new component of the same type for each, with the fields
        /// the engine serializes copied, references into the copied hierarchy pointing at the copy.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            Engine.suppress++;
            GameObject copy;
            try
            {
                copy = Clone(source, null, map);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
                {
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
                }
            }
            finally
            {
                Engine.suppress--;
            }
            Engine.Refresh(copy);
            return map[original];
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.tag = source.tag;
            copy.active = source.active;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            if (parent != null) copy.transform.SetParent(parent, false);
            foreach (Component component in source.components)
            {
                if (!(component is Transform)) map[component] = copy.AddComponent(component.GetType());
            }
            foreach (Transform child in source.transform.children) Clone(child.gameObject, copy.transform, map);
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != typeof(Component) && type != typeof(object); type = type.BaseType)
            {
                bool engineType = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!engineType && !((field.IsPublic || field.IsDefined(typeof(SerializeField))) && IsSerializable(field.FieldType))) continue;
                    field.SetValue(to, CopyValue(field.GetValue(from), map));
                }
            }
        }

        static bool IsSerializable(Type type)
        {
            // Every value type passes in this stub, and arrays of any rank or nesting recurse to
            // their element type; Unity serializes a custom struct only if it has [Serializable],
            // and it serializes no multidimensional or jagged arrays.
            if (type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray) return IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0]);
            return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            // A struct is returned as it is, so a reference-type field inside it still points at
            // the original's object, while Unity's serialization gives the clone its own copy.
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object reference) return map.TryGetValue(reference, out Object mapped) ? mapped : reference;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            object result;
            try { result = Activator.CreateInstance(value.GetType(), true); }
            catch (MissingMethodException) { result = RuntimeHelpers.GetUninitializedObject(value.GetType()); }
            for (Type type = value.GetType(); type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Nested fields are copied whenever they are public or marked SerializeField,
                    // without the [NonSerialized], readonly and type checks that Unity applies at
                    // every level.
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField))) field.SetValue(result, CopyValue(field.GetValue(value), map));
                }
            }
            return result;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;

        public string tag = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.objects.Add(this);
            Engine.suppress++;
            try
            {
                Attach(new Transform());
                foreach (Type type in components) AddComponent(type);
            }
            finally
            {
                Engine.suppress--;
            }
            Engine.Refresh(this);
        }

        public Transform transform => (Transform)components[0];

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.Refresh(this);
        }

        /// <summary>
        /// Tags are plain strings in this stub: any value can be set and this only compares text,
        /// whereas Unity throws for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            // Nothing here refuses a second Transform, which Unity will not add.
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            Engine.Refresh(this);
            return component;
        }

        void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            var result = new List<T>();
            Collect(transform, result);
            return result.ToArray();
        }

        static void Collect<T>(Transform transform, List<T> result)
        {
            if (!transform.gameObject.activeInHierarchy) return;
            foreach (Component component in transform.gameObject.components)
            {
                if (component is T found) result.Add(found);
            }
            foreach (Transform child in transform.children) Collect(child, result);
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        // What the engine has told this component so far.
        internal bool awoken, started, enabledNotified;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;

        public override string name
        {
            get => owner.name;
            set => owner.name = value;
        }

        public string tag
        {
            get => owner.tag;
            set => owner.tag = value;
        }

        public bool CompareTag(string tag) => owner.CompareTag(tag);
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();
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
                if (owner != null) Engine.Refresh(owner);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;

        /// <summary>Setting the parent keeps the world position and rotation, as in the engine.</summary>
        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        internal void SetParent(Transform value, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = value;
            if (value != null) value.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            Engine.Refresh(gameObject);
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
            set => localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>Finds a child by name, or by a path such as "a/b"; null when none matches.</summary>
        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                Transform found = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part) { found = child; break; }
                }
                if (found == null) return null;
                current = found;
            }
            return current;
        }

        public Transform FindChild(string name) => Find(name);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped, while Unity keeps it in the attribute's tooltip field.
        /// </summary>
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        /// <summary>
        /// The menu name is dropped, while Unity keeps it in the attribute's componentMenu
        /// property.
        /// </summary>
        public AddComponentMenu(string menuName) { }
    }
}
