// Part of the stand-in for Unity's Object.Instantiate (UnityEngine): copies a GameObject hierarchy the
// way Unity's serializer does. Components are made anew (field initialisers run), then the serialized
// fields are copied: public fields and [SerializeField] ones (every field of the stand-in components),
// not static, readonly or [NonSerialized], of a serializable type. References into the copied
// hierarchy are pointed at the copies; [Serializable] classes, arrays and lists are copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SceneCloner
    {
        const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 10;

        static readonly Assembly s_engineAssembly = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        public static Object Clone(Object original, Transform parent, bool worldPositionStays, bool hasPose, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (parent is object && Object.IsNull(parent)) parent = null;

            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.CloneAsset();
                copy.ResetCloneIdentity();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            bool asAsset = parent != null && parent.gameObject.m_isAsset;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, map, asAsset);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), map, 0);
            }
            root.name = source.name + "(Clone)";

            Transform t = root.transform;
            if (parent != null)
            {
                Transform src = source.transform;
                t.m_parent = parent;
                parent.m_children.Add(t);
                root.SetDontDestroyOnLoad(parent.gameObject.m_dontDestroyOnLoad);
                if (hasPose)
                {
                    t.position = position;
                    t.rotation = rotation;
                }
                else if (worldPositionStays)
                {
                    t.position = src.position;
                    t.rotation = src.rotation;
                    Vector3 ws = src.lossyScale;
                    Vector3 ps = parent.lossyScale;
                    t.m_localScale = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
                }
            }
            else if (hasPose)
            {
                t.m_localPosition = position;
                t.m_localRotation = rotation;
            }

            if (!asAsset && root.activeInHierarchy) Engine.ActivateTree(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, bool asAsset)
        {
            Transform st = source.transform;
            var copy = new GameObject(source.name, asAsset, st is RectTransform);
            copy.m_activeSelf = source.m_activeSelf;
            copy.tag = source.tag;
            copy.layer = source.layer;
            Transform ct = copy.transform;
            ct.m_localPosition = st.m_localPosition;
            ct.m_localRotation = st.m_localRotation;
            ct.m_localScale = st.m_localScale;
            if (st is RectTransform srt && ct is RectTransform crt)
            {
                crt.sizeDelta = srt.sizeDelta;
                crt.pivot = srt.pivot;
                crt.anchorMin = srt.anchorMin;
                crt.anchorMax = srt.anchorMax;
            }
            map[source] = copy;
            map[st] = ct;

            foreach (Component c in source.ComponentList)
            {
                if (c is Transform || c.m_destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)nc).m_enabled = b.m_enabled;
                nc.m_gameObject = copy;
                copy.ComponentList.Add(nc);
                Engine.RegisterComponent(nc);
                map[c] = nc;
            }
            foreach (Transform child in st.m_children)
            {
                GameObject cc = CloneTree(child.gameObject, map, asAsset);
                cc.transform.m_parent = ct;
                ct.m_children.Add(cc.transform);
            }
            return copy;
        }

        static FieldInfo[] SerializedFields(Type type)
        {
            if (s_fields.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                 && t != typeof(MonoBehaviour) && t != typeof(Transform) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == s_engineAssembly;
                foreach (FieldInfo f in t.GetFields(FieldFlags))
                {
                    if (f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!IsSerializableType(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            fields = list.ToArray();
            s_fields[type] = fields;
            return fields;
        }

        /// <summary>Types Unity's serializer keeps: primitives, enums, strings, engine objects and
        /// structs, [Serializable] classes and structs, and arrays or lists of those.</summary>
        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsInterface) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.Assembly == typeof(object).Assembly) return false;
            if (t.IsValueType && t.Assembly == s_engineAssembly) return true;
            return (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !t.ContainsGenericParameters;
        }

        static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(type))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), map, depth + 1));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                // A null stays null in the copy here. Unity's serializer instead gives a new empty
                // instance when a field of a [Serializable] class, an array or a list is null, so
                // the clone can differ from Unity's.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                {
                    Type et = array.GetType().GetElementType();
                    Array copy = Array.CreateInstance(et, array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                    return copy;
                }
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum) return value;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var source = (IList)value;
                var copy = (IList)Activator.CreateInstance(t, source.Count);
                foreach (object item in source) copy.Add(CopyValue(item, map, depth));
                return copy;
            }
            if (t.IsValueType && t.Assembly == s_engineAssembly) return value;
            if (depth > MaxDepth) return null;
            // A [Serializable] class or struct: a new instance with its serialized fields copied.
            object instance = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, instance, t, map, depth);
            return instance;
        }
    }
}
