using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ETModel.ExtesionMethod
{
    /// <summary>
    /// Finding a component by the name of its object under a parent: the parent itself, then its
    /// descendants depth first in child order, inactive ones included; the first object of that
    /// name that has the component wins.
    /// </summary>
    public static class GameObjectLinqEx
    {
        /// <summary>
        /// Written as <c>field = field.GetComponentFromDescendants(parent, "name")</c>: a field
        /// that already holds a live component keeps it; otherwise the named object's component,
        /// or null (and an error logged) when there is none.
        /// </summary>
        public static T GetComponentFromDescendants<T, TParent>(this T self, TParent parent, string name)
            where T : Component
            where TParent : Component
        {
            Object existing = self;
            if (existing)
            {
                return self;
            }
            T found = (T)GetComponentFromDescendants(typeof(T), parent, name);
            if (found == null)
            {
                Log.Error($"GetComponentFromDescendants: no {typeof(T).Name} named {name} under {(parent ? parent.name : "null")}");
            }
            return found;
        }

        /// <summary>
        /// The component of that type (or the GameObject itself when type is GameObject) of the
        /// object named name under parent; null when there is none.
        /// </summary>
        public static Object GetComponentFromDescendants<TParent>(Type type, TParent parent, string name)
            where TParent : Component
        {
            if (!parent)
            {
                return null;
            }
            return Find(type, parent.transform, name);
        }

        private static Object Find(Type type, Transform transform, string name)
        {
            if (transform.name == name)
            {
                if (type == typeof(GameObject))
                {
                    return transform.gameObject;
                }
                Component component = transform.GetComponent(type);
                if (component)
                {
                    return component;
                }
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                Object found = Find(type, transform.GetChild(i), name);
                if (found)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
