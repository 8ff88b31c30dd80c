// Stand-in for Addressables' IResourceLocator (UnityEngine.AddressableAssets.ResourceLocators):
// a catalog that maps keys to locations. FolderLocator is the catalog of one folder: every file
// under it with a loadable extension, found by its address (file name without extension), by its
// path key ("Assets/Prefabs/Prop/0/ToRandom.prefab") or by any folder above it ("Assets/Prefabs/Prop",
// all assets under that folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
        bool Locate(object key, Type type, out IList<IResourceLocation> locations);
    }

    internal sealed class FolderLocator : IResourceLocator
    {
        private readonly List<ResourceLocation> _locations = new List<ResourceLocation>();

        // folder is a full path; keys are written relative to projectRoot.
        public FolderLocator(string projectRoot, string folder)
        {
            IEnumerable<string> files = Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories)
                .OrderBy(x => x, StringComparer.Ordinal);
            foreach (string file in files)
            {
                Type type = AssetLoader.NaturalType(file);
                if (type != null)
                {
                    string pathKey = Path.GetRelativePath(projectRoot, file).Replace('\\', '/');
                    _locations.Add(new ResourceLocation(Path.GetFileNameWithoutExtension(file), file, pathKey, type));
                }
            }
        }

        // A null type or object matches every location; otherwise those that can load as type.
        public bool Locate(object key, Type type, out IList<IResourceLocation> locations)
        {
            string text = key as string;
            string folder = text?.TrimEnd('/') + "/";
            locations = _locations
                .Where(x => text != null && (x.PrimaryKey == text || x.PathKey == text || x.PathKey.StartsWith(folder, StringComparison.Ordinal)))
                .Where(x => AssetLoader.CanLoad(x, type))
                .ToList<IResourceLocation>();
            return locations.Count > 0;
        }
    }
}
