using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// A component that stands for a thing in the world: its GameObject can be set, and
    /// SetHierachyGo adopts an existing object (an instantiated prefab, the camera) as its own.
    /// </summary>
    public class EtEntity : EtComponent
    {
        public new GameObject GameObject
        {
            get
            {
                return base.GameObject;
            }
            set
            {
                base.GameObject = value;
            }
        }

        /// <summary>
        /// Adopts go: an object made by the constructor (types not marked [HideInHierarchy]) is
        /// destroyed, and a ComponentView on go links it back to this entity.
        /// </summary>
        public void SetHierachyGo(GameObject go)
        {
            GameObject old = base.GameObject;
            if (old != null && !ReferenceEquals(old, go))
            {
                if (old)
                {
                    Object.Destroy(old);
                }
            }
            base.GameObject = go;
            if (go == null)
            {
                return;
            }
            ComponentView view = go.GetComponent<ComponentView>();
            if (view == null)
            {
                view = go.AddComponent<ComponentView>();
            }
            view.Component = this;
        }
    }
}
