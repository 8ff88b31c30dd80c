// Stand-in for ResourceManagement's IResourceLocation (UnityEngine.ResourceManagement.
// ResourceLocations): where one asset of the catalog lives. PrimaryKey is its address (the file
// name without extension), InternalId the file's full path, ResourceType what it loads as.
using System;

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string PrimaryKey { get; }

        string InternalId { get; }

        Type ResourceType { get; }
    }

    internal sealed class ResourceLocation : IResourceLocation
    {
        public ResourceLocation(string primaryKey, string internalId, string pathKey, Type resourceType)
        {
            PrimaryKey = primaryKey;
            InternalId = internalId;
            PathKey = pathKey;
            ResourceType = resourceType;
        }

        public string PrimaryKey { get; }

        public string InternalId { get; }

        // The path from the project root as the code writes it: "Assets/Prefabs/PlayerUnit.prefab".
        public string PathKey { get; }

        public Type ResourceType { get; }

        public override string ToString() => PathKey;
    }
}
