// Stand-in for Unity's GUIStyle and GUIStyleState (UnityEngine): immediate-mode GUI text style data.
namespace UnityEngine
{
    public class GUIStyle
    {
        public int fontSize { get; set; }

        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }
}
