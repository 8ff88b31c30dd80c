// Stand-in for Unity's Canvas (UnityEngine): the root of a UI tree, kept as data (render mode,
// camera, sorting). Nested canvases sort on their own; PointerInput asks the nearest enabled one
// for its GraphicRaycaster.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2,
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;

        public Camera worldCamera { get; set; }

        public int sortingOrder { get; set; }

        public string sortingLayerName { get; set; } = "Default";

        // The nearest enabled canvas on t or its parents, the one a graphic under t belongs to.
        internal static Canvas NearestEnabled(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                foreach (Canvas canvas in t.gameObject.GetComponents<Canvas>())
                {
                    if (canvas.enabled)
                    {
                        return canvas;
                    }
                }
            }
            return null;
        }
    }
}
