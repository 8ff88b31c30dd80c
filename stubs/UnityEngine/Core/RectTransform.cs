// Stand-in for Unity's RectTransform (UnityEngine): a Transform with a rectangle for UI layout. The
// anchored position is the local position's x/y (anchors at the parent's reference point); the size
// is sizeDelta plus, for stretched anchors, the anchored share of the parent's size.
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 m_sizeDelta = new Vector2(100f, 100f);
        Vector2 m_pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get => new Vector2(m_localPosition.x, m_localPosition.y);
            set => m_localPosition = new Vector3(value.x, value.y, m_localPosition.z);
        }

        public Vector2 sizeDelta
        {
            get => m_sizeDelta;
            set => m_sizeDelta = value;
        }

        public Vector2 pivot
        {
            get => m_pivot;
            set => m_pivot = value;
        }

        public Vector2 anchorMin
        {
            get => m_anchorMin;
            set => m_anchorMin = value;
        }

        public Vector2 anchorMax
        {
            get => m_anchorMax;
            set => m_anchorMax = value;
        }

        public Rect rect
        {
            get
            {
                Vector2 size = m_sizeDelta;
                if (m_parent is RectTransform p)
                {
                    Rect pr = p.rect;
                    size.x += pr.width * (m_anchorMax.x - m_anchorMin.x);
                    size.y += pr.height * (m_anchorMax.y - m_anchorMin.y);
                }
                return new Rect(-m_pivot.x * size.x, -m_pivot.y * size.y, size.x, size.y);
            }
        }
    }
}
