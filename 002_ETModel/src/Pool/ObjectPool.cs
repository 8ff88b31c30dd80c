using System;

namespace ETModel.Pool
{
    /// <summary>
    /// A small pool of reusable objects: Allocate hands out a kept object or a new one from the
    /// factory; Free keeps the object for reuse while there is room (size objects), else lets it
    /// go. The pool does not clear objects: SharedPoolExtensions pairs each type with its clearing
    /// and trimming. ForgetTrackedObject is for an object that will not come back: the pool lets
    /// go of it if it holds it, and a replacement given in its place is kept instead when there
    /// is room.
    /// </summary>
    public class ObjectPool<T> where T : class
    {
        private readonly Func<T> factory;
        private readonly T[] items;

        public ObjectPool(Func<T> factory, int size = 20)
        {
            this.factory = factory;
            this.items = new T[size];
        }

        public T Allocate()
        {
            for (int i = 0; i < this.items.Length; i++)
            {
                T item = this.items[i];
                if (item != null)
                {
                    this.items[i] = null;
                    return item;
                }
            }
            return this.factory();
        }

        public void Free(T obj)
        {
            for (int i = 0; i < this.items.Length; i++)
            {
                if (this.items[i] == null)
                {
                    this.items[i] = obj;
                    return;
                }
            }
        }

        public void ForgetTrackedObject(T old, T replacement = null)
        {
            for (int i = 0; i < this.items.Length; i++)
            {
                if (ReferenceEquals(this.items[i], old))
                {
                    this.items[i] = null;
                }
            }
            if (replacement != null)
            {
                this.Free(replacement);
            }
        }
    }
}
