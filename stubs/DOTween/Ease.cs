// Stand-in for DOTween's Ease (DG.Tweening): the easing curves the game names, plus Linear and
// DOTween's default OutQuad. The Flash eases are stood in by plain quadratic curves.
namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        OutQuad,
        InBounce,
        InFlash,
        OutFlash
    }

    internal static class Easing
    {
        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.OutQuad:
                case Ease.OutFlash:
                    return 1f - (1f - t) * (1f - t);
                case Ease.InFlash:
                    return t * t;
                case Ease.InBounce:
                    return 1f - OutBounce(1f - t);
                default:
                    return t;
            }
        }

        // Four falling arcs of shrinking height, ending at 1.
        private static float OutBounce(float t)
        {
            if (t < 1f / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}
