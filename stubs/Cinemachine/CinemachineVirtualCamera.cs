// Stand-in for Cinemachine's CinemachineVirtualCamera (Cinemachine): while it is active, each
// LateUpdate it drives the scene's Camera (the one in its own prefab, else Camera.main): the camera
// centres on Follow's x and y (kept inside a CinemachineConfiner's shape on the same object) and
// takes the lens's orthographic size. Its z is left as it is.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public LensSettings m_Lens = new LensSettings { OrthographicSize = 5 };
        public Transform m_Follow;

        private Camera driven;

        public Transform Follow
        {
            get { return m_Follow; }
            set { m_Follow = value; }
        }

        private void LateUpdate()
        {
            if (driven == null)
            {
                driven = transform.root.GetComponentInChildren<Camera>() ?? Camera.main;
                if (driven == null)
                {
                    return;
                }
            }
            driven.orthographicSize = m_Lens.OrthographicSize;
            if (m_Follow == null)
            {
                return;
            }
            Vector2 centre = m_Follow.position;
            var confiner = GetComponent<CinemachineConfiner>();
            if (confiner != null && confiner.enabled)
            {
                centre = confiner.Confine(centre);
            }
            var cameraTransform = driven.transform;
            cameraTransform.position = new Vector3(centre.x, centre.y, cameraTransform.position.z);
        }
    }
}
