// Stand-in for Unity's GraphicRaycaster (UnityEngine.UI): a canvas reaches pointer events only
// while it has an enabled one (PointerInput checks it).
namespace UnityEngine.UI
{
    public class GraphicRaycaster : MonoBehaviour
    {
    }
}
