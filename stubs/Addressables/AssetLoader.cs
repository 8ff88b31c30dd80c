// Stand-in for Addressables' asset providers (UnityEngine.AddressableAssets): loads a catalog file
// by its extension and caches it until Engine.Reset. .prefab → GameObject template (PrefabLoader),
// .json/.txt/.bytes → TextAsset, .png → Sprite or Texture2D (blank, the PNG's size), .mat → Material
// {"colors": {"_Color": [r,g,b,a]}, "floats": {...}}, .clip → AudioClip {"length": 1.5},
// .font → Font.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.AddressableAssets
{
    internal static class AssetLoader
    {
        private static readonly Dictionary<(string, Type), object> Cache = new Dictionary<(string, Type), object>();
        private static readonly HashSet<string> Loading = new HashSet<string>();

        internal static readonly JsonDocumentOptions JsonOptions = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip,
        };

        static AssetLoader()
        {
            Engine.OnReset += Cache.Clear;
            Engine.OnReset += Loading.Clear;
        }

        // What a file loads as by default; null for files that are not assets.
        internal static Type NaturalType(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".prefab": return typeof(GameObject);
                case ".json":
                case ".txt":
                case ".bytes": return typeof(TextAsset);
                case ".png": return typeof(Sprite);
                case ".mat": return typeof(Material);
                case ".clip": return typeof(AudioClip);
                case ".font": return typeof(Font);
                default: return null;
            }
        }

        // A prefab also loads as one of its root's component types, a .png as a Texture2D.
        internal static bool CanLoad(IResourceLocation location, Type type)
        {
            return type == null || type.IsAssignableFrom(location.ResourceType)
                || (location.ResourceType == typeof(Sprite) && type == typeof(Texture2D))
                || (location.ResourceType == typeof(GameObject) && typeof(Component).IsAssignableFrom(type));
        }

        internal static object Load(IResourceLocation location, Type type)
        {
            if (type == null || type.IsAssignableFrom(location.ResourceType))
            {
                type = location.ResourceType;
            }
            if (Cache.TryGetValue((location.InternalId, type), out object cached))
            {
                return cached;
            }
            object asset = Create(location.InternalId, type);
            Cache[(location.InternalId, type)] = asset;
            return asset;
        }

        // Loads the first location of key that can load as type, at once; null and an error if none.
        internal static object LoadNow(string key, Type type)
        {
            IResourceLocation location = Addressables.Locate(key, type)?[0];
            if (location == null)
            {
                Debug.LogError($"No asset of type {type.Name} found for key '{key}'");
                return null;
            }
            return Load(location, type);
        }

        private static object Create(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = (GameObject)Load(new ResourceLocation(name, file, file, typeof(GameObject)), typeof(GameObject));
                return prefab.GetComponent(type) ?? throw new InvalidOperationException($"prefab {name} has no {type.Name}");
            }
            if (type == typeof(GameObject))
            {
                if (!Loading.Add(file))
                {
                    throw new InvalidOperationException($"prefab {name} refers to itself");
                }
                try
                {
                    return PrefabLoader.Load(file);
                }
                finally
                {
                    Loading.Remove(file);
                }
            }
            if (type == typeof(TextAsset))
            {
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            if (type == typeof(Texture2D))
            {
                // Width and height from the PNG header; the pixels stay blank.
                byte[] bytes = File.ReadAllBytes(file);
                bool png = bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
                int width = png ? ReadBigEndian(bytes, 16) : 1;
                int height = png ? ReadBigEndian(bytes, 20) : 1;
                return new Texture2D(width, height) { name = name };
            }
            if (type == typeof(Sprite))
            {
                Texture2D texture = (Texture2D)Load(new ResourceLocation(name, file, file, typeof(Sprite)), typeof(Texture2D));
                return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            if (type == typeof(Font))
            {
                // The file's contents are never read, so the Font carries only its name, whereas a
                // font that Unity imports from a file holds that file's glyph data.
                return new Font(name);
            }
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file), JsonOptions))
            {
                JsonElement root = document.RootElement;
                if (type == typeof(Material))
                {
                    Material material = new Material(name);
                    if (root.TryGetProperty("colors", out JsonElement colors))
                    {
                        foreach (JsonProperty color in colors.EnumerateObject())
                        {
                            material.SetColor(color.Name, (Color)PrefabLoader.ConvertValue(color.Value, typeof(Color), null));
                        }
                    }
                    if (root.TryGetProperty("floats", out JsonElement floats))
                    {
                        foreach (JsonProperty value in floats.EnumerateObject())
                        {
                            material.SetFloat(value.Name, value.Value.GetSingle());
                        }
                    }
                    return material;
                }
                if (type == typeof(AudioClip))
                {
                    return new AudioClip(name, root.TryGetProperty("length", out JsonElement length) ? length.GetSingle() : 0);
                }
            }
            throw new InvalidOperationException($"{file} cannot load as {type.Name}");
        }

        private static int ReadBigEndian(byte[] bytes, int offset)
        {
            return (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
        }
    }
}
