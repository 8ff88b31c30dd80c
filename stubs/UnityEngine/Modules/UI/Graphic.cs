// Stand-in for Unity's Graphic (UnityEngine.UI): the base of Image and Text, with a tint colour,
// a material and whether it takes pointer raycasts. As in Unity, `material` is shared: a graphic
// without a material of its own returns the one default UI material.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        private static Material _defaultMaterial;

        [SerializeField]
        protected Material m_Material;

        [SerializeField]
        private Color m_Color = Color.white;

        [SerializeField]
        private bool m_RaycastTarget = true;

        static Graphic()
        {
            Engine.OnReset += () => _defaultMaterial = null;
        }

        private static Material defaultGraphicMaterial
        {
            get { return _defaultMaterial ?? (_defaultMaterial = new Material("Default UI Material")); }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
            set { m_Material = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }
    }
}
