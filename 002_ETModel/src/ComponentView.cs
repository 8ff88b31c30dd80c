using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// Put on a component's GameObject, it links the object back to the component.
    /// </summary>
    public class ComponentView : MonoBehaviour
    {
        public EtComponent Component;
    }
}
