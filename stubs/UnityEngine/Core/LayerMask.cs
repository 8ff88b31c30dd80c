// Stand-in for Unity's LayerMask (UnityEngine): a bit mask of layers, and layer names from the
// project settings (ProjectSettings/TagsAndLayers.json).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        int m_Mask;

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        /// <summary>The layer number of a name, -1 when no layer has that name.</summary>
        public static int NameToLayer(string layerName) => ProjectSettings.NameToLayer(layerName);

        /// <summary>The name of a layer number, "" when it has none.</summary>
        public static string LayerToName(int layer) => ProjectSettings.LayerToName(layer);

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
