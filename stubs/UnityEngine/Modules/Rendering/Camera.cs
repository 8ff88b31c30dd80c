// Stand-in for Unity's Camera (UnityEngine): the projection kept as data. Camera.main is the
// first enabled camera on an active object tagged "MainCamera", as in Unity.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly ActiveSet<Camera> Enabled = new ActiveSet<Camera>();

        // Half the height of the view in world units.
        public float orthographicSize { get; set; } = 5;

        public static Camera main
        {
            get
            {
                foreach (Camera camera in Enabled.Live())
                {
                    if (camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        private void OnEnable()
        {
            Enabled.Add(this);
        }

        private void OnDisable()
        {
            Enabled.Remove(this);
        }
    }
}
