// Stand-in for the Unity engine (UnityEngine): Instantiate's copy. A GameObject is copied with its
// children and components; serialized fields are copied as the engine's serializer copies them (and,
// on Odin's serialized types, the dictionaries that Odin serializes), and references to objects
// inside the copied hierarchy are pointed at their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
    public static class Serialization
    {
        private const int MaxDepth = 10;
        private static readonly Assembly s_engineAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields of a type that the engine serializes (for the engine's own types, all of their state).</summary>
        public static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (s_fields.TryGetValue(type, out fields))
            {
                return fields;
            }
            List<FieldInfo> result = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                    || t == typeof(ScriptableObject) || typeof(Transform).IsAssignableFrom(t))
                {
                    continue;
                }
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field))
                    {
                        result.Add(field);
                    }
                }
            }
            fields = result.ToArray();
            s_fields[type] = fields;
            return fields;
        }

        public static bool IsSerialized(FieldInfo field)
        {
            if (field.IsStatic || field.IsLiteral || field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (field.DeclaringType.Assembly == s_engineAssembly)
            {
                return !typeof(Delegate).IsAssignableFrom(field.FieldType);
            }
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
            {
                return false;
            }
            if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                return typeof(Sirenix.OdinInspector.SerializedMonoBehaviour).IsAssignableFrom(field.DeclaringType)
                    || typeof(Sirenix.OdinInspector.SerializedScriptableObject).IsAssignableFrom(field.DeclaringType);
            }
            return IsSerializableType(field.FieldType);
        }

        public static bool IsSerializableType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsSerializableElement(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableElement(type.GetGenericArguments()[0]);
            }
            return IsSerializableElement(type);
        }

        private static bool IsSerializableElement(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray || type.IsInterface || type.IsAbstract || typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return false;
            }
            // Every engine-assembly type under a UnityEngine namespace counts as serializable
            // here, while Unity serializes only a fixed set of its built-in non-Object types, such
            // as vectors, quaternions, colors, rects, layer masks, curves and gradients.
            if (type.Assembly == s_engineAssembly && (type.Namespace ?? "").StartsWith("UnityEngine"))
            {
                return true;
            }
            return type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericTypeDefinition && type.Namespace != "System" && !(type.Namespace ?? "").StartsWith("System.");
        }

        /// <summary>Gives a new script's serialized fields what the engine's serializer gives them: "" for strings,
        /// empty arrays and lists, and new objects of serializable classes; references to engine objects stay null.</summary>
        public static void InitializeDefaults(object target)
        {
            InitializeDefaults(target, 0);
        }

        private static void InitializeDefaults(object target, int depth)
        {
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                Type type = field.FieldType;
                if (field.DeclaringType.Assembly == s_engineAssembly || typeof(Object).IsAssignableFrom(type) || type.IsValueType)
                {
                    continue;
                }
                object value = field.GetValue(target);
                if (value == null && depth < MaxDepth)
                {
                    value = type == typeof(string) ? ""
                        : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0)
                        : NewInstance(type);
                    field.SetValue(target, value);
                }
                if (value != null && !(value is string) && !(value is IList) && depth < MaxDepth)
                {
                    InitializeDefaults(value, depth + 1);
                }
            }
        }

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo field in SerializedFields(source.GetType()))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), map, depth));
            }
        }

        internal static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            Object obj = value as Object;
            if (obj != null)
            {
                Object copy;
                return map.TryGetValue(obj, out copy) ? copy : value;
            }
            Type type = value.GetType();
            // Past MaxDepth the source's own object is returned, so the source and the copy share
            // that instance. Unity's Instantiate never shares plain serialized class instances
            // between an original and its clone.
            if (type.IsPrimitive || type.IsEnum || value is string || depth > MaxDepth)
            {
                return value;
            }
            if (type.IsArray)
            {
                Array source = (Array)value;
                Array array = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    array.SetValue(CopyValue(source.GetValue(i), map, depth + 1), i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map, depth + 1));
                }
                return list;
            }
            IDictionary dictionary = value as IDictionary;
            if (dictionary != null)
            {
                IDictionary copied = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary)
                {
                    copied.Add(CopyValue(entry.Key, map, depth + 1), CopyValue(entry.Value, map, depth + 1));
                }
                return copied;
            }
            if (typeof(Delegate).IsAssignableFrom(type) || !(type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == s_engineAssembly))
            {
                return value;
            }
            if (type.IsValueType && SerializedFields(type).All(f => f.FieldType.IsPrimitive || f.FieldType.IsEnum))
            {
                return value;
            }
            object result = type.IsValueType ? RuntimeHelpers.GetObjectValue(value) : NewInstance(type);
            CopyFields(value, result, map, depth + 1);
            return result;
        }

        public static object NewInstance(Type type)
        {
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceObject = original as GameObject;
            Component sourceComponent = original as Component;
            if (sourceComponent != null)
            {
                sourceObject = sourceComponent.gameObject;
            }
            if (sourceObject == null)
            {
                return CloneAsset(original);
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            Engine.BeginBuild();
            GameObject copy;
            try
            {
                copy = CopyHierarchy(sourceObject, map);
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                {
                    Component component = pair.Key as Component;
                    if (component != null && !(component is Transform))
                    {
                        Serialization.CopyFields(component, pair.Value, map, 0);
                        ((Component)pair.Value).OnEngineCopied(component);
                    }
                }
                copy.name = sourceObject.name + "(Clone)";
                if (parent != null)
                {
                    copy.transform.SetParent(parent, worldSpace);
                }
                if (position.HasValue)
                {
                    copy.transform.position = position.Value;
                    copy.transform.rotation = rotation.Value;
                }
            }
            finally
            {
                Engine.EndBuild();
            }
            return sourceComponent != null ? map[sourceComponent] : copy;
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.SetActive(source.activeSelf);
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            Transform sourceTransform = source.transform;
            Transform transform = copy.transform;
            RectTransform sourceRect = sourceTransform as RectTransform;
            if (sourceRect != null)
            {
                RectTransform rect = Engine.MakeRectTransform(copy);
                rect.anchorMin = sourceRect.anchorMin;
                rect.anchorMax = sourceRect.anchorMax;
                rect.pivot = sourceRect.pivot;
                rect.sizeDelta = sourceRect.sizeDelta;
                transform = rect;
            }
            transform.localPosition = sourceTransform.localPosition;
            transform.localRotation = sourceTransform.localRotation;
            transform.localScale = sourceTransform.localScale;
            map[sourceTransform] = transform;
            foreach (Component component in source.m_components)
            {
                if (component is Transform || component.m_destroyed)
                {
                    continue;
                }
                Component componentCopy = (Component)Serialization.NewInstance(component.GetType());
                copy.AttachComponent(componentCopy);
                if (component is Behaviour)
                {
                    ((Behaviour)componentCopy).SetEnabledSilently(((Behaviour)component).enabled);
                }
                Engine.ComponentAdded(componentCopy);
                map[component] = componentCopy;
            }
            foreach (Transform child in sourceTransform.m_children)
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.m_parent = transform;
                transform.m_children.Add(childCopy.transform);
            }
            return copy;
        }

        private static Object CloneAsset(Object original)
        {
            Object copy = (Object)Serialization.NewInstance(original.GetType());
            Serialization.CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
            copy.name = original.name + "(Clone)";
            ScriptableObject scriptableObject = copy as ScriptableObject;
            if (scriptableObject != null)
            {
                scriptableObject.Register();
            }
            return copy;
        }
    }
}
