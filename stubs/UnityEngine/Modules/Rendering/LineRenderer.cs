// Stand-in for Unity's LineRenderer (UnityEngine): the points of a line kept as data. As in
// Unity a new line has two points, and SetPositions fills only the first positionCount of them.
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        [SerializeField]
        private Vector3[] m_Positions = { Vector3.zero, new Vector3(0, 0, 1) };

        [SerializeField]
        private bool m_UseWorldSpace = true;

        public bool useWorldSpace
        {
            get { return m_UseWorldSpace; }
            set { m_UseWorldSpace = value; }
        }

        // Growing keeps the existing points and adds points at the origin.
        public int positionCount
        {
            get { return m_Positions.Length; }
            set
            {
                var positions = new Vector3[Mathf.Max(0, value)];
                System.Array.Copy(m_Positions, positions, Mathf.Min(positions.Length, m_Positions.Length));
                m_Positions = positions;
            }
        }

        public Vector3 GetPosition(int index)
        {
            return m_Positions[index];
        }

        public void SetPositions(Vector3[] positions)
        {
            System.Array.Copy(positions, m_Positions, Mathf.Min(positions.Length, m_Positions.Length));
        }
    }
}
