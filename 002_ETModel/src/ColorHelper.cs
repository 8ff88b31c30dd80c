/*
 * Builds colours for linear-space HDR use. Every ColorHelper method first squares hdrIntensity and
 * multiplies RGB by that factor, so an intensity of 2 brightens by 4. Random values come from
 * UnityEngine.Random, so results follow Unity's global random state. In each method alpha is set
 * apart from the scaled RGB, because multiplying a Color by a float also scales its alpha.
 * ColorDefine holds shared colour slots.
 */
using DG.Tweening;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// These are public static and not readonly, so any code can reassign these shared colours at
    /// runtime; they all start as one opaque value.
    /// </summary>
    public static class ColorDefine
    {
        public static Color yellow1 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color yellow2 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color yellow3 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color yellow4 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color Blue1 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color Blue2 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color Blue3 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color Blue4 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color Red1 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color Red2 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color Red3 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color Red4 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color Green1 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color Green2 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color Green3 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color Green4 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color Gray1 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color Gray2 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color Gray3 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color Gray4 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color Purple1 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color Purple2 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color Purple3 = new Color(0.7f, 0.2f, 0.05f, 1);
        public static Color Purple4 = new Color(0.7f, 0.2f, 0.05f, 1);
    }
    public static class ColorHelper
    {
        /// <summary>
        /// 线性空间
        /// </summary>
        public static Color RandomRanngeColor(float low, float high,float hdrIntensity)
        {
            hdrIntensity = Mathf.Pow(hdrIntensity, 2);
            float _RandomNumber() => Random.Range(low, high);
            // Each channel gets its own draw from [low, high], which is inclusive at both ends for
            // Unity's float Range, before scaling; alpha stays 1 and is not scaled.
            return new Color(_RandomNumber() * hdrIntensity, _RandomNumber() * hdrIntensity, _RandomNumber() * hdrIntensity, 1);
        }
        /// <summary>
        /// Averages the colours, then scales the RGB by one random amount and the squared
        /// intensity. Example: red (1,0,0,1) and blue (0,0,1,0.5) with amount 0.5 and intensity 1
        /// give sum (1,0,1,1.5), RGB (0.25,0,0.25) and alpha 0.75.
        /// </summary>
        public static Color RandomBlendColor(float low, float high, float hdrIntensity, params Color[] colors)
        {
            hdrIntensity = Mathf.Pow(hdrIntensity, 2);
            var amount = Random.Range(low, high);
            Color color = new Color();
            float alpha = 0;
            for (int i = 0; i < colors.Length; i++)
            {
                color += colors[i];
                alpha += colors[i].a;
            }
            // This product also scales alpha, which the next line replaces with the plain average
            // alpha; with no colours both divisions are 0/0 and give NaN.
            var final = color *amount* hdrIntensity / colors.Length;
            final.a = alpha / colors.Length;
            return final;
        }
        /// <summary>
        /// 线性空间
        /// </summary>
        public static Color GetHdr(this Color origin, float hdrIntensity)
        {
            hdrIntensity = Mathf.Pow(hdrIntensity, 2);
            var c = origin * hdrIntensity;
            // Restores the original alpha, since origin * hdrIntensity scaled it too. Example:
            // (0.5,0.25,0,0.8) with intensity 2 becomes (2,1,0,0.8).
            c.a = origin.a;
            return c;
        }
        /// <summary>
        /// 线性空间
        /// </summary>
        public static Color BlendColor(float low, float high, float hdrIntensity, params Color[] colors)
        {
            hdrIntensity = Mathf.Pow(hdrIntensity, 2);
            var amount = Random.Range(low, high);
            Color color = new Color();
            float alpha = 0;
            for (int i = 0; i < colors.Length; i++)
            {
                color += colors[i];
                alpha += colors[i].a;
            }
            var final = color * amount * hdrIntensity / colors.Length;
            final.a = alpha / colors.Length;
            return final;
        }
        //选取一个颜色
        public static Color RandomPureColor(float low, float high, float hdrIntensity)
        {
            hdrIntensity = Mathf.Pow(hdrIntensity, 2);
            float _RandomNumber() => Random.Range(low, high);
            float value = _RandomNumber();
            // The int Range excludes its max, so x is 0, 1 or 2; it picks which channel gets
            // value, and the other two get 1 - value. Example: value 0.8 with x 1 gives (0.2, 0.8,
            // 0.2) before scaling.
            var x = Random.Range(0, 3);
            Color c = new Color();
            switch (x)
            {
                case 0:
                    c = new Color(value, 1 - value, 1 - value, 1) * hdrIntensity;
                    break;
                case 1:
                    c = new Color(1 - value, value, 1 - value, 1) * hdrIntensity;
                    break;
                case 2:
                    c = new Color(1 - value, 1 - value, value, 1) * hdrIntensity;
                    break;

            }
            // Multiplying by hdrIntensity scaled alpha as well, so it is reset to 1 here.
            c.a = 1;
            return c;
        }
    }
}
