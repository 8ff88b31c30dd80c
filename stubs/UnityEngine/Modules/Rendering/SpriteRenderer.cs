// Stand-in for Unity's SpriteRenderer (UnityEngine): draws a sprite, kept as data (sprite, tint
// colour, size). Until a size is set, the size is the sprite's own size in world units.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        [SerializeField]
        private Sprite m_Sprite;

        [SerializeField]
        private Color m_Color = Color.white;

        [SerializeField]
        private Vector2 m_Size;

        [SerializeField]
        private bool m_SizeSet;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public Vector2 size
        {
            get
            {
                if (m_SizeSet)
                {
                    return m_Size;
                }
                return m_Sprite != null ? m_Sprite.worldSize : Vector2.zero;
            }
            set
            {
                m_Size = value;
                m_SizeSet = true;
            }
        }

        protected override string DefaultMaterialName
        {
            get { return "Sprites-Default"; }
        }
    }
}
