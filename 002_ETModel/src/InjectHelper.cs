/*
 * Fills the members of an object that carry InjectUnityAttribute with objects found under a parent
 * Transform, matched by member name and member type. Fields, both public and non-public instance
 * ones, are handled first, then properties, each looked up through
 * GameObjectLinqEx.GetComponentFromDescendants. A member whose lookup returns null keeps its value
 * and is logged as an error.
 */
using ETModel;
using ETModel.ExtesionMethod;
using System;
using UnityEngine;

namespace ETModel
{
    public static class InjectHelper
    {
        public static void Inject<T>(T v, Transform parent)
        {
            // Uses the static type T, so passing a derived instance as a base T logs a type
            // mismatch and injects only the members visible on T.
            Inject(typeof(T), v, parent);
        }
        public static void Inject(Type type, System.Object v, Transform parent)
        {
            // A mismatch is only logged; injection still runs against the members of type.
            if (v.GetType() != type)
            {
                Log.Error($"{type} cant inject {v.GetType()}");

            }
            // GetFields does not return private fields declared on base classes, so those are
            // never injected.
            var infos = type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
            // Called without binding flags, this returns public properties only.
            var propertyInfos = type.GetProperties();
            foreach (var info in infos)
            {
                foreach (var item in info.GetCustomAttributes(typeof(InjectUnityAttribute), false))
                {
                    if (item as InjectUnityAttribute != null)
                    {
                        var obj = GameObjectLinqEx.GetComponentFromDescendants<Transform>(info.FieldType, parent, info.Name);
                        if (obj != null)
                        {
                            info.SetValue(v, obj);
                        }
                        else
                        {
                            Log.Error($"Cannot find {v.GetType()} : {info}");
                        }
                    }
                }
            }
            foreach (var info in propertyInfos)
            {
                foreach (var item in info.GetCustomAttributes(typeof(InjectUnityAttribute), false))
                {
                    if (item as InjectUnityAttribute != null)
                    {
                        var obj = GameObjectLinqEx.GetComponentFromDescendants<Transform>(info.PropertyType, parent, info.Name);
                        if (obj != null)
                        {
                            info.SetValue(v, obj);
                        }
                        else
                        {
                            Log.Error($"Cannot find {v.GetType()} : {info}");
                        }
                    }
                }
            }
        }

    }
}
