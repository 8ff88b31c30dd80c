/*
 * A disposable handle that rents one object from an ObjectPool when it is constructed and gives it
 * back through a releaser callback on Dispose, for use in a using block. The handle keeps the
 * pool, the rented object and the releaser. Dispose nulls the object, so a second Dispose does
 * nothing. The static Create overloads bind private Allocator and Releaser pairs that forward to
 * the AllocateAndClear and ClearAndFree extensions for each supported type.
 */
namespace ETModel.Pool
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text;

    /// <summary>
    /// Every copy of this struct holds the same object reference, but Dispose nulls the field only
    /// on the copy it is called on, so release the object through one copy.
    /// </summary>
    public struct PooledObject<T> : IDisposable where T : class
    {
        private readonly Action<ObjectPool<T>, T> _releaser;
        private T _pooledObject;
        private readonly ObjectPool<T> _pool;

        public PooledObject(ObjectPool<T> pool, Func<ObjectPool<T>, T> allocator, Action<ObjectPool<T>, T> releaser)
        {
            // Starting from the all-default value means any field not set below stays null.
            this =  default(PooledObject<T>);
            this._pool = pool;
            // The object is rented here, at construction, not on first access to Object.
            this._pooledObject = allocator(pool);
            this._releaser = releaser;
        }

        /// <summary>
        /// This returns null after Dispose.
        /// </summary>
        public T Object =>
            this._pooledObject;

        public void Dispose()
        {
            // The null check makes a repeated Dispose a no-op. It also keeps a default-constructed
            // handle, whose releaser is null, from invoking that releaser.
            if (this._pooledObject != null)
            {
                this._releaser(this._pool, this._pooledObject);
                this._pooledObject = default(T);
            }
        }

        /// <summary>
        /// Each Create overload names its concrete type, so a caller writes
        /// PooledObject&lt;StringBuilder&gt;.Create(pool). The delegates point at the matching
        /// private Allocator and Releaser below.
        /// </summary>
        public static PooledObject<StringBuilder> Create(ObjectPool<StringBuilder> pool)
        {
            return new PooledObject<StringBuilder>(pool, new Func<ObjectPool<StringBuilder>,StringBuilder>(PooledObject<StringBuilder>.Allocator), new Action<ObjectPool<StringBuilder>,StringBuilder>(PooledObject<StringBuilder>.Releaser));
        }

        public static PooledObject<Stopwatch> Create(ObjectPool<Stopwatch> pool)
        {
            return new PooledObject<Stopwatch>(pool, new Func<ObjectPool<Stopwatch>,Stopwatch>(PooledObject<Stopwatch>.Allocator), new Action<ObjectPool<Stopwatch>,Stopwatch>(PooledObject<Stopwatch>.Releaser));
        }

        /// <summary>
        /// The element type is a method type parameter so that the matching Allocator&lt;TItem&gt;
        /// and Releaser&lt;TItem&gt; can be bound as delegates.
        /// </summary>
        public static PooledObject<Stack<TItem>> Create<TItem>(ObjectPool<Stack<TItem>> pool)
        {
            return new PooledObject<Stack<TItem>>(pool, new Func<ObjectPool<Stack<TItem>>, Stack<TItem>>(PooledObject<Stack<TItem>>.Allocator<TItem>), new Action<ObjectPool<Stack<TItem>>, Stack<TItem>>(PooledObject<Stack<TItem>>.Releaser<TItem>));
        }

        public static PooledObject<Queue<TItem>> Create<TItem>(ObjectPool<Queue<TItem>> pool)
        {
            return new PooledObject<Queue<TItem>>(pool, new Func<ObjectPool<Queue<TItem>>, Queue<TItem>>(PooledObject<Queue<TItem>>.Allocator<TItem>), new Action<ObjectPool<Queue<TItem>>, Queue<TItem>>(PooledObject<Queue<TItem>>.Releaser<TItem>));
        }

        public static PooledObject<HashSet<TItem>> Create<TItem>(ObjectPool<HashSet<TItem>> pool)
        {
            return new PooledObject<HashSet<TItem>>(pool, new Func<ObjectPool<HashSet<TItem>>, HashSet<TItem>>(PooledObject<HashSet<TItem>>.Allocator<TItem>), new Action<ObjectPool<HashSet<TItem>>, HashSet<TItem>>(PooledObject<HashSet<TItem>>.Releaser<TItem>));
        }

        public static PooledObject<Dictionary<TKey, TValue>> Create<TKey, TValue>(ObjectPool<Dictionary<TKey, TValue>> pool)
        {
            return new PooledObject<Dictionary<TKey, TValue>>(pool, new Func<ObjectPool<Dictionary<TKey, TValue>>, Dictionary<TKey, TValue>>(PooledObject<Dictionary<TKey, TValue>>.Allocator<TKey, TValue>), new Action<ObjectPool<Dictionary<TKey, TValue>>, Dictionary<TKey, TValue>>(PooledObject<Dictionary<TKey, TValue>>.Releaser<TKey, TValue>));
        }

        public static PooledObject<List<TItem>> Create<TItem>(ObjectPool<List<TItem>> pool)
        {
            return new PooledObject<List<TItem>>(pool, new Func<ObjectPool<List<TItem>>, List<TItem>>(PooledObject<List<TItem>>.Allocator<TItem>), new Action<ObjectPool<List<TItem>>, List<TItem>>(PooledObject<List<TItem>>.Releaser<TItem>));
        }

        /// <summary>
        /// Each Allocator and Releaser pair forwards to the AllocateAndClear or ClearAndFree
        /// extension for its own type.
        /// </summary>
        private static StringBuilder Allocator(ObjectPool<StringBuilder> pool) =>
            pool.AllocateAndClear();

        private static void Releaser(ObjectPool<StringBuilder> pool, StringBuilder sb)
        {
            pool.ClearAndFree(sb);
        }

        private static Stopwatch Allocator(ObjectPool<Stopwatch> pool) =>
            pool.AllocateAndClear();

        private static void Releaser(ObjectPool<Stopwatch> pool, Stopwatch sb)
        {
            pool.ClearAndFree(sb);
        }

        private static Stack<TItem> Allocator<TItem>(ObjectPool<Stack<TItem>> pool) =>
            pool.AllocateAndClear<TItem>();

        private static void Releaser<TItem>(ObjectPool<Stack<TItem>> pool, Stack<TItem> obj)
        {
            pool.ClearAndFree<TItem>(obj);
        }

        private static Queue<TItem> Allocator<TItem>(ObjectPool<Queue<TItem>> pool) =>
            pool.AllocateAndClear<TItem>();

        private static void Releaser<TItem>(ObjectPool<Queue<TItem>> pool, Queue<TItem> obj)
        {
            pool.ClearAndFree<TItem>(obj);
        }

        private static HashSet<TItem> Allocator<TItem>(ObjectPool<HashSet<TItem>> pool) =>
            pool.AllocateAndClear<TItem>();

        private static void Releaser<TItem>(ObjectPool<HashSet<TItem>> pool, HashSet<TItem> obj)
        {
            pool.ClearAndFree<TItem>(obj);
        }

        private static Dictionary<TKey, TValue> Allocator<TKey, TValue>(ObjectPool<Dictionary<TKey, TValue>> pool) =>
            pool.AllocateAndClear<TKey, TValue>();

        private static void Releaser<TKey, TValue>(ObjectPool<Dictionary<TKey, TValue>> pool, Dictionary<TKey, TValue> obj)
        {
            pool.ClearAndFree<TKey, TValue>(obj);
        }

        /// <summary>
        /// Every Allocator and Releaser is static, so the delegates built in Create capture no
        /// state.
        /// </summary>
        private static List<TItem> Allocator<TItem>(ObjectPool<List<TItem>> pool) =>
            pool.AllocateAndClear<TItem>();

        private static void Releaser<TItem>(ObjectPool<List<TItem>> pool, List<TItem> obj)
        {
            pool.ClearAndFree<TItem>(obj);
        }
    }
}
