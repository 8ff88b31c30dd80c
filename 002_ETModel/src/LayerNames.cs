/*
 * Names of the project's Unity layers, with thin wrappers over LayerMask; NameToLayer returns -1
 * for a name that is not defined in the layer settings.
 */
using UnityEngine;

namespace ETModel
{
    public static class LayerNames
    {
        public const string UI = "UI";

        public const string UNIT = "Unit";

        public const string MAP = "Map";

        public const string DEFAULT = "Default";

        public const string HIDDEN = "Hidden";

        public const string WORLDUI = "WorldUI";

        public static int GetLayerInt(string name)
        {
            return LayerMask.NameToLayer(name);
        }

        public static string GetLayerStr(int layer)
        {
            return LayerMask.LayerToName(layer);
        }
    }
}
