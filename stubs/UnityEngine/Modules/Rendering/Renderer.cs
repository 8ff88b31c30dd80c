// Stand-in for Unity's Renderer (UnityEngine): the base of SpriteRenderer and LineRenderer, with
// its material kept as data. As in Unity, reading `material` gives the renderer its own copy of
// the shared material the first time (later reads return that copy).
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        [SerializeField]
        private Material m_Material;

        // The copy that `material` made for this renderer, if it is still the one in use. Runtime
        // state: a clone of the renderer makes its own copy.
        [System.NonSerialized]
        private Material _instance;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material material
        {
            get
            {
                if (m_Material == null)
                {
                    // A renderer always draws with some material: it gets a default one.
                    m_Material = new Material(DefaultMaterialName);
                    _instance = m_Material;
                }
                else if (!ReferenceEquals(_instance, m_Material))
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    _instance = m_Material;
                }
                return m_Material;
            }
            set { m_Material = value; }
        }

        protected virtual string DefaultMaterialName
        {
            get { return "Default-Material"; }
        }
    }
}
