// Stand-in for the Visual Effect Graph's VisualEffect (UnityEngine.Experimental.VFX): nothing is
// drawn here, so the effect keeps the properties set on it, by name.
using System.Collections.Generic;

namespace UnityEngine.Experimental.VFX
{
    public class VisualEffect : Behaviour
    {
        private readonly Dictionary<string, Vector3> vector3s = new Dictionary<string, Vector3>();

        public void SetVector3(string name, Vector3 value)
        {
            vector3s[name] = value;
        }

        public Vector3 GetVector3(string name)
        {
            vector3s.TryGetValue(name, out Vector3 value);
            return value;
        }
    }
}
