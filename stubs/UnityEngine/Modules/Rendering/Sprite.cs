// Stand-in for Unity's Sprite (UnityEngine): a rectangle of a texture, kept as data. Made with
// Sprite.Create as in Unity (the asset loader does so for .png files).
namespace UnityEngine
{
    public class Sprite : Object
    {
        private Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            this.texture = texture;
            this.rect = rect;
            this.pivot = pivot;
            this.pixelsPerUnit = pixelsPerUnit;
        }

        public Texture2D texture { get; }

        // The sprite's area of the texture, in pixels.
        public Rect rect { get; }

        // The pivot in pixels from the rect's bottom-left corner.
        public Vector2 pivot { get; }

        public float pixelsPerUnit { get; }

        // The size the sprite covers in world units.
        internal Vector2 worldSize
        {
            get { return new Vector2(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit); }
        }

        // pivot is given normalized (0.5, 0.5 is the centre), as in Unity.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
        {
            return new Sprite(texture, rect, new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit)
            {
                name = texture != null ? texture.name : "",
            };
        }
    }
}
