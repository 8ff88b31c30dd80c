// Stand-in for the 2D SpriteShape package's SpriteShapeController (UnityEngine.U2D): holds the
// shape's SpriteShape and its Spline (set from a prefab as m_SpriteShape and m_Spline).
namespace UnityEngine.U2D
{
    public class SpriteShapeController : MonoBehaviour
    {
        [SerializeField]
        private SpriteShape m_SpriteShape;
        [SerializeField]
        private Spline m_Spline = new Spline();

        public SpriteShape spriteShape
        {
            get { return m_SpriteShape; }
            set { m_SpriteShape = value; }
        }

        public Spline spline
        {
            get { return m_Spline; }
        }
    }
}
