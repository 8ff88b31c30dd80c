/*
 * Extension methods on ObjectPool for StringBuilder, Stopwatch and the common generic containers,
 * in three forms. GetPooledObject wraps the pool in a PooledObject, AllocateAndClear takes an
 * instance and empties it, and ClearAndFree empties an instance and hands it back to the pool.
 * Each taken instance should be returned once through ClearAndFree. On return, the shared
 * Threshold of 512 limits how much memory a pooled container keeps; Stopwatch has no size to
 * limit.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace ETModel.Pool
{
    public static class SharedPoolExtensions
    {
        //避免存储数据过大 超过阈值时 建立新的实例代替旧的实例  让数据回收
        //所以如果阈值选择较小 则当大于阈值时容易导致分配非常频繁 内存不稳定 容器不能起到复用的作用
        //如果阈值选择较大 可能有些情况使用该对象池已经上万 造成类似内存泄漏问题  这是个很难选择的值 不过暂时由用户自己维护 必要时重新声明对象池避免该问题
        private const int Threshold = 512;

        /// <summary>
        /// Each typed overload forwards to a matching PooledObject.Create variant; C# overload
        /// resolution prefers these over the catch-all generic overload whenever the pool's element
        /// type matches.
        /// </summary>
        public static PooledObject<StringBuilder> GetPooledObject(
       this ObjectPool<StringBuilder> pool)
        {
            return PooledObject<StringBuilder>.Create(pool);
        }

        public static PooledObject<Stopwatch> GetPooledObject(
            this ObjectPool<Stopwatch> pool)
        {
            return PooledObject<Stopwatch>.Create(pool);
        }

        public static PooledObject<Stack<TItem>> GetPooledObject<TItem>(
            this ObjectPool<Stack<TItem>> pool)
        {
            return PooledObject<Stack<TItem>>.Create<TItem>(pool);
        }

        public static PooledObject<Queue<TItem>> GetPooledObject<TItem>(
            this ObjectPool<Queue<TItem>> pool)
        {
            return PooledObject<Queue<TItem>>.Create<TItem>(pool);
        }

        public static PooledObject<HashSet<TItem>> GetPooledObject<TItem>(
            this ObjectPool<HashSet<TItem>> pool)
        {
            return PooledObject<HashSet<TItem>>.Create<TItem>(pool);
        }

        public static PooledObject<Dictionary<TKey, TValue>> GetPooledObject<TKey, TValue>(
            this ObjectPool<Dictionary<TKey, TValue>> pool)
        {
            return PooledObject<Dictionary<TKey, TValue>>.Create<TKey, TValue>(pool);
        }

        public static PooledObject<List<TItem>> GetPooledObject<TItem>(
            this ObjectPool<List<TItem>> pool)
        {
            return PooledObject<List<TItem>>.Create<TItem>(pool);
        }

        public static PooledObject<T> GetPooledObject<T>(
            this ObjectPool<T> pool)
            where T : class
        {
            // Catch-all for any reference type: these delegates only call Allocate and Free and do
            // no clearing of their own.
            return new PooledObject<T>(pool, p => p.Allocate(), (p, o) => p.Free(o));
        }


        /// <summary>
        /// Clearing on take as well as on return also covers instances that went back through plain
        /// Free without ClearAndFree.
        /// </summary>
        public static StringBuilder AllocateAndClear(
            this ObjectPool<StringBuilder> pool)
        {
            StringBuilder allocate = pool.Allocate();
            allocate.Clear();
            return allocate;
        }

        public static Stopwatch AllocateAndClear(
            this ObjectPool<Stopwatch> pool)
        {
            Stopwatch allocate = pool.Allocate();
            // Reset both stops the watch and zeroes the elapsed time, so the caller must call
            // Start before measuring.
            allocate.Reset();
            return allocate;
        }


        public static Stack<T> AllocateAndClear<T>(
            this ObjectPool<Stack<T>> pool)
        {
            Stack<T> allocate = pool.Allocate();
            allocate.Clear();
            return allocate;
        }

        public static Queue<T> AllocateAndClear<T>(
            this ObjectPool<Queue<T>> pool)
        {
            Queue<T> allocate = pool.Allocate();
            allocate.Clear();
            return allocate;
        }

        public static HashSet<T> AllocateAndClear<T>(
            this ObjectPool<HashSet<T>> pool)
        {
            HashSet<T> allocate = pool.Allocate();
            allocate.Clear();
            return allocate;
        }

        public static Dictionary<TKey, TValue> AllocateAndClear<TKey, TValue>(
            this ObjectPool<Dictionary<TKey, TValue>> pool)
        {
            Dictionary<TKey, TValue> allocate = pool.Allocate();
            allocate.Clear();
            return allocate;
        }

        public static List<T> AllocateAndClear<T>(
            this ObjectPool<List<T>> pool)
        {
            var allocate = pool.Allocate();
            allocate.Clear();
            return allocate;
        }

        /// <summary>
        /// Null is ignored. Clear keeps the capacity, so a builder that grew to 4096 chars is cut
        /// back to 512 before pooling; one at 512 or less goes back as it is.
        /// </summary>
        public static void ClearAndFree(this ObjectPool<StringBuilder> pool, StringBuilder sb)
        {
            if (sb == null)
                return;
            sb.Clear();
            if (sb.Capacity > Threshold)
            {
                sb.Capacity = Threshold;
            }
            pool.Free(sb);
        }

        public static void ClearAndFree(this ObjectPool<Stopwatch> pool, Stopwatch watch)
        {
            if (watch == null)
                return;
            // A Stopwatch has no capacity, so Reset is all that is needed before returning it.
            watch.Reset();
            pool.Free(watch);
        }

        public static void ClearAndFree<T>(this ObjectPool<HashSet<T>> pool, HashSet<T> set)
        {
            //attention for saying that Clear is O(n)
            if (set == null)
                return;
            // Count is read before Clear because Clear sets it to zero. For example, 1000 items
            // leads to TrimExcess because 1000 > 512, while 300 items keeps the current capacity
            // even if it was once much larger.
            var count = set.Count;
            set.Clear();
            if (count > Threshold)
            {
                set.TrimExcess();
            }
            pool.Free(set);
        }

        public static void ClearAndFree<T>(this ObjectPool<Stack<T>> pool, Stack<T> stack)
        {
            if (stack == null)
                return;
            var count = stack.Count;
            stack.Clear();
            if (count > Threshold)
            {
                stack.TrimExcess();
            }
            pool.Free(stack);
        }

        public static void ClearAndFree<T>(this ObjectPool<Queue<T>> pool, Queue<T> queue)
        {
            if (queue == null)
                return;
            var count = queue.Count;
            queue.Clear();
            if (count > Threshold)
            {
                queue.TrimExcess();
            }
            pool.Free(queue);
        }

        public static void ClearAndFree<TKey, TValue>(this ObjectPool<Dictionary<TKey, TValue>> pool, Dictionary<TKey, TValue> map)
        {
            if (map == null)
                return;
            // A map holding more than 512 entries is neither cleared nor returned and is simply
            // not pooled. For example, 600 entries returns early, while 512 entries is cleared and
            // freed.
            if (map.Count > Threshold)
                return;
            map.Clear();
            pool.Free(map);
        }

        public static void ClearAndFree<T>(this ObjectPool<List<T>> pool, List<T> list)
        {
            if (list == null)
                return;

            list.Clear();
            // Capacity is checked here, not Count. Setting Capacity allocates a smaller backing
            // array, so a list grown to 1024 is shrunk to 512 and then pooled.
            if (list.Capacity > Threshold)
            {
                list.Capacity = Threshold;
            }
            pool.Free(list);
        }
    }
}
