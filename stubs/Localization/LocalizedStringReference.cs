// Stand-in for Localization's LocalizedStringReference (UnityEngine.Localization): which entry a
// LocalizeString shows, a string table by name and an entry of it by key id.
using System;

namespace UnityEngine.Localization
{
    [Serializable]
    public class LocalizedStringReference
    {
        public string TableName;

        public uint KeyId;
    }
}
