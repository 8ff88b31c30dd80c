// Stand-in for ResourceManagement's SceneInstance (UnityEngine.ResourceManagement.
// ResourceProviders): the scene that Addressables.LoadSceneAsync loaded.
using UnityEngine.SceneManagement;

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        public Scene Scene { get; internal set; }
    }
}
