// Stand-in for the 2D SpriteShape package's SpriteShape (UnityEngine.U2D): the asset that styles a
// shape's fill and edges; nothing is drawn here, so it is only a named asset.
namespace UnityEngine.U2D
{
    public class SpriteShape : Object
    {
    }
}
