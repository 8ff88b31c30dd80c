// Stand-in for Unity's LayerMask (UnityEngine): layer names from the project settings
// (ProjectSettings/TagsAndLayers.json).
namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>The layer number of a name, -1 when no layer has that name.</summary>
        public static int NameToLayer(string layerName) => ProjectSettings.NameToLayer(layerName);

        /// <summary>The name of a layer number, "" when it has none.</summary>
        public static string LayerToName(int layer) => ProjectSettings.LayerToName(layer);
    }
}
