using UnityEngine;
using UnityEngine.Experimental.VFX;

namespace ETModel
{
    public class TrailFlow : MonoBehaviour
    {
        public Transform target;
        public VisualEffect vfx;

        // Start is called before the first frame update
        void Start()
        {
            vfx = GetComponent<VisualEffect>();
        }

        // Update is called once per frame
        void Update()
        {
            // Pushes the target's world position into the effect every frame once both are
            // assigned.
            if (vfx != null && target != null)
            {
                vfx.SetVector3("TargetPosition", target.position);
            }
        }
    }
}
