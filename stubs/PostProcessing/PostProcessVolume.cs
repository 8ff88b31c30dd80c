// Stand-in for the Post Processing package's PostProcessVolume (UnityEngine.Rendering.PostProcessing):
// there is no rendering here, so the volume is only a component that can be switched off.

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : MonoBehaviour
    {
    }
}
