// Stand-in for ResourceManagement's InstantiationParameters (UnityEngine.ResourceManagement.
// ResourceProviders): where an instantiated prefab goes, under a parent (keeping its local or its
// world placement) or at a position and rotation.
namespace UnityEngine.ResourceManagement.ResourceProviders
{
    /// <summary>
    /// Unity's InstantiationParameters also exposes Position, Rotation, Parent,
    /// InstantiateInWorldPosition and SetPositionRotation as read-only properties. This stub has
    /// none of them, so only Instantiate reads the stored values.
    /// </summary>
    public struct InstantiationParameters
    {
        private readonly Vector3 _position;
        private readonly Quaternion _rotation;
        private readonly Transform _parent;
        private readonly bool _instantiateInWorldPosition;
        private readonly bool _setPositionRotation;

        public InstantiationParameters(Transform parent, bool instantiateInWorldSpace)
        {
            _position = Vector3.zero;
            _rotation = Quaternion.identity;
            _parent = parent;
            _instantiateInWorldPosition = instantiateInWorldSpace;
            _setPositionRotation = false;
        }

        public InstantiationParameters(Vector3 position, Quaternion rotation, Transform parent)
        {
            _position = position;
            _rotation = rotation;
            _parent = parent;
            _instantiateInWorldPosition = false;
            _setPositionRotation = true;
        }

        public TObject Instantiate<TObject>(TObject source) where TObject : Object
        {
            if (_setPositionRotation)
            {
                return Object.Instantiate(source, _position, _rotation, _parent);
            }
            return Object.Instantiate(source, _parent, _instantiateInWorldPosition);
        }
    }
}
