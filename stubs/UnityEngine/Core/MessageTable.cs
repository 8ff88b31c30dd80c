// Part of the stand-in for Unity's scripting runtime (UnityEngine): finds, once per type, the message
// methods (Awake, Update ...) a component declares, any visibility, base classes included.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class MessageTable
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<Type, MessageTable> s_tables = new Dictionary<Type, MessageTable>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_named = new Dictionary<(Type, string), MethodInfo[]>();

        public MethodInfo Awake, OnEnable, OnDisable, Start, FixedUpdate, Update, LateUpdate, OnDestroy, OnApplicationQuit;

        public bool HasLoopMessages => FixedUpdate != null || Update != null || LateUpdate != null;

        public static MessageTable Get(Type type)
        {
            if (!s_tables.TryGetValue(type, out MessageTable table))
            {
                table = new MessageTable
                {
                    Awake = FindParameterless(type, "Awake"),
                    OnEnable = FindParameterless(type, "OnEnable"),
                    OnDisable = FindParameterless(type, "OnDisable"),
                    Start = FindParameterless(type, "Start"),
                    FixedUpdate = FindParameterless(type, "FixedUpdate"),
                    Update = FindParameterless(type, "Update"),
                    LateUpdate = FindParameterless(type, "LateUpdate"),
                    OnDestroy = FindParameterless(type, "OnDestroy"),
                    OnApplicationQuit = FindParameterless(type, "OnApplicationQuit"),
                };
                s_tables[type] = table;
            }
            return table;
        }

        static MethodInfo FindParameterless(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
                if (m != null && !m.IsAbstract && !m.ContainsGenericParameters) return m;
            }
            return null;
        }

        /// <summary>
        /// The method a message of that name reaches: most derived first; with an argument, a
        /// one-parameter method that accepts it is preferred, else a parameterless one.
        /// </summary>
        public static MethodInfo FindMessage(Type type, string name, object value)
        {
            if (!s_named.TryGetValue((type, name), out MethodInfo[] candidates))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        if (m.Name == name && !m.IsAbstract && !m.ContainsGenericParameters && m.GetParameters().Length <= 1) list.Add(m);
                    }
                }
                candidates = list.ToArray();
                s_named[(type, name)] = candidates;
            }
            MethodInfo fallback = null;
            foreach (MethodInfo m in candidates)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1)
                {
                    Type pt = ps[0].ParameterType;
                    bool fits = value == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(value);
                    if (fits) return m;
                }
                else if (fallback == null)
                {
                    fallback = m;
                }
            }
            return fallback;
        }
    }
}
