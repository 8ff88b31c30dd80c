/*
 * Random helpers: a weighted pick driven by UnityEngine.Random, and 64-bit or ranged integers
 * drawn from one shared System.Random.
 */
using System;
using System.Linq;
using UnityEngine;

namespace ETModel
{
    public static class RandomHelper
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// Each weight is weightSelector(item) + add, clamped at 0, and weightSelector runs twice
        /// per item, so it must return the same value both times. Example: weights 3 and 1 give sum
        /// 4; a roll of 0 to 2 picks the first item and a roll of 3 the second. With all weights 0
        /// or no items the roll is 0, nothing matches and default is returned.
        /// </summary>
        public static T WeightRandom<T>(this T[] items,Func<T,int> weightSelector,int add = 0)
        {
            var sumWeight = 0;
            foreach (var item in items)
            {
                sumWeight += Mathf.Max(weightSelector(item) + add,0);
            }
            var weightRandom = UnityEngine.Random.Range(0, sumWeight);
            var lastSumWeight = 0;
            for (int i = 0; i < items.Length; i++)
            {
                lastSumWeight += Mathf.Max(weightSelector(items[i]) + add, 0);
                if(weightRandom < lastSumWeight)
                {
                    return items[i];
                }
            }
            return default;
        }
        public static ulong RandUInt64()
        {
            byte[] bytes = new byte[8];
            // All 64 bits are random, so RandUInt64 covers its full range and RandInt64 can be
            // negative.
            random.NextBytes(bytes);
            return BitConverter.ToUInt64(bytes, 0);
        }

        public static long RandInt64()
        {
            byte[] bytes = new byte[8];
            random.NextBytes(bytes);
            return BitConverter.ToInt64(bytes, 0);
        }

        /// <summary>
        /// 生成[a,b)内的随机数
        /// </summary>
        public static int RandomNumber(int lower, int upper)
        {
            // Upper is exclusive, and Next throws ArgumentOutOfRangeException when lower > upper.
            return random.Next(lower, upper);
        }
    }
}
