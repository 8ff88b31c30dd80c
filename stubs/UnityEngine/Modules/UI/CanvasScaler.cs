// Stand-in for Unity's CanvasScaler (UnityEngine.UI): how a canvas scales with the screen, kept
// as data.
namespace UnityEngine.UI
{
    public class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize,
        }

        public ScaleMode uiScaleMode { get; set; } = ScaleMode.ConstantPixelSize;

        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);

        // 0 matches the reference width, 1 the reference height.
        public float matchWidthOrHeight { get; set; }
    }
}
