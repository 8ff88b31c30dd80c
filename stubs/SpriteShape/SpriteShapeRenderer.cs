// Stand-in for the 2D SpriteShape package's SpriteShapeRenderer (UnityEngine.Experimental.U2D, its
// namespace in the package version the game uses): a Renderer, so its material is kept as data.
namespace UnityEngine.Experimental.U2D
{
    public class SpriteShapeRenderer : Renderer
    {
    }
}
