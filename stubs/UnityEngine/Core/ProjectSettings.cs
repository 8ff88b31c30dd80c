// Part of the stand-in for Unity's project settings (UnityEngine): layer and tag names read from
// <project>/ProjectSettings/TagsAndLayers.json ({"layers": {"0": "Default", ...}, "tags": [...]}).
// Without that file only Unity's built-in layers and tags exist.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    internal static class ProjectSettings
    {
        sealed class Data
        {
            public Dictionary<string, string> layers { get; set; }
            public List<string> tags { get; set; }
        }

        static string[] s_layers;
        static HashSet<string> s_tags;

        static readonly string[] s_builtinTags = { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController" };

        static void Load()
        {
            if (s_layers != null) return;
            var layers = new string[32];
            layers[0] = "Default";
            layers[1] = "TransparentFX";
            layers[2] = "Ignore Raycast";
            layers[4] = "Water";
            layers[5] = "UI";
            var tags = new HashSet<string>(s_builtinTags);
            string path = Path.Combine(Application.ProjectRoot, "ProjectSettings", "TagsAndLayers.json");
            if (File.Exists(path))
            {
                Data data = JsonSerializer.Deserialize<Data>(File.ReadAllText(path));
                if (data?.layers != null)
                {
                    foreach (KeyValuePair<string, string> pair in data.layers)
                    {
                        if (int.TryParse(pair.Key, out int i) && i >= 0 && i < 32) layers[i] = pair.Value;
                    }
                }
                if (data?.tags != null) tags.UnionWith(data.tags);
            }
            s_layers = layers;
            s_tags = tags;
        }

        public static int NameToLayer(string name)
        {
            Load();
            if (string.IsNullOrEmpty(name)) return -1;
            return Array.IndexOf(s_layers, name);
        }

        public static string LayerToName(int layer)
        {
            Load();
            return layer >= 0 && layer < 32 ? s_layers[layer] ?? "" : "";
        }

        public static bool IsTagDefined(string tag)
        {
            Load();
            return tag != null && s_tags.Contains(tag);
        }

        public static void ResetCache()
        {
            s_layers = null;
            s_tags = null;
        }
    }
}
