// Stand-in for Unity's LayerMask (UnityEngine): a bit mask of layers, and layer names from the
// project settings (ProjectSettings/TagsAndLayers.json).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        /// <summary>The layer number of a name, -1 when no layer has that name.</summary>
        public static int NameToLayer(string layerName) => ProjectSettings.NameToLayer(layerName);

        /// <summary>The name of a layer number, "" when it has none.</summary>
        public static string LayerToName(int layer) => ProjectSettings.LayerToName(layer);
    }
}
