// Stand-in for Unity's Slider (UnityEngine.UI): a value kept within [minValue, maxValue]; the
// fill rect's right anchor follows the normalized value, as Unity lays out the fill.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Slider : Selectable
    {
        [SerializeField]
        private float m_MinValue;

        [SerializeField]
        private float m_MaxValue = 1;

        [SerializeField]
        private float m_Value;

        [SerializeField]
        private RectTransform m_FillRect;

        public RectTransform fillRect
        {
            get { return m_FillRect; }
            set
            {
                m_FillRect = value;
                UpdateVisuals();
            }
        }

        public float value
        {
            get { return m_Value; }
            set
            {
                m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                UpdateVisuals();
            }
        }

        public float normalizedValue
        {
            get
            {
                return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0 : Mathf.InverseLerp(m_MinValue, m_MaxValue, m_Value);
            }
        }

        // Left-to-right fill: the fill spans from the left edge to the value.
        private void UpdateVisuals()
        {
            if (m_FillRect != null)
            {
                Vector2 max = m_FillRect.anchorMax;
                max.x = normalizedValue;
                m_FillRect.anchorMax = max;
            }
        }
    }
}
