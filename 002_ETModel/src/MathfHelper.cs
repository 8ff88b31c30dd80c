/*
 * Formats numbers as short strings with K and M suffixes at various precisions, and takes signed
 * roots. Each KMFormart method checks value > 1,000,000 for M, then > 1000 for K, and otherwise
 * prints the value as is, so exactly 1000 stays "1000". Digits are floored, not rounded, and every
 * '.' is finally swapped for ','.
 */
using UnityEngine;

namespace ETModel
{
    public static class MathfHelper
    {
        /// <summary>
        /// Same as KMFormart2 but with a space before the suffix, e.g. 1234567 gives "1,23 M".
        /// </summary>
        public static string KMFormart2Vriant(float value)
        {
            string str;
            if (value > 1000000)
            {
                str = (Mathf.Floor(value / 10000) / 100) + " M";
            }
            else if (value > 1000)
            {
                str = (Mathf.Floor(value / 10) / 100) + " K";
            }
            else
            {
                str = value.ToString();
            }
            str = str.Replace('.', ',');
            return str;
        }
        public static string KMFormart2(float value)
        {
            string str;
            if (value > 1000000)
            {
                // Example: 1234567 / 10000 = 123.4567, floored to 123, then / 100 = 1.23, printed
                // as "1,23M".
                str = (Mathf.Floor(value / 10000) / 100) + "M";
            }
            else if (value > 1000)
            {
                str = (Mathf.Floor(value / 10) / 100) + "K";
            }
            else
            {
                str = value.ToString();
            }
            str = str.Replace('.', ',');
            return str;
        }
        public static string KMFormart1(float value)
        {
            string str;
            if (value > 1000000)
            {
                // Keeps one decimal: 1234567 / 100000 floors to 12, then / 10 gives 1.2, printed
                // as "1,2M".
                str = (Mathf.Floor(value / 100000) / 10) + "M";
            }
            else if (value > 1000)
            {
                str = (Mathf.Floor(value / 100) / 10) + "K";
            }
            else
            {
                str = value.ToString();
            }
            str = str.Replace('.', ',');
            return str;
        }
        public static string KMFormart0(float value)
        {
            string str;
            if (value > 1000000)
            {
                // No decimals: 2500000 gives "2M" and 1999 gives "1K".
                str = Mathf.Floor(value / 1000000) + "M";
            }
            else if (value > 1000)
            {
                str = Mathf.Floor(value / 1000) + "K";
            }
            else
            {
                str = value.ToString();
            }
            str = str.Replace('.', ',');
            return str;
        }
        /// <summary>
        /// A negative input is rooted as a positive number and then negated, so Root(-8, 3) is -2
        /// rather than the NaN Pow gives for a negative base.
        /// </summary>
        public static float Root(float d, int intensity)
        {
            if (d < 0)
            {
                return -Mathf.Pow(-d, 1f / intensity);
            }
            else
            {
                return Mathf.Pow(d, 1f / intensity);
            }
        }
    }
}
