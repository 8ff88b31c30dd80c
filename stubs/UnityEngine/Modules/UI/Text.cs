// Stand-in for Unity's legacy Text (UnityEngine.UI): a graphic that shows a string in a font,
// kept as data.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";

        public Font font { get; set; }
    }
}
