// Stand-in for Unity's prefab assets (UnityEngine.AddressableAssets): builds a prefab template (an
// Engine.NewAsset tree, not in the scene) from its JSON description. One object per node:
// {"name", "tag", "layer" (name or number), "active", "rect" (RectTransform), "position",
// "rotation" (euler degrees), "scale" (all local), "sizeDelta", "anchoredPosition",
// "components": [{"type": "SpriteRenderer", "fields": {...}}], "children": [...]}. The root takes
// the file's name. Component types are found by simple or full name, in the stubs assembly first,
// then in every loaded assembly. Fields are set once the whole tree exists, so {"ref": "a/b"}
// (a GameObject or component of the prefab by path from the root, "type" to pick the component)
// resolves anywhere; {"asset": "key"} loads from the catalog at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine.AddressableAssets
{
    internal static class PrefabLoader
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<string, Type> ComponentTypes = new Dictionary<string, Type>();

        // The prefab being built: its objects by path from its root ("" is the root), its fields to set.
        internal sealed class Context
        {
            public string File;
            public readonly Dictionary<string, GameObject> Paths = new Dictionary<string, GameObject>();
            public readonly List<(Component component, JsonElement fields)> Fields = new List<(Component, JsonElement)>();
        }

        internal static GameObject Load(string file)
        {
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file), AssetLoader.JsonOptions))
            {
                Context context = new Context { File = Path.GetRelativePath(Path.GetDirectoryName(Application.dataPath), file) };
                GameObject root = Build(document.RootElement, null, "", Path.GetFileNameWithoutExtension(file), context);
                foreach ((Component component, JsonElement fields) in context.Fields)
                {
                    foreach (JsonProperty field in fields.EnumerateObject())
                    {
                        try
                        {
                            SetMember(component, field.Name, field.Value, context);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError($"{context.File}: {component.GetType().Name}.{field.Name}: {e.GetBaseException().Message}");
                        }
                    }
                }
                return root;
            }
        }

        private static GameObject Build(JsonElement node, GameObject parent, string path, string name, Context context)
        {
            GameObject go = Engine.NewAsset(name);
            if (Get(node, "rect")?.GetBoolean() == true)
            {
                go.AddComponent<RectTransform>();
            }
            if (parent != null)
            {
                go.transform.SetParent(parent.transform, false);
            }
            // Unity ties object references in a prefab to file IDs, so same-named siblings stay
            // apart. Here a ref goes by name path, and TryAdd keeps the first object built at a
            // path, so a later sibling with the same name can never be the target of a ref.
            context.Paths.TryAdd(path, go);

            if (Get(node, "tag") is JsonElement tag)
            {
                go.tag = tag.GetString();
            }
            if (Get(node, "layer") is JsonElement layer)
            {
                go.layer = layer.ValueKind == JsonValueKind.Number ? layer.GetInt32() : LayerMask.NameToLayer(layer.GetString());
            }
            Transform transform = go.transform;
            transform.localPosition = (Vector3)Convert(node, "position", typeof(Vector3), transform.localPosition, context);
            transform.localRotation = (Quaternion)Convert(node, "rotation", typeof(Quaternion), transform.localRotation, context);
            transform.localScale = (Vector3)Convert(node, "scale", typeof(Vector3), transform.localScale, context);
            if (transform is RectTransform rect)
            {
                rect.sizeDelta = (Vector2)Convert(node, "sizeDelta", typeof(Vector2), rect.sizeDelta, context);
                rect.anchoredPosition = (Vector2)Convert(node, "anchoredPosition", typeof(Vector2), rect.anchoredPosition, context);
            }

            // A component that an earlier one's [RequireComponent] added is taken, not added twice.
            List<Component> listed = new List<Component>();
            foreach (JsonElement entry in Items(node, "components"))
            {
                Type type = FindComponentType(entry.GetProperty("type").GetString());
                // Unity keeps a script it cannot resolve as a missing-script slot on the object.
                // This stub logs an error and adds no component, so that entry's fields are never
                // applied.
                if (type == null)
                {
                    Debug.LogError($"{context.File}: no component type '{entry.GetProperty("type").GetString()}'");
                    continue;
                }
                Component component = go.GetComponents<Component>().FirstOrDefault(x => x.GetType() == type && !listed.Contains(x))
                    ?? go.AddComponent(type);
                listed.Add(component);
                if (Get(entry, "fields") is JsonElement fields)
                {
                    context.Fields.Add((component, fields));
                }
            }
            foreach (JsonElement child in Items(node, "children"))
            {
                string childName = Get(child, "name")?.GetString() ?? "GameObject";
                Build(child, go, path.Length == 0 ? childName : path + "/" + childName, childName, context);
            }
            if (Get(node, "active")?.GetBoolean() == false)
            {
                go.SetActive(false);
            }
            return go;
        }

        private static JsonElement? Get(JsonElement node, string name)
        {
            return node.TryGetProperty(name, out JsonElement value) && value.ValueKind != JsonValueKind.Null ? value : (JsonElement?)null;
        }

        private static IEnumerable<JsonElement> Items(JsonElement node, string name)
        {
            return Get(node, name)?.EnumerateArray() ?? Enumerable.Empty<JsonElement>();
        }

        private static object Convert(JsonElement node, string name, Type type, object fallback, Context context)
        {
            return Get(node, name) is JsonElement value ? ConvertValue(value, type, context) : fallback;
        }

        internal static Type FindComponentType(string name)
        {
            if (!ComponentTypes.TryGetValue(name, out Type type))
            {
                Assembly stubs = typeof(GameObject).Assembly;
                // Unity prefabs name a script by its asset GUID, but here the name alone decides.
                // When the stubs assembly and another assembly, or two other assemblies, share a
                // simple name, the first match found wins.
                type = new[] { stubs }.Concat(AppDomain.CurrentDomain.GetAssemblies().Where(x => x != stubs))
                    .SelectMany(TypesOf)
                    .FirstOrDefault(x => (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x));
                if (type != null)
                {
                    ComponentTypes[name] = type;
                }
            }
            return type;
        }

        private static IEnumerable<Type> TypesOf(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(x => x != null);
            }
        }

        // A field (public or not, base classes included) or else a settable property.
        private static void SetMember(object target, string name, JsonElement value, Context context)
        {
            // Unity fills only public or [SerializeField] fields and never properties. This stub
            // sets any field of the class or its bases, whatever its attributes, and otherwise a
            // property with a setter, so that setter's own code runs during the load.
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                if (type.GetField(name, Members) is FieldInfo field)
                {
                    field.SetValue(target, ConvertValue(value, field.FieldType, context));
                    return;
                }
                if (type.GetProperty(name, Members) is PropertyInfo property && property.SetMethod != null)
                {
                    property.SetValue(target, ConvertValue(value, property.PropertyType, context));
                    return;
                }
            }
            // Unity drops serialized data for a field that no longer exists without a message.
            // This stub logs an error and leaves the target as it was.
            Debug.LogError($"{context?.File}: {target.GetType().Name} has no field or settable property '{name}'");
        }

        internal static object ConvertValue(JsonElement value, Type type, Context context)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            switch (value.ValueKind)
            {
                case JsonValueKind.Null:
                    return null;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return value.GetBoolean();
                case JsonValueKind.String:
                    if (type.IsEnum)
                    {
                        return Enum.Parse(type, value.GetString(), true);
                    }
                    return type == typeof(string) || type == typeof(object) ? value.GetString() : CannotMake(value, type);
                case JsonValueKind.Number:
                    if (type.IsEnum)
                    {
                        return Enum.ToObject(type, value.GetInt64());
                    }
                    if (type.IsPrimitive || type == typeof(decimal))
                    {
                        return System.Convert.ChangeType(value.GetDecimal(), type, CultureInfo.InvariantCulture);
                    }
                    return CannotMake(value, type);
                case JsonValueKind.Array:
                    return ConvertArray(value, type, context);
                default:
                    if (Get(value, "ref") is JsonElement path)
                    {
                        return ResolveRef(path.GetString(), Get(value, "type")?.GetString(), type, context);
                    }
                    if (Get(value, "asset") is JsonElement key)
                    {
                        return AssetLoader.LoadNow(key.GetString(), type);
                    }
                    // A [Serializable] class or struct, its members set from the object's.
                    object instance = type.GetConstructor(Type.EmptyTypes) != null || type.IsValueType
                        ? Activator.CreateInstance(type)
                        : RuntimeHelpers.GetUninitializedObject(type);
                    foreach (JsonProperty member in value.EnumerateObject())
                    {
                        SetMember(instance, member.Name, member.Value, context);
                    }
                    return instance;
            }
        }

        // Arrays, List<T>, Quaternion from euler [x,y,z], or a struct built by its constructor
        // taking as many numbers (Vector2/3/4, Quaternion [x,y,z,w], Color [r,g,b(,a)], Rect...).
        private static object ConvertArray(JsonElement value, Type type, Context context)
        {
            JsonElement[] items = value.EnumerateArray().ToArray();
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++)
                {
                    array.SetValue(ConvertValue(items[i], type.GetElementType(), context), i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in items)
                {
                    list.Add(ConvertValue(item, type.GetGenericArguments()[0], context));
                }
                return list;
            }
            if (type == typeof(Quaternion) && items.Length == 3)
            {
                return Quaternion.Euler(items[0].GetSingle(), items[1].GetSingle(), items[2].GetSingle());
            }
            if (type == typeof(Color) && items.Length == 3)
            {
                return new Color(items[0].GetSingle(), items[1].GetSingle(), items[2].GetSingle());
            }
            ConstructorInfo constructor = type.GetConstructors()
                .FirstOrDefault(x => x.GetParameters().Length == items.Length && x.GetParameters().All(p => p.ParameterType.IsPrimitive))
                ?? throw new InvalidOperationException($"{context?.File}: an array cannot make a {type.Name}");
            ParameterInfo[] parameters = constructor.GetParameters();
            return constructor.Invoke(parameters.Select((p, i) => ConvertValue(items[i], p.ParameterType, context)).ToArray());
        }

        private static object CannotMake(JsonElement value, Type type)
        {
            throw new InvalidOperationException($"'{value}' cannot make a {type.Name}");
        }

        private static object ResolveRef(string path, string typeName, Type type, Context context)
        {
            if (context == null || !context.Paths.TryGetValue(path, out GameObject go))
            {
                throw new InvalidOperationException($"{context?.File}: no object '{path}' in the prefab");
            }
            Type componentType = typeName != null
                ? FindComponentType(typeName) ?? throw new InvalidOperationException($"no component type '{typeName}'")
                : type;
            if (!typeof(Component).IsAssignableFrom(componentType))
            {
                return go;
            }
            return go.GetComponent(componentType) ?? throw new InvalidOperationException($"{context.File}: '{path}' has no {componentType.Name}");
        }
    }
}
