/*
 * Extension methods over ObjectPool for StringBuilder, Stopwatch and common collections.
 * GetPooledObject wraps a pool in a disposable PooledObject, so that a using block rents an
 * instance and returns it. AllocateAndClear empties whatever the pool hands out. ClearAndFree
 * ignores null, empties the object, trims storage that is larger than the 512 threshold and frees
 * it back to the pool. The exception is a large dictionary, which is handed to ForgetTrackedObject
 * instead.
 */
using ETModel.Pool;

namespace ETHotfix.Pool
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text;

    public static class SharedPoolExtensions
    {
        /// <summary>
        /// 0x200 is 512.
        /// </summary>
        private const int Threshold = 0x200;

        /// <summary>
        /// When a typed overload fits, C# overload resolution picks it over the generic T fallback
        /// below. The typed overload binds the Create variant whose callbacks reset this type.
        /// </summary>
        public static PooledObject<StringBuilder> GetPooledObject(this ObjectPool<StringBuilder> pool) =>
            PooledObject<StringBuilder>.Create(pool);

        public static PooledObject<Stopwatch> GetPooledObject(this ObjectPool<Stopwatch> pool) =>
            PooledObject<Stopwatch>.Create(pool);

        public static PooledObject<Stack<TItem>> GetPooledObject<TItem>(this ObjectPool<Stack<TItem>> pool) =>
            PooledObject<Stack<TItem>>.Create<TItem>(pool);

        public static PooledObject<Queue<TItem>> GetPooledObject<TItem>(this ObjectPool<Queue<TItem>> pool) =>
            PooledObject<Queue<TItem>>.Create<TItem>(pool);

        public static PooledObject<HashSet<TItem>> GetPooledObject<TItem>(this ObjectPool<HashSet<TItem>> pool) =>
            PooledObject<HashSet<TItem>>.Create<TItem>(pool);

        public static PooledObject<Dictionary<TKey, TValue>> GetPooledObject<TKey, TValue>(this ObjectPool<Dictionary<TKey, TValue>> pool) =>
            PooledObject<Dictionary<TKey, TValue>>.Create<TKey, TValue>(pool);

        public static PooledObject<List<TItem>> GetPooledObject<TItem>(this ObjectPool<List<TItem>> pool) =>
            PooledObject<List<TItem>>.Create<TItem>(pool);

        /// <summary>
        /// This is the fallback for other reference types. It calls Allocate and Free directly, so
        /// the object is cleared neither when rented nor when returned.
        /// </summary>
        public static PooledObject<T> GetPooledObject<T>(this ObjectPool<T> pool) where T: class => 
            new PooledObject<T>(pool, p => p.Allocate(), (p, o) => p.Free(o));

        /// <summary>
        /// Clearing on rent as well as on return means that a builder put back through a bare Free
        /// still comes out empty.
        /// </summary>
        public static StringBuilder AllocateAndClear(this ObjectPool<StringBuilder> pool)
        {
            StringBuilder builder = pool.Allocate();
            builder.Clear();
            return builder;
        }

        /// <summary>
        /// Reset stops the watch and zeroes its elapsed time.
        /// </summary>
        public static Stopwatch AllocateAndClear(this ObjectPool<Stopwatch> pool)
        {
            Stopwatch watch = pool.Allocate();
            watch.Reset();
            return watch;
        }

        public static Stack<T> AllocateAndClear<T>(this ObjectPool<Stack<T>> pool)
        {
            Stack<T> stack = pool.Allocate();
            stack.Clear();
            return stack;
        }

        public static Queue<T> AllocateAndClear<T>(this ObjectPool<Queue<T>> pool)
        {
            Queue<T> queue = pool.Allocate();
            queue.Clear();
            return queue;
        }

        public static HashSet<T> AllocateAndClear<T>(this ObjectPool<HashSet<T>> pool)
        {
            HashSet<T> set = pool.Allocate();
            set.Clear();
            return set;
        }

        public static Dictionary<TKey, TValue> AllocateAndClear<TKey, TValue>(this ObjectPool<Dictionary<TKey, TValue>> pool)
        {
            Dictionary<TKey, TValue> map = pool.Allocate();
            map.Clear();
            return map;
        }

        public static List<T> AllocateAndClear<T>(this ObjectPool<List<T>> pool)
        {
            List<T> list = pool.Allocate();
            list.Clear();
            return list;
        }

        /// <summary>
        /// Null is ignored. Clear runs first because setting Capacity below Length would throw. A
        /// capacity above 512 is then cut to 512, so a capacity of 2048 becomes 512, while 300 is
        /// left alone.
        /// </summary>
        public static void ClearAndFree(this ObjectPool<StringBuilder> pool, StringBuilder sb)
        {
            if (sb != null)
            {
                sb.Clear();
                if (sb.Capacity > Threshold)
                {
                    sb.Capacity = Threshold;
                }
                pool.Free(sb);
            }
        }

        public static void ClearAndFree(this ObjectPool<Stopwatch> pool, Stopwatch watch)
        {
            if (watch != null)
            {
                watch.Reset();
                pool.Free(watch);
            }
        }

        /// <summary>
        /// Count is read before Clear, because Clear sets it to zero. TrimExcess runs only if the
        /// set held more than 512 items: 600 items trims the storage, 400 keeps it.
        /// </summary>
        public static void ClearAndFree<T>(this ObjectPool<HashSet<T>> pool, HashSet<T> set)
        {
            if (set != null)
            {
                int count = set.Count;
                set.Clear();
                if (count > Threshold)
                {
                    set.TrimExcess();
                }
                pool.Free(set);
            }
        }

        /// <summary>
        /// This follows the same count-before-clear rule as the HashSet overload.
        /// </summary>
        public static void ClearAndFree<T>(this ObjectPool<Stack<T>> pool, Stack<T> stack)
        {
            if (stack != null)
            {
                int count = stack.Count;
                stack.Clear();
                if (count > Threshold)
                {
                    stack.TrimExcess();
                }
                pool.Free(stack);
            }
        }

        public static void ClearAndFree<T>(this ObjectPool<Queue<T>> pool, Queue<T> queue)
        {
            if (queue != null)
            {
                int count = queue.Count;
                queue.Clear();
                if (count > Threshold)
                {
                    queue.TrimExcess();
                }
                pool.Free(queue);
            }
        }

        /// <summary>
        /// The size is checked before any Clear. A map with more than 512 entries goes to
        /// ForgetTrackedObject and is never cleared or freed back. A map of 512 or fewer entries is
        /// cleared and freed.
        /// </summary>
        public static void ClearAndFree<TKey, TValue>(this ObjectPool<Dictionary<TKey, TValue>> pool, Dictionary<TKey, TValue> map)
        {
            if (map != null)
            {
                if (map.Count > Threshold)
                {
                    pool.ForgetTrackedObject(map, null);
                }
                else
                {
                    map.Clear();
                    pool.Free(map);
                }
            }
        }

        /// <summary>
        /// As with StringBuilder, Clear comes first so that lowering Capacity to 512 can never drop
        /// it below Count, which would throw.
        /// </summary>
        public static void ClearAndFree<T>(this ObjectPool<List<T>> pool, List<T> list)
        {
            if (list != null)
            {
                list.Clear();
                if (list.Capacity > Threshold)
                {
                    list.Capacity = Threshold;
                }
                pool.Free(list);
            }
        }
    }
}
