// Stand-in for Unity's Image (UnityEngine.UI): a graphic that shows a sprite, kept as data.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }
}
